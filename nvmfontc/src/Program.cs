/*
 * Command-line entry point of a resource compiler. The first argument picks one of six modes:
 * font, text, image, descriptor, package or unpack. All arguments are then scanned for options and
 * file names. Help is printed and 1 returned when required input is missing; otherwise the chosen
 * mode's compiler class is run. The font options write straight into one shared FontCompiler as
 * they are parsed, so their order matters. Errors from any mode are reported as "file:line:
 * error:" lines, and the exit code collapses to 0 or 1.
 */
using System;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Collections.Generic;


namespace nvmfontc
{
	class Program
	{
		/// <summary>
		/// Printed as the first line of every help output.
		/// </summary>
		private const string AppVersion = "nvmresc v4.00";
		
        /// <summary>
        /// Set by -debug; in this method it adds extra notes in font mode and package mode.
        /// </summary>
        public static bool DebugMode = false;
		
		static int Main(string[] args)
		{
			// Created before parsing, unlike the other compilers, because -f, -s, -n, -a and
			// similar options change its state while the arguments are read.
			FontCompiler fontCompiler = new FontCompiler();
			TextCompiler stringTableCompiler;
			ImageCompiler imageCompiler;
			DescrCompiler descrCompiler;
			PackageCompiler packageCompiler;
			// An empty string means "not given"; the positional-argument branch and the checks
			// after parsing both test against "".
			string sOutputFile = "", sInputFile = "";
			bool usage = false;
			bool bFontName = false;
			bool buildFont = false;
			bool fontOptionGiven = false;
			bool bGeneratedDefines = false;
			// Mode code: 0 none or unknown, 1 font, 2 text, 3 image, 4 desc, 5 pk, 6 unpk. It
			// picks both the help text and the branch that runs.
			int command_found = 0;
			int i;
			int rVal = 0;
            string imagesDirPrefix = "";
			List<string> listArchitectures = new List<string>();
            bool updateCharFile = false;
            string charFile = "";
            bool identifyFiles = false;

			// Fixing the culture makes double.Parse in GetNumOption read "6.5" with a dot on any
			// machine, and keeps printed numbers in one format.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

			// With no arguments, command_found stays 0, so the general help listing all modes is
			// shown.
			if(args.Length < 1)
			{
				usage = true;
			}
			else
			{
				// Only the first argument can select the mode. "-c x.xml -font" leaves
				// command_found at 0, and the unknown first argument forces usage.
				switch(args[0])
				{
					case "-font":
						command_found = 1;
						break;
					case "-text":
						command_found = 2;
						break;
					case "-image":
						command_found = 3;
						break;
					case "-desc":
						command_found = 4;
						break;
					case "-pk":
						command_found = 5;
						break;
					case "-unpk":
						command_found = 6;
						break;
					default:
						usage = true;
						break;
				}

				// A mode flag on its own, such as "nvmresc -image", forces usage so that mode's
				// own help is printed.
				if(args.Length < 2)
				{
					usage = true;
				}
			}

#region Parse Command Line
			// The scan starts again at index 0, so the mode flag is read a second time; its case
			// below does nothing.
			int argIndex = 0;
			while(argIndex < args.Length)
			{
                // argIndex already points past the flag. Options taking a value read
                // args[argIndex] and step past it with argIndex++. For "-o out.bin" at index 1,
                // argIndex is 2, GetStringOption returns "out.bin", and scanning resumes at 3.
                string arg = args[argIndex++];
                switch (arg)
                {
                    case "-text": { break; }
                    case "-desc": { break; }
                    case "-font": { break; }
                    case "-image": { break; }
                    case "-pk": { break; }
                    case "-unpk": { break; }

                    // Only prints information. It also lifts the need for an output file in the
                    // check after the loop.
                    case "-info": { identifyFiles = true; break; }
                    case "-help": { usage = true; break; }
                    case "?": { usage = true; break; }

                    // If -o is the last argument, GetStringOption returns "" and argIndex passes
                    // the end, which ends the loop. The output stays empty, so usage follows
                    // unless -info or unpk applies.
                    case "-o": { sOutputFile = GetStringOption(args, argIndex++); break; }
                    case "-c": { sInputFile = GetStringOption(args, argIndex++); break; }

                    // -f, -s, -w and -h describe one TrueType font taken from the input file.
                    // bFontName makes the font branch build that font, and fontOptionGiven keeps the XML
                    // Compile path from running.
                    case "-f": { fontCompiler.FontName = GetStringOption(args, argIndex++); bFontName = true; fontOptionGiven = true; break; }
                    // GetNumOption gives 0 for a missing or non-numeric value, so "-s abc" sets
                    // FontSize to 0 without an error.
                    case "-s": { fontCompiler.FontSize = (float)GetNumOption(args, argIndex++); bFontName = true; fontOptionGiven = true; break; }
                    case "-w": { fontCompiler.Width = (int)GetNumOption(args, argIndex++); bFontName = true; fontOptionGiven = true; break; }
                    case "-h": { fontCompiler.Height = (int)GetNumOption(args, argIndex++); bFontName = true; fontOptionGiven = true; break; }
                    // -sx and -sy do not set bFontName. They only shift whichever font is built
                    // next.
                    case "-sx": { fontCompiler.ShiftX = (int)GetNumOption(args, argIndex++); break; }
                    case "-sy": { fontCompiler.ShiftY = (int)GetNumOption(args, argIndex++); break; }
                    // The style flags overwrite each other rather than combine, so the last of -b,
                    // -i and -u wins.
                    case "-b": { fontCompiler.FontStyle = System.Drawing.FontStyle.Bold; break; }
                    case "-i": { fontCompiler.FontStyle = System.Drawing.FontStyle.Italic; break; }
                    case "-u": { fontCompiler.FontStyle = System.Drawing.FontStyle.Underline; break; }
                    case "-lowdetails": { fontCompiler.UseDll = false; break; }
                    // Builds a TrueType font at once, from sInputFile as it stands now and from
                    // the current -f/-s/-w/-h values, then resets the font data for the next
                    // group. So -n must come after -c and after the options it applies to. For
                    // example, "-font -c a.ttf -f X -s 8 -n -f X -s 12 -n -o out.bin" collects two
                    // fonts. Clearing bFontName stops the font branch from building again, and
                    // buildFont makes it write all collected fonts.
                    case "-n":
                    {
                        fontCompiler.AddFontFromTrueType(sInputFile);
                        // Cancels usage raised by earlier arguments; the checks after the loop can
                        // still set it again.
                        usage = false;
                        bFontName = false;
                        buildFont = true;
                        fontOptionGiven = true;
                        fontCompiler.ResetFontData();
                        break;
                    }
                    // -cf, -updcf and -CustomFont are used only in text mode, where they go to
                    // TextCompiler. -cf and -CustomFont both set charFile, so the later one wins.
                    case "-cf": { charFile = GetStringOption(args, argIndex++); break; }
                    case "-updcf": { updateCharFile = true; break; }
                    case "-CustomFont": { charFile = "font0.def"; break; }
                    case "-a":
                    {
                        // -a merges fonts from an existing font file. buildFont then makes the
                        // font branch write the output, and fontOptionGiven keeps the XML path from
                        // running.
                        fontCompiler.AddFontFromFontFile(GetStringOption(args, argIndex++));
                        buildFont = true;
                        fontOptionGiven = true;
                        break;
                    }
                    case "-debug": { DebugMode = true; break; }
                    // 1 and 2 overwrite each other. Any nonzero value makes the font branch derive
                    // a BMP path from the output file. Setting fontOptionGiven also keeps the XML
                    // path from running.
                    case "-bmpintegrate": { fontCompiler.UseBmpToIntegrateFont = 1; fontOptionGiven = true; break; }
                    case "-bmp": { fontCompiler.UseBmpToIntegrateFont = 2; fontOptionGiven = true; break; }
                    // -d and -p are read in every mode but used only in image mode.
                    case "-d": { bGeneratedDefines = true; break; }
                    case "-p": { imagesDirPrefix = GetStringOption(args, argIndex++); break; }
                    default:
                    {
                        // "-march=" is 7 characters, so "-march=abc" adds "abc". These devices are
                        // checked only in package mode.
                        if (args[argIndex - 1].StartsWith("-march="))
                        {
                            listArchitectures.Add(args[argIndex - 1].Substring(7));
                        }
                        else if (!args[argIndex - 1].StartsWith("-"))
                        {
                            // Bare arguments fill the input file and then the output file; a third
                            // one forces usage. A later -c or -o overwrites a value set this way.
                            if (sInputFile == "")
                                sInputFile = args[argIndex - 1];
                            else if (sOutputFile == "")
                                sOutputFile = args[argIndex - 1];
                            else
                                usage = true;
                        }
                        else
                            usage = true;
                        break;
                    }
                }
			}

            // An input file is always required. An output file is required except with -info or in
            // unpk mode, which writes no output file.
            if (sInputFile == "")
                usage = true;
            else
                if (!identifyFiles && command_found != 6 && sOutputFile == "")
                    usage = true;

            // Help is chosen by command_found and returns 1, so asking for help counts as failure.
            if (usage)
            {
                Console.WriteLine(AppVersion);
                
                if (command_found == 0)
                {
                    Console.WriteLine("usage: nvmresc (-font | -text | -image | -desc | -pk)");
                    Console.WriteLine("");
                    Console.WriteLine("-font to compile font file.");
                    Console.WriteLine("-text to compile string table file.");
                    Console.WriteLine("-desc to compile descriptor file.");
                    Console.WriteLine("-image to compile images.");
                    Console.WriteLine("-pk to create a pk file.");
                    Console.WriteLine("-unpk to unpack a pk file.");
                    Console.WriteLine("");
                    Console.WriteLine("To get specific help for one of the option use: nvmresc <mode_option>");
                    Console.WriteLine("E.g. to get help for image option: nvmresc -image");
                }
                else if (command_found == 1)
                {
                    Console.WriteLine("usage: -font -c resources.xml -o font.bin");
                    Console.WriteLine("");
                    Console.WriteLine("-c resources.xml is the file that define the fonts to be included.");
                    Console.WriteLine("-o font.bin      is the output binary file that will be generated.");
                    Console.WriteLine("");
                    Console.WriteLine("The resources.xml file will look like this:");
                    Console.WriteLine("<resources>");
                    Console.WriteLine("  <font_list>");
                    Console.WriteLine("    <font id=\"0\" chars_file=\"Font0_we.def\" name=\"Terminal\" size=\"6\" width=\"6\" height=\"8\" />");
                    Console.WriteLine("    <font id=\"1\" chars_file=\"Font0_we.def\" name=\"Terminal\" size=\"12\" width=\"12\" height=\"16\" />");
                    Console.WriteLine("  </font_list>");
                    Console.WriteLine("</resources>");
                    Console.WriteLine("");
                }
                else if (command_found == 2)
                {
                    Console.WriteLine("usage: -text -c resources.xml -o text.bin");
                    Console.WriteLine("");
                    Console.WriteLine("-c resources.xml is the file generated by the compiler, that must be processed.");
                    Console.WriteLine("-o text.bin      is the output binary file that will be generated.");
                    Console.WriteLine("-cf font0.def    is the font description file (e.g. font0.def).");
                    Console.WriteLine("-updcf           update the font description file on exit with new characters required.");
                    Console.WriteLine("-CustomFont      will use default custom font file (font0.def).");
                    Console.WriteLine("");
                    Console.WriteLine("The resources.xml file will look like this:");
                    Console.WriteLine("<resources>");
                    Console.WriteLine("  <string_table>");
                    Console.WriteLine("    <string id=\"0\" font=\"0\">Main Menu</string>");
                    Console.WriteLine("    <string id=\"1\">Setpoint</string>");
                    Console.WriteLine("  </string_table>");
                    Console.WriteLine("</resources>");
                    Console.WriteLine("");
                }
                else if (command_found == 3)
                {
                    Console.WriteLine("usage: -image [-d] -c resources.xml -o graph.bin");
                    Console.WriteLine("");
                    Console.WriteLine("-c resources.xml is the file that define the images to be included.");
                    Console.WriteLine("-o graph.bin     is the output binary file that will be generated.");
                    Console.WriteLine("-d               generate also the defines file (AGF_resources.c).");
                    Console.WriteLine("-p <path>        Directory prefix for all image file (added to src attribute of each image).");
                    Console.WriteLine("");
                    Console.WriteLine("The resources.xml file will look like this:");
                    Console.WriteLine("<resources>");
                    Console.WriteLine("  <image_list>");
                    Console.WriteLine("    <image id=\"0\" src=\"alarm24.bmp\" name=\"imgALARM\" />");
                    Console.WriteLine("    <image id=\"1\" src=\"service24.bmp\" />");
                    Console.WriteLine("  </image_list>");
                    Console.WriteLine("</resources>");
                    Console.WriteLine("");
                }
                else if (command_found == 4)
                {
                    Console.WriteLine("usage: -desc -c resources.xml -o desc.bin");
                    Console.WriteLine("");
                    Console.WriteLine("-c resources.xml is the file that define the images to be included.");
                    Console.WriteLine("-o desc.bin     is the output binary file that will be generated.");
                    Console.WriteLine("");
                    Console.WriteLine("The resources.xml file will look like this:");
                    Console.WriteLine("<resources>");
                    Console.WriteLine("  <descriptor_file>");
                    Console.WriteLine("    <app file_id=\"02\" file_name=\"app.o\" />");
                    Console.WriteLine("    <file tbl_id=\"1\" mpx=\"0\" file_id=\"01\" file_name=\"font.bin\" />");
                    Console.WriteLine("    <file tbl_id=\"3\" mpx=\"0\" file_id=\"06\" file_name=\"graph.bin\" />");
                    Console.WriteLine("    <file tbl_id=\"4\" mpx=\"1\" file_id=\"04\" file_name=\"text.bin\" />");
                    Console.WriteLine("    <file tbl_id=\"7\" mpx=\"0\" file_id=\"21\" file_name=\"MMI.o\" />");
                    Console.WriteLine("    <file tbl_id=\"6\" mpx=\"0\" file_id=\"06\" file_name=\"graph.bin\" />");
                    Console.WriteLine("    <file tbl_id=\"4\" mpx=\"2\" file_id=\"12\" file_name=\"text_EN.bin\" />");
                    Console.WriteLine("  </descriptor_file>");
                    Console.WriteLine("</resources>");
                    Console.WriteLine("");
                    Console.WriteLine("alternate usage: -desc -info desc.bin");
                    Console.WriteLine("");
                    Console.WriteLine("Print information on descriptor. Input file can be a descriptor or a package.");
                    Console.WriteLine("");
                }
                else if (command_found == 5)
                {
                    Console.WriteLine("usage: -pk -c resources.xml -o app.pk");
                    Console.WriteLine("");
                    Console.WriteLine("-c resources.xml is the file that define the images to be included.");
                    Console.WriteLine("-o app.pk        is the output binary file that will be generated.");
                    Console.WriteLine("");
                    Console.WriteLine("The description file is generated automatically using information in package section.");
                    Console.WriteLine("The resources.xml file will look like this:");
                    Console.WriteLine("<resources>");
                    Console.WriteLine("  <package>");
                    Console.WriteLine("    <app file_name=\"main.o\" />");
                    Console.WriteLine("    <ui  file_name=\"useri.o\" />");
                    Console.WriteLine("    <grp file_name=\"graph.bin\" />");
                    Console.WriteLine("    <file tbl_id=\"1\" mpx=\"0\" file_id=\"01\" file_name=\"font.bin\" />");
                    Console.WriteLine("    <file file_id=\"22\" file_name=\"task2.o\" />");
                    Console.WriteLine("    <text lang=\"1\" src=\"text_EN.rc\" font=\"font_WE.bin\" />");
                    Console.WriteLine("    <text lang=\"2\" src=\"text_IT.rc\" font=\"font_WE.bin\" />");
                    Console.WriteLine("    <text lang=\"3\" src=\"text_RU.rc\" font=\"font_RU.bin\" chars_file=\"font0.def\" />");
                    Console.WriteLine("  </package>");
                    Console.WriteLine("</resources>");
                    Console.WriteLine("");
                    Console.WriteLine("- mpx and lang attribute have the same meaning.");
                    Console.WriteLine("- file_id is specified as 2 hex digits.");
                    Console.WriteLine("- if file_id is not specified, the next free id from 0x31 is used.");
                    Console.WriteLine("- for special tags (e.g. <app>) a predefined file_id will be used.");
                    Console.WriteLine("- file_name, when specified, must refer to an existing file.");
                    Console.WriteLine("- the <text> tag will compile the string table file specified in src,");
                    Console.WriteLine("    using the font characters specified in chars_file.");
                    Console.WriteLine("    If chars_file is not specified, will use the font name with .def extension.");
                    Console.WriteLine("");
                    Console.WriteLine("alternative usage: -pk -info [-march=<device1>] [-march=<device2>] -c app.pk");
                    Console.WriteLine("");
                    Console.WriteLine("  Give resource information of the specified package.");
                    Console.WriteLine("     -c app.pk    is the PK file.");
                    Console.WriteLine("     -march       check if specified device can run the application.");
                    Console.WriteLine("");
                }
                else if (command_found == 6) // unpk
                {
                    Console.WriteLine("usage: -unpk [-info] app.pk");
                    Console.WriteLine("");
                    Console.WriteLine("  Unpack all files inside the pk package.");
                    Console.WriteLine("  Print also information about the descriptor file.");
                    Console.WriteLine("     app.pk       is the PK file.");
                    Console.WriteLine("     -info        don't extract files, just print informations.");
                    Console.WriteLine("");
                }

                Console.WriteLine("");
                return 1;
            }

            // Checked for every mode before any compiler runs. The "file:0: error:" form matches
            // the other diagnostics in this method.
            if (!File.Exists(sInputFile))
            {
                Console.WriteLine(sInputFile + ":0: error: nvmresc input file not found (" + sInputFile + ")");
                return 1;
            }
#endregion

            // An exception from any mode becomes one diagnostic line and exit code 1. An
            // XmlException reports its XML line number in place of 0.
            try
            {
                // string table
                if (command_found == 2)
                {
                    stringTableCompiler = new TextCompiler();
                    stringTableCompiler.CharFile = charFile;
                    stringTableCompiler.UpdateCF = updateCharFile;
                    // A negative result from CompileStringTable marks failure.
                    i = stringTableCompiler.CompileStringTable(sInputFile, sOutputFile);
                    if (i < 0)
                        rVal = 1;
                }
                // build font
                else if (command_found == 1)
                {
                    // Three cases. bFontName (font options given after the last -n, or with no -n)
                    // builds one more font from the input and writes. buildFont (from -n or -a)
                    // writes the fonts already collected. With no font option at all, the input is
                    // an XML resource description compiled by Compile.
                    if (bFontName)
                    {
                        if (fontCompiler.UseBmpToIntegrateFont != 0)
                        {
                            FileInfo thePath = new FileInfo(sOutputFile);
                            // The extension in the output path is replaced, so "font.bin" becomes
                            // "font.bmp" in the same directory.
                            fontCompiler.BmpFontFile = thePath.FullName.Replace(thePath.Extension, ".bmp");
                        }

                        fontCompiler.AddFontFromTrueType(sInputFile);
                        fontCompiler.WriteOutputFontFile(sOutputFile);

                        if (DebugMode)
                        {
                            // Reports UseDll, which -lowdetails clears.
                            if (fontCompiler.UseDll)
                                Console.WriteLine("DLL was used.");
                            else
                                Console.WriteLine("DLL was NOT used.");
                        }
                    }
                    else if (buildFont)
                        fontCompiler.WriteOutputFontFile(sOutputFile);
                    else if (fontOptionGiven == false)
                        fontCompiler.Compile(sInputFile, sOutputFile);
                }
                // Image
                else if (command_found == 3)
                {
                    imageCompiler = new ImageCompiler();
                    if (bGeneratedDefines)
                    {
                        // The defines file goes in the output file's directory, joined with a
                        // backslash.
                        imageCompiler.DefinesFile = new FileInfo(sOutputFile).DirectoryName + "\\AGF_resources.c";
                    }

                    imageCompiler.DirPrefix = imagesDirPrefix;
                    imageCompiler.Compile(sInputFile, sOutputFile);
                }
                // descriptor
                else if (command_found == 4)
                {
                    // Starts at 0 because the -info path never sets i, so that path does not fail
                    // this branch by itself.
                    i = 0;
                    if (!identifyFiles)
                    {
                        descrCompiler = new DescrCompiler();
                        i = descrCompiler.Compile(sInputFile, sOutputFile);
                    }
                    else
                    {
                        descrCompiler = new DescrCompiler();
                        TPackageResourceCounter pkInfo = new TPackageResourceCounter();
                        List<DescrCompiler.TDescriptorEntry> list = null;
                        // If the input loads as a package, the descriptor is taken from the
                        // package file with this fixed id. Otherwise the input file itself is
                        // decoded as a descriptor.
                        if (pkInfo.CalculateResourceUsed(sInputFile))
                        {
                            // Uses the same fixed descriptor id as the unpack branch; null when
                            // the package has no such file.
                            TPackageResourceCounter.TPKFile descriptor = pkInfo.GetFile(6291454);
                            if (descriptor != null)
                                list = descrCompiler.DecodeDescriptor(descriptor.content);
                            List<TPackageResourceCounter.TMPXInfo> mpxList = pkInfo.GetMPXInfo();
                            foreach (TPackageResourceCounter.TMPXInfo block in mpxList)
                            {
                                // The label is padded to 7 characters, such as "MPX1:  ", then
                                // each file id follows as two hex digits and a comma.
                                Console.Write(("MPX" + block.mpx + ": ").PadRight(7));
                                foreach (int fileId in block.FilesInMpx)
                                {
                                    Console.Write("{0:X2}, ", fileId);
                                }
                                Console.WriteLine();
                            }
                        }
                        else
                            list = descrCompiler.DecodeDescriptor(sInputFile);

                        if (list != null)
                        {
                            Console.WriteLine();
                            Console.WriteLine("Descriptor details:");
                            for (int d = 0; d < list.Count; d++)
                            {
                                // One row per entry: the index padded to 3 ("0: "), tbl_id padded
                                // to 2, then assign, mpx, and file_id in both hex and decimal.
                                Console.Write((d.ToString() + ":").PadRight(3) + " tbl_id=" + list[d].tbl_id.ToString().PadRight(2) + " assign=" + list[d].assign);
                                Console.Write(" mpx=" + list[d].mpx.ToString().PadRight(2));
                                Console.Write(" file_id=0x" + list[d].file_id.ToString("X2") + " file_id=" + list[d].file_id.ToString().PadRight(2));
                                Console.WriteLine();
                            }
                        }
                    }
                    if (i < 0)
                        rVal = 1;
                }
                // package
                else if (command_found == 5)
                {
                    // Without -info the package is compiled first and then the new file is
                    // analysed. With -info, reusing sOutputFile points the analysis at the input
                    // package.
                    i = 0;
                    if (!identifyFiles)
                    {
                        packageCompiler = new PackageCompiler();
                        i = packageCompiler.Compile(sInputFile, sOutputFile);
                        // A failed compile returns 1 at once, skipping the resource report and
                        // device checks.
                        if (i < 0)
                            return 1;
                    }
                    else
                        sOutputFile = sInputFile;

                    TPackageResourceCounter pkInfo = new TPackageResourceCounter();
                    // The memory notes for the UI and MAIN parts print only when analysis
                    // succeeds; UpdateSymFile is called either way.
                    if (pkInfo.CalculateResourceUsed(sOutputFile))
                    {
                        Console.WriteLine(sOutputFile + ":0: note: UI:   e2p=" + pkInfo.MaxE2P_UI + ", ram=" + pkInfo.MaxRAM_UI + ", rom=" + pkInfo.MaxROM_UI);
                        Console.WriteLine(sOutputFile + ":0: note: MAIN: e2p=" + pkInfo.MaxE2P + ", ram=" + pkInfo.MaxRAM + ", rom=" + pkInfo.MaxROM + ", upload=" + pkInfo.MaxUPLOAD);
                    }
                    pkInfo.UpdateSymFile(sOutputFile);

                    // Every -march device is checked. A failing one sets i to -1 but the loop goes
                    // on, so all devices are reported.
                    foreach (string device in listArchitectures)
                    {
                        if (pkInfo.CheckMemory(device) < 0)
                        {
                            Console.WriteLine(sOutputFile + ":0: error: Can't run on " + device);
                            i = -1;
                        }
                        else if (DebugMode)
                        {
                            Console.WriteLine(sOutputFile + ":0: note: Can run on " + device);
                        }
                    }
                    if (i < 0)
                        rVal = 1;
                }
                // Unpack
                else if (command_found == 6)
                {
                    // i is not changed again in this branch, so an invalid PK file only prints a
                    // message and the exit code stays 0.
                    i = 0;
                    descrCompiler = new DescrCompiler();
                    TPackageResourceCounter pkInfo = new TPackageResourceCounter();
                    List<DescrCompiler.TDescriptorEntry> list = null;
                    if (pkInfo.CalculateResourceUsed(sInputFile))
                    {
                        Console.WriteLine("Extracting files:");
                        foreach (TPackageResourceCounter.TPKFile someFile in pkInfo.GetFiles())
                        {
                            Console.Write("File 0x" + someFile.id.ToString("X8") + ": ");

                            // Indexed by the value GetFileType returns; values outside the table
                            // are printed as a number. Index 9 is the "VM " entry, which also gets
                            // the RAM and E2P figures below.
                            string[] types = { "DES", "MSK", "FON", "TXT", "GRP", "LST", "ANI", "Generic", "Reserved", "VM ", "ZIP" };
                            int fType = pkInfo.GetFileType(someFile.content);
                            if (fType < 0 || fType >= types.Length)
                                Console.Write("type=" + fType);
                            else
                                Console.Write("type=" + types[fType]);
                            
                            if (!identifyFiles)
                            {
                                // The name uses only the low byte of the id in lower-case hex: id
                                // 0x00000031 gives "u_31.bin", written to the working directory.
                                // Ids that differ only above the low byte give the same name, and
                                // the later file overwrites the earlier one.
                                string defaultName = "u_" + (someFile.id & 0xFF).ToString("x2") + ".bin";
                                File.WriteAllBytes(defaultName, someFile.content);
                                Console.Write(" saved as " + defaultName);
                            }

                            Console.Write(", " + someFile.content.Length.ToString() + " bytes");
                            if (fType == 9) Console.Write(", RAM:" + someFile.MaxRAM + ", E2P:" + someFile.MaxE2P);
                            Console.WriteLine();
                        }

                        Console.WriteLine();
                        Console.WriteLine("Descriptor decode (hex values):");
                        List<TPackageResourceCounter.TMPXInfo> mpxList = pkInfo.GetMPXInfo();
                        // The descriptor is decoded after extraction, so its details print after
                        // the file list and the MPX summary.
                        TPackageResourceCounter.TPKFile descriptor = pkInfo.GetFile(6291454);
                        if (descriptor != null)
                            list = descrCompiler.DecodeDescriptor(descriptor.content);
                        foreach (TPackageResourceCounter.TMPXInfo block in mpxList)
                        {
                            Console.Write(("MPX" + block.mpx + ": ").PadRight(7));
                            foreach (int fileId in block.FilesInMpx)
                            {
                                Console.Write("{0:X2}, ", fileId);
                            }
                            Console.WriteLine();
                        }
                    }
                    else
                        Console.WriteLine("Invalid PK file.");

                    if (list != null)
                    {
                        Console.WriteLine();
                        Console.WriteLine("Descriptor details:");
                        for (int d = 0; d < list.Count; d++)
                        {
                            Console.Write((d.ToString() + ":").PadRight(3) + " tbl_id=" + list[d].tbl_id.ToString().PadRight(2) + " assign=" + list[d].assign);
                            Console.Write(" mpx=" + list[d].mpx.ToString().PadRight(2));
                            Console.Write(" file_id=0x" + list[d].file_id.ToString("X2") + " file_id=" + list[d].file_id.ToString().PadRight(2));
                            Console.WriteLine();
                        }
                    }
                    if (i < 0)
                        rVal = 1;
                }
            }
            catch (System.Xml.XmlException xE)
            {
                // XmlException carries the line of the XML error, which replaces the 0 used
                // elsewhere.
                Console.WriteLine(sInputFile + ":" + xE.LineNumber + ": error: " + xE.Message);
                rVal = 1;
            }
            catch (Exception e)
            {
                Console.WriteLine(sInputFile + ":0: error: " + e.Message);
                rVal = 1;
            }

			// Any failure in any branch collapses to exit code 1.
			if (rVal == 0)
				return 0; // everythings OK
			else
				return 1; // problems encountered
		}

		/// <summary>
		/// Returns "" when the index is past the end of args. Strips one pair of surrounding double
		/// quotes, so an argument written as "my file.bin" with the quotes kept becomes my
		/// file.bin.
		/// </summary>
		private static string GetStringOption(string[] args, int iIndex)
		{
			if (iIndex < args.Length)
			{
				string sRetVal = args[iIndex];
				if (sRetVal.StartsWith("\"") && sRetVal.EndsWith("\""))
					sRetVal = sRetVal.Substring(1, sRetVal.Length - 2);

				return sRetVal;
			}
			else
				return "";
		}

		/// <summary>
		/// Parses with the current culture, which Main sets to en-US. Any failure, including an
		/// index past the end of args, returns 0.
		/// </summary>
		private static double GetNumOption(string[] args, int iIndex)
		{
			try
			{
				return (double.Parse(args[iIndex]));
			}
			catch 
			{
				return 0;
			}
		}
	}
}
