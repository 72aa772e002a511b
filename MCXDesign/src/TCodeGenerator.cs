using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MCXShape;

namespace MCXDesign
{
    /// <summary>
    /// Writes the controllers' C code (the dialect dvmcc pre-compiles) of a project when it is
    /// saved. A block type becomes a struct of its hotspots, run by <c>void &lt;Type&gt;_Execute(struct
    /// &lt;Type&gt; *me)</c>: a brick's function is written by hand in its library's _Brick.c, a
    /// component's is generated from its inner logic. A diagram (the logic page, the UI page, a
    /// screen or a component placed on a page) becomes a struct with one field per block and an
    /// _Execute function that, in the order of the page's items (the execution order), takes each
    /// connected input from its source output, sets the constant ones and calls the block. Each
    /// diagram's function starts with the line <c>&lt;Name&gt;_Debugger = 0;</c>, where the debugger sets
    /// its breakpoint. The application is run as <c>TMyApp_Execute(MyApp)</c> and the user interface
    /// as <c>TVIEW_MainForm_Execute(VIEW_MainForm)</c>; the template's App/main.c does so.
    /// </summary>
    public class TCodeGenerator
    {
        private string OutputCode = String.Empty;
        private string OutputUICode = String.Empty;
        private string OutputCodeComponent = String.Empty;
        private string OutputCodeBrick = String.Empty;

        // Set while the UI is written: the components of the UI page, the screens, are globals
        // VIEW_<screen>.
        private bool ScreensAreGlobals;

        /// <summary>App/mcxblocks_app.c: the libraries' code, the .mcxs resources and the logic page.</summary>
        public void GenerateCode(TProjectManager Project, FileInfo ProjectFile, MCXShapeData ShapeData)
        {
            StringBuilder code = Header("mcxblocks_app.c", ProjectFile.Name);
            IncludeLibraries(code, Project);

            code.Append("/* Resources of the .mcxs: parameters, alarms, channels, virtual functions, strings. */\r\n");
            HashSet<string> declared = new HashSet<string>();
            foreach (Parameter p in ShapeData.ParamList)
            {
                // The logic page's hotspots are declared by the page itself.
                if (!p.StatusVarSelected)
                    Declare(code, declared, "persistent " + CType(p.VarType), p.VariableName);
            }
            foreach (Alarm a in ShapeData.AlarmList)
                Declare(code, declared, "bool", a.VariableName);
            DeclareChannels(code, declared, "int", "AI", ShapeData.AnalogInputInstance.AvailableAnalogInputNumber, ShapeData.AnalogInputInstance.AIFunctionList);
            DeclareChannels(code, declared, "int", "AO", ShapeData.AnalogOutputInstance.AvailableAnalogOutputNumber, ShapeData.AnalogOutputInstance.AOFunctionList);
            DeclareChannels(code, declared, "bool", "DI", ShapeData.DigitalInputInstance.AvailableDigitalInputNumber, ShapeData.DigitalInputInstance.DIFunctionList);
            DeclareChannels(code, declared, "bool", "DO", ShapeData.DigitalOutputInstance.AvailableDigitalOutputNumber, ShapeData.DigitalOutputInstance.DOFunctionList);
            // A string is known by its place in the string table.
            for (int i = 0; i < ShapeData.GeneralStringsInstance.AppStringList.Count; i++)
            {
                string name = Id(ShapeData.GeneralStringsInstance.AppStringList[i].VariableName);
                if (declared.Add(name))
                    code.Append("#define " + name + " " + i + "\r\n");
            }
            code.Append("\r\n");

            ScreensAreGlobals = false;
            Diagram(code, "TMyApp", "MyApp", Project.Project.Views[0], true);
            code.Append("struct TMyApp MyApp;\r\n");
            OutputCode = code.ToString();
        }

        /// <summary>App/mcxblocks_UI.c: the UI page, whose screens are the globals VIEW_&lt;screen&gt;.</summary>
        public void GenerateUICode(TProjectManager Project, MCXShapeData ShapeData)
        {
            StringBuilder code = Header("mcxblocks_UI.c", "the UI page");
            IncludeLibraries(code, Project);
            ScreensAreGlobals = true;
            Diagram(code, "TVIEW_MainForm", "VIEW_MainForm", Project.Project.Views[3], true);
            code.Append("struct TVIEW_MainForm VIEW_MainForm;\r\n");
            OutputUICode = code.ToString();
        }

        /// <summary>
        /// &lt;lib&gt;.c: the structs of the library's block types (logic and UI pages), its _Brick.c
        /// and the code of its components; the brick template: an empty function per brick, each
        /// after a /** */ comment that becomes its help page.
        /// </summary>
        public void GenerateLibCode(TProjectManager Project, FileInfo LibraryFile)
        {
            string lib = Path.GetFileNameWithoutExtension(LibraryFile.Name);
            List<GraphicItem> bricks = new List<GraphicItem>();
            List<GraphicItem> components = new List<GraphicItem>();
            foreach (int view in new int[] { 0, 3 })
            {
                if (view >= Project.Project.Views.Count)
                    continue;
                foreach (GraphicItem item in Project.Project.Views[view].SubGraphic)
                {
                    if (IsBlock(item) && Ports(item).Count > 0)
                    {
                        if (item.ItemType == "Component" && item is GraphicItem_Component)
                            components.Add(item);
                        else
                            bricks.Add(item);
                    }
                }
            }
            if (bricks.Count == 0 && components.Count == 0)
                return;

            StringBuilder code = Header(lib + ".c", LibraryFile.Name);
            code.Append("#ifndef LIB_" + Id(lib) + "\r\n#define LIB_" + Id(lib) + "\r\n");
            IncludeLibraries(code, Project, lib);
            foreach (GraphicItem brick in bricks)
            {
                code.Append("struct " + Id(brick.Name) + "\r\n{\r\n");
                foreach (Hotspot h in Ports(brick))
                    code.Append("    " + CType(h.DataType) + " " + Id(h.Name) + ";\r\n");
                code.Append("};\r\n\r\n");
            }
            if (bricks.Count > 0)
                code.Append("#include \"" + lib + "_Brick.c\"\r\n\r\n");
            ScreensAreGlobals = false;
            foreach (GraphicItem component in components)
                Diagram(code, Id(component.Name), Id(component.Name), ((GraphicItem_Component)component).InnerLogic, false, Ports(component));
            code.Append("#endif\r\n");
            OutputCodeComponent = code.ToString();

            if (bricks.Count == 0)
                return;
            StringBuilder brickCode = new StringBuilder();
            brickCode.Append("/* " + lib + "_Brick.c: the code of the bricks of library " + lib + ", included by " + lib + ".c.\r\n");
            brickCode.Append("   MCXDesign writes it once, like " + lib + "_Brick_Template.c at each save; write each brick's code here.\r\n");
            brickCode.Append("   The comment before a brick is its help page in Help.html. @{ */\r\n\r\n");
            foreach (GraphicItem brick in bricks)
            {
                brickCode.Append("/**\r\n<h2>" + WebUtility.HtmlEncode(brick.Name) + "</h2>\r\n");
                if (!String.IsNullOrEmpty(brick.Description))
                    brickCode.Append("<p>" + WebUtility.HtmlEncode(brick.Description) + "</p>\r\n");
                brickCode.Append("<ul>\r\n");
                foreach (Hotspot h in Ports(brick))
                {
                    brickCode.Append("<li>" + (h.Input ? "input " : "output ") + WebUtility.HtmlEncode(h.Name + " (" + (h.DataType ?? "INT") + ")")
                        + (String.IsNullOrEmpty(h.Description) ? "" : ": " + WebUtility.HtmlEncode(h.Description)) + "</li>\r\n");
                }
                brickCode.Append("</ul>\r\n*/\r\nvoid " + Id(brick.Name) + "_Execute(struct " + Id(brick.Name) + " *me)\r\n{\r\n}\r\n\r\n");
            }
            OutputCodeBrick = brickCode.ToString();
        }

        public string GetOutputCode()
        {
            return OutputCode;
        }

        public string GetOutputUICode()
        {
            return OutputUICode;
        }

        public string GetOutputCodeComponent()
        {
            return OutputCodeComponent;
        }

        public string GetOutputCodeBrick()
        {
            return OutputCodeBrick;
        }

        private static StringBuilder Header(string file, string source)
        {
            return new StringBuilder("/* " + file + ": written by MCXDesign from " + source + " at each save; changes here are lost. */\r\n\r\n");
        }

        /// <summary>
        /// Includes &lt;lib&gt;.c of each library that has one (but except), by its library path: one
        /// of the program's libraries (Libs/...) through dvmcc's own folder, a project's (../...) from
        /// App/.
        /// </summary>
        private static void IncludeLibraries(StringBuilder code, TProjectManager Project, string except = null)
        {
            foreach (GraphicItem_Library lib in Project.LibrariesList)
            {
                if (lib.Name == except)
                    continue;
                string file = lib.LibraryFile + ".c";
                if (File.Exists(Program.AppBinPath + file) || File.Exists(Project.ProjectBasePath + "App/" + file) || File.Exists(file))
                    code.Append("#include \"" + file + "\"\r\n");
            }
            code.Append("\r\n");
        }

        private static void Declare(StringBuilder code, HashSet<string> declared, string type, string name)
        {
            if (!String.IsNullOrEmpty(name) && declared.Add(Id(name)))
                code.Append(type + " " + Id(name) + ";\r\n");
        }

        /// <summary>The physical channels (AI1, AI2, ...) and the virtual functions after entry 0, "not used".</summary>
        private static void DeclareChannels(StringBuilder code, HashSet<string> declared, string type, string io, int count, List<IOFunction> functions)
        {
            for (int i = 0; i < count; i++)
                Declare(code, declared, type, io + (i + 1));
            for (int i = 1; i < functions.Count; i++)
                Declare(code, declared, type, functions[i].FunctionDefine);
        }

        /// <summary>
        /// Writes the struct, the debugger marker and the _Execute function of a page: its inline
        /// components first, each as a diagram of its own. On a root page hotspots are globals, in a
        /// component they are fields, as are the component's ports.
        /// </summary>
        private void Diagram(StringBuilder code, string type, string marker, GraphicItem page, bool root, List<Hotspot> ports = null)
        {
            foreach (GraphicItem item in page.SubGraphic)
            {
                if (item is GraphicItem_Component)
                {
                    Diagram(code, TypeName(item), ScreensAreGlobals && root ? "VIEW_" + Id(item.Name) : Id(item.Name), ((GraphicItem_Component)item).InnerLogic, false, Ports(item));
                    if (ScreensAreGlobals && root)
                        code.Append("struct " + TypeName(item) + " " + Field(item, root) + ";\r\n\r\n");
                }
            }

            StringBuilder fields = new StringBuilder();
            StringBuilder body = new StringBuilder();
            HashSet<string> names = new HashSet<string>();
            if (ports != null)
            {
                foreach (Hotspot h in ports)
                {
                    if (names.Add(Id(h.Name)))
                        fields.Append("    " + CType(h.DataType) + " " + Id(h.Name) + ";\r\n");
                }
            }
            foreach (GraphicItem item in page.SubGraphic)
            {
                if (item is Hotspot)
                {
                    if (root)
                        code.Append(CType(((Hotspot)item).DataType) + " " + Id(item.Name) + ";\r\n");
                    else if (names.Add(Id(item.Name)))
                        fields.Append("    " + CType(((Hotspot)item).DataType) + " " + Id(item.Name) + ";\r\n");
                    // A hotspot fed by an output holds the connection under its own name.
                    string source = Source(page, item, item.Name, root);
                    if (source != null)
                        body.Append("    " + Var(item.Name, root) + " = " + source + ";\r\n");
                }
                else if (item is GraphicItem_VarRef)
                {
                    // A resource of the .mcxs written by the page: a virtual output.
                    if (item.HotspotsInstance != null)
                    {
                        foreach (HotspotInstance hsi in item.HotspotsInstance)
                        {
                            string source = Source(page, item, hsi.Name, root);
                            if (source != null)
                                body.Append("    " + Id(item.Name) + " = " + source + ";\r\n");
                        }
                    }
                }
                else if (IsBlock(item) && (item is GraphicItem_Component || Ports(item.LinkedComponent).Count > 0))
                {
                    string field = Field(item, root);
                    if (!(item is GraphicItem_Component && ScreensAreGlobals && root))
                        fields.Append("    struct " + TypeName(item) + " " + Id(item.Name) + ";\r\n");
                    foreach (Hotspot h in Ports(item.LinkedComponent))
                    {
                        if (!h.Input)
                            continue;
                        string source = Source(page, item, h.Name, root);
                        if (source == null)
                        {
                            HotspotInstance hsi = FindInstance(item, h.Name);
                            source = Constant(hsi != null ? hsi.Value : h.Default);
                            if (source == "0" && hsi == null)
                                source = null;
                        }
                        if (source != null)
                            body.Append("    " + field + "." + Id(h.Name) + " = " + source + ";\r\n");
                    }
                    body.Append("    " + TypeName(item) + "_Execute(" + field + ");\r\n");
                }
            }

            code.Append("struct " + type + "\r\n{\r\n" + fields + "};\r\n");
            code.Append("int " + marker + "_Debugger;\r\n\r\n");
            code.Append("void " + type + "_Execute(struct " + type + " *me)\r\n{\r\n");
            code.Append("    " + marker + "_Debugger = 0;\r\n" + body + "}\r\n\r\n");
        }

        /// <summary>
        /// The expression a connected input of an item is taken from: an item of the page and its
        /// output ("AND_1.OUT"), or a hotspot of the page (".Hotspot_1"); null when not connected.
        /// </summary>
        private string Source(GraphicItem page, GraphicItem item, string hotspot, bool root)
        {
            HotspotInstance hsi = FindInstance(item, hotspot);
            if (hsi == null || String.IsNullOrEmpty(hsi.SourceHotspot))
                return null;
            if (String.IsNullOrEmpty(hsi.SourceComponent))
                return Var(hsi.SourceHotspot, root);
            GraphicItem source = page.FindItemByName(hsi.SourceComponent);
            if (source == null)
                return null;
            if (source is Hotspot)
                return Var(source.Name, root);
            if (source is GraphicItem_VarRef)
                return Id(source.Name);
            return Field(source, root) + "." + Id(hsi.SourceHotspot);
        }

        private static HotspotInstance FindInstance(GraphicItem item, string name)
        {
            if (item.HotspotsInstance != null)
            {
                foreach (HotspotInstance hsi in item.HotspotsInstance)
                {
                    if (hsi.Name == name)
                        return hsi;
                }
            }
            return null;
        }

        /// <summary>A hotspot of the page: a global on a root page, else a field of the component.</summary>
        private static string Var(string name, bool root)
        {
            return root ? Id(name) : "me->" + Id(name);
        }

        /// <summary>A block of the page: a field, or the global of a screen.</summary>
        private string Field(GraphicItem item, bool root)
        {
            if (item is GraphicItem_Component && ScreensAreGlobals && root)
                return "VIEW_" + Id(item.Name);
            return "me->" + Id(item.Name);
        }

        /// <summary>A library block's type is its type name; a component placed on a page has its own.</summary>
        private string TypeName(GraphicItem item)
        {
            if (item is GraphicItem_Component)
                return "T" + (ScreensAreGlobals ? "VIEW_" : "") + Id(item.Name);
            return Id(item.ItemType);
        }

        /// <summary>An item run by code: not a hotspot, a resource, a library or a line.</summary>
        private static bool IsBlock(GraphicItem item)
        {
            return item != null && !(item is Hotspot) && !(item is GraphicItem_VarRef) && !(item is GraphicItem_Library) && !(item is GraphicItem_Line);
        }

        private static List<Hotspot> Ports(GraphicItem type)
        {
            List<Hotspot> list = new List<Hotspot>();
            if (type != null)
            {
                foreach (GraphicItem g in type.SubGraphic)
                {
                    if (g is Hotspot)
                        list.Add((Hotspot)g);
                }
            }
            return list;
        }

        /// <summary>A number or a boolean as C text; null for anything else.</summary>
        private static string Constant(object value)
        {
            if (value is bool)
                return (bool)value ? "1" : "0";
            double d;
            if (value != null && Double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d.ToString(CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>The C type of a hotspot's or parameter's data type; 16-bit int when none.</summary>
        private static string CType(string dataType)
        {
            switch ((dataType ?? "").ToUpper())
            {
                case "BOOL": return "bool";
                case "REAL": case "FLOAT": return "float";
                case "DOUBLE": return "double";
                case "DINT": case "DWORD": case "LONG": case "ANY_INT": case "ANY_NUM": case "S32": return "long";
                case "UINT": case "WORD": case "U16": return "unsigned int";
                case "BYTE": return "unsigned char";
                case "SINT": return "signed char";
                default: return "int";
            }
        }

        /// <summary>A name as a C identifier: other characters become '_'.</summary>
        private static string Id(string name)
        {
            string id = Regex.Replace(name ?? "", "[^A-Za-z0-9_]", "_");
            return (id.Length == 0 || Char.IsDigit(id[0])) ? "_" + id : id;
        }
    }
}
