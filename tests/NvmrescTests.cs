/*
 * Runs the nvmresc.exe resource compiler in fresh folders holding copies of tests/data/nvmresc,
 * then checks the bytes and messages it produces for fonts, string tables, images, descriptors and
 * packages. Inputs makes the folder, and Run calls the tool there and checks its exit code. Obj
 * and Bmp write extra inputs such as object files and 24x24 bitmaps. Fonts are read back with the
 * program's own MCXFont class, and Package builds the inputs that packing and unpacking start
 * from. Failures are checked through their "file:line: error:" messages.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using MCXDesign;
using Xunit;

namespace Tests
{
    public class NvmrescTests
    {
        /// <summary>
        /// The font family passed with -f to each font build.
        /// </summary>
        const string Mono = "DejaVu Sans Mono";

        /// <summary>A new folder holding the inputs of tests/data/nvmresc.</summary>
        static string Inputs()
        {
            string d = Tool.NewDir();
            // The data folder is found relative to Tool.Bin, and each call makes a new copy, so
            // files the tool writes or rewrites do not carry over between tests.
            foreach (string f in Directory.GetFiles(Path.Combine(Tool.Bin, "..", "tests", "data", "nvmresc")))
                File.Copy(f, Path.Combine(d, Path.GetFileName(f)));
            return d;
        }

        static string Run(string d, int exitCode, params string[] args)
        {
            // Tool.Run runs the tool in folder d with args; its exit code must equal exitCode, and
            // the captured output is returned for message checks.
            Assert.Equal(exitCode, Tool.Run("nvmresc.exe", d, out string o, args));
            return o;
        }

        /// <summary>A VM object as the back-end writes it: type 9, RAM and E2P big-endian at 4 and 8.</summary>
        static void Obj(string path, int ram, int e2p)
        {
            // Only the low 16 bits of each value are written, and four payload bytes follow,
            // making a 16-byte file; for example, ram 4096 fills bytes 4-7 with 0, 0, 16, 0.
            File.WriteAllBytes(path, new byte[] { 0, 0, 0, 9, 0, 0, (byte)(ram >> 8), (byte)ram, 0, 0, (byte)(e2p >> 8), (byte)e2p, 1, 2, 3, 4 });
        }

        static void Bmp(string path, Action<Graphics> draw)
        {
            // Each test bitmap is 24x24, cleared to white before draw adds ink, and saved as BMP.
            using (var b = new Bitmap(24, 24))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    draw(g);
                }
                b.Save(path, ImageFormat.Bmp);
            }
        }

        [Fact]
        public void FontLoadsInTheIdeWithTheGlyphsDrawn()
        {
            string d = Inputs();
            // -bmp also writes f.bmp beside f.bin; the check reads it as a strip with each
            // character of font0.def in a 12-pixel-wide cell, and LoadFont must return 1.
            Run(d, 0, "-font", "-c", "font0.def", "-f", Mono, "-s", "12", "-w", "12", "-h", "16", "-bmp", "-o", "f.bin");
            var font = new MCXFont();
            Assert.Equal(1, font.LoadFont(Path.Combine(d, "f.bin"), Path.Combine(d, "font0.def")));
            string def = File.ReadAllText(Path.Combine(d, "font0.def"));
            int ink = 0;
            using (var bmp = new Bitmap(Path.Combine(d, "f.bmp")))
                for (int c = 0; c < def.Length; c++)
                {
                    byte[,] glyph = font.GetCharBitmap(def[c], 0);
                    for (int x = 0; x < 12; x++)
                        for (int y = 0; y < 16; y++)
                        {
                            // A pixel counts as ink when its brightness is below 0.8, and the sub
                            // font 0 glyph must match it pixel for pixel; total ink above 500
                            // keeps an all-blank font from passing.
                            Assert.Equal(bmp.GetPixel(c * 12 + x, y).GetBrightness() < 0.8f ? 1 : 0, glyph[x, y]);
                            ink += glyph[x, y];
                        }
                }
            Assert.True(ink > 500);

            // At 6x8 the anti-aliased strokes stay: both stems of H, a bar of - three pixels wide.
            File.WriteAllText(Path.Combine(d, "small.def"), "H-|");
            Run(d, 0, "-font", "-c", "small.def", "-f", Mono, "-s", "6", "-w", "6", "-h", "8", "-o", "s.bin");
            Assert.Equal(1, font.LoadFont(Path.Combine(d, "s.bin"), Path.Combine(d, "small.def")));
            // column sums the 8 rows of glyph column x, so a stem shows as a count of 5 or more.
            Func<char, int, int> column = (ch, x) => Enumerable.Range(0, 8).Sum(y => font.GetCharBitmap(ch, 0)[x, y]);
            Assert.True(Enumerable.Range(0, 3).Any(x => column('H', x) >= 5) && Enumerable.Range(3, 3).Any(x => column('H', x) >= 5));
            Assert.True(Enumerable.Range(0, 6).Count(x => column('-', x) > 0) >= 3);
        }

        [Fact]
        public void FontListOptionsAndMergeGiveTheSameFile()
        {
            string d = Inputs();
            // One two-size font is built three ways: from res_font.xml, from two -f groups each
            // closed by -n, and by appending the 12x16 size to a 6x8 file with -a. All three files
            // must be equal.
            Run(d, 0, "-font", "-c", "res_font.xml", "-o", "xml.bin");
            Run(d, 0, "-font", "-c", "font0.def", "-f", Mono, "-s", "6", "-w", "6", "-h", "8", "-n", "-f", Mono, "-s", "12", "-w", "12", "-h", "16", "-n", "-o", "n.bin");
            Run(d, 0, "-font", "-c", "font0.def", "-f", Mono, "-s", "6", "-w", "6", "-h", "8", "-o", "small.bin");
            Run(d, 0, "-font", "-a", "small.bin", "-c", "font0.def", "-f", Mono, "-s", "12", "-w", "12", "-h", "16", "-o", "a.bin");
            byte[] xml = File.ReadAllBytes(Path.Combine(d, "xml.bin"));
            Assert.Equal(new byte[] { 0, 0, 0, 2, 0, 2 }, xml.Take(6));
            Assert.Equal(xml, File.ReadAllBytes(Path.Combine(d, "n.bin")));
            Assert.Equal(xml, File.ReadAllBytes(Path.Combine(d, "a.bin")));
            Assert.Contains("font0.def:0: error: font0.def is not a font file", Run(d, 1, "-font", "-a", "font0.def", "-c", "font0.def", "-o", "a.bin"));
        }

        [Fact]
        public void BmpIntegrateTakesTheGlyphsFromTheEditedBmp()
        {
            string d = Inputs();
            // The first run with -bmpintegrate writes f.bmp; after the first 6x8 cell is painted
            // black, the second run takes its glyphs from that bmp.
            string[] args = { "-font", "-c", "font0.def", "-f", Mono, "-s", "6", "-w", "6", "-h", "8", "-bmpintegrate", "-o", "f.bin" };
            Run(d, 0, args);
            byte[] drawn = File.ReadAllBytes(Path.Combine(d, "f.bin"));
            using (var bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(d, "f.bmp")))))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.FillRectangle(Brushes.Black, 0, 0, 6, 8);
                bmp.Save(Path.Combine(d, "f.bmp"), ImageFormat.Bmp);
            }
            Run(d, 0, args);
            byte[] font = File.ReadAllBytes(Path.Combine(d, "f.bin"));
            // A 6x8 glyph takes 6 bytes (48 bits), so only bytes 12 to 17 may change and
            // everything from byte 18 on must match the first build.
            Assert.Equal(Enumerable.Repeat((byte)0xFF, 6), font.Skip(12).Take(6)); // the space glyph, now all ink
            Assert.Equal(drawn.Skip(18), font.Skip(18));
        }

        [Fact]
        public void StringTableFromXmlAndFromRc()
        {
            string d = Inputs();
            // The XML form uses -c and -o, while the rc form below passes its input and output as
            // plain arguments.
            Run(d, 0, "-text", "-c", "res_text.xml", "-o", "text.bin");
            byte[] t = File.ReadAllBytes(Path.Combine(d, "text.bin"));
            Assert.Equal(new byte[] { 0, 0, 0, 3, 0, 4, 0, 14, 0, 25, 0, 35, 0, 37, 0, (byte)'M' }, t.Take(16));
            Assert.Equal(new byte[] { 0, 0, 1, (byte)'A' }, t.Skip(35).Take(4)); // id 2 is empty, id 3 uses sub-font 1

            Run(d, 0, "-text", "text_EN.rc", "rc.bin");
            // The rc output ends in NUL-separated strings, and the escaped quotes of the last one
            // come out as plain " characters.
            Assert.EndsWith("\0\0Say \"hi\"\0", File.ReadAllText(Path.Combine(d, "rc.bin")));
        }

        [Fact]
        public void CharFileMapsCharactersAndRejectsOrAddsMissingOnes()
        {
            string d = Inputs();
            File.WriteAllText(Path.Combine(d, "ab.def"), "ba");
            File.WriteAllText(Path.Combine(d, "t.rc"), "// c is not in ab.def\n0, \"ab\"\n1, \"abc\"\n");
            Assert.Contains("t.rc:3: error: character 'c' has no glyph in ab.def", Run(d, 1, "-text", "-c", "t.rc", "-cf", "ab.def", "-o", "t.bin"));
            Assert.False(File.Exists(Path.Combine(d, "t.bin")));

            Run(d, 0, "-text", "-c", "t.rc", "-cf", "ab.def", "-updcf", "-o", "t.bin");
            // -updcf appends c to the character file and keeps b and a in place. Characters are
            // then written as 0x20 plus their position in that file, so "ab" becomes 0x21 0x20 and
            // "abc" becomes 0x21 0x20 0x22, each preceded by 0 and ended by 0.
            Assert.Equal("bac", File.ReadAllText(Path.Combine(d, "ab.def")));
            Assert.Equal(new byte[] { 0, 0x21, 0x20, 0, 0, 0x21, 0x20, 0x22, 0 }, File.ReadAllBytes(Path.Combine(d, "t.bin")).Skip(10));

            File.WriteAllText(Path.Combine(d, "bad.rc"), "0 \"no comma\"\n");
            Assert.Contains("bad.rc:1: error:", Run(d, 1, "-text", "-c", "bad.rc", "-o", "t.bin"));
        }

        [Fact]
        public void ImagesAndTheirDefines()
        {
            string d = Inputs();
            Directory.CreateDirectory(Path.Combine(d, "img"));
            Directory.CreateDirectory(Path.Combine(d, "out"));
            // alarm24 gets a black bar one pixel wide and 9 tall on its left edge, while service24
            // stays all white.
            Bmp(Path.Combine(d, "img", "alarm24.bmp"), g => g.FillRectangle(Brushes.Black, 0, 0, 1, 9));
            Bmp(Path.Combine(d, "img", "service24.bmp"), g => { });
            // The variable stays set for the rest of the test process.
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all"); // as the README starts it: -d writes to "<dir>\AGF_resources.c"
            // -p gives the folder that the image names in res_image.xml are read from, and -d
            // writes the define file into out.
            Run(d, 0, "-image", "-d", "-p", "img/", "-c", "res_image.xml", "-o", "out/graph.bin");
            byte[] g0 = File.ReadAllBytes(Path.Combine(d, "out", "graph.bin"));
            // The two images start at 10 and 84, 74 bytes apart: 24, 24, then 72 bytes, one per
            // column in bands of 8 rows. The 9-pixel bar therefore makes byte 12 0xFF and sets the
            // low bit of byte 36 for row 8.
            Assert.Equal(new byte[] { 0, 0, 0, 4, 0, 2, 0, 10, 0, 84, 24, 24, 0xFF, 0 }, g0.Take(14));
            Assert.Equal(1, g0[12 + 24]); // pixel (0,8): the second band of rows
            Assert.Equal(10 + 2 * 74, g0.Length);
            // The define file holds just one line, imgALARM with index 0.
            Assert.Equal("#define imgALARM 0", File.ReadAllText(Path.Combine(d, "out", "AGF_resources.c")).Trim());
        }

        [Fact]
        public void DescriptorAndItsInfo()
        {
            string d = Inputs();
            Run(d, 0, "-desc", "-c", "res_desc.xml", "-o", "desc.bin");
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 4, 0, 0, 2, 1, 1, 0, 1, 0 }, File.ReadAllBytes(Path.Combine(d, "desc.bin")).Take(14));
            // -info decodes the descriptor back, printing each entry by index with its tbl_id,
            // assign, mpx and file_id.
            string o = Run(d, 0, "-desc", "-info", "desc.bin");
            Assert.Contains("3:  tbl_id=4  assign=0 mpx=1  file_id=0x04", o);
            Assert.Contains("0:  tbl_id=0  assign=1 mpx=0  file_id=0x02", o);
        }

        /// <summary>The inputs of res_pk.xml, packed into app.pk.</summary>
        static string Package(int mainRam)
        {
            // Only main.o's RAM varies between tests; graph.bin is a 6-byte stub, and font.bin is
            // compiled from res_font.xml for res_pk.xml to pack.
            string d = Inputs();
            Obj(Path.Combine(d, "main.o"), mainRam, 64);
            Obj(Path.Combine(d, "ui.o"), 100, 10);
            Obj(Path.Combine(d, "task2.o"), 32, 0);
            File.WriteAllBytes(Path.Combine(d, "graph.bin"), new byte[] { 0, 0, 0, 4, 0, 0 });
            Run(d, 0, "-font", "-c", "res_font.xml", "-o", "font.bin");
            return d;
        }

        [Fact]
        public void PackageNotesItsMemoryAndChecksDevices()
        {
            string d = Package(4096);
            // With mainRam 4096, MAIN reports ram=4128, which is main.o's 4096 plus task2.o's 32,
            // and rom=32, the two 16-byte objects; UI shows ui.o's own values.
            string o = Run(d, 1, "-pk", "-c", "res_pk.xml", "-o", "app.pk", "-march=mcx08m", "-march=cstfr1");
            Assert.Contains("app.pk:0: note: UI:   e2p=10, ram=100, rom=16", o);
            Assert.Matches(@"app\.pk:0: note: MAIN: e2p=64, ram=4128, rom=32, upload=\d+", o);
            // cstfr1 fails the device check and gives exit 1, while mcx08m passes without a
            // message; app.pk is still written, because the -info run reads it.
            Assert.Contains("app.pk:0: error: Can't run on cstfr1", o);
            Assert.DoesNotContain("mcx08m", o);
            Assert.Contains("note: MAIN: e2p=64, ram=4128", Run(d, 0, "-pk", "-info", "-march=mcx08m", "-c", "app.pk"));
        }

        [Fact]
        public void UnpackExtractsEveryFileAndDecodesTheDescriptor()
        {
            string d = Package(256);
            // Built without -march this time, so packing exits 0.
            Run(d, 0, "-pk", "-c", "res_pk.xml", "-o", "app.pk");
            string o = Run(d, 0, "-unpk", "-info", "app.pk");
            // With -info, each file is listed with its type and sizes, but none is extracted.
            Assert.Contains("File 0x00000022: type=VM , 16 bytes, RAM:32, E2P:0", o);
            Assert.False(File.Exists(Path.Combine(d, "u_22.bin")));

            // Without -info, each file is saved as u_ plus the low byte of its id in hex; main.o
            // and the compiled text must come back byte for byte.
            o = Run(d, 0, "-unpk", "app.pk");
            Assert.Contains("File 0x005FFFFE: type=DES saved as u_fe.bin", o);
            Assert.Contains("File 0x00000031: type=TXT saved as u_31.bin", o);  // the compiled text_EN.rc, first free id
            Assert.Contains("MPX1:  01, 31,", o);                                // text uses the font file 01
            Assert.Contains("tbl_id=7  assign=2 mpx=0  file_id=0x21", o);
            Assert.Equal(File.ReadAllBytes(Path.Combine(d, "main.o")), File.ReadAllBytes(Path.Combine(d, "u_02.bin")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(d, "text_EN.bin")), File.ReadAllBytes(Path.Combine(d, "u_31.bin")));

            // -desc -info also reads a whole package, and -unpk reports the extracted descriptor
            // on its own as invalid, yet still exits 0.
            Assert.Contains("tbl_id=7  assign=2", Run(d, 0, "-desc", "-info", "app.pk"));
            Assert.Contains("Invalid PK file.", Run(d, 0, "-unpk", "u_fe.bin"));
        }

        [Fact]
        public void ErrorsPrintUsageOrTheFileAndLine()
        {
            string d = Inputs();
            // With no arguments the general usage is printed; a mode given without its options
            // prints that mode's usage.
            Assert.Contains("usage: nvmresc (-font", Run(d, 1));
            Assert.Contains("usage: -pk -c resources.xml -o app.pk", Run(d, 1, "-pk"));
            Assert.Contains("usage: -text", Run(d, 1, "-text", "-c", "res_text.xml"));
            Assert.Contains("none.xml:0: error:", Run(d, 1, "-image", "-c", "none.xml", "-o", "g.bin"));
            File.WriteAllText(Path.Combine(d, "bad.xml"), "<resources>\n<descriptor_file>\n<app file_id=02 />\n");
            Assert.Contains("bad.xml:3: error:", Run(d, 1, "-desc", "-c", "bad.xml", "-o", "desc.bin"));
            File.WriteAllText(Path.Combine(d, "pk.xml"), "<resources><package>\n<app file_name=\"main.o\" />\n</package></resources>");
            Assert.Contains("pk.xml:2: error: main.o not found", Run(d, 1, "-pk", "-c", "pk.xml", "-o", "app.pk"));
        }
    }
}
