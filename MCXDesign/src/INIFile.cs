using System;
using System.Collections.Generic;
using System.IO;

namespace MCXDesign
{
    /// <summary>
    /// Reads a settings file of [SECTION] headers and key=value lines (Devices.ini). Section and key
    /// names are matched without regard to case; lines starting with ';' or '#' are comments.
    /// A missing file reads as empty, so every Read gives its default.
    /// </summary>
    public class INIFile
    {
        private readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public INIFile(string cPath)
        {
            if (!File.Exists(cPath))
                return;
            string cSection = "";
            foreach (string cRaw in File.ReadAllLines(cPath))
            {
                string cLine = cRaw.Trim();
                if (cLine.Length == 0 || cLine[0] == ';' || cLine[0] == '#')
                    continue;
                if (cLine[0] == '[' && cLine.EndsWith("]"))
                    cSection = cLine.Substring(1, cLine.Length - 2).Trim();
                else if (cLine.IndexOf('=') > 0)
                    Values[cSection + "\n" + cLine.Substring(0, cLine.IndexOf('=')).Trim()] = cLine.Substring(cLine.IndexOf('=') + 1).Trim();
            }
        }

        public string Read(string cSection, string cKey, string cDefault)
        {
            string cValue;
            return Values.TryGetValue(cSection + "\n" + cKey, out cValue) ? cValue : cDefault;
        }
    }
}
