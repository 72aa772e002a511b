/*
 * Runs the dvmcc compiler as a separate process on small C sources and checks the files it leaves
 * behind: the intermediate main_nvmcc.c, the object prog.o with its big-endian header words, the
 * symbol file and the XML dump. Most tests pass -ep Tool.Bin so the real back-end is found, and
 * then expect exit code 0. Other tests expect 2 for a compile failure and 255 for a usage error.
 * Sources and Read share a fresh folder per test, so runs never see each other's outputs.
 * RunEnding wraps Tool.Run with a time limit for inputs that could make dvmcc hang.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class DvmccTests
    {
        /// <summary>A new folder holding the sources of tests/data/dvmcc.</summary>
        static string Sources()
        {
            string d = Tool.NewDir(), data = Path.Combine(Tool.Bin, "..", "tests", "data", "dvmcc");
            // The inc folder is created first because File.Copy does not create the target's
            // folder, and inc/extra.h would fail to copy without it.
            Directory.CreateDirectory(Path.Combine(d, "inc"));
            foreach (string f in new[] { "prog.c", "defs.h", "inc/extra.h" })
                File.Copy(Path.Combine(data, f), Path.Combine(d, f));
            return d;
        }

        static string Read(string d, string f) { return File.ReadAllText(Path.Combine(d, f)); }

        /// <summary>
        /// Reads four bytes at offset at as one big-endian 32-bit integer: bytes 0,0,0,13 give 13,
        /// and 0,0,1,0 give 256.
        /// </summary>
        static int Header(byte[] o, int at) { return o[at] << 24 | o[at + 1] << 16 | o[at + 2] << 8 | o[at + 3]; }

        [Fact]
        public void CompilesASourceThroughTheBackEnd()
        {
            string d = Sources();
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "prog.c", "-o", "prog.o", "-ep", Tool.Bin));
            // Each expected line below is text the front end writes into main_nvmcc.c, so these
            // checks cover the translation before the back-end runs.
            string c = Read(d, "main_nvmcc.c");
            foreach (string s in new[] { "#define STOP 6", "#define byte unsigned_char", "signed_short Sum()", "byte cnt_main = 0;",
                "persistent signed_long total;", "signed_short buf[4];", "return v * 2;", "return p->a;", "i += 1",
                "buf[i] = ((Twice(i) + 6) - 1);", "if (total > 100)", "total += pr.Sum();", "while (cnt_main < 3)",
                "while (1)  /* do/while */", "if (!(cnt_main > 0))", "dvmcc_swexpr == STOP", "pr.b = (s | 2);", "#define NAME(n)  cnt_ ## n" })
                Assert.Contains(s, c);

            byte[] obj = File.ReadAllBytes(Path.Combine(d, "prog.o"));
            // The first header word must be exactly these four bytes; the next two words are read
            // as integers.
            Assert.Equal(new byte[] { 0, 0, 0, 9 }, new[] { obj[0], obj[1], obj[2], obj[3] });
            Assert.Equal(13, Header(obj, 4));
            Assert.Equal(4, Header(obj, 8));
            string sym = Read(d, "prog.o.sym");
            // The symbol file stores paths with forward slashes, so the test folder is converted
            // the same way before comparing.
            Assert.Contains("<funct Name=\"First\" SrcFile=\"" + d.Replace('\\', '/') + "/prog.c\" MaxInternalStackCallPos=\"prog.c:28\"", sym);
            Assert.Contains("<var Name=\"i\" SrcRow=\"32\"", sym);
        }

        [Fact]
        public void OptionsDefineIncludeMarkLinesDumpAndFindTheBackEnd()
        {
            string d = Sources();
            // The define, the include folder and the two flags are all given in one run; the
            // checks below show #line markers around the included file, the define kept in the C
            // output and the XML dump.
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "prog.c", "-o", "prog.o", "-DEXTRA=2", "-Iinc/", "-pl", "-dy", "-ep", Tool.Bin));
            string c = Read(d, "main_nvmcc.c");
            Assert.Contains("#line 1 \"inc/extra.h\"\r\npersistent signed_long extra[2];\r\n#line 22 \"prog.c\"", c);
            Assert.Contains("#define EXTRA 2", c);
            Assert.Contains("<DefineName>EXTRA</DefineName>", Read(d, "prog.xml"));
            // The header word at offset 8 is 12 here, against 4 in the run without these options.
            Assert.Equal(12, Header(File.ReadAllBytes(Path.Combine(d, "prog.o")), 8));

            File.Delete(Path.Combine(d, "prog.o"));
            // Without -ep the back-end is not found: the run fails with 2, asks to check the path
            // and leaves no object behind.
            Assert.Equal(2, Tool.Run("dvmcc.exe", d, out o, "-c", "prog.c", "-o", "prog.o"));
            Assert.Contains("Check the path.", o);
            Assert.False(File.Exists(Path.Combine(d, "prog.o")));
        }

        [Fact]
        public void ErrorsPointAtTheOriginalSourceLine()
        {
            string d = Tool.NewDir();
            // Each pair is a source and the message dvmcc must print for it, always naming the
            // line in e.c and not in the generated file.
            foreach (string[] t in new[] {
                new[] { "int a;\nvoid main()\n{\n    a = 1 +;\n}\n", "e.c:4: error: Expression expected." },
                new[] { "int a;\n#error \"stop here\"\n", "e.c:2: error: stop here" },
                new[] { "int a;\n#include \"none.h\"\n", "e.c:2: error: Include file not found (none.h)." } })
            {
                File.WriteAllText(Path.Combine(d, "e.c"), t[0]);
                Assert.Equal(2, Tool.Run("dvmcc.exe", d, out string o, "-c", "e.c", "-o", "e.o", "-ep", Tool.Bin));
                Assert.Contains(t[1], o);
                // An error found by the front end stops the run before main_nvmcc.c is written.
                Assert.False(File.Exists(Path.Combine(d, "main_nvmcc.c")));
            }

            // The back-end rejects the unknown type on row 8 of main_nvmcc.c; dvmcc names line 4 of e.c.
            File.WriteAllText(Path.Combine(d, "e.c"), "int a;\n\nvoid main() { a = 1; }\nfoo_t x;\n");
            Assert.Equal(2, Tool.Run("dvmcc.exe", d, out string b, "-c", "e.c", "-o", "e.o", "-ep", Tool.Bin));
            Assert.Contains("e.c:4:error: unknown type 'foo_t'", b);
            Assert.False(File.Exists(Path.Combine(d, "e.o")));
        }

        [Fact]
        public void UsageErrorsShowTheHelp()
        {
            string d = Tool.NewDir();
            // No arguments, -I with no folder after it and -DX are each rejected as usage errors
            // with exit code 255 and the help text.
            foreach (string[] args in new[] { new string[0], new[] { "-I" }, new[] { "-DX" } })
            {
                Assert.Equal(255, Tool.Run("dvmcc.exe", d, out string o, args));
                Assert.Contains("Usage:", o);
            }
            Assert.Equal(2, Tool.Run("dvmcc.exe", d, out string m, "-c", "none.c"));
            Assert.Contains("File none.c does not exist.", m);
        }

        [Fact]
        public void ReadsACrlfSourceAndAPlainSourceArgument()
        {
            string d = Sources();
            // The first run omits -c, so a bare source name must also be taken as the input.
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "prog.c", "-o", "prog.o", "-ep", Tool.Bin));
            string lf = Read(d, "main_nvmcc.c");

            // The same source rewritten with CRLF endings must give a byte-for-byte identical
            // main_nvmcc.c, so line endings do not leak into the output.
            File.WriteAllText(Path.Combine(d, "prog.c"), Read(d, "prog.c").Replace("\n", "\r\n"));
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out o, "-c", "prog.c", "-o", "prog.o", "-ep", Tool.Bin));
            Assert.Equal(lf, Read(d, "main_nvmcc.c"));
        }

        [Fact]
        public void FoldsConstantsWithCPrecedence()
        {
            string d = Tool.NewDir();
            // int ok; is emitted only if every clause of the #if is true: (3|4)==7, 3-1==2, -3<0,
            // 1||X with X undefined, 'a'==97, and 7/2==3 by integer division.
            File.WriteAllText(Path.Combine(d, "x.c"), "#define A 3\n#if (A|4) == 7 && A-1 == 2 && -A < 0 && (1 || X) && 'a' == 97 && 7 / 2 == 3\n" +
                "int ok;\n#endif\nvoid main() { ok = 1 + 2 * 3 - 1; ok = (ok + 1) * 2 - A; ok = (byte)ok; ok = ++ok ? f() : -ok; }\n");
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "x.c", "-o", "x.o", "-ep", Tool.Bin));
            string c = Read(d, "main_nvmcc.c");
            // 1 + 2 * 3 - 1 folds to 1 + 6 - 1 = 6 because * binds tighter than + and -, while
            // expressions with a variable are only parenthesised.
            foreach (string s in new[] { "signed_short ok;", "ok = 6;", "ok = (((ok + 1) * 2) - 3);", "ok = dvmcc_CAST(byte, ok);", "ok = ((++ok) ? f() : (-ok));" })
                Assert.Contains(s, c);
        }

        [Fact]
        public void LinksABlockOfOneCall()
        {
            string d = Tool.NewDir();
            File.WriteAllText(Path.Combine(d, "one.c"), "int b;\nvoid f(int x) { b = x; }\nvoid main() { f(b); }\n");
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "one.c", "-o", "one.o", "-ep", Tool.Bin));
            Assert.Contains("f(b);", Read(d, "main_nvmcc.c"));
        }

        /// <summary>Runs dvmcc in d, failing instead of waiting for ever when it does not end.</summary>
        static int RunEnding(string d, out string o, params string[] args)
        {
            // The result goes through a local because an out parameter cannot be used inside a
            // lambda; o is set only after the task has finished.
            string output = null;
            var run = System.Threading.Tasks.Task.Run(() => Tool.Run("dvmcc.exe", d, out output, args));
            // Waits at most 60 seconds, so a run that loops for ever fails the test instead of
            // stalling it.
            Assert.True(run.Wait(60000), "dvmcc did not end");
            o = output;
            return run.Result;
        }

        [Fact]
        public void ARecursiveMacroStaysAWordAndAMessageTakesItsWholeLine()
        {
            string d = Tool.NewDir();
            // A expands to itself inside its own body and P and Q expand to each other; both must
            // stop after one pass and leave the inner name as a word, or expansion would never
            // end.
            File.WriteAllText(Path.Combine(d, "m.c"), "#define A (A + 1)\n#define P Q\n#define Q P\n#warning check the limits\n#warning\nint P;\n" +
                "void main() { P = A; }\n");
            Assert.Equal(0, RunEnding(d, out string o, "-c", "m.c", "-o", "m.o", "-ep", Tool.Bin));
            Assert.Contains("m.c:4: warning: check the limits\n", o);
            string c = Read(d, "main_nvmcc.c");
            Assert.Contains("signed_short P;", c);
            Assert.Contains("P = (A + 1);", c);
        }

        [Fact]
        public void LoopsOfOneStatementAndForWithoutCondition()
        {
            string d = Tool.NewDir();
            // Both loops are bodies of an if without braces, and the for has an empty condition
            // that must stay empty in the output.
            File.WriteAllText(Path.Combine(d, "l.c"), "int a;\nvoid main() { if (a) while (a) a--; if (a) for (a = 0; ; a++) a++; }\n");
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "l.c", "-o", "l.o", "-ep", Tool.Bin));
            string c = Read(d, "main_nvmcc.c");
            foreach (string s in new[] { "a--;\r\n", "for(a = 0; ; a++)", "a++;\r\n" })
                Assert.Contains(s, c);
        }

        [Fact]
        public void DumpAndSymbolFileTakeTheSourcesNameInAnyFolder()
        {
            string d = Tool.NewDir();
            Directory.CreateDirectory(Path.Combine(d, "src.c"));
            // A folder named src.c and a source named p with no extension check that output names
            // come from the source file's own name: p.o, p.xml and p.o.sym.
            foreach (string f in new[] { "src.c/p.c", "p" })
            {
                File.WriteAllText(Path.Combine(d, f), "int a;\nvoid main() { a = 1; }\n");
                Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", f, "-o", Path.ChangeExtension(f, ".o"), "-dy", "-ep", Tool.Bin));
                Assert.True(File.Exists(Path.Combine(d, Path.ChangeExtension(f, ".xml"))));
                Assert.Contains("SrcRow=\"2\"", Read(d, Path.ChangeExtension(f, ".o.sym")));
            }
        }

        [Fact]
        public void ABackEndFillingStandardErrorEndsAndEachFunctionKeepsItsFile()
        {
            string d = Tool.NewDir(), be = Path.Combine(d, "be");
            Directory.CreateDirectory(be);
            File.WriteAllText(Path.Combine(d, "e.h"), "int f() { return 1; }\n");
            File.WriteAllText(Path.Combine(d, "e.c"), "#include \"e.h\"\nint g() { return 2; }\nvoid main() { }\n");
            // The back-end fills standard error; in its symbol file only the first function has a stack position.
            File.WriteAllText(Path.Combine(be, "NVMcc.exe"), "#!/bin/sh\nhead -c 200000 /dev/zero >&2\n" +
                "f=$(grep -n ' f()' main_nvmcc.c | cut -d: -f1); g=$(grep -n ' g()' main_nvmcc.c | cut -d: -f1)\n" +
                "echo \"<s><namespace><funct SrcFile='' MaxInternalStackCallPos='main_nvmcc.c:$f'/><funct SrcFile=''><instr SrcRow='$g'/></funct></namespace></s>\" > e.o.sym\n");
            // The script must be executable to run as NVMcc.exe, so this test needs a system with
            // chmod and sh.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(be, "NVMcc.exe")).WaitForExit();
            // RunEnding makes the test fail within the time limit if the run stalls while the
            // back-end fills standard error.
            Assert.Equal(0, RunEnding(d, out string o, "-c", "e.c", "-o", "e.o", "-ep", be));
            string sym = Read(d, "e.o.sym");
            // f comes from the included e.h and g from e.c, so dvmcc must map each function's
            // generated row back to its own source file.
            Assert.Contains("<funct SrcFile=\"" + d + "/e.h\"", sym);
            Assert.Contains("<funct SrcFile=\"" + d + "/e.c\">", sym);
        }

        [Fact]
        public void TakesATypedefThatRepeatsItsStructOrEnumName()
        {
            string d = Tool.NewDir();
            File.WriteAllText(Path.Combine(d, "t.c"), "typedef struct Pt { int x; } Pt;\ntypedef enum Mode { OFF, ON } Mode;\n" +
                "struct Q { int y; };\ntypedef struct Q Q;\nPt p;\nMode m;\nQ q;\nvoid main() { p.x = 1; m = ON; q.y = 2; }\n");
            Assert.Equal(0, Tool.Run("dvmcc.exe", d, out string o, "-c", "t.c", "-o", "t.o", "-ep", Tool.Bin));
            string c = Read(d, "main_nvmcc.c");
            // The enum typedef becomes a define to int, while the struct typedefs keep their
            // struct bodies under the tag name.
            foreach (string s in new[] { "#define Mode int", "struct Pt\r\n{", "struct Q\r\n{", "Pt p;", "Mode m;", "Q q;" })
                Assert.Contains(s, c);
        }

        [Fact]
        public void StructsNamingEachOtherAsBaseDoNotOverflowTheStack()
        {
            string d = Tool.NewDir();
            File.WriteAllText(Path.Combine(d, "b.c"), "struct A : B { int x; };\nstruct B : A { int y; };\nstruct B b;\nvoid main() { b.y = 1; }\n");
            // The exit code is not checked; the test only needs the mutual base references to be
            // handled without a stack overflow and the declaration passed through.
            Tool.Run("dvmcc.exe", d, out string o, "-c", "b.c", "-o", "b.o", "-ep", Tool.Bin);
            Assert.DoesNotContain("StackOverflow", o);
            Assert.Contains("struct B : A", Read(d, "main_nvmcc.c"));
        }
    }
}
