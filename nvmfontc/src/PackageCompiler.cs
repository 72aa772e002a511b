using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace nvmfontc
{
    /// <summary>
    /// Packs the files of the package section, and the descriptor made from it, into a .pk (layout
    /// in FontCompiler.cs). A file keeps the id it is given (the special tags have theirs); the others
    /// take the free ids from 0x31 up, and one file is packed once under one id. A &lt;text&gt; is
    /// compiled into the .bin beside its src and packed with its font.
    /// </summary>
    public class PackageCompiler
    {
        public int Compile(string resourceFile, string outFile)
        {
            var files = new List<string>();                 // in the order they are packed
            var ids = new Dictionary<string, int>();
            var entries = new List<Tuple<string, int, DescrCompiler.TDescriptorEntry>>(); // file, given id, entry

            string Need(XElement e, string file)
            {
                if (!File.Exists(file))
                    throw new XmlException(file + " not found", null, ((IXmlLineInfo)e).LineNumber, ((IXmlLineInfo)e).LinePosition);
                return Path.GetFullPath(file);
            }

            void Add(XElement e, string file, int? id, DescrCompiler.TDescriptorEntry entry)
            {
                if (file != null)
                {
                    file = Need(e, file);
                    if (!files.Contains(file))
                        files.Add(file);
                    if (id != null && !ids.ContainsKey(file))
                        ids[file] = id.Value;
                }
                if (entry != null)
                    entries.Add(Tuple.Create(file, id ?? 0, entry));
            }

            foreach (XElement e in XDocument.Load(resourceFile, LoadOptions.SetLineInfo).Descendants("package").Elements())
            {
                if (e.Name.LocalName == "text")
                {
                    string font = (string)e.Attribute("font"), src = (string)e.Attribute("src");
                    Add(e, font, null, DescrCompiler.Entry(e, 0, 1));
                    Need(e, src);
                    string bin = Path.ChangeExtension(src, ".bin");
                    if (new TextCompiler { CharFile = (string)e.Attribute("chars_file") ?? Path.ChangeExtension(font, ".def") }.CompileStringTable(src, bin) < 0)
                        return -1;
                    Add(e, bin, null, DescrCompiler.Entry(e, 0, 4));
                }
                else
                {
                    DescrCompiler.Special.TryGetValue(e.Name.LocalName, out int[] special);
                    string id = (string)e.Attribute("file_id");
                    Add(e, (string)e.Attribute("file_name"), id != null ? Convert.ToInt32(id, 16) : special?[0], DescrCompiler.Entry(e, 0));
                }
            }

            int next = 0x31;
            foreach (string file in files.Where(f => !ids.ContainsKey(f)).ToList())
            {
                while (ids.ContainsValue(next))
                    next++;
                ids[file] = next;
            }
            foreach (var entry in entries)
                entry.Item3.file_id = entry.Item1 != null ? ids[entry.Item1] : entry.Item2;

            var pk = new List<byte>(Encoding.ASCII.GetBytes("NVPK"));
            FontCompiler.Put(pk, files.Count + 1, 4);
            // 6291454 (0x5FFFFE) is the id the descriptor is looked up by.
            foreach (var file in new[] { Tuple.Create(6291454, DescrCompiler.Encode(entries.Select(t => t.Item3).ToList())) }
                .Concat(files.Select(f => Tuple.Create(ids[f], File.ReadAllBytes(f)))))
            {
                FontCompiler.Put(pk, file.Item1, 4);
                FontCompiler.Put(pk, file.Item2.Length, 4);
                pk.AddRange(file.Item2);
            }
            File.WriteAllBytes(outFile, pk.ToArray());
            return 0;
        }
    }
}
