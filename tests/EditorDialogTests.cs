using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MCXDesign;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The block editor's views and the jobs behind its dialogs (virtual functions, search,
    /// execution order, libraries, help, about, the crash report, exit), each in a process of its own (see
    /// IdeHarness.cs), behind the licence lock.
    /// </summary>
    public class EditorDialogTests
    {
        /// <summary>
        /// Each command here writes the .mcxs itself, so every step waits for the file rather than
        /// checking it right after the click.
        /// </summary>
        [Fact]
        public void VirtualFunctionsAreAddedInsertedEditedAndRemovedInTheMcxs()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                // Virtual functions are stored in the .mcxs beside the project, not in the project
                // file.
                string data = Path.ChangeExtension(project, ".mcxs");
                using (Ide ide = Ide.Open(project))
                {
                    // Posted rather than run through Ui, because the click opens the dialog and
                    // does not return until the dialog closes. Function fills the dialog from
                    // here.
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "toolStripMenuAddResource").PerformClick());
                    // Index 2 of cmbIOType gives an MCXVirtualDI, as the in-use test shows.
                    Function(ide, 2, "F1", "DI_Pump", "Pump running");
                    Written(ide, data, "<FunctionDefine>DI_Pump</FunctionDefine>");
                    Assert.Equal("Pump running", ide.Ui(() => Resource(ide, "DI_Pump").Text));

                    Select(ide, "DI_Pump", "toolStripInsertResource");
                    // A null type keeps the dialog's own choice. The insert places the new
                    // function before the selected DI_Pump.
                    Function(ide, null, "F0", "DI_Fan", "Fan running");
                    // Singleline lets .* run across lines, so this only matches with DI_Fan
                    // between DI_Not_Used and DI_Pump.
                    Written(ide, data, "DI_Not_Used.*DI_Fan.*DI_Pump");

                    Select(ide, "DI_Pump", "toolStripEditResource");
                    // A null variable keeps the name DI_Pump, so only the label and description
                    // change.
                    Function(ide, null, "F2", null, "Pump on");
                    // After the insert, DI_Pump must carry FunctionID 1 with the new code and
                    // description in the same element.
                    Written(ide, data, "<FunctionID>1</FunctionID>\\s*<FunctionCode>F2</FunctionCode>\\s*<FunctionDefine>DI_Pump</FunctionDefine>\\s*<FunctionDescription>Pump on</FunctionDescription>");

                    Select(ide, "DI_Fan", "toolStripMenuRemoveResource");
                    Assert.Equal("Do you want to remove the selected Virtual Function?", ide.Answer("Yes"));
                    // A lookahead at the start with Singleline matches only once DI_Fan appears
                    // nowhere in the file.
                    Written(ide, data, "^(?!.*DI_Fan)");
                    Assert.Null(ide.Ui(() => Resource(ide, "DI_Fan")));
                }
            });
        }

        [Fact]
        public void TheTabsShowTheirPagesAndZoomGridAndHotspotsChangeTheDrawing()
        {
            Ide.Run(this, () =>
            {
                using (Ide ide = Ide.Open(Ide.NewProject("Plant")))
                {
                    ListView palette = Ide.Field<ListView>(ide.Design, "lvComponents");
                    // Names are sorted, so the check does not depend on palette order. The view
                    // name shows which page the tab opened.
                    Func<string> page = () => ide.Ui(() => ide.Editor.ProjectView.Name + ": " + string.Join(" ", palette.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n)));
                    ide.Tab("tabUI");
                    Assert.Equal("UI: Frame Screen", page());
                    ide.Tab("tabWire");
                    Assert.StartsWith("Wire: ", page());
                    Assert.Contains(" MCX06C", page());
                    ide.Tab("tabViewLogic");
                    Assert.Equal("TMyApp: AND Box Hotspot NOT", page());
                    // With one block on the page, zoom and hotspots change the pixels.
                    ide.Drop(ide.Block("AND"), 96, 96);

                    string plain = Drawing(ide);
                    ide.Click(ide.Design, "btnZoomIn");
                    // One step in from 1.0 gives 1.1, compared to three decimals.
                    Assert.Equal(1.1f, ide.Ui(() => ide.Editor.Zoom), 3);
                    Assert.NotEqual(plain, Drawing(ide));
                    ide.Click(ide.Design, "btnZoomIn");
                    // Reset after two steps in must give back the exact original bitmap.
                    ide.Click(ide.Design, "mnuZoomReset");
                    Assert.Equal(plain, Drawing(ide));
                    // Twelve steps out is more than it takes to reach zero at 0.1 a step. The
                    // range checks that the zoom stops at a lower bound instead.
                    for (int i = 0; i < 12; i++)
                        ide.Click(ide.Design, "btnZoomOut");
                    Assert.InRange(ide.Ui(() => ide.Editor.Zoom), 0.05f, 0.15f);
                    ide.Click(ide.Design, "mnuZoomReset");

                    // The grid is shown at first, so this click hides it and sets DisplayGridW to
                    // 0.
                    ide.Click(ide.Design, "mnuShowGrid");
                    Assert.Equal(0, ide.Ui(() => ide.Editor.DisplayGridW));
                    string noGrid = Drawing(ide);
                    Assert.NotEqual(plain, noGrid);
                    ide.Click(ide.Design, "mnuShowHotspot");
                    Assert.True(ide.Ui(() => ide.Editor.ShowHotspot));
                    Assert.NotEqual(noGrid, Drawing(ide));
                    // Toggling both back must restore the first drawing, so the toggles leave no
                    // other state behind.
                    ide.Click(ide.Design, "mnuShowHotspot");
                    ide.Click(ide.Design, "mnuShowGrid");
                    Assert.Equal(plain, Drawing(ide));
                }
            });
        }

        [Fact]
        public void SearchFindsANameOrALabelSelectsItAndSearchNextRepeatsIt()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string data = Path.ChangeExtension(project, ".mcxs");
                // The parameter exists only in the file, so it is written in before the project is
                // opened.
                File.WriteAllText(data, File.ReadAllText(data).Replace("<LanguageList>",
                    "<ParamList><Parameter><ParentID>2</ParentID><Label>P01</Label><VariableName>PAR_SetPoint</VariableName><Description>Set point</Description></Parameter></ParamList><LanguageList>"));
                using (Ide ide = Ide.Open(project))
                {
                    ide.Tab("tabViewLogic");
                    ide.Drop(ide.Block("NOT"), 296, 96);
                    ide.Drop(ide.Ui(() => Resource(ide, "PAR_SetPoint")), 96, 96);
                    // A drag that starts and ends at the same point is a click. 300,100 falls
                    // inside NOT_1, dropped at 296,96, which selects it and prefills the search.
                    ide.Drag(300, 100, 300, 100);

                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearch").PerformClick());
                    Form dialog = ide.WaitForm(f => f is frmSearchElement && f.Visible);
                    Assert.Equal("NOT_1", ide.Ui(() => Ide.Field<TextBox>(dialog, "txtVariableName").Text));
                    Press(ide, dialog, "btnOK");
                    Assert.Equal("The resource NOT_1 is in use: \r\n\r\nUSED IN LOGIC SHEET\r\n", ide.Answer("OK"));
                    ide.Wait(() => ide.Editor.SelectedItem?.Name == "NOT_1", "NOT_1 to be selected");

                    // With another item selected, Search Next has to find NOT_1 from the stored
                    // search, not from the selection.
                    ide.Drag(100, 100, 100, 100);                                  // PAR_SetPoint
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearch").PerformClick());
                    // Cancel must not clear the last search.
                    Press(ide, ide.WaitForm(f => f is frmSearchElement && f.Visible), "btnCancel");
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearchNext").PerformClick());
                    Assert.StartsWith("The resource NOT_1 is in use", ide.Answer("OK"));
                    ide.Wait(() => ide.Editor.SelectedItem?.Name == "NOT_1", "NOT_1 to be selected again");

                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearch").PerformClick());
                    dialog = ide.WaitForm(f => f is frmSearchElement && f.Visible);
                    ide.Ui(() =>
                    {
                        Ide.Field<RadioButton>(dialog, "rbLabel").Checked = true;
                        // The lowercase "p01" still finds label P01, and the message echoes the
                        // text as typed.
                        Ide.Field<TextBox>(dialog, "txtLabelName").Text = "p01";
                        ((Button)dialog.Controls["btnOK"]).PerformClick();
                    });
                    Assert.Equal("Parameter or Alarm p01 is in use: \r\n\r\nUSED IN LOGIC SHEET\r\n", ide.Answer("OK"));
                    ide.Wait(() => ide.Editor.SelectedItem?.Name == "PAR_SetPoint", "PAR_SetPoint to be selected");
                }
            });
        }

        [Fact]
        public void ExecutionOrderFollowsTheSelectionAndItsNewOrderIsSavedInTheProject()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                using (Ide ide = Ide.Open(project))
                {
                    ide.Tab("tabViewLogic");
                    ide.Drop(ide.Block("AND"), 96, 96);
                    ide.Drop(ide.Block("NOT"), 296, 96);
                    ide.Drop(ide.Block("Hotspot"), 96, 296);
                    // Execution order is a command of the editor's menu, not of the design form.
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Editor, "mnuExecutionOrder").PerformClick());
                    Form order = ide.WaitForm(f => f is frmExecutionOrder && f.Visible);
                    ListView rows = Ide.Field<ListView>(order, "lvOrder");
                    Func<string> listed = () => ide.Ui(() => string.Join(" ", rows.Items.Cast<ListViewItem>().Select(r => r.Text + "." + r.SubItems[1].Text)));
                    // Rows follow the order the blocks were dropped in.
                    Assert.Equal("1.AND_1 2.NOT_1 3.Hotspot_1", listed());

                    // Selection is kept in step both ways: a click in the editor selects the row,
                    // and a selected row selects the item.
                    ide.Drag(300, 100, 300, 100);
                    Assert.Equal("NOT_1", ide.Ui(() => rows.SelectedItems[0].SubItems[1].Text));
                    ide.Ui(() => rows.Items[2].Selected = true);
                    Assert.Equal("Hotspot_1", ide.Ui(() => ide.Editor.SelectedItem.Name));
                    // Two moves up take Hotspot_1 from third to first.
                    Press(ide, order, "btnUp");
                    Press(ide, order, "btnUp");
                    Assert.Equal("1.Hotspot_1 2.AND_1 3.NOT_1", listed());
                    Press(ide, order, "btnSave");
                    // The dialog's Save reorders the page at once, before the project is saved.
                    Assert.Equal("Hotspot_1 AND_1 NOT_1", Names(ide));

                    ide.Click(ide.Design, "btnSave");
                    // Reopening disposes the dialog along with the old project, and the order must
                    // come back from the file.
                    ide.Click(ide.Design, "mnuOpenLastPrj");
                    Assert.True(ide.Ui(() => order.IsDisposed));
                    ide.Tab("tabViewLogic");
                    Assert.Equal("Hotspot_1 AND_1 NOT_1", Names(ide));
                }
            });
        }

        [Fact]
        public void AFunctionInUseIsNotRemovedAMissingTermIsReportedAndTheUiPageHasNoExecutionOrder()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                using (Ide ide = Ide.Open(project))
                {
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "toolStripMenuAddResource").PerformClick());
                    Function(ide, 2, "F1", "DI_Pump", "Pump running");
                    ide.Tab("tabViewLogic");
                    // The tree is refreshed after the dialog closes, so the node is waited for.
                    ide.Drop(ide.Wait(() => Resource(ide, "DI_Pump"), "DI_Pump in the tree"), 96, 96);
                    Assert.Equal("MCXVirtualDI", ide.Ui(() => ide.Editor.ProjectView.FindItemByName("DI_Pump").ItemType));
                    Select(ide, "DI_Pump", "toolStripMenuRemoveResource");
                    // Removal is refused while the function is used on a sheet, and the .mcxs
                    // keeps it.
                    Assert.Equal("You can not remove the selected function: it is in use: \r\n\r\nUSED IN LOGIC SHEET\r\n", ide.Answer("OK"));
                    Assert.Contains("DI_Pump", File.ReadAllText(Path.ChangeExtension(project, ".mcxs")));

                    // Before any search, Search Next has nothing to repeat.
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearchNext").PerformClick());
                    Assert.Equal("No searching set!", ide.Answer("OK"));
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSearch").PerformClick());
                    Form dialog = ide.WaitForm(f => f is frmSearchElement && f.Visible);
                    ide.Ui(() => Ide.Field<TextBox>(dialog, "txtVariableName").Text = "DI_Fan");
                    Press(ide, dialog, "btnOK");
                    Assert.Equal("Resource DI_Fan not found!", ide.Answer("OK"));

                    ide.Tab("tabUI");
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Editor, "mnuExecutionOrder").PerformClick());
                    Assert.Equal("Execution Order is not available in this context!", ide.Answer("OK"));
                }
            });
        }

        [Fact]
        public void AnAddedLibraryFolderJoinsTheProjectAndTheLogTellsANewerOrMissingOne()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string library = Path.Combine(Path.GetDirectoryName(project), "Libs", "Pumps", "Pumps.mcxlib");
                using (Ide ide = Ide.Open(project))
                {
                    // The global config is shared with the IDE, so the folder dialog opens on
                    // Pumps and OK alone picks it.
                    Settings().LastImportLibPrjPath = Pumps;
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "mnuAddLibrary").PerformClick());
                    // The folder dialog is found by its TreeView, not by its type.
                    Form folders = ide.WaitForm(f => f.Visible && f.Controls.Cast<Control>().Any(c => c is TreeView));
                    ide.Ui(() => folders.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick());
                    Assert.Equal("Library has been successfully added!", ide.Answer("OK"));
                    Assert.True(File.Exists(library));

                    ide.Click(ide.Design, "mnuOpenLastPrj");
                    ide.Tab("tabViewLogic");
                    Assert.Equal("AND Box Hotspot NOT PUMP VALVE", ide.Ui(() => string.Join(" ", Ide.Field<ListView>(ide.Design, "lvComponents").Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n))));
                    ide.Click(ide.Design, "btnSave");
                    // The library is saved with a path relative to the project and without its
                    // extension.
                    Assert.Contains("<LibraryFile>../Libs/Pumps/Pumps</LibraryFile>", File.ReadAllText(project));

                    // BuildVer 1000000 is shown as 1.00.0000 and 2010000 as 2.01.0000, so raising
                    // it makes the library newer by a major step.
                    File.WriteAllText(library, File.ReadAllText(library).Replace("<BuildVer>1000000<", "<BuildVer>2010000<"));
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "mnuOpenLastPrj").PerformClick());
                    // Columns: name, version in the project, version found, and status.
                    Assert.Equal("Project Library: Pumps 1.00.0000 2.01.0000 Major", LibraryLog(ide, "btnOK"));

                    Directory.Delete(Path.GetDirectoryName(library), true);
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "mnuOpenLastPrj").PerformClick());
                    Assert.Equal("Project Library: Pumps 1.00.0000 Missing Missing", LibraryLog(ide, "btnOK"));
                    string saved = File.ReadAllText(project);
                    // With a library missing, Save shows the log again, and btnNO leaves the
                    // project file untouched.
                    ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "btnSave").PerformClick());
                    Assert.Equal("Project Library: Pumps 1.00.0000 Missing Missing", LibraryLog(ide, "btnNO"));
                    Assert.Equal(saved, File.ReadAllText(project));
                }
            });
        }

        [Fact]
        public void HelpShowsTheManualAndAComponentsPageAboutChecksForUpdatesAndACrashReportOpensItsFolderAndEnds()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                string libs = Path.Combine(Path.GetDirectoryName(project), "Libs", "Pumps");
                // Copied before opening, so PUMP and VALVE are in the palette.
                Directory.CreateDirectory(libs);
                foreach (string file in Directory.GetFiles(Pumps))
                    File.Copy(file, Path.Combine(libs, Path.GetFileName(file)));
                // A fake xdg-open that writes its arguments to a .txt beside itself. Put first on
                // PATH, it records what the IDE asks to open.
                string opened = Path.Combine(Tool.NewDir(), "xdg-open");
                File.WriteAllText(opened, "#!/bin/sh\necho \"$@\" > \"$0.txt\"\n");
                // The script runs only once it is executable.
                System.Diagnostics.Process.Start("chmod", "+x " + opened).WaitForExit();
                Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(opened) + ":" + Environment.GetEnvironmentVariable("PATH"));
                Ide ide = Ide.Open(project);
                ide.Click(ide.Design, "btnHelp");
                Assert.Equal(Path.Combine(Ide.Bin, "Help", "MCXDesign_Help.pdf"), ide.Wait(() => File.Exists(opened + ".txt") ? File.ReadAllText(opened + ".txt").Trim() : null, "the manual"));

                ide.Tab("tabViewLogic");
                ide.Drop(ide.Block("PUMP"), 96, 96);
                // A click on the dropped PUMP selects it for the context menu's Help.
                ide.Drag(100, 100, 100, 100);
                ide.Ui(() => ide.Editor.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Help").PerformClick());
                Form help = ide.WaitForm(f => f is frmHelp && f.Visible);
                Assert.Equal("PUMP\nRuns the pump while RUN is true.", ide.Ui(() => Ide.Field<RichTextBox>(help, "txtPage").Text));
                ide.Ui(() => help.Close());
                ListViewItem valve = ide.Block("VALVE");
                ide.Ui(() => valve.Selected = true);
                ide.Click(ide.Design, "toolStripMenuComponentHelp");
                help = ide.WaitForm(f => f is frmHelp && f.Visible);
                RichTextBox page = Ide.Field<RichTextBox>(help, "txtPage");
                Assert.Equal("Pump blocks\nBlocks that run pumps and valves.\nVALVE\nOpens the valve while OPEN is true.", ide.Ui(() => page.Text));
                // VALVE's page is part of the library's help, so the caret has to be placed on its
                // section.
                Assert.Equal(ide.Ui(() => page.Text.IndexOf("VALVE")), ide.Ui(() => page.SelectionStart));

                // A file URI, so the update check reads a local file instead of the network.
                frmAbout.LatestVersionUrl = new Uri(Path.Combine(Pumps, "..", "MCXDesignLastVer.webver")).AbsoluteUri;
                Form about = About(ide);
                Assert.Equal("There is a new version available!", ide.Answer("OK"));
                LinkLabel download = Ide.Field<LinkLabel>(about, "lblNewVersion");
                Assert.Equal("Version 1.00.0000 Version 9.99 is out", ide.Ui(() => Ide.Field<Label>(about, "labelVer").Text + " " + download.Text));
                ide.Ui(() => Ide.Call(about, "lblNewVersion_LinkClicked", download, new LinkLabelLinkClickedEventArgs(download.Links[0])));
                ide.Wait(() => File.ReadAllText(opened + ".txt").Trim() == "http://localhost/MCXDesign.zip", "the download page");
                ide.Ui(() => Ide.Field<Button>(about, "btnOK").PerformClick());
                // The file here does not exist, so the check should end quietly.
                frmAbout.LatestVersionUrl = new Uri(Path.Combine(Pumps, "None.webver")).AbsoluteUri;
                about = About(ide);
                // The check runs in the background, and the assertion means nothing until it has
                // finished.
                ide.Wait(() => !Ide.Field<System.ComponentModel.BackgroundWorker>(about, "backgroundWorker_CheckNewVersion").IsBusy, "the update check");
                // The message box form is matched by type name.
                Assert.False(ide.Ui(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm") || Ide.Field<LinkLabel>(about, "lblNewVersion").Visible));
                ide.Ui(() => Ide.Field<Button>(about, "btnOK").PerformClick());

                // Print preview without a printer fails; as in Program.Main, the crash handler takes the
                // exception, opens the report's folder and ends the IDE, which asks to save.
                string saved = File.ReadAllText(project);
                ide.Post(() =>
                {
                    try { Ide.Field<ToolStripItem>(ide.Design, "mnuPrintPreview").PerformClick(); }
                    catch (Exception e) { typeof(MCXDesignIDE).Assembly.GetType("MCXDesign.Program").GetMethod("GlobalExceptionHandler").Invoke(null, new object[] { null, new System.Threading.ThreadExceptionEventArgs(e) }); }
                });
                Assert.StartsWith("A crash report have been generated into ", ide.Answer("OK"));
                // Answering No means the crash does not write the project, as checked below.
                Assert.Equal("Save changes?", ide.Answer("No"));
                Assert.True(ide.Ended(20000));
                // The folder the handler opened, as recorded by the fake xdg-open.
                string folder = File.ReadAllText(opened + ".txt").Trim();
                Assert.Contains("No printers are installed", File.ReadAllText(Path.Combine(folder, "crash_report.log")));
                Assert.Equal(saved, File.ReadAllText(project));
            });
        }

        [Fact]
        public void ExitAsksToSaveAndCancelKeepsTheIdeOpen()
        {
            Ide.Run(this, () =>
            {
                string project = Ide.NewProject("Plant");
                Ide ide = Ide.Open(project);
                ide.Tab("tabViewLogic");
                ide.Drop(ide.Block("AND"), 96, 96);
                string saved = File.ReadAllText(project);
                // The shape editor's Exit and the design form's Quit must both ask, and Cancel
                // must leave both windows up.
                foreach (var exit in new[] { Tuple.Create<Form, string>(ide.Shape, "exitToolStripMenuItem"), Tuple.Create<Form, string>(ide.Design, "mnuQuit") })
                {
                    ide.Post(() => Ide.Field<ToolStripItem>(exit.Item1, exit.Item2).PerformClick());
                    Assert.Equal("Save changes?", ide.Answer("Cancel"));
                    // A short wait is enough to see that the process did not end.
                    Assert.False(ide.Ended(1000));
                    Assert.True(ide.Ui(() => ide.Window.Visible && ide.Design.Visible));
                }
                ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "mnuQuit").PerformClick());
                Assert.Equal("Save changes?", ide.Answer("Yes"));
                Assert.True(ide.Ended(20000));
                // Yes saves on the way out, so the dropped AND reaches the file.
                Assert.NotEqual(saved, File.ReadAllText(project));
            });
        }

        /// <summary>
        /// The library of tests/data/mcxdesign: PUMP with its own help page, VALVE with a part of
        /// the library's help.html.
        /// </summary>
        static string Pumps => Path.Combine(Tool.Bin, "..", "tests", "data", "mcxdesign", "Pumps");

        static MCXBlocksGlobalSettings Settings()
        {
            // Program's static GlobalConfig, read by reflection. The tests set it, and the IDE
            // reads the same object.
            return (MCXBlocksGlobalSettings)typeof(MCXDesignIDE).Assembly.GetType("MCXDesign.Program").GetField("GlobalConfig").GetValue(null);
        }

        static Form About(Ide ide)
        {
            ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, "mnuAbout").PerformClick());
            return ide.WaitForm(f => f is frmAbout && f.Visible);
        }

        /// <summary>Waits for the library log, answers it and returns its rows.</summary>
        static string LibraryLog(Ide ide, string button)
        {
            // Rows are joined with "; " and cells with spaces. Closed lets the command behind the
            // log go on before the next step.
            Form log = ide.WaitForm(f => f is frmLibrariesLog && f.Visible);
            string rows = ide.Ui(() => string.Join("; ", Ide.Field<ListView>(log, "listViewLibrariesLog").Items.Cast<ListViewItem>()
                .Select(r => string.Join(" ", r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text)))));
            ide.Ui(() => Ide.Field<Button>(log, button).PerformClick());
            Closed(ide, log);
            return rows;
        }

        static void Press(Ide ide, Form form, string button)
        {
            // Controls[name] finds only direct children of the form.
            ide.Ui(() => ((Button)form.Controls[button]).PerformClick());
        }

        /// <summary>The names of the items of the page in view, in their order.</summary>
        static string Names(Ide ide)
        {
            // SubGraphic order is the execution order that the dialog saves.
            return ide.Ui(() => string.Join(" ", ide.Editor.ProjectView.SubGraphic.Select(g => g.Name)));
        }

        /// <summary>The page in view as the editor draws it on a bitmap, as text.</summary>
        static string Drawing(Ide ide)
        {
            return ide.Ui(() =>
            {
                // A fixed bitmap size keeps drawings comparable. Base64 makes equality a string
                // compare.
                using (Bitmap bitmap = new Bitmap(480, 320))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        ide.Editor.DrawProject(g);
                    ImageConverter converter = new ImageConverter();
                    return Convert.ToBase64String((byte[])converter.ConvertTo(bitmap, typeof(byte[])));
                }
            });
        }

        static TreeNode Resource(Ide ide, string name)
        {
            // Find matches the node Name at every level. It returns null once the resource is
            // gone.
            return Ide.Field<TreeView>(ide.Design, "tvResourceBrowser").Nodes.Find(name, true).FirstOrDefault();
        }

        /// <summary>Selects a resource in the tree and starts a command of its context menu.</summary>
        static void Select(Ide ide, string resource, string command)
        {
            // The selection is set synchronously. The command is posted because it may open a
            // dialog.
            ide.Ui(() => Ide.Field<TreeView>(ide.Design, "tvResourceBrowser").SelectedNode = Resource(ide, resource));
            ide.Post(() => Ide.Field<ToolStripItem>(ide.Design, command).PerformClick());
        }

        /// <summary>Fills the open virtual function dialog and presses OK; null keeps a field.</summary>
        static void Function(Ide ide, int? type, string label, string variable, string description)
        {
            Form dialog = ide.WaitForm(f => f is frmVirtualFunction && f.Visible);
            ide.Ui(() =>
            {
                if (type != null) Ide.Field<ComboBox>(dialog, "cmbIOType").SelectedIndex = type.Value;
                if (variable != null) Ide.Field<TextBox>(dialog, "txtVariableName").Text = variable;
                // Label and description are always replaced, and only type and variable may be
                // kept.
                Ide.Field<TextBox>(dialog, "txtLabel").Text = label;
                Ide.Field<TextBox>(dialog, "txtDescription").Text = description;
                ((Button)dialog.Controls["btnOK"]).PerformClick();
            });
            Closed(ide, dialog);
        }

        /// <summary>Waits until the command that writes the file has written what matches the pattern.</summary>
        static void Written(Ide ide, string file, string pattern)
        {
            // Singleline lets . cross lines. The pattern doubles as the wait's description.
            ide.Wait(() => System.Text.RegularExpressions.Regex.IsMatch(File.ReadAllText(file), pattern, System.Text.RegularExpressions.RegexOptions.Singleline), pattern);
        }

        /// <summary>Waits until a dialog has closed; the command that opened it goes on after.</summary>
        static void Closed(Ide ide, Form dialog)
        {
            ide.Wait(() => !dialog.Visible, "the dialog to close");
        }
    }
}
