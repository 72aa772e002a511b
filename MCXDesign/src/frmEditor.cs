/*
 * A Windows Forms editor window that hosts the block canvas ViewEditor, loads a project file into
 * it and mirrors whatever item is selected into a property grid and a debugger grid. LoadProject
 * resets and reloads the canvas, then sets the title and LastPrj, picks the library or application
 * project type, refreshes the browsers and writes a backup copy of the file. After that it
 * compares library versions. ViewEditor events keep the form in step with the canvas:
 * PropertyUpdated copies hotspot edits back into the component being edited and then rebuilds the
 * grids through SelectedItemChanged, Changed keeps a trailing "*" in the title, and FileDrop opens
 * dropped project files. Closing the form and dropping a project both ask about unsaved changes
 * through QueryOnDischarge, and the user can cancel either one there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Media;

using MCXShape;


namespace MCXDesign
{
	public partial class frmEditor : Form
	{
		public bool UseVariableDescription = true;
		/// <summary>
		/// Assigned by LoadProject from the path it is given; its FullName supplies the window
		/// title, the LastPrj setting and the backup file name.
		/// </summary>
		public FileInfo CurrentFile;

		/// <summary>
		/// Passed to UpdateIODescription whenever a GraphicItem_VarRef is renamed on the canvas.
		/// </summary>
		public MCXShapeData MCXShapePrj;
		public List<DeviceSettings> MCXDeviceSettingList = new List<DeviceSettings>(); //to use ONLY for copy/paste from .mcxd to .mcxs
		public List<DeviceSettings> MCXExpansionSettingList = new List<DeviceSettings>(); //to use ONLY for copy/paste from .mcxs to .mcxd

		/// <summary>
		/// These keep references to tab pages captured in frmEditor_Load; tabAppearance is removed
		/// from tabView right after, so this field is where that page object stays reachable.
		/// </summary>
		TabPage save_tabAppearance;
		TabPage save_tabViewLogic;
		TabPage save_tabSystem;
		TabPage save_tabUI;
		TabPage save_tabWire;

		int saveEnterGroupX;
		int saveEnterGroupY;

		/* differenza tra ViewEditor.ProjectView e ViewEditorComponent
			- se sto editando una pagina logica allora ProjectView e ViewEditorComponent coincidono;
			- se sto editando un componente (compresi quelli base) allora ViewEditorComponent è il componente (circuito) da editare
			  mentre ViewEditor.ProjectView punta alla pagina che contiene il componente, ViewEditor.ProjectView non viene mai modificato
			  durante l'editing di un componente.
			- allo stesso modo la pagina di primo livello è MCXShapePrj.Project.MainLogic
		*/
		GraphicItem_Component ViewEditorComponent;

		List<TEditGroupHistoryInfo> EditGroupHistory = new List<TEditGroupHistoryInfo>();


		// search governing variables
		string p_VarToSearch = string.Empty;
		string p_LabelToSearch = string.Empty;
		byte p_TypeToSearch = 0;

		/// <summary>
		/// The constructor subscribes to its Exited event; GetOutput supplies the text shown when
		/// it exits on its own.
		/// </summary>
		TDebugDesigner designDebugger = new TDebugDesigner();
		List<T_ClassDebugRowNumber> mainDebugRowNumberList = new List<T_ClassDebugRowNumber>();
		List<T_ClassDebugRowNumber> uiDebugRowNumberList = new List<T_ClassDebugRowNumber>();

		private IContainer components;
		private SplitContainer splitContainerMain;
		private TreeView tvResourceBrowser;
		private SplitContainer splitContainer2;
		private DataGridView grdProperties;
		private DataGridViewTextBoxColumn colPropertyName;
		private DataGridViewCheckBoxColumn colVisible;
		private DataGridViewTextBoxColumn colPropertyDescr;
		private DataGridViewTextBoxColumn colValue;
		private TabControl tabView;
		private TabPage tabViewLogic;
		private MCXBlocksEditor ViewEditor;
		private ToolStripContainer toolStripContainer1;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel lblStatus;
		private ToolStripMenuItem mnuFile;
		private ToolStripMenuItem mnuNew;
		private ToolStripMenuItem mnuOpen;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripMenuItem mnuSave;
		private ToolStripMenuItem mnuSaveAs;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mnuPrint;
		private ToolStripMenuItem mnuPrintPreview;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem mnuQuit;
		private ToolStripMenuItem mnuEdit;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem mnuCut;
		private ToolStripMenuItem mnuCopy;
		private ToolStripMenuItem mnuPaste;
		private ToolStripMenuItem mnuTools;
		private ToolStripMenuItem opzioniToolStripMenuItem;
		private ToolStripMenuItem mnuHelp;
		private ToolStripMenuItem mnuGenericHelp;
		private ToolStripMenuItem mnuTest;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem mnuAbout;
		private ToolStripMenuItem mnuOpenLastPrj;
		private ToolStripMenuItem mnuExitGroup;
		private ToolStripMenuItem mnuUndo;
		private ToolStripButton btnNew;
		private ToolStripButton btnOpen;
		private ToolStripButton btnSave;
		private ToolStripButton btnPrint;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripButton btnCut;
		private ToolStripButton btnCopy;
		private ToolStripButton btnPaste;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripButton btnHelp;
		private ToolStripMenuItem mnuView;
		private ToolStripMenuItem mnuZoomIn;
		private ToolStripMenuItem mnuZoomOut;
		private ToolStripMenuItem mnuZoomReset;
		private ToolStripMenuItem mnuShowHotspot;
		private ToolStripMenuItem mnuShowGrid;
		private ToolTip Tips;
		private TabControl tabControlLeft;
		private TabPage tabResourceBrowser;
		private TabPage tabComponents;
		private ListView lvComponents;
		private TabPage tabSystem;
		private TabPage tabWire;
		private TabPage tabUI;
		private TabPage tabDoc;
		private TabPage tabAppearance;
		private ToolStripMenuItem showNamedescriptionToolStripMenuItem;
		private ToolStripMenuItem nameToolStripMenuItem;
		private ToolStripMenuItem descriptionToolStripMenuItem;
		private ImageList imgLstTree;
		private TabPage tabPrjBrowser;
		private TreeView tvPrjBrowse;
		private ToolStripButton btnExitGroup;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripButton btnZoomIn;
		private ToolStripButton btnZoomOut;
		public MenuStrip menuStrip1;
		public PictureBox imgLogo;
		public ToolStrip toolStrip1;
		private ToolStripSeparator toolStripSeparator6;
		private ContextMenuStrip contextMenuComponents;
		private ToolStripMenuItem toolStripMenuComponentHelp;
		private ToolStripButton btnGenerateAndCompile;
		private ToolStripButton btnDebugger;
		private ToolStripSeparator toolStripSeparator8;
		private DataGridView grdDebugger;
		private DataGridViewTextBoxColumn dataGridViewTextBoxDebugName;
		private DataGridViewTextBoxColumn dataGridViewTextBoxDebugValue;
		private Timer timerDebugger;
		private ToolStripButton btnStopDebugger;
		private ContextMenuStrip contextMenuVirtualFunctions;
		private ToolStripMenuItem toolStripMenuAddResource;
		private ToolStripMenuItem toolStripMenuRemoveResource;
		private ToolStripButton btnSearch;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripMenuItem toolStripEditResource;
		private ToolStripMenuItem toolStripInsertResource;
		private ToolStripButton btnSearchNext;
		private ToolStripMenuItem mnuAddLibrary;
		private ToolStripSeparator toolStripSeparator11;


		/// <summary>
		/// InitializeComponent must run first because it creates the controls every handler uses;
		/// the Exited handler is attached once for the lifetime of the form.
		/// </summary>
		public frmEditor()
		{
			InitializeComponent();
			designDebugger.Exited += new EventHandler(designDebugger_Exited);
		}

		/// <summary>
		/// Handles designDebugger.Exited; grid visibility is read before StopDebuggerProcedure is
		/// called, and the message is shown only when that flag was true.
		/// </summary>
		private void designDebugger_Exited(object sender, EventArgs e)
		{
			// A debugger that ends while the grid is shown ended by itself: the user is told what
			// it said, for example that there is no package to debug.
			bool running = grdDebugger.Visible;
			StopDebuggerProcedure();
			if (running)
				MessageBox.Show(designDebugger.GetOutput(), "Debugger", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}


		/// <summary>
		/// Prepares the empty editor: default project type, hidden tabs, config grid values, extra
		/// context-menu entries and window position, then optionally loads the startup project
		/// behind a splash window.
		/// </summary>
		private void frmEditor_Load(object sender, EventArgs e)
		{
			Program.GlobalConfig.ProjectType = ProjectType.Application;
			Utils.SetMCXInputOutputList();

			// tabWire is selected before tabDoc, tabSystem and tabAppearance are taken out of
			// tabView.
			tabView.SelectedTab = tabWire;
			tabView.TabPages.Remove(tabDoc);
			tabView.TabPages.Remove(tabSystem);

			// nasconde il tab Appearance
			save_tabAppearance = tabAppearance;
			save_tabViewLogic = tabViewLogic;
			save_tabUI = tabUI;
			save_tabSystem = tabSystem;
			save_tabWire = tabWire;
			tabView.TabPages.Remove(tabAppearance);

			ApplyConfigSettings();

			// Appends a separator, "Page properties" and "Help" (shortcut F1) to the canvas
			// context menu, after whatever items it already has.
			ViewEditor.ContextMenuStrip.Items.Add(new ToolStripSeparator());
			ToolStripMenuItem pm = new ToolStripMenuItem("Page properties");
			pm.Click += new EventHandler(mnuPageProperties_Click);
			ViewEditor.ContextMenuStrip.Items.Add(pm);
			pm = new ToolStripMenuItem("Help");
			pm.ShortcutKeys = Keys.F1;
			pm.Click += new EventHandler(mnuComponentHelp_Click);
			ViewEditor.ContextMenuStrip.Items.Add(pm);

			// The canvas stays hidden until LoadProject makes it visible again.
			ViewEditor.Visible = false;

			// Window position is restored only for a top-level window; FormClosing saves it under
			// the same condition.
			if (IsMdiChild == false)
			{
				Program.GlobalConfig.EditorWindowPos.RestoreWindowPosition(this);
			}

			// The "open last project" entry is offered only when the remembered file still exists
			// on disk.
			if (File.Exists(Program.GlobalConfig.LastPrj) == true)
			{
				mnuOpenLastPrj.Visible = true;
			}

			//auto load project
			if (Program.LoadProjectAtStartup != null)
			{
				// The splash is shown and refreshed so it paints before LoadProject blocks the UI
				// thread.
				frmSplash splash = new frmSplash(true);
				splash.Show();
				splash.Refresh();

				LoadProject(Program.LoadProjectAtStartup);

				splash.Close();
				Cursor.Current = Cursors.Default;
			}
			tabControlLeft.SelectedIndex = 1;
			this.ViewEditor.Focus();
		}

		/// <summary>
		/// A true result from QueryOnDischarge means the user pressed Cancel, so the close is
		/// aborted and the window position is not saved.
		/// </summary>
		private void frmEditor_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (QueryOnDischarge() == true)
			{
				e.Cancel = true;
				return;
			}
			if (IsMdiChild == false)
			{
				Program.GlobalConfig.EditorWindowPos.SaveWindowPosition(this);
			}
		}

		private void frmEditor_Activated(object sender, EventArgs e)
		{
			ViewEditor.Focus();
		}

		/// <summary>
		/// Called at load and after every LoadProject. A move-grid step of 0 becomes 1, so
		/// MoveGridW = 0 gives a step of 1. A display-grid value is copied as is, and DisplayGridW
		/// = 0 leaves "Show grid" unchecked.
		/// </summary>
		void ApplyConfigSettings()
		{
			if (Program.Config.MoveGridW == 0)
			{
				ViewEditor.MoveGridW = 1;
			}
			else
			{
				ViewEditor.MoveGridW = Program.Config.MoveGridW;
			}
			if (Program.Config.MoveGridH == 0)
			{
				ViewEditor.MoveGridH = 1;
			}
			else
			{
				ViewEditor.MoveGridH = Program.Config.MoveGridH;
			}
			ViewEditor.DisplayGridW = Program.Config.DisplayGridW;
			ViewEditor.DisplayGridH = Program.Config.DisplayGridH;

			mnuShowGrid.Checked = (ViewEditor.DisplayGridW != 0);
		}

		/// <summary>
		/// Returns true only when the user picks Cancel, meaning the caller must stop. Yes saves
		/// through the menu handler and No clears Modified; both return false, as does an
		/// unmodified canvas.
		/// </summary>
		bool QueryOnDischarge()
		{
			if (ViewEditor.Modified == true)
			{
				DialogResult res = MessageBox.Show("Save changes?", "File modified", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

				if (res == DialogResult.Cancel)
				{
					return true;
				}
				if (res == DialogResult.Yes)
				{
					mnuSave_Click(null, null);
				}
				// Discarded: an exit raises the closing twice (the MDI parent's, then its own).
				if (res == DialogResult.No)
				{
					ViewEditor.Modified = false;
				}
			}
			return false;
		}


		/// <summary>
		/// Opens a project file in the canvas and updates everything that depends on it;
		/// tabViewLogic is selected while loading and tabWire at the end.
		/// </summary>
		public virtual void LoadProject(string cName)
		{
			// Any component edit is left before the view is reset and the new project loaded.
			ExitEditGroup();

			tabView.SelectedTab = tabViewLogic;

			// FileInfo resolves a relative cName, so CurrentFile.FullName is an absolute path from
			// here on.
			CurrentFile = new FileInfo(cName);

			this.Cursor = Cursors.WaitCursor;

			ViewEditor.ResetView();
			ViewEditor.LoadProject(CurrentFile.FullName);

			// The title gets the user name when one is set, and "Trial period" when it is null or
			// empty, followed by the full path.
			if (Program.CurrentUserName != null && Program.CurrentUserName != string.Empty)
			{
				this.Text = Program.CurrentUserName + "  -  " + CurrentFile.FullName;
			}
			else
			{
				this.Text = "Trial period  -  " + CurrentFile.FullName;
			}

			this.ViewEditor.Visible = true;

			ApplyConfigSettings();

			// LastPrj is stored first because CheckIfProjectIsLibrary is given that setting, which
			// is the full path just loaded.
			Program.GlobalConfig.LastPrj = CurrentFile.FullName;

			if (Utils.CheckIfProjectIsLibrary(Program.GlobalConfig.LastPrj) == true)
			{
				Program.GlobalConfig.ProjectType = ProjectType.Library;
			}
			else
			{
				Program.GlobalConfig.ProjectType = ProjectType.Application;
			}

			if (CurrentFile != null)
			{
				UpdatePrjBrowserFromMCXS();
				tvPrjBrowse.ImageList = imgLstTree;
				AddLibrariesToTreeView(tvPrjBrowse);
			}

			UpdateComponentListView(lvComponents);

			ImportElectricWiring();

			// backup file (*.mcxb_bk or *.mcxlib_bk) for displaying differences
			string sBackupFileName = string.Empty;
			if (Program.GlobalConfig.ProjectType == ProjectType.Library)
				sBackupFileName = Path.ChangeExtension(CurrentFile.FullName, ".mcxlib_bk");
			else
				sBackupFileName = Path.ChangeExtension(CurrentFile.FullName, ".mcxb_bk");
			File.Copy(CurrentFile.FullName, sBackupFileName, true);

			this.Cursor = Cursors.Default;

			// checking libraries version differences
			bool ToShow = false;
			// For each library the project references, a same-named entry is looked up in
			// LibrariesList. The scan stops at the first one that is missing or has a different
			// LibraryVersion. Example: the project records version 2 and the list has version 3,
			// so the log is shown.
			if (ViewEditor.Project.Project.ProjectLibraries.Count > 0)
			{
				for (int i = 0; i < ViewEditor.Project.Project.ProjectLibraries.Count; i++)
				{
					int findVersion = ViewEditor.Project.LibrariesList.FindIndex(f => f.Name == ViewEditor.Project.Project.ProjectLibraries[i].Name);
					if (findVersion >= 0)
					{
						if (ViewEditor.Project.LibrariesList[findVersion].LibraryVersion != ViewEditor.Project.Project.ProjectLibraries[i].LibraryVersion)
						{
							ToShow = true;
							break;
						}
					}
					else
					{
						ToShow = true;
						break;
					}
				}
			}
			// libraries differences found
			frmLibrariesLog formLibrariesLog = null;
			if (ToShow == true)
			{
				// The log form is modal and gets both lists; it is disposed as soon as it closes.
				formLibrariesLog = new frmLibrariesLog(ViewEditor.Project.Project.ProjectLibraries, ViewEditor.Project.LibrariesList, true);
				formLibrariesLog.ShowDialog();
				formLibrariesLog.Dispose();
			}

			tabView.SelectedTab = tabWire;
		}



		/// <summary>
		/// Returns true when the dropped file ends with the project extension, even when the user
		/// cancels the unsaved-changes prompt and nothing is loaded; any other file returns false.
		/// </summary>
		private bool ViewEditor_FileDrop(string cFile)
		{
			if (cFile.EndsWith(TProjectManager.ProjectFileExt) == true)
			{
				if (QueryOnDischarge() == true)
				{
					return true;
				}
				LoadProject(cFile);
				return true;
			}
			return false;
		}

		/// <summary>
		/// In component edit mode a hotspot change is copied to the item of the same name in
		/// ViewEditorComponent when the logic tab is active, or in its InnerLogic when the
		/// appearance tab is active. Other tabs find no item. x and y are never copied.
		/// </summary>
		private void ViewEditor_PropertyUpdated(GraphicItem item, string PropertyName, object OldValue)
		{
			if (IsInEditGroup == true && item is Hotspot)
			{
				// any modification done in visual editor to hotspots is updated also in original component
				if (PropertyName == "Name")
				{
					GraphicItem galleryItem = null;
					if (tabView.SelectedTab == tabViewLogic)
					{
						// The hotspot already carries its new name, so a rename has to find the
						// component's copy by OldValue.
						galleryItem = ViewEditorComponent.FindItemByName((string)OldValue);
					}
					else if (tabView.SelectedTab == tabAppearance)
					{
						galleryItem = ViewEditorComponent.InnerLogic.FindItemByName((string)OldValue);
					}
					if (galleryItem != null)
					{
						galleryItem.Name = item.Name;
					}
				}
				else if (PropertyName != "x" && PropertyName != "y")
				{
					GraphicItem galleryItem = null;
					if (tabView.SelectedTab == tabViewLogic)
					{
						galleryItem = ViewEditorComponent.FindItemByName(item.Name);
					}
					else if (tabView.SelectedTab == tabAppearance)
					{
						galleryItem = ViewEditorComponent.InnerLogic.FindItemByName(item.Name);
					}
					if (galleryItem != null)
					{
						galleryItem.SetPropertyValue(PropertyName, item.GetPropertyValue(PropertyName));
					}
				}
			}
			else if (IsInEditGroup == true && tabView.SelectedTab == tabAppearance && ViewEditorComponent.Appearance == (int)TComponentAppearance.Automatic)
			{
				// not a group and not a hotspot, so:
				// alert modification done on automatic component
				if (PropertyName != "Appearance")
				{
					// After this, Appearance is no longer Automatic, so the branch and its message
					// fire only once per component.
					ViewEditorComponent.Appearance = (int)TComponentAppearance.Manual;
					MessageBox.Show("Appearance flag set to manual", "Component edit");
				}
			}

			// These refreshes run whether or not a component is being edited.
			if (item is Hotspot && PropertyName == "Name")
			{
				UpdatePrjBrowserFromMCXS();
			}
			else if (item is GraphicItem_VarRef && PropertyName == "Name")
			{
				UpdateIODescription(MCXShapePrj, ViewEditor.ProjectView);
			}

			// Both grids are rebuilt after every property change, so they show the value as it is
			// now stored.
			ViewEditor_SelectedItemChanged();
		}

		/// <summary>
		/// True only while SelectedItemChanged clears the two grids; the finally block resets it
		/// even when clearing throws.
		/// </summary>
		bool ClearingGrids;

		/// <summary>
		/// Rebuilds both grids for the single selected item. Each entry from GetPropertyList
		/// becomes a row of name, visibility, description and a value cell whose kind depends on
		/// the property's Name and DataType. With several items selected SelectedItem is null, so
		/// the grids stay empty.
		/// </summary>
		private void ViewEditor_SelectedItemChanged()
		{
			if (ViewEditor.SelectedItem != null)
				lblStatus.Text = ViewEditor.SelectedItem.ItemType + @" " + ViewEditor.SelectedItem.Name;
			else
			{
				// With nothing selected at all, the page itself is selected, so the grid then
				// shows the page properties.
				if (ViewEditor.SelectedItems.Count == 0)
					ViewEditor.SelectItem(ViewEditor.ProjectView);
			}

			// If clearing either grid throws, the method returns and the grids are not refilled.
			// The flag marks the value that Mono's grid commits from the cleared rows' edit.
			try
			{
				ClearingGrids = true;
				grdProperties.Rows.Clear();
				grdDebugger.Rows.Clear();
			}
			catch
			{
				return;
			}
			finally
			{
				ClearingGrids = false;
			}

			if (ViewEditor.SelectedItem != null)
			{
				List<Hotspot> PropList = ViewEditor.SelectedItem.GetPropertyList();

				foreach (Hotspot hp in PropList)
				{
					object PropValue = ViewEditor.SelectedItem.GetPropertyValue(hp.Name);

					DataGridViewRow r = new DataGridViewRow();
					r.CreateCells(grdProperties);
					r.Cells[0].Value = hp.Name;
					r.Cells[1].Value = hp.Visible;
					string cParent = string.Empty;
					string cInOut = string.Empty;
					if (hp.Parent != null)
					{
						// For a parented hotspot the description gets an [O] or [I] tag, with [O]
						// taking priority. Every such hotspot except Name, Type, Description and
						// Appearance also gets its data type, so an input described as "Enable"
						// with type BOOL reads "Enable [I]  (BOOL)".
						if (hp.Name != "Name" && hp.Name != "Type" && hp.Name != "Description" && hp.Name != "Appearance")
						{
							cParent = @" (" + hp.DataType + @")";
						}
						if (hp.Output == true)
						{
							cInOut = @" [O] ";
						}
						else if (hp.Input == true)
						{
							cInOut = @" [I] ";
						}
					}
					r.Cells[2].Value = hp.FriendlyDescription + cInOut + cParent;

					// The null check must come first, because later branches call
					// hp.DataType.IndexOf.
					if (hp.DataType == null)
					{
						r.Cells[3].Value = PropValue;
					}
					else if (hp.Name == "DataType")
					{
						DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
						cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
						// Libraries can also choose STRING and the four I/O types; applications
						// are limited to BOOL, INT, UINT and DINT.
						string cChoices = "BOOL;INT;UINT;DINT";
						if (Program.GlobalConfig.ProjectType == ProjectType.Library)
							cChoices += ";STRING;AI_TYPE;DI_TYPE;AO_TYPE;DO_TYPE";
						string[] Options = cChoices.Split(';');
						foreach (string cO in Options)
						{
							cb.Items.Add(cO);
						}
						// An empty type is written back as INT, and ANY_INT or ANY_NUM as DINT, so
						// selecting the item is enough to change it.
						if (PropValue == null || (string)PropValue == "")
						{
							// forza il default a INT 
							PropValue = "INT";
							// aggiorna il valore anche sull'item selezionato, in questo modo non è più necessario salvare prima di generare
							ViewEditor.SelectedItem.SetPropertyValue(hp.Name, PropValue);
						}
						else if ((string)PropValue == "ANY_INT" || (string)PropValue == "ANY_NUM")
						{
							// force a INT migration to DINT
							PropValue = "DINT";
							// refresh value on selected item
							ViewEditor.SelectedItem.SetPropertyValue(hp.Name, PropValue);
						}

						cb.Value = hp.GetEnumString((string)PropValue, cChoices);
						r.Cells[3] = cb;
					}

					else if (hp.Name == "Fixed") // must be done before enums
					{
						DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
						cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
						string cChoices = "NO;YES";
						string[] Options = cChoices.Split(';');
						foreach (string cO in Options)
						{
							cb.Items.Add(cO);
						}
						string cValue = string.Empty;
						// The value must be a boxed int; 0 shows NO and any other number shows
						// YES.
						if ((int)PropValue == 0)
						{
							cValue = "NO";
						}
						else
						{
							cValue = "YES";
						}
						cb.Value = hp.GetEnumString(cValue, cChoices);
						r.Cells[3] = cb;
					}

					// use enums and manage FontSize/NNumbeOfCharacters manualy just to rename
					else if (hp.Name == "FontSize") // must be done before enums
					{
						DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
						cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
						string cChoices = "SMALL;NORMAL;LARGE";
						string[] Options = cChoices.Split(';');
						foreach (string cO in Options)
						{
							cb.Items.Add(cO);
						}

						string cValue = string.Empty;
						// FontSize bands: exactly 1 is SMALL, above 1 and below 16 is NORMAL, 16
						// or more is LARGE, and anything below 1 falls back to NORMAL. For example
						// 12 gives NORMAL and 20 gives LARGE.
						if ((float)PropValue == 1)
						{
							cValue = "SMALL";
						}
						else if ((float)PropValue > 1 && (float)PropValue < 16)
						{
							cValue = "NORMAL";
						}
						else if ((float)PropValue >= 16)
						{
							cValue = "LARGE";
						}
						else
						{
							cValue = "NORMAL";
						}

						cb.Value = hp.GetEnumString(cValue, cChoices);
						r.Cells[3] = cb;
					}
					else if (hp.Name == "NumberOfCharacters")
					{
						// The stored value is divided by a per-character width taken from the same
						// FontSize bands: 8, 12 or 24.
						object nFont = ViewEditor.SelectedItem.GetPropertyValue("FontSize");
						float nFactor = 1;
						if ((float)nFont == 1)
						{
							nFactor = 1 * 8;
						}
						else if ((float)nFont > 1 && (float)nFont < 16)
						{
							nFactor = 1 * 12;
						}
						else if ((float)nFont >= 16)
						{
							nFactor = 1 * 24;
						}
						else
						{
							nFactor = 1 * 12;
						}

						// The division is done in float and truncated, so 100 with FontSize 12
						// gives 100 / 12 = 8.33, shown as 8.
						int n = (int)((int)PropValue / nFactor);
						r.Cells[3].Value = n;
						r.Cells[3].ValueType = typeof(int);
					}

					// propietà talmente particolare da non necessitare di una gestione vera e propria, contiene il nome del tipo dell'HotspotInstance
					// non montare in diverse cartelle (resources/cores/commstat...) per mantenere la retro compatibilità con gli schemi esistenti
					else if (hp.DataType == "Type")
					{
						r.Cells[3].Value = PropValue;
						r.Cells[3].ReadOnly = true;
					}

					else if (hp.DataType == "bool")
					{
						if (PropValue == null)
						{
							PropValue = false;
						}
						if (PropValue is bool)
						{
							DataGridViewCheckBoxCell ck = new DataGridViewCheckBoxCell();
							ck.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
							ck.Value = PropValue;
							r.Cells[3] = ck;
						}
						else
						{
							r.Cells[3].Value = PropValue;
							r.Cells[3].ReadOnly = true;
						}
					}

					else if (hp.DataType == "color")
					{
						// The value is treated as a packed ARGB int and the whole row is
						// read-only. A value whose alpha is 0, such as 0, is painted white instead
						// of transparent.
						r.Cells[3].Style.BackColor = Color.FromArgb((int)PropValue);
						r.ReadOnly = true;
						if (r.Cells[3].Style.BackColor.A == 0)
						{
							r.Cells[3].Style.BackColor = Color.White;
						}
					}

					else if (hp.DataType == "image")
					{
						r.Cells[3].Value = PropValue;
						r.ReadOnly = true;
					}

					//catch all for enums
					else if (hp.DataType.IndexOf(@"*") >= 0)
					{
						// A DataType containing "*" is shown as plain read-only text.
						r.Cells[3].Value = PropValue;
						r.ReadOnly = true;
					}

					else if (hp.DataType == "int" || hp.DataType == "long" || hp.DataType == "short"
						|| hp.DataType == "byte" || hp.DataType == "word" || hp.DataType == "dword" || ((PropValue is int) && hp.DataType == "INT"))
					{
						if (PropValue == null)
						{
							PropValue = 0;
						}
						if (PropValue is int && hp.EnumText != null && hp.EnumText != "")
						{
							DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
							cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
							string[] Options = hp.EnumText.Split(';');
							foreach (string cO in Options)
							{
								cb.Items.Add(cO);
							}
							cb.Value = Options[hp.GetEnumIndex((int)PropValue)];
							r.Cells[3] = cb;

						}
						else
						{
							r.Cells[3].Value = PropValue;
							r.Cells[3].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
							r.Cells[3].ValueType = typeof(int);
						}
					}

					else if (hp.DataType == "double" || hp.DataType == "float")
					{
						// A null value becomes 0.0, and ValueType follows the value's own runtime
						// type, so a float stays a float.
						if (PropValue == null)
						{
							PropValue = 0.0;
						}
						r.Cells[3].Value = PropValue;
						r.Cells[3].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
						r.Cells[3].ValueType = PropValue.GetType();
					}


					else if (hp.DataType == "ANY_INT" || hp.DataType == "SINT" || hp.DataType == "INT" || hp.DataType == "DINT" || hp.DataType == "BYTE" || hp.DataType == "WORD" || hp.DataType == "DWORD"
						|| hp.DataType == "BOOL" || hp.DataType == "REAL" || hp.DataType == "ANY_NUM")
					{
						// IEC-typed values are shown as strings, and a null value as an empty
						// string.
						if (PropValue == null)
						{
							PropValue = string.Empty;
						}
						r.Cells[3].Value = PropValue.ToString();
					}

					else
					{
						r.Cells[3].Value = PropValue;
					}

					// The value cell's Tag carries the DataType, or an empty string when there is
					// none.
					if (hp.DataType == null)
					{
						r.Cells[3].Tag = "";
					}
					else
					{
						r.Cells[3].Tag = hp.DataType;
					}

					// Under Mono, setting r.Cells[3] inserts the new cell before the old one
					// instead of replacing it; the old one is dropped.
					if (r.Cells.Count > grdProperties.ColumnCount)
						r.Cells.RemoveAt(4);
					grdProperties.Rows.Add(r);


					// DEBUGGER
					// fill debugger datagrid with values
					if (hp.Name == "Name" || hp.Name == "Type" || hp.Name == "Description")
					{
						DataGridViewRow debugRow = new DataGridViewRow();
						debugRow.CreateCells(grdDebugger);
						debugRow.Cells[0].Value = hp.FriendlyDescription + cInOut + cParent;
						debugRow.DefaultCellStyle.BackColor = Color.Yellow;
						debugRow.Cells[1].Value = PropValue;
						debugRow.Tag = hp.Name;
						grdDebugger.Rows.Add(debugRow);
					}
					else
					{
						if (ViewEditor.ProjectView.Name != "Wire"
							&& IsValidDebugProperty(hp.Name, ViewEditor.SelectedItem.ItemType))
						{
							DataGridViewRow debugRow = new DataGridViewRow();
							debugRow.CreateCells(grdDebugger);
							debugRow.Cells[0].Value = hp.FriendlyDescription + cInOut + cParent;
							// For these item types the row is tagged with the item's name; for any
							// other type it is tagged with the property name.
							if (ViewEditor.SelectedItem.ItemType == "MCXParameter"
								|| ViewEditor.SelectedItem.ItemType == "MCXAlarm"
								|| ViewEditor.SelectedItem.ItemType == "MCXVirtualAI"
								|| ViewEditor.SelectedItem.ItemType == "Hotspot")
							{
								debugRow.Tag = ViewEditor.SelectedItem.Name;
							}
							else
							{
								debugRow.Tag = hp.Name;
							}
							grdDebugger.Rows.Add(debugRow);
						}
					}
				}

				// Runs only after every row has been added, and only when a single item is
				// selected.
				Debugger_SelectedItemChanged();
			}
		}

		/// <summary>
		/// Adds or removes one trailing "*" in the title to match Modified. Each step checks first,
		/// so repeated calls never stack markers, as in "C:\a.x*" turning into "C:\a.x" once saved.
		/// </summary>
		private void ViewEditor_Changed()
		{
			if (ViewEditor.Modified == true)
			{
				if (this.Text.EndsWith(@"*") == false)
				{
					this.Text += @"*";
				}
			}
			else
			{
				if (this.Text.EndsWith(@"*") == true)
				{
					this.Text = this.Text.Substring(0, this.Text.Length - 1);
				}
			}

		}

		/// <summary>
		/// The component list is rebuilt whenever the canvas reports a library change.
		/// </summary>
		private void ViewEditor_LibraryChanged()
		{
			UpdateComponentListView(lvComponents);
		}


		private void ViewEditor_MouseDown(object sender, MouseEventArgs e)
		{
		}

	}
}
