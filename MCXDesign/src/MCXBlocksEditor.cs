/*
 * Hosts a zoomable, scrollable canvas on which the items of one project view are placed, selected,
 * moved, resized, wired together through their hotspots, grouped, reordered, copied, pasted and
 * printed. Mouse and key handlers on the picture box turn screen positions into page positions and
 * drive a drag state machine. BeginAction picks a drag mode on press, MouseMoveAction applies it
 * while the pointer moves, and EndAction commits it or, on abort, rolls it back. Edits are
 * recorded in the undo manager as they are applied, and Undo replays those records backwards,
 * treating a BeginGroup/EndGroup pair as one step. After most edits the control sets Modified,
 * repaints and raises Changed so the host can refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Mutant.MCNetShared;
using Mutant.ModbusTCPServ;
using System.Text.RegularExpressions;
using MCXBuildDLL;
using LandeTec;
using Microsoft.Win32;

namespace MCXDesign
{        
  /// <summary>
  /// Selection lives in two fields. SelectedItems holds every selected item. SelectItems leaves
  /// SelectedItem non-null only while exactly one item is selected. Most commands read one field or
  /// the other.
  /// </summary>
  public class MCXBlocksEditor : UserControl
  {
    public delegate void ChangedEvent();

    /// <summary>
    /// Raised after loads, saves and edits, once the change is applied and the canvas repainted.
    /// EndAction skips it for a rubber-band selection and for a drag that changed nothing.
    /// </summary>
    public event ChangedEvent Changed;

    public delegate void SelectedItemEvent();

    public event SelectedItemEvent SelectedItemChanged;

    /// <summary>
    /// Has the same name as the inherited Control.MouseMove and hides it. The picture box handlers
    /// raise it with positions already turned into page coordinates, on press as well as on move.
    /// </summary>
    public event MouseEventHandler MouseMove;

    public delegate void PropertyUpdatedEvent(GraphicItem item, String PropertyName, object OldValue);

    /// <summary>
    /// OldValue is the value before the change where one was read; the drag and drop paths pass
    /// null or an empty string instead.
    /// </summary>
    public event PropertyUpdatedEvent PropertyUpdated;

    public delegate bool FileDropEvent(String cFile);

    /// <summary>
    /// A handler returns true to claim a dropped file, and ProcessFileDrop then skips its own
    /// handling of that file.
    /// </summary>
    public event FileDropEvent FileDrop;

    public delegate void LibraryChangedEvent();

    public event LibraryChangedEvent LibraryChanged;

    public delegate void ItemAddedEvent(GraphicItem item);

    public event ItemAddedEvent ItemAdded;

    public delegate void ItemRemovedEvent(GraphicItem item);

    public event ItemRemovedEvent ItemRemoved;

    /// <summary>
    /// Raised for every drop on the canvas before the editor handles files or list items itself,
    /// with CurrX/CurrY already set to the drop point in page units.
    /// </summary>
    public event DragEventHandler DragDrop;

    public delegate void SelectedViewElementEvent(GraphicItem item);
    /// <summary>
    /// Hooked up only while an execution-order window is open. BeginAction raises it only when
    /// formExOrder is set, so the window can follow the clicked element.
    /// </summary>
    public event SelectedViewElementEvent newSelectedViewElement;

    /// <summary>
    /// Forwards to a value held on the Hotspot type itself, so every editor shares it. It sets how
    /// near the bottom-right corner a press must be to start a resize.
    /// </summary>
    public int HotspotSize { get { return Hotspot.HotspotSize; } set { Hotspot.HotspotSize = value; } }

    /// <summary>
    /// SelectItems stores the list it is given, not a copy. Later changes to this list, such as
    /// Ctrl+click toggling, therefore also change the caller's list.
    /// </summary>
    public List<GraphicItem> SelectedItems = new List<GraphicItem>();
    /// <summary>
    /// Scale from page units to screen pixels. Xoffset and Yoffset are the page position shown at
    /// the canvas's top-left. ScaleCoordinates and DrawProject both depend on these three values.
    /// </summary>
    public float Zoom = 1.0F;
    public bool SharpConnection = true;

    private TDragManager DragManager = new TDragManager();
    public TUndoManager UndoManager = new TUndoManager();

    /// <summary>
    /// Snap step for positions and sizes, used by RoundXpos/RoundYpos; a value of 1 leaves
    /// positions as they are.
    /// </summary>
    public int MoveGridW = 1;
    public int MoveGridH = 1;

    public int Xoffset;
    public int Yoffset;

    public Color HotspotColor = Color.Red;

    /// <summary>
    /// Cleared when a drag begins and set from the Shift key on every mouse move. While it is set,
    /// a resize keeps the item's default aspect ratio.
    /// </summary>
    public bool KeepRatio;
    public bool ShowHotspot;

    public Pen ConnectionPen = new Pen(Color.Black, 1.0f);
    public Pen SelectedItemPen = new Pen(Color.Green, 2);

    public Pen GridPen = new Pen(Color.LightGray, 1);
    /// <summary>
    /// Spacing of the drawn grid. DrawGrid draws no grid while DisplayGridW is 0, and printing sets
    /// it to 0 for the page it draws.
    /// </summary>
    public int DisplayGridW;
    public int DisplayGridH;

    public MCXFont ProjectActiveFont = new MCXFont();

    /// <summary>
    /// Wheel step. One notch (a Delta of 120) changes Zoom by ZoomMovement/100 with Ctrl held, or
    /// scrolls ZoomMovement/Zoom page units without it.
    /// </summary>
    public int ZoomMovement = 10;

    public override ContextMenuStrip ContextMenuStrip { get { return picView.ContextMenuStrip; } set { picView.ContextMenuStrip = value; } }

    /// <summary>
    /// The most recently opened execution-order window, or null if none was opened. BeginAction
    /// checks it before raising newSelectedViewElement.
    /// </summary>
    public frmExecutionOrder formExOrder;

    public GraphicItem ProjectView { get { return Project.ProjectView; } }
    public String ProjectBasePath { get { return Project.ProjectBasePath; } }
    public GraphicItem Library { get { return Project.Library; } }

    public GraphicItem SelectedItem;
    /// <summary>
    /// Set by each edit and cleared only by loading or saving a project.
    /// </summary>
    public bool Modified;

    public TProjectManager Project = new TProjectManager();

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.PictureBox picView;
    private System.Windows.Forms.HScrollBar XScroll;
    private System.Windows.Forms.VScrollBar YScroll;
    private System.Windows.Forms.ToolStripMenuItem mnuAddItem;
    private System.Windows.Forms.ToolStripMenuItem mnuDeleteItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem mnuGroupItems;
    private System.Windows.Forms.ToolStripMenuItem mnuUngroupItems;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem mnuSendToBack;
    private System.Windows.Forms.ToolStripMenuItem mnuBringToFront;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripMenuItem mnuCut;
    private System.Windows.Forms.ToolStripMenuItem mnuCopy;
    private System.Windows.Forms.ToolStripMenuItem mnuPaste;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem mnuUndo;
    private System.Windows.Forms.ContextMenuStrip mnuViewContextMenu;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripMenuItem mnuSplitLine;
    private System.Windows.Forms.ToolStripMenuItem mnuJoinLine;
    private System.Windows.Forms.ToolStripMenuItem mnuReroute;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripMenuItem mnuExecutionOrder;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripMenuItem mnuInvertPolarity;

    /// <summary>
    /// Called from the constructor. Styles the selection and grid pens, then starts with a blank
    /// 3508 by 2480 page.
    /// </summary>
    public void InitView()
    {
      SelectedItemPen.DashStyle = DashStyle.Dash;
      GridPen.DashStyle = DashStyle.Dot;

      NewProject(3508, 2480);
    }

    /// <summary>
    /// Also ends any drag in progress and clears the selection, so neither survives a switch of
    /// view or project.
    /// </summary>
    public void ResetView()
    {
      Zoom = 1;
      Xoffset = 0;
      Yoffset = 0;
      DragManager.EndDrag();
      SelectItem(null);
      picView.Refresh();
    }

    public void RefreshActiveView()
    {
        picView.Refresh();
    }

    #region ------------------------------- Project methods ------------------------------
    /// <summary>
    /// Builds a project with a single view of the given size and an empty base path, then loads it
    /// the same way as a file. This also clears undo and Modified.
    /// </summary>
    public void NewProject(int iPageWidth, int iPageHeight)
    {
      MCXBlocksProject Prj = new MCXBlocksProject();
      GraphicItem View = new GraphicItem();
      View.width = iPageWidth;
      View.height = iPageHeight;
      View.fill_color = 0;
      View.border_color = 0;
      View.ResizeMode = (int)eResizeMode.Original;
      Prj.Views.Add(View);
      Project.ProjectBasePath = "";
      LoadProject(Prj);
    }

    /// <summary>
    /// Both the project and its libraries must hold at least one view, because view 0 of each is
    /// loaded. LibrariesUpdated then tells listeners about the new library set.
    /// </summary>
    public void LoadProject(MCXBlocksProject Prj)
    {
      Project.LoadProject(Prj);
      LoadGraphic(Project.Project.Views[0], Project.Libraries.Views[0]);
      Modified = false;
      if (Changed != null) Changed();
      LibrariesUpdated();
    }

    public void LoadProject(String cProjectFile)
    {
      Project.LoadProject(cProjectFile);
      LoadGraphic(Project.Project.Views[0], Project.Libraries.Views[0]);
      Modified = false;
      if (Changed != null) Changed();
      LibrariesUpdated();
    }

    public void SaveProject(String cProjectFile)
    {
      Project.SaveProject(cProjectFile);
      Modified = false;
      if (Changed != null) Changed();
      LibrariesUpdated();
    }

    /// <summary>
    /// Makes g the edited view and Lib its library, then sets the scroll ranges to the page size so
    /// the offsets can reach the far edge. Undo is cleared because the recorded operations hold
    /// items of the previous view.
    /// </summary>
    public void LoadGraphic(GraphicItem g, GraphicItem Lib)
    {
      Project.ProjectView = g;
      Project.Library = Lib;

      ResetView();
      XScroll.Maximum = ProjectView.width;
      YScroll.Maximum = ProjectView.height;
      UndoManager.ClearUndo();
      picView.Refresh();
      if (Changed != null)
        Changed();
    }

    public void LoadGraphic(GraphicItem g)
    {
      LoadGraphic(g, Library);
    }
    #endregion ------------------------------ END Project methods -------------------------

    #region ------------------------------- View methods ---------------------------------
    /// <summary>
    /// Creates any missing views first, so index 3 on a one-view project adds three views. The
    /// libraries must already hold a view at that index, because CreateView adds views only to the
    /// project. Project.Link runs after the load.
    /// </summary>
    public void SelectView(int iViewIndex)
    {
      CreateView(iViewIndex);
      LoadGraphic(Project.Project.Views[iViewIndex], Project.Libraries.Views[iViewIndex]);
      Project.Link();
      picView.Refresh();
    }

    /// <summary>
    /// Appends views until the index exists, each as large as the current page. The view count at
    /// the moment of adding names the first four Logic, System, Wire and UI; later views stay
    /// unnamed. Example: with one view and index 2, System and Wire are added.
    /// </summary>
    public void CreateView(int iViewIndex)
    {
      while (Project.Project.Views.Count <= iViewIndex)
      {
        GraphicItem GR = new GraphicItem();
        GR.width = ProjectView.width;
        GR.height = ProjectView.height;

        if (Project.Project.Views.Count == 0)
          GR.Name = "Logic";
        else
          if (Project.Project.Views.Count == 1)
            GR.Name = "System";
          else
            if (Project.Project.Views.Count == 2)
              GR.Name = "Wire";
            else
              if (Project.Project.Views.Count == 3)
                GR.Name = "UI";

        Project.Project.Views.Add(GR);
      }
    }

    /// <summary>
    /// Scale is applied before translation, so a page point p lands on screen at (p - offset) *
    /// Zoom, the inverse of ScaleCoordinates. After the items, the pending connection line is drawn
    /// in drag mode 3 and the rubber-band rectangle in mode 4, both in page units.
    /// </summary>
    public void DrawProject(Graphics picGraphics)
    {
      picGraphics.ScaleTransform(Zoom, Zoom);
      picGraphics.TranslateTransform(-Xoffset, -Yoffset);
      DrawGrid(picGraphics);
      ProjectView.DrawItem(this, picGraphics, 0);

      if (DragManager.DragMode == 3)
        picGraphics.DrawLine(SelectedItemPen, DragManager.StartX, DragManager.StartY, DragManager.CurrX, DragManager.CurrY);
      else if (DragManager.DragMode == 4)
        picGraphics.DrawRectangle(SelectedItemPen, DragManager.StartX, DragManager.StartY, DragManager.Width(), DragManager.Height());
    }

    /// <summary>
    /// Clears everything to gray and fills only the page rectangle white, so the area outside the
    /// page shows gray when zoomed out or scrolled. Grid lines appear only when DisplayGridW is not
    /// 0.
    /// </summary>
    public void DrawGrid(Graphics picGraphics)
    {
      int w = ProjectView.width;
      int h = ProjectView.height;

      picGraphics.Clear(Color.Gray);
      picGraphics.FillRectangle(Brushes.White, 0, 0, w, h);

      if (DisplayGridW != 0)
      {
          for (int y = 0; y < h; y += DisplayGridH)
              picGraphics.DrawLine(GridPen, 0, y, ProjectView.width, y);

          for (int x = 0; x < w; x += DisplayGridW)
              picGraphics.DrawLine(GridPen, x, 0, x, ProjectView.height);
      }
    }

    #endregion ------------------------------ END View methods ---------------------------------

    #region ----------------------- Item selection, creation, searching ---------------------
    /// <summary>
    /// Snaps to the nearest multiple of MoveGridW. With a step of 10, 27 becomes 30. Math.Round
    /// rounds halves to even, so 25 becomes 20 and 35 becomes 40.
    /// </summary>
    public int RoundXpos(int x)
    {
       return (int) Math.Round(((float) x / (float) MoveGridW)) * MoveGridW;
    }
    
    public int RoundYpos(int y)
    {
       return (int) Math.Round(((float) y / (float) MoveGridH)) * MoveGridH;
    }

    /// <summary>
    /// Wraps one item in a new list; null clears the selection.
    /// </summary>
    public void SelectItem(GraphicItem item)
    {
      if (item == null)
      {
        SelectItems(null);
        return;
      }
      SelectItems(new List<GraphicItem>() { item });
    }

    /// <summary>
    /// Null or an empty list gives an empty list and a null SelectedItem. One item becomes
    /// SelectedItem, and two or more leave it null. Listeners are notified in every case, even when
    /// nothing changed.
    /// </summary>
    public void SelectItems(List<GraphicItem> items)
    {
      SelectedItems = items;
      if (items == null || items.Count == 0)
      {
        SelectedItem = null;
        SelectedItems = new List<GraphicItem>();
      }
      else
        if (items.Count == 1)
          SelectedItem = items[0];
        else
          SelectedItem = null;

      if (SelectedItemChanged != null) SelectedItemChanged();
    }

    /// <summary>
    /// Searches from the last sub item to the first, so where items overlap, the one latest in the
    /// list wins. For a line it returns the LineBreak point that GetLinePoint finds under the
    /// position, not the line itself. Other items are tested with IsItemAtPos. Only the view's
    /// top-level items are searched.
    /// </summary>
    public GraphicItem FindItem(int x, int y)
    {
      for (int index = ProjectView.SubGraphic.Count - 1; index >= 0; index--)
      {
        GraphicItem item = ProjectView.SubGraphic[index];
        if (item is GraphicItem_Line)
        {
          LineBreak lb = ((GraphicItem_Line)item).GetLinePoint(x, y);
          if (lb != null)
            return lb;
        }
        else
          if (item.IsItemAtPos(x, y))
            return item;
      }
      return null;
    }

    /// <summary>
    /// A null group gives null, so callers can pass FindItem's result straight in.
    /// </summary>
    public Hotspot FindHotspot(GraphicItem grp, int x, int y)
    {
      if (grp == null)
        return null;

      return grp.FindHotspot(x, y);
    }

    /// <summary>
    /// All removals go into one undo group, so a single Undo restores the deleted items and their
    /// cleared connections together. Connections to any selected item are cleared first through
    /// SetPropertyValue, which records each clearing inside the group. Each DelItem record stores
    /// the item's index in the view, so Undo puts the item back at the same Z position.
    /// </summary>
    public void DeleteSelectedItems()
    {
      bool bLib = false;

      UndoManager.BeginGroup("Deleted item");
      for (int n = 0; n < SelectedItems.Count; n++)
      {
        DeleteConnectionToItem(SelectedItems[n]);
        if (SelectedItems[n] is GraphicItem_Library)
          bLib = true;
      }

      for (int n = 0; n < SelectedItems.Count; n++)
      {
        GraphicItem item = SelectedItems[n];
        UndoManager.AddOperation("DelItem", "Deleted item", new List<object>() { ProjectView.SubGraphic.IndexOf(item), item });
        Project.RemoveItem(item);

        if (ItemRemoved != null) ItemRemoved(item);
      }
      UndoManager.EndGroup();
      Project.RemoveItems(SelectedItems);
      SelectItem(null);

      if (bLib) LibrariesUpdated();

      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// Finds connections by matching each hotspot instance's source component against the deleted
    /// item's name.
    /// </summary>
    private void DeleteConnectionToItem(GraphicItem g)
    {
      foreach (GraphicItem item in ProjectView.SubGraphic)
      {
        for (int n = 0; item.HotspotsInstance != null && n < item.HotspotsInstance.Count; n++)
          if (item.HotspotsInstance[n].SourceComponent == g.Name)
          {
            SetPropertyValue(item, item.HotspotsInstance[n].Name, null);
            // Steps back so the entry now at n is checked next. This relies on clearing the value
            // taking the entry out of HotspotsInstance.
            n--;
          }
      }
    }

    /// <summary>
    /// Returns type_name_1, or the first free higher number if that name is taken in the current
    /// view. With Timer_1 and Timer_2 present, Timer gives Timer_3. A null or empty type falls back
    /// to Item.
    /// </summary>
    public String CreateUniqueName(String type_name)
    {
      if (type_name == null || type_name == "")
        type_name = "Item";

      int index = 1;
      while (ProjectView.FindItemByName(type_name + "_" + index) != null)
        index++;

      return type_name + "_" + index;
    }

    /// <summary>
    /// When the project manager returns null, nothing is added. When the new item is an MCX display
    /// element, the view takes the item's name.
    /// </summary>
    public GraphicItem CreateItem(String cType)
    {
      GraphicItem item = Project.CreateItem(cType);
      if (item != null)
      {
        AddItem(item);
        if (Utils.IsMcxDisplayElement(item.ItemType)) ProjectView.Name = item.Name;
      }

      return item;
    }

    /// <summary>
    /// An unnamed item that has a type gets a unique name. The item is placed at the last mouse
    /// position, snapped to the move grid, which replaces any x and y the caller set. Adding a
    /// library item that has a file raises LibraryChanged.
    /// </summary>
    public void AddItem(GraphicItem item)
    {
      if (item.ItemType != null)
        if (item.Name == null || item.Name == "")
            item.Name = CreateUniqueName(item.ItemType);

      item.x = LastMouseX;
      item.y = LastMouseY;
      item.x = RoundXpos(item.x);
      item.y = RoundYpos(item.y);

      Project.AddItem(item);
      SelectItem(item);
      Modified = true;
      UndoManager.AddOperation("AddItem", "Added item", item);
      if (item is GraphicItem_Library && ((GraphicItem_Library)item).LibraryFile != null)
        LibrariesUpdated();

      if (ItemAdded != null) ItemAdded(item);

      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// An item counts when its origin (x, y) lies inside the rectangle, with the right and bottom
    /// edges excluded. Its size is not checked, so an item that sticks out of the rectangle still
    /// counts.
    /// </summary>
    public List<GraphicItem> FindItems(int x, int y, int w, int h)
    {
      List<GraphicItem> ret = new List<GraphicItem>();

      foreach (GraphicItem item in ProjectView.SubGraphic)
         if (item.x >= x && item.x < x + w && item.y >= y && item.y < y + h)
            ret.Add(item);

      return ret;
    }
    #endregion -------------------- END Item selection, creation, searching ---------------------

    #region ----------------------------- Undo -----------------------------------------------
    /// <summary>
    /// Each pass takes the last recorded operation and reverses it. A group is recorded as
    /// BeginGroup, its operations, then EndGroup, so reading backwards EndGroup comes first and
    /// raises the level. The loop continues until BeginGroup brings the level back to 0. Example:
    /// deleting A and B records BeginGroup, DelItem A, DelItem B, EndGroup, so Undo restores B,
    /// then A, and stops after BeginGroup. A lone operation takes one pass, and an empty list ends
    /// the loop at once.
    /// </summary>
    public void Undo()
    {
      int EndGroupLevel = 0;

      do
      {
        SelectItem(null);
        TUndoManager.TUndoOperation UoInfo = UndoManager.GetLastUndo();
        if (UoInfo == null)
          break;

        GraphicItem gi;
        if (UoInfo.Data is GraphicItem)
          gi = (GraphicItem)UoInfo.Data;
        else
          gi = null;

        Modified = true;

        switch (UoInfo.OperationName)
        {
          case "EndGroup": EndGroupLevel++; break;
          case "BeginGroup": EndGroupLevel--; break;

          case "AddItem":
            Project.RemoveItem(gi);
            SelectItem(null);
            break;

          case "DelItem":
            {
              // A DelItem record holds a list of the old index and the item, so gi from Data is
              // null here.
              int index = (int)((List<object>)UoInfo.Data)[0];
              gi = (GraphicItem)((List<object>)UoInfo.Data)[1];
              Project.AddItem(gi);
              Project.SetZOrder(gi, index);
              SelectItem(gi);
              break;
            }

          // The record holds x, y, width and height deltas plus the changed items, and subtracting
          // the deltas restores each item. Example: a resize from 100 to 140 wide stored a width
          // of 40, so 140 - 40 gives 100 back.
          case "MoveResize":
            foreach (GraphicItem item in gi.SubGraphic)
            {
              item.x -= gi.x;
              item.y -= gi.y;
              item.width -= gi.width;
              item.height -= gi.height;
            }
            SelectItems(gi.SubGraphic);
            break;

          case "Group":
            SelectItems(Project.UngroupItems(gi));
            break;

          // Regrouping creates a new group object. It is swapped for the original group object at
          // the same index, so the original, with its own name and properties, is back in the
          // view.
          case "Ungroup":
            SelectItem(Project.GroupItems(gi.SubGraphic));
            int index1 = ProjectView.SubGraphic.IndexOf(SelectedItem);
            ProjectView.SubGraphic.RemoveAt(index1);
            ProjectView.SubGraphic.Insert(index1, gi);
            SelectItem(gi);
            break;

          // gi.x holds the index the item had before its Z order changed.
          case "Zorder":
            SelectItem(gi.SubGraphic[0]);
            Project.SetZOrder(SelectedItem, gi.x);
            break;

          // The stored value is written straight to the item, not through the editor's
          // SetPropertyValue, so undoing records no new operation. The current value is read first
          // only to pass it to PropertyUpdated.
          case "ChangeProperty":
            {
              GraphicItem it = gi.SubGraphic[0];
              object OldValue = it.GetPropertyValue(gi.HotspotsInstance[0].Name);
              it.SetPropertyValue(gi.HotspotsInstance[0].Name, gi.HotspotsInstance[0].Value);
              if (PropertyUpdated != null) PropertyUpdated(it, gi.HotspotsInstance[0].Name, OldValue);
              break;
            }

          default: break;
        }
      } while (EndGroupLevel > 0);

      picView.Refresh();
      if (Changed != null) Changed();
    }

    public int UndoListLength()
    {
       return UndoManager.GetUndoListLength();
    }

    #endregion -------------------------- END Undo ------------------------------------------

    #region ------------------------------ Mouse events ---------------------------------------
    /// <summary>
    /// Picks what a press at x, y (page units) starts. On empty space near the page's bottom-right
    /// corner it selects the view itself for a resize (mode 2); elsewhere on empty space it starts
    /// a rubber-band selection (mode 4). On the single selected item, a press near its corner
    /// starts a resize unless the item keeps its original size. Pressing an item already in a
    /// multiple selection keeps the whole selection for a move.
    /// </summary>
    public void BeginAction(int Mode, int x, int y)
    {
      KeepRatio = false;
      DragManager.BeginDrag(Mode, x, y);
      GraphicItem newItem = FindItem(x, y);

      if (newItem == null)
      {
        // Corner test, within HotspotSize on either side of the corner. With a 3508-wide page and
        // a HotspotSize of 4, x from 3504 to 3512 counts.
        if (x >= ProjectView.x + ProjectView.width - HotspotSize && x <= ProjectView.x + ProjectView.width + HotspotSize &&
            y >= ProjectView.y + ProjectView.height - HotspotSize && y <= ProjectView.y + ProjectView.height + HotspotSize)
        {
          Cursor.Current = Cursors.SizeNWSE;
          SelectItem(ProjectView);
          DragManager.DragMode = 2;
          // X0/Y0 keep the starting size, so EndAction can record the change or put the size back
          // on abort.
          DragManager.X0 = SelectedItem.width;
          DragManager.Y0 = SelectedItem.height;
        }
        else
        {
          DragManager.DragMode = 4;
          SelectItem(null);
        }
      }
      else
      {
        if (SelectedItem == newItem)
        {
          if (SelectedItem.ResizeMode != (int)eResizeMode.Original &&
              x >= SelectedItem.x + SelectedItem.width - HotspotSize && x <= SelectedItem.x + SelectedItem.width + HotspotSize &&
              y >= SelectedItem.y + SelectedItem.height - HotspotSize && y <= SelectedItem.y + SelectedItem.height + HotspotSize)
          {
            Cursor.Current = Cursors.SizeNWSE;
            DragManager.DragMode = 2;
            DragManager.X0 = SelectedItem.width;
            DragManager.Y0 = SelectedItem.height;
          }
        }
        else
          if (!SelectedItems.Contains(newItem))
            SelectItem(newItem);
      }

      if (newItem != null && formExOrder != null)
        newSelectedViewElement(newItem);

      // A plain press (mode 1) on an input or output hotspot of the selected item becomes drawing
      // a connection (mode 3).
      if (DragManager.DragMode == 1 && SelectedItem != null)
      {
        Hotspot h = FindHotspot(SelectedItem, x, y);
        if (h != null && (h.Input || h.Output))
          DragManager.DragMode = 3;
      }

      // For a move, X0/Y0 keep the top-left of the selected items' area before the move. EndAction
      // compares against it to get the distance for undo or abort.
      if (DragManager.DragMode == 1 && SelectedItems.Count > 0)
        Project.GetItemsArea(SelectedItems, out DragManager.X0, out DragManager.Y0, out int w, out int h);
    }

    /// <summary>
    /// Commits or aborts the drag that BeginAction started. A commit records a MoveResize undo
    /// entry only when a size or position actually changed. It also makes or removes a connection
    /// in mode 3 and turns the rubber-band rectangle into a selection in mode 4. An abort puts a
    /// resize or move back from X0/Y0. Exceptions are shown in a message box. The cursor is reset
    /// after either path, but the early return when no drag is running leaves it as it was.
    /// </summary>
    public void EndAction(bool Abort)
    {
      bool saveHistory = true;

      try
      {
        if (!DragManager.Dragging())
          return;

        if (!Abort)
        {
          GraphicItem SavedItem = new GraphicItem();

          if (DragManager.DragMode == 2)
          {
            // Only a real size change is recorded. The record holds the width and height added,
            // which Undo subtracts.
            if (SelectedItem.width != DragManager.X0 || SelectedItem.height != DragManager.Y0)
            {
              SavedItem.x = 0;
              SavedItem.y = 0;
              SavedItem.width = SelectedItem.width - DragManager.X0;
              SavedItem.height = SelectedItem.height - DragManager.Y0;
              SavedItem.SubGraphic.Add(SelectedItem);
              foreach (GraphicItem item in SelectedItems)
               if (PropertyUpdated != null)
                   PropertyUpdated(item, "Width", null);

              UndoManager.AddOperation("MoveResize", "Moved/resized item", SavedItem);
            }
            else
              saveHistory = false;
          }
          else
            if (DragManager.DragMode == 1 && SelectedItems.Count > 0)
            {
              Project.GetItemsArea(SelectedItems, out int minX, out int minY, out int maxX, out int maxY);
              var newX = DragManager.GetNewX();
              var newY = DragManager.GetNewY();
              // The delta is how far the selection's top-left has moved since BeginAction.
              // Example: X0 of 50 and a current minimum x of 80 give 30, which Undo subtracts.
              var deltaX = minX - DragManager.X0;
              var deltaY = minY - DragManager.Y0;

              if (deltaX != 0 || deltaY != 0)
              {
                SavedItem.x = deltaX;
                SavedItem.y = deltaY;
                SavedItem.width = 0;
                SavedItem.height = 0;
                foreach (GraphicItem item in SelectedItems)
                {
                  SavedItem.SubGraphic.Add(item);
                  if (PropertyUpdated != null)
                    PropertyUpdated(item, "X", null);
                }
                UndoManager.AddOperation("MoveResize", "Moved/resized item", SavedItem);
              }
              else
                saveHistory = false;
            }

          if (DragManager.DragMode == 3)
          {
            // hs1 is the hotspot where the drag began and hs2 is a hotspot of the item under the
            // release point. Dropping on another item's hotspot adds a connection. Dropping on a
            // free Hotspot element copies hs1's direction and data type to it and binds the two by
            // name. An input of the selected item gets "." plus the element's name; otherwise the
            // element gets "item.hotspot". Releasing anywhere else removes hs1's connection.
            Hotspot hs1 = FindHotspot(SelectedItem, DragManager.StartX, DragManager.StartY);
            GraphicItem item = FindItem(DragManager.CurrX, DragManager.CurrY);
            Hotspot hs2 = FindHotspot(item, DragManager.CurrX, DragManager.CurrY);

            if (hs2 != null)
            {
              Project.AddConnection(SelectedItem, hs1.Name, item, hs2.Name);
              Modified = true;
            }
            else
              if (hs1 != null && hs2 == null && item is Hotspot)
              {
                ((Hotspot)item).Input = hs1.Input;
                ((Hotspot)item).Output = hs1.Output;
                ((Hotspot)item).DataType = hs1.DataType;
                if (hs1.Input)
                  SelectedItem.SetPropertyValue(hs1.Name, "." + item.Name);
                else
                  item.SetPropertyValue(item.Name, SelectedItem.Name + "." + hs1.Name);
              }
              else
                Project.RemoveConnection(SelectedItem, hs1.Name);
          }
          else
          if (DragManager.DragMode == 4)
          {
            // A rubber-band selection changes nothing in the project, so it records no history and
            // raises no Changed.
            SelectItems(FindItems(DragManager.StartX, DragManager.StartY, DragManager.Width(), DragManager.Height()));
            saveHistory = false;
          }
          else
            if (saveHistory)
              if (DragManager.DragMode == 1 || DragManager.DragMode == 2)
                Modified = true;

          DragManager.EndDrag();
        }
        else
        {
          // Puts back the starting size, or shifts the moved items back by the distance moved
          // since BeginAction.
          if (DragManager.DragMode == 2)
          {
            SelectedItem.width = DragManager.X0;
            SelectedItem.height = DragManager.Y0;
          }
          else
            if (DragManager.DragMode == 1 && SelectedItems.Count > 0)
            {
              Project.GetItemsArea(SelectedItems, out int minX, out int minY, out int maxX, out int maxY);
              var newX = DragManager.GetNewX();
              var newY = DragManager.GetNewY();
              var deltaX = minX - DragManager.X0;
              var deltaY = minY - DragManager.Y0;
              foreach (GraphicItem item in SelectedItems)
              {
                item.x -= deltaX;
                item.y -= deltaY;
              }
            }
          DragManager.EndDrag();
        }

        // Clears the hover target kept while drawing a connection.
        MouseOverItem = null;
        picView.Refresh();
        if (saveHistory && Changed != null) Changed();
      }
      catch (Exception error)
      {
        MessageBox.Show(error.Message, error.Source, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      Cursor.Current = Cursors.Default;
    }

    public GraphicItem MouseOverItem;

    /// <summary>
    /// Takes screen coordinates and turns them into page units before updating the drag. Does
    /// nothing while no drag is running.
    /// </summary>
    public void MouseMoveAction(int x, int y)
    {
      if (!DragManager.Dragging())
        return;

      ScaleCoordinates(ref x, ref y);

      DragManager.UpdatePos(x, y);
      if (DragManager.DragMode == 2)
      {
        SelectedItem.width = DragManager.GetNewX();
        SelectedItem.height = DragManager.GetNewY();
        SelectedItem.width = RoundXpos(SelectedItem.width);
        SelectedItem.height = RoundYpos(SelectedItem.height);

        if (KeepRatio)
        {
          // Constrain the item aspect ratio taking into account the default size...
          GetItemDefaultSize(SelectedItem, out int default_width, out int default_height);
          // Uses the larger of the two scale factors, so the item grows to reach the pointer.
          // Example: a 64 by 64 default dragged to 100 by 80 gives factors 1.5625 and 1.25, so the
          // item becomes 100 by 100.
          double ar = (double)SelectedItem.width / default_width;
          double ar1 = (double)SelectedItem.height / default_height;

          if (ar1 > ar)
              ar = ar1;

          SelectedItem.width = (int)Math.Round(default_width * ar);
          SelectedItem.height = (int)Math.Round(default_height * ar);
        }

        // A line may be flat in one direction but not zero in both; every other item is kept at
        // least 2 by 2.
        if (SelectedItem is GraphicItem_Line || SelectedItem.ItemType == "Line")
        {
          if (SelectedItem.width == 0 && SelectedItem.height == 0)
            SelectedItem.width = 1;
        }
        else
        {
          if (SelectedItem.width  < 2) SelectedItem.width  = 2;
          if (SelectedItem.height < 2) SelectedItem.height = 2;
        }
      }

      else
      if (DragManager.DragMode == 1 && SelectedItems.Count > 0)
      {
        // Moves the selection as a block. The target top-left is snapped and kept at 0 or more,
        // and every item gets the same delta, so the items keep their positions relative to each
        // other.
        Project.GetItemsArea(SelectedItems, out int minX, out int minY, out int maxX, out int maxY);
        var newX = DragManager.GetNewX();
        var newY = DragManager.GetNewY();
        newX = RoundXpos(newX);
        newY = RoundYpos(newY);
        if (newX < 0) newX = 0;
        if (newY < 0) newY = 0;

        var deltaX = newX - minX;
        var deltaY = newY - minY;

        foreach (GraphicItem item in SelectedItems)
        {
          item.x += deltaX;
          item.y += deltaY;
        }
      }
      else
      if (DragManager.DragMode == 5)
      {
        // Panning (mode 5) shifts the view by the distance between the start point and the current
        // point.
        SetViewOffset(Xoffset + DragManager.StartX - x, Yoffset + DragManager.StartY - y);
      }
      else if (DragManager.DragMode == 3)
        MouseOverItem = FindItem(x, y);

      picView.Refresh();
    }

    /// <summary>
    /// Reference size for aspect-ratio resizing. It is the background image's pixel size when that
    /// file exists, else the linked component's size, else 64 by 64. The image is disposed at once
    /// so the file is not left open.
    /// </summary>
    private void GetItemDefaultSize(GraphicItem item, out int w, out int h)
    {
        int def_w = 64;
        int def_h = def_w;

        if (item.BackgroundImage != null && item.BackgroundImage != "" && File.Exists(item.BackgroundImage))
        {
            Image img = Image.FromFile(item.BackgroundImage);
            w = img.Width;
            h = img.Height;
            img.Dispose();
            return;
        }

        var linkedComponent = item.LinkedComponent;
        if (linkedComponent != null)
        {
            def_w = linkedComponent.width;
            def_h = linkedComponent.height;
        }
        w = def_w;
        h = def_h;
        return;
    }

    /// <summary>
    /// Screen to page: divide by Zoom, then add the offset. Example: Zoom 2, Xoffset 100 and screen
    /// x 300 give 150 + 100 = 250, and DrawProject maps 250 back to (250 - 100) * 2 = 300. The int
    /// cast cuts off fractions.
    /// </summary>
    private void ScaleCoordinates(ref int x, ref int y)
    {
      x = (int)(x / Zoom);
      y = (int)(y / Zoom);
      x = x + Xoffset;
      y = y + Yoffset;
    }

    /// <summary>
    /// Needs at least one selected item. The group object itself is the undo record, so Undo can
    /// ungroup it. Name, border and fill are set on that same object after recording.
    /// </summary>
    public void GroupItems()
    {
      if (SelectedItems.Count < 1)
        return;

      GraphicItem grp = Project.GroupItems(SelectedItems);
      UndoManager.AddOperation("Group", "Group items", grp);
      grp.Name = CreateUniqueName("Group");
      grp.LineThickness = 1;
      grp.border_color = Color.Black.ToArgb();
      grp.fill_color = Color.White.ToArgb();
      SelectItem(grp);
      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// Does nothing with no single selected item, with an item that has no sub items, or with a
    /// component. The group object is recorded so Undo can rebuild it.
    /// </summary>
    public void UngroupItems()
    {
      if (SelectedItem == null || SelectedItem.SubGraphic.Count < 1 || SelectedItem is GraphicItem_Component)
        return;

      UndoManager.AddOperation("Ungroup", "Ungroup items", SelectedItem);
      SelectItems(Project.UngroupItems(SelectedItem));
      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// The old index is stored in the undo record's x. The menu passes 0 to send an item to the
    /// back and -1 to bring it to the front.
    /// </summary>
    public void SetZOrder(int iPos)
    {
      if (SelectedItem == null) return;
      GraphicItem SavedItem = new GraphicItem();
      SavedItem.x = ProjectView.SubGraphic.IndexOf(SelectedItem);
      SavedItem.SubGraphic.Add(SelectedItem);
      UndoManager.AddOperation("Zorder", "Changed item Z order", SavedItem);

      Project.SetZOrder(SelectedItem, iPos);
      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// Shares the drag manager's current point, so the last pointer position, the drop point and
    /// the paste and split positions are one value. ProcessFileDrop moves it one grid cell on for
    /// each file it adds.
    /// </summary>
    public int LastMouseX
    {
      get { return DragManager.CurrX; }
      set { DragManager.CurrX = value; }
    }

    public int LastMouseY
    {
      get { return DragManager.CurrY; }
      set { DragManager.CurrY = value; }
    }
    #endregion ------------------------------- END Mouse events -------------------------------

    #region ------------------------------- Property grid events --------------------------------
    public object GetPropertyValue(GraphicItem item, String cName)
    {
      if (item == null)
        return null;

      return item.GetPropertyValue(cName);
    }

    /// <summary>
    /// A rename is ignored, and nothing recorded, when the new name is null, when the item is named
    /// TMyApp or UI, or when a top-level item already has that name. Otherwise the current value is
    /// recorded for undo before the change. If setting the value throws, the message is shown and
    /// Modified and Changed still follow.
    /// </summary>
    public void SetPropertyValue(GraphicItem item, String cName, Object xValue)
    {
      if (item == null)
        return;

      if (cName == "Name")
      {
        if (xValue == null)
          return;

        if (item.Name == "TMyApp" || item.Name == "UI")
          return;

        foreach (GraphicItem gi in ProjectView.SubGraphic)
          if (gi.Name == (string)xValue)
            return;
      }

      HotspotInstance hs = new HotspotInstance();
      hs.Name = cName;
      hs.Value = item.GetPropertyValue(cName);

      GraphicItem tmp = new GraphicItem();
      tmp.HotspotsInstance = new List<HotspotInstance>();
      tmp.HotspotsInstance.Add(hs);
      tmp.SubGraphic.Add(item);

      UndoManager.AddOperation("ChangeProperty", "Changed property", tmp);

      try
      {
        item.SetPropertyValue(cName, xValue);

        if (PropertyUpdated != null) PropertyUpdated(item, cName, hs.Value);
        // A changed library item leads to RelinkLibraries, which also raises LibraryChanged; a new
        // BackgroundImage leads to Project.Link.
        if (item is GraphicItem_Library) RelinkLibraries();
        if (cName == "BackgroundImage") Project.Link();
      }
      catch (Exception error)
      {
        MessageBox.Show(error.Message);
      }

      Modified = true;

      picView.Refresh();
      if (Changed != null) Changed();
    }
    #endregion ----------------------------- END Property grid events ----------------------------

   /// <summary>
   /// InitializeComponent must run first, because InitView reaches the picture box and scroll bars
   /// through LoadGraphic.
   /// </summary>
   public MCXBlocksEditor()
   {
      InitializeComponent();
      InitView();
   }

    /// <summary>
    /// Wheel events come from both the control and the picture box, and dropping on the canvas is
    /// enabled here.
    /// </summary>
    private void MCXBlocksEditor_Load(object sender, EventArgs e)
    {
      MouseWheel += new System.Windows.Forms.MouseEventHandler(this.picView_MouseWheel);
      picView.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.picView_MouseWheel);

      // Drag and Drop initialization
      picView.AllowDrop = true;
      picView.DragEnter += new DragEventHandler(this.picView_DragEnter);
      picView.DragDrop += new DragEventHandler(this.picView_DragDrop);
    }

    /// <summary>
    /// Any file list, ListViewItem or TreeNode is accepted as a move; all other data is refused.
    /// </summary>
    private void picView_DragEnter(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent(DataFormats.FileDrop))
        e.Effect = DragDropEffects.Move;
      else
      if (e.Data.GetDataPresent(typeof(ListViewItem)))
        e.Effect = DragDropEffects.Move;
      else
      if (e.Data.GetDataPresent(typeof(TreeNode)))
        e.Effect = DragDropEffects.Move;
      else
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Turns the drop's screen position into page units and stores it as the current point, so
    /// items created from the drop land there. Only files and ListViewItems are handled here, and a
    /// ListViewItem's Tag is the item type to create.
    /// </summary>
    private void picView_DragDrop(object sender, DragEventArgs e)
    {
      Point p = picView.PointToClient(new Point(e.X, e.Y));
      int x = p.X;
      int y = p.Y;

      ScaleCoordinates(ref x, ref y);

      DragManager.CurrX = x;
      DragManager.CurrY = y;

      if (DragDrop != null)
        DragDrop(this, e);

      if (e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        string[] FileList = (string[])e.Data.GetData(DataFormats.FileDrop, false);
        ProcessFileDrop(FileList);
      }
      else
      if (e.Data.GetDataPresent(typeof(ListViewItem)))
      {
        ListViewItem lvi = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
        if (e.Effect != 0)
          CreateItem((string)lvi.Tag);
      }

      picView.Focus();
    }

    /// <summary>
    /// Each file goes first to FileDrop handlers. Unclaimed image files, picked by case-sensitive
    /// extension, become Image items whose path comes from Project.Path2ProjectPath, and .mcxs
    /// files are imported as items. Library files are passed over. After each created item the drop
    /// point moves one grid cell right and down, so several files do not stack on one spot. Link,
    /// Modified and Changed run once at the end, and only if something was added.
    /// </summary>
    private void ProcessFileDrop(string[] FileList)
    {
      bool bChanged = false;
      foreach (String cFile in FileList)
      {
        if (FileDrop == null || !FileDrop(cFile))
        {
          GraphicItem item = null;
          if (!cFile.EndsWith(TProjectManager.LibraryFileExt))
          {
            if (cFile.EndsWith(".jpg") || cFile.EndsWith(".gif") || cFile.EndsWith(".bmp") || cFile.EndsWith(".png") || cFile.EndsWith(".ico"))
            {
              item = CreateItem("Image");
              item.SetPropertyValue("BackgroundImage", Project.Path2ProjectPath(cFile));
              if (PropertyUpdated != null)
                  PropertyUpdated(item, "BackgroundImage", "");
              bChanged = true;
            }
            else if (cFile.EndsWith(".mcxs"))
            {
                item = ImportMCXS.CreateFromMCXS(cFile);
                if (item != null)
                {
                    item.x = LastMouseX;
                    item.y = LastMouseY;
                    AddItem(item);
                    bChanged = true;
                }
            }
          }
          if (item != null)
          {
            DragManager.CurrX = DragManager.CurrX + MoveGridW;
            DragManager.CurrY = DragManager.CurrY + MoveGridH;
          }
        }
      }
      if (bChanged)
      {
        Project.Link();
        Modified = true;
        picView.Refresh();
        if (Changed != null) Changed();
      }

    }

    /// <summary>
    /// Ignored while a mouse button is held. Ctrl zooms, no modifier scrolls vertically and Shift
    /// scrolls horizontally; any other combination only repaints.
    /// </summary>
    private void picView_MouseWheel(System.Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (Control.MouseButtons != 0)
        return;

      if (Control.ModifierKeys == Keys.Control)
      {
        // One notch (120) with ZoomMovement 10 gives a step of 0.1. Zooming out is refused once
        // the whole page already fits the canvas both ways, and a step that would take Zoom to 0
        // or below is skipped.
        var NewZoom = e.Delta / 120.0 * (ZoomMovement / 100.0);
        if (NewZoom < 0 && ProjectView.width * Zoom < picView.Width && ProjectView.height * Zoom < picView.Height)
          return;

        int x = e.X;
        int y = e.Y;

        // The page point under the pointer is taken before and after the zoom change, and the
        // offset shifts by the difference so that point stays put. Example: Zoom 1 to 1.1, offset
        // 0, pointer at 110 give 110 before and 100 after, so the offset becomes 10, and 110 / 1.1
        // + 10 is 110 again.
        ScaleCoordinates(ref x, ref y);

        if (Zoom + NewZoom > 0)
          Zoom += (float)NewZoom;

        int x1 = e.X;
        int y1 = e.Y;

        ScaleCoordinates(ref x1, ref y1);

        SetViewOffset(Xoffset - (x1 - x), Yoffset - (y1 - y));
      }
      else
      if (Control.ModifierKeys == 0)
      {
        // One notch scrolls ZoomMovement / Zoom page units, the same distance on screen at any
        // zoom: 10 units at Zoom 1 and 5 at Zoom 2. The value is clamped to the scroll bar's
        // range.
        var value = YScroll.Value - (int)(e.Delta / 120.0 * ZoomMovement / Zoom);
        if (value > YScroll.Maximum)
          value = YScroll.Maximum;

        if (value < YScroll.Minimum)
          value = YScroll.Minimum;

        YScroll.Value = value;

        SetViewOffset(XScroll.Value, YScroll.Value);
      }
      else
      if (Control.ModifierKeys == Keys.Shift)
      {
        var value = XScroll.Value - (int)(e.Delta / 120.0 * ZoomMovement / Zoom);

        if (value > XScroll.Maximum)
          value = XScroll.Maximum;

        if (value < XScroll.Minimum)
          value = XScroll.Minimum;

        XScroll.Value = value;

        SetViewOffset(XScroll.Value, YScroll.Value);
      }

      picView.Refresh();
    }

    /// <summary>
    /// Drawing errors go to the program's global handler instead of leaving the paint event.
    /// </summary>
    private void picView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      try
      {
        DrawProject(e.Graphics);
      }
      catch (Exception error)
      {
        Program.GlobalExceptionHandler(sender, new ThreadExceptionEventArgs(error));
      }
    }

    private void picView_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // A click gives the canvas the keyboard, which a picture box does not take by itself.
      picView.Focus();
      // Raises the control's own MouseDown event for the host before the editor acts on the press.
      OnMouseDown(e);

      int x = e.X;
      int y = e.Y;

      ScaleCoordinates(ref x, ref y);

      // Ctrl+left toggles the item under the pointer by changing SelectedItems in place, then
      // applies the one-item rule for SelectedItem itself without calling SelectItems.
      if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control)
      {
        GraphicItem newItem = FindItem(x, y);

        if (newItem != null)
        {
          if (SelectedItems.Contains(newItem))
            SelectedItems.Remove(newItem);
          else
            SelectedItems.Add(newItem);

          if (SelectedItems.Count == 1) SelectedItem = SelectedItems[0];
          else
            SelectedItem = null;

          picView.Refresh();
          if (SelectedItemChanged != null) SelectedItemChanged();
        }
      }
      else
      if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
      {
        // A left or right press starts a plain action (mode 1), which BeginAction may turn into a
        // resize, connection or rubber band. A right press therefore also selects what it hits.
        BeginAction(1, x, y);
      }
      else
        if (e.Button == System.Windows.Forms.MouseButtons.Middle && e.Clicks == 2)
        {
          // A middle double-click sets the zoom back to 1 but keeps the offset.
          Zoom = 1;
          Refresh();
        }
        else
          if (Control.MouseButtons == MouseButtons.Middle)
          {
            // A middle drag pans (mode 5), and MouseUp puts the cursor back.
            picView.Cursor = Cursors.SizeAll;
            DragManager.BeginDrag(5, x, y);
          }

      // MouseMove listeners get page coordinates for the press too.
      e = new MouseEventArgs(e.Button, e.Clicks, x, y, e.Delta);

      if (MouseMove != null) MouseMove(sender, e);
    }

    private void picView_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // While the selected item is rotated, no drag is updated and no MouseMove event is raised.
      if (SelectedItem != null && SelectedItem.Rotation != 0)
        return;

      // Shift is read on every move, so it can be pressed or released during a resize.
      KeepRatio = Control.ModifierKeys == Keys.Shift;

      // MouseMoveAction receives screen coordinates and converts them itself; the event below gets
      // its own converted copy.
      MouseMoveAction(e.X, e.Y);

      int x = e.X;
      int y = e.Y;

      ScaleCoordinates(ref x, ref y);

      e = new MouseEventArgs(e.Button, e.Clicks, x, y, e.Delta);

      if (MouseMove != null) MouseMove(sender, e);
    }

    private void picView_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (picView.Cursor == Cursors.SizeAll)
        picView.Cursor = Cursors.Default;

      // Release commits the drag; the SizeAll cursor checked above is the one the middle-button
      // pan set.
      EndAction(false);
    }

    /// <summary>
    /// Escape aborts the drag and restores the state. Arrow keys move by one page unit, not by the
    /// move grid; they are input keys, so they do not move the focus on to a scroll bar.
    /// </summary>
    private void picView_PreviewKeyDown(System.Object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
    {
      e.IsInputKey = e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down;

      // Mono runs no shortcut key of a context menu: there the menu's Delete is run here.
      if (e.KeyData == mnuDeleteItem.ShortcutKeys && Environment.OSVersion.Platform == PlatformID.Unix)
        mnuDeleteItem.PerformClick();

      if (e.KeyCode == Keys.Escape && e.Modifiers == 0)
      {
        EndAction(true);
        return;
      }

      // Each arrow press goes through MoveItems, so each press is its own undo entry and stays on
      // the page.
      if (e.KeyCode == Keys.Up && e.Modifiers == 0)
      {
        MoveItems(SelectedItems, 0, -1);
        return;
      }

      if (e.KeyCode == Keys.Down && e.Modifiers == 0)
      {
        MoveItems(SelectedItems, 0, +1);
        return;
      }

      if (e.KeyCode == Keys.Left && e.Modifiers == 0)
      {
        MoveItems(SelectedItems, -1, 0);
        return;
      }

      if (e.KeyCode == Keys.Right && e.Modifiers == 0)
      {
        MoveItems(SelectedItems, +1, 0);
        return;
      }
    }

    /// <summary>
    /// Limits the shift so the items' area does not pass the left or top edge: a shift of -5 at x 3
    /// becomes -3. A matching check holds it within the page's width and height. A shift that ends
    /// up zero records nothing. The record holds dx and dy, so Undo moves the items back.
    /// </summary>
    public void MoveItems(List<GraphicItem> items, int dx, int dy)
    {
      Project.GetItemsArea(items, out int minX, out int minY, out int maxX, out int maxY);

      if (minX + dx < 0) dx = -minX;
      if (minY + dy < 0) dy = -minY;

      if (minX + maxX + dx > ProjectView.width) dx = ProjectView.width - minX - maxX;
      if (minY + maxY + dy > ProjectView.height) dy = ProjectView.height - minY - maxY;

      if (dx == 0 && dy == 0)
        return;

      GraphicItem SavedItem = new GraphicItem();
      SavedItem.x = dx;
      SavedItem.y = dy;
      SavedItem.width = 0;
      SavedItem.height = 0;

      foreach (var item in items)
        SavedItem.SubGraphic.Add(item);

      UndoManager.AddOperation("MoveResize", "Moved/resized item", SavedItem);

      foreach (var item in items)
      {
        item.x += dx;
        item.y += dy;
      }

      Modified = true;
      Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// Clamps each offset between 0 and its scroll bar's maximum, which LoadGraphic sets to the
    /// page size. It also keeps the scroll bars in step with the offsets.
    /// </summary>
    public void SetViewOffset(int x0, int y0)
    {
      if (x0 < 0) x0 = 0;
      if (x0 > XScroll.Maximum) x0 = XScroll.Maximum;
      if (y0 < 0) y0 = 0;
      if (y0 > YScroll.Maximum) y0 = YScroll.Maximum;

      Xoffset = x0;
      Yoffset = y0;
      XScroll.Value = x0;
      YScroll.Value = y0;

      picView.Refresh();
    }

    private void ScrollBar_Scroll(System.Object sender, System.Windows.Forms.ScrollEventArgs e)
    {
      SetViewOffset(XScroll.Value, YScroll.Value);
    }

    /// <summary>
    /// Sends focus to the canvas whenever the control or a scroll bar is entered, because the
    /// picture box has the key handling but no tab stop.
    /// </summary>
    private void MCXBlocksEditor_Enter(System.Object sender, System.EventArgs e)
    {
      picView.Focus();
    }

    /// <summary>
    /// Serializes the selected items to XML text. An empty selection gives an empty string, which
    /// mnuCopy_Click turns into a cleared clipboard.
    /// </summary>
    public string CopySelection()
    {
      if (SelectedItems.Count < 1)
        return "";

      return Utils.SaveXMLParamsToString(SelectedItems);
    }

    /// <summary>
    /// The pasted items shift as a block so the top-left of their area lands on dx, dy. Example: an
    /// area at (40, 60) pasted at (200, 100) moves each item by (160, 40). A name already in the
    /// view is replaced with a new unique one. One undo group covers the whole paste, and the
    /// pasted items become the selection.
    /// </summary>
    public void PasteXML(String xml, int dx, int dy)
    {
      List<GraphicItem> items = (List<GraphicItem>)Utils.LoadXMLParamsFromString(xml, new List<GraphicItem>());

      Project.GetItemsArea(items, out int minX, out int minY, out int Width, out int Height);
      dx = dx - minX;
      dy = dy - minY;

      UndoManager.BeginGroup("Pasted item");
      foreach (GraphicItem item in items)
      {
        item.x = item.x + dx;
        item.y = item.y + dy;
        if (ProjectView.FindItemByName(item.Name) != null)
          item.Name = CreateUniqueName(item.ItemType);

        Project.AddItem(item);
        UndoManager.AddOperation("AddItem", "Added item", item);
        if (item is GraphicItem_Library)
          LibrariesUpdated();

        if (ItemAdded != null) ItemAdded(item);
      }
      UndoManager.EndGroup();

      SelectItems(items);
      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    private void RelinkLibraries()
    {
      Project.RelinkLibraries();
      LibrariesUpdated();
    }

    private void LibrariesUpdated()
    {
      if (LibraryChanged != null)
        LibraryChanged();
    }

    /// <summary>
    /// Copying runs before deleting, so the clipboard holds the items being removed.
    /// </summary>
    public void mnuCut_Click(System.Object sender, System.EventArgs e)
    {
      mnuCopy_Click(sender, e);
      DeleteSelectedItems();
    }

    public void mnuCopy_Click(System.Object sender, System.EventArgs e)
    {
      string xml = CopySelection();

      if (xml == null || xml == "")
      {
        Clipboard.Clear();
        return;
      }

      Clipboard.SetText(xml, TextDataFormat.UnicodeText);
    }

    /// <summary>
    /// Clipboard text is taken as copied XML first. Only when there is no text is a file list
    /// handled like dropped files, at the last mouse position. The previous cursor is restored
    /// afterwards.
    /// </summary>
    public void mnuPaste_Click(System.Object sender, System.EventArgs e)
    {
      Cursor bakCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      if (Clipboard.ContainsText())
      {
          PasteXML(Clipboard.GetText(), LastMouseX, LastMouseY);
      }
      else
      if (Clipboard.ContainsFileDropList())
      {
        StringCollection sc = Clipboard.GetFileDropList();
        string[] FileList = new string[sc.Count];
        for (int n = 0; n < sc.Count; n++)
          FileList[n] = sc[n];

        ProcessFileDrop(FileList);
      }
      Cursor.Current = bakCursor;
    }

    private void mnuDeleteItem_Click(System.Object sender, System.EventArgs e)
    {
      DeleteSelectedItems();
    }

    /// <summary>
    /// The menu item's Tag is the type to create; without a Tag nothing is created.
    /// </summary>
    private void mnuAddItem_Click(System.Object sender, System.EventArgs e)
    {
      var o = (ToolStripMenuItem)sender;

      if (o.Tag == null)
        return;

      CreateItem((string)o.Tag);
    }

    /// <summary>
    /// Shows only the commands that fit the selection: delete for any, group for two or more,
    /// ungroup and Z order for one, split for a line or line point, join for a line. It also makes
    /// the first selected item SelectedItem. Polarity inversion is enabled only for digital
    /// input/output elements.
    /// </summary>
    private void mnuViewContextMenu_Opening(System.Object sender, System.ComponentModel.CancelEventArgs e)
    {
      mnuViewContextMenu.Font = GraphicItem.DefaultFont;
      mnuDeleteItem.Visible = SelectedItems.Count > 0;
      mnuGroupItems.Visible = SelectedItems.Count > 1;
      mnuUngroupItems.Visible = SelectedItems.Count == 1;
      mnuBringToFront.Visible = SelectedItems.Count == 1;
      mnuSendToBack.Visible = SelectedItems.Count == 1;
      mnuSplitLine.Visible = (SelectedItem != null && ((SelectedItem is GraphicItem_Line) || (SelectedItem is LineBreak)));
      mnuJoinLine.Visible = (SelectedItem != null && (SelectedItem is GraphicItem_Line));

      mnuInvertPolarity.Enabled = false;
      mnuSendToBack.Enabled = true;
      mnuBringToFront.Enabled = true;

      if (SelectedItems.Count > 0)
      {
        SelectedItem = SelectedItems[0];

        if (Utils.IsDigitalInputOutputElement(SelectedItem.ItemType))
          mnuInvertPolarity.Enabled = true;
        
        if (SelectedItem.ItemType == "")
        {
          // library component
          mnuSendToBack.Enabled = false;
          mnuBringToFront.Enabled = false;
        }
      }
    }

    private void mnuViewContextMenu_Opened(object sender, EventArgs e)
    {
        // Runs after Opening has set each item's visibility.
        LandeTec.Utils.HideMultipleSeparators(mnuViewContextMenu.Items);
    }

    private void mnuGroupItems_Click(System.Object sender, System.EventArgs e)
    {
      GroupItems();
    }

    private void mnuUngroupItems_Click(System.Object sender, System.EventArgs e)
    {
      UngroupItems();
    }

    private void mnuUndo_Click(System.Object sender, System.EventArgs e)
    {
      Undo();
    }

    private void mnuSendToBack_Click(System.Object sender, System.EventArgs e)
    {
      SetZOrder(0);
    }

    private void mnuBringToFront_Click(System.Object sender, System.EventArgs e)
    {
      SetZOrder(-1);
    }

    /// <summary>
    /// Index of the requested paper size, else A4, else the first size the printer reports. Mono
    /// reports a printer's sizes as Custom: their names tell A3 and A4.
    /// </summary>
    private int GetPaperSizeKindIndex(PrintDocument printDoc, PaperKind pk)
    {
        for (int n = 0; n < printDoc.PrinterSettings.PaperSizes.Count; n++)
            if (printDoc.PrinterSettings.PaperSizes[n].Kind == pk || printDoc.PrinterSettings.PaperSizes[n].PaperName == pk.ToString())
                return n;

        for (int n = 0; n < printDoc.PrinterSettings.PaperSizes.Count; n++)
            if (printDoc.PrinterSettings.PaperSizes[n].Kind == PaperKind.A4 || printDoc.PrinterSettings.PaperSizes[n].PaperName == "A4")
                return n;

        return 0;
    }

    /// <summary>
    /// Prints in landscape on A3 if the printer has it, else on A4, else on its first size.
    /// PageToPrint is reset before printing because pd_PrintPage counts with it.
    /// </summary>
    public void PrintProject()
    {
        printDoc = new PrintDocument();
        printDoc.DefaultPageSettings.Landscape = true;
        // Taking the A3 paper type for printing.
        printDoc.DefaultPageSettings.PaperSize = printDoc.PrinterSettings.PaperSizes[GetPaperSizeKindIndex(printDoc, PaperKind.A3)];
        printDoc.PrintPage += new PrintPageEventHandler(pd_PrintPage);

        PrintDialog pDialog = new PrintDialog();
        pDialog.Document = printDoc;
        pDialog.AllowCurrentPage = true;
        pDialog.AllowSomePages = true;
        pDialog.UseEXDialog = true;

        DialogResult result = pDialog.ShowDialog();

        if (result == DialogResult.OK)
        {
            PageToPrint = 0;
            printDoc.Print();
        }
    }

    public void PrintPreviewProject()
    {
        printDoc = new PrintDocument();
        printDoc.DefaultPageSettings.Landscape = true;
        // Taking the A3 paper type for printing.
        printDoc.DefaultPageSettings.PaperSize = printDoc.PrinterSettings.PaperSizes[GetPaperSizeKindIndex(printDoc, PaperKind.A3)];
        // Mono's preview sizes its page from PaperSize, not from Landscape: there the sheet's sides
        // are swapped (its preview's Print button prints nothing).
        PaperSize a3 = printDoc.DefaultPageSettings.PaperSize;
        if (Environment.OSVersion.Platform == PlatformID.Unix)
            printDoc.DefaultPageSettings.PaperSize = new PaperSize(a3.PaperName, a3.Height, a3.Width);
        printDoc.PrintPage += new PrintPageEventHandler(pd_PrintPage);
        using PrintPreviewDialog pd = new PrintPreviewDialog();

        pd.Document = printDoc;
        // The preview dialog is modal, so the document is disposed only after the preview closes.
        PageToPrint = 0;
        pd.ShowDialog();
        printDoc.Dispose();
    }

    private int PageToPrint;
    private PrintDocument printDoc;

    /// <summary>
    /// Draws the view with the same DrawProject code as the screen. Zoom, offsets and grid are set
    /// for paper first and the screen values restored afterwards. Zoom makes the page width come
    /// out 1650 units wide, so a 3300-wide page gets 0.5. With the grid width at 0, DrawGrid draws
    /// no lines.
    /// </summary>
    private void pd_PrintPage(object sender, PrintPageEventArgs ev)
    {
      int GridW = DisplayGridW;
      float BakZoom = Zoom;
      int iBakX = Xoffset;
      int iBakY = Yoffset;

      PageToPrint++;

      Zoom = 0.408f;                  // Hack to reset zoom.
      if (ProjectView.width > 0)
          Zoom = ((float)1650.0) / ProjectView.width;
      Xoffset = 0;
      Yoffset = 0;
      DisplayGridW = 0;

      DrawProject(ev.Graphics);

      // PageToPrint is at least 1 here after the increment, so HasMorePages is false and each run
      // prints a single page.
      if (PageToPrint < 1)
        ev.HasMorePages = true;
      else
        ev.HasMorePages = false;

      DisplayGridW = GridW;
      Zoom = BakZoom;
      Xoffset = iBakX;
      Yoffset = iBakY;
    }
    
    /// <summary>
    /// Works on a selected line, or on the line that a selected line point belongs to, and splits
    /// it at the last mouse position snapped to the grid.
    /// </summary>
    private void mnuSplitLine_Click(object sender, EventArgs e)
    {
      GraphicItem_Line lin;
      if (SelectedItem is GraphicItem_Line)
        lin = (GraphicItem_Line)SelectedItem;
      else if (SelectedItem is LineBreak)
        lin = ((LineBreak)SelectedItem).Line;
      else 
        return;

      lin.SplitLine(RoundXpos(LastMouseX), RoundYpos(LastMouseY));
      picView.Refresh();
    }

    /// <summary>
    /// Refused for the UI view, and when the first selected item is a Brick in the first view found
    /// to hold its name. A new window opens each time. The previous window's callback is unhooked
    /// first, so clicks reach only the newest window. The window and the editor select elements in
    /// each other through the two callbacks.
    /// </summary>
    private void mnuExecutionOrder_Click(object sender, EventArgs e)
    {
      bool bAvailable = true; 

      if(ProjectView.Name=="UI")
      {
        bAvailable = false;
      }
      else
      {
        GraphicItem gi = null;
        if (Project.Project.Views.Count > 0 && SelectedItems.Count > 0)
        {
          for (int i = 0; i < Project.Project.Views.Count; i++)
          {
            gi = Project.Project.Views[i].FindItemByName(SelectedItems[0].Name);
            if (gi != null) break;
          }
        }
        if (gi != null && gi.ItemType == "Brick") bAvailable = false;
      }
      if (!bAvailable)
      {
        MessageBox.Show("Execution Order is not available in this context!", 
              "Attention please!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      if (formExOrder != null)
        newSelectedViewElement -= formExOrder.SelectListViewElementCallbackFn;
      formExOrder = new frmExecutionOrder(ProjectView.SubGraphic);
      formExOrder.newSelectedProjectElement += new frmExecutionOrder.SelectedProjectElementEvent(SelectElementCallbackFn);
      formExOrder.newSaveNewOrderCommand += new frmExecutionOrder.SaveNewOrderCommand(NewOrderRequestSaveCallbackFn);
      newSelectedViewElement += new SelectedViewElementEvent(formExOrder.SelectListViewElementCallbackFn);
      formExOrder.Show(this);
      Modified = true;
      picView.Refresh();
      if (Changed != null) Changed();
    }

    /// <summary>
    /// Makes the top-level item with the given name the only selection; an unknown name changes
    /// nothing.
    /// </summary>
    private void SelectElementCallbackFn(string elementName)
    {
        GraphicItem gItem = null;
        int gIndex = ProjectView.SubGraphic.FindIndex
                     (delegate(GraphicItem g) { return g.Name == elementName; });
        if (gIndex >= 0)
        { gItem = ProjectView.SubGraphic[gIndex]; }
        if (gItem != null)
        {
            SelectedItems.Clear(); SelectedItems.Add(gItem);
            if (SelectedItems.Count == 1) SelectedItem = SelectedItems[0];
            else SelectedItem = null;
            picView.Refresh();
            if (SelectedItemChanged != null) SelectedItemChanged();
        }
    }

    /// <summary>
    /// Replaces the view's item list with the window's reordered list; FindItem and FindItems walk
    /// the new order from then on.
    /// </summary>
    private void NewOrderRequestSaveCallbackFn()
    {
        ProjectView.SubGraphic = formExOrder.prjReorderedList;
    }

    /// <summary>
    /// Swaps NC and NO for the first selected digital input or output. It then puts that same
    /// object in place of the item with the same name in view 2 and switches there, keeping the
    /// scroll position. View 2 must exist or the index throws. If no item of that name is in view
    /// 2, the type still changes but the view stays.
    /// </summary>
    private void mnuInvertPolarity_Click(object sender, EventArgs e)
    {
      if (SelectedItems.Count > 0)
      {
        SelectedItem = SelectedItems[0];
        if (Utils.IsDigitalInputOutputElement(SelectedItem.ItemType))
        {
          if (SelectedItem.ItemType == "DI_NC")
            SelectedItem.ItemType = "DI_NO";
          else if (SelectedItem.ItemType == "DI_NO")
            SelectedItem.ItemType = "DI_NC";
          else if (SelectedItem.ItemType == "DO_NC")
            SelectedItem.ItemType = "DO_NO";
          else if (SelectedItem.ItemType == "DO_NO")
            SelectedItem.ItemType = "DO_NC";

          int idx = Project.Project.Views[2].SubGraphic.FindIndex
                     (delegate(GraphicItem g) { return g.Name == SelectedItem.Name; });
          if (idx >= 0)
          {
            Project.Project.Views[2].SubGraphic[idx] = SelectedItem;
            int iX = Xoffset; int iY = Yoffset;
            SelectView(2);
            SetViewOffset(iX, iY);
            picView.Refresh();
          }
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The picture box fills the control above and left of the scroll bars, has no tab stop and
    /// carries the context menu. Scroll ranges start at 1000 until LoadGraphic sets them to the
    /// page size. PreviewKeyDown compares keys against the Delete shortcut set here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.mnuViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnuSplitLine = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuJoinLine = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuReroute = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuAddItem = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuDeleteItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuUndo = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuGroupItems = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuUngroupItems = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuSendToBack = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuBringToFront = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuCut = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuExecutionOrder = new System.Windows.Forms.ToolStripMenuItem();
      this.XScroll = new System.Windows.Forms.HScrollBar();
      this.YScroll = new System.Windows.Forms.VScrollBar();
      this.picView = new System.Windows.Forms.PictureBox();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuInvertPolarity = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuViewContextMenu.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.picView)).BeginInit();
      this.SuspendLayout();
      // 
      // mnuViewContextMenu
      // 
      this.mnuViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSplitLine,
            this.mnuJoinLine,
            this.mnuReroute,
            this.toolStripSeparator4,
            this.mnuAddItem,
            this.mnuDeleteItem,
            this.toolStripSeparator3,
            this.mnuUndo,
            this.toolStripSeparator1,
            this.mnuGroupItems,
            this.mnuUngroupItems,
            this.toolStripSeparator2,
            this.mnuSendToBack,
            this.mnuBringToFront,
            this.toolStripSeparator5,
            this.mnuCut,
            this.mnuCopy,
            this.mnuPaste,
            this.toolStripSeparator6,
            this.mnuExecutionOrder,
            this.toolStripSeparator7,
            this.mnuInvertPolarity});
      this.mnuViewContextMenu.Name = "mnuViewContextMenu";
      this.mnuViewContextMenu.Size = new System.Drawing.Size(159, 398);
      this.mnuViewContextMenu.Opened += new System.EventHandler(this.mnuViewContextMenu_Opened);
      this.mnuViewContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mnuViewContextMenu_Opening);
      // 
      // mnuSplitLine
      // 
      this.mnuSplitLine.Name = "mnuSplitLine";
      this.mnuSplitLine.Size = new System.Drawing.Size(158, 22);
      this.mnuSplitLine.Text = "Split line";
      this.mnuSplitLine.Click += new System.EventHandler(this.mnuSplitLine_Click);
      // 
      // mnuJoinLine
      // 
      this.mnuJoinLine.Name = "mnuJoinLine";
      this.mnuJoinLine.Size = new System.Drawing.Size(158, 22);
      this.mnuJoinLine.Text = "Join line";
      // 
      // mnuReroute
      // 
      this.mnuReroute.Name = "mnuReroute";
      this.mnuReroute.Size = new System.Drawing.Size(158, 22);
      this.mnuReroute.Text = "Reroute";
      this.mnuReroute.Visible = false;
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuAddItem
      // 
      this.mnuAddItem.Name = "mnuAddItem";
      this.mnuAddItem.Size = new System.Drawing.Size(158, 22);
      this.mnuAddItem.Text = "Add";
      this.mnuAddItem.Visible = false;
      // 
      // mnuDeleteItem
      // 
      this.mnuDeleteItem.Name = "mnuDeleteItem";
      this.mnuDeleteItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
      this.mnuDeleteItem.Size = new System.Drawing.Size(158, 22);
      this.mnuDeleteItem.Text = "Delete";
      this.mnuDeleteItem.Click += new System.EventHandler(this.mnuDeleteItem_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuUndo
      // 
      this.mnuUndo.Name = "mnuUndo";
      this.mnuUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
      this.mnuUndo.Size = new System.Drawing.Size(158, 22);
      this.mnuUndo.Text = "Undo";
      this.mnuUndo.Visible = false;
      this.mnuUndo.Click += new System.EventHandler(this.mnuUndo_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuGroupItems
      // 
      this.mnuGroupItems.Name = "mnuGroupItems";
      this.mnuGroupItems.Size = new System.Drawing.Size(158, 22);
      this.mnuGroupItems.Text = "Group";
      this.mnuGroupItems.Click += new System.EventHandler(this.mnuGroupItems_Click);
      // 
      // mnuUngroupItems
      // 
      this.mnuUngroupItems.Name = "mnuUngroupItems";
      this.mnuUngroupItems.Size = new System.Drawing.Size(158, 22);
      this.mnuUngroupItems.Text = "Ungroup";
      this.mnuUngroupItems.Click += new System.EventHandler(this.mnuUngroupItems_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuSendToBack
      // 
      this.mnuSendToBack.Name = "mnuSendToBack";
      this.mnuSendToBack.Size = new System.Drawing.Size(158, 22);
      this.mnuSendToBack.Text = "Send to back";
      this.mnuSendToBack.Click += new System.EventHandler(this.mnuSendToBack_Click);
      // 
      // mnuBringToFront
      // 
      this.mnuBringToFront.Name = "mnuBringToFront";
      this.mnuBringToFront.Size = new System.Drawing.Size(158, 22);
      this.mnuBringToFront.Text = "Bring to front";
      this.mnuBringToFront.Click += new System.EventHandler(this.mnuBringToFront_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      this.toolStripSeparator5.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuCut
      // 
      this.mnuCut.Name = "mnuCut";
      this.mnuCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
      this.mnuCut.Size = new System.Drawing.Size(158, 22);
      this.mnuCut.Text = "Cut";
      this.mnuCut.Click += new System.EventHandler(this.mnuCut_Click);
      // 
      // mnuCopy
      // 
      this.mnuCopy.Name = "mnuCopy";
      this.mnuCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
      this.mnuCopy.Size = new System.Drawing.Size(158, 22);
      this.mnuCopy.Text = "Copy";
      this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
      // 
      // mnuPaste
      // 
      this.mnuPaste.Name = "mnuPaste";
      this.mnuPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.mnuPaste.Size = new System.Drawing.Size(158, 22);
      this.mnuPaste.Text = "Paste";
      this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      this.toolStripSeparator6.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuExecutionOrder
      // 
      this.mnuExecutionOrder.Name = "mnuExecutionOrder";
      this.mnuExecutionOrder.Size = new System.Drawing.Size(158, 22);
      this.mnuExecutionOrder.Text = "Execution Order";
      this.mnuExecutionOrder.Click += new System.EventHandler(this.mnuExecutionOrder_Click);
      // 
      // XScroll
      // 
      this.XScroll.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.XScroll.Location = new System.Drawing.Point(0, 396);
      this.XScroll.Maximum = 1000;
      this.XScroll.Name = "XScroll";
      this.XScroll.Size = new System.Drawing.Size(561, 17);
      this.XScroll.TabIndex = 0;
      this.XScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
      this.XScroll.Enter += new System.EventHandler(this.MCXBlocksEditor_Enter);
      // 
      // YScroll
      // 
      this.YScroll.Dock = System.Windows.Forms.DockStyle.Right;
      this.YScroll.Location = new System.Drawing.Point(544, 0);
      this.YScroll.Maximum = 1000;
      this.YScroll.Name = "YScroll";
      this.YScroll.Size = new System.Drawing.Size(17, 396);
      this.YScroll.TabIndex = 1;
      this.YScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
      this.YScroll.Enter += new System.EventHandler(this.MCXBlocksEditor_Enter);
      // 
      // picView
      // 
      this.picView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.picView.ContextMenuStrip = this.mnuViewContextMenu;
      this.picView.Location = new System.Drawing.Point(0, 0);
      this.picView.Name = "picView";
      this.picView.Size = new System.Drawing.Size(544, 396);
      this.picView.TabIndex = 0;
      this.picView.TabStop = false;
      this.picView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.picView_PreviewKeyDown);
      this.picView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picView_MouseMove);
      this.picView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picView_MouseDown);
      this.picView.Paint += new System.Windows.Forms.PaintEventHandler(this.picView_Paint);
      this.picView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picView_MouseUp);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new System.Drawing.Size(155, 6);
      // 
      // mnuInvertPolarity
      // 
      this.mnuInvertPolarity.Name = "mnuInvertPolarity";
      this.mnuInvertPolarity.Size = new System.Drawing.Size(158, 22);
      this.mnuInvertPolarity.Text = "Invert Polarity";
      this.mnuInvertPolarity.Click += new System.EventHandler(this.mnuInvertPolarity_Click);
      // 
      // MCXBlocksEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.YScroll);
      this.Controls.Add(this.XScroll);
      this.Controls.Add(this.picView);
      this.Name = "MCXBlocksEditor";
      this.Size = new System.Drawing.Size(561, 413);
      this.Load += new System.EventHandler(this.MCXBlocksEditor_Load);
      this.Enter += new System.EventHandler(this.MCXBlocksEditor_Enter);
      this.mnuViewContextMenu.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.picView)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
