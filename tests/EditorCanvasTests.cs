/*
 * Drives the block editor through its real event handlers and compares the result against compact
 * text snapshots. Edit adds four resources and one I/O function to the new project's .mcxs file
 * before opening it. It then hands the open Ide to the test's actions and clears the modified flag
 * so that closing asks nothing. Page writes each item of the current page as Name:Type@x,y with
 * its hotspot links in brackets, and most assertions compare against that string. Mouse positions
 * are canvas pixels, usually a block's drop point plus an offset to one of its pins. Clicks, keys,
 * menus and grid edits all run on the UI thread through ide.Ui, and refused drops are posted so
 * the message box they raise can be answered.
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
    /// The block editor's canvas jobs, each in a process of its own (see IdeHarness.cs), on a
    /// project made from the shipped template, driven as a user does: palette and resources tree
    /// dropped on the canvas, mouse drags, keys, the canvas context menu, the property grid.
    /// </summary>
    public class EditorCanvasTests
    {
        [Fact]
        public void PlacesPaletteBlocksResourceReferencesAndImageFiles()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                ide.Tab("tabViewLogic");
                ide.Drop(ide.Block("AND"), 96, 96);
                TreeView resources = Ide.Field<TreeView>(ide.Design, "tvResourceBrowser");
                // Nodes.Find with true searches every level of the tree, and Single fails the test
                // if the resource is missing or appears twice.
                TreeNode setPoint = ide.Ui(() => resources.Nodes.Find("SetPoint", true).Single());
                ide.Drop(setPoint, 96, 200);
                ide.Drop(ide.Ui(() => resources.Nodes.Find("DI_Reset", true).Single()), 96, 296);
                ide.Drop(ide.Ui(() => resources.Nodes.Find("AL_High", true).Single()), 96, 392);
                ide.Drop(ide.Ui(() => resources.Nodes.Find("STR_Hello", true).Single()), 96, 488);
                // Each resource keeps its variable name as the item name and takes a type for its
                // kind: parameter, virtual digital input, alarm or string.
                Assert.Equal("AND_1:AND@96,96 SetPoint:MCXParameter@96,200 DI_Reset:MCXVirtualDI@96,296 AL_High:MCXAlarm@96,392 STR_Hello:MCXString@96,488", Page(ide));
                // The SetPoint item joins the parameter's Label and Description from the .mcxs
                // into "SP - Set point".
                Assert.Equal("SP - Set point", ide.Ui(() => ide.Editor.ProjectView.SubGraphic[1].Description));
                // Dropping the same resource a second time is refused, and so is dropping it on
                // the user interface page, each with its own message.
                Assert.Contains("already present", DropRefused(ide, setPoint, 300, 200));
                ide.Tab("tabUI");
                Assert.Contains("into this context", DropRefused(ide, setPoint, 300, 200));

                ide.Tab("tabWire");
                ide.DropFiles(96, 496, Picture(ide, "logo.png"));
                GraphicItem image = ide.Ui(() => ide.Editor.ProjectView.SubGraphic.Last());
                // The image type, the file name and a width of 32 from the copied picture show
                // that the file became an Image item.
                Assert.Equal("Image:logo.png:32", ide.Ui(() => image.ItemType + ":" + image.BackgroundImage + ":" + image.CurrentImage.Width));
            }));
        }

        [Fact]
        public void RefusesASecondBoardExpansionDisplayOrSkipBox()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                // The template already holds the board MCX06C_BOARD at 688,240, so the first board
                // drop is refused at once; a second expansion is refused the same way.
                Assert.Contains("a MCX BOARD is already present", DropRefused(ide, ide.Block("MCX06C"), 96, 96));
                ide.Drop(ide.Block("EXC06D"), 96, 96);
                Assert.Contains("a MCX EXPANSION is already present", DropRefused(ide, ide.Block("EXC06D"), 96, 296));
                Assert.Equal("MCX06C_BOARD:MCX06C@688,240 EXC06D_1:EXC06D@96,96", Page(ide));

                ide.Tab("tabUI");
                ide.Drop(ide.Block("Screen"), 96, 96);
                // A double click inside the dropped Screen enters it, so the next drops land
                // inside the screen until btnExitGroup leaves it.
                DoubleClick(ide, 100, 100);
                ide.Drop(ide.Block("DisplayMCX06C"), 96, 96);
                Assert.Contains("already present", DropRefused(ide, ide.Block("DisplayMCX06C"), 96, 296));
                Assert.Equal("DisplayMCX06C_1:DisplayMCX06C@96,96", Page(ide));
                ide.Click(ide.Design, "btnExitGroup");

                ide.Tab("tabViewLogic");
                ide.Drop(ide.Block("Box"), 96, 96);
                DoubleClick(ide, 100, 100);
                ide.Drop(ide.Block("SkipBox"), 96, 96);
                Assert.Contains("a SkipBox Brick is already present", DropRefused(ide, ide.Block("SkipBox"), 96, 296));
                Assert.Equal("SkipBox_1:SkipBox@96,96", Page(ide));
            }));
        }

        [Fact]
        public void ConnectsOnlyAnInputToAnOutputOfItsTypeAndChannelThenDisconnectsAndInvertsPolarity()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                // Pin offsets used below: AND's output is at +59,+24, NOT's input at +5,+16 and
                // its output at +59,+16 from the block's drop point.
                AndIntoNot(ide);                                           // AND.OUT to NOT_1.IN
                ide.Drop(ide.Block("NOT"), 296, 200);
                // Joining two outputs is refused, and the snapshot below shows no link for it.
                ide.Drag(96 + 59, 96 + 24, 296 + 59, 200 + 16);            // AND.OUT to NOT_2.OUT: two outputs
                ide.Drag(296 + 5, 200 + 16, 296 + 59, 96 + 16);            // NOT_2.IN to NOT_1.OUT, from the input end
                Assert.Equal("AND_1:AND@96,96 NOT_1:NOT@296,96[IN=AND_1.OUT] NOT_2:NOT@296,200[IN=NOT_1.OUT]", Page(ide));
                // Dragging a linked input onto empty canvas removes its link, while NOT_2's link
                // stays.
                ide.Drag(296 + 5, 96 + 16, 200, 400);                      // NOT_1.IN dropped on nothing
                Assert.Equal("AND_1:AND@96,96 NOT_1:NOT@296,96 NOT_2:NOT@296,200[IN=NOT_1.OUT]", Page(ide));

                ide.Tab("tabWire");                                       // the board MCX06C_BOARD stands at 688,240
                ide.Drop(ide.Block("AI_NTC-10K"), 96, 96);
                ide.Drop(ide.Block("DI_NO"), 96, 400);
                ide.Drag(96 + 216, 96 + 18, 688 + 5, 240 + 155);           // AI to DI_1: another type
                // Neither a digital input nor AI_4 accepts the NTC sensor, so no board channel may
                // name it yet.
                ide.Drag(96 + 216, 96 + 18, 688 + 5, 240 + 95);            // NTC to AI_4, which takes only active signals
                Assert.DoesNotContain("=AI_NTC-10K_1", Page(ide));
                ide.Drag(96 + 216, 96 + 18, 688 + 5, 240 + 35);            // to AI_1
                ide.Drag(96 + 216, 400 + 18, 688 + 5, 240 + 155);          // DI_NO to DI_1
                Assert.StartsWith("MCX06C_BOARD:MCX06C@688,240[AI_1=AI_NTC-10K_1.BOARD,DI_1=DI_NO_1.BOARD]", Page(ide));
                // Skip(1) passes over the board; each wired I/O block takes the name of its board
                // channel as its description.
                Assert.Equal("AI 1,DI 1", ide.Ui(() => string.Join(",", ide.Editor.ProjectView.SubGraphic.Skip(1).Select(g => g.Description))));

                // A drag that ends where it starts is a click; this selects DI_NO_1, whose block
                // starts at 96,400.
                ide.Drag(150, 410, 150, 410);
                Menu(ide, "Invert Polarity");
                // Inverting keeps the name DI_NO_1 but swaps the type, and a second inversion
                // swaps it back.
                Assert.EndsWith("DI_NO_1:DI_NC@96,400", Page(ide));
                ide.Drag(150, 410, 150, 410);
                Menu(ide, "Invert Polarity");
                Assert.EndsWith("DI_NO_1:DI_NO@96,400", Page(ide));
            }));
        }

        [Fact]
        public void SelectsMovesNudgesGroupsOrdersDeletesAndEditsProperties()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                AndIntoNot(ide);
                // Dragging from 120,120 to 160,160 moves AND_1 from 96,96 to 136,136, and each
                // arrow key then adds 1, giving 137,137.
                ide.Drag(120, 120, 160, 160);                              // moves AND_1 by 40,40
                Key(ide, Keys.Right);
                Key(ide, Keys.Down);
                Assert.Equal("AND_1:AND@137,137 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));
                PictureBox canvas = Ide.Field<PictureBox>(ide.Editor, "picView");
                ide.Ui(() =>
                {
                    // A press and a move without a release leave a drag in progress for Escape to
                    // cancel; AND_1 must stay at 137,137.
                    Ide.Call(ide.Editor, "picView_MouseDown", canvas, new MouseEventArgs(MouseButtons.Left, 1, 150, 150, 0));
                    Ide.Call(ide.Editor, "picView_MouseMove", canvas, new MouseEventArgs(MouseButtons.Left, 0, 400, 300, 0));
                });
                Key(ide, Keys.Escape);                                     // aborts the drag
                Assert.Equal("AND_1:AND@137,137 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));

                // The rectangle from 40,40 to 500,300 encloses both blocks, so Group takes both
                // and the page shows only Group_1.
                ide.Drag(40, 40, 500, 300);                                // selects both by a rectangle
                Menu(ide, "Group");
                Assert.Equal("Group_1:@136,95", Page(ide));
                Menu(ide, "Ungroup");
                Assert.Equal("AND_1:AND@137,137 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));
                ide.Drag(40, 300, 40, 300);                                // a click on nothing clears the selection
                // After the selection is cleared, this click selects only AND_1 and snaps it from
                // 137,137 to 136,136.
                ide.Drag(150, 150, 150, 150);                              // a click snaps AND_1 to the grid
                Menu(ide, "Bring to front");
                // Page lists items in drawing order, so bringing AND_1 to the front moves it to
                // the end of the list.
                Assert.Equal("NOT_1:NOT@296,96[IN=AND_1.OUT] AND_1:AND@136,136", Page(ide));
                Menu(ide, "Send to back");
                Assert.Equal("AND_1:AND@136,136 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));
                // Deleting AND_1 also clears NOT_1's link to it.
                Menu(ide, "Delete");
                Assert.Equal("NOT_1:NOT@296,96", Page(ide));

                ide.Drag(300, 100, 300, 100);
                Assert.Contains("Name=NOT_1;Type=NOT;Description=;IN=", Grid(ide));
                SetCell(ide, "Name", "Invert");
                SetCell(ide, "Description", "Inverts the input");
                ide.Drop(ide.Block("NOT"), 296, 296);
                // The second NOT is selected after its drop and is named NOT_1 again, since the
                // first is now Invert; renaming it to the taken name leaves NOT_1.
                SetCell(ide, "Name", "Invert");                            // taken: the name stays
                Assert.Equal("Invert:NOT@296,96 NOT_1:NOT@296,296", Page(ide));
                Assert.Equal("Inverts the input", ide.Ui(() => ide.Editor.ProjectView.SubGraphic[0].Description));

                Menu(ide, "Page properties");
                // With the page itself in the grid, its name is TMyApp and its type is empty.
                Assert.Equal("Name=TMyApp;Type=;Description=", Grid(ide));
                SetCell(ide, "Description", "Plant logic");
                Assert.Equal("Plant logic", ide.Ui(() => ide.Editor.ProjectView.Description));
            }));
        }

        [Fact]
        public void AClickOnABlockGivesTheCanvasTheKeyboardWhoseArrowsNudgeItAndDeleteDeletesIt()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                AndIntoNot(ide);
                ide.Click(ide.Design, "btnSave");
                // Focus moves to the tab header, away from the canvas, as a click on a tab would
                // move it.
                ide.Ui(() => Ide.Field<TabControl>(ide.Design, "tabView").Focus());   // a click on a tab header
                // This click must give the keyboard back to the canvas; Key asserts that it has
                // it.
                ide.Drag(100, 100, 100, 100);                                        // then on AND_1
                foreach (Keys key in new[] { Keys.Right, Keys.Right, Keys.Down, Keys.Down })
                    Key(ide, key);
                // Two Right and two Down presses move AND_1 from 96,96 to 98,98.
                Assert.Equal("AND_1:AND@98,98 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));
                Assert.True(ide.Ui(() => ide.Editor.Modified));                      // unsaved since the save
                Key(ide, Keys.Delete);
                Assert.Equal("NOT_1:NOT@296,96", Page(ide));
            }));
        }

        [Fact]
        public void ResizesAnImageSetToStretchAndSplitsALineAlsoAfterReopening()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                ide.DropFiles(96, 496, Picture(ide, "logo.png"));
                // The drag from 128,528 to 160,544 moves the image by 32,16 to 128,512 while it
                // has no resize mode.
                ide.Drag(96 + 32, 496 + 32, 96 + 64, 496 + 48);            // no resize yet: moves it
                Assert.EndsWith("Image_1:Image@128,512", Page(ide));
                SetCell(ide, "ResizeMode", "Stretch");
                // With Stretch set, the drag from 160,544 to 192,560 pulls the image's corner by
                // 32,16, so 32x32 becomes 64x48.
                ide.Drag(128 + 32, 512 + 32, 128 + 64, 512 + 48);
                Assert.Equal("64x48", ide.Ui(() => ide.Editor.SelectedItem.width + "x" + ide.Editor.SelectedItem.height));

                ide.Drop(ide.Block("Line"), 96, 304);                     // from 96,304 to 196,304
                ide.Drag(150, 304, 150, 304);
                Menu(ide, "Split line");
                // Splitting the 96,304 to 196,304 line at a click on 150,304 leaves break points
                // 152,304 and 192,304.
                Assert.Equal("152,304 192,304", Points(ide));
                ide.Click(ide.Design, "btnSave");
                // The project is saved and opened again, and the wait holds until the wiring page
                // is back in view before the second split.
                ide.Click(ide.Design, "mnuOpenLastPrj");
                ide.Wait(() => Ide.Field<TabControl>(ide.Design, "tabView").SelectedTab.Name == "tabWire", "the wiring page");
                ide.Drag(120, 304, 120, 304);
                Menu(ide, "Split line");
                // The earlier break points survived the reopen, and the new split adds 120,304 in
                // front of them.
                Assert.Equal("120,304 152,304 192,304", Points(ide));
            }));
        }

        [Fact]
        public void CutsCopiesPastesAndUndoes()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                AndIntoNot(ide);
                ide.Drag(300, 100, 300, 100);
                Shortcut(ide, Keys.Control | Keys.C);
                ide.Drag(400, 296, 400, 296);
                // The paste lands at the last click, 400,296, as NOT_2 because NOT_1 is taken, and
                // it keeps its link to AND_1.
                Shortcut(ide, Keys.Control | Keys.V);                      // the name is taken: renamed
                Assert.Equal("AND_1:AND@96,96 NOT_1:NOT@296,96[IN=AND_1.OUT] NOT_2:NOT@400,296[IN=AND_1.OUT]", Page(ide));
                ide.Drag(100, 100, 100, 100);
                Menu(ide, "Cut");                                          // its links go with it
                Assert.Equal("NOT_1:NOT@296,96 NOT_2:NOT@400,296", Page(ide));
                // Undoing the cut brings AND_1 back together with the links of both NOT blocks.
                Shortcut(ide, Keys.Control | Keys.Z);                      // and come back with it
                Assert.Equal("AND_1:AND@96,96 NOT_1:NOT@296,96[IN=AND_1.OUT] NOT_2:NOT@400,296[IN=AND_1.OUT]", Page(ide));
                ide.Drag(96, 400, 96, 400);
                Menu(ide, "Paste");
                // The clipboard now holds the cut AND_1, so pasting at the click on 96,400 adds
                // AND_2 there.
                Assert.EndsWith("AND_2:AND@96,400", Page(ide));
                ide.Drag(130, 430, 170, 470);
                // Dragging from 130,430 to 170,470 moves AND_2 by 40,40, and the next undo
                // reverses only that move.
                Assert.EndsWith("AND_2:AND@136,440", Page(ide));
                Shortcut(ide, Keys.Control | Keys.Z);
                Assert.EndsWith("AND_2:AND@96,400", Page(ide));
            }));
        }

        [Fact]
        public void UndoAfterAPasteTakesThePasteBack()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                AndIntoNot(ide);
                ide.Drag(100, 100, 100, 100);
                Shortcut(ide, Keys.Control | Keys.C);
                ide.Drag(96, 400, 96, 400);
                Shortcut(ide, Keys.Control | Keys.V);
                Assert.EndsWith("AND_2:AND@96,400", Page(ide));
                Shortcut(ide, Keys.Control | Keys.Z);
                // A single undo removes the pasted AND_2 and leaves the page as it was before the
                // paste.
                Assert.Equal("AND_1:AND@96,96 NOT_1:NOT@296,96[IN=AND_1.OUT]", Page(ide));
            }));
        }

        [Fact]
        public void EntersABoxEditsItAndLeavesWithItsSymbolRedrawn()
        {
            Ide.Run(this, () => Edit(ide =>
            {
                ide.Tab("tabViewLogic");
                ide.Drop(ide.Block("AND"), 96, 96);
                ide.Drop(ide.Block("Box"), 296, 96);
                Picture(ide, "pump.png");
                // The copied picture becomes the image on the box's symbol, which shows as
                // MainImage at 32x32 after leaving the box.
                SetCell(ide, "AutoShapeImage", "pump.png");                // the picture on its symbol
                DoubleClick(ide, 300, 100);
                Assert.Equal("Box_1", ide.Ui(() => ide.Editor.ProjectView.Name));
                // While inside the box, the only tab left is the logic page.
                Assert.Equal("tabViewLogic", ide.Ui(() => string.Join(",", Ide.Field<TabControl>(ide.Design, "tabView").TabPages.Cast<TabPage>().Select(t => t.Name))));
                ide.Drop(ide.Block("NOT"), 200, 96);
                ide.Drop(ide.Block("Hotspot"), 48, 96);
                // The first hotspot is marked as an input through the grid, while the second
                // becomes an output only because NOT's output is wired to it.
                SetCell(ide, "Input", true);
                ide.Drag(200 + 5, 96 + 16, 48 + 5, 96 + 5);                // NOT.IN to the box's input
                ide.Drop(ide.Block("Hotspot"), 400, 96);
                ide.Drag(200 + 59, 96 + 16, 400 + 5, 96 + 5);              // NOT.OUT makes the new pin an output
                Assert.Equal("NOT_1:NOT@200,96[IN=.Hotspot_1] Hotspot_1:Hotspot@48,96 Hotspot_2:Hotspot@400,96[Hotspot_2=NOT_1.OUT]", Page(ide));
                ide.Click(ide.Design, "btnExitGroup");

                Assert.Equal("tabWire,tabViewLogic,tabUI", ide.Ui(() => string.Join(",", Ide.Field<TabControl>(ide.Design, "tabView").TabPages.Cast<TabPage>().Select(t => t.Name))));
                Assert.Equal("AND_1:AND@96,96 Box_1:Box@296,96", Page(ide));
                GraphicItem box = ide.Ui(() => ide.Editor.ProjectView.SubGraphic[1]);
                // On the redrawn symbol, each hotspot has a text label and a pin position relative
                // to the box: the input at 0,48 and the output at 163,48.
                Assert.Equal("Text_AppName=Box 1 MainImage:32x32 Text_Hotspot_1=Hotspot 1 Hotspot_1@0,48 Text_Hotspot_2=Hotspot 2 Hotspot_2@163,48", ide.Ui(() => string.Join(" ", box.SubGraphic
                    .Where(g => g.Text != null || g is Hotspot || g.Name == "MainImage")
                    .Select(g => g is Hotspot ? g.Name + "@" + g.x + "," + g.y : g.Text == null ? g.Name + ":" + g.CurrentImage.Width + "x" + g.CurrentImage.Height : g.Name + "=" + g.Text))));
                // The box's input pin on the canvas is at 296+5,96+53, near its symbol-relative
                // position 0,48 plus the box's origin.
                ide.Drag(96 + 59, 96 + 24, 296 + 5, 96 + 53);              // AND.OUT to the new pin
                Assert.Equal("AND_1:AND@96,96 Box_1:Box@296,96[Hotspot_1=AND_1.OUT]", Page(ide));
                ide.Drag(300, 100, 300, 100);
                Shortcut(ide, Keys.Control | Keys.C);
                DoubleClick(ide, 300, 100);
                Assert.Equal("NOT_1:NOT@200,96[IN=.Hotspot_1] Hotspot_1:Hotspot@48,96 Hotspot_2:Hotspot@400,96[Hotspot_2=NOT_1.OUT]", Page(ide));

                // A copy of the box pasted in it, entered and left: each exit goes back one level.
                ide.Drag(200, 400, 200, 400);
                Shortcut(ide, Keys.Control | Keys.V);
                // The paste lands at the click on 200,400, so a double click at 204,404 enters the
                // pasted copy, two levels down.
                DoubleClick(ide, 204, 404);
                ide.Click(ide.Design, "btnExitGroup");
                ide.Click(ide.Design, "btnExitGroup");
                Assert.Equal("AND_1:AND@96,96 Box_1:Box@296,96[Hotspot_1=AND_1.OUT]", Page(ide));
            }));
        }

        /// <summary>
        /// Starts the IDE on a new project whose .mcxs holds a parameter, a virtual digital
        /// input, an alarm and a string, runs edit on it, and closes it without the save prompt.
        /// </summary>
        static void Edit(Action<Ide> edit)
        {
            string project = Ide.NewProject("Plant");
            // The resources are added by replacing the closing tags of the .mcxs file with new
            // entries followed by the same tags.
            string data = Path.ChangeExtension(project, ".mcxs");
            File.WriteAllText(data, File.ReadAllText(data)
                .Replace("</MCXShapeData>", "<ParamList><Parameter><ParentID>2</ParentID><Label>SP</Label><VariableName>SetPoint</VariableName>"
                    + "<Description>Set point</Description></Parameter></ParamList><AlarmList><Alarm><VariableName>AL_High</VariableName></Alarm></AlarmList>"
                    + "<GeneralStringsInstance><AppStringList><DescriptionStructure><Name>Hello</Name><VariableName>STR_Hello</VariableName>"
                    + "</DescriptionStructure></AppStringList></GeneralStringsInstance></MCXShapeData>")
                .Replace("</DIFunctionList>", "<IOFunction><FunctionID>1</FunctionID><FunctionDefine>DI_Reset</FunctionDefine>"
                    + "<FunctionDescription>Reset</FunctionDescription></IOFunction></DIFunctionList>"));
            using (Ide ide = Ide.Open(project))
            {
                edit(ide);
                // The modified flag is cleared before the Ide is disposed, so closing it raises no
                // save prompt.
                ide.Ui(() => ide.Editor.Modified = false);
            }
        }

        /// <summary>On the logic page: AND_1 at 96,96 with its output wired to NOT_1 at 296,96.</summary>
        static void AndIntoNot(Ide ide)
        {
            ide.Tab("tabViewLogic");
            ide.Drop(ide.Block("AND"), 96, 96);
            ide.Drop(ide.Block("NOT"), 296, 96);
            // Drags from AND's output pin at +59,+24 to NOT's input pin at +5,+16.
            ide.Drag(96 + 59, 96 + 24, 296 + 5, 96 + 16);
        }

        /// <summary>A 32 by 32 picture in the project's folder: returns its path.</summary>
        static string Picture(Ide ide, string name)
        {
            string file = Path.Combine(Path.GetDirectoryName(ide.Design.CurrentFile.FullName), name);
            // File.Copy without overwrite throws if the file already exists, so each name can be
            // copied only once per project.
            File.Copy(Path.Combine(Ide.Bin, "Images", "DefaultComponent.png"), file);
            return file;
        }

        /// <summary>Drops data where it is refused: returns the message shown.</summary>
        static string DropRefused(Ide ide, object data, int x, int y)
        {
            // The drop is posted rather than run and waited for, because the handler shows a
            // message box that ide.Answer has to close before the handler can return.
            ide.Post(() => Ide.Call(ide.Editor, "picView_DragDrop", ide.Canvas, ide.DropAt(data, x, y)));
            return ide.Answer("OK");
        }

        static void DoubleClick(Ide ide, int x, int y)
        {
            PictureBox canvas = Ide.Field<PictureBox>(ide.Editor, "picView");
            ide.Ui(() =>
            {
                // A click count of 2 on both the press and the release is what the canvas handlers
                // see as a double click.
                Ide.Call(ide.Editor, "picView_MouseDown", canvas, new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
                Ide.Call(ide.Editor, "picView_MouseUp", canvas, new MouseEventArgs(MouseButtons.Left, 2, x, y, 0));
            });
        }

        /// <summary>Presses a key on the canvas as the message loop does; the canvas must have the keyboard.</summary>
        static void Key(Ide ide, Keys key)
        {
            ide.Ui(() =>
            {
                Assert.True(ide.Canvas.Focused, key + ": the canvas has the keyboard");
                // The message carries the key code, and PreProcessControlMessage sends it through
                // the same pre-processing the message loop would apply before the canvas sees it.
                Message down = Message.Create(ide.Canvas.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
                ide.Canvas.PreProcessControlMessage(ref down);
            });
        }

        /// <summary>Presses a shortcut on the canvas: the IDE hides the editor's menu, not its keys.</summary>
        static void Shortcut(Ide ide, Keys keys)
        {
            PictureBox canvas = Ide.Field<PictureBox>(ide.Editor, "picView");
            ide.Ui(() =>
            {
                // The message carries only the key code, for example C from Control|C, while the
                // full value with modifiers goes as ProcessCmdKey's second argument.
                object[] args = { Message.Create(canvas.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero), keys };
                // ProcessCmdKey is called by reflection and must return true, meaning the canvas
                // handled the shortcut.
                Assert.True((bool)Ide.Call(canvas, "ProcessCmdKey", args), keys.ToString());
            });
        }

        /// <summary>Opens the canvas context menu and clicks the item with this text.</summary>
        static void Menu(Ide ide, string text)
        {
            PictureBox canvas = Ide.Field<PictureBox>(ide.Editor, "picView");
            ide.Ui(() =>
            {
                ContextMenuStrip menu = canvas.ContextMenuStrip;
                // The menu is shown before Available and Enabled are read, so the check sees the
                // state the items have while the menu is open.
                menu.Show(canvas, 10, 10);
                ToolStripItem item = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
                Assert.True(item.Available && item.Enabled, text);
                // The menu is closed before the click, so the item's action runs with no menu
                // open.
                menu.Close();
                item.PerformClick();
            });
        }

        static string Grid(Ide ide)
        {
            DataGridView grid = Ide.Field<DataGridView>(ide.Design, "grdProperties");
            // Column 0 holds the property's name and column 3 its value, giving text such as
            // Name=TMyApp;Type=;Description=.
            return ide.Ui(() => string.Join(";", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[3].Value)));
        }

        /// <summary>Types a value into the property grid's row of this name.</summary>
        static void SetCell(Ide ide, string name, object value)
        {
            DataGridView grid = Ide.Field<DataGridView>(ide.Design, "grdProperties");
            // Single fails the test if no row, or more than one row, has this name.
            ide.Ui(() => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == name).Cells[3].Value = value);
        }

        /// <summary>The break points of the page's last item, a line.</summary>
        static string Points(Ide ide)
        {
            // The cast fails if the last item on the page is not a line.
            return ide.Ui(() => string.Join(" ", ((GraphicItem_Line)ide.Editor.ProjectView.SubGraphic.Last()).LineBreakpoints.Select(b => b.x + "," + b.y)));
        }

        /// <summary>The items of the page in view: name, type, position and connections.</summary>
        static string Page(Ide ide)
        {
            // Items with no hotspots get no brackets, and a hotspot that is not linked shows as
            // Name= with nothing after it.
            return ide.Ui(() => string.Join(" ", ide.Editor.ProjectView.SubGraphic.Select(g => g.Name + ":" + g.ItemType + "@" + g.x + "," + g.y
                + (g.HotspotsInstance == null || g.HotspotsInstance.Count == 0 ? "" : "[" + string.Join(",", g.HotspotsInstance.Select(h => h.Name + "=" + h.Value)) + "]"))));
        }
    }
}
