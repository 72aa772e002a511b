/*
 * Handles the editor canvas's mouse, focus, drag-drop and item add/remove events, the nested
 * editing of components, the property grid, and the File menu commands. Component editing is a
 * stack: EnterEditGroup pushes a TEditGroupHistoryInfo onto EditGroupHistory and loads the
 * component's inner logic into ViewEditor, and ExitEditGroup pops it, syncs hotspots and restores
 * the outer view, undo manager and position. While a component is open, ItemAdded and ItemRemoved
 * mirror hotspots between its inner logic and its outer graphic. Property edits flow through three
 * grid handlers: CellEnter decides read-only state, CellClick runs checkbox, color and file
 * pickers, and both CellClick and direct edits end in CellValueChanged, which converts the value
 * and calls ViewEditor.SetPropertyValue. New and Open ask QueryOnDischarge first and abandon when
 * it returns true, then go through LoadProject.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using MCXShape;

namespace MCXDesign
{
	public partial class frmEditor : System.Windows.Forms.Form
	{
		//
		// MouseMove handlers
		//

		private void ViewEditor_MouseMove(object sender, MouseEventArgs e)
		{
			// The status bar always starts with the cursor coordinates; the name of any item under
			// the cursor is appended further down.
			lblStatus.Text = e.X + "," + e.Y;
			
			// A left double-click on a selected item other than the page itself opens it: a
			// library item replaces the whole project, while a component is entered for nested
			// editing.
			if (ViewEditor.SelectedItem != null && e.Clicks == 2 && e.Button == MouseButtons.Left) {
				if (ViewEditor.SelectedItem != ViewEditor.ProjectView) {
					if (ViewEditor.SelectedItem is GraphicItem_Library) {
						if (QueryOnDischarge()) {
							return;
						}
						// The base path and LibraryFile are joined by plain concatenation, so any
						// path separator between them must come from one of the two strings.
						LoadProject(ViewEditor.ProjectBasePath+((GraphicItem_Library)ViewEditor.SelectedItem).LibraryFile);
					}
					else if (ViewEditor.SelectedItem is GraphicItem_Component) {
						EnterEditGroup((GraphicItem_Component)ViewEditor.SelectedItem);
					}
				}
			}
			
			// Hover tips are shown only while no mouse button is held, so during a drag the status
			// shows just the coordinates.
			if (e.Button != MouseButtons.None)
				return;
			
			//
			// Get item at specified coordinates
			//
			GraphicItem selectedItem = ViewEditor.FindItem(e.X, e.Y);
			//
			// Show status bar tip
			//
			if (selectedItem != null) {
				// A hotspot's tip is prefixed with the selected item's name, giving text such as
				// "120,45 : Block1.In1".
				if (selectedItem is Hotspot && ViewEditor.SelectedItem != null) {
					lblStatus.Text += " : " + ViewEditor.SelectedItem.Name + "." + selectedItem.Name;
				}
				else {
					lblStatus.Text += " : " + selectedItem.Name;
				}
			}
      
		}

		/// <summary>
		/// Copy, Cut and Paste are enabled only while the canvas has focus; Leave turns them off
		/// again.
		/// </summary>
		private void ViewEditor_Enter(object sender, EventArgs e)
		{
			mnuCopy.Enabled = true;
			mnuCut.Enabled = true;
	    mnuPaste.Enabled = true;
		}

		private void ViewEditor_Leave(object sender, EventArgs e)
		{
			mnuCopy.Enabled = false;
			mnuCut.Enabled = false;
	    mnuPaste.Enabled = false;
		}

		//------------------------------------------------------------------------------
		// Name: ViewEditor_DragDrop()
		// Description: Event called on drop OBJECT WITH IT VARIABLE REFERENCES (BLOCK_TREE_CLASS)
		//------------------------------------------------------------------------------
		private void ViewEditor_DragDrop(object sender, DragEventArgs e)
		{
			// Two kinds of drop are handled: tree nodes whose Tag holds a resource object, which
			// create a reference item here, and list view items whose Tag holds an item type
			// string, which are only checked against per-page limits.
			if (e.Data.GetDataPresent(typeof(System.Windows.Forms.TreeNode))) {
				System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode) e.Data.GetData(typeof(System.Windows.Forms.TreeNode));
				
				// Tree nodes carrying any other kind of Tag create nothing, but the view is still
				// refreshed below.
				if ((node.Tag is MCXShape.DigitalIOConfig ||
				     node.Tag is MCXShape.AnalogInputConfig ||
				     node.Tag is MCXShape.AnalogOutputConfig ||
				     node.Tag is MCXShape.Parameter ||
				     node.Tag is MCXShape.Alarm ||
				     node.Tag is MCXShape.IOFunction ||
				     node.Tag is MCXShape.DescriptionStructure )) {
					// The node's Name becomes the new item's name and is checked against the
					// current page first, so a resource can appear at most once on a page.
					string name = node.Name;
          
					// A page named "UI" refuses every resource reference.
					if (ViewEditor.ProjectView.Name == "UI") {
						MessageBox.Show("You can not insert this item into this context!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
					} else if (ViewEditor.ProjectView.FindItemByName(name) != null) {
						MessageBox.Show("You can not insert this item: it is already present on the page!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
					} else {
						GraphicItem_VarRef refItem = null;
						// DigitalIOConfig is split by the parent node's name; a DigitalIOConfig
						// under any other parent matches no branch, leaves refItem null and ends
						// in the warning below.
						if ((node.Tag is MCXShape.DigitalIOConfig)
						    && (node.Parent.Name == "DigitalOutputs")) {
							// Node text containing a space is taken to mean the output is already
							// used by a function, and the drop is refused.
							if (node.Text.IndexOf(" ") >= 0) {
								MessageBox.Show("This output is already assigned to a function, you cannot reuse it!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
							} else {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem("MCXDigitalOutput");
							}
						} else if ((node.Tag is MCXShape.AnalogOutputConfig)) {
							if (node.Text.IndexOf(" ") >= 0) {
								MessageBox.Show("This output is already assigned to a function, you cannot reuse it!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}  else {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem("MCXAnalogOutput");
							}
						} else if ((node.Tag is MCXShape.DigitalIOConfig)
						           && (node.Parent.Name == "DigitalInputs")) {
							// Each branch passes an item type string to CreateItem and casts the
							// result, so every type named here must create a GraphicItem_VarRef.
							refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
							 "MCXDigitalInput");
						} else if (node.Tag is MCXShape.AnalogInputConfig) {
							refItem =
							 (GraphicItem_VarRef) ViewEditor.CreateItem(
							  "MCXAnalogInput");
						} else if (node.Tag is MCXShape.Parameter) {
							refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
							 "MCXParameter");
						} else if (node.Tag is MCXShape.Alarm) {
							refItem =
							 (GraphicItem_VarRef) ViewEditor.CreateItem("MCXAlarm");
						} else if (node.Tag is MCXShape.IOFunction &&
						           node.Parent.Name == "DigitalOutputs") {
							// A digital output function becomes MCXVirtualDO only on the logic
							// tab, on a page that is not a screen element, and for a user virtual
							// function; in every other case the _APP variant is created.
							if (this.tabView.SelectedTab == this.tabViewLogic &&
							    !IsScreenElement(ViewEditor.Project.ProjectView.Name) &&
							    IsUserVirtualFunction(name)) {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
								 "MCXVirtualDO");
							} else {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
								 "MCXVirtualDO_APP");
							}
						} else if (node.Tag is MCXShape.IOFunction &&
						           node.Parent.Name == "AnalogOutputs") {
							if (this.tabView.SelectedTab == this.tabViewLogic &&
							    !IsScreenElement(ViewEditor.Project.ProjectView.Name) &&
							    IsUserVirtualFunction(name)) {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
								 "MCXVirtualAO");
							} else {
								refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
								 "MCXVirtualAO_APP");
							}
						} else if (node.Tag is MCXShape.IOFunction &&
						           node.Parent.Name == "DigitalInputs") {
							// Virtual inputs have no _APP variant and no tab or page condition.
							refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
							 "MCXVirtualDI");
						} else if (node.Tag is MCXShape.IOFunction &&
						           node.Parent.Name == "AnalogInputs") {
							refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
							 "MCXVirtualAI");
						} else if (node.Tag is MCXShape.DescriptionStructure) {
							refItem = (GraphicItem_VarRef) ViewEditor.CreateItem(
							 "MCXString");
						}
						// The new item keeps the node's Tag object itself as its Resource, the
						// node Name as its name and the node Text as its description.
						if (refItem != null) {
							refItem.Resource = node.Tag;
							refItem.Name = name;
							refItem.Description = node.Text;
						} else {
							MessageBox.Show("You can not insert this item into this context!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
				// Refresh and the selection update run after every tree-node drop, including
				// refused ones.
				ViewEditor.Refresh();
				ViewEditor_SelectedItemChanged();
				
				e.Data.SetData(new Object());
			} else if (e.Data.GetDataPresent(typeof(System.Windows.Forms.ListViewItem))) {
				// In this branch a display, a board, an expansion or a SkipBox is each limited to
				// one per page; a violation sets Effect to None and returns, and otherwise nothing
				// more happens here.
				ListViewItem item = (ListViewItem) e.Data.GetData(typeof(ListViewItem));
				string objectType = (string) item.Tag;
				if(Utils.IsMcxDisplayElement(objectType))
				{
					// FindIndex returns the first matching index or -1, so any value of 0 or more
					// means such an element already exists on the page.
					int displayCount = ViewEditor.ProjectView.SubGraphic.FindIndex(delegate(GraphicItem itemg) { return Utils.IsMcxDisplayElement(itemg.ItemType); });
					if(displayCount >= 0)
					{
						MessageBox.Show("You can not insert this item: it is already present on the page!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Effect = DragDropEffects.None;
						return;
					}
				}
				else if(Utils.IsMcxBoardElement(objectType))
				{
					int boardCount = ViewEditor.ProjectView.SubGraphic.FindIndex(delegate(GraphicItem itemg) { return Utils.IsMcxBoardElement(itemg.ItemType); });
					if( boardCount >= 0)
					{
						MessageBox.Show("You can not insert this element: a MCX BOARD is already present on the page!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Effect = DragDropEffects.None;
						return;
					}
				}
				else if(Utils.IsMcxExpansionElement(objectType))
				{
					int expansionCount = ViewEditor.ProjectView.SubGraphic.FindIndex(delegate(GraphicItem itemg) { return Utils.IsMcxExpansionElement(itemg.ItemType); });
					if( expansionCount >= 0)
					{
						MessageBox.Show("You can not insert this element: a MCX EXPANSION is already present on the page!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
						e.Effect = DragDropEffects.None;
						return;
					}
				}				
				else if(objectType == "SkipBox" && ViewEditor.ProjectView.FindFirstItemByItemType(objectType) != null)
				{
					MessageBox.Show("You can not insert this element: a SkipBox Brick is already present on the Box!", "Attention please!",	MessageBoxButtons.OK, MessageBoxIcon.Warning);
					e.Effect = DragDropEffects.None;
					return;
				}
			}
		}
		/// <summary>
		/// While a component is open, a hotspot added on one tab is cloned into the other graphic:
		/// on the logic tab into the component's outer SubGraphic, on the appearance tab into its
		/// InnerLogic.
		/// </summary>
		private void ViewEditor_ItemAdded(GraphicItem item)
		{
			if (IsInEditGroup && item is Hotspot) {
				GraphicItem i = item.Clone();
				if (this.tabView.SelectedTab == this.tabViewLogic) {
					ViewEditorComponent.SubGraphic.Add(i);
				} else if (this.tabView.SelectedTab == this.tabAppearance) {
					 ViewEditorComponent.InnerLogic.SubGraphic.Add(i);
				}
			} else if (IsInEditGroup && this.tabView.SelectedTab == this.tabAppearance &&
			           ViewEditorComponent.Appearance == (int)TComponentAppearance.Automatic) {
				ViewEditorComponent.Appearance = (int)TComponentAppearance.Manual;
				MessageBox.Show("Appearance flag set to manual", "Component edit");
			}

			// On the top-level page a hotspot change refreshes the project browser data through
			// UpdatePrjBrowserFromMCXS.
			if (!IsInEditGroup && item is Hotspot) {
				UpdatePrjBrowserFromMCXS();
			}
		}

		/// <summary>
		/// Mirror of ViewEditor_ItemAdded: a removed hotspot is removed by name from the other
		/// graphic of the open component, and the same Automatic-to-Manual switch applies.
		/// </summary>
		private void ViewEditor_ItemRemoved(GraphicItem item)
		{
			if (IsInEditGroup && item is Hotspot) {
				if (this.tabView.SelectedTab == this.tabViewLogic) {
				 ViewEditorComponent.RemoveItem(ViewEditorComponent.FindItemByName(item.Name));
				} else if (this.tabView.SelectedTab == this.tabAppearance) {
				 ViewEditorComponent.InnerLogic.RemoveItem(ViewEditorComponent.InnerLogic.FindItemByName(item.Name));
			  }
			} else if (IsInEditGroup && this.tabView.SelectedTab == tabAppearance &&
			           ViewEditorComponent.Appearance == (int)TComponentAppearance.Automatic) {
				ViewEditorComponent.Appearance = (int)TComponentAppearance.Manual;
				MessageBox.Show("Appearance flag set to manual", "Component edit");
			}

			if (!IsInEditGroup && item is Hotspot) {
				UpdatePrjBrowserFromMCXS();
			}
		}

		/// <summary>
		/// Each entered component pushes one history entry, so Count is the nesting depth and zero
		/// means the top-level page.
		/// </summary>
		public bool IsInEditGroup {
			get {
				return EditGroupHistory.Count > 0;
			}
		}
		public void EnterEditGroup(GraphicItem_Component group)
		{
			// An open execution-order form is closed before the view changes underneath it;
			// ExitEditGroup does the same.
			if (ViewEditor.formExOrder != null) {
				ViewEditor.formExOrder.Close();
			}
			// The offset is kept in one pair of fields rather than in the history entry, so each
			// exit restores the offset saved by the latest entry.
			saveEnterGroupX = ViewEditor.Xoffset;
			saveEnterGroupY = ViewEditor.Yoffset;

			ViewEditorComponent = group;
			ViewEditor.SelectItem(null);
			ViewEditor.SetViewOffset(0,0);
      
			// The entry holds everything ExitEditGroup needs to return: the outer view, the
			// component, its outer position and the outer undo manager.
			TEditGroupHistoryInfo i = new TEditGroupHistoryInfo ();
			i.OuterView = ViewEditor.ProjectView;
			i.EditorComponent = ViewEditorComponent;
			i.x = group.x;
			i.y = group.y;
			i.UndoManager = ViewEditor.UndoManager;
			EditGroupHistory.Add(i);
			
			// The component is moved to the origin while it is edited; its outer position comes
			// back from the history entry on exit.
			group.x = 0;
			group.y = 0;
			// A fresh undo manager keeps undo inside the component apart from the outer page's
			// steps; the saved one is put back on exit.
			ViewEditor.UndoManager = new TUndoManager();
			// The inner logic takes the component's name here and ExitEditGroup copies it back, so
			// renaming the inner view renames the component.
			group.InnerLogic.Name = ViewEditorComponent.Name;
			ViewEditor.LoadGraphic(group.InnerLogic);
			// Only the first level hides the Wire and UI tabs and shows the exit button; deeper
			// levels leave the tabs as they are.
			if (EditGroupHistory.Count == 1) {
				this.tabView.SelectedTab = this.tabViewLogic;
				tabView.TabPages.Remove(tabWire);
				tabView.TabPages.Remove(tabUI);
				btnExitGroup.Visible = true;
			}
			UpdateComponentListView(lvComponents);
		}
		public void ExitEditGroup()
		{
			// At the top level there is nothing to exit, so the call does nothing.
			if (EditGroupHistory.Count < 1) {
				return;
			}
			if (ViewEditor.formExOrder != null) {
				ViewEditor.formExOrder.Close();
			}
			GraphicItem it;
			Hotspot innerItem;
			Hotspot outerItem;
			// Hotspots are kept in step across the component boundary on exit: each inner hotspot
			// whose name has no match on the component's outer graphic gets a new outer copy, and
			// a matched copy takes the inner direction and type, which a wire may have set.
			foreach (GraphicItem item in ViewEditorComponent.InnerLogic.SubGraphic) {
				it = item;
				if (it is Hotspot) {
					innerItem = (Hotspot) it;
					GraphicItem found = ViewEditorComponent.FindItemByName(innerItem.Name);
					if (found == null) {
						outerItem = new Hotspot(innerItem);
						ViewEditorComponent.AddItem(outerItem);
					} else if (found is Hotspot matched) {
						matched.Input = innerItem.Input;
						matched.Output = innerItem.Output;
						matched.DataType = innerItem.DataType;
					}
				}
			}
			// Second pass: an outer hotspot with no same-named inner hotspot is removed, and i is
			// stepped back so the element that moves into slot i is not skipped.
			for (int i = 0; i < ViewEditorComponent.SubGraphic.Count; i++) {
				if (ViewEditorComponent.SubGraphic[i] is Hotspot &&
				    ViewEditorComponent.InnerLogic.FindItemByName(
				     ViewEditorComponent.SubGraphic[i].Name) == null) {
					ViewEditorComponent.RemoveItem(ViewEditorComponent.SubGraphic[i]);
					i--;
				}
			}
			ViewEditorComponent.Name = ViewEditorComponent.InnerLogic.Name;

			// Only Automatic components are reshaped; the selected item and the component are then
			// linked to the project again.
			if (ViewEditorComponent.Appearance == (int)TComponentAppearance.Automatic) {
				Reshape.AutoShape(ViewEditorComponent);

				if (ViewEditor.SelectedItem != null) {
					ViewEditor.SelectedItem.Link(ViewEditor.Project);
				}
				ViewEditorComponent.Link(ViewEditor.Project);
			}

			// The entry is popped before IsInEditGroup is tested below, so that test reflects the
			// remaining depth.
			TEditGroupHistoryInfo info = EditGroupHistory[EditGroupHistory.Count - 1];
			EditGroupHistory.RemoveAt(EditGroupHistory.Count - 1);
			ViewEditorComponent.x = info.x;
			ViewEditorComponent.y = info.y;
			ViewEditor.LoadGraphic(info.OuterView);
			ViewEditor.UndoManager = info.UndoManager;

			ViewEditor.SetViewOffset(saveEnterGroupX,saveEnterGroupY);

			// Back at the top level, the saved Wire tab returns at the first position and the UI
			// tab at the end, and the UI tab is selected when the selected item is named "UI".
			if (!IsInEditGroup) {
				tabView.TabPages.Insert(0,save_tabWire);
				tabView.TabPages.Add(save_tabUI);
				if (ViewEditor.SelectedItem.Name == "UI") {
					this.tabView.SelectedTab = this.tabUI;
				} else {
					this.tabView.SelectedTab = this.tabViewLogic;
				}
				btnExitGroup.Visible = false;
			}
			ViewEditor.SelectItem(ViewEditorComponent.Parent);
			// The current component becomes that of the enclosing level, read from the new top of
			// the history, or null at the top level.
			if (IsInEditGroup) {
				ViewEditorComponent = EditGroupHistory[EditGroupHistory.Count - 1].EditorComponent;
			} else {
				ViewEditorComponent = null;
			}
			UpdateComponentListView(lvComponents);
		}

		//
		// grdProperties event handlers
		//

		private void grdProperties_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			// Header cells report row -1 and are ignored.
			if (e.RowIndex < 0) {
				return;
			}
			
			// With nothing selected, the grid shows and edits the page's own properties.
			GraphicItem item = ViewEditor.SelectedItem;
			if (item == null) {
				item = ViewEditor.ProjectView;
			}
			// Column 0 holds the property name, column 2 a marker text and column 3 the value;
			// each rule below locks column 3 and returns, and only when none matches is the cell
			// made writable.
			DataGridViewRow row = grdProperties.Rows[e.RowIndex];
			string name = (string) row.Cells[0].Value;

			// The names of the "TMyApp" and "UI" items can never be edited.
			if((item.Name == "TMyApp" || item.Name == "UI") && name == "Name")
			{
				//read only
				row.Cells[3].ReadOnly = true;
				return;
			}
			if (name == "Type") {
				row.Cells[3].ReadOnly = true;
				return;
			}
			
			if (row.Cells[2].Value.ToString().Contains("[O]")) {
				//Cell come dal padre: deve rimanere read-only
				row.Cells[3].ReadOnly = true;
				return;
			}

			// For project resources only the value is editable; Name and Description are locked.
			if (Utils.IsProjectResource(item.ItemType))
			{
				//only value can be changed!
				if (name == "Name" || name == "Description")
				{
					row.Cells[3].ReadOnly = true;
					return;
				}
			}
			if( item.ItemType == "Frame" ) {
				//For frame item the name property is still read-only
				if (name == "Name") {
					//read only
					row.Cells[3].ReadOnly = true;
					return;
				}
			}
			if( item.ItemType == "Screen" ) {
				//For screen item the name property is still read-only
				if (name == "Name") {
					//read only
					row.Cells[3].ReadOnly = true;
					return;
				}
			}
			// An item with no type has its Name locked whenever the fourth project view holds a
			// Screen.
			if(item.ItemType == null || item.ItemType == string.Empty)
			{
				if( IsSpecifiedUIComponent("Screen") ) {
					if (name == "Name") {
						//read only
						row.Cells[3].ReadOnly = true;
						return;
					}
				}
			}
			// Board elements allow only Name and Description to change, the reverse of the project
			// resource rule.
			if(Utils.IsMcxBoardElement(item.ItemType))
			{
				if(name != "Name" && name != "Description")
				{
					row.Cells[3].ReadOnly = true;
					return;
				}
			}
			if(Utils.IsInputOutputElement(item.ItemType))
			{
				if(name == "Name")
				{
					//read only
					row.Cells[3].ReadOnly = true;
					return;
				}
			}
			
      row.Cells[3].ReadOnly = false;
      
		}
		private bool IsSpecifiedUIComponent(string sComponentType)
		{
			// Fewer than four project views means no match; otherwise only view index 3 is
			// searched for an item of the given type.
			if(this.ViewEditor.Project.Project.Views.Count >= 4) {
				if(this.ViewEditor.Project.Project.Views[3].SubGraphic.FindIndex( delegate(GraphicItem item) { return item.ItemType == sComponentType; }) >= 0) {
					return true;
				}
			}
			return false;
		}
		private void grdProperties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// While ClearingGrids is set, value changes are ignored.
			if (e.RowIndex < 0 || ClearingGrids) {
				return;
			}

			GraphicItem item = ViewEditor.SelectedItem;
			if (item == null) {
				item = ViewEditor.ProjectView;
			}
			DataGridViewRow row = grdProperties.Rows[e.RowIndex];
			string name = (string) row.Cells[0].Value;
			object val = row.Cells[3].Value;
			// Font size text is stored as a number: SMALL gives 1, NORMAL gives 8, LARGE gives 16,
			// and any other text is passed on unchanged.
			if (row.Cells[3] is DataGridViewComboBoxCell && name == "FontSize") {
				string font = (string)val;
				if (font == "SMALL") {
					val = 1;
				} else if (font == "NORMAL") {
					val = 8;
				} else if (font == "LARGE") {
					val = 16;
				}
			} else if (row.Cells[3] is DataGridViewComboBoxCell && name != "DataType") {
				// Other combo entries of the form "N=label" store N, so "3=High" gives 3; entries
				// without "=" store their position in the list, while DataType keeps its text.
				int i = ((string) val).IndexOf("=");
				if (i >= 0) {
					val = Int32.Parse(((string) val).Substring(0,i));
				} else {
					val = ((DataGridViewComboBoxCell) row.Cells[3]).Items.IndexOf(val);
				}
			}
			else if (name == "NumberOfCharacters") {
				float fontScale = 1;
				object fontSize = ViewEditor.SelectedItem.GetPropertyValue("FontSize");
				if((float)fontSize == 1) fontScale = 8;
				else if((float)fontSize > 1 && (float)fontSize < 16) fontScale = 12;
				else if((float)fontSize >= 16) fontScale = 24;
				else fontScale = 12;
				val = (int)( (int)val * fontScale );
			}
			else if (row.Cells[3] is DataGridViewCheckBoxCell) {
				val = (bool)row.Cells[3].Value;
			}
			else if( (string) row.Cells[3].Tag == "color") {
				val = row.Cells[3].Style.BackColor.ToArgb();
			}
			else if( row.Cells[3].Value is int && val is string ) {
				val = int.Parse( (string)val );
			}
			
			// The value is written before the follow-up steps below, which read it back or
			// overwrite it.
			this.ViewEditor.SetPropertyValue(item,name,val);
			
			if (item != null) {
				// For analog inputs DECIMALS is clamped to 0..2, with unreadable text giving 0, so
				// "5" becomes "2"; MINIMUM and MAXIMUM are then reformatted with that many
				// decimals.
				if( Utils.IsAnalogInputElement ( item.ItemType) ) { 
					if( name == "DECIMALS" ) {
						
						byte d;
						if(!byte.TryParse((string)val, out d)) d = 0;
						if( d < 0 ) d = 0;
						else if( d > 2 ) d = 2;
						
						this.ViewEditor.SetPropertyValue(item,name,d.ToString() );
						
						string minimumValueString = (string)this.ViewEditor.GetPropertyValue(item,"MINIMUM");
						minimumValueString = Utils.FormatRealValue(minimumValueString, d);
						this.ViewEditor.SetPropertyValue(item, "MINIMUM", minimumValueString);
						
						string maximumValueString = (string)this.ViewEditor.GetPropertyValue(item,"MAXIMUM");
						maximumValueString = Utils.FormatRealValue(maximumValueString, d);
						this.ViewEditor.SetPropertyValue(item, "MAXIMUM", maximumValueString);	
					}
					else if(name == "MINIMUM" || name == "MAXIMUM") {
						// A MINIMUM or MAXIMUM edit is reformatted with the stored DECIMALS count,
						// 0 when that text cannot be read as a byte.
						string decimalsString = (string)this.ViewEditor.GetPropertyValue(item,"DECIMALS");
						byte ad;
						if(!byte.TryParse(decimalsString, out ad)) ad = 0;
						val = Utils.FormatRealValue((string)val, ad);
						this.ViewEditor.SetPropertyValue(item,name,val);
					}
				}
				
				// Renaming a display element renames the page to the same name.
				if(Utils.IsMcxDisplayElement(item.ItemType))
				{
					this.ViewEditor.ProjectView.Name = item.Name;
				}
			}
			
			ViewEditor.Refresh();
		}
    
		private void grdProperties_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Only value cells in column 3 react, and only while an item is selected.
			if (e.RowIndex < 0 || e.ColumnIndex != 3 || ViewEditor.SelectedItem == null) {
				return;
			}
			DataGridViewRow row = grdProperties.Rows[e.RowIndex];
				
			if (row.Cells[3].Value is bool) {
				// The checkbox is toggled by hand from its value, as Mono's grid keeps no edited
				// value for it, and then pushed through the same change handler.
				row.Cells[3].Value = !((bool) row.Cells[3].Value);
				grdProperties_CellValueChanged(sender, e);
			} else if ("color" == (string) row.Cells[3].Tag) {
				ColorDialog colorDialog = new ColorDialog();
				row.Cells[3].Selected = false;
				row.Selected = false;
				colorDialog.Color = row.Cells[3].Style.BackColor;
			  colorDialog.AnyColor = true;
				colorDialog.FullOpen = true;
				colorDialog.ShowDialog();
				row.Cells[3].Style.BackColor = colorDialog.Color;
				grdProperties_CellValueChanged(sender, e);
			} else if ("image" == (string) row.Cells[3].Tag) {
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.DefaultExt = "jpg";
				openFileDialog.Filter = "Image files|*.jpg;*.gif;*.bmp;*.png|All files (*.*)|*.*";
				openFileDialog.Title = "Select image";
				openFileDialog.InitialDirectory = ViewEditor.ProjectBasePath;
				DialogResult res = openFileDialog.ShowDialog();
				if (res == DialogResult.OK) {
					// Only files inside the project folder are accepted and they are stored
					// relative to it, so base "C:\Prj\" and "C:\Prj\img\a.png" give "img\a.png".
					if (openFileDialog.FileName.StartsWith(ViewEditor.ProjectBasePath)) {
						row.Cells[3].Value = openFileDialog.FileName.Substring(ViewEditor.ProjectBasePath.Length);
					} else {
						MessageBox.Show("Image must be inside project directory", "Image selection");
					}
				}
				// The change handler runs even when the dialog is cancelled or the file is
				// refused, writing back the cell's current value.
				grdProperties_CellValueChanged(sender, e);
				return;
			} else if (((string) row.Cells[3].Tag).IndexOf("*") >= 0) {
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = (string)row.Cells[3].Tag + "|All files (*.*)|*.*";
				openFileDialog.Title = "Select file";
				openFileDialog.InitialDirectory = ViewEditor.ProjectBasePath;
				DialogResult res = openFileDialog.ShowDialog();
				if (res == DialogResult.OK) {
					if (openFileDialog.FileName.StartsWith(ViewEditor.ProjectBasePath)) {
						row.Cells[3].Value = openFileDialog.FileName.Substring(ViewEditor.ProjectBasePath.Length);
					} else {
						MessageBox.Show("File must be inside project directory", "File selection");
					}
				}
				grdProperties_CellValueChanged(sender, e);
			}
		}

		private void grdProperties_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handling DataError replaces the grid's default error dialog with this short message.
			MessageBox.Show("Invalid data", "Data validation");
		}

		private void grdProperties_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Only "delete" is enabled
			if (e.KeyCode == Keys.Delete && e.Modifiers == 0) {
				if (grdProperties.CurrentCell == null)
					return;
				GraphicItem item = ViewEditor.SelectedItem;
				if (item == null) {
					item = ViewEditor.ProjectView;
				}
				DataGridViewRow row = grdProperties.Rows[grdProperties.CurrentCell.RowIndex];
				string name = (string) row.Cells[0].Value;
				// Delete resets the property to null only for combo or checkbox values, or when
				// the current cell is in column 2.
				if (row.Cells[3] is DataGridViewComboBoxCell ||
				    row.Cells[3] is DataGridViewCheckBoxCell ||
				    grdProperties.CurrentCell.ColumnIndex == 2) {
					ViewEditor.SetPropertyValue(item,name,null);
					ViewEditor.Refresh();
				}
			}
		}

		private void mnuTest_Click(object sender, EventArgs e)
		{
		}

		//
		// menu file event handlers
		//

		private void mnuNew_Click(object sender, EventArgs e)
		{
			if (QueryOnDischarge()) {
				return;
			}
			// A bare default file name gives the dialog a path to take its directory from when no
			// project was used before.
			if (Program.GlobalConfig.LastPrj == "") {
				Program.GlobalConfig.LastPrj = "MyProject.mcxb";
			}
			frmNewProject newProject = new frmNewProject(Path.GetDirectoryName(Program.GlobalConfig.LastPrj));
			DialogResult res = newProject.ShowDialog(this);
			if(res == System.Windows.Forms.DialogResult.OK)
			{
				byte projectType = newProject.NewProjectType;
				string newProjectName = newProject.NewProjectName;
				string newProjectParentPath = newProject.NewProjectParentPath;
				string templateFolder = newProject.TemplateFolderPath;

				// An application project copies the template's Template folder into parent\name,
				// then renames its MCXApp project and .mcxs files to the new name by copying and
				// deleting, so name "Oven" gives "Oven" plus ProjectFileExt and "Oven.mcxs".
				if(projectType == ProjectType.Application) //create mcxbox project
				{
					string newProjectPath = newProjectParentPath + "\\" + newProjectName;
					
					CurrentFile = new FileInfo(newProjectPath + "\\" + newProjectName + TProjectManager.ProjectFileExt);
				    this.Cursor = Cursors.WaitCursor;
				    
					CopyDirectory(templateFolder + "\\Template", newProjectPath, true);
					
					Program.GlobalConfig.LastPrj = newProjectPath + "\\" + CurrentFile.Name;
				    // The project type is read back from the new file with
				    // CheckIfProjectIsLibrary, not taken from the dialog choice.
				    if (Utils.CheckIfProjectIsLibrary(Program.GlobalConfig.LastPrj))
				    {
				      Program.GlobalConfig.ProjectType = ProjectType.Library;
				    }
				    else
				    {
				      Program.GlobalConfig.ProjectType = ProjectType.Application;
				    }
				    this.Text = Program.GlobalConfig.LastPrj;
       				File.Copy(newProjectPath + "\\MCXApp" + TProjectManager.ProjectFileExt, Program.GlobalConfig.LastPrj, true);
       				System.Threading.Thread.Sleep(500);
       				File.Delete(newProjectPath + "\\MCXApp" + TProjectManager.ProjectFileExt);
       				System.Threading.Thread.Sleep(500);
       				File.Copy(newProjectPath + "\\MCXApp.mcxs", newProjectPath + "\\" + newProjectName + ".mcxs", true);
       				System.Threading.Thread.Sleep(500);
       				File.Delete(newProjectPath + "\\MCXApp.mcxs");
       				System.Threading.Thread.Sleep(500);
				}
				else if(projectType == ProjectType.Library) //create library project
				{
					// A library project only gets its folder, created when missing, and a copy of
					// the template's EmptyLibrary file under the new name.
					string newProjectPath = newProjectParentPath + "\\" + newProjectName;
					
DirectoryInfo d_info = new DirectoryInfo(newProjectPath);
					if (!d_info.Exists) {
					  d_info.Create();
					}
					
					CurrentFile = new FileInfo(newProjectPath + "\\" + newProjectName + TProjectManager.LibraryFileExt);
				    this.Cursor = Cursors.WaitCursor;
				    
					Program.GlobalConfig.LastPrj = newProjectPath + "\\" + CurrentFile.Name;
				    if (Utils.CheckIfProjectIsLibrary(Program.GlobalConfig.LastPrj))
				    {
				      Program.GlobalConfig.ProjectType = ProjectType.Library;
				    }
				    else
				    {
				      Program.GlobalConfig.ProjectType = ProjectType.Application;
				    }
				    this.Text = Program.GlobalConfig.LastPrj;
       				File.Copy(templateFolder + "\\Template\\EmptyLibrary" + TProjectManager.LibraryFileExt, Program.GlobalConfig.LastPrj, true);
       				
				}
				// Both kinds of project are opened through LoadProject, and the wait cursor set
				// earlier is reset afterwards.
				ViewEditor.Visible = true;
			    ViewEditor.ResetView();
			    LoadProject(Program.GlobalConfig.LastPrj);
			    this.Cursor = Cursors.Default;
			}
		}
		/// <summary>
		/// Copies a directory tree recursively; a missing source copies nothing, and the
		/// destination folders are created as needed.
		/// </summary>
		private void CopyDirectory(string sourcePath, string destPath, bool overwrite)
		{

		    DirectoryInfo srcDir = new DirectoryInfo(sourcePath);
		    DirectoryInfo dstDir = new DirectoryInfo(destPath);

		    // nothing is copied if the source directory does not exist
		    if (srcDir.Exists)
		    {
		        // create the destination directory if needed
		        if (!dstDir.Exists)
		        {
		            dstDir.Create();
		        }

		        // copy all the files of the current directory
		        foreach (FileInfo srcFile in srcDir.GetFiles())
		        {
		            // With overwrite false, files already present at the destination are kept and
		            // only missing ones are copied.
		            if (overwrite)
		                srcFile.CopyTo(Path.Combine(dstDir.FullName, srcFile.Name), true);
		            else
		            {
		                // if Destination file does not exists, copy it
		                if (!File.Exists(Path.Combine(dstDir.FullName, srcFile.Name)))
		                    srcFile.CopyTo(Path.Combine(dstDir.FullName, srcFile.Name), false);
		            }
		        }

		        // copy all the sub-directories by recursively calling this same routine
		        foreach (DirectoryInfo subdir in srcDir.GetDirectories())
		            CopyDirectory(subdir.FullName, Path.Combine(dstDir.FullName, subdir.Name), overwrite);
		    }
		}

		private void mnuOpen_Click(object sender, EventArgs e)
		{
			if (QueryOnDischarge()) {
				return;
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.DefaultExt = TProjectManager.ProjectFileExt.Substring(1);
			openFileDialog.Filter = "MCX Design files|*" + TProjectManager.ProjectFileExt + "|MCX Design library|*" + TProjectManager.LibraryFileExt + "|All files (*.*)|*.*";
			// When the last project path cannot be turned into a FileInfo, the exception is
			// swallowed and the dialog keeps its default folder.
			try {
				FileInfo fileInfo = new FileInfo(Program.GlobalConfig.LastPrj);
				openFileDialog.InitialDirectory = fileInfo.DirectoryName;
			}
			catch{}
			DialogResult res = openFileDialog.ShowDialog();
			if (res == DialogResult.OK) {
				LoadProject(openFileDialog.FileName);
			}
		}

		private void mnuOpenLastPrj_Click(object sender, EventArgs e)
		{
			LoadProject(Program.GlobalConfig.LastPrj);
		}

		private void mnuSaveAs_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			// The chosen path goes straight to SaveProject, whichever filter was selected.
			saveFileDialog.DefaultExt = TProjectManager.ProjectFileExt.Substring(1);
			saveFileDialog.Filter = "MCX Design files|*" + TProjectManager.ProjectFileExt + "|MCX Design library|*" + TProjectManager.LibraryFileExt + "|All files (*.*)|*.*";
			saveFileDialog.InitialDirectory = ViewEditor.ProjectBasePath;
			DialogResult res = saveFileDialog.ShowDialog();
			
			if (res == DialogResult.OK) {
				SaveProject(saveFileDialog.FileName);
			}
		}

		private void mnuSave_Click(object sender, EventArgs e)
		{
			// With no CurrentFile yet, Save behaves as Save As and asks for a path.
			if (CurrentFile == null) {
				mnuSaveAs_Click(sender,e);
			}
			else {
				SaveProject(CurrentFile.FullName);
			}
		}
	}
}
