/*
 * Runs nvmver.exe in a new temporary folder for each test and checks what it writes there: the C
 * header named by -o, the XML config (VersionInfo.cfg unless -c names another) and debug.log. The
 * tests rewrite the config between runs, so each run reads either what the previous run saved or
 * what the test put there.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class NvmverTests
    {
        [Fact]
        public void GeneratesTheHeaderFromDefaultsAndSavesThem()
        {
            string d = Tool.NewDir();
            // With no config yet, the run still succeeds, writes zero version strings and saves a
            // config holding the defaults.
            Assert.Equal(0, Tool.Run("nvmver.exe", d, out _, "-a", "-c", "VersionInfo.cfg", "-o", "Version.c"));
            Assert.Contains("#define AppVerFullStr   \"0.00.0000\"", File.ReadAllText(Path.Combine(d, "Version.c")));
            Assert.Contains("<Build>0</Build>", File.ReadAllText(Path.Combine(d, "VersionInfo.cfg")));

            // CurrVersion 10307 is shown as 103.07, and AppVerFull appends a four-digit build:
            // 10307 * 10000 + 42 = 103070042.
            File.WriteAllText(Path.Combine(d, "VersionInfo.cfg"),
                "<TVersionInfo><CurrVersion>10307</CurrVersion><Build>42</Build><AppID>7</AppID></TVersionInfo>");
            Assert.Equal(0, Tool.Run("nvmver.exe", d, out _, "-a", "-o", "Version.c"));
            string c = File.ReadAllText(Path.Combine(d, "Version.c"));
            Assert.Contains("#define AppVerStr    \"103.07\"", c);
            Assert.Contains("#define AppVerFull  103070042", c);
            Assert.Contains("#define nvmcc_ApplicationID       7", c);
        }

        [Fact]
        public void MarksTheVersionUsedThenTheNextRunIncrementsBuild()
        {
            string d = Tool.NewDir();
            File.WriteAllText(Path.Combine(d, "VersionInfo.cfg"),
                "<TVersionInfo><CurrVersion>102</CurrVersion><Build>5</Build></TVersionInfo>");
            // Version 102 with build 5 is written as 1.02.0005; the config is flagged as used,
            // keeps that string, and the string is logged.
            Assert.Equal(0, Tool.Run("nvmver.exe", d, out _, "-u", "-l"));
            string cfg = File.ReadAllText(Path.Combine(d, "VersionInfo.cfg"));
            Assert.Contains("<VersionUsed>1</VersionUsed>", cfg);
            Assert.Contains("<LastVerStr>1.02.0005</LastVerStr>", cfg);
            Assert.Contains("Created version   1.02.0005", File.ReadAllText(Path.Combine(d, "debug.log")));

            // Since the config says the version was used, this run raises Build from 5 to 6 and
            // clears the flag.
            Assert.Equal(0, Tool.Run("nvmver.exe", d, out _, "-a", "-o", "v.c"));
            cfg = File.ReadAllText(Path.Combine(d, "VersionInfo.cfg"));
            Assert.Contains("<Build>6</Build>", cfg);
            Assert.Contains("<VersionUsed>0</VersionUsed>", cfg);
        }

        [Fact]
        public void RefusesBadArgumentsAndOutOfRangeVersions()
        {
            string d = Tool.NewDir();
            Assert.Equal(1, Tool.Run("nvmver.exe", d, out string o, "-a"));
            Assert.Contains("Usage: nvmver", o);
            Assert.Equal(1, Tool.Run("nvmver.exe", d, out o, "-a", "-x"));
            Assert.Contains("Usage: nvmver", o);

            foreach (string cfg in new[] { "<Build>10000</Build>", "<CurrVersion>65500</CurrVersion>" })
            {
                File.WriteAllText(Path.Combine(d, "v.cfg"), "<TVersionInfo>" + cfg + "</TVersionInfo>");
                Assert.Equal(0, Tool.Run("nvmver.exe", d, out o, "-a", "-c", "v.cfg", "-o", "v.c"));
                Assert.Contains("v.cfg:1: error:", o);
                Assert.False(File.Exists(Path.Combine(d, "v.c")));
            }
        }
    }
}
