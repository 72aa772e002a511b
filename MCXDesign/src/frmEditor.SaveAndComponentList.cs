/*
 * Saves the open project and keeps the component palette in step with what is selected in the
 * editor. SaveProject checks the project's saved libraries against the loaded ones and may ask the
 * user before going on. It then writes the project and rebuilds the hotspot status parameters in
 * MCXShapePrj. Next, CodeGenerate writes C sources, and for a library project an HTML help page,
 * from that same state. Switching tabs moves the shared ViewEditor control between tabs and
 * rebuilds the component list, filtering entries by the selected item and the project type. The
 * other handlers mostly forward menu commands to ViewEditor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using MCXShape;

namespace MCXDesign
{
	public partial class frmEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns true as soon as an old library has no same-named entry in the new list (names
		/// compared case-insensitively) or its version differs in the part above one million. An
		/// empty old list gives false.
		/// </summary>
		private bool CheckIsMajorDiffOrMissingInLibraries(List<GraphicItem_Library> oldList, List<GraphicItem_Library> newList)
		{
			bool flagMajorDiffOrMissing = false;
			if (oldList.Count > 0)
			{
				for (int i = 0; i < oldList.Count; i++)
				{
					int indexLib = newList.FindIndex(item => item.LibraryFile.ToLower() == oldList[i].LibraryFile.ToLower());
					if (indexLib >= 0)
					{
						if (newList[indexLib].LibraryVersion != oldList[i].LibraryVersion)
						{
							// Integer division drops the lower six digits, so only the millions
							// part is compared. For example, 1002000 and 1005000 both give 1, so
							// there is no major difference, while 1005000 and 2000000 give 1 and
							// 2, so there is one.
							int majorDiff = Math.Abs(newList[indexLib].LibraryVersion / 1000000 - oldList[i].LibraryVersion / 1000000);
							if (majorDiff > 0)
							{
								flagMajorDiffOrMissing = true;
								break;
							}
						}
					}
					else
					{
						flagMajorDiffOrMissing = true;
						break;
					}
				}
			}

			return flagMajorDiffOrMissing;
		}

		public virtual void SaveProject(string cFileName)
		{
			// The debugger is stopped and any group being edited is closed before the project
			// state is read for saving.
			StopDebuggerProcedure();
			
			ExitEditGroup();


			// Set when any saved project library is missing from the loaded list or differs from
			// it in any way, even in its minor part. The check further down only shows the dialog
			// when the major-or-missing test is also true.
			bool flagLibraryKoInListOfLibraries = false;
			if (ViewEditor.Project.Project.ProjectLibraries.Count > 0)
			{
				for (int i = 0; i < ViewEditor.Project.Project.ProjectLibraries.Count; i++)
				{
					int indexLib = ViewEditor.Project.LibrariesList.FindIndex(item => item.LibraryFile.ToLower() == ViewEditor.Project.Project.ProjectLibraries[i].LibraryFile.ToLower());
					if (indexLib >= 0)
					{
						if (ViewEditor.Project.LibrariesList[indexLib].LibraryVersion != ViewEditor.Project.Project.ProjectLibraries[i].LibraryVersion)
						{
							flagLibraryKoInListOfLibraries = true;
							break;
						}
					}
					else
					{
						flagLibraryKoInListOfLibraries = true;
						break;
					}
				}
			}

			
			
			
			
			if (CheckIsMajorDiffOrMissingInLibraries(ViewEditor.Project.Project.ProjectLibraries, ViewEditor.Project.LibrariesList) == true)
			{
				frmLibrariesLog frmLogForm = null;
				if (flagLibraryKoInListOfLibraries == true)
				{
					frmLogForm = new frmLibrariesLog(ViewEditor.Project.Project.ProjectLibraries, ViewEditor.Project.LibrariesList, false);

					// Only a Yes answer lets the save go on. Any other result returns before
					// CurrentFile, the title or the config are touched.
					DialogResult result = frmLogForm.ShowDialog();
					frmLogForm.Dispose();
					if (result != DialogResult.Yes)
					{
						return;
					}
				}
			}
			
			
			// The new file name is recorded, and the window title, last-project setting and
			// project type are updated, before the edit-group check below. These changes therefore
			// stay even when that check stops the save.
			CurrentFile = new FileInfo(cFileName);
			if ((Program.CurrentUserName != null) && (Program.CurrentUserName != String.Empty))
			{
				this.Text = Program.CurrentUserName + "  -  " + CurrentFile.FullName;
			}
			else
			{
				this.Text = "Trial period  -  " + CurrentFile.FullName;
			}

			Program.GlobalConfig.LastPrj = CurrentFile.FullName;

			// ProjectType must be set here, because the library copy below and
			// FilterComponentsByContext both branch on it.
			if (Utils.CheckIfProjectIsLibrary(Program.GlobalConfig.LastPrj) == true)
			{
				Program.GlobalConfig.ProjectType = ProjectType.Library;
			}
			else
			{
				Program.GlobalConfig.ProjectType = ProjectType.Application;
			}


			// If any edit-group history remains, nothing is written to disk and no code is
			// generated.
			if (EditGroupHistory.Count > 0)
			{
				return;
			}

			this.Cursor = Cursors.WaitCursor;

			// The saved library list is rebuilt from the loaded libraries. It stays empty for a
			// library project, so a library never records its own dependencies.
			ViewEditor.Project.Project.ProjectLibraries.Clear();
			if ((Program.GlobalConfig.ProjectType == ProjectType.Application) && (ViewEditor.Project.LibrariesList.Count > 0))
			{
				for (int i = 0; i < ViewEditor.Project.LibrariesList.Count; i++)
				{
					ViewEditor.Project.Project.ProjectLibraries.Add(ViewEditor.Project.LibrariesList[i]);
				}
			}

			ViewEditor.SaveProject(CurrentFile.FullName);

			// SaveStatusVar must run before CodeGenerate, because GenerateCode and GenerateUICode
			// read MCXShapePrj, which it has just rebuilt.
			SaveStatusVar(ViewEditor.Project.Project.Views[0]);

			SaveInputOutputConfiguration(ViewEditor.Project.Project.Views[2]);

			this.Cursor = Cursors.Default;

			CodeGenerate();

			// The program settings are written last, after code generation has finished.
			Utils.SaveXMLParams(Program.AppDataPath + "MCXDesignSettings.cfg", Program.Config);
		}

		/// <summary>
		/// Rebuilds the generated status parameters from the Hotspot items directly under
		/// logicView. First every parameter flagged StatusVarSelected is removed, then one new
		/// parameter is appended per hotspot, in the order the hotspots appear.
		/// </summary>
		private void SaveStatusVar(GraphicItem logicView)
		{
			// A menu entry with this description must exist whenever a hotspot is present.
			// Otherwise FindIndex gives -1, and the MenuList lookup below throws
			// ArgumentOutOfRangeException.
			int posRootMCXBlocks = MCXShapePrj.MenuList.FindIndex(item => item.Description == "MCX Design Hotspots");

			MCXShapePrj.ParamList.RemoveAll(item => item.StatusVarSelected == true);

			// New IDs continue from the highest ParamID left after the removal. For example, with
			// a highest ID of 40, three hotspots get 41, 42 and 43.
			int index = 0;
			foreach (Parameter optParam in MCXShapePrj.ParamList)
			{
				if (optParam.ParamID > index)
				{
					index = optParam.ParamID;
				}
			}

			if (logicView.SubGraphic.Count > 0)
			{
				int MCXBlocks_NumHotspot = 0;
				// Modbus addresses are assigned in order from 8101. A 32-bit type takes two
				// registers and any other type takes one. For example, hotspots typed DINT, UINT
				// and null get 8101, 8103 and 8104.
				int modbusIndex = 8101;


				foreach (GraphicItem item in logicView.SubGraphic)
				{
					


					if (item.ItemType == "Hotspot")
					{
						Hotspot itemGraphic = (Hotspot)item;

						MCXBlocks_NumHotspot++;

						Parameter cParam = new Parameter();
						cParam.ParamID = index + MCXBlocks_NumHotspot;
						cParam.ParentID = MCXShapePrj.MenuList[posRootMCXBlocks].MenuID;
						// The label is V followed by the hotspot count as two digits, so V01, V02
						// and so on, and V100 from the hundredth hotspot.
						cParam.Label = "V" + MCXBlocks_NumHotspot.ToString("00");
						cParam.VariableName = itemGraphic.Name;
						cParam.Description = itemGraphic.Name;
						cParam.Enabled = true;
						cParam.GatewaySelected = true;
						cParam.Decimals = 0;
						cParam.ModbusIndex = modbusIndex;
						cParam.Visibility = String.Empty;

						// An input hotspot becomes RW 0 and writable; an output becomes RW 1 and
						// not writable. Both use level 0.
						if (itemGraphic.Input == true)
						{
							cParam.RW = 0;
							cParam.Level = 0;
							cParam.WritebleInOn = true;
						}
						else
						{
							cParam.RW = 1;
							cParam.Level = 0;
							cParam.WritebleInOn = false;
						}

						cParam.TextValues = String.Empty;

						if (itemGraphic.DataType != null)
						{
							// These type names, in exactly this case, map to signed 32-bit values.
							// UINT maps to unsigned 16-bit, and every other non-null type maps to
							// signed 16-bit.
							if ((itemGraphic.DataType == "long") ||
								(itemGraphic.DataType == "dword") ||
								(itemGraphic.DataType == "ANY_INT") ||
								(itemGraphic.DataType == "ANY_NUM") ||
								(itemGraphic.DataType == "DINT") ||
								(itemGraphic.DataType == "DWORD"))
							{
								cParam.VarType = "S32";
								cParam.Min = "-2147483648";
								cParam.Max = "2147483647";
								modbusIndex = modbusIndex + 2;
							}
							else if (itemGraphic.DataType == "UINT")
							{
								cParam.VarType = "U16";
								cParam.Min = "0";
								cParam.Max = "65535";
								modbusIndex = modbusIndex + 1;
							}
							else
							{
								cParam.VarType = "S16";
								cParam.Min = "-32768";
								cParam.Max = "32767";
								modbusIndex = modbusIndex + 1;
							}
						}
						else
						{
							// A hotspot with no data type is S16 but limited to 0..32767, not the
							// full signed range used for unknown type names.
							cParam.VarType = "S16";
							cParam.Min = "0";
							cParam.Max = "32767";
							modbusIndex = modbusIndex + 1;
						}

						cParam.StatusVarSelected = true;

						// Each project language gets its own entry, all with the same description
						// as the parameter.
						cParam.LanguageDescriptionList = new List<LanguageDescription>();
						for (int pI = 0; pI < MCXShapePrj.LanguageList.Count; pI++)
						{
							LanguageDescription language = new LanguageDescription();
							language.Description = cParam.Description;
							language.LanguageID = MCXShapePrj.LanguageList[pI].Code;

							cParam.LanguageDescriptionList.Add(language);
						}


						MCXShapePrj.ParamList.Add(cParam);
					}
				}
			}
		}




		/// <summary>
		/// While a group is being edited, only Exit Group is shown. Save stays disabled until a
		/// file name has been set by a save or an open.
		/// </summary>
		private void mnuFile_DropDownOpened(object sender, EventArgs e)
		{
			mnuExitGroup.Visible = IsInEditGroup;

			mnuOpen.Visible = !IsInEditGroup;
			mnuNew.Visible = !IsInEditGroup;
			mnuSave.Visible = !IsInEditGroup;
			mnuQuit.Visible = !IsInEditGroup;

			mnuSave.Enabled = CurrentFile != null;
		}

		#region View

		private void mnuZoomReset_Click(object sender, EventArgs e)
		{
			ViewEditor.Zoom = 1;
			ViewEditor.Refresh();
		}

		private void mnuZoomIn_Click(object sender, EventArgs e)
		{
			// ZoomMovement is a percentage of the unit zoom. For example, a step of 10 takes the
			// zoom from 1.0 to 1.1.
			ViewEditor.Zoom = (float)(ViewEditor.Zoom + ViewEditor.ZoomMovement / 100.0);
			ViewEditor.Refresh();
		}

		private void mnuZoomOut_Click(object sender, EventArgs e)
		{
			float zoomMovement = (float)(ViewEditor.ZoomMovement / 100.0);
			// The zoom is only lowered while the result stays above zero. For example, at 0.1 with
			// a step of 10 the result would be 0, so the zoom is left unchanged.
			if((ViewEditor.Zoom - zoomMovement)>0)
			{
				ViewEditor.Zoom = ViewEditor.Zoom - zoomMovement;
			}
			ViewEditor.Refresh();
		}

		private void mnuShowHotspot_Click(object sender, EventArgs e)
		{
			mnuShowHotspot.Checked = !mnuShowHotspot.Checked;
			ViewEditor.ShowHotspot = mnuShowHotspot.Checked;
			ViewEditor.Refresh();
		}

		private void mnuShowGrid_Click(object sender, EventArgs e)
		{
			mnuShowGrid.Checked = !mnuShowGrid.Checked;
			// A grid width of 0 hides the grid; turning it back on restores the configured width.
			if (mnuShowGrid.Checked == true)
				ViewEditor.DisplayGridW = Program.Config.DisplayGridW;
			else
				ViewEditor.DisplayGridW = 0;
			ViewEditor.Refresh();
		}

		private void mnuQuit_Click(object sender, EventArgs e)
		{
			// Mono's Application.Exit closes the MDI window before this editor is asked to save, so its
			// Cancel would not keep the IDE open; closing that window asks this editor first.
			if (MdiParent != null && Environment.OSVersion.Platform == PlatformID.Unix)
				MdiParent.Close();
			else
				Application.Exit();
		}
		#endregion

		/// <summary>
		/// Chooses the generator by file extension, compared case-insensitively. A .mcxlib file
		/// produces library component, brick and help files next to the project. Any other file
		/// produces the two application sources under App.
		/// </summary>
		private void CodeGenerate()
		{
			TCodeGenerator codeG = new TCodeGenerator();


			

			if (CurrentFile.Extension.ToUpper() == ".MCXLIB")
			{
				codeG.GenerateLibCode(ViewEditor.Project, CurrentFile);

				string code = codeG.GetOutputCodeComponent();
				if (code != String.Empty)
				{
					// Replace swaps the extension text inside the file name, so Pump.mcxlib
					// becomes Pump.c under ProjectBasePath. The file is skipped when the generator
					// returns no component code.
					System.IO.File.WriteAllText(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, ".c"), code, Encoding.UTF8);
				}

				code = codeG.GetOutputCodeBrick();
				if (code != String.Empty)
				{
					// An existing _Brick.c is never overwritten, and it is not created when a
					// _Brick.lib of the same name exists. The _Brick_Template.c copy below is
					// rewritten on every save.
					if ((!System.IO.File.Exists(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick.c"))) &&
						(!System.IO.File.Exists(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick.lib"))))
					{
						System.IO.File.WriteAllText(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick.c"), code, Encoding.UTF8);
					}
					System.IO.File.WriteAllText(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick_Template.c"), code, Encoding.UTF8);
				

					//Creazione del documento di help
					if (System.IO.File.Exists(ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick.c")))
					{
						string cFileInName = ViewEditor.Project.ProjectBasePath + CurrentFile.Name.Replace(CurrentFile.Extension, "_Brick.c");
						string cFileOutName = ViewEditor.Project.ProjectBasePath + "Help.html";
						string cLine = String.Empty;
						string helpFileData = String.Empty;


						byte status = 0;

						helpFileData = helpFileData + "<html>\r\n";
						helpFileData = helpFileData + "<head>\r\n";
						helpFileData = helpFileData + "\t<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n";
						helpFileData = helpFileData + "\t<title>Library</title>\r\n";
						helpFileData = helpFileData + "\t<link type=\"text/css\" href=\"../../App/Help/mcxdesign.css\" rel=\"stylesheet\" />\r\n";
						helpFileData = helpFileData + "</head>\r\n";
						helpFileData = helpFileData + "\r\n";
						helpFileData = helpFileData + "<body>\r\n";
						helpFileData = helpFileData + "<div class=\"ThematicLibs\">\r\n";

						StreamReader brickInFile = new StreamReader(cFileInName);
						while (brickInFile.Peek() >= 0)
						{
							cLine = brickInFile.ReadLine();

							if ((status == 0) && (cLine.IndexOf("@{") >= 0))
							{
								status = 1;
							}

							if ((status == 2) && (cLine.IndexOf("*/") >= 0))
							{
								helpFileData = helpFileData + "\r\n";
								status = 1;
							}

							if (status == 2)
							{
								helpFileData = helpFileData + cLine + "\r\n";
							}

							if ((status == 1) && (cLine.IndexOf("/**") >= 0))
							{
								status = 2;
							}
						}
						brickInFile.Close();

						helpFileData = helpFileData + "</div>\r\n";
						helpFileData = helpFileData + "</body>\r\n";
						helpFileData = helpFileData + "</html>\r\n";

						if(helpFileData != String.Empty)
							System.IO.File.WriteAllText(cFileOutName, helpFileData, Encoding.UTF8);
						
					}

				
				}



			}
			else
			{
				// Application projects overwrite both output files on every save, using the
				// MCXShapePrj that SaveStatusVar has just rebuilt.
				codeG.GenerateCode(ViewEditor.Project, CurrentFile, MCXShapePrj);
				
				string code = codeG.GetOutputCode();
				System.IO.File.WriteAllText(ViewEditor.Project.ProjectBasePath + "App/mcxblocks_app.c", code, Encoding.UTF8);

				codeG.GenerateUICode(ViewEditor.Project, MCXShapePrj);

				code = codeG.GetOutputUICode();
				System.IO.File.WriteAllText(ViewEditor.Project.ProjectBasePath + "App/mcxblocks_UI.c", code, Encoding.UTF8);


			}
		}



		#region Edit

		private void mnuUndo_Click(object sender, EventArgs e)
		{
			ViewEditor.Undo();
		}

		private void mnuExitGroup_Click(object sender, EventArgs e)
		{
			ExitEditGroup();
		}

		private void mnuPageProperties_Click(object sender, EventArgs e)
		{
			ViewEditor.SelectItem(ViewEditor.ProjectView);
		}

		private void mnuAutoShape_Click(object sender, EventArgs e)
		{
			if (ViewEditor.SelectedItem != null)
			{
				// After reshaping, the item is linked to the project again before the view is
				// repainted.
				Reshape.AutoShape(ViewEditor.SelectedItem);
				ViewEditor.SelectedItem.Link(ViewEditor.Project);

				ViewEditor.Refresh();
			}
		}
		#endregion

		private void mnuComponentHelp_Click(object sender, EventArgs e)
		{
			// If nothing is selected, or the selection has no linked component, the general help
			// is opened instead.
			if ((ViewEditor.SelectedItem != null) && (ViewEditor.SelectedItem.LinkedComponent != null))
			{
				OpenHelp(ViewEditor.SelectedItem.LinkedComponent);
			}
			else
			{
				mnuGenericHelp_Click(sender, e);
			}
		}

		private void mnuAbout_Click(object sender, EventArgs e)
		{
			using Form frmAboutForm = new frmAbout();
			frmAboutForm.ShowDialog();
		}

		private void mnuGenericHelp_Click(object sender, EventArgs e)
		{
			OpenHelp(null);
		}
		
		
		/// <summary>
		/// Lets the user pick a .mcxs file and adds the graphic built from it to the editor.
		/// Nothing is added if the dialog is cancelled or the import returns null.
		/// </summary>
		private void OLDImportMCXS_Click(object sender, EventArgs e)
		{
		OpenFileDialog fileDialog = new OpenFileDialog();

		fileDialog.InitialDirectory = ViewEditor.ProjectBasePath;
		fileDialog.Filter = "MCX Shape files (*.mcxs)|*.mcxs";
		fileDialog.FilterIndex = 1;
		fileDialog.RestoreDirectory = true;

		if (fileDialog.ShowDialog() == DialogResult.OK)
		{
		GraphicItem newGraphic = ImportMCXS.CreateFromMCXS(fileDialog.FileName);
			if (newGraphic != null)
			{
				ViewEditor.AddItem(newGraphic);
			}
		}
		}

		private void mnuPrint_Click(object sender, EventArgs e)
		{
			ViewEditor.PrintProject();
		}

		private void mnuPrintPreview_Click(object sender, EventArgs e)
		{
			ViewEditor.PrintPreviewProject();
		}

		/// <summary>
		/// Cut, copy and paste are handled by the editor control's own menu handlers.
		/// </summary>
		private void mnuCut_Click(object sender, EventArgs e)
		{
			ViewEditor.mnuCut_Click(sender, e);
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			ViewEditor.mnuCopy_Click(sender, e);
		}

		private void mnuPaste_Click(object sender, EventArgs e)
		{
			ViewEditor.mnuPaste_Click(sender, e);
		}


		/// <summary>
		/// Moves the single ViewEditor control into the newly selected tab and loads the matching
		/// content. It then rebuilds the component list and the project browser for the new
		/// context.
		/// </summary>
		private void tabView_SelectedIndexChanged(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			//Se la finestra dello schema di programma è aperta la chiudo
			if (ViewEditor.formExOrder != null)
			{
				ViewEditor.formExOrder.Close();
			}

			// Setting Parent moves the one editor control into the selected tab, so every tab
			// shares the same instance.
			ViewEditor.Parent = tabView.SelectedTab;


			// During group editing, the Appearance tab shows the component itself and the Logic
			// tab shows its inner logic. Other tabs leave the loaded graphic unchanged.
			if (IsInEditGroup)
			{

				if (tabView.SelectedTab == tabAppearance)
				{
					ViewEditor.LoadGraphic(ViewEditorComponent);
				}
				else if (tabView.SelectedTab == tabViewLogic)
				{
					ViewEditor.LoadGraphic(ViewEditorComponent.InnerLogic);
				}
			}
			else
			{
				// Tabs map to project view indices: System is 1, Wire is 2, UI is 3, and Logic and
				// any other tab use 0.
				if (tabView.SelectedTab == tabSystem)
				{
					ViewEditor.SelectView(1);
				}
				else if (tabView.SelectedTab == tabWire)
				{
					ViewEditor.SelectView(2);
				}
				else if (tabView.SelectedTab == tabUI)
				{
					ViewEditor.SelectView(3);
				}
				else if (tabView.SelectedTab == tabViewLogic)
				{
					ViewEditor.SelectView(0);
				}
				else
				{
					ViewEditor.SelectView(0);
				}
			}

			UpdateComponentListView(lvComponents);
			UpdatePrjBrowserFromMCXS();

			Cursor.Current = Cursors.Default;
		}

		#region Component list

		/// <summary>
		/// Rebuilds the list from scratch on each call, with fresh 16- and 32-pixel image lists.
		/// Library entries without an image, or whose group is "-", are never listed.
		/// </summary>
		private void UpdateComponentListView(ListView lv)
		{
			lv.Items.Clear();

			lv.SmallImageList = new ImageList();
			lv.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
			lv.SmallImageList.ImageSize = new Size(16, 16);

			lv.LargeImageList = new ImageList();
			lv.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
			lv.LargeImageList.ImageSize = new Size(32, 32);

			lv.LargeImageList.Images.Clear();

			for (int i = 0; i < ViewEditor.Library.SubGraphic.Count; i++)
			{
				GraphicItem comp = ViewEditor.Library.SubGraphic[i];
				if ((comp.ComponentImage != null) && (comp.Group != "-"))
				{
					ListViewItem item = new ListViewItem(comp.Name);
					// The image is stored under the component name and is added even when the
					// filter below leaves the item out.
					lv.LargeImageList.Images.Add(comp.Name, comp.ComponentImage);
					item.ImageKey = comp.Name;
					if (comp.Group != null && comp.Group != "")
					{
						// Components with a null or empty group are listed without a group.
						item.Group = ListView_GetOrCreateGroup(lv, comp.Group);
					}

					item.Tag = comp.Name;

					if (FilterComponentsByContext(comp.Name) == true)
					{
						lv.Items.Add(item);
					}

				}
			}

		}

		/// <summary>
		/// Decides whether a palette entry named cName may be offered for the current selection. It
		/// reads SelectedItems[0], so at least one item must be selected. Selections are matched by
		/// name only, and the first view with a match decides the context.
		/// </summary>
		private bool FilterComponentsByContext(string cName)
		{
			bool flagSelection = false;

			if (Program.GlobalConfig.ProjectType == ProjectType.Library)
			{
				GraphicItem contextSelected = null;
				if (ViewEditor.Project.Project.Views.Count > 0)
				{
					for (int i = 0; i < ViewEditor.Project.Project.Views.Count; i++)
					{
						contextSelected = ViewEditor.Project.Project.Views[i].FindItemByName(ViewEditor.SelectedItems[0].Name);
						if (contextSelected != null)
							break;

					}
				}

				// In a library project, a Brick context offers only Hotspot and MCXPersistent. A
				// Component context offers everything except the listed names and names starting
				// with MCXModbusMaster. Anything else offers only Component and Brick.
				if ((contextSelected != null) && (contextSelected.ItemType == "Brick"))
				{
					flagSelection = false;

					if (cName == "Hotspot")
					{
						flagSelection = true;
					}
					else if (cName == "MCXPersistent")
					{
						flagSelection = true;
					}
				}
				else if ((contextSelected != null) && (contextSelected.ItemType == "Component"))
				{
					flagSelection = true;

					if (cName == "MCXPersistent")
					{
						flagSelection = false;
					}
					else if(cName == "MCXCommand")
					{
						flagSelection = false;
					}
					else if (cName == "Component")
					{
						flagSelection = false;
					}
					else if (cName == "Brick")
					{
						flagSelection = false;
					}
					else if (cName == "Box")
					{
						flagSelection = false;
					}
					else if (cName == "Circle")
					{
						flagSelection = false;
					}
					else if (cName == "Line")
					{
						flagSelection = false;
					}
					else if (cName == "Image")
					{
						flagSelection = false;
					}
					else if (cName == "Rectangle")
					{
						flagSelection = false;
					}
					else if (cName == "Text")
					{
						flagSelection = false;
					}
					else if (cName == "SkipBox")
					{
						flagSelection = false;
					}
					else if ((cName.Length >= 15) && (cName.Substring(0, 15) == "MCXModbusMaster"))
					{
						flagSelection = false;
					}
					

				}
				else
				{
					flagSelection = false;

					if (cName == "Component")
					{
						flagSelection = true;
					}
					else if (cName == "Brick")
					{
						flagSelection = true;
					}
				}
			
			}
			else
			{
				
				// In an application project, the UI view allows only Screen and Frame. TMyApp
				// allows everything except the listed names. Other selections are looked up by
				// name below.
				if (ViewEditor.SelectedItems[0].Name == "UI")
				{
					flagSelection = false;

					if (cName == "Screen")
					{
						flagSelection = true;
					}
					else if (cName == "Frame")
					{
						flagSelection = true;
					}
					else
					{
						flagSelection = false;
					}
				}
				else if (ViewEditor.SelectedItems[0].Name == "TMyApp")
				{
					flagSelection = true;

					if (cName == "MCXPersistent")
					{
						flagSelection = false;
					}
					else if (cName == "Brick")
					{
						flagSelection = false;
					}
					else if (cName == "Component")
					{
						flagSelection = false;
					}
					else if (cName == "Line")
					{
						flagSelection = false;
					}
					else if (cName == "Image")
					{
						flagSelection = false;
					}
					else if (cName == "Circle")
					{
						flagSelection = false;
					}
					else if (cName == "Rectangle")
					{
						flagSelection = false;
					}
					else if (cName == "Text")
					{
						flagSelection = false;
					}
					else if (cName == "SkipBox")
					{
						flagSelection = false;
					}

				}
				else
				{
					flagSelection = true;

					GraphicItem contextSelected = null;
					if (ViewEditor.Project.Project.Views.Count > 0)
					{
						for (int i = 0; i < ViewEditor.Project.Project.Views.Count; i++)
						{
							contextSelected = ViewEditor.Project.Project.Views[i].FindItemByName(ViewEditor.SelectedItems[0].Name);
							if (contextSelected != null)
								break;

						}
					}

					// Inside a Screen or a Box, the names listed here are left out. Any other
					// context, including a name not found in any view, allows every entry.
					if ((contextSelected != null) && (contextSelected.ItemType == "Screen"))
					{
						if (cName == "MCXPersistent")
						{
							flagSelection = false;
						}
						else if (cName == "Component")
						{
							flagSelection = false;
						}
						else if (cName == "Brick")
						{
							flagSelection = false;
						}
						else if (cName == "Screen")
						{
							flagSelection = false;
						}
						else if (cName == "Frame")
						{
							flagSelection = false;
						}
						else if (cName == "Circle")
						{
							flagSelection = false;
						}
						else if (cName == "Line")
						{
							flagSelection = false;
						}
						else if (cName == "Image")
						{
							flagSelection = false;
						}
						else if (cName == "Rectangle")
						{
							flagSelection = false;
						}
						else if (cName == "Text")
						{
							flagSelection = false;
						}
						else if (cName == "Hotspot")
						{
							flagSelection = false;
						}
						else if (cName == "MCXCommand")
						{
							flagSelection = false;
						}
						else if (cName == "SkipBox")
						{
							flagSelection = false;
						}
					}
					else if ((contextSelected != null) && (contextSelected.ItemType == "Box"))
					{
						if (cName == "MCXPersistent")
						{
							flagSelection = false;
						}
						else if (cName == "Component")
						{
							flagSelection = false;
						}
						else if (cName == "Brick")
						{
							flagSelection = false;
						}
						else if (cName == "Box")
						{
							flagSelection = false;
						}
						else if (cName == "MCXCommand")
						{
							flagSelection = false;
						}
						else if (cName == "Circle")
						{
							flagSelection = false;
						}
						else if (cName == "Line")
						{
							flagSelection = false;
						}
						else if (cName == "Image")
						{
							flagSelection = false;
						}
						else if (cName == "Rectangle")
						{
							flagSelection = false;
						}
						else if (cName == "Text")
						{
							flagSelection = false;
						}
						else if ((cName.Length >= 15) && (cName.Substring(0, 15) == "MCXModbusMaster"))
						{
							flagSelection = false;
						}
					}

				}
			}
			
			return flagSelection;
		}


		/// <summary>
		/// True when the view at index 2, the one the Wire tab selects, contains any item that
		/// Utils.IsMcxBoardElement accepts for its type.
		/// </summary>
		private bool IsPresentMcxBoardOnElectricWiring()
		{
			int ind = ViewEditor.Project.Project.Views[2].SubGraphic.FindIndex(item => Utils.IsMcxBoardElement(item.ItemType));

			if (ind >= 0)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Searches only views named UI. It returns true when the lookup in any of them finds an
		/// item of type Screen with this name. A non-Screen match does not stop the search.
		/// </summary>
		private bool IsScreenElement(string contextName)
		{
			GraphicItem contextSelected = null;
			if (ViewEditor.Project.Project.Views.Count > 0)
			{
				for (int i = 0; i < ViewEditor.Project.Project.Views.Count; i++)
				{
					if (ViewEditor.Project.Project.Views[i].Name == "UI")
					{
						contextSelected = ViewEditor.Project.Project.Views[i].FindItemByName(contextName);
						if ((contextSelected != null) && (contextSelected.ItemType == "Screen"))
							break;
					}
				}
			}

			if ((contextSelected != null) && (contextSelected.ItemType == "Screen"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Group headers are compared exactly, case included, so each distinct header gets a single
		/// group that later items reuse.
		/// </summary>
		private ListViewGroup ListView_GetOrCreateGroup(ListView lv, string cGroup)
		{
			ListViewGroup lvGroup = null;

			foreach (ListViewGroup g in lv.Groups)
			{
				if (g.Header == cGroup)
				{
					lvGroup = g;
					break;
				}
			}

			if (lvGroup == null)
			{
				lvGroup = new ListViewGroup(cGroup);
				
				lv.Groups.Add(lvGroup);
			}

			return lvGroup;
		}

		/// <summary>
		/// The drag carries the ListViewItem itself, whose Tag holds the component name.
		/// </summary>
		private void lvComponents_ItemDrag(object sender, ItemDragEventArgs e)
		{
			this.DoDragDrop(e.Item, DragDropEffects.All);
		}
		#endregion

		#region Project Browser

		private void tvPrjBrowser_ItemDrag(object sender, ItemDragEventArgs e)
		{
			this.DoDragDrop(e.Item, DragDropEffects.All);
		}

		/// <summary>
		/// Returns true when id is the item's own MenuID or the ID of one of its descendants, found
		/// by walking ParentID links up from id. For example, with A(1, parent 0), B(5, parent 1)
		/// and C(9, parent 5), item A and id 9 walk 9, 5, 1 and return true.
		/// </summary>
		private bool SearchInGenealogy(MenuElement item, int id, List<MenuElement> localList)
		{
			//Trovo l'id della voce inserita.
			int ind = localList.FindIndex(mnuItem => mnuItem.MenuID == id);

			if (ind >= 0)
			{
				//Se gli id sono uguali quindi sto tentando di trascinare un elemento nella sua stessa voce di menu.
				if (item.MenuID == localList[ind].MenuID)
				{
					return true;
				}


				//Ho stabilito che @@targetID@@ è diversa da @@itemToMove.ID@@
				//Devo vedere se, passando per i genitori di @@targetID@@, posso risalire 
				//a @@itemToMove.ID@@
				int posMoveInParent = 0;
				int newID = localList[ind].ParentID;
				// The walk ends at a ParentID of 0 or at a parent ID that is not in the list. If
				// id itself is not found, the result is false.
				while (newID != 0 && posMoveInParent >= 0)
				{
					posMoveInParent = localList.FindIndex(mItem => mItem.MenuID == newID);
					if (posMoveInParent >= 0)
					{
						if (item.MenuID == localList[posMoveInParent].MenuID)
						{
							return true;
						}
						else
						{
							newID = localList[posMoveInParent].ParentID;
						}

					}
				}

			}


			return false;
		}

		#endregion

		/// <summary>
		/// Reloads MCXShapePrj from the .mcxs file that belongs to the current project and
		/// refreshes the browser. With no current file, MCXShapePrj is replaced by an empty
		/// MCXShapeData.
		/// </summary>
		private void UpdatePrjBrowserFromMCXS()
		{
			MCXShapeData MCXShapePrjLocal = new MCXShapeData();

			if (CurrentFile != null)
			{
				string fileMCXSName = Utils.ReplaceExtension(CurrentFile.FullName, ".mcxs");

				FileInfo fiMCXS = new FileInfo(fileMCXSName);
				if (fiMCXS.Exists == false)
				{
					// When no .mcxs file sits next to the project, the file of the same name in
					// the App subfolder is used instead, without checking whether it exists.
					fileMCXSName = CurrentFile.DirectoryName + "\\App\\" + Utils.ReplaceExtension(CurrentFile.Name, ".mcxs");
				}

				MCXShapePrjLocal = (MCXShapeData)Utils.LoadXMLParams(fileMCXSName, MCXShapePrjLocal);
			}
			
			MCXShapePrj = MCXShapePrjLocal;

			RefreshPrjBrowserFromMCXS();
		}
	}
}
