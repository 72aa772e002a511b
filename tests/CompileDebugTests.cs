using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MCXDesign;
using Xunit;

namespace Tests
{
    /// <summary>
    /// "8. MCXDesign: compile and debug from the IDE": Save And Compile saves, then runs dvmcc and
    /// nvmresc, the Debugger button the NVMDebugger stand-in beside the program, from another
    /// current folder. Each test in a process of its own (see IdeHarness.cs).
    /// </summary>
    public class CompileDebugTests
    {
        [Fact]
        public void SaveAndCompileBuildsThePackageAndStopsAtAFailure()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string app = Path.Combine(Path.GetDirectoryName(project), "App");
                using (Ide ide = Design(project))
                {
                    // Never saved: Save And Compile saves the drawing and its code first.
                    ide.Ui(() => ide.Design.MCXShapePrj.GeneralStringsInstance.AppStringList.Add(new MCXShape.DescriptionStructure { Name = "Pump \"on\"", VariableName = "STR_PumpOn" }));
                    string shown = Compile(ide);
                    Assert.DoesNotContain("*", ide.Ui(() => ide.Design.Text));
                    Assert.Contains("me->NOT_1.IN = me->AND_1.OUT;", File.ReadAllText(Path.Combine(app, "mcxblocks_app.c")));
                    Assert.Contains("app.pk:0: note: MAIN: e2p=0, ram=", shown);
                    Assert.Equal("0, \"Pump \\\"on\\\"\"" + Environment.NewLine, File.ReadAllText(Path.Combine(app, "text_EN.rc")));
                    Assert.Contains("<text lang=\"1\" src=\"text_EN.rc\" font=\"font_WE.bin\" chars_file=\"font_WE.def\" />", File.ReadAllText(Path.Combine(app, "resources.xml")));
                    Tool.Run("nvmresc.exe", app, out string info, "-unpk", "-info", "app.pk");
                    foreach (string type in new[] { "type=VM", "type=FON", "type=TXT" })
                        Assert.Contains(type, info);

                    // A source error stops the chain at dvmcc, with its place.
                    string main = File.ReadAllText(Path.Combine(app, "main.c"));
                    File.WriteAllText(Path.Combine(app, "main.c"), main + "void broken() { MyApp_Debugger = 1 +; }\n");
                    shown = Compile(ide);
                    Assert.Contains("main.c:14: error: Expression expected.", shown);
                    Assert.Contains("dvmcc stopped the build", shown);
                    Assert.DoesNotContain("> nvmresc", shown);
                    File.WriteAllText(Path.Combine(app, "main.c"), main);

                    // 1100 parameters of 2 bytes outgrow the 2048 bytes of E2P of the MCX06C.
                    ide.Ui(() =>
                    {
                        for (int i = 0; i < 1100; i++)
                            ide.Design.MCXShapePrj.ParamList.Add(new MCXShape.Parameter { ParamID = 100 + i, ParentID = 1, VariableName = "P" + i, VarType = "S16" });
                    });
                    ide.Click(ide.Design, "btnSave");
                    shown = Compile(ide);
                    Assert.Contains("error: Can't run on mcx06c", shown);
                    Assert.Contains("nvmresc stopped the build", shown);
                    Assert.Single(System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(Path.Combine(app, "resources.xml")), "<text "));
                }
            });
        }

        [Fact]
        public void TheDebuggerShowsABlocksValuesAtItsBreakpointAndSaysWhenThereIsNoPackage()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                using (Ide ide = Design(project))
                {
                    Compile(ide);
                    DataGridView grid = Ide.Field<DataGridView>(ide.Design, "grdDebugger");
                    TDebugDesigner debugger = Ide.Field<TDebugDesigner>(ide.Design, "designDebugger");
                    ide.Click(ide.Design, "btnDebugger");
                    Assert.True(ide.Ui(() => grid.Visible));
                    GraphicItem and = ide.Ui(() => ide.Editor.ProjectView.FindItemByName("AND_1"));
                    ide.Ui(() => ide.Editor.SelectItem(and));
                    Func<string> value = () => (string)grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Tag == "OUT").Cells[1].Value;
                    Assert.Equal("0", ide.Wait(value, "the value of OUT").Trim());
                    Assert.Equal("MyApp.AND_1", debugger.WatchedVariable);
                    Assert.EndsWith("App/mcxblocks_app.c:" + (Array.FindIndex(File.ReadAllLines(Path.Combine(Path.GetDirectoryName(project), "App", "mcxblocks_app.c")), l => l.Trim() == "MyApp_Debugger = 0;") + 1), debugger.sBreakLine);

                    // It goes on stopping there after each continue, until it is stopped.
                    ide.Ui(() => Ide.Field<System.Collections.ArrayList>(debugger, "outVal").Clear());
                    ide.Wait(() => debugger.GetDataLen() > 0, "the next stop");
                    int pid = ide.Ui(() => Ide.Field<Process>(debugger, "process").Id);
                    ide.Click(ide.Design, "btnStopDebugger");
                    Assert.False(ide.Ui(() => grid.Visible));
                    ide.Wait(() => !Process.GetProcesses().Any(p => p.Id == pid), "the debugger to end");
                    // An array of structs: each element, nested struct and all, is one " --- ".
                    Assert.Equal(" --- ,  --- ", debugger.manageString("(gdb) {{a = 1, b = {c = 2}}, {a = 3, b = {c = 4}}}"));

                    File.Delete(Path.Combine(Path.GetDirectoryName(project), "App", "app.pk"));
                    ide.Click(ide.Design, "btnDebugger");
                    Assert.Contains("no such package", ide.Answer("OK"));
                    Assert.False(ide.Ui(() => grid.Visible));
                }
            });
        }

        /// <summary>
        /// The IDE on a project whose logic page holds AND_1 feeding NOT_1.
        /// </summary>
        static Ide Design(string project)
        {
            Ide ide = Ide.Open(project);
            ide.Tab("tabViewLogic");
            ide.Drop(ide.Block("AND"), 96, 96);
            ide.Drop(ide.Block("NOT"), 296, 96);
            ide.Drag(96 + 59, 96 + 24, 296 + 5, 96 + 16);
            return ide;
        }

        /// <summary>Clicks Save And Compile and returns what it shows when done.</summary>
        static string Compile(Ide ide)
        {
            ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnGenerateAndCompile").PerformClick());
            return ide.Answer("OK");
        }
    }
}
