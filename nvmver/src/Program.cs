/*
 * Reads version settings from an XML file, advances the build number when the stored version was
 * marked as used, and then acts on command-line switches. It can write a C header of version
 * defines, mark the version as used, and log it. Control runs in a fixed order: parse options,
 * load the XML through Utils, bump the build, range-check, generate the header, mark as used, then
 * save the XML back. Because the bump happens on the run after a version was marked used, a run
 * with -a -u writes the header for the current build and the next run starts a new build.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;


namespace nvmver
{
    class Program
    {
        static int Main(string[] args)
        {
            string VERSION = "nvmver v" + "1.00";

            bool bHelp		= false;
            bool bGenOutput = false;
            bool bSetAsUsed = false;
            bool bLog		= false;

            // The log name is fixed, while -c and -o replace the other two defaults.
            string cLogFileName = "debug.log";
            string cVersionFileName = "VersionInfo.cfg";
            string cVersion_C_FileName = "SOLROREL_Version.c";


            string cEOL = "\r\n"; // End of line character


            // For reading float directly Either that, or you need to call double.Parse with the 
            // NumberFormatInfo.InvariantInfo class, or another CultureInfo with the proper list separator
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");


            //
            //  Decode Command line parameters
            //
            if (args.Length < 2)
                bHelp = true;


            // Each option consumes its own token, and -o and -c also consume the following one
            // through the post-increment; if that token is missing, GetStringOption returns an
            // empty string. Any unknown token, or fewer than two arguments overall, leads to the
            // usage text, so a lone -a is rejected.
            int iParam = 0;
            while (iParam < args.Length)
            {
                switch (args[iParam++])
                {
                    case "-a":
                        bGenOutput = true;
                        break;
                    case "-u":
                        bSetAsUsed = true;
                        break;
                    case "-l":
                        bLog = true;
                        break;
                    case "-o":
                        cVersion_C_FileName = Utils.GetStringOption(args, iParam++);
                        break;
                    case "-c":
                        cVersionFileName = Utils.GetStringOption(args, iParam++);
                        break;

                    default:
                        bHelp = true;
                        break;
                }
            }


            if (bHelp)
            {
                Console.WriteLine(VERSION);
                Console.WriteLine("Usage: nvmver [-a] [-u] [-l] [-c <version.cfg>] [-o <SOLROREL_Version.h>]");
                Console.WriteLine("    -a   Generate output file (increment build number if necessary)");
                Console.WriteLine("    -u   Confirm current version as used");
                Console.WriteLine("    -l   Enable log");
                Console.WriteLine("    -c   Set VersionInfo.cfg file name");
                Console.WriteLine("    -o   Set SOLROREL_Version.h file name");

                // Exit code 1 means nothing was loaded or written.
                return 1;
            }


            //
            //	VersionInformation Inizialization
            //
            TVersionInfo VersionInfo = new TVersionInfo();

            // Captured once so that the stored date and the log line of the same run agree.
            DateTime Now = DateTime.Now;


            //
            //  Initialize Version Params
            //
            VersionInfo = (TVersionInfo)Utils.LoadXMLParams(cVersionFileName, VersionInfo);


            //
            //  Eventually, increment build number if version has been used
            //  and indicate that version is unused. Any subsequent call to generate
            //  output files will increment build number.
            //
            if (VersionInfo.VersionUsed != 0)
            {
                VersionInfo.VersionUsed = 0;
                // For example, Build 41 stored with VersionUsed 1 becomes Build 42, unused; this
                // is persisted by the final save even without -a or -u, as long as the build stays
                // below 10000.
                VersionInfo.Build++;
            }



            //
            //	Check Range
            //
            if (VersionInfo.Build >= 10000)
            {
                // The header packs the build into the last four decimal digits of AppVerFull, so
                // 10000 would spill into the version part. Both actions are disabled, and the
                // final save is skipped, leaving the file as it was.
                Console.WriteLine(cVersionFileName + ":1: error: Invalid build number. Increase minor version number and reset build number.");
                bSetAsUsed = false;
                bGenOutput = false;
            }


            // 654_99 is 65499, that is 654.99 in the VVVRR layout; unlike the build check, this
            // one does not prevent the XML from being saved.
            if (VersionInfo.CurrVersion > 654_99)
            {
                Console.WriteLine(cVersionFileName + ":1: error: Invalid version number (max version is 654.99)!");
                bSetAsUsed = false;
                bGenOutput = false;
            }


            //
            //  Write C Header File
            //
            if (bGenOutput == true)
            {
                string cFileContent;

                cFileContent =	"/* This file is generated automatically. Do not modify. */" + cEOL +
                    cEOL;

                // For CurrVersion 103 and Build 42 the lines give AppVer 103, AppVerBuild 42,
                // AppVerStr "1.03", AppVerFull 1030042 and AppVerFullStr "1.03.0042". PadLeft
                // right-aligns each value in a column of 9, or 13 for the full string.
                cFileContent += "#define AppVer      " + VersionInfo.CurrVersion.ToString().PadLeft(9)					           + "   /* u16 App version in HHLL format (i.e. 103 means 1.03) */"	    + cEOL;
                cFileContent += "#define AppVerBuild " + VersionInfo.Build.ToString().PadLeft(9)								           + "   /* u16 App build number */"											+ cEOL;
                cFileContent += "#define AppVerStr   " + ("\"" + (VersionInfo.CurrVersion / 100) + "." + (VersionInfo.CurrVersion % 100).ToString("00") + "\"" ).PadLeft(9)  + "   /* Application version as string. Max 6 chars */"					+ cEOL;
                // The largest accepted values, 65499 and 9999, give 654999999, which still fits in
                // an int.
                cFileContent += "#define AppVerFull  " + ((VersionInfo.CurrVersion * 10000+VersionInfo.Build).ToString()).PadLeft(9)	               + "   /* u32 Full application version (MMM.mm.pbbb) */"		+ cEOL;
                cFileContent += "#define AppVerFullStr " + ( "\"" + (VersionInfo.CurrVersion / 100) + "." + (VersionInfo.CurrVersion % 100).ToString("00") + "." + (VersionInfo.Build).ToString("0000") + "\"" ).PadLeft(13) + "     /* Full version string (MMM.mm.pbbb) */" + cEOL;
                cFileContent += cEOL;
                cFileContent += "#define nvmcc_ApplicationID   " + ((VersionInfo.AppID).ToString()).PadLeft(5) + "     /* u16 Application ID (0=unspecified) */" + cEOL;



                //
                //  Write File
                //
                File.WriteAllText(cVersion_C_FileName, cFileContent);
            }


            //
            //  Set version as used
            //
            if (bSetAsUsed == true)
            {
                VersionInfo.VersionUsed		= 1;
                // Stamps the time of marking and the same dotted string that AppVerFullStr
                // carries, without the quotes.
                VersionInfo.LastVersionDate	= Now.ToString("yyyy-MM-dd HH:mm:ss");
                VersionInfo.LastVerStr		= VersionInfo.CurrVersion / 100 + "." + (VersionInfo.CurrVersion % 100).ToString("00") + "." + VersionInfo.Build.ToString("0000");


                // The log line is written only together with -u, and is appended to debug.log in
                // the working directory.
                if (bLog)
                    File.AppendAllText(cLogFileName, Now.ToString("yyyyMMdd HHmmss") + " Created version " + VersionInfo.LastVerStr.PadLeft(11) + cEOL);
            }



            //
            //  Eventually save VersionInfo XML
            //
            if (VersionInfo.Build < 10000)
                Utils.SaveXMLParams(cVersionFileName, VersionInfo);


            return 0;
        }
    }
}
