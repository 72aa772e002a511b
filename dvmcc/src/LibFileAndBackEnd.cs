/*
 * Handles two jobs of the compiler driver: reading and writing protected library files, and
 * running the back-end executable and mapping its results back onto the user's sources.
 * TEncripFile turns a .c file into a .lib made of a header tag and a 4-byte XOR scheme, and
 * DecryptFileKey reads the text back by choosing a decoder from the header. TOldCompiler starts
 * the back-end with the caller's arguments and keeps each line of its standard output as a
 * TcompilerOutput. After that run, ParseOSym rewrites the .o.sym XML beside the source, so that
 * rows and file names point at the original sources through the compiler's SrcFileAlign table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using dvmcc;
using System.Xml;

namespace dvmcc
{
    public class TEncripFile
    {
        /// <summary>
        /// Tag for files written by EncryptFileKey and read by Decrypt; one zero byte follows it
        /// before the data.
        /// </summary>
        private const string LibHeader = "NCLIB0";
        /// <summary>
        /// Tag for the second format, which Decrypt1 reads with its own fixed key string instead of
        /// a numeric key.
        /// </summary>
        private const string LibHeader1 = "NCLIB1";
        /// <summary>
        /// Default numeric key for EncryptFile and DecryptFile; only its low 32 bits affect the
        /// output, because each block keeps four bytes of the XOR result.
        /// </summary>
        private const int LibKey = 20051025;
        /// <summary>
        /// These extensions are swapped with String.Replace, which changes every occurrence in a
        /// path, not only the suffix.
        /// </summary>
        private const string LibExt = ".lib";
        private const string SourceExt = ".c";

        public void swapchr(ref byte a, ref byte b)
        {
            byte t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Keeps only the low byte of each UTF-16 character, which matches ASCII for ASCII text; it
        /// is used for the header tags and for Decrypt1's key.
        /// </summary>
        static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                bytes[i] = (byte)str[i];
            }
            return bytes;
        }

        /// <summary>
        /// Encodes each whole 4-byte group by reversing its bytes and XORing them with the key's
        /// four low bytes, least significant first; the last 1 to 3 bytes of an input whose length
        /// is not a multiple of four are copied unchanged. Example with key 0x01020304 and group 0A
        /// 0B 0C 0D: reversed and read little-endian this is 0x0A0B0C0D, the XOR gives 0x0B090F09,
        /// and it is written as 09 0F 09 0B.
        /// </summary>
        byte[] Encrypt(byte[] src, long key)
        {
            byte[] buff = new byte[src.Length];
            int i = 0;
            for (i = 0; i <= src.Length - 4; i += 4)
            {
                // The swaps happen on src itself before the group is read, so the read below gets
                // the group's original bytes in big-endian order.
                swapchr(ref src[i], ref src[i+3]);
                swapchr(ref src[i+1], ref src[i+2]);

                long t = (src[i] + src[i + 1] * 256 + src[i + 2] * 256 * 256 + src[i + 3] * 256 * 256 * 256);
                t = t ^ key;
                buff[i] = (byte)(t & 0xff);
                buff[i + 1] = (byte)((t >> 8) & 0xff);
                buff[i + 2] = (byte)((t >> 16) & 0xff);
                buff[i + 3] = (byte)((t >> 24) & 0xff);
            }
            // Resumes at the first byte that was not part of a whole group.
            for (; i < src.Length; i++)
            {
                buff[i] = src[i];
            }
            return buff;
        }

        /// <summary>
        /// Undoes Encrypt for data that starts at index offset + 1, after the tag and its separator
        /// byte, so the result is offset + 1 bytes shorter than src. Each group is XORed with the
        /// same key bytes and then byte-reversed, which restores the original order; the trailing
        /// bytes are copied as stored.
        /// </summary>
        string Decrypt(byte[] src, long key, int offset)
        {
            long t;
            int i = 0;
            byte[] buff = new byte[src.Length - offset - 1];
            buff.Initialize();
            int k = 0;
            for (i = offset + 1; i <= src.Length - 4; i += 4)
            {
                t = src[i + 3] * 256 * 256 * 256 + src[i + 2] * 256 * 256 + src[i + 1] * 256 + src[i];
                t = t ^ key;
                buff[k] = (byte)(t & 0xff);
                buff[k + 1] = (byte)((t >> 8) & 0xff);
                buff[k + 2] = (byte)((t >> 16) & 0xff);
                buff[k + 3] = (byte)((t >> 24) & 0xff);
                swapchr(ref buff[k], ref buff[k + 3]);
                swapchr(ref buff[k + 1], ref buff[k + 2]);
                k += 4;
            }

            // i + offset + 1 is the source index for output index i, so the copy picks up right
            // after the last whole group.
            for (i = k; i + offset + 1 < src.Length; i++)
            {
                buff[i] = src[i + offset + 1];
            }

            string txt;
            // A UTF-8 byte order mark selects UTF-8, and the mark decodes to one U+FEFF character,
            // which Substring drops; without the mark the system default code page is used.
            if (buff[0] == 0xEF && buff[1] == 0xBB && buff[2] == 0xBF)
            {
		        txt = Encoding.UTF8.GetString(buff);
                txt = txt.Substring(1);
            }
            else
		        txt = Encoding.Default.GetString(buff);
            return txt;
        }

        /// <summary>
        /// Decodes the second format one byte at a time. The first data byte after the tag and
        /// separator is a seed, and each following byte is XORed with the next byte of the fixed
        /// key string and with that seed. After each full pass over the key, one more stored byte
        /// becomes the new seed and produces no output. The loop stops before the last byte of src,
        /// and each decoded byte becomes one character by itself under the default encoding.
        /// </summary>
        string Decrypt1(byte[] src, long key, int offset)
        {
            string txt = "";
            byte[] Key = GetBytes("LIB1_KEY_PLACEHOLDER");
            int i = offset + 1;
            int k = 0;
            char[] c = new char[1];
            int dst = 0;
            byte[] buff = new byte[src.Length];
            byte cur = src[i++];

            while (i < src.Length - 1)
            {
                buff[dst] = (byte)(src[i] ^ (Key[k] ^ cur));
                c = Encoding.Default.GetChars(buff, dst, 1);
                txt = txt + c[0];

                i++;
                k++;

                if (k > Key.Length - 1)
                {
                    k = 0;
                    cur = src[i++];
                }
                dst++;
            }
            return txt;
        }
        
        /// <summary>
        /// Reads a .lib with the default key; a missing file gives an empty string.
        /// </summary>
        public string DecryptFile(string cFile)
        {
            return DecryptFileKey(cFile, LibKey);
        }

        /// <summary>
        /// Accepts a path to either the .lib or the .c file: prog.lib becomes prog.c, which is
        /// read, and EncryptFileKey then writes prog.lib beside it.
        /// </summary>
        public void EncryptFile(string cFile)
        {
            cFile = cFile.Replace(LibExt, SourceExt);

            byte[] cData = File.ReadAllBytes(cFile);

            EncryptFileKey(cFile, cData, LibKey);
        }

        /// <summary>
        /// Writes the 6-byte tag, one zero byte left by the new array, and then the Encrypt result,
        /// to cFile with .c replaced by .lib. A null path writes nothing, and write exceptions are
        /// caught and dropped.
        /// </summary>
        public void EncryptFileKey(string cFile, byte[] cData, long key)
        {
		    if(cFile == null)
			    return;
            byte[] buff, buffOut;

            byte[] src = GetBytes(LibHeader);

            buff = Encrypt(cData, key);

            buffOut = new byte[buff.Length + LibHeader.Length + 1];


            byte[] header = GetBytes(LibHeader);
            for (int i = 0; i < header.Length; i++)
            {
                buffOut[i] = header[i];
            }


            // Data starts at LibHeader.Length + 1, which leaves the separator byte that Decrypt
            // skips with offset + 1.
            for (int i = 0; i < buff.Length; i++)
            {
                buffOut[i + LibHeader.Length + 1] = buff[i];
            }

            try
            {
                cFile = cFile.Replace(SourceExt, LibExt);
                File.WriteAllBytes(cFile, buffOut);
            }
            catch (System.Exception e)
            {
                String res = e.Message;
            }
        }

        /// <summary>
        /// Chooses a decoder from the file's first bytes, read as ASCII: NCLIB1 goes to Decrypt1
        /// and NCLIB0 goes to Decrypt with the given key. Any other file is returned as its ASCII
        /// decoding, so bytes above 127 come back as question marks.
        /// </summary>
        public string DecryptFileKey(string cFile, long key)
        {
            if(!File.Exists(cFile))
            {
                 Console.WriteLine("File " + cFile + " does not exist.");
                 return "";
            }
		    string txt;
            byte[] buff = File.ReadAllBytes(cFile);
            txt = Encoding.ASCII.GetString(buff);
            if (txt.StartsWith(LibHeader1))
            {
                txt = Decrypt1(buff, LibKey, LibHeader1.Length);
            }
		    if(txt.StartsWith(LibHeader)) {
			    txt = Decrypt(buff, key, LibHeader.Length);
		    }
		    return txt;
        }
    }
    

    /// <summary>
    /// Runs the back-end and collects its messages in CompOutMsg. The list is only ever added to,
    /// so the messages from every call stay in order for GetNumCompOutMsg and GetCompOutMsgString.
    /// </summary>
    class TOldCompiler
    {
		const int ERROR_FILE_NOT_FOUND = 2;
		const int ERROR_ACCESS_DENIED = 5;

        List<TcompilerOutput> CompOutMsg = new List<TcompilerOutput>();

        public int GetNumCompOutMsg()
        {
            return CompOutMsg.Count;
        }

        public TcompilerOutput GetCompOutMsgString(int index)
        {
            return CompOutMsg[index];
        }

        /// <summary>
        /// Quotes an argument for the Windows command-line parser only when it holds a space, tab
        /// or quote. Backslashes are doubled only before a quote or before the closing quote, and a
        /// quote gets one extra backslash. Examples: C:\my dir\ becomes "C:\my dir\\", and a"b
        /// becomes "a\"b". Empty and plain arguments are returned unchanged.
        /// </summary>
        static string QuoteArgument(string arg)
        {
            if (string.IsNullOrEmpty(arg) || arg.IndexOfAny(new char[] { ' ', '\t', '"' }) < 0)
                return arg;

            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in arg)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        
		/// <summary>
		/// Starts the back-end with adjusted arguments, parses its standard output and returns true
		/// when any line reported an error or the process could not be started. Exceptions other
		/// than Win32Exception pass to the caller.
		/// </summary>
		public bool OpenWithStartInfo(TCompilerOption compOpt, string[] args)
		{
            ProcessStartInfo startInfo = null;
			bool error = false;
			
			try
			{
				string output = "";		

                startInfo = new ProcessStartInfo("NVMcc.exe");
                
				startInfo.UseShellExecute = false;
                startInfo.ErrorDialog = false;
				startInfo.RedirectStandardError = true;
				startInfo.RedirectStandardOutput = true;
				startInfo.WindowStyle = ProcessWindowStyle.Normal;

                // The directory is appended to this process's own PATH, which the started process
                // inherits; each call appends it again.
                if (compOpt.AddExternalPath != "")
                {
                    string PathEnv = Environment.GetEnvironmentVariable("PATH");
                    PathEnv = PathEnv + Path.PathSeparator + compOpt.AddExternalPath;
                    Environment.SetEnvironmentVariable("PATH", PathEnv);
                }

                // args is the caller's array and is changed in place. -D and -I options become
                // empty strings, and the source file argument is replaced by DorreviaOutputFile.
                // The loop stops at that argument, so options after it pass through untouched.
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].StartsWith("-D") || args[i].StartsWith("-I"))
                        args[i] = "";

                    if (args[i] == compOpt.CompileSource)
                    {
                        args[i] = compOpt.DorreviaOutputFile;
                        break;
                    }
                }
                
                // Empty strings stay empty after quoting, so each removed option leaves only an
                // extra space between arguments.
                startInfo.Arguments = string.Join(" ", args.Select(a => QuoteArgument(a)));

				Process CCompiler = new Process();
				CCompiler.StartInfo = startInfo;
				CCompiler.Start();

				StreamReader readStream = CCompiler.StandardOutput;
				StreamReader readError = CCompiler.StandardError;


                // Only standard output is parsed; standard error is drained alongside it, so a
                // back-end that writes much there does not stop on a full pipe.
                readError.ReadToEndAsync();
                output = CCompiler.StandardOutput.ReadToEnd();
                
                error = ParseCompilerOutput(compOpt, output);

                TDebugLog.DebugLog(TDebugLog.LOGLEVEL4, "end process");

				return error;
			}
			catch(System.ComponentModel.Win32Exception ex)
			{
				// Win32 error 2 means NVMcc.exe could not be started from the search path; the
				// function then returns true, an error, as no symbol file was made.
				error = true;
				if (ex.NativeErrorCode == ERROR_FILE_NOT_FOUND)
				{
                    TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, startInfo.Arguments);
                    TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, ex.Message + ". Check the path.");
				}
				else if (ex.NativeErrorCode == ERROR_ACCESS_DENIED)
				{
                    // Error 5 gets its own message; any other Win32 code still returns true but
                    // logs nothing.
                    TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, ex.Message + ". You do not have permission to print this file.");
				}
			}
			return error;
		}

        /// <summary>
        /// Splits each line at its first three colons into file, position, kind and message. When
        /// there are four parts and the kind contains error or warning (case-sensitive), the fields
        /// are stored; otherwise the whole line is stored as plain data. Example: prog.c:12: error:
        /// bad x gives prog.c, 12, " error" and " bad x". Lines are split on \n only, so a trailing
        /// newline adds one empty data entry.
        /// </summary>
        bool ParseCompilerOutput(TCompilerOption compOpt, string output)
        {
            string[] lines = output.Split('\n');
            int i = 0;
            bool error = false;

            for (i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Split(":".ToCharArray(), 4);
                TcompilerOutput outp = new TcompilerOutput();
                if (words.Length > 3)
                {
                    if (words[2].Contains("error"))
                    {
                        outp.Add(words);
                        CompOutMsg.Add(outp);
                        error = true;
                        continue;
                    }
                    else if (words[2].Contains("warning"))
                    {
                        outp.Add(words);
                        CompOutMsg.Add(outp);
                        continue;
                    }
                }
                outp.Add(lines[i]);
                CompOutMsg.Add(outp);
            }
            return error;
        }

		/// <summary>
		/// Sets the attribute on every node matched by xpath that already has it; nodes without the
		/// attribute are left as they are.
		/// </summary>
		private static void setAttributeForNodes(XmlNode pParentNode, string xpath, string attribute, string value)
		{
			XmlNodeList newNodes = pParentNode.SelectNodes(xpath);
			foreach (XmlNode node in newNodes)
			{
				XmlAttribute attr = node.Attributes[attribute];
				if (attr != null)
					attr.Value = value;
			}
		}

        /// <summary>
        /// Walks symbol nodes recursively and rewrites their positions, which are rows of the
        /// generated file, as original lines and absolute file names through comp.SrcFileAlign.
        /// Returns the last file found in the list, which the caller uses for its own SrcFile, so
        /// classes and functions take the file of their contents.
        /// </summary>
        public string ParseObject(TDVMCompiler comp, XmlNodeList pXmlNodeList, string basePath)
        {
            string lastSrcFile = "";
            foreach (XmlNode itemNode in pXmlNodeList)
            {
                switch (itemNode.LocalName)
                {
                    // Classes and functions are selected anywhere below the namespace, not only as
                    // direct children; the function pass's result replaces the class pass's
                    // result.
                    case "namespace":
                        XmlNodeList classSubItems = itemNode.SelectNodes(".//class");
                        lastSrcFile = ParseObject(comp, classSubItems, basePath);
                        XmlNodeList funcSubItems = itemNode.SelectNodes(".//funct");
                        lastSrcFile = ParseObject(comp, funcSubItems, basePath);
                        break;
                    case "class":
                        XmlAttribute classSrc = itemNode.Attributes["SrcFile"];
                        // Entries whose SrcFile mentions sysdef are skipped, and continue moves on
                        // to the next node in the list.
                        if (classSrc != null && classSrc.Value.Contains("sysdef"))
                            continue;

                        XmlNodeList methodSubItems = itemNode.SelectNodes(".//meth");

                        lastSrcFile = ParseObject(comp, methodSubItems, basePath);

						if (classSrc != null && lastSrcFile != "") {
							// lastSrcFile has already been through AbsolutePathSet; passing a
							// rooted path again keeps it, because Path.Combine returns its second
							// argument when that argument is rooted.
							classSrc.Value =  AbsolutePathSet( lastSrcFile, basePath ) ;
						}
                        break;
                    case "funct":
                    case "meth":

                        string functLastSrcFile = "";

                        XmlAttribute funcSrc = itemNode.Attributes["SrcFile"];
                        if (funcSrc == null || funcSrc.Value.Contains("sysdef"))
                            continue;
                        // Each function starts without a file, so it never takes the one found
                        // for the function before it.
                        lastSrcFile = "";
						
						XmlAttribute funcChange = itemNode.Attributes["MaxInternalStackCallPos"];

						if(funcChange != null)
						{
							string[] words = funcChange.Value.Split(":".ToCharArray());
							if(words.Length == 2)
							{
								int sourcePos = 0;
								Int32.TryParse(words[1], out sourcePos);
								if(comp.SrcFileAlign.Count > sourcePos)
								{
									TSourcePos src = comp.SrcFileAlign[sourcePos].getsrcPos();
									if (src != null) {
										funcChange.Value = src.SourceFile + ":" + src.SourceLine;
										lastSrcFile = AbsolutePathSet( src.SourceFile, basePath ) ;
									}
								}
							}
						}
						
                        // The first child list that yields a file sets lastSrcFile, checked in the
                        // order instr, pvar, ivar, var. Later lists are still rewritten but cannot
                        // change it.
                        XmlNodeList funcInstrSubItems = itemNode.SelectNodes(".//instr");

                        functLastSrcFile = ParseObject(comp, funcInstrSubItems, basePath);
                        if (lastSrcFile == "" && functLastSrcFile != "")
                            lastSrcFile = functLastSrcFile;

                        XmlNodeList funcPvarSubItems = itemNode.SelectNodes(".//pvar");

                        functLastSrcFile = ParseObject(comp, funcPvarSubItems, basePath);
                        if (lastSrcFile == "" && functLastSrcFile != "")
                            lastSrcFile = AbsolutePathSet( functLastSrcFile, basePath ) ;

                        XmlNodeList funcIvarSubItems = itemNode.SelectNodes(".//ivar");

                        functLastSrcFile = ParseObject(comp, funcIvarSubItems, basePath);
                        if (lastSrcFile == "" && functLastSrcFile != "")
                            lastSrcFile = AbsolutePathSet( functLastSrcFile, basePath ) ;

                        XmlNodeList funcVarSubItems = itemNode.SelectNodes(".//var");

                        functLastSrcFile = ParseObject(comp, funcVarSubItems, basePath);
                        if (lastSrcFile == "" && functLastSrcFile != "")
                            lastSrcFile = AbsolutePathSet( functLastSrcFile, basePath ) ;

                        // If neither the position nor any child gives a file, the function's
                        // SrcFile becomes ??.
                        if (lastSrcFile != "")
                        {
                            funcSrc.Value = AbsolutePathSet( lastSrcFile, basePath ) ;
                        }
                        else
                        {
                            funcSrc.Value = "??";
                        }
                        break;
                    case "instr":
                    case "pvar":
                    case "ivar":
                    case "var":
                        // SrcRow is a row of the generated file. It is replaced by the original
                        // line, and that line's file becomes lastSrcFile. A row that does not
                        // parse is read as 0, and a row past the end of the table is left
                        // unchanged.
                        XmlAttribute changeSrcPos = itemNode.Attributes["SrcRow"];
                        if (changeSrcPos != null)
                        {
                            int sourcePos = 0;
                            Int32.TryParse(changeSrcPos.Value, out sourcePos);
                            if (comp.SrcFileAlign.Count > sourcePos)
                            {
                                TSourcePos src = comp.SrcFileAlign[sourcePos].getsrcPos();
								if (src != null) {
									changeSrcPos.Value = src.SourceLine.ToString();
									lastSrcFile = AbsolutePathSet( src.SourceFile, basePath ) ;
								}
                            }
                        }
                        // SrcFile is set even when no row was mapped, so such an entry takes the
                        // file of the nearest earlier mapped entry in the same list.
                        XmlAttribute attr = itemNode.Attributes["SrcFile"];
                        if (attr != null)
                        {
                            attr.Value = AbsolutePathSet( lastSrcFile, basePath ) ;
                        }
                        break;
                }
            }
            return lastSrcFile;
        }

		///<summary>devuelve la ruta absoluta del fichero en el path base</summary>
		string AbsolutePathSet( string LastSrcFile, string basePath  ) {
			// Example: basePath C:\proj with lib\a.c gives C:/proj/lib/a.c; a null name returns
			// null.
			string srcFile = "";
			if (LastSrcFile == null)
				return null;
			srcFile = System.IO.Path.Combine( basePath, LastSrcFile);
			srcFile = srcFile.Replace("\\", "/");
			return srcFile;
		}
		

        /// <summary>
        /// Rewrites the symbol file beside FName (prog.c gives prog.o.sym) by mapping its positions
        /// back to source lines. The result is saved to prog.o.sym.out, copied over prog.o.sym and
        /// then deleted. Always returns false; load and IO exceptions reach the caller.
        /// </summary>
        public bool ParseOSym(TDVMCompiler comp, string FName, FileInfo fi)
        {
            string OSym = Path.ChangeExtension(FName, ".o.sym");
            string OSymOut = Path.ChangeExtension(FName, ".o.sym.out");

            XmlTextReader textReader = new XmlTextReader(OSym);
            // With both resolvers null, external DTDs and entities are not fetched during loading.
            textReader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(textReader);

            // Namespace entries that carry a SrcFile attribute get the original source path.
            setAttributeForNodes(doc, "//namespace", "SrcFile", FName);
				
            string basePath = doc.BaseURI;
                
            XmlNodeList classItems = doc.SelectNodes("//namespace");

            int lastIndexSlash = basePath.LastIndexOf("/");
            string path = basePath.Substring(0, lastIndexSlash);
            if (path.StartsWith("file:///"))
                path = new Uri(path).LocalPath;

            ParseObject(comp, classItems, path);
                
                
            doc.Save(OSymOut);
            // The reader is closed before File.Copy overwrites the file it still holds open.
            textReader.Close();
                
            File.Copy(OSymOut, OSym, true);
            File.Delete(OSymOut);
            return false;
        }

		        
    }

    /// <summary>
    /// Holds one back-end output line, either as raw text from Add(string) or as fields from
    /// Add(string[]); IsData stays true until the fields are added.
    /// </summary>
    class TcompilerOutput
    {
        bool onlydata = true;
        string FileName;
        int SourcePos;
        string TypeMsg;
        string Data;

        public void Add(string sString)
        {
            Data = sString;
        }

        /// <summary>
        /// Fills the fields from a colon split: file, numeric position (0 if it does not parse),
        /// kind and message. Each part from index 3 on is appended to Data after a space, and Data
        /// starts null, so the message " bad x" is stored with two leading spaces.
        /// </summary>
        public bool Add(string[] sString)
        {
            int i = 0;
            onlydata = false;

            if (sString.Length > 0)
            {
                FileName = sString[0];
            }
            
            if (sString.Length > 1)
            {
                Int32.TryParse(sString[1], out SourcePos);
            }
            
            if (sString.Length > 2)
            {
                TypeMsg = sString[2];
            }
            
            if (sString.Length > 3)
            {
                for (i = 3; i < sString.Length; i++)
                {
                    Data = Data + " " + sString[i];
                }
            }
            
            return true;
        }

        public bool IsData()
        {
            return onlydata;
        }

        public int GetSrcPos()
        {
            return SourcePos;
        }

        public string GetSrcString()
        {
            return FileName;
        }
        
        public string GetSrcTypeMsg()
        {
            return TypeMsg;
        }

        public string GetSrcData()
        {
            return Data;
        }
    }
}
