// Stand-in for NVMcc.exe, the controllers' back-end compiler that dvmcc runs on main_nvmcc.c.
// The real one is an outside program that cannot be had. This one reads the declarations of
// main_nvmcc.c (not the statements' meaning) and answers in the forms dvmcc reads:
//  - on stdout, "file:line:error:text" for what it cannot take: a type it does not know, an
//    array size that is not a constant, a String without a size, text outside a declaration;
//  - otherwise the object file named by -o (default: the source with .o) and <object>.sym,
//    XML whose namespace holds the functions (funct), the structs (class, with meth) and the
//    globals (var); a function holds its parameters (pvar), locals (var) and statements (instr).
//    SrcFile and SrcRow are the file and row in main_nvmcc.c, MaxInternalStackCallPos is the
//    function's own row.
// The object file: bytes 0-2 = 0, byte 3 = 9 (type VM), big-endian u32 RAM bytes at offset 4,
// big-endian u32 E2P bytes at offset 8, then the source text.
// Size rule: RAM is the sum of the sizes of the global variables not declared persistent, E2P
// the sum of the persistent ones. char types take 1 byte, short and int 2, long, float,
// object and pointers 4, long long and double 8, String(n) n bytes, a struct the sum of its
// fields, an array its element size times each dimension; #define aliases of types are followed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

static class NVMcc
{
    static readonly Dictionary<string, int> BasicSize = new Dictionary<string, int> {
        { "signed_char", 1 }, { "unsigned_char", 1 }, { "char", 1 }, { "bit", 1 }, { "bool", 1 },
        { "signed_short", 2 }, { "unsigned_short", 2 }, { "short", 2 }, { "int", 2 },
        { "signed_long", 4 }, { "unsigned_long", 4 }, { "long", 4 }, { "float", 4 }, { "object", 4 }, { "void", 0 },
        { "signed_long_long", 8 }, { "unsigned_long_long", 8 }, { "double", 8 } };
    static readonly string[] Modifiers = { "persistent", "const", "static", "global", "public", "private", "nowarning",
        "default_impl", "obsolete", "override", "inline", "noretval" };

    static readonly Dictionary<string, string> Defines = new Dictionary<string, string>();
    static readonly Dictionary<string, int> Structs = new Dictionary<string, int>();
    static readonly List<string> Errors = new List<string>();
    static List<KeyValuePair<string, int>> tks;   // token text and its row
    static int p;
    static string SrcFile;

    static int Main(string[] args)
    {
        SrcFile = args.FirstOrDefault(a => a.EndsWith(".c", StringComparison.OrdinalIgnoreCase)) ?? "main_nvmcc.c";
        int o = Array.IndexOf(args, "-o");
        string obj = (o >= 0 && o + 1 < args.Length) ? args[o + 1] : Path.ChangeExtension(SrcFile, ".o");
        string text = File.ReadAllText(SrcFile);
        Tokenize(text);

        XElement ns = new XElement("namespace", new XAttribute("SrcFile", SrcFile));
        int[] mem = new int[2];   // RAM, E2P
        p = 0;
        while (p < tks.Count && Errors.Count == 0)
        {
            if (Is(";")) { p++; continue; }
            if (Is("modbusdecl") || Is("exportvar") || Is("dvmcc_fnpointer_def")) { SkipPast(";"); continue; }
            if (Is("struct"))
            {
                ns.Add(ParseStruct());
                continue;
            }
            XElement e = ParseDeclaration("funct", mem);
            if (e != null) ns.Add(e);
        }

        foreach (string err in Errors)
            Console.WriteLine(err);
        if (Errors.Count > 0)
            return 1;

        using (FileStream fs = new FileStream(obj, FileMode.Create))
        {
            byte[] head = { 0, 0, 0, 9, (byte)(mem[0] >> 24), (byte)(mem[0] >> 16), (byte)(mem[0] >> 8), (byte)mem[0],
                (byte)(mem[1] >> 24), (byte)(mem[1] >> 16), (byte)(mem[1] >> 8), (byte)mem[1] };
            fs.Write(head, 0, head.Length);
            byte[] code = Encoding.UTF8.GetBytes(text);
            fs.Write(code, 0, code.Length);
        }
        new XDocument(new XElement("nvmsym", ns)).Save(obj + ".sym");
        Console.WriteLine("NVMcc " + obj + ", RAM " + mem[0] + " bytes, E2P " + mem[1] + " bytes");
        return 0;
    }

    /// <summary>Tokens of the source with their rows; #define lines are kept as aliases, other directives skipped.</summary>
    static void Tokenize(string text)
    {
        tks = new List<KeyValuePair<string, int>>();
        Regex tok = new Regex(@"//[^\n]*|/\*.*?\*/|""(\\.|[^""\\])*""|'(\\.|[^'\\])*'|\w+(\.\d+)?|->|\+\+|--|\S", RegexOptions.Singleline);
        string[] lines = text.Split('\n');
        for (int row = 1; row <= lines.Length; row++)
        {
            string line = lines[row - 1].Trim();
            if (line.StartsWith("#"))
            {
                Match d = Regex.Match(line, @"^#define\s+(\w+)\s+(.*)$");
                if (d.Success) Defines[d.Groups[1].Value] = d.Groups[2].Value.Trim();
                lines[row - 1] = "";
            }
        }
        int r = 1;
        int at = 0;
        string src = string.Join("\n", lines);
        foreach (Match m in tok.Matches(src))
        {
            r += src.Substring(at, m.Index - at).Count(c => c == '\n');
            at = m.Index;
            if (!m.Value.StartsWith("//") && !m.Value.StartsWith("/*"))
                tks.Add(new KeyValuePair<string, int>(m.Value, r));
        }
    }

    static bool Is(string s) { return p < tks.Count && tks[p].Key == s; }
    static string Text(int i) { return i < tks.Count ? tks[i].Key : ""; }
    static int Row { get { return p < tks.Count ? tks[p].Value : (tks.Count > 0 ? tks[tks.Count - 1].Value : 1); } }

    static void Error(int row, string msg)
    {
        Errors.Add(SrcFile + ":" + row + ":error:" + msg);
    }

    static void SkipPast(string s)
    {
        while (p < tks.Count && !Is(s)) p++;
        p++;
    }

    /// <summary>Skips a bracketed block from its opening bracket on.</summary>
    static void SkipBlock(string open, string close)
    {
        int depth = 0;
        do
        {
            if (Is(open)) depth++;
            else if (Is(close)) depth--;
            p++;
        }
        while (p < tks.Count && depth > 0);
    }

    /// <summary>Size of a type in bytes, or -1 when it is not known.</summary>
    static int TypeSize(string type)
    {
        for (int i = 0; i < 10 && Defines.ContainsKey(type) && !BasicSize.ContainsKey(type) && !Structs.ContainsKey(type); i++)
            type = Defines[type];
        if (BasicSize.ContainsKey(type)) return BasicSize[type];
        if (Structs.ContainsKey(type)) return Structs[type];
        return type == "String" ? 0 : -1;
    }

    static int ConstValue(string s)
    {
        for (int i = 0; i < 10 && Defines.ContainsKey(s); i++) s = Defines[s];
        int v;
        return int.TryParse(s, out v) ? v : -1;
    }

    static XElement ParseStruct()
    {
        p++;
        string name = Text(p++);
        if (Is(":")) p += 2;
        XElement cls = new XElement("class", new XAttribute("Name", name), new XAttribute("SrcFile", SrcFile));
        if (!Is("{")) { Error(Row, "'{' expected after struct " + name); return cls; }
        p++;
        Structs[name] = 0;
        int[] size = new int[2];
        while (p < tks.Count && !Is("}") && Errors.Count == 0)
        {
            if (Is(";")) { p++; continue; }
            XElement m = ParseDeclaration("meth", size);
            if (m != null) cls.Add(m);
        }
        p++;
        Structs[name] = size[0] + size[1];
        cls.Add(new XAttribute("Size", Structs[name]));
        return cls;
    }

    /// <summary>
    /// One declaration: a function (returned as an element named fn) or variables, whose sizes
    /// are added to mem[0] (RAM) or mem[1] (persistent).
    /// </summary>
    static XElement ParseDeclaration(string fn, int[] mem)
    {
        bool persistent = false;
        while (Modifiers.Contains(Text(p)))
            persistent |= tks[p++].Key == "persistent";
        int row = Row;
        string type = Text(p++);
        if (!Regex.IsMatch(type, @"^[A-Za-z_]\w*$")) { Error(row, "unexpected '" + type + "'"); return null; }
        int size = TypeSize(type);
        if (Is("&")) { p++; size = 4; }
        if (Is("dvmcc_declare_ptr")) { p++; size = 4; }

        string name = Text(p++);
        if (Is("(") && !(type == "String" && Regex.IsMatch(Text(p + 1), @"^\d+$")))
        {
            XElement f = new XElement(fn, new XAttribute("Name", name), new XAttribute("SrcFile", SrcFile),
                new XAttribute("MaxInternalStackCallPos", SrcFile + ":" + row));
            p++;
            while (p < tks.Count && !Is(")"))
            {
                if (Is(",")) p++;
                int prow = Row;
                string ptype = Text(p++);
                if (TypeSize(ptype) < 0) Error(prow, "unknown type '" + ptype + "'");
                if (Is("dvmcc_declare_ptr") || Is("&")) p++;
                f.Add(new XElement("pvar", new XAttribute("Name", Text(p++)), new XAttribute("SrcRow", prow), new XAttribute("SrcFile", SrcFile)));
                if (Is("[")) SkipBlock("[", "]");
            }
            p++;
            if (Is("{")) ParseBody(f);
            return f;
        }

        if (size < 0) { Error(row, "unknown type '" + type + "'"); return null; }
        if (Is("("))
        {
            size = ConstValue(Text(p + 1));
            p += 3;
        }
        else if (type == "String" && size == 0)
            Error(row, "String " + name + " has no size");
        if (Is("["))
        {
            do
            {
                p++;
                int dim = ConstValue(Text(p++));
                if (dim < 0) Error(row, "array size of " + name + " is not a constant");
                size *= dim;
            }
            while (Is(","));
        }
        mem[persistent ? 1 : 0] += size;
        while (p < tks.Count && !Is(";"))
        {
            if (Is("{")) SkipBlock("{", "}");
            else p++;
        }
        p++;
        return null;
    }

    /// <summary>Statements (instr), one per ";" outside brackets, and locals (var) of a body.</summary>
    static void ParseBody(XElement f)
    {
        int depth = 0, paren = 0, start = -1;
        do
        {
            string t = Text(p);
            if (t == "{") depth++;
            else if (t == "}") depth--;
            else if (t == "(") paren++;
            else if (t == ")") paren--;
            else if (start < 0) start = p;

            if (start == p && TypeSize(t) > 0 && Regex.IsMatch(Text(p + 1), @"^[A-Za-z_]\w*$"))
            {
                int v = Text(p + 1) == "dvmcc_declare_ptr" ? p + 2 : p + 1;
                f.Add(new XElement("var", new XAttribute("Name", Text(v)), new XAttribute("SrcRow", tks[p].Value), new XAttribute("SrcFile", SrcFile)));
            }
            if ((t == ";" && paren == 0) || t == "{" || t == "}")
            {
                if (t == ";" && start >= 0)
                    f.Add(new XElement("instr", new XAttribute("SrcRow", tks[start].Value), new XAttribute("SrcFile", SrcFile)));
                start = -1;
            }
            p++;
        }
        while (p < tks.Count && depth > 0);
    }
}
