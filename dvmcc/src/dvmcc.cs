/*
 * Drives one compile from the command line and holds shared support types. Main parses the
 * options, prints a banner, defines version and date macros and compiles. When there are no errors
 * it links and generates output through export_nvmcc, then prints all errors. Unless disabled, it
 * then runs the back-end through TOldCompiler and prints each message mapped back to its original
 * source line. TSourcePos and TMacroDef are serializable records, TDebugLog filters console output
 * by a global level, and TCount raises UseCount on everything reachable from nvmlib_Startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using dvmcc;
using System.Xml;
using System.Xml.Serialization;

namespace dvmcc
{
    [Serializable]
    public class TMacroDef
    {
        public TSourcePos SourcePos;
        public String DefineName;
        public List<String> Params;
        public List<TToken> Value;

        // to avoid recursively expansions!
        [XmlIgnore]
        public Boolean InExpansion;

        /// <summary>
        /// Written as an XML attribute so that serialized dumps show the macro's name; the empty
        /// setter makes deserialization ignore it.
        /// </summary>
        [XmlAttribute]
        public String DebugStr 
        { 
            get { return DefineName; } 
            set { } 
        }
    }

    [Serializable]
    public class TSourcePos {
        public String SourceFile;
        public int SourceLine;
        public int SourceColumn;

        public TSourcePos(String cFile, int iLine, int iColumn) {
            SourceFile = cFile;
            SourceLine = iLine;
            SourceColumn = iColumn;
        }

        /// <summary>
        /// Copies the three fields into this instance, so later changes to src do not show up here.
        /// </summary>
        public void copy(TSourcePos src) {
            this.SourceFile = src.SourceFile;
            this.SourceLine = src.SourceLine;
            this.SourceColumn = src.SourceColumn;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public TSourcePos() { }
    }

    
    /// <summary>
    /// Lower levels matter more: a message is printed when its level is at most LogLevel, so at the
    /// default of 3 only LOGLEVEL4 messages are hidden.
    /// </summary>
    public static class TDebugLog
    {
        public static int LogLevel = 3;
        public static int LOGLEVEL1 = 1; // error
        public static int LOGLEVEL2 = 2; // log
        public static int LOGLEVEL3 = 3; // debug
        public static int LOGLEVEL4 = 4; // specific debug

        /// <summary>
        /// Takes no arguments and does nothing.
        /// </summary>
        public static void DebugLog()
        {
        }

        public static void DebugLog(int logLev, string sLog)
        {
            if (logLev <= LogLevel)
                Console.WriteLine(sLog);
        }
    }

    
    class Program
    {
        /// <summary>
        /// Set by WriteCompilerInfo from the assembly version; AppVer reads 0 before that call.
        /// </summary>
        public static int AppFullVer;

        public static int AppVer
        {
            // Drops the build part, leaving Major*100+Minor.
            get { return AppFullVer / 10000; }
        }

        /// <summary>
        /// Returns -1 when command-line parsing fails and 2 when the source is missing or any
        /// compile, link or back-end error remains; otherwise returns 0.
        /// </summary>
        static int Main(string[] args)
        {
            TDVMCompiler comp = new TDVMCompiler();
            TDVMLinker linker = new TDVMLinker();
            TOldCompiler cc = new TOldCompiler();
            bool res = false;

            Utils.XMLSerializationTypes = new Type[]    {   typeof(TCompiledConstExpr),
                                                            typeof(TExprVarDecl)
                                                        };


            comp.IncludeDirectoryList.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            int iComm = comp.CompOption.ParseCommandLine(comp, args);
            if (iComm < 0)
                return -1;

            string cFile = comp.CompOption.CompileSource;

            // Must come before the version macros below, because it sets AppFullVer, which AppVer
            // reads.
            WriteCompilerInfo(comp);

            if (!File.Exists(cFile))
            {
                TDebugLog.DebugLog(TDebugLog.LOGLEVEL1 ,"File " + cFile + " does not exist.");
                return 2;
            }

            comp.AddMacroDef("_MCX_COMP_VER_", AppVer.ToString(""));
            comp.AddMacroDef("mcx_comp_ver",   AppVer.ToString(""));

            //vendorID 0
            comp.AddMacroDef("nvmcc_VendorID", "0");

            DateTime origin = new DateTime(1970, 1, 1);
            // Seconds from the Unix epoch to the build date: ToFileTime gives 100-nanosecond
            // ticks, and 10000000 of them make one second.
            comp.AddMacroDef("nvmcc_CompileDate", ((GetBuildDate().ToFileTime() - origin.ToFileTime()) / 10000000).ToString());

            FileInfo fi = new FileInfo(cFile);
            comp.Compile(cFile);


            for (int i = 0; i < comp.IncludedModule.Count; i++)
            {
                TDebugLog.DebugLog(TDebugLog.LOGLEVEL4, "file included: " + comp.IncludedModule[i].ToString());
            }

            if (comp.CompOption.GenerateDebugInfo >= 1 && comp.CompOption.Log_DetailsLevel >= 100)
            {
                // This dump and the one after linking go to the same .xml path, so the later one
                // replaces this one.
                Utils.SaveXMLParams(Path.ChangeExtension(cFile, ".xml"), comp);
            }

            // Linking runs only after an error-free compile, and link errors are added to
            // ParseErrors so they print with the rest.
            if (comp.TotalErrors == 0)
            {
                linker.LinkParse(comp.Global);

                for (int i = 0; i < linker.LinkErrors.Count; i++)
                {
                    comp.ParseErrors.Add(linker.LinkErrors[i]);
                }

                if (comp.CompOption.GenerateDebugInfo >= 1 && comp.CompOption.Log_DetailsLevel >= 100)
                {
                    Utils.SaveXMLParams(Path.ChangeExtension(cFile, ".xml"), comp);
                }
            }

            // TotalErrors is read again here, after the link errors have been added.
            if (comp.TotalErrors == 0)
            {
                TDebugLog.DebugLog(TDebugLog.LOGLEVEL4, "generating file....");
                export_nvmcc.GenerateNvmcompiler(comp);
                TDebugLog.DebugLog(TDebugLog.LOGLEVEL4, "generated....");
            }


            for (int i = 0; i < comp.ParseErrors.Count; i++)
            {
                Console.WriteLine(comp.ParseErrors[i].ToString());
            }

            //call nvmcc
            if (!comp.CompOption.DoNotCallNvmcc && comp.TotalErrors == 0)
            {
                // OpenWithStartInfo changes this args array in place.
                res = cc.OpenWithStartInfo(comp.CompOption, args);

                int Total = cc.GetNumCompOutMsg();

                // The symbol file is rewritten only when the back-end reported no error lines and
                // could be started at all, since ParseOSym loads the .o.sym it produced.
                if (!res)
                {
                    cc.ParseOSym(comp, cFile, fi);
                }

                // Plain lines are printed as received, and messages about any file other than
                // DorreviaOutputFile are printed unchanged. For messages about that generated
                // file, the row is looked up in SrcFileAlign and shown with the original file and
                // line; the raw position is logged only at level 4. Rows past the end of the table
                // are printed unmapped.
                for (int i = 0; i < Total; i++)
                {
                    TcompilerOutput Out = cc.GetCompOutMsgString(i);
                    if (Out.IsData())
                        TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, Out.GetSrcData());
                    else if (Out.GetSrcString() != comp.CompOption.DorreviaOutputFile)
                    {
                        TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, Out.GetSrcString() + ":" + Out.GetSrcPos() + ":" + Out.GetSrcTypeMsg() + ":" + Out.GetSrcData());
                    }
                    else
                    {
                        if (Out.GetSrcPos() < comp.SrcFileAlign.Count)
                        {
                            TSourcePos src = comp.SrcFileAlign[Out.GetSrcPos()].getsrcPos();
                            TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, src.SourceFile + ":" + src.SourceLine + ":" + Out.GetSrcTypeMsg() + ":" + Out.GetSrcData());
                            TDebugLog.DebugLog(TDebugLog.LOGLEVEL4, Out.GetSrcString() + ":" + Out.GetSrcPos() + ": note: original error line");
                        }
                        else
                        {
                            TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, Out.GetSrcString() + ":" + Out.GetSrcPos() + ":" + Out.GetSrcTypeMsg() + ":" + Out.GetSrcData());
                        }
                    }
                }
            }

            if (comp.TotalErrors > 0 || res)
                return 2;
            return 0;
        }

        static private void WriteCompilerInfo(TDVMCompiler comp)
        {
            string AppVerStr = "";
            string[] commArgs = comp.CompOption.argsData;

            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Example: version 3.5 with build 1234 gives AppFullVer 3051234, AppVer 305 and the
            // text 3.05, followed by the build date as yyMMdd.
            AppFullVer = ((version.Major * 100 + version.Minor) * 10000 + version.Build);
            DateTime now = GetBuildDate();
            AppVerStr = (AppVer / 100).ToString() + "." + (AppVer % 100).ToString("00");
            AppVerStr = AppVerStr + " (" + now.ToString("yyMMdd") + ")";

            TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, "MCX pre-compiler v" + AppVerStr);
            TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, "compiling " + comp.CompOption.CompileSource + " with options " + String.Join(" ", commArgs));
            TDebugLog.DebugLog(TDebugLog.LOGLEVEL1, comp.CompOption.CompileSource);
        }

        /// <summary>
        /// Adds Build days and Revision two-second steps to the fixed base date, so the result
        /// depends only on the assembly version numbers.
        /// </summary>
        private static DateTime GetBuildDate()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            
            return new DateTime(2000, 1, 1)
                .AddDays(version.Build).AddSeconds(version.Revision * 2);
        }
    }


    /// <summary>
    /// Walks from nvmlib_Startup through function bodies and raises UseCount on each function,
    /// class, variable, type definition and variable type it meets; items never reached keep their
    /// count.
    /// </summary>
    [Serializable]
    public class TCount
    {
        /// <summary>
        /// Does nothing when cd has no nvmlib_Startup member or that member is not a function.
        /// </summary>
        public void CountParse(TClassDef cd)
        { 
            Object fdSub = null;
            
            fdSub = cd.FindSubItem("nvmlib_Startup");
            if (fdSub == null || !(fdSub is TFunctionDef))
                return;

            Count((TFunctionDef)fdSub);
        }

        /// <summary>
        /// Every visit raises the function's count, and the parent class's count is set to 1 if it
        /// is still 0. Parameters and body are walked only on the first visit, which stops endless
        /// recursion through recursive calls. Returns true only on that first visit.
        /// </summary>
        bool Count(TFunctionDef fd) 
        {
            bool Replaced = false;

            if (fd == null)
                return false;

            fd.UseCount++;

            if (fd.Parent != null && fd.Parent is TClassDef && ((TClassDef)fd.Parent).UseCount == 0)
                ((TClassDef)fd.Parent).UseCount++;

            // The return type's own count is raised without walking into it.
            fd.ReturnType.UseCount++;

            if (fd.UseCount == 1)
            {
                Replaced = true;
                for (int i = 0; i < fd.Params.Count; i++)
                    Count(fd.Params[i]);
                Count(fd.Code);
            }
            return Replaced;
        }

        /// <summary>
        /// Only a token with non-empty text and a resolved TypeObjPtr counts that object, but every
        /// sub-token is walked whatever its text. Always returns false.
        /// </summary>
        bool Count(TToken tk)
        {
            bool Replaced = false;

            if (tk == null)
                return false;

            if (tk.s != null && tk.s != "" && tk.TypeObjPtr != null)
                Count(tk.TypeObjPtr);

            if (tk.SubTokens != null)
            {
                for (int i = 0; i < tk.SubTokens.Count; i++)
                    Count(tk.SubTokens[i]);
            }
            return Replaced;
        }

        /// <summary>
        /// Dispatches on the runtime type. A class only gains a count and its members are not
        /// walked; a variable is counted on every visit, with its type and initial value walked
        /// each time. Returns true for classes and variables.
        /// </summary>
        bool Count(Object Where)
        {
            bool Replaced = false;

            if (Where == null)
                return false;

            if (Where is TTypeDefDecl)
            {
                ((TTypeDefDecl)Where).UseCount++;
            }
            else if (Where is TClassDef)
            {
                ((TClassDef)Where).UseCount++;
                Replaced = true;
            }
            else if (Where is TFunctionDef)
            {
                TFunctionDef fd = (TFunctionDef)Where;

                Count(fd);
            }
            else if (Where is TVarDecl)
            {
                TVarDecl vd = (TVarDecl)Where;
                vd.UseCount++;

                if (vd.Parent != null && vd.Parent is TClassDef && ((TClassDef)vd.Parent).UseCount == 0)
                    ((TClassDef)vd.Parent).UseCount++;

                Replaced = true;
                if (vd.VarType != null)
                    Count(vd.VarType);

                if (vd.InitVal != null)
                    Count(vd.InitVal);
            }
            else if (Where is TVarType)
            {
                TVarType vt = (TVarType)Where;
                vt.UseCount++;
                if (vt.TypePtr != null)
                    Count(vt.TypePtr);
            }
            else if (Where is TToken)
            {
                Count((TToken)Where);
            }
            return Replaced;
        }
    }
}
