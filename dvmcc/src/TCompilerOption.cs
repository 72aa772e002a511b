/*
 * Turns a dvmcc command-line argument array into option fields, and adds include directories and
 * macro definitions to the TDVMCompiler passed in. ParseCommandLine walks the arguments once from
 * left to right. GetString advances the shared index to take an option's value, so a later
 * argument overrides an earlier one for the same field. No arguments at all, or a bad -I or -D
 * entry, prints the usage text from HelpCommandLine and returns -1. Otherwise the default output
 * file and the optimize flags are derived after the loop, and 1 is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace dvmcc
{
    /// <summary>
    /// Plain holder of option values. Integer flags use 0 for off and 1 for on, and fields without
    /// an initializer start at 0.
    /// </summary>
    public class TCompilerOption
    {
        /// <summary>
        /// The character map file read for custom fonts is set by -cf, and -updcf copies it into
        /// OutputUsedCharMapFile.
        /// </summary>
        public string InputUsedCharMapFile = "";
        public string OutputUsedCharMapFile = "";

        // compiler configuration from command line
        public int GenerateCArray = 1;
        public int DebugLogLevel = 1;
        public string IncludeDir = "";
        public string CompDevice = "";
        public string OutputFile = "";
        public string CompileSource = "";

        public string DorreviaOutputFile = "main_nvmcc.c";

        /// <summary>
        /// This is the same array object that was passed to ParseCommandLine, so the blanking done
        /// for -ep shows through it.
        /// </summary>
        public String[] argsData;

        public int Log_DetailsLevel;
        public int GenerateDebugInfo;
        public int NoNVMBCodeAddr ;
        public int DisableConversionWarning ;
        public int QuickRunTest;

        public int GenerateSysC;
        /// <summary>
        /// Not initialized here, so it starts at 0. After parsing, Optimize_RemoveUnused,
        /// Optimize_AdditionalOpcodes and Optimize_PostIncr are copied from it.
        /// </summary>
        public int Optimize_PackInstruction;
        public int ModbusTableToExportTable;
        public int FullCharOnUnicodeText = 0;
        public int NotifyUnicodeUsage;
        public int UseCompileDate = 0;
        public int SkipAll;
        public int LinkMode;
        public int Optimize_RemoveUnused;
        public int Optimize_AdditionalOpcodes;
        public int Optimize_PostIncr;
        public int AllowAutoFloatToIntTranslation=0;
        public String AddExternalPath="";

        public bool PrintInfoLine = false;
        public bool DoNotCallNvmcc = false;

        public void HelpCommandLine()
        {
            Console.Clear();

            Console.WriteLine("Usage:");
            Console.WriteLine("  dvmcc [-O0] [-dy] <sourcefile> [-I<dir>]");
            Console.WriteLine("or");
            Console.WriteLine("  dvmcc [-O0] [-dy] [-g] <linkfile list> [-c <sourcefile>] [-o <outputfile>] [-I<dir>]");
            Console.WriteLine("");
            Console.WriteLine("      -O0         disable optimization");
            Console.WriteLine("      -dx <val>   debug log level 1 2 3 4, 1 default ");
            Console.WriteLine("      -skip       do not perform any operation");
            Console.WriteLine("      -quickrun   try to run compiled application in a simple VM environment");
            Console.WriteLine("      -g          generate debug info");
            Console.WriteLine("      -I<dir>     include directory (must terminate with slash)");
            Console.WriteLine("      -D<name>[=<value>]  define symbol");
            Console.WriteLine("      -DModbusTableToExportTable  generate the exportvar table from modbusdecl instructions");
            Console.WriteLine("      -cf <font0.def> use custom font definition <font0.def>");
            Console.WriteLine("      -UseCompileDate use compile date as application date");
            Console.WriteLine("      -march=<device> compile for a specific device (and check memory limits)");
            Console.WriteLine("      -c  <file>   compile file");
            Console.WriteLine("      -dc <file>   dvmcc compile file");
            Console.WriteLine("      -o <file>    output file");
            Console.WriteLine("      -do <file>   dvmcc output file");
            Console.WriteLine("      -AllowAutoFloatToIntTranslation    float to int trasaltion");
        }

        /// <summary>
        /// Returns 1 on success and -1 when usage was printed. On -1 the fields may hold partly
        /// parsed values, and comp may already hold include directories and macros added before the
        /// bad option.
        /// </summary>
        public int ParseCommandLine(TDVMCompiler comp, String[] CmdLine)
        {
            int i = 0;
            bool bBadOption = false;

            if (CmdLine.Length == 0)
            {
                HelpCommandLine();
                return -1;
            }

            argsData = CmdLine;

            // Reset so that a name from an earlier parse cannot carry over into -updcf.
            InputUsedCharMapFile = "";
            OutputUsedCharMapFile = "";

            // Each branch leaves i on the last argument it used, and the shared i++ at the bottom
            // moves on to the next one. Arguments starting with '-' that match no branch are
            // skipped without error.
            while (CmdLine.Length > i)
            {
                if (CmdLine[i] == "-dy")
                {
                    // -dy turns on the highest detail level, the global debug log level and debug
                    // info together.
                    Log_DetailsLevel = 100;
                    TDebugLog.LogLevel = TDebugLog.LOGLEVEL4;
                    GenerateDebugInfo = 1;
                }
                else if (CmdLine[i] == "-dx")
                {
                    // Keeps the current level when the next argument is missing or not a number,
                    // so '-dx abc' leaves 1. The following argument, if there is one, is consumed
                    // either way.
                    int x = DebugLogLevel;

                    if (Int32.TryParse(GetString(CmdLine, ref i), out x))
                        DebugLogLevel = x;
                }
                else if (CmdLine[i] == "-nocodeaddr")
                {
                    NoNVMBCodeAddr = 1;
                }
                else if (CmdLine[i] == "-W-conversion")
                {
                    DisableConversionWarning = 1;
                }
                else if (CmdLine[i] == "-Wconversion")
                {
                    DisableConversionWarning = 0;
                }
                else if (CmdLine[i] == "-quickrun")
                {
                    QuickRunTest = 1;
                }
                else if (CmdLine[i] == "-AllowAutoFloatToIntTranslation")
                {
                    AllowAutoFloatToIntTranslation = 1;
                }
                else if (CmdLine[i] == "-g")
                {
                    GenerateDebugInfo = 1;
                }
                else if (CmdLine[i] == "-sysc")
                {
                    GenerateSysC = 1;
                }
                else if (CmdLine[i] == "-carray")
                {
                    GenerateCArray = 1;
                }
                else if (CmdLine[i] == "-O0")
                {
                    Optimize_PackInstruction = 0;
                }
                else if (CmdLine[i] == "-onlyexportvar")
                {
                    ModbusTableToExportTable = 1;
                }
                else if (CmdLine[i] == "-FullCharOnUnicodeText" || CmdLine[i] == "-CustomFont")
                {
                    // -CustomFont is treated the same as -FullCharOnUnicodeText.
                    FullCharOnUnicodeText = 1;
                    NotifyUnicodeUsage = 0;
                }
                else if (CmdLine[i] == "-cf")
                {
                     FullCharOnUnicodeText = 1;
                    NotifyUnicodeUsage = 0;
                    // The font definition file is the argument after -cf.
                    InputUsedCharMapFile = GetString(CmdLine, ref i);
                }
                else if (CmdLine[i] == "-updcf")
                {
                    // Copies the map file name as set so far, so -updcf only has effect when it
                    // comes after -cf. Otherwise it copies an empty string.
                    OutputUsedCharMapFile = InputUsedCharMapFile;
                }
                else if (CmdLine[i] == "-UseCompileDate")
                {
                    UseCompileDate = 1;
                }
                else if (CmdLine[i] == "-skip")
                {
                    SkipAll = 1;
                }
                else if (CmdLine[i] == "-march=")
                {
                    // Only the exact token '-march=' matches, and the device name is the next
                    // argument. Short names are mapped to full ones, so mcx15 becomes mcx15b.
                    CompDevice = GetString(CmdLine, ref i);

                    if (CompDevice == "cstfr1c") CompDevice = "cstfr1";
                    else if (CompDevice == "mcx08") CompDevice = "mcx08m";
                    else if (CompDevice == "mcx15") CompDevice = "mcx15b";
                    else if (CompDevice == "mcx20") CompDevice = "mcx20b";
                }
                else if (CmdLine[i].StartsWith("-I"))
                {
                    // Stepping back lets GetString return this same argument, so '-I../inc/'
                    // yields '../inc/' once the two-character prefix is removed. A bare '-I'
                    // leaves an empty name and fails the parse.
                    i--;

                    String s = GetString(CmdLine, ref i);
                    s = s.Remove(0, 2);
                    if (s == "") bBadOption = true; else comp.IncludeDirectoryList.Add(s);
                }
                else if (CmdLine[i] == "-L")
                {
                    // The argument after -L is consumed and discarded.
                    GetString(CmdLine, ref i);
                }
                else if (CmdLine[i] == "-c")
                {
                    CompileSource = GetString(CmdLine, ref i);
                }
                else if (CmdLine[i] == "-o")
                {
                    OutputFile = GetString(CmdLine, ref i);
                }
                else if (CmdLine[i].StartsWith("-D"))
                {
                    TToken value = new TToken();

                    i--;

                    String[] l;

                    String s = GetString(CmdLine, ref i);
                    s = s.Remove(0, 2);

                    // '-DSPEED=10' splits into SPEED and 10 and becomes a macro whose value is one
                    // token. '-DDEBUG' (no '='), or a value that itself contains '=', gives other
                    // than two parts and fails the parse.
                    l = s.Split('=');
                    if (l.Length == 2)
                    {
                        TMacroDef md = new TMacroDef();
                        md.DefineName = l[0];
                        md.SourcePos = new TSourcePos("args", 0, 0);
                        value = NewMacroValueToken(l[1]);

                        md.Value = new List<TToken>();
                        md.Value.Add(value);
                        comp.MacroList.Add(md);
                        
                    }
                    else
                        bBadOption = true;
                }
                else if (CmdLine[i] == "-pl")
                {
                    PrintInfoLine = true;
                }
                else if (CmdLine[i] == "-ep")
                {
                    AddExternalPath = GetString(CmdLine, ref i);
                    // The option and its value are blanked in the array, which argsData also
                    // refers to.
                    CmdLine[i]="";
                    CmdLine[i-1]="";
                }
                else if (!CmdLine[i].StartsWith("-"))
                {
                    // Only the first plain argument becomes the source. Any further ones are
                    // consumed and ignored, but they still set LinkMode. Stepping back makes
                    // GetString return this same argument, as for "-I".
                    i--;
                    if ((CompileSource == null) || (CompileSource.Length == 0))
                        CompileSource = GetString(CmdLine, ref i);
                    else
                        GetString(CmdLine, ref i); // skip it

                    LinkMode = 1;
                }

                // Checked after each argument, so parsing stops at the first bad -I or -D.
                if (bBadOption)
                {
                        HelpCommandLine();
                    return -1;
                }

                i++;
            }

            // 'dvmcc prog.c' gives the output file 'prog.c.o'. With no source at all the result is
            // '.o'.
            if ((OutputFile == null) || (OutputFile == ""))
            {
                OutputFile = CompileSource + ".o";
            }

            // The three later optimize flags follow Optimize_PackInstruction, so -O0 turns all
            // four off.
            Optimize_RemoveUnused = Optimize_PackInstruction;
            Optimize_AdditionalOpcodes = Optimize_PackInstruction;
            Optimize_PostIncr = Optimize_PackInstruction;
            
            return 1;
        }

        private TToken NewMacroValueToken(String value)
        {
            TToken tk = new TToken();
            tk.Type = TTokenType.TOKEN_METHODCALL;
            tk.s = value;
            tk.Line = 0;
            tk.Column = 0;
            tk.SubTokens = new List<TToken>();

            return tk;
        }

        /// <summary>
        /// Advances i to the next argument and returns it. When i is already the last index it
        /// returns null and leaves i unchanged. For {'-o','x.bin'} with i = 0, i becomes 1 and
        /// 'x.bin' is returned.
        /// </summary>
        public String GetString(String[] sLocal, ref int i)
        {
            if ((i + 1) < sLocal.Length)
            {
                i++;
                return sLocal[i];
            }
            return null;
        }
    }
	
}
