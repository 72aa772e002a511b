using System;
using System.Diagnostics;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the programs of the common output folder as a user does: mono, a folder of one's own, arguments.</summary>
    static class Tool
    {
        public static readonly string Bin = FindBin();

        static string FindBin()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "MCXToolchain.slnx")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "bin");
        }

        /// <summary>A new empty folder for one test.</summary>
        public static string NewDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "mcxt_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Runs bin/&lt;exe&gt; in dir; returns the exit code and what it printed on both streams.</summary>
        public static int Run(string exe, string dir, out string output, params string[] args)
        {
            var psi = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + Path.Combine(Bin, exe) + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")),
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd() + err.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
