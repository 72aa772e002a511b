// Stand-in for NVMDebugger.exe, the controllers' virtual machine and debugger, a device host that
// is not rebuilt. The IDE (TDebugDesigner) starts it as NVMDebugger.exe -load "<project>/App/app.pk"
// in App/ and drives it over standard input and output with gdb's commands. It runs nothing:
//  - the package (the layout nvmresc writes: "NVPK", u32 count, then u32 id, u32 length and the
//    bytes of each file, big-endian) must hold a VM object (type 9) from the back-end, whose text
//    after the 12-byte header is the pre-compiled source with its #line marks (dvmcc -pl); a
//    missing or invalid package is refused with a message, and the program ends with 1;
//  - the program's variables are the globals and structs declared in that text, each with its
//    initial value (the declaration's, else 0), which is all "output" reports;
//  - "run" starts the cycles; while a breakpoint is set, each cycle (CycleMs) passes its line: the
//    program stops there and says so as gdb's annotation does, "\x1a\x1a<file>:<line>:0:beg:0x0",
//    until "continue".
// Replies, one line each: "(gdb) " and the text, as TDebugDesigner reads them: "Breakpoint N at
// ...: file F, line L." for "break F:L" (a line the package has code for), "{a = 0, b = {...}}"
// or a value for "output <expr>", "No symbol ..." when the package has no such name; the prompt
// alone for the other commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class NVMDebugger
{
    const int CycleMs = 200;

    // Struct name: its fields (type, name, initial value); globals likewise.
    static readonly Dictionary<string, List<string[]>> Structs = new Dictionary<string, List<string[]>>();
    static readonly List<string[]> Globals = new List<string[]>();
    // "file:line" of every source line the package has code for.
    static readonly HashSet<string> Lines = new HashSet<string>();

    static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "-load");
        string pk = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
        string error = pk == null ? "no package given (-load app.pk)" : Load(pk);
        if (error != null)
        {
            Console.WriteLine(error);
            return 1;
        }

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line.Trim());
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        var breakpoints = new SortedDictionary<int, string>();
        int count = 0;
        bool running = false, stopped = false;
        while (true)
        {
            string cmd;
            if (!commands.TryTake(out cmd, running && !stopped && breakpoints.Count > 0 ? CycleMs : Timeout.Infinite))
            {
                if (commands.IsAddingCompleted)
                    return 0;
                // A cycle went by: the program stops at the first breakpoint.
                Console.WriteLine("\x1a\x1a" + breakpoints.Values.First() + ":0:beg:0x0");
                stopped = true;
                continue;
            }
            if (cmd == "quit")
                return 0;
            else if (cmd == "run")
            {
                running = true;
                Console.WriteLine("(gdb) ");
            }
            else if (cmd == "continue")
            {
                stopped = false;
                Console.WriteLine("(gdb) ");
            }
            else if (cmd.StartsWith("break "))
            {
                count++;
                string place = cmd.Substring(6).Trim();
                int colon = place.LastIndexOf(':');
                string key = colon > 0 ? Path.GetFileName(place.Substring(0, colon).Replace('\\', '/')) + place.Substring(colon) : place;
                if (Lines.Contains(key))
                {
                    breakpoints[count] = place;
                    Console.WriteLine("(gdb) Breakpoint " + count + " at 0x" + count.ToString("x4") + ": file " + key.Replace(":", ", line ") + ".");
                }
                else
                    Console.WriteLine("(gdb) No code at " + key + " in the package.");
            }
            else if (cmd.StartsWith("delete breakpoints"))
            {
                int n;
                if (int.TryParse(cmd.Substring(18).Trim(), out n))
                    breakpoints.Remove(n);
                Console.WriteLine("(gdb) ");
            }
            else if (cmd.StartsWith("output"))
            {
                string expr = cmd.Substring(6).Trim();
                Console.WriteLine("(gdb) " + (expr == "" ? "" : Output(expr)));
            }
            else
                Console.WriteLine("(gdb) Undefined command: \"" + cmd + "\".");
        }
    }

    /// <summary>Reads the package; the reason it cannot be debugged, or null.</summary>
    static string Load(string pk)
    {
        if (!File.Exists(pk))
            return pk + ": no such package; compile the application first.";
        byte[] b = File.ReadAllBytes(pk);
        if (b.Length < 8 || Encoding.ASCII.GetString(b, 0, 4) != "NVPK")
            return pk + ": not a package.";
        bool vm = false;
        for (int k = 0, p = 8; k < Get(b, 4); k++, p += 8 + Get(b, p + 4))
        {
            int length = Get(b, p + 4);
            if (p + 8 > b.Length || p + 8 + length > b.Length)
                return pk + ": the package is cut short.";
            if (length >= 12 && b[p + 8] == 0 && b[p + 9] == 0 && b[p + 10] == 0 && b[p + 11] == 9)
            {
                vm = true;
                Read(Encoding.UTF8.GetString(b, p + 20, length - 12));
            }
        }
        return vm ? null : pk + ": the package holds no application (VM object).";
    }

    static int Get(byte[] b, int at)
    {
        return at + 4 <= b.Length ? b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3] : -1;
    }

    /// <summary>Takes the lines with code, the structs and the globals of a pre-compiled source.</summary>
    static void Read(string text)
    {
        string[] lines = text.Split('\n');
        var code = new StringBuilder();
        for (int i = 0; i < lines.Length; i++)
        {
            Match m = Regex.Match(lines[i], @"^#line\s+(\d+)\s+""([^""]*)""");
            if (m.Success && i + 1 < lines.Length && lines[i + 1].Trim().Trim('{', '}', ';') != "")
                Lines.Add(Path.GetFileName(m.Groups[2].Value) + ":" + m.Groups[1].Value);
            if (!lines[i].StartsWith("#"))
                code.AppendLine(lines[i]);
        }
        string src = Regex.Replace(code.ToString(), @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
        foreach (Match s in Regex.Matches(src, @"\bstruct\s+(\w+)\s*\{"))
        {
            int end = Close(src, s.Index + s.Length - 1);
            Structs[s.Groups[1].Value] = Declarations(Flat(src.Substring(s.Index + s.Length, end - s.Index - s.Length)));
        }
        Globals.AddRange(Declarations(Flat(src)));
    }

    /// <summary>The position of the brace that closes the one at open.</summary>
    static int Close(string s, int open)
    {
        int depth = 0;
        for (int i = open; i < s.Length; i++)
        {
            if (s[i] == '{') depth++;
            else if (s[i] == '}' && --depth == 0) return i;
        }
        return s.Length - 1;
    }

    /// <summary>The text with every braced block taken out.</summary>
    static string Flat(string s)
    {
        var flat = new StringBuilder();
        int depth = 0;
        foreach (char c in s)
        {
            if (c == '{') depth++;
            else if (c == '}') depth--;
            else if (depth == 0) flat.Append(c);
        }
        return flat.ToString();
    }

    static List<string[]> Declarations(string s)
    {
        var list = new List<string[]>();
        foreach (string d in s.Split(';'))
        {
            Match m = Regex.Match(d.Trim(), @"^(?:(?:persistent|const|static|global|public|private)\s+)*(\w+)\s+(\w+)\s*(?:\[[^\]]*\])?\s*(?:=\s*(.+))?$", RegexOptions.Singleline);
            if (m.Success && m.Groups[1].Value != "struct" && m.Groups[1].Value != "typedef")
                list.Add(new[] { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Success ? m.Groups[3].Value.Trim() : "0" });
        }
        return list;
    }

    /// <summary>The value of a global or of a field path (a.b.c), as gdb prints it.</summary>
    static string Output(string expr)
    {
        string[] path = expr.Split('.');
        string[] v = Globals.FirstOrDefault(g => g[1] == path[0]);
        for (int i = 1; v != null && i < path.Length; i++)
            v = Structs.ContainsKey(v[0]) ? Structs[v[0]].FirstOrDefault(f => f[1] == path[i]) : null;
        return v == null ? "No symbol \"" + expr + "\" in current context." : Value(v);
    }

    static string Value(string[] v)
    {
        if (!Structs.ContainsKey(v[0]))
            return v[2];
        return "{" + string.Join(", ", Structs[v[0]].Select(f => f[1] + " = " + Value(f))) + "}";
    }
}
