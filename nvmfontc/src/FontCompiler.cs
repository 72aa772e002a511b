using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace nvmfontc
{
    // The files nvmresc writes and reads; every number is big-endian.
    // - A resource file begins 00 00 00 <type>, the type being the position in the table -unpk prints
    //   (0 descriptor, 2 font, 3 text, 4 graph, 9 VM object); anything else counts as Generic (7).
    // - font.bin (type 2, as MCXDesign/src/McxFont.cs reads it), text.bin (3) and graph.bin (4):
    //   u16 count at 4, then one u16 absolute offset per item, then the items. Text and graph items
    //   stand at the position their id gives; an id not listed gets the empty item 00 00.
    //   - font item (a sub-font): width, height, first char 0x20, last char 0x20+n-1, then n glyphs,
    //     glyph g drawing character g of the .def file.
    //   - text item: sub-font, one byte per character, 00. With a .def a character is 0x20 + its place
    //     there (the byte of its glyph); without one, its own code.
    //   - graph item: width, height, then the picture laid out as a glyph.
    //   - a glyph of W x H: W*((H+7)/8) bytes; pixel (x,y) is bit y%8 of byte x+(y/8)*W, 1 = dark.
    // - desc.bin (type 0): u16 count at 4, then 4 bytes per entry: tbl_id, mpx, file_id, assign
    //   (1 = the application VM <app>, 2 = the user interface VM <ui>, 0 = any other file).
    // - .pk: "NVPK", u32 count, then per file u32 id, u32 length and the bytes; first the descriptor,
    //   id 0x5FFFFE. 'K' is no type, so a package is never taken for a bare descriptor.
    // - .o (VM object, type 9, from the back-end): u32 RAM at 4, u32 E2P at 8.
    public class FontCompiler
    {
        public string FontName = "";
        public float FontSize;
        public int Width, Height, ShiftX, ShiftY;
        public FontStyle FontStyle = FontStyle.Regular;
        public bool UseDll = true;
        // 2 (-bmp): the drawn font is also saved as BmpFontFile, one cell per character in a row;
        // 1 (-bmpintegrate): the glyphs are taken from BmpFontFile, which is drawn first if missing.
        public int UseBmpToIntegrateFont;
        public string BmpFontFile;

        // The fonts in the order they were added; each gives its sub-fonts when the output is
        // written, so every failure is reported there.
        private readonly List<Func<IEnumerable<byte[]>>> Fonts = new List<Func<IEnumerable<byte[]>>>();

        public void AddFontFromTrueType(string defFile)
        {
            UseDll = false; // System.Drawing draws every font here
            FontCompiler font = (FontCompiler)MemberwiseClone();
            Fonts.Add(() => new[] { font.Draw(File.ReadAllText(defFile)) });
        }

        public void AddFontFromFontFile(string fontFile)
        {
            Fonts.Add(() =>
            {
                byte[] b = File.ReadAllBytes(fontFile);
                if (b.Length < 6 || b[3] != 2)
                    throw new InvalidDataException(fontFile + " is not a font file");
                return Enumerable.Range(0, Get(b, 4, 2)).Select(k => Get(b, 6 + 2 * k, 2))
                    .Select(at => b.Skip(at).Take(4 + (b[at + 3] - b[at + 2] + 1) * b[at] * ((b[at + 1] + 7) / 8)).ToArray()).ToList();
            });
        }

        public void ResetFontData()
        {
            FontName = "";
            FontSize = 0;
            Width = Height = ShiftX = ShiftY = 0;
            FontStyle = FontStyle.Regular;
        }

        public void WriteOutputFontFile(string outFile)
        {
            WriteTable(outFile, 2, Fonts.SelectMany(font => font()).ToList());
        }

        public void Compile(string resourceFile, string outFile)
        {
            foreach (XElement e in XDocument.Load(resourceFile).Descendants("font").OrderBy(e => (int)e.Attribute("id")))
            {
                FontName = (string)e.Attribute("name");
                FontSize = (float)e.Attribute("size");
                Width = (int)e.Attribute("width");
                Height = (int)e.Attribute("height");
                AddFontFromTrueType((string)e.Attribute("chars_file"));
            }
            WriteOutputFontFile(outFile);
        }

        private byte[] Draw(string def)
        {
            if (def.Length < 1 || def.Length > 224 || Width < 1 || Width > 255 || Height < 1 || Height > 255)
                throw new InvalidDataException("a font holds 1 to 224 characters of 1..255 x 1..255 pixels, not " + def.Length + " of " + Width + " x " + Height);
            bool fromBmp = UseBmpToIntegrateFont == 1 && File.Exists(BmpFontFile);
            using (Bitmap cells = fromBmp ? new Bitmap(new MemoryStream(File.ReadAllBytes(BmpFontFile))) : new Bitmap(Width * def.Length, Height))
            {
                if (!fromBmp)
                {
                    using (Graphics g = Graphics.FromImage(cells))
                    using (Font font = new Font(FontName, FontSize, FontStyle))
                    {
                        g.Clear(Color.White);
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        for (int c = 0; c < def.Length; c++)
                        {
                            g.SetClip(new Rectangle(c * Width, 0, Width, Height));
                            g.DrawString(def[c].ToString(), font, Brushes.Black, c * Width + ShiftX, ShiftY, StringFormat.GenericTypographic);
                        }
                    }
                    if (UseBmpToIntegrateFont != 0)
                        cells.Save(BmpFontFile, ImageFormat.Bmp);
                }
                var sub = new List<byte> { (byte)Width, (byte)Height, 0x20, (byte)(0x20 + def.Length - 1) };
                for (int c = 0; c < def.Length; c++)
                    sub.AddRange(Glyph(cells, c * Width, Width, Height, GlyphCut));
                return sub.ToArray();
            }
        }

        // libgdiplus draws text anti-aliased whatever the hint, so a glyph keeps every pixel darker than light grey.
        internal const float GlyphCut = 0.8f;

        internal static byte[] Glyph(Bitmap bmp, int left, int width, int height, float cut = 0.5f)
        {
            byte[] glyph = new byte[width * ((height + 7) / 8)];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    Color c = bmp.GetPixel(left + x, y);
                    if (c.A > 127 && c.GetBrightness() < cut)
                        glyph[x + (y / 8) * width] |= (byte)(1 << (y % 8));
                }
            return glyph;
        }

        internal static void WriteTable(string file, int type, List<byte[]> items)
        {
            var b = new List<byte> { 0, 0, 0, (byte)type };
            Put(b, items.Count, 2);
            int at = 6 + 2 * items.Count;
            foreach (byte[] item in items)
            {
                if (at > 0xFFFF)
                    throw new InvalidDataException(file + " would pass 64 KiB");
                Put(b, at, 2);
                at += item.Length;
            }
            foreach (byte[] item in items)
                b.AddRange(item);
            File.WriteAllBytes(file, b.ToArray());
        }

        internal static void Put(List<byte> b, long value, int bytes)
        {
            for (int i = bytes - 1; i >= 0; i--)
                b.Add((byte)(value >> (8 * i)));
        }

        internal static int Get(byte[] b, int at, int bytes)
        {
            int value = 0;
            for (int i = 0; i < bytes; i++)
                value = (value << 8) | b[at + i];
            return value;
        }
    }
}
