/*
 * Starts the designer. It first checks a lock through frmCodeReq. It then either hands the
 * arguments to MCXDesignIDE.StartIDE or, with EnableIDE false, runs InitDesign, the frmEditor
 * message loop and DoneDesign in that order. The static fields hold the settings, the packed
 * editor version and the startup project path for the rest of the program. InitDesign has to run
 * before anything reads AppBinPath, EditorFullVer or GlobalConfig, and DoneDesign writes the
 * global settings back after the form closes. Exceptions from the UI thread or from startup end in
 * GlobalExceptionHandler, which writes a crash log and exits.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MCXDesign;
using LandeTec;

namespace MCXDesign
{
    static class Program
    {
        
        public static bool EnableIDE = true;
        public static MCXBlocksGlobalSettings GlobalConfig = new MCXBlocksGlobalSettings();
        public static MCXBlocksSettings Config = new MCXBlocksSettings();
        /// <summary>
        /// Set by ProcessCommandLine, and stays null when every argument starts with a dash.
        /// </summary>
        public static string LoadProjectAtStartup = null;
        /// <summary>
        /// Packs major, minor and build as (major*100+minor)*10000+build, and stays 0 until
        /// InitDesign runs.
        /// </summary>
        public static int EditorFullVer = 0;
        /// <summary>
        /// Captured when the class is first initialised, before GlobalExceptionHandler can switch
        /// the thread to en-US.
        /// </summary>
        public static System.Globalization.CultureInfo DeviceCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        public static string CurrentUserName = string.Empty;
        public const string AppBinPathReplacement = "$(SysPath)";
        public static string AppBinPath; //MCXblocks Sys file path

        /// <summary>
        /// Ends in a backslash, so file names can be appended by plain concatenation, as InitDesign
        /// and GlobalExceptionHandler do.
        /// </summary>
        public static string AppDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), System.Windows.Forms.Application.ProductName + "\\"); }
        }

        /// <summary>
        /// Drops the build part: 1020345 divided by 10000 gives 102, that is major 1 and minor 2.
        /// </summary>
        public static int EditorVer
        {
            get { return EditorFullVer / 10000; }
        }

        [STAThread]
        static int Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // This only covers exceptions raised on the UI thread inside the message loop; the
            // try/catch below covers the rest of startup.
            System.Windows.Forms.Application.ThreadException += GlobalExceptionHandler;

            try
            {
                // A false result ends the program with exit code 0 before any settings are read.
                if (!frmCodeReq.CheckLock(out CurrentUserName))
                    return 0;

                if (!EnableIDE)
                {
                    Program.InitDesign(args);
                    System.Windows.Forms.Application.Run(new frmEditor());
                    Program.DoneDesign();
                }
                else
                {
                    MCXDesignIDE.StartIDE(args);
                }
            }
            catch (Exception ex)
            {
                // sender is passed as null here, and the handler never reads it.
                GlobalExceptionHandler(null, new ThreadExceptionEventArgs(ex));
            }

            // Returns 0 on every path, including after a crash.
            return 0;
        }

        public static void InitDesign(string[] args)
        {

            //MUST for compatibility and cross compilation
            Program.AppBinPath = Application.StartupPath;
            // Image and data paths are built by plain concatenation, so the trailing separator is
            // required (a backslash on Windows).
            if (!Program.AppBinPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                Program.AppBinPath += Path.DirectorySeparatorChar;

            //Getting main version
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Example: version 1.2.345 gives (1*100+2)*10000+345 = 1020345. The packing stays
            // unambiguous only while Build is below 10000 and Minor below 100.
            Program.EditorFullVer = (ver.Major * 100 + ver.Minor) * 10000 + ver.Build;

            //Init list of xml object types
            Utils.XMLSerializationTypes = new Type[]
            {
                typeof(GraphicItem_Library), typeof(GraphicItem_Line), typeof(Hotspot),
                typeof(GraphicItem_Param), typeof(GraphicItem_Alarm), typeof(GraphicItem_Component),
                typeof(GraphicItem_VarRef), typeof(GraphicItem_AnalogInput), typeof(GraphicItem_DigitalInput),
                typeof(GraphicItem_AnalogOutput), typeof(GraphicItem_DigitalOutput)
            };

            // The current GlobalConfig instance is passed in and the result replaces it;
            // DoneDesign writes back to the same file name.
            Program.GlobalConfig = (MCXBlocksGlobalSettings)Utils.LoadXMLParams(Program.AppDataPath + "MCXDesignGlobalSettings.cfg", Program.GlobalConfig);

            //It should be initialized for passing proper prg. versions from MCXDesign to MCXShape
            MCXShape.Program.GlobalConfig = new MCXShape.MCXShapeGlobalConfigSettings();
            MCXShape.Program.ProgramVer = LandeTec.TProgramInfo.GetProgramVersionString(true, false);
            MCXShape.Program.ProgramShortVer = LandeTec.TProgramInfo.GetProgramVersionString(false, false);


            Program.ProcessCommandLine(args);
        }

        public static void DoneDesign()
        {
            Utils.SaveXMLParams(Program.AppDataPath + "MCXDesignGlobalSettings.cfg", Program.GlobalConfig);
        }

        /// <summary>
        /// Each argument that does not start with a dash is taken as a project path, so with
        /// several the last one wins; dash options are ignored here.
        /// </summary>
        static void ProcessCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-"))
                {
                    Program.LoadProjectAtStartup = args[i];
                }
            }
        }

        public static void GlobalExceptionHandler(System.Object sender, ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            // Switches the thread culture to en-US so the numbers in the report have a fixed
            // format; the change is not undone because the application exits afterwards.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);

            string path = AppDataPath + "crash_report.log";
            string reportHeader = "";

            reportHeader += "Crash report created on " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " by ";

            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            DateTime dt = new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime;
            // Version 1.2.5 is printed as 1.02.0005, followed by the last write time of the
            // assembly file.
            reportHeader += Application.ProductName + " v. " + ver.Major + "." + ver.Minor.ToString("00") + "." + ver.Build.ToString("0000") + " (" + dt.ToString("yyyy-MM-dd HH:mm:ss") + ")\r\n";
            reportHeader += "Application path: " + Application.StartupPath + "\r\n";

            // The folder is created first so WriteAllText does not fail on a missing directory;
            // any earlier crash_report.log is overwritten.
            System.IO.Directory.CreateDirectory(AppDataPath);
            System.IO.File.WriteAllText(path, reportHeader + ex.ToString());
            MessageBox.Show("A crash report have been generated into " + path + "\n\nPlease send this file to support@vendor.example.", "Application crash!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Opens the application data folder so the user can find the report.
            Utils.StartDocument(new System.Diagnostics.Process { StartInfo = { FileName = Program.AppDataPath } });
            Application.Exit();
        }
    }
}
