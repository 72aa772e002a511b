/*
 * Drives the MCXDesign IDE through its forms as a user would and checks what it shows and what it
 * writes to disk. Each UI test passes its body to Ide.Run along with the test object. The body
 * then launches or starts the program through Ide and reads private controls by name with
 * Ide.Field. It reads and clicks those controls inside ide.Ui or ide.Post lambdas. Saved work is
 * checked twice: through the editor's in-memory page and by reading the files produced. Two tests
 * call static helpers directly, with no Ide.Run.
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
    /// The MCXDesign IDE's jobs, each in a process of its own (see IdeHarness.cs), behind the
    /// licence lock.
    /// </summary>
    public class MCXDesignTests
    {
        [Fact]
        public void TheProgramShowsTheLockAndEndsWithZero()
        {
            // result starts at -1, so the final Equal(0, result) fails unless the entry point
            // actually returned 0.
            Ide.Run(this, () =>
            {
                int result = -1;
                // The assembly's real entry point is invoked with an empty argument array, as a
                // launch with no command line would be; its int return is kept as the exit code.
                Ide ide = Ide.Launch(() => result = (int)typeof(MCXDesignIDE).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
                // Without a licence the program stops at the frmCodeReq form, whose labelLocked
                // text must mention "locked".
                Form lockForm = ide.WaitForm(f => f is frmCodeReq);
                Assert.Contains("locked", lockForm.Controls["labelLocked"].Text);
                // The OK click goes through Control.Invoke so it runs on the form's own UI thread;
                // the program must then end within 10000 ms and return 0.
                lockForm.Invoke((Action)(() => ((Button)lockForm.Controls["btnOK"]).PerformClick()));
                Assert.True(ide.Ended(10000));
                Assert.Equal(0, result);
            });
        }

        [Fact]
        public void StartOpensBothEditorsOnTheWiringTabWithTheLibraryPalette()
        {
            Ide.Run(this, () =>
            {
                using (Ide ide = Ide.Start())
                {
                    Assert.NotNull(ide.Shape);
                    // tabView and lvComponents are private fields, so Ide.Field fetches them by
                    // name; the wiring tab must be the selected one and the block editor's current
                    // view must be named "Wire".
                    TabControl tabs = Ide.Field<TabControl>(ide.Design, "tabView");
                    Assert.Equal("tabWire", ide.Ui(() => tabs.SelectedTab.Name));
                    Assert.Equal("Wire", ide.Ui(() => ide.Editor.ProjectView.Name));
                    ListView palette = Ide.Field<ListView>(ide.Design, "lvComponents");
                    // The palette must list the MCX06C library component, and the toolbar must
                    // carry mnuSwitchApp, the item later tests use to reach the shape editor.
                    Assert.Contains("MCX06C", ide.Ui(() => palette.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
                    Assert.NotNull(ide.Ui(() => ide.Design.toolStrip1.Items["mnuSwitchApp"]));
                }
            });
        }

        [Fact]
        public void StartWithoutDevicesIniShowsTheErrorAndDoesNotRun()
        {
            Ide.Run(this, () =>
            {
                // StartIDE is called directly instead of the entry point; the second lambda passed
                // to Ide.Run supplies the folder the program runs from.
                Ide ide = Ide.Launch(() => MCXDesignIDE.StartIDE(new string[0]));
                // The text returned by ide.Answer with "OK" must contain "not found", and the
                // program then has 20000 ms to end.
                Assert.Contains("not found", ide.Answer("OK"));
                Assert.True(ide.Ended(20000));
            }, () =>
            {
                // Builds a fresh program folder holding every file of Ide.Bin except Devices.ini
                // and returns its path.
                string bin = Tool.NewDir();
                foreach (string file in Directory.GetFiles(Ide.Bin))
                    if (Path.GetFileName(file) != "Devices.ini")
                        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
                return bin;
            });
        }

        [Fact]
        public void OpensAProjectThenSavesItsChangesAndOpensThemAgain()
        {
            Ide.Run(this, () =>
            {
                // The project's data file sits beside it with the .mcxs extension, which is read
                // back further down.
                string project = Ide.NewProject("Plant");
                using (Ide ide = Ide.Open(project))
                {
                    MCXBlocksEditor editor = ide.Editor;
                    TreeView resources = Ide.Field<TreeView>(ide.Design, "tvResourceBrowser");
                    Assert.Contains("Inputs/Outputs", ide.Ui(() => resources.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                    // Sub font 0 of the project's active font draws "A" as an array whose first
                    // dimension is 6.
                    Assert.Equal(6, ide.Ui(() => editor.ProjectActiveFont.GetStringBitmap("A", 0).GetLength(0)));
                    Assert.Equal(0, ide.Ui(() => editor.ProjectActiveFont.GetStringBitmap("A", 9).Length));   // a sub font it lacks
                    // View 2 of the project must hold exactly one graphic, of type MCX06C; Single
                    // throws if there are none or several.
                    Assert.Equal("MCX06C", ide.Ui(() => editor.Project.Project.Views[2].SubGraphic.Single().ItemType));

                    TabControl tabs = Ide.Field<TabControl>(ide.Design, "tabView");
                    // After switching to the logic tab, ProjectView is the logic page, so the
                    // drops below land on the page that Page reads.
                    ide.Ui(() => tabs.SelectedTab = Ide.Field<TabPage>(ide.Design, "tabViewLogic"));
                    ListView palette = Ide.Field<ListView>(ide.Design, "lvComponents");
                    // block finds a palette item by its exact text; Single fails if the palette
                    // lacks it or lists it twice.
                    Func<string, ListViewItem> block = name => ide.Ui(() => palette.Items.Cast<ListViewItem>().Single(i => i.Text == name));
                    ide.Drop(block("AND"), 96, 96);
                    ide.Drop(block("NOT"), 296, 96);
                    ide.Drop(block("Hotspot"), 96, 296);
                    // The drag starts at AND's drop point offset by (59, 24) and ends at NOT's
                    // drop point offset by (5, 16); the saved page must then show NOT's IN set to
                    // AND_1.OUT, so those offsets land on AND's output and NOT's input.
                    ide.Drag(96 + 59, 96 + 24, 296 + 5, 96 + 16);
                    ide.Click(ide.Design, "btnSave");
                    string saved = Page(ide);
                    // The drop coordinates come back unchanged, and the first instance of each
                    // block type is numbered _1.
                    Assert.Contains("NOT_1:NOT@296,96[IN=AND_1.OUT]", saved);
                    Assert.Contains("Hotspot_1:Hotspot@96,296", saved);

                    string data = File.ReadAllText(Path.ChangeExtension(project, ".mcxs"));
                    // The data file must list Hotspot_1 as a variable whose Description repeats
                    // its name, with no slash between the two tags.
                    Assert.Matches("<VariableName>Hotspot_1</VariableName>[^/]*<Description>Hotspot_1</Description>", data);
                    Assert.Contains("<ModbusIndex>8101</ModbusIndex>", data);
                    Assert.Contains("<AvailableDigitalInputNumber>6</AvailableDigitalInputNumber>", data);
                    // The settings file is looked for under XDG_CONFIG_HOME, in a folder named
                    // after Application.ProductName.
                    Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), Application.ProductName, "MCXDesignSettings.cfg")));

                    // Reopening the last project and returning to the logic tab must rebuild
                    // exactly the page string captured after saving.
                    ide.Click(ide.Design, "mnuOpenLastPrj");
                    ide.Ui(() => tabs.SelectedTab = Ide.Field<TabPage>(ide.Design, "tabViewLogic"));
                    Assert.Equal(saved, Page(ide));
                }
            });
        }

        [Fact]
        public void NewMakesAnApplicationFromTheTemplateAndAnEmptyLibraryThenOpensThem()
        {
            Ide.Run(this, () =>
            {
                // Both projects go under the same fresh parent folder, each in a subfolder named
                // after the project.
                string parent = Tool.NewDir();
                using (Ide ide = Ide.Start())
                {
                    foreach (string type in new[] { "Application", "Library" })
                    {
                        // The click is posted; WaitForm then waits for a visible frmNewProject
                        // before its fields are filled and applied.
                        ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnNew").PerformClick());
                        Form dialog = ide.WaitForm(f => f is frmNewProject && f.Visible);
                        ide.Ui(() =>
                        {
                            Ide.Field<TextBox>(dialog, "txtProjectName").Text = "My" + type;
                            Ide.Field<TextBox>(dialog, "txtProjectParentPath").Text = parent;
                            Ide.Field<ListView>(dialog, "lvTemplates").Items.Cast<ListViewItem>().Single(i => i.Text == type).Selected = true;
                            Ide.Field<Button>(dialog, "btnApply").PerformClick();
                        });
                        // A project counts as opened once the main title starts with "Trial
                        // period" and contains its name; once the library is open, mnuSwitchApp
                        // must be disabled.
                        ide.Wait(() => ide.Design.Text.StartsWith("Trial period") && ide.Design.Text.Contains("My" + type), "the new project");
                    }
                    Assert.False(ide.Ui(() => ide.Design.toolStrip1.Items["mnuSwitchApp"].Enabled));
                }
                string app = Path.Combine(parent, "MyApplication");
                // The application folder must hold exactly these three files, compared in name
                // order, plus font_WE.bin under App; the library file's text must equal the
                // EmptyLibrary.mcxlib template.
                Assert.Equal(new[] { "MyApplication.mcxb", "MyApplication.mcxb_bk", "MyApplication.mcxs" }, Directory.GetFiles(app).Select(Path.GetFileName).OrderBy(f => f));
                Assert.True(File.Exists(Path.Combine(app, "App", "font_WE.bin")));
                Assert.Equal(File.ReadAllText(Path.Combine(Ide.Bin, "Templates", "Library", "Template", "EmptyLibrary.mcxlib")),
                    File.ReadAllText(Path.Combine(parent, "MyLibrary", "MyLibrary.mcxlib")));
            });
        }

        [Fact]
        public void SwitchingEditorsPassesTheDataAndSavesPendingShapeChanges()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string data = Path.ChangeExtension(project, ".mcxs");
                using (Ide ide = Ide.Open(project))
                {
                    // toShape and toDesign are the two menu items that move between the editors;
                    // toDesign is found by its text "MCXDesign" in the shape editor's main menu.
                    ToolStripItem toShape = ide.Ui(() => ide.Design.toolStrip1.Items["mnuSwitchApp"]);
                    ToolStripItem toDesign = ide.Ui(() => ide.Shape.toolStripMainMenu.Items.Cast<ToolStripItem>().Single(i => i.Text == "MCXDesign"));
                    Assert.True(ide.Ui(() => toShape.Enabled));
                    // The write time is taken before any switch, so that a round trip with no
                    // changes can be shown to leave the data file untouched.
                    DateTime written = File.GetLastWriteTimeUtc(data);

                    ide.Ui(() => toShape.PerformClick());
                    // After switching, the shape editor's mcxData is the very object the design
                    // form holds, and the shape editor is the active MDI child.
                    Assert.Same(ide.Design.MCXShapePrj, ide.Shape.mcxData);
                    Assert.Same(ide.Shape, ide.Ui(() => ide.Window.ActiveMdiChild));
                    ide.Ui(() => toDesign.PerformClick());
                    Assert.Same(ide.Design, ide.Ui(() => ide.Window.ActiveMdiChild));
                    Assert.Equal(written, File.GetLastWriteTimeUtc(data));

                    ide.Ui(() => toShape.PerformClick());
                    // An alarm added in the shape editor must be written to the .mcxs file on
                    // switching back. Both editors must still share one object, and the resource
                    // tree must show the alarm under Alarms as "Label - Description".
                    ide.Ui(() => ide.Shape.mcxData.AlarmList.Add(new MCXShape.Alarm { VariableName = "ALM_HighTemp", Label = "A01", Description = "High temperature" }));
                    ide.Ui(() => toDesign.PerformClick());
                    Assert.Contains("<VariableName>ALM_HighTemp</VariableName>", File.ReadAllText(data));
                    Assert.Same(ide.Shape.mcxData, ide.Design.MCXShapePrj);
                    TreeView resources = Ide.Field<TreeView>(ide.Design, "tvResourceBrowser");
                    Assert.Equal("A01 - High temperature", ide.Ui(() => resources.Nodes.Cast<TreeNode>().Single(n => n.Text == "Alarms").Nodes[0].Text));
                }
            });
        }

        [Fact]
        public void AResourceIsInUseWhenItDependsOnNothingOrOnADefinedName()
        {
            // A null dependency is accepted, as is a name found in defines even with surrounding
            // spaces; a name not in the list is rejected.
            var defines = new System.Collections.Generic.List<string> { "HAS_FAN" };
            Assert.True(MCXShape.Classi.UsefulFunctions.IsValidForDependenceOLD(defines, null));
            Assert.True(MCXShape.Classi.UsefulFunctions.IsValidForDependenceOLD(defines, " HAS_FAN "));
            Assert.False(MCXShape.Classi.UsefulFunctions.IsValidForDependenceOLD(defines, "HAS_PUMP"));
        }

        [Fact]
        public void MenusHideSeparatorsAtTheEndsAndNextToAnother()
        {
            var menu = new ContextMenuStrip();
            // The items are separator, Cut, separator, separator, Group, separator, Help,
            // separator; shown lists the available items and prints a separator's empty text as
            // "-".
            foreach (string name in new[] { "-", "Cut", "-", "-", "Group", "-", "Help", "-" })
                menu.Items.Add(name == "-" ? (ToolStripItem)new ToolStripSeparator() : new ToolStripMenuItem(name));
            Func<string> shown = () => string.Join(" ", menu.Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Text == "" ? "-" : i.Text));
            // With Group at index 4 hidden, three separators in a row must collapse to one, and
            // the separators at both ends must disappear.
            menu.Items[4].Available = false;
            LandeTec.Utils.HideMultipleSeparators(menu.Items);
            Assert.Equal("Cut - Help", shown());
            // Showing Group again must bring back a separator on each side of it, so the call also
            // restores separators it hid before; the doubled one between Cut and Group stays
            // hidden.
            menu.Items[4].Available = true;
            LandeTec.Utils.HideMultipleSeparators(menu.Items);
            Assert.Equal("Cut - Group - Help", shown());
        }

        /// <summary>The items of the page in view: name, type, position and connections.</summary>
        static string Page(Ide ide)
        {
            // Each graphic prints as Name:ItemType@x,y, followed by [Name=Value,...] only when it
            // has hotspots; items are joined by spaces in view order.
            return ide.Ui(() => string.Join(" ", ide.Editor.ProjectView.SubGraphic.Select(g => g.Name + ":" + g.ItemType + "@" + g.x + "," + g.y
                + (g.HotspotsInstance == null || g.HotspotsInstance.Count == 0 ? "" : "[" + string.Join(",", g.HotspotsInstance.Select(h => h.Name + "=" + h.Value)) + "]"))));
        }
    }
}
