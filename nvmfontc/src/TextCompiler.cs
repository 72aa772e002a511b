/*
 * Gathers strings by id from a .rc file or from XML string elements, where a later duplicate id
 * replaces an earlier one. Each character is turned into one byte, through the .def when CharFile
 * is set. Ids 0 to the highest are written as a type-3 table. An error prints file:line and
 * returns -1 before anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace nvmfontc
{
    /// <summary>
    /// Compiles a string table (text.bin, layout in FontCompiler.cs) from the string_table of a
    /// resources.xml or from a .rc source of lines <c>id, "text"</c> (with \" and \\ escapes; blank
    /// lines, // comments, STRINGTABLE, BEGIN, END and braces are skipped).
    /// </summary>
    public class TextCompiler
    {
        public string CharFile = "";
        public bool UpdateCF;

        public int CompileStringTable(string inFile, string outFile)
        {
            bool mapped = !string.IsNullOrEmpty(CharFile);
            // If the .def is missing, the map is empty, so every character fails unless UpdateCF
            // adds it.
            string def = mapped && File.Exists(CharFile) ? File.ReadAllText(CharFile) : "";
            var strings = new SortedDictionary<int, Tuple<int, string, int>>(); // id: sub-font, text, line
            if (Path.GetExtension(inFile).ToLower() == ".rc")
            {
                string[] lines = File.ReadAllLines(inFile);
                for (int l = 0; l < lines.Length; l++)
                {
                    // The quoted text may hold backslash escapes, which Regex.Unescape resolves.
                    Match m = Regex.Match(lines[l].Trim(), @"^(\d+)\s*,\s*""((?:[^""\\]|\\.)*)""$");
                    if (m.Success)
                        strings[int.Parse(m.Groups[1].Value)] = Tuple.Create(0, Regex.Unescape(m.Groups[2].Value), l + 1);
                    else if (!Regex.IsMatch(lines[l].Trim(), @"^(|//.*|STRINGTABLE|BEGIN|END|\{|\})$"))
                        return Error(inFile, l + 1, "expected id, \"text\"");
                }
            }
            else
                foreach (XElement e in XDocument.Load(inFile, LoadOptions.SetLineInfo).Descendants("string"))
                    strings[(int)e.Attribute("id")] = Tuple.Create((int?)e.Attribute("font") ?? 0, e.Value, ((IXmlLineInfo)e).LineNumber);

            var items = new List<byte[]>();
            // Keys.Last is the highest id because the dictionary is sorted. An empty table gives
            // zero items.
            for (int id = 0; strings.Count > 0 && id <= strings.Keys.Last(); id++)
            {
                var b = new List<byte>();
                if (strings.TryGetValue(id, out Tuple<int, string, int> s))
                {
                    // The sub-font is cast to a byte, so only its low 8 bits are kept.
                    b.Add((byte)s.Item1);
                    foreach (char c in s.Item2)
                    {
                        // Appending first lets the lookup below find the character at its new
                        // place.
                        if (mapped && def.IndexOf(c) < 0 && UpdateCF)
                            def += c;
                        // With def "AB", 'B' maps to 0x21. A place of 224 or more, or an unmapped
                        // character above 255, fails the range check.
                        int code = !mapped ? c : def.IndexOf(c) < 0 ? -1 : 0x20 + def.IndexOf(c);
                        if (code < 0 || code > 0xFF)
                            return Error(inFile, s.Item3, "character '" + c + "' " + (mapped ? "has no glyph in " + CharFile : "is not in 8 bits, give a font description file (-cf)"));
                        b.Add((byte)code);
                    }
                }
                else
                    b.Add(0);
                b.Add(0);
                items.Add(b.ToArray());
            }
            FontCompiler.WriteTable(outFile, 3, items);
            // The updated .def is saved only after the table has been written.
            if (mapped && UpdateCF)
                File.WriteAllText(CharFile, def);
            return 0;
        }

        private static int Error(string file, int line, string message)
        {
            Console.WriteLine(file + ":" + line + ": error: " + message);
            return -1;
        }
    }
}
