/*
 * Each test runs inside Ide.Run and, except the last, opens a project or library with Ide.Open. It
 * builds a diagram by dropping palette blocks at pixel points and dragging between pin points,
 * saves, and reads the files the save wrote. Generated C is compared as exact text, with CRLF line
 * ends and four-space indents, and is then compiled with dvmcc, whose exit code must be 0. The
 * last test skips the UI. It loads a project with TProjectManager, fills MCXShapeData by hand and
 * calls TCodeGenerator directly. Grid sets rows of the property grid the way a user's edit or
 * click would.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MCXDesign;
using Xunit;

namespace Tests
{
    /// <summary>
    /// "7. MCXDesign: generate the controller code on save, and import a .mcxs": the IDE's jobs, each
    /// in a process of its own (see IdeHarness.cs), and the rules of the code generator.
    /// </summary>
    public class CodeGenTests
    {
        [Fact]
        public void SavingAnApplicationWritesCodeThatFollowsTheDiagramAndCompiles()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                // Generated code goes to the App folder beside the project file, which is where
                // every file read below comes from.
                string app = Path.Combine(Path.GetDirectoryName(project), "App");
                using (Ide ide = Ide.Open(project))
                {
                    ide.Tab("tabUI");
                    ide.Drop(ide.Block("Screen"), 96, 96);
                    ide.Tab("tabViewLogic");
                    ide.Drop(ide.Block("AND"), 96, 96);
                    ide.Drop(ide.Block("NOT"), 296, 96);
                    ide.Drop(ide.Block("Hotspot"), 496, 296);
                    // Pin points are offsets from a block's drop point: AND's output is at
                    // +59,+24, NOT's input at +5,+16 and its output at +59,+16, and a hotspot's
                    // pin at +5,+5. Here AND_1.OUT at (155,120) is dragged to NOT_1.IN at
                    // (301,112).
                    ide.Drag(96 + 59, 96 + 24, 296 + 5, 96 + 16);      // AND_1.OUT to NOT_1.IN
                    ide.Drag(296 + 59, 96 + 16, 496 + 5, 296 + 5);     // NOT_1.OUT to the hotspot
                    ide.Click(ide.Design, "btnSave");

                    string code = File.ReadAllText(Path.Combine(app, "mcxblocks_app.c"));
                    // The expected order follows the links: AND_1 executes, its OUT is copied to
                    // NOT_1.IN, NOT_1 executes, and the hotspot takes NOT_1.OUT.
                    foreach (string s in new[] { "#include \"Libs/Std/Std.c\"", "bool Hotspot_1;", "struct AND AND_1;", "struct NOT NOT_1;",
                        "    MyApp_Debugger = 0;\r\n    AND_Execute(me->AND_1);\r\n    me->NOT_1.IN = me->AND_1.OUT;\r\n    NOT_Execute(me->NOT_1);\r\n    Hotspot_1 = me->NOT_1.OUT;\r\n" })
                        Assert.Contains(s, code);
                    string ui = File.ReadAllText(Path.Combine(app, "mcxblocks_UI.c"));
                    // The Screen dropped on the UI tab gives the TVIEW_Screen_1 instance, and the
                    // main form's body runs the screen's Execute.
                    foreach (string s in new[] { "struct TVIEW_Screen_1 VIEW_Screen_1;", "VIEW_Screen_1_Debugger = 0;", "VIEW_MainForm_Debugger = 0;\r\n    TVIEW_Screen_1_Execute(VIEW_Screen_1);" })
                        Assert.Contains(s, ui);
                    // The output text o is passed as the message of the next assertion, so a
                    // failed compile shows what dvmcc printed.
                    Assert.Equal(0, Tool.Run("dvmcc.exe", app, out string o, "-c", "main.c", "-o", "main.o", "-ep", Tool.Bin));
                    Assert.True(File.Exists(Path.Combine(app, "main.o")), o);

                    // Sending NOT_1 to the back runs it first; dropping its input's link leaves the input alone.
                    GraphicItem not = ide.Ui(() => ide.Editor.ProjectView.FindItemByName("NOT_1"));
                    ide.Ui(() => ide.Editor.SelectItem(not));
                    // The menu item is a non-public field reached through Ide.Field, and it acts
                    // on the item selected just before.
                    ide.Ui(() => Ide.Field<ToolStripItem>(ide.Editor, "mnuSendToBack").PerformClick());
                    // Dragging from NOT_1's input pin (301,112) to an empty point removes the link
                    // from AND_1.OUT.
                    ide.Drag(296 + 5, 96 + 16, 700, 600);
                    ide.Click(ide.Design, "btnSave");
                    code = File.ReadAllText(Path.Combine(app, "mcxblocks_app.c"));
                    Assert.Contains("MyApp_Debugger = 0;\r\n    NOT_Execute(me->NOT_1);\r\n    AND_Execute(me->AND_1);", code);
                    Assert.DoesNotContain("me->NOT_1.IN =", code);
                }
            });
        }

        [Fact]
        public void ALibraryFilledFromThePaletteWritesItsCodeTheBrickTemplateOnceAndTheHelp()
        {
            Ide.Run(this, () =>
            {
                // The library's file name sets the names of the files the save writes: Valves.c,
                // Valves_Brick.c, Valves_Brick_Template.c and Help.html.
                string dir = Path.Combine(Tool.NewDir(), "Valves");
                Directory.CreateDirectory(dir);
                string lib = Path.Combine(dir, "Valves.mcxlib");
                File.Copy(Path.Combine(Ide.Bin, "Templates", "Library", "Template", "EmptyLibrary.mcxlib"), lib);
                // Each call reads the file again, so reads after the second save see its new
                // contents.
                Func<string, string> read = f => File.ReadAllText(Path.Combine(dir, f));
                using (Ide ide = Ide.Open(lib))
                {
                    ide.Tab("tabViewLogic");
                    ide.Drop(ide.Block("Brick"), 96, 96);
                    ide.Drop(ide.Block("Component"), 296, 96);
                    GraphicItem_Component brick = ide.Ui(() => (GraphicItem_Component)ide.Editor.ProjectView.FindItemByName("Brick_1"));
                    GraphicItem_Component component = ide.Ui(() => (GraphicItem_Component)ide.Editor.ProjectView.FindItemByName("Component_1"));
                    ide.Ui(() => ide.Editor.SelectItem(brick));
                    // This description becomes the brick's paragraph in Help.html and is also
                    // written into the brick's code file.
                    Grid(ide, "Description", "OUT follows IN.");

                    // The brick's pins: a click on a check box of the property grid, as a user's, sets each one's direction.
                    ide.Ui(() => ide.Design.EnterEditGroup(brick));
                    ide.Drop(ide.Block("Hotspot"), 96, 96);
                    // A null value clicks the check box of the Input row for the hotspot just
                    // dropped inside the brick.
                    Grid(ide, "Input", null);
                    ide.Drop(ide.Block("Hotspot"), 296, 96);
                    Grid(ide, "Output", null);
                    ide.Click(ide.Design, "btnExitGroup");

                    // The component's pins take their directions from the wires to its NOT.
                    ide.Ui(() => ide.Design.EnterEditGroup(component));
                    ide.Drop(ide.Block("Hotspot"), 96, 96);
                    ide.Drop(ide.Block("NOT"), 296, 96);
                    ide.Drop(ide.Block("Hotspot"), 496, 96);
                    // The drag runs from NOT_1's input (301,112) to the first hotspot (101,101),
                    // which makes that hotspot an input. The next drag, from NOT_1's output
                    // (355,112) to (501,101), makes the second hotspot an output.
                    ide.Drag(296 + 5, 96 + 16, 96 + 5, 96 + 5);
                    ide.Drag(296 + 59, 96 + 16, 496 + 5, 96 + 5);
                    ide.Click(ide.Design, "btnExitGroup");
                    ide.Click(ide.Design, "btnSave");

                    // The brick's pins are typed int (INT in the help) while the component's are
                    // bool. The brick's code is not inline but included from Valves_Brick.c.
                    foreach (string s in new[] { "#include \"Libs/Std/Std.c\"", "struct Brick_1\r\n{\r\n    int Hotspot_1;\r\n    int Hotspot_2;\r\n};", "#include \"Valves_Brick.c\"",
                        "struct Component_1\r\n{\r\n    bool Hotspot_1;\r\n    bool Hotspot_2;\r\n    struct NOT NOT_1;\r\n};",
                        "void Component_1_Execute(struct Component_1 *me)\r\n{\r\n    Component_1_Debugger = 0;\r\n    me->NOT_1.IN = me->Hotspot_1;\r\n    NOT_Execute(me->NOT_1);\r\n    me->Hotspot_2 = me->NOT_1.OUT;\r\n}" })
                        Assert.Contains(s, read("Valves.c"));
                    // On the first save the brick's code file is a copy of its template.
                    Assert.Equal(read("Valves_Brick_Template.c"), read("Valves_Brick.c"));
                    Assert.Contains("void Brick_1_Execute(struct Brick_1 *me)\r\n{\r\n}", read("Valves_Brick.c"));
                    Assert.DoesNotContain("Component_1", read("Valves_Brick.c"));
                    Assert.Contains("<h2>Brick_1</h2>\r\n<p>OUT follows IN.</p>\r\n<ul>\r\n<li>input Hotspot_1 (INT)</li>\r\n<li>output Hotspot_2 (INT)</li>", read("Help.html"));

                    // The user writes the brick's code; the next save keeps it and takes the help from it.
                    File.WriteAllText(Path.Combine(dir, "Valves_Brick.c"), read("Valves_Brick.c").Replace("OUT follows IN.", "OUT is IN.")
                        .Replace("struct Brick_1 *me)\r\n{\r\n", "struct Brick_1 *me)\r\n{\r\n    me->Hotspot_2 = me->Hotspot_1;\r\n"));
                    // This save comes after the brick file was edited by hand: it must keep the
                    // edited body and read the new description from that file.
                    ide.Click(ide.Design, "btnSave");
                    Assert.Contains("me->Hotspot_2 = me->Hotspot_1;", read("Valves_Brick.c"));
                    Assert.Contains("OUT follows IN.", read("Valves_Brick_Template.c"));
                    Assert.Contains("<p>OUT is IN.</p>", read("Help.html"));
                }
                // The library is compiled after the IDE has closed, on the files the second save
                // left.
                Assert.Equal(0, Tool.Run("dvmcc.exe", dir, out string o, "-c", "Valves.c", "-o", "Valves.o", "-ep", Tool.Bin));
            });
        }

        /// <summary>Sets the property grid's row of this name to value, or clicks its check box when value is null.</summary>
        static void Grid(Ide ide, string name, object value)
        {
            DataGridView grid = Ide.Field<DataGridView>(ide.Design, "grdProperties");
            ide.Ui(() =>
            {
                // Cells[0] holds the row's name and Cells[3] its value; Single throws if the name
                // matches no row or more than one.
                DataGridViewCell cell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name).Cells[3];
                grid.CurrentCell = cell;
                // Instead of a value change, the handler grdProperties_CellClick is invoked with
                // column 3 and the cell's row, as a user's click would invoke it.
                if (value != null)
                    cell.Value = value;
                else
                    Ide.Call(ide.Design, "grdProperties_CellClick", grid, new DataGridViewCellEventArgs(3, cell.RowIndex));
            });
        }

        [Fact]
        public void DroppingAnMcxsAddsItsBoardAndAnUnreadableFileNothing()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string broken = Path.Combine(Path.GetDirectoryName(project), "Broken.mcxs");
                // The XML is cut off with its elements unclosed, so the file cannot be read as
                // shape data.
                File.WriteAllText(broken, "<MCXShapeData><MCXModel>MCX06C");
                using (Ide ide = Ide.Open(project))
                {
                    Func<int> count = () => ide.Ui(() => ide.Editor.ProjectView.SubGraphic.Count);
                    int before = count();
                    ide.DropFiles(400, 200, broken);
                    Assert.Equal(before, count());
                    // This is the project's own .mcxs, same folder and base name as the project.
                    ide.DropFiles(400, 200, Path.ChangeExtension(project, ".mcxs"));
                    // The new board is taken as the last item of SubGraphic.
                    GraphicItem board = ide.Ui(() => ide.Editor.ProjectView.SubGraphic.Last());
                    Assert.Equal(before + 1, count());
                    Assert.Equal("MCX06C", board.ItemType);
                    Assert.Equal("Plant.mcxs", board.Description);
                    // The drop point (400,200) becomes the board's position.
                    Assert.Equal(new[] { 400, 200 }, new[] { board.x, board.y });
                    Assert.NotNull(board.LinkedComponent);
                    Assert.False(string.IsNullOrEmpty(board.Name));
                }
            });
        }

        [Fact]
        public void TheCodeTakesLinksConstantsDefaultsComponentsAndTheMcxsResources()
        {
            Ide.Run(this, () =>
            {
                // Program.InitDesign is found by name and invoked through reflection with an empty
                // argument array before the project is loaded.
                typeof(MCXDesignIDE).Assembly.GetType("MCXDesign.Program").GetMethod("InitDesign").Invoke(null, new object[] { new string[0] });
                string dir = Tool.NewDir(), project = Path.Combine(dir, "Rules.mcxb");
                File.Copy(Path.Combine(Tool.Bin, "..", "tests", "data", "mcxdesign", "Rules.mcxb"), project);
                TProjectManager prj = new TProjectManager();
                prj.LoadProject(project);
                var data = new MCXShape.MCXShapeData();
                // The S32 parameter comes out as a persistent long. The S16 one marked as a status
                // variable is declared as int Level exactly once.
                data.ParamList.Add(new MCXShape.Parameter { VariableName = "SetPoint", VarType = "S32" });
                data.ParamList.Add(new MCXShape.Parameter { VariableName = "Level", VarType = "S16", StatusVarSelected = true });
                data.AlarmList.Add(new MCXShape.Alarm { VariableName = "ALM_High" });
                // With one digital output available, DO1 is declared. DO_Fan gets a bool of its
                // own, and DO_Not_Used is left out of the code.
                data.DigitalOutputInstance.AvailableDigitalOutputNumber = 1;
                data.DigitalOutputInstance.DOFunctionList.Add(new MCXShape.IOFunction { FunctionDefine = "DO_Not_Used" });
                data.DigitalOutputInstance.DOFunctionList.Add(new MCXShape.IOFunction { FunctionDefine = "DO_Fan" });
                data.GeneralStringsInstance.AppStringList.Add(new MCXShape.DescriptionStructure { Name = "Hello", VariableName = "STR_Hello" });
                // String defines are numbered in list order, 0 and 1. The space in "STR Bye" comes
                // out as STR_Bye.
                data.GeneralStringsInstance.AppStringList.Add(new MCXShape.DescriptionStructure { Name = "Bye", VariableName = "STR Bye" });
                TCodeGenerator generator = new TCodeGenerator();
                generator.GenerateCode(prj, new FileInfo(project), data);
                string code = generator.GetOutputCode();

                // The component TPump has pins IN, SPEED and OUT. In MyApp, constants are written
                // as literals (1, 2.5) and variables by name (SetPoint, Level), and NOT_2, with no
                // input link, gets no assignment before it runs.
                foreach (string s in new[] { "persistent long SetPoint;\r\nbool ALM_High;\r\nbool DO1;\r\nbool DO_Fan;\r\n#define STR_Hello 0\r\n#define STR_Bye 1\r\n",
                    "struct TPump\r\n{\r\n    bool IN;\r\n    float SPEED;\r\n    bool OUT;\r\n    struct NOT NOT_1;\r\n};",
                    "    Pump_Debugger = 0;\r\n    me->NOT_1.IN = me->IN;\r\n    NOT_Execute(me->NOT_1);\r\n    me->OUT = me->NOT_1.OUT;\r\n}",
                    "    MyApp_Debugger = 0;\r\n    me->AND_1.IN1 = SetPoint;\r\n    me->AND_1.IN2 = 1;\r\n    AND_Execute(me->AND_1);\r\n" +
                    "    me->Pump.IN = Level;\r\n    me->Pump.SPEED = 2.5;\r\n    TPump_Execute(me->Pump);\r\n    NOT_Execute(me->NOT_2);\r\n    DO_Fan = me->Pump.OUT;\r\n}" })
                    Assert.Contains(s, code);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(code, "int Level;"));
                Assert.DoesNotContain("DO_Not_Used", code);

                Directory.CreateDirectory(Path.Combine(dir, "App"));
                File.WriteAllText(Path.Combine(dir, "App", "mcxblocks_app.c"), code);
                // This small main.c includes the generated code and calls TMyApp_Execute(MyApp) in
                // a loop, so the dvmcc run below compiles the generated code as part of a program.
                File.WriteAllText(Path.Combine(dir, "App", "main.c"), "#include \"mcxblocks_app.c\"\nvoid main() { while (1) { TMyApp_Execute(MyApp); } }\n");
                Assert.Equal(0, Tool.Run("dvmcc.exe", Path.Combine(dir, "App"), out string o, "-c", "main.c", "-o", "main.o", "-ep", Tool.Bin));
            });
        }
    }
}
