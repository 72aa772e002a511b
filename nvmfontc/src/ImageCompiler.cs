/*
 * Loads every image element of the resource file, keyed by its id. Each image becomes a width
 * byte, a height byte and the bitmap packed as a glyph. Ids 0 to the highest are laid out as a
 * type-4 table. Named images also gather a #define line, written only when DefinesFile is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace nvmfontc
{
    /// <summary>
    /// Compiles the images of an image_list into graph.bin (layout in FontCompiler.cs); with a
    /// DefinesFile, also writes a #define of its id for each image that has a name.
    /// </summary>
    public class ImageCompiler
    {
        public string DefinesFile;
        public string DirPrefix = "";

        public void Compile(string resourceFile, string outFile)
        {
            // ToDictionary throws on two images with the same id, and the int cast throws on an
            // image without one.
            Dictionary<int, XElement> images = XDocument.Load(resourceFile).Descendants("image").ToDictionary(e => (int)e.Attribute("id"));
            var items = new List<byte[]>();
            string defines = "";
            // The Count guard keeps Max from throwing on an empty set, so no images gives a table
            // of zero items. With ids 0 and 3, four items are written, 1 and 2 being empty.
            for (int id = 0; images.Count > 0 && id <= images.Keys.Max(); id++)
            {
                if (!images.TryGetValue(id, out XElement e))
                {
                    items.Add(new byte[2]);
                    continue;
                }
                string file = DirPrefix + (string)e.Attribute("src");
                using (Bitmap bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(file))))
                {
                    if (bmp.Width > 255 || bmp.Height > 255)
                        throw new InvalidDataException(file + " is larger than 255 x 255");
                    // This uses Glyph's default cut of 0.5, unlike the 0.8 of fonts. A 10 x 12
                    // image gives 2 + 10 * 2 = 22 bytes.
                    items.Add(new[] { (byte)bmp.Width, (byte)bmp.Height }.Concat(FontCompiler.Glyph(bmp, 0, bmp.Width, bmp.Height)).ToArray());
                }
                if (e.Attribute("name") != null)
                    defines += "#define " + (string)e.Attribute("name") + " " + id + Environment.NewLine;
            }
            FontCompiler.WriteTable(outFile, 4, items);
            if (DefinesFile != null)
                File.WriteAllText(DefinesFile, defines);
        }
    }
}
