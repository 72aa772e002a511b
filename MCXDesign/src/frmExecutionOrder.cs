/*
 * Keeps a working copy of a page's item list and lets the user reorder it in a list view. Each row
 * carries its item in its Tag. Up and Down move one row and renumber the list. Save copies the row
 * order into prjReorderedList and then raises newSaveNewOrderCommand. When the user selects a row,
 * newSelectedProjectElement is raised with the item's name. A selection pushed in by the editor
 * sets a flag, so it is not sent back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// Lists the items of a page in their execution order, the order of the page's item list.
    /// The user moves the selected item up or down; Save hands the new order to the editor, which
    /// reads prjReorderedList. Selecting an item here selects it on the page, and the other way.
    /// </summary>
    public class frmExecutionOrder : Form
    {
        public delegate void SelectedProjectElementEvent(string elementName);
        public event SelectedProjectElementEvent newSelectedProjectElement;
        public delegate void SaveNewOrderCommand();
        public event SaveNewOrderCommand newSaveNewOrderCommand;

        /// <summary>
        /// Until Save is pressed this holds the items in their original order; Save replaces it
        /// with a new list.
        /// </summary>
        public List<GraphicItem> prjReorderedList;

        private ListView lvOrder;
        /// <summary>
        /// True only while SelectListViewElementCallbackFn is selecting rows;
        /// lvOrder_SelectedIndexChanged checks it.
        /// </summary>
        private bool selectingFromEditor;

        public frmExecutionOrder(List<GraphicItem> items)
        {
            // Copying means the list the caller passed in is never changed here.
            prjReorderedList = new List<GraphicItem>(items);

            lvOrder = new ListView();
            lvOrder.Name = "lvOrder";
            lvOrder.View = View.Details;
            lvOrder.FullRowSelect = true;
            lvOrder.HideSelection = false;
            lvOrder.MultiSelect = false;
            lvOrder.Columns.Add("#", 40);
            lvOrder.Columns.Add("Name", 150);
            lvOrder.Columns.Add("Type", 130);
            lvOrder.Location = new Point(8, 8);
            lvOrder.Size = new Size(344, 320);
            lvOrder.SelectedIndexChanged += lvOrder_SelectedIndexChanged;
            foreach (GraphicItem item in items)
            {
                ListViewItem row = new ListViewItem("");
                row.SubItems.Add(item.Name);
                row.SubItems.Add(item.ItemType);
                // MoveSelected moves whole rows and Save reads the items back from these tags, so
                // the tag is the only link between a row and its item.
                row.Tag = item;
                lvOrder.Items.Add(row);
            }
            Renumber();

            this.Controls.Add(lvOrder);
            AddButton("btnUp", "Up", 8, (s, e) => MoveSelected(-1));
            AddButton("btnDown", "Down", 92, (s, e) => MoveSelected(1));
            AddButton("btnSave", "Save", 192, btnSave_Click);
            AddButton("btnClose", "Close", 276, (s, e) => Close());
            this.ClientSize = new Size(360, 372);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmExecutionOrder";
            this.Text = "Execution Order";
        }

        /// <summary>
        /// Every button sits on the same row at y 338; only x differs.
        /// </summary>
        private void AddButton(string name, string text, int x, EventHandler click)
        {
            Button btn = new Button();
            btn.Name = name;
            btn.Text = text;
            btn.Location = new Point(x, 338);
            btn.Size = new Size(76, 26);
            btn.Click += click;
            this.Controls.Add(btn);
        }

        /// <summary>
        /// Writes the 1-based position into the first column, so the numbers always match the
        /// current row order.
        /// </summary>
        private void Renumber()
        {
            for (int i = 0; i < lvOrder.Items.Count; i++)
                lvOrder.Items[i].Text = (i + 1).ToString();
        }

        /// <summary>
        /// Removes the row and inserts it at its old index plus step. For example, with five rows,
        /// the row at index 2 moved by +1 lands at index 3, after the row that followed it. Moves
        /// past either end are ignored.
        /// </summary>
        private void MoveSelected(int step)
        {
            if (lvOrder.SelectedItems.Count != 1) return;
            ListViewItem row = lvOrder.SelectedItems[0];
            int index = row.Index + step;
            if (index < 0 || index >= lvOrder.Items.Count) return;
            lvOrder.Items.Remove(row);
            lvOrder.Items.Insert(index, row);
            Renumber();
            // The removed row has left the selection, so it is selected again; this also reports
            // it to the editor.
            row.Selected = true;
            row.EnsureVisible();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            prjReorderedList = new List<GraphicItem>();
            foreach (ListViewItem row in lvOrder.Items)
                prjReorderedList.Add((GraphicItem)row.Tag);
            // Raised only after the list is rebuilt, so a handler that reads prjReorderedList sees
            // the new order.
            if (newSaveNewOrderCommand != null) newSaveNewOrderCommand();
        }

        private void lvOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Deselection leaves zero selected rows, so only a real single selection is reported.
            if (!selectingFromEditor && lvOrder.SelectedItems.Count == 1 && newSelectedProjectElement != null)
                newSelectedProjectElement(((GraphicItem)lvOrder.SelectedItems[0].Tag).Name);
        }

        /// <summary>
        /// Selects the item the editor selected. The editor keeps calling it after the window has
        /// closed, so a closed window ignores it; the selection is not sent back to the editor.
        /// </summary>
        public void SelectListViewElementCallbackFn(GraphicItem item)
        {
            if (IsDisposed) return;
            selectingFromEditor = true;
            foreach (ListViewItem row in lvOrder.Items)
            {
                // Rows are matched by reference to the item object, not by name.
                if (row.Tag == item)
                {
                    row.Selected = true;
                    row.EnsureVisible();
                }
            }
            selectingFromEditor = false;
        }
    }
}
