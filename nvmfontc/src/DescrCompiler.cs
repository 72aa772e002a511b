using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace nvmfontc
{
    /// <summary>
    /// Compiles the descriptor_file section into desc.bin and reads a descriptor back (layout in
    /// FontCompiler.cs).
    /// </summary>
    public class DescrCompiler
    {
        public class TDescriptorEntry
        {
            public int tbl_id, mpx, file_id, assign;
        }

        // The special tags: their predefined file id, table and assign.
        internal static readonly Dictionary<string, int[]> Special = new Dictionary<string, int[]>
        {
            { "app", new[] { 0x02, 0, 1 } },
            { "ui", new[] { 0x21, 7, 2 } },
            { "grp", new[] { 0x06, 3, 0 } },
        };

        /// <summary>The entry a tag gives for the file fileId in table tbl (else the tag's own); null if it names no table.</summary>
        internal static TDescriptorEntry Entry(XElement e, int fileId, int? tbl = null)
        {
            Special.TryGetValue(e.Name.LocalName, out int[] special);
            tbl = tbl ?? (special != null ? special[1] : (int?)e.Attribute("tbl_id"));
            if (tbl == null)
                return null;
            return new TDescriptorEntry
            {
                tbl_id = tbl.Value,
                mpx = (int?)e.Attribute("mpx") ?? (int?)e.Attribute("lang") ?? 0,
                file_id = fileId,
                assign = special != null ? special[2] : 0,
            };
        }

        public int Compile(string resourceFile, string outFile)
        {
            File.WriteAllBytes(outFile, Encode(XDocument.Load(resourceFile).Descendants("descriptor_file").Elements()
                .Select(e => Entry(e, Convert.ToInt32((string)e.Attribute("file_id"), 16))).Where(d => d != null).ToList()));
            return 0;
        }

        internal static byte[] Encode(List<TDescriptorEntry> list)
        {
            var b = new List<byte> { 0, 0, 0, 0 };
            FontCompiler.Put(b, list.Count, 2);
            foreach (TDescriptorEntry d in list)
                b.AddRange(new[] { (byte)d.tbl_id, (byte)d.mpx, (byte)d.file_id, (byte)d.assign });
            return b.ToArray();
        }

        /// <summary>The entries of a descriptor; null if the bytes are no descriptor.</summary>
        public List<TDescriptorEntry> DecodeDescriptor(byte[] b)
        {
            if (b.Length < 6 || b[0] + b[1] + b[2] + b[3] != 0 || b.Length != 6 + 4 * FontCompiler.Get(b, 4, 2))
                return null;
            var list = new List<TDescriptorEntry>();
            for (int at = 6; at < b.Length; at += 4)
                list.Add(new TDescriptorEntry { tbl_id = b[at], mpx = b[at + 1], file_id = b[at + 2], assign = b[at + 3] });
            return list;
        }

        public List<TDescriptorEntry> DecodeDescriptor(string file)
        {
            return DecodeDescriptor(File.ReadAllBytes(file));
        }
    }
}
