/*
 * Splits an NVPK package into id and content records and takes RAM and E2P from the header of each
 * type-9 object. It then decodes the descriptor at id 0x5FFFFE to sort those objects into UI or
 * MAIN totals. All later calls read the fields that CalculateResourceUsed fills, so it must run
 * first. Its sums and file list are never reset, so each call adds to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MCXDesign;

namespace nvmfontc
{
    /// <summary>
    /// Reads a package (layout in FontCompiler.cs) and sums the memory its VM objects need: those the
    /// descriptor assigns to the user interface (assign 2) make the UI figures, all others MAIN;
    /// ROM is the objects' size, UPLOAD the package's. CheckMemory sets them against Devices.ini.
    /// </summary>
    public class TPackageResourceCounter
    {
        public class TPKFile
        {
            public int id;
            public byte[] content;
            public int MaxRAM, MaxE2P;
        }

        public class TMPXInfo
        {
            public int mpx;
            public List<int> FilesInMpx;
        }

        public int MaxE2P_UI, MaxRAM_UI, MaxROM_UI, MaxE2P, MaxRAM, MaxROM, MaxUPLOAD;
        private readonly List<TPKFile> Files = new List<TPKFile>();
        private List<DescrCompiler.TDescriptorEntry> Descriptor = new List<DescrCompiler.TDescriptorEntry>();

        /// <summary>Loads the package; false if the file is missing, no package or cut short.</summary>
        public bool CalculateResourceUsed(string pkFile)
        {
            // A missing file becomes zero bytes and fails the next check, so false is returned
            // without reading anything.
            byte[] b = File.Exists(pkFile) ? File.ReadAllBytes(pkFile) : new byte[0];
            if (b.Length < 8 || Encoding.ASCII.GetString(b, 0, 4) != "NVPK")
                return false;
            // Each record is a u32 id at at, a u32 length at at + 4 and the content from at + 8.
            // The first file's content therefore starts at 16.
            for (int k = 0, at = 8; k < FontCompiler.Get(b, 4, 4); k++)
            {
                // The length is -1 when the 8-byte header does not fit. A stored length with its
                // top bit set also comes back negative from Get, so both cases are refused.
                int length = at + 8 <= b.Length ? FontCompiler.Get(b, at + 4, 4) : -1;
                if (length < 0 || at + 8 + length > b.Length)
                    return false;
                var file = new TPKFile { id = FontCompiler.Get(b, at, 4), content = b.Skip(at + 8).Take(length).ToArray() };
                // At least 12 bytes are needed to read the u32 values at 4 and 8.
                if (GetFileType(file.content) == 9 && length >= 12)
                {
                    file.MaxRAM = FontCompiler.Get(file.content, 4, 4);
                    file.MaxE2P = FontCompiler.Get(file.content, 8, 4);
                }
                Files.Add(file);
                at += 8 + length;
            }
            TPKFile descriptor = GetFile(6291454);
            // With no descriptor, or bytes that do not decode, the earlier list is kept. It starts
            // empty, which puts every VM object under MAIN.
            Descriptor = (descriptor != null ? new DescrCompiler().DecodeDescriptor(descriptor.content) : null) ?? Descriptor;
            foreach (TPKFile vm in Files.Where(f => GetFileType(f.content) == 9))
            {
                // Decoded file_id values are single bytes, so only a package id of 255 or less can
                // be assigned to the UI.
                if (Descriptor.Any(d => d.file_id == vm.id && d.assign == 2))
                {
                    MaxRAM_UI += vm.MaxRAM;
                    MaxE2P_UI += vm.MaxE2P;
                    // ROM counts the whole object, header included.
                    MaxROM_UI += vm.content.Length;
                }
                else
                {
                    MaxRAM += vm.MaxRAM;
                    MaxE2P += vm.MaxE2P;
                    MaxROM += vm.content.Length;
                }
            }
            // UPLOAD is the whole package: magic, count, record headers and the descriptor too.
            MaxUPLOAD = b.Length;
            return true;
        }

        public TPKFile GetFile(int id)
        {
            // With repeated ids the first record wins.
            return Files.FirstOrDefault(f => f.id == id);
        }

        public IEnumerable<TPKFile> GetFiles()
        {
            return Files;
        }

        public int GetFileType(byte[] content)
        {
            // Content shorter than 4 bytes, or not starting 00 00 00, counts as Generic (7).
            return content.Length >= 4 && content[0] == 0 && content[1] == 0 && content[2] == 0 ? content[3] : 7;
        }

        public List<TMPXInfo> GetMPXInfo()
        {
            // Groups are in ascending mpx, and the file ids keep descriptor order, repeats
            // included.
            return Descriptor.GroupBy(d => d.mpx).OrderBy(g => g.Key)
                .Select(g => new TMPXInfo { mpx = g.Key, FilesInMpx = g.Select(d => d.file_id).ToList() }).ToList();
        }

        /// <summary>Writes the figures and the files of the loaded package to &lt;package&gt;.sym.</summary>
        public void UpdateSymFile(string pkFile)
        {
            // Nothing is written until a package with at least one file has been loaded.
            if (Files.Count == 0)
                return;
            new XElement("package",
                new XAttribute("ram", MaxRAM), new XAttribute("e2p", MaxE2P), new XAttribute("rom", MaxROM), new XAttribute("upload", MaxUPLOAD),
                new XAttribute("ram_ui", MaxRAM_UI), new XAttribute("e2p_ui", MaxE2P_UI), new XAttribute("rom_ui", MaxROM_UI),
                Files.Select(f => new XElement("file", new XAttribute("id", f.id.ToString("X8")), new XAttribute("type", GetFileType(f.content)), new XAttribute("size", f.content.Length))))
                .Save(pkFile + ".sym");
        }

        /// <summary>0 if the device of Devices.ini (beside the program) has the memory, -1 if not or unknown.</summary>
        public int CheckMemory(string device)
        {
            INIFile ini = new INIFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices.ini"));
            // The device name is upper-cased before it is used as the section.
            string section = device.ToUpper();
            int upload = int.Parse(ini.Read(section, "upload", "0"));
            // A device whose upload reads as 0 is checked against its rom figure instead.
            if (upload == 0)
                upload = int.Parse(ini.Read(section, "rom", "0"));
            // UI and MAIN needs are added and set against a single device figure. For example, RAM
            // 300 + 200 needs ram >= 500. ROM itself is not compared, only the package size
            // against upload. int.Parse throws on a non-numeric value.
            bool fits = int.Parse(ini.Read(section, "ram", "-1")) >= MaxRAM + MaxRAM_UI
                && int.Parse(ini.Read(section, "e2p", "-1")) >= MaxE2P + MaxE2P_UI
                && upload >= MaxUPLOAD;
            return fits ? 0 : -1;
        }
    }
}
