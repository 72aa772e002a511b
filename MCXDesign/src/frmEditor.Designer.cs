#pragma warning disable 1591

namespace MCXDesign
{

public partial class frmEditor : global::System.Windows.Forms.Form
{
	
	private void InitializeComponent()
	{
		this.components = new global::System.ComponentModel.Container();
		global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frmEditor));
		global::System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new global::System.Windows.Forms.DataGridViewCellStyle();
		global::System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new global::System.Windows.Forms.DataGridViewCellStyle();
		this.splitContainerMain = new global::System.Windows.Forms.SplitContainer();
		this.tabControlLeft = new global::System.Windows.Forms.TabControl();
		this.tabResourceBrowser = new global::System.Windows.Forms.TabPage();
		this.tvResourceBrowser = new global::System.Windows.Forms.TreeView();
		this.contextMenuVirtualFunctions = new global::System.Windows.Forms.ContextMenuStrip(this.components);
		this.toolStripMenuAddResource = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripInsertResource = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripEditResource = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripMenuRemoveResource = new global::System.Windows.Forms.ToolStripMenuItem();
		this.imgLstTree = new global::System.Windows.Forms.ImageList(this.components);
		this.tabComponents = new global::System.Windows.Forms.TabPage();
		this.lvComponents = new global::System.Windows.Forms.ListView();
		this.contextMenuComponents = new global::System.Windows.Forms.ContextMenuStrip(this.components);
		this.toolStripMenuComponentHelp = new global::System.Windows.Forms.ToolStripMenuItem();
		this.tabPrjBrowser = new global::System.Windows.Forms.TabPage();
		this.tvPrjBrowse = new global::System.Windows.Forms.TreeView();
		this.splitContainer2 = new global::System.Windows.Forms.SplitContainer();
		this.tabView = new global::System.Windows.Forms.TabControl();
		this.tabSystem = new global::System.Windows.Forms.TabPage();
		this.tabWire = new global::System.Windows.Forms.TabPage();
		this.tabViewLogic = new global::System.Windows.Forms.TabPage();
		this.ViewEditor = new global::MCXDesign.MCXBlocksEditor();
		this.tabUI = new global::System.Windows.Forms.TabPage();
		this.tabDoc = new global::System.Windows.Forms.TabPage();
		this.tabAppearance = new global::System.Windows.Forms.TabPage();
		this.grdDebugger = new global::System.Windows.Forms.DataGridView();
		this.dataGridViewTextBoxDebugName = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
		this.dataGridViewTextBoxDebugValue = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
		this.grdProperties = new global::System.Windows.Forms.DataGridView();
		this.colPropertyName = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
		this.colVisible = new global::System.Windows.Forms.DataGridViewCheckBoxColumn();
		this.colPropertyDescr = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
		this.colValue = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
		this.toolStrip1 = new global::System.Windows.Forms.ToolStrip();
		this.btnNew = new global::System.Windows.Forms.ToolStripButton();
		this.btnOpen = new global::System.Windows.Forms.ToolStripButton();
		this.btnSave = new global::System.Windows.Forms.ToolStripButton();
		this.btnPrint = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator5 = new global::System.Windows.Forms.ToolStripSeparator();
		this.btnCut = new global::System.Windows.Forms.ToolStripButton();
		this.btnCopy = new global::System.Windows.Forms.ToolStripButton();
		this.btnPaste = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator9 = new global::System.Windows.Forms.ToolStripSeparator();
		this.btnExitGroup = new global::System.Windows.Forms.ToolStripButton();
		this.btnZoomIn = new global::System.Windows.Forms.ToolStripButton();
		this.btnZoomOut = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator4 = new global::System.Windows.Forms.ToolStripSeparator();
		this.btnHelp = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator6 = new global::System.Windows.Forms.ToolStripSeparator();
		this.btnGenerateAndCompile = new global::System.Windows.Forms.ToolStripButton();
		this.btnDebugger = new global::System.Windows.Forms.ToolStripButton();
		this.btnStopDebugger = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator8 = new global::System.Windows.Forms.ToolStripSeparator();
		this.btnSearch = new global::System.Windows.Forms.ToolStripButton();
		this.btnSearchNext = new global::System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator10 = new global::System.Windows.Forms.ToolStripSeparator();
		this.toolStripContainer1 = new global::System.Windows.Forms.ToolStripContainer();
		this.statusStrip1 = new global::System.Windows.Forms.StatusStrip();
		this.lblStatus = new global::System.Windows.Forms.ToolStripStatusLabel();
		this.menuStrip1 = new global::System.Windows.Forms.MenuStrip();
		this.mnuFile = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuNew = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuOpen = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuOpenLastPrj = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuAddLibrary = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator11 = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuSave = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuSaveAs = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuPrint = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuPrintPreview = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator2 = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuExitGroup = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuQuit = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuEdit = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuUndo = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator3 = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuCut = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuCopy = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuPaste = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuView = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuZoomIn = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuZoomOut = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuZoomReset = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuShowHotspot = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuShowGrid = new global::System.Windows.Forms.ToolStripMenuItem();
		this.showNamedescriptionToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
		this.nameToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
		this.descriptionToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuHelp = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuGenericHelp = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuTest = new global::System.Windows.Forms.ToolStripMenuItem();
		this.toolStripSeparator7 = new global::System.Windows.Forms.ToolStripSeparator();
		this.mnuAbout = new global::System.Windows.Forms.ToolStripMenuItem();
		this.mnuTools = new global::System.Windows.Forms.ToolStripMenuItem();
		this.opzioniToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
		this.Tips = new global::System.Windows.Forms.ToolTip(this.components);
		this.timerDebugger = new global::System.Windows.Forms.Timer(this.components);
		this.imgLogo = new global::System.Windows.Forms.PictureBox();
		this.splitContainerMain.Panel1.SuspendLayout();
		this.splitContainerMain.Panel2.SuspendLayout();
		this.splitContainerMain.SuspendLayout();
		this.tabControlLeft.SuspendLayout();
		this.tabResourceBrowser.SuspendLayout();
		this.contextMenuVirtualFunctions.SuspendLayout();
		this.tabComponents.SuspendLayout();
		this.contextMenuComponents.SuspendLayout();
		this.tabPrjBrowser.SuspendLayout();
		this.splitContainer2.Panel1.SuspendLayout();
		this.splitContainer2.Panel2.SuspendLayout();
		this.splitContainer2.SuspendLayout();
		this.tabView.SuspendLayout();
		this.tabViewLogic.SuspendLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.grdDebugger)).BeginInit();
		((global::System.ComponentModel.ISupportInitialize)(this.grdProperties)).BeginInit();
		this.toolStrip1.SuspendLayout();
		this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
		this.toolStripContainer1.ContentPanel.SuspendLayout();
		this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
		this.toolStripContainer1.SuspendLayout();
		this.statusStrip1.SuspendLayout();
		this.menuStrip1.SuspendLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
		this.SuspendLayout();
		// 
		// splitContainerMain
		// 
		this.splitContainerMain.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.splitContainerMain.Location = new global::System.Drawing.Point(0, 0);
		this.splitContainerMain.Name = "splitContainerMain";
		// 
		// splitContainerMain.Panel1
		// 
		this.splitContainerMain.Panel1.Controls.Add(this.tabControlLeft);
		// 
		// splitContainerMain.Panel2
		// 
		this.splitContainerMain.Panel2.Controls.Add(this.splitContainer2);
		this.splitContainerMain.Size = new global::System.Drawing.Size(1264, 508);
		this.splitContainerMain.SplitterDistance = 230;
		this.splitContainerMain.SplitterWidth = 5;
		this.splitContainerMain.TabIndex = 11;
		// 
		// tabControlLeft
		// 
		this.tabControlLeft.Controls.Add(this.tabResourceBrowser);
		this.tabControlLeft.Controls.Add(this.tabComponents);
		this.tabControlLeft.Controls.Add(this.tabPrjBrowser);
		this.tabControlLeft.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.tabControlLeft.Location = new global::System.Drawing.Point(0, 0);
		this.tabControlLeft.Name = "tabControlLeft";
		this.tabControlLeft.SelectedIndex = 0;
		this.tabControlLeft.Size = new global::System.Drawing.Size(230, 508);
		this.tabControlLeft.TabIndex = 0;
		// 
		// tabResourceBrowser
		// 
		this.tabResourceBrowser.Controls.Add(this.tvResourceBrowser);
		this.tabResourceBrowser.Location = new global::System.Drawing.Point(4, 22);
		this.tabResourceBrowser.Name = "tabResourceBrowser";
		this.tabResourceBrowser.Padding = new global::System.Windows.Forms.Padding(3);
		this.tabResourceBrowser.Size = new global::System.Drawing.Size(222, 482);
		this.tabResourceBrowser.TabIndex = 0;
		this.tabResourceBrowser.Text = "Resources";
		this.tabResourceBrowser.UseVisualStyleBackColor = true;
		// 
		// tvResourceBrowser
		// 
		this.tvResourceBrowser.ContextMenuStrip = this.contextMenuVirtualFunctions;
		this.tvResourceBrowser.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.tvResourceBrowser.ImageIndex = 0;
		this.tvResourceBrowser.ImageList = this.imgLstTree;
		this.tvResourceBrowser.Location = new global::System.Drawing.Point(3, 3);
		this.tvResourceBrowser.Name = "tvResourceBrowser";
		this.tvResourceBrowser.SelectedImageIndex = 0;
		this.tvResourceBrowser.Size = new global::System.Drawing.Size(216, 476);
		this.tvResourceBrowser.TabIndex = 0;
		this.tvResourceBrowser.ItemDrag += new global::System.Windows.Forms.ItemDragEventHandler(this.tvPrjBrowser_ItemDrag);
		// 
		// contextMenuVirtualFunctions
		// 
		this.contextMenuVirtualFunctions.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuAddResource,
			this.toolStripInsertResource,
			this.toolStripEditResource,
			this.toolStripMenuRemoveResource});
		this.contextMenuVirtualFunctions.Name = "contextMenuVirtualResources";
		this.contextMenuVirtualFunctions.Size = new global::System.Drawing.Size(205, 92);
		// 
		// toolStripMenuAddResource
		// 
		this.toolStripMenuAddResource.Name = "toolStripMenuAddResource";
		this.toolStripMenuAddResource.Size = new global::System.Drawing.Size(204, 22);
		this.toolStripMenuAddResource.Text = "Add Virtual Function";
		this.toolStripMenuAddResource.Click += new global::System.EventHandler(this.toolStripMenuAddResource_Click);
		// 
		// toolStripInsertResource
		// 
		this.toolStripInsertResource.Name = "toolStripInsertResource";
		this.toolStripInsertResource.Size = new global::System.Drawing.Size(204, 22);
		this.toolStripInsertResource.Text = "Insert Virtual Function";
		this.toolStripInsertResource.Click += new global::System.EventHandler(this.toolStripInsertResource_Click);
		// 
		// toolStripEditResource
		// 
		this.toolStripEditResource.Name = "toolStripEditResource";
		this.toolStripEditResource.Size = new global::System.Drawing.Size(204, 22);
		this.toolStripEditResource.Text = "Edit Virtual Function";
		this.toolStripEditResource.Click += new global::System.EventHandler(this.toolStripEditResource_Click);
		// 
		// toolStripMenuRemoveResource
		// 
		this.toolStripMenuRemoveResource.Name = "toolStripMenuRemoveResource";
		this.toolStripMenuRemoveResource.Size = new global::System.Drawing.Size(204, 22);
		this.toolStripMenuRemoveResource.Text = "Remove Virtual Function";
		this.toolStripMenuRemoveResource.Click += new global::System.EventHandler(this.toolStripMenuRemoveResource_Click);
		// 
		// imgLstTree
		// 
		this.imgLstTree.ImageStream = (global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstTree.ImageStream"));
		this.imgLstTree.TransparentColor = global::System.Drawing.Color.Transparent;
		this.imgLstTree.Images.SetKeyName(0, "Mondo.ico");
		this.imgLstTree.Images.SetKeyName(1, "repair.ico");
		this.imgLstTree.Images.SetKeyName(2, "otheroptions.ico");
		this.imgLstTree.Images.SetKeyName(3, "ITDE - GD - Icona MCXShape 16x16.ico");
		this.imgLstTree.Images.SetKeyName(4, "MainMenuSphere.ico");
		this.imgLstTree.Images.SetKeyName(5, "MenuBlue.ico");
		this.imgLstTree.Images.SetKeyName(6, "ParamViolet.ico");
		this.imgLstTree.Images.SetKeyName(7, "Warning.png");
		this.imgLstTree.Images.SetKeyName(8, "EL_MSSM_Alarm01_16x16.png");
		this.imgLstTree.Images.SetKeyName(9, "EL_MSSM_Alarm02_16x16.png");
		this.imgLstTree.Images.SetKeyName(10, "EL_MSSM_I-O_16x16.png");
		this.imgLstTree.Images.SetKeyName(11, "EL_MSSM_AI_16x16.png");
		this.imgLstTree.Images.SetKeyName(12, "EL_MSSM_DI_16x16.png");
		this.imgLstTree.Images.SetKeyName(13, "EL_MSSM_AO_16x16.png");
		this.imgLstTree.Images.SetKeyName(14, "DO_16x16.png");
		this.imgLstTree.Images.SetKeyName(15, "EL_MSSM_AI02_16x16.png");
		this.imgLstTree.Images.SetKeyName(16, "EL_MSSM_DI02_16x16.png");
		this.imgLstTree.Images.SetKeyName(17, "EL_MSSM_AO02_16x16.png");
		this.imgLstTree.Images.SetKeyName(18, "EL_MSSM_DO02_16x16.png");
		this.imgLstTree.Images.SetKeyName(19, "EL_MSSM_Library_16x16.png");
		this.imgLstTree.Images.SetKeyName(20, "EL_MSSM_STRING_16x16.png");
		this.imgLstTree.Images.SetKeyName(21, "EL_MSSM_STRING2_16x16.png");
		// 
		// tabComponents
		// 
		this.tabComponents.Controls.Add(this.lvComponents);
		this.tabComponents.Location = new global::System.Drawing.Point(4, 22);
		this.tabComponents.Name = "tabComponents";
		this.tabComponents.Padding = new global::System.Windows.Forms.Padding(3);
		this.tabComponents.Size = new global::System.Drawing.Size(222, 482);
		this.tabComponents.TabIndex = 1;
		this.tabComponents.Text = "Components";
		this.tabComponents.UseVisualStyleBackColor = true;
		// 
		// lvComponents
		// 
		this.lvComponents.ContextMenuStrip = this.contextMenuComponents;
		this.lvComponents.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.lvComponents.GridLines = true;
		this.lvComponents.Location = new global::System.Drawing.Point(3, 3);
		this.lvComponents.Name = "lvComponents";
		this.lvComponents.Size = new global::System.Drawing.Size(216, 476);
		this.lvComponents.TabIndex = 0;
		this.lvComponents.UseCompatibleStateImageBehavior = false;
		this.lvComponents.ItemDrag += new global::System.Windows.Forms.ItemDragEventHandler(this.lvComponents_ItemDrag);
		// 
		// contextMenuComponents
		// 
		this.contextMenuComponents.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuComponentHelp});
		this.contextMenuComponents.Name = "contextMenuComponents";
		this.contextMenuComponents.Size = new global::System.Drawing.Size(119, 26);
		// 
		// toolStripMenuComponentHelp
		// 
		this.toolStripMenuComponentHelp.Name = "toolStripMenuComponentHelp";
		this.toolStripMenuComponentHelp.ShortcutKeys = global::System.Windows.Forms.Keys.F1;
		this.toolStripMenuComponentHelp.Size = new global::System.Drawing.Size(118, 22);
		this.toolStripMenuComponentHelp.Text = "Help";
		this.toolStripMenuComponentHelp.Click += new global::System.EventHandler(this.toolStripMenuComponentHelp_Click);
		// 
		// tabPrjBrowser
		// 
		this.tabPrjBrowser.Controls.Add(this.tvPrjBrowse);
		this.tabPrjBrowser.Location = new global::System.Drawing.Point(4, 22);
		this.tabPrjBrowser.Name = "tabPrjBrowser";
		this.tabPrjBrowser.Padding = new global::System.Windows.Forms.Padding(3);
		this.tabPrjBrowser.Size = new global::System.Drawing.Size(222, 482);
		this.tabPrjBrowser.TabIndex = 2;
		this.tabPrjBrowser.Text = "Project";
		this.tabPrjBrowser.UseVisualStyleBackColor = true;
		// 
		// tvPrjBrowse
		// 
		this.tvPrjBrowse.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.tvPrjBrowse.Location = new global::System.Drawing.Point(3, 3);
		this.tvPrjBrowse.Name = "tvPrjBrowse";
		this.tvPrjBrowse.Size = new global::System.Drawing.Size(216, 476);
		this.tvPrjBrowse.TabIndex = 0;
		// 
		// splitContainer2
		// 
		this.splitContainer2.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.splitContainer2.Location = new global::System.Drawing.Point(0, 0);
		this.splitContainer2.Name = "splitContainer2";
		// 
		// splitContainer2.Panel1
		// 
		this.splitContainer2.Panel1.Controls.Add(this.tabView);
		// 
		// splitContainer2.Panel2
		// 
		this.splitContainer2.Panel2.Controls.Add(this.grdDebugger);
		this.splitContainer2.Panel2.Controls.Add(this.grdProperties);
		this.splitContainer2.Size = new global::System.Drawing.Size(1029, 508);
		this.splitContainer2.SplitterDistance = 779;
		this.splitContainer2.SplitterWidth = 5;
		this.splitContainer2.TabIndex = 0;
		// 
		// tabView
		// 
		this.tabView.Controls.Add(this.tabSystem);
		this.tabView.Controls.Add(this.tabWire);
		this.tabView.Controls.Add(this.tabViewLogic);
		this.tabView.Controls.Add(this.tabUI);
		this.tabView.Controls.Add(this.tabDoc);
		this.tabView.Controls.Add(this.tabAppearance);
		this.tabView.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.tabView.Location = new global::System.Drawing.Point(0, 0);
		this.tabView.Name = "tabView";
		this.tabView.SelectedIndex = 0;
		this.tabView.Size = new global::System.Drawing.Size(779, 508);
		this.tabView.TabIndex = 0;
		this.tabView.SelectedIndexChanged += new global::System.EventHandler(this.tabView_SelectedIndexChanged);
		// 
		// tabSystem
		// 
		this.tabSystem.Location = new global::System.Drawing.Point(4, 22);
		this.tabSystem.Name = "tabSystem";
		this.tabSystem.Size = new global::System.Drawing.Size(771, 482);
		this.tabSystem.TabIndex = 1;
		this.tabSystem.Text = "System";
		this.tabSystem.UseVisualStyleBackColor = true;
		// 
		// tabWire
		// 
		this.tabWire.Location = new global::System.Drawing.Point(4, 22);
		this.tabWire.Name = "tabWire";
		this.tabWire.Size = new global::System.Drawing.Size(771, 482);
		this.tabWire.TabIndex = 2;
		this.tabWire.Text = "Electric wiring";
		this.tabWire.UseVisualStyleBackColor = true;
		// 
		// tabViewLogic
		// 
		this.tabViewLogic.Controls.Add(this.ViewEditor);
		this.tabViewLogic.Location = new global::System.Drawing.Point(4, 22);
		this.tabViewLogic.Name = "tabViewLogic";
		this.tabViewLogic.Size = new global::System.Drawing.Size(771, 482);
		this.tabViewLogic.TabIndex = 0;
		this.tabViewLogic.Text = "Logic";
		this.tabViewLogic.UseVisualStyleBackColor = true;
		// 
		// ViewEditor
		// 
		this.ViewEditor.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.ViewEditor.HotspotSize = 10;
		this.ViewEditor.LastMouseX = 0;
		this.ViewEditor.LastMouseY = 0;
		this.ViewEditor.Location = new global::System.Drawing.Point(0, 0);
		this.ViewEditor.Name = "ViewEditor";
		this.ViewEditor.Size = new global::System.Drawing.Size(771, 482);
		this.ViewEditor.TabIndex = 0;
		this.ViewEditor.DragDrop += new global::System.Windows.Forms.DragEventHandler(this.ViewEditor_DragDrop);
		this.ViewEditor.ItemAdded += new global::MCXDesign.MCXBlocksEditor.ItemAddedEvent(this.ViewEditor_ItemAdded);
		this.ViewEditor.SelectedItemChanged += new global::MCXDesign.MCXBlocksEditor.SelectedItemEvent(this.ViewEditor_SelectedItemChanged);
		this.ViewEditor.Enter += new global::System.EventHandler(this.ViewEditor_Enter);
		this.ViewEditor.LibraryChanged += new global::MCXDesign.MCXBlocksEditor.LibraryChangedEvent(this.ViewEditor_LibraryChanged);
		this.ViewEditor.Leave += new global::System.EventHandler(this.ViewEditor_Leave);
		this.ViewEditor.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.ViewEditor_MouseMove);
		this.ViewEditor.PropertyUpdated += new global::MCXDesign.MCXBlocksEditor.PropertyUpdatedEvent(this.ViewEditor_PropertyUpdated);
		this.ViewEditor.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.ViewEditor_MouseDown);
		this.ViewEditor.Changed += new global::MCXDesign.MCXBlocksEditor.ChangedEvent(this.ViewEditor_Changed);
		this.ViewEditor.FileDrop += new global::MCXDesign.MCXBlocksEditor.FileDropEvent(this.ViewEditor_FileDrop);
		this.ViewEditor.ItemRemoved += new global::MCXDesign.MCXBlocksEditor.ItemRemovedEvent(this.ViewEditor_ItemRemoved);
		// 
		// tabUI
		// 
		this.tabUI.Location = new global::System.Drawing.Point(4, 22);
		this.tabUI.Name = "tabUI";
		this.tabUI.Size = new global::System.Drawing.Size(771, 482);
		this.tabUI.TabIndex = 3;
		this.tabUI.Text = "User interface";
		this.tabUI.UseVisualStyleBackColor = true;
		// 
		// tabDoc
		// 
		this.tabDoc.Location = new global::System.Drawing.Point(4, 22);
		this.tabDoc.Name = "tabDoc";
		this.tabDoc.Size = new global::System.Drawing.Size(771, 482);
		this.tabDoc.TabIndex = 4;
		this.tabDoc.Text = "Documentation";
		this.tabDoc.UseVisualStyleBackColor = true;
		// 
		// tabAppearance
		// 
		this.tabAppearance.Location = new global::System.Drawing.Point(4, 22);
		this.tabAppearance.Name = "tabAppearance";
		this.tabAppearance.Padding = new global::System.Windows.Forms.Padding(3);
		this.tabAppearance.Size = new global::System.Drawing.Size(771, 482);
		this.tabAppearance.TabIndex = 5;
		this.tabAppearance.Text = "Appearance";
		this.tabAppearance.UseVisualStyleBackColor = true;
		// 
		// grdDebugger
		// 
		this.grdDebugger.AllowUserToAddRows = false;
		this.grdDebugger.AllowUserToDeleteRows = false;
		this.grdDebugger.AllowUserToResizeRows = false;
		dataGridViewCellStyle1.BackColor = global::System.Drawing.Color.LemonChiffon;
		this.grdDebugger.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
		this.grdDebugger.BackgroundColor = global::System.Drawing.Color.PaleGoldenrod;
		this.grdDebugger.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.grdDebugger.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
			this.dataGridViewTextBoxDebugName,
			this.dataGridViewTextBoxDebugValue});
		this.grdDebugger.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.grdDebugger.EditMode = global::System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.grdDebugger.Location = new global::System.Drawing.Point(0, 0);
		this.grdDebugger.MultiSelect = false;
		this.grdDebugger.Name = "grdDebugger";
		this.grdDebugger.ReadOnly = true;
		this.grdDebugger.RowHeadersVisible = false;
		dataGridViewCellStyle2.BackColor = global::System.Drawing.Color.LemonChiffon;
		this.grdDebugger.RowsDefaultCellStyle = dataGridViewCellStyle2;
		this.grdDebugger.ScrollBars = global::System.Windows.Forms.ScrollBars.Vertical;
		this.grdDebugger.Size = new global::System.Drawing.Size(245, 508);
		this.grdDebugger.TabIndex = 1;
		this.grdDebugger.Visible = false;
		// 
		// dataGridViewTextBoxDebugName
		// 
		this.dataGridViewTextBoxDebugName.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
		this.dataGridViewTextBoxDebugName.HeaderText = "Variable";
		this.dataGridViewTextBoxDebugName.Name = "dataGridViewTextBoxDebugName";
		this.dataGridViewTextBoxDebugName.ReadOnly = true;
		this.dataGridViewTextBoxDebugName.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
		this.dataGridViewTextBoxDebugName.Width = 60;
		// 
		// dataGridViewTextBoxDebugValue
		// 
		this.dataGridViewTextBoxDebugValue.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.dataGridViewTextBoxDebugValue.HeaderText = "Value";
		this.dataGridViewTextBoxDebugValue.Name = "dataGridViewTextBoxDebugValue";
		this.dataGridViewTextBoxDebugValue.ReadOnly = true;
		this.dataGridViewTextBoxDebugValue.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
		// 
		// grdProperties
		// 
		this.grdProperties.AllowUserToAddRows = false;
		this.grdProperties.AllowUserToDeleteRows = false;
		this.grdProperties.AllowUserToResizeRows = false;
		this.grdProperties.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		this.grdProperties.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
			this.colPropertyName,
			this.colVisible,
			this.colPropertyDescr,
			this.colValue});
		this.grdProperties.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.grdProperties.EditMode = global::System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
		this.grdProperties.Location = new global::System.Drawing.Point(0, 0);
		this.grdProperties.MultiSelect = false;
		this.grdProperties.Name = "grdProperties";
		this.grdProperties.RowHeadersVisible = false;
		this.grdProperties.ScrollBars = global::System.Windows.Forms.ScrollBars.Vertical;
		this.grdProperties.Size = new global::System.Drawing.Size(245, 508);
		this.grdProperties.TabIndex = 0;
		this.grdProperties.CellValueChanged += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.grdProperties_CellValueChanged);
		this.grdProperties.PreviewKeyDown += new global::System.Windows.Forms.PreviewKeyDownEventHandler(this.grdProperties_PreviewKeyDown);
		this.grdProperties.CellClick += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.grdProperties_CellClick);
		this.grdProperties.DataError += new global::System.Windows.Forms.DataGridViewDataErrorEventHandler(this.grdProperties_DataError);
		this.grdProperties.CellEnter += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.grdProperties_CellEnter);
		// 
		// colPropertyName
		// 
		this.colPropertyName.Frozen = true;
		this.colPropertyName.HeaderText = "PropertyName";
		this.colPropertyName.Name = "colPropertyName";
		this.colPropertyName.ReadOnly = true;
		this.colPropertyName.Visible = false;
		// 
		// colVisible
		// 
		this.colVisible.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
		this.colVisible.HeaderText = "";
		this.colVisible.Name = "colVisible";
		this.colVisible.Resizable = global::System.Windows.Forms.DataGridViewTriState.False;
		this.colVisible.Visible = false;
		// 
		// colPropertyDescr
		// 
		this.colPropertyDescr.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
		this.colPropertyDescr.HeaderText = "Property";
		this.colPropertyDescr.Name = "colPropertyDescr";
		this.colPropertyDescr.ReadOnly = true;
		this.colPropertyDescr.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
		this.colPropertyDescr.Width = 62;
		// 
		// colValue
		// 
		this.colValue.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		this.colValue.HeaderText = "Value";
		this.colValue.Name = "colValue";
		this.colValue.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
		// 
		// toolStrip1
		// 
		this.toolStrip1.Dock = global::System.Windows.Forms.DockStyle.None;
		this.toolStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.btnNew,
			this.btnOpen,
			this.btnSave,
			this.btnPrint,
			this.toolStripSeparator5,
			this.btnCut,
			this.btnCopy,
			this.btnPaste,
			this.toolStripSeparator9,
			this.btnExitGroup,
			this.btnZoomIn,
			this.btnZoomOut,
			this.toolStripSeparator4,
			this.btnHelp,
			this.toolStripSeparator6,
			this.btnGenerateAndCompile,
			this.btnDebugger,
			this.btnStopDebugger,
			this.toolStripSeparator8,
			this.btnSearch,
			this.btnSearchNext,
			this.toolStripSeparator10});
		this.toolStrip1.Location = new global::System.Drawing.Point(3, 24);
		this.toolStrip1.Name = "toolStrip1";
		this.toolStrip1.Size = new global::System.Drawing.Size(393, 25);
		this.toolStrip1.TabIndex = 12;
		this.toolStrip1.Text = "toolStrip1";
		// 
		// btnNew
		// 
		this.btnNew.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnNew.Image = (global::System.Drawing.Image)(resources.GetObject("btnNew.Image"));
		this.btnNew.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnNew.Name = "btnNew";
		this.btnNew.Size = new global::System.Drawing.Size(23, 22);
		this.btnNew.Text = "&New Project";
		this.btnNew.Click += new global::System.EventHandler(this.mnuNew_Click);
		// 
		// btnOpen
		// 
		this.btnOpen.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnOpen.Image = (global::System.Drawing.Image)(resources.GetObject("btnOpen.Image"));
		this.btnOpen.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnOpen.Name = "btnOpen";
		this.btnOpen.Size = new global::System.Drawing.Size(23, 22);
		this.btnOpen.Text = "&Open Project";
		this.btnOpen.Click += new global::System.EventHandler(this.mnuOpen_Click);
		// 
		// btnSave
		// 
		this.btnSave.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnSave.Image = (global::System.Drawing.Image)(resources.GetObject("btnSave.Image"));
		this.btnSave.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnSave.Name = "btnSave";
		this.btnSave.Size = new global::System.Drawing.Size(23, 22);
		this.btnSave.Text = "&Save Project";
		this.btnSave.Click += new global::System.EventHandler(this.mnuSave_Click);
		// 
		// btnPrint
		// 
		this.btnPrint.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnPrint.Image = (global::System.Drawing.Image)(resources.GetObject("btnPrint.Image"));
		this.btnPrint.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnPrint.Name = "btnPrint";
		this.btnPrint.Size = new global::System.Drawing.Size(23, 22);
		this.btnPrint.Text = "&Print";
		this.btnPrint.Click += new global::System.EventHandler(this.mnuPrint_Click);
		// 
		// toolStripSeparator5
		// 
		this.toolStripSeparator5.Name = "toolStripSeparator5";
		this.toolStripSeparator5.Size = new global::System.Drawing.Size(6, 25);
		// 
		// btnCut
		// 
		this.btnCut.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnCut.Image = (global::System.Drawing.Image)(resources.GetObject("btnCut.Image"));
		this.btnCut.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnCut.Name = "btnCut";
		this.btnCut.Size = new global::System.Drawing.Size(23, 22);
		this.btnCut.Text = "&Cut";
		this.btnCut.Click += new global::System.EventHandler(this.mnuCut_Click);
		// 
		// btnCopy
		// 
		this.btnCopy.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnCopy.Image = (global::System.Drawing.Image)(resources.GetObject("btnCopy.Image"));
		this.btnCopy.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnCopy.Name = "btnCopy";
		this.btnCopy.Size = new global::System.Drawing.Size(23, 22);
		this.btnCopy.Text = "&Copy";
		this.btnCopy.Click += new global::System.EventHandler(this.mnuCopy_Click);
		// 
		// btnPaste
		// 
		this.btnPaste.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnPaste.Image = (global::System.Drawing.Image)(resources.GetObject("btnPaste.Image"));
		this.btnPaste.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnPaste.Name = "btnPaste";
		this.btnPaste.Size = new global::System.Drawing.Size(23, 22);
		this.btnPaste.Text = "&Paste";
		this.btnPaste.Click += new global::System.EventHandler(this.mnuPaste_Click);
		// 
		// toolStripSeparator9
		// 
		this.toolStripSeparator9.Name = "toolStripSeparator9";
		this.toolStripSeparator9.Size = new global::System.Drawing.Size(6, 25);
		// 
		// btnExitGroup
		// 
		this.btnExitGroup.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnExitGroup.Image = global::MCXDesign.Properties.Resources.EL_MSSM_Close1;
		this.btnExitGroup.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnExitGroup.Name = "btnExitGroup";
		this.btnExitGroup.Size = new global::System.Drawing.Size(23, 22);
		this.btnExitGroup.Text = "Exit group";
		this.btnExitGroup.Visible = false;
		this.btnExitGroup.Click += new global::System.EventHandler(this.mnuExitGroup_Click);
		// 
		// btnZoomIn
		// 
		this.btnZoomIn.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnZoomIn.Image = global::MCXDesign.Properties.Resources.EL_MSSM_ZoomIn;
		this.btnZoomIn.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnZoomIn.Name = "btnZoomIn";
		this.btnZoomIn.Size = new global::System.Drawing.Size(23, 22);
		this.btnZoomIn.Text = "Zoom in";
		this.btnZoomIn.Click += new global::System.EventHandler(this.mnuZoomIn_Click);
		// 
		// btnZoomOut
		// 
		this.btnZoomOut.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnZoomOut.Image = global::MCXDesign.Properties.Resources.EL_MSSM_ZoomOut;
		this.btnZoomOut.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnZoomOut.Name = "btnZoomOut";
		this.btnZoomOut.Size = new global::System.Drawing.Size(23, 22);
		this.btnZoomOut.Text = "Zoom Out";
		this.btnZoomOut.Click += new global::System.EventHandler(this.mnuZoomOut_Click);
		// 
		// toolStripSeparator4
		// 
		this.toolStripSeparator4.Name = "toolStripSeparator4";
		this.toolStripSeparator4.Size = new global::System.Drawing.Size(6, 25);
		// 
		// btnHelp
		// 
		this.btnHelp.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnHelp.Image = (global::System.Drawing.Image)(resources.GetObject("btnHelp.Image"));
		this.btnHelp.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnHelp.Name = "btnHelp";
		this.btnHelp.Size = new global::System.Drawing.Size(23, 22);
		this.btnHelp.Text = "Help";
		this.btnHelp.Click += new global::System.EventHandler(this.mnuGenericHelp_Click);
		// 
		// toolStripSeparator6
		// 
		this.toolStripSeparator6.Name = "toolStripSeparator6";
		this.toolStripSeparator6.Size = new global::System.Drawing.Size(6, 25);
		// 
		// btnGenerateAndCompile
		// 
		this.btnGenerateAndCompile.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnGenerateAndCompile.Image = (global::System.Drawing.Image)(resources.GetObject("btnGenerateAndCompile.Image"));
		this.btnGenerateAndCompile.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnGenerateAndCompile.Name = "btnGenerateAndCompile";
		this.btnGenerateAndCompile.Size = new global::System.Drawing.Size(23, 22);
		this.btnGenerateAndCompile.Text = "Save And Compile";
		this.btnGenerateAndCompile.ToolTipText = "Save And Compile";
		this.btnGenerateAndCompile.Click += new global::System.EventHandler(this.btnGenerateAndCompile_Click);
		// 
		// btnDebugger
		// 
		this.btnDebugger.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnDebugger.Image = (global::System.Drawing.Image)(resources.GetObject("btnDebugger.Image"));
		this.btnDebugger.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnDebugger.Name = "btnDebugger";
		this.btnDebugger.Size = new global::System.Drawing.Size(23, 22);
		this.btnDebugger.Text = "Start Debug";
		this.btnDebugger.ToolTipText = "Start Debug";
		this.btnDebugger.Click += new global::System.EventHandler(this.btnDebugger_Click);
		// 
		// btnStopDebugger
		// 
		this.btnStopDebugger.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnStopDebugger.Enabled = false;
		this.btnStopDebugger.Image = (global::System.Drawing.Image)(resources.GetObject("btnStopDebugger.Image"));
		this.btnStopDebugger.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnStopDebugger.Name = "btnStopDebugger";
		this.btnStopDebugger.Size = new global::System.Drawing.Size(23, 22);
		this.btnStopDebugger.Text = "Stop Debug";
		this.btnStopDebugger.Click += new global::System.EventHandler(this.btnStopDebugger_Click);
		// 
		// toolStripSeparator8
		// 
		this.toolStripSeparator8.Name = "toolStripSeparator8";
		this.toolStripSeparator8.Size = new global::System.Drawing.Size(6, 25);
		// 
		// btnSearch
		// 
		this.btnSearch.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnSearch.Image = (global::System.Drawing.Image)(resources.GetObject("btnSearch.Image"));
		this.btnSearch.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnSearch.Name = "btnSearch";
		this.btnSearch.Size = new global::System.Drawing.Size(23, 22);
		this.btnSearch.Text = "Search";
		this.btnSearch.Click += new global::System.EventHandler(this.btnSearch_Click);
		// 
		// btnSearchNext
		// 
		this.btnSearchNext.DisplayStyle = global::System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.btnSearchNext.Image = (global::System.Drawing.Image)(resources.GetObject("btnSearchNext.Image"));
		this.btnSearchNext.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.btnSearchNext.Name = "btnSearchNext";
		this.btnSearchNext.Size = new global::System.Drawing.Size(23, 22);
		this.btnSearchNext.Text = "Search Next";
		this.btnSearchNext.Click += new global::System.EventHandler(this.btnSearchNext_Click);
		// 
		// toolStripSeparator10
		// 
		this.toolStripSeparator10.Name = "toolStripSeparator10";
		this.toolStripSeparator10.Size = new global::System.Drawing.Size(6, 25);
		// 
		// toolStripContainer1
		// 
		// 
		// toolStripContainer1.BottomToolStripPanel
		// 
		this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
		// 
		// toolStripContainer1.ContentPanel
		// 
		this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainerMain);
		this.toolStripContainer1.ContentPanel.Size = new global::System.Drawing.Size(1264, 508);
		this.toolStripContainer1.Dock = global::System.Windows.Forms.DockStyle.Fill;
		this.toolStripContainer1.Location = new global::System.Drawing.Point(0, 0);
		this.toolStripContainer1.Name = "toolStripContainer1";
		this.toolStripContainer1.Size = new global::System.Drawing.Size(1264, 579);
		this.toolStripContainer1.TabIndex = 13;
		this.toolStripContainer1.Text = "toolStripContainer1";
		// 
		// toolStripContainer1.TopToolStripPanel
		// 
		this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
		this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
		// 
		// statusStrip1
		// 
		this.statusStrip1.Dock = global::System.Windows.Forms.DockStyle.None;
		this.statusStrip1.Font = new global::System.Drawing.Font("Verdana", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.statusStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.lblStatus});
		this.statusStrip1.Location = new global::System.Drawing.Point(0, 0);
		this.statusStrip1.Name = "statusStrip1";
		this.statusStrip1.Size = new global::System.Drawing.Size(1264, 22);
		this.statusStrip1.TabIndex = 11;
		this.statusStrip1.Text = "statusStrip1";
		// 
		// lblStatus
		// 
		this.lblStatus.Name = "lblStatus";
		this.lblStatus.Size = new global::System.Drawing.Size(0, 17);
		this.lblStatus.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// menuStrip1
		// 
		this.menuStrip1.Dock = global::System.Windows.Forms.DockStyle.None;
		this.menuStrip1.Font = new global::System.Drawing.Font("Verdana", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.menuStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.mnuFile,
			this.mnuEdit,
			this.mnuView,
			this.mnuHelp,
			this.mnuTools});
		this.menuStrip1.Location = new global::System.Drawing.Point(0, 0);
		this.menuStrip1.Name = "menuStrip1";
		this.menuStrip1.Size = new global::System.Drawing.Size(1264, 24);
		this.menuStrip1.TabIndex = 13;
		this.menuStrip1.Text = "menuStrip1";
		// 
		// mnuFile
		// 
		this.mnuFile.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.mnuNew,
			this.mnuOpen,
			this.mnuOpenLastPrj,
			this.toolStripSeparator,
			this.mnuAddLibrary,
			this.toolStripSeparator11,
			this.mnuSave,
			this.mnuSaveAs,
			this.toolStripSeparator1,
			this.mnuPrint,
			this.mnuPrintPreview,
			this.toolStripSeparator2,
			this.mnuExitGroup,
			this.mnuQuit});
		this.mnuFile.Name = "mnuFile";
		this.mnuFile.Size = new global::System.Drawing.Size(38, 20);
		this.mnuFile.Text = "&File";
		this.mnuFile.DropDownOpened += new global::System.EventHandler(this.mnuFile_DropDownOpened);
		// 
		// mnuNew
		// 
		this.mnuNew.Image = (global::System.Drawing.Image)(resources.GetObject("mnuNew.Image"));
		this.mnuNew.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuNew.Name = "mnuNew";
		this.mnuNew.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.N)));
		this.mnuNew.Size = new global::System.Drawing.Size(192, 22);
		this.mnuNew.Text = "&New";
		this.mnuNew.Click += new global::System.EventHandler(this.mnuNew_Click);
		// 
		// mnuOpen
		// 
		this.mnuOpen.Image = (global::System.Drawing.Image)(resources.GetObject("mnuOpen.Image"));
		this.mnuOpen.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuOpen.Name = "mnuOpen";
		this.mnuOpen.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.O)));
		this.mnuOpen.Size = new global::System.Drawing.Size(192, 22);
		this.mnuOpen.Text = "&Open...";
		this.mnuOpen.Click += new global::System.EventHandler(this.mnuOpen_Click);
		// 
		// mnuOpenLastPrj
		// 
		this.mnuOpenLastPrj.Name = "mnuOpenLastPrj";
		this.mnuOpenLastPrj.ShortcutKeys = global::System.Windows.Forms.Keys.F5;
		this.mnuOpenLastPrj.Size = new global::System.Drawing.Size(192, 22);
		this.mnuOpenLastPrj.Text = "Open last project";
		this.mnuOpenLastPrj.Visible = false;
		this.mnuOpenLastPrj.Click += new global::System.EventHandler(this.mnuOpenLastPrj_Click);
		// 
		// toolStripSeparator
		// 
		this.toolStripSeparator.Name = "toolStripSeparator";
		this.toolStripSeparator.Size = new global::System.Drawing.Size(189, 6);
		// 
		// mnuAddLibrary
		// 
		this.mnuAddLibrary.Name = "mnuAddLibrary";
		this.mnuAddLibrary.Size = new global::System.Drawing.Size(192, 22);
		this.mnuAddLibrary.Text = "Add Library...";
		this.mnuAddLibrary.Click += new global::System.EventHandler(this.mnuAddLibrary_Click);
		// 
		// toolStripSeparator11
		// 
		this.toolStripSeparator11.Name = "toolStripSeparator11";
		this.toolStripSeparator11.Size = new global::System.Drawing.Size(189, 6);
		// 
		// mnuSave
		// 
		this.mnuSave.Image = (global::System.Drawing.Image)(resources.GetObject("mnuSave.Image"));
		this.mnuSave.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuSave.Name = "mnuSave";
		this.mnuSave.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.S)));
		this.mnuSave.Size = new global::System.Drawing.Size(192, 22);
		this.mnuSave.Text = "&Save";
		this.mnuSave.Click += new global::System.EventHandler(this.mnuSave_Click);
		// 
		// mnuSaveAs
		// 
		this.mnuSaveAs.Name = "mnuSaveAs";
		this.mnuSaveAs.Size = new global::System.Drawing.Size(192, 22);
		this.mnuSaveAs.Text = "Save &as...";
		this.mnuSaveAs.Visible = false;
		this.mnuSaveAs.Click += new global::System.EventHandler(this.mnuSaveAs_Click);
		// 
		// toolStripSeparator1
		// 
		this.toolStripSeparator1.Name = "toolStripSeparator1";
		this.toolStripSeparator1.Size = new global::System.Drawing.Size(189, 6);
		// 
		// mnuPrint
		// 
		this.mnuPrint.Image = (global::System.Drawing.Image)(resources.GetObject("mnuPrint.Image"));
		this.mnuPrint.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuPrint.Name = "mnuPrint";
		this.mnuPrint.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.P)));
		this.mnuPrint.Size = new global::System.Drawing.Size(192, 22);
		this.mnuPrint.Text = "&Print...";
		this.mnuPrint.Click += new global::System.EventHandler(this.mnuPrint_Click);
		// 
		// mnuPrintPreview
		// 
		this.mnuPrintPreview.Image = (global::System.Drawing.Image)(resources.GetObject("mnuPrintPreview.Image"));
		this.mnuPrintPreview.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuPrintPreview.Name = "mnuPrintPreview";
		this.mnuPrintPreview.Size = new global::System.Drawing.Size(192, 22);
		this.mnuPrintPreview.Text = "Print pre&view";
		this.mnuPrintPreview.Click += new global::System.EventHandler(this.mnuPrintPreview_Click);
		// 
		// toolStripSeparator2
		// 
		this.toolStripSeparator2.Name = "toolStripSeparator2";
		this.toolStripSeparator2.Size = new global::System.Drawing.Size(189, 6);
		// 
		// mnuExitGroup
		// 
		this.mnuExitGroup.Image = global::MCXDesign.Properties.Resources.EL_MSSM_Close;
		this.mnuExitGroup.Name = "mnuExitGroup";
		this.mnuExitGroup.Size = new global::System.Drawing.Size(192, 22);
		this.mnuExitGroup.Text = "Close group";
		this.mnuExitGroup.Click += new global::System.EventHandler(this.mnuExitGroup_Click);
		// 
		// mnuQuit
		// 
		this.mnuQuit.Name = "mnuQuit";
		this.mnuQuit.Size = new global::System.Drawing.Size(192, 22);
		this.mnuQuit.Text = "&Exit";
		this.mnuQuit.Click += new global::System.EventHandler(this.mnuQuit_Click);
		// 
		// mnuEdit
		// 
		this.mnuEdit.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.mnuUndo,
			this.toolStripSeparator3,
			this.mnuCut,
			this.mnuCopy,
			this.mnuPaste});
		this.mnuEdit.Name = "mnuEdit";
		this.mnuEdit.Size = new global::System.Drawing.Size(40, 20);
		this.mnuEdit.Text = "&Edit";
		// 
		// mnuUndo
		// 
		this.mnuUndo.Name = "mnuUndo";
		this.mnuUndo.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.Z)));
		this.mnuUndo.Size = new global::System.Drawing.Size(159, 22);
		this.mnuUndo.Text = "Undo";
		this.mnuUndo.Click += new global::System.EventHandler(this.mnuUndo_Click);
		// 
		// toolStripSeparator3
		// 
		this.toolStripSeparator3.Name = "toolStripSeparator3";
		this.toolStripSeparator3.Size = new global::System.Drawing.Size(156, 6);
		// 
		// mnuCut
		// 
		this.mnuCut.Image = (global::System.Drawing.Image)(resources.GetObject("mnuCut.Image"));
		this.mnuCut.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuCut.Name = "mnuCut";
		this.mnuCut.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.X)));
		this.mnuCut.Size = new global::System.Drawing.Size(159, 22);
		this.mnuCut.Text = "&Cut";
		this.mnuCut.Click += new global::System.EventHandler(this.mnuCut_Click);
		// 
		// mnuCopy
		// 
		this.mnuCopy.Image = (global::System.Drawing.Image)(resources.GetObject("mnuCopy.Image"));
		this.mnuCopy.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuCopy.Name = "mnuCopy";
		this.mnuCopy.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.C)));
		this.mnuCopy.Size = new global::System.Drawing.Size(159, 22);
		this.mnuCopy.Text = "&Copy";
		this.mnuCopy.Click += new global::System.EventHandler(this.mnuCopy_Click);
		// 
		// mnuPaste
		// 
		this.mnuPaste.Image = (global::System.Drawing.Image)(resources.GetObject("mnuPaste.Image"));
		this.mnuPaste.ImageTransparentColor = global::System.Drawing.Color.Magenta;
		this.mnuPaste.Name = "mnuPaste";
		this.mnuPaste.ShortcutKeys = ((global::System.Windows.Forms.Keys)((global::System.Windows.Forms.Keys.Control | global::System.Windows.Forms.Keys.V)));
		this.mnuPaste.Size = new global::System.Drawing.Size(159, 22);
		this.mnuPaste.Text = "&Paste";
		this.mnuPaste.Click += new global::System.EventHandler(this.mnuPaste_Click);
		// 
		// mnuView
		// 
		this.mnuView.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.mnuZoomIn,
			this.mnuZoomOut,
			this.mnuZoomReset,
			this.mnuShowHotspot,
			this.mnuShowGrid,
			this.showNamedescriptionToolStripMenuItem});
		this.mnuView.Name = "mnuView";
		this.mnuView.Size = new global::System.Drawing.Size(46, 20);
		this.mnuView.Text = "View";
		// 
		// mnuZoomIn
		// 
		this.mnuZoomIn.Image = global::MCXDesign.Properties.Resources.EL_MSSM_ZoomIn;
		this.mnuZoomIn.Name = "mnuZoomIn";
		this.mnuZoomIn.Size = new global::System.Drawing.Size(208, 22);
		this.mnuZoomIn.Text = "Zoom In";
		this.mnuZoomIn.Click += new global::System.EventHandler(this.mnuZoomIn_Click);
		// 
		// mnuZoomOut
		// 
		this.mnuZoomOut.Image = global::MCXDesign.Properties.Resources.EL_MSSM_ZoomOut;
		this.mnuZoomOut.Name = "mnuZoomOut";
		this.mnuZoomOut.Size = new global::System.Drawing.Size(208, 22);
		this.mnuZoomOut.Text = "Zoom Out";
		this.mnuZoomOut.Click += new global::System.EventHandler(this.mnuZoomOut_Click);
		// 
		// mnuZoomReset
		// 
		this.mnuZoomReset.Name = "mnuZoomReset";
		this.mnuZoomReset.Size = new global::System.Drawing.Size(208, 22);
		this.mnuZoomReset.Text = "Zoom 1:1";
		this.mnuZoomReset.Click += new global::System.EventHandler(this.mnuZoomReset_Click);
		// 
		// mnuShowHotspot
		// 
		this.mnuShowHotspot.Name = "mnuShowHotspot";
		this.mnuShowHotspot.Size = new global::System.Drawing.Size(208, 22);
		this.mnuShowHotspot.Text = "Show hotspot";
		this.mnuShowHotspot.Click += new global::System.EventHandler(this.mnuShowHotspot_Click);
		// 
		// mnuShowGrid
		// 
		this.mnuShowGrid.Checked = true;
		this.mnuShowGrid.CheckState = global::System.Windows.Forms.CheckState.Checked;
		this.mnuShowGrid.Name = "mnuShowGrid";
		this.mnuShowGrid.Size = new global::System.Drawing.Size(208, 22);
		this.mnuShowGrid.Text = "Show grid";
		this.mnuShowGrid.Click += new global::System.EventHandler(this.mnuShowGrid_Click);
		// 
		// showNamedescriptionToolStripMenuItem
		// 
		this.showNamedescriptionToolStripMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.nameToolStripMenuItem,
			this.descriptionToolStripMenuItem});
		this.showNamedescriptionToolStripMenuItem.Name = "showNamedescriptionToolStripMenuItem";
		this.showNamedescriptionToolStripMenuItem.Size = new global::System.Drawing.Size(208, 22);
		this.showNamedescriptionToolStripMenuItem.Text = "Show name/description";
		this.showNamedescriptionToolStripMenuItem.Visible = false;
		// 
		// nameToolStripMenuItem
		// 
		this.nameToolStripMenuItem.Name = "nameToolStripMenuItem";
		this.nameToolStripMenuItem.Size = new global::System.Drawing.Size(138, 22);
		this.nameToolStripMenuItem.Text = "Name";
		// 
		// descriptionToolStripMenuItem
		// 
		this.descriptionToolStripMenuItem.Name = "descriptionToolStripMenuItem";
		this.descriptionToolStripMenuItem.Size = new global::System.Drawing.Size(138, 22);
		this.descriptionToolStripMenuItem.Text = "Description";
		// 
		// mnuHelp
		// 
		this.mnuHelp.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.mnuGenericHelp,
			this.mnuTest,
			this.toolStripSeparator7,
			this.mnuAbout});
		this.mnuHelp.Name = "mnuHelp";
		this.mnuHelp.Size = new global::System.Drawing.Size(25, 20);
		this.mnuHelp.Text = "&?";
		// 
		// mnuGenericHelp
		// 
		this.mnuGenericHelp.Image = global::MCXDesign.Properties.Resources.icoHelp;
		this.mnuGenericHelp.Name = "mnuGenericHelp";
		this.mnuGenericHelp.ShortcutKeys = global::System.Windows.Forms.Keys.F1;
		this.mnuGenericHelp.Size = new global::System.Drawing.Size(119, 22);
		this.mnuGenericHelp.Text = "&Help";
		this.mnuGenericHelp.Click += new global::System.EventHandler(this.mnuGenericHelp_Click);
		// 
		// mnuTest
		// 
		this.mnuTest.Name = "mnuTest";
		this.mnuTest.Size = new global::System.Drawing.Size(119, 22);
		this.mnuTest.Text = "Test";
		this.mnuTest.Visible = false;
		this.mnuTest.Click += new global::System.EventHandler(this.mnuTest_Click);
		// 
		// toolStripSeparator7
		// 
		this.toolStripSeparator7.Name = "toolStripSeparator7";
		this.toolStripSeparator7.Size = new global::System.Drawing.Size(116, 6);
		this.toolStripSeparator7.Visible = false;
		// 
		// mnuAbout
		// 
		this.mnuAbout.Image = global::MCXDesign.Properties.Resources.INFO;
		this.mnuAbout.Name = "mnuAbout";
		this.mnuAbout.Size = new global::System.Drawing.Size(119, 22);
		this.mnuAbout.Text = "About";
		this.mnuAbout.Click += new global::System.EventHandler(this.mnuAbout_Click);
		// 
		// mnuTools
		// 
		this.mnuTools.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
			this.opzioniToolStripMenuItem});
		this.mnuTools.Name = "mnuTools";
		this.mnuTools.Size = new global::System.Drawing.Size(49, 20);
		this.mnuTools.Text = "&Tools";
		this.mnuTools.Visible = false;
		// 
		// opzioniToolStripMenuItem
		// 
		this.opzioniToolStripMenuItem.Name = "opzioniToolStripMenuItem";
		this.opzioniToolStripMenuItem.Size = new global::System.Drawing.Size(117, 22);
		this.opzioniToolStripMenuItem.Text = "&Options";
		// 
		// timerDebugger
		// 
		this.timerDebugger.Interval = 1000;
		this.timerDebugger.Tick += new global::System.EventHandler(this.timerDebugger_Tick);
		// 
		// imgLogo
		// 
		this.imgLogo.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
		this.imgLogo.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
		this.imgLogo.Cursor = global::System.Windows.Forms.Cursors.Hand;
		this.imgLogo.Image = global::MCXDesign.Properties.Resources.LogoDorrevia;
		this.imgLogo.Location = new global::System.Drawing.Point(1223, 3);
		this.imgLogo.Name = "imgLogo";
		this.imgLogo.Size = new global::System.Drawing.Size(95, 43);
		this.imgLogo.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		this.imgLogo.TabIndex = 12;
		this.imgLogo.TabStop = false;
		this.imgLogo.Click += new global::System.EventHandler(this.imgLogo_Click);
		// 
		// frmEditor
		// 
		this.AutoScaleDimensions = new global::System.Drawing.SizeF(7F, 13F);
		this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new global::System.Drawing.Size(1264, 579);
		this.Controls.Add(this.imgLogo);
		this.Controls.Add(this.toolStripContainer1);
		this.Font = new global::System.Drawing.Font("Verdana", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MainMenuStrip = this.menuStrip1;
		this.Name = "frmEditor";
		this.Text = "MCXDesign";
		this.Load += new global::System.EventHandler(this.frmEditor_Load);
		this.Activated += new global::System.EventHandler(this.frmEditor_Activated);
		this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(this.frmEditor_FormClosing);
		this.splitContainerMain.Panel1.ResumeLayout(false);
		this.splitContainerMain.Panel2.ResumeLayout(false);
		this.splitContainerMain.ResumeLayout(false);
		this.tabControlLeft.ResumeLayout(false);
		this.tabResourceBrowser.ResumeLayout(false);
		this.contextMenuVirtualFunctions.ResumeLayout(false);
		this.tabComponents.ResumeLayout(false);
		this.contextMenuComponents.ResumeLayout(false);
		this.tabPrjBrowser.ResumeLayout(false);
		this.splitContainer2.Panel1.ResumeLayout(false);
		this.splitContainer2.Panel2.ResumeLayout(false);
		this.splitContainer2.ResumeLayout(false);
		this.tabView.ResumeLayout(false);
		this.tabViewLogic.ResumeLayout(false);
		((global::System.ComponentModel.ISupportInitialize)(this.grdDebugger)).EndInit();
		((global::System.ComponentModel.ISupportInitialize)(this.grdProperties)).EndInit();
		this.toolStrip1.ResumeLayout(false);
		this.toolStrip1.PerformLayout();
		this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
		this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
		this.toolStripContainer1.ContentPanel.ResumeLayout(false);
		this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
		this.toolStripContainer1.TopToolStripPanel.PerformLayout();
		this.toolStripContainer1.ResumeLayout(false);
		this.toolStripContainer1.PerformLayout();
		this.statusStrip1.ResumeLayout(false);
		this.statusStrip1.PerformLayout();
		this.menuStrip1.ResumeLayout(false);
		this.menuStrip1.PerformLayout();
		((global::System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	
}
}
