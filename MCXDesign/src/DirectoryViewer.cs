/*
 * Fills a WinForms TreeView and ListView with the contents of a folder, taking each entry's icon
 * and type text from the Windows shell. The tree loads lazily: a folder node whose Tag starts with
 * '?' has not been read yet, and the BeforeExpand handler reads it on first expansion, strips the
 * prefix and adds child nodes, marking subfolders with '?' in turn. LoadDirectoryOnTreeView must
 * run first, since it builds the root node and image list and attaches the handler. The list view
 * is rebuilt whole on each call, and every shown entry appends its icon, so an item's image index
 * is its position among the added icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace MCXDesign
{
    public class DirectoryViewer
    {
        /// <summary>
        /// Wraps shell32 and user32 calls that give a path's type text and an icon copy that the
        /// caller owns.
        /// </summary>
        internal class SysApi
        {
            /// <summary>
            /// Field order and the fixed string sizes follow the native SHFILEINFO layout, since
            /// the shell writes into this struct by reference.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            private struct SHFILEINFO
            {
                public IntPtr hIcon;
                public int iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                public string szTypeName;
            };

            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

            private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

            private const uint SHGFI_TYPENAME = 0x000000400;
            private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
            public const uint SHGFI_ICON = 0x000000100;
            public const uint SHGFI_LARGEICON = 0x000000000;
            public const uint SHGFI_SMALLICON = 0x000000001;
            public const uint SHIL_EXTRALARGE = 0x00000002; //48x48
            public const uint SHIL_JUMBO = 0x00000004; //256x256

            [DllImport("user32.dll")]
            public static extern int DestroyIcon(IntPtr hIcon);

            public static string GetFileType(string cPath)
            {
                SHFILEINFO shfi = new SHFILEINFO();
                // No attribute flag is passed, so the shell looks at the real path; the result is
                // whatever it wrote into szTypeName.
                SHGetFileInfo(cPath, 0, ref shfi, (uint)Marshal.SizeOf(shfi), SHGFI_TYPENAME);
                return shfi.szTypeName;
            }

            public static Icon GetFileIcon(string cPath, int sz)
            {
                Icon ico = null;
                SHFILEINFO shfi = new SHFILEINFO();
                // Sizes other than the four listed keep the small-icon flag; the tree asks for 16,
                // and the list asks for 16 and 32.
                uint cap = SHGFI_SMALLICON;

                if (sz == 16)
                    cap = SHGFI_SMALLICON;
                else if (sz == 32)
                    cap = SHGFI_LARGEICON;
                else if (sz == 48)
                    cap = SHIL_EXTRALARGE;
                else if (sz == 256)
                    cap = SHIL_JUMBO;

                SHGetFileInfo(cPath, 0, ref shfi, (uint)Marshal.SizeOf(shfi), SHGFI_ICON | cap);
                // The Icon takes a copy of the shell's handle, which it owns, and the shell's handle
                // is destroyed.
                ico = (Icon)Icon.FromHandle(shfi.hIcon).Clone();
                DestroyIcon(shfi.hIcon);
                return ico;
            }
        }

        /// <summary>
        /// Serves as the BeforeExpand handler and is also called directly for the root. It reads
        /// the node's folder on the first expansion only: subfolders come before files, hidden
        /// entries are skipped, and each shown entry appends one icon to the tree's image list.
        /// </summary>
        private static void LoadDirectoryOnTreeNode(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode tnp = e.Node; // Parent node

            // A Tag without the '?' prefix means the children are already loaded.
            if (((string)tnp.Tag)[0] != '?')
                return; // Special flag allowing to load node just once

            string cPath = ((string)tnp.Tag).Substring(1);

            // Storing the bare path makes any later expansion return early above; for example
            // "?C:\Data" becomes "C:\Data".
            tnp.Tag = cPath;

            Cursor cc = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            tnp.TreeView.BeginUpdate();

            string[] cpaD = Directory.GetDirectories(cPath);
            string[] cpaF = Directory.GetFiles(cPath);

            List<string> l = new List<string>();
            l.AddRange(cpaD);
            l.AddRange(cpaF);

            cpaF = l.ToArray();

            // Removes the "(more)" placeholder that gave the node its plus sign.
            tnp.Nodes.Clear();

            for (int i = 0; i < cpaF.Length; i++)
            {
                FileInfo fi = new FileInfo(cpaF[i]);
                if ((fi.Attributes & FileAttributes.Hidden) == 0)
                {

                    TreeNode tn = new TreeNode();
                    tn.Text = fi.Name;
                    tnp.TreeView.ImageList.Images.Add(SysApi.GetFileIcon(cpaF[i], tnp.TreeView.ImageList.ImageSize.Width));

                    // The icon was just appended, so its index is the last one in the list.
                    tn.ImageIndex = tnp.TreeView.ImageList.Images.Count - 1;
                    tn.SelectedImageIndex = tn.ImageIndex;
                    tnp.Nodes.Add(tn);

                    if ((fi.Attributes & FileAttributes.Directory) != 0)
                    {
                        string[] cpaS = new string[0];
                        string[] cpaT = new string[0];
                        try
                        {
                            // Reads one level down only to decide whether the new node needs a
                            // plus sign.
                            cpaS = Directory.GetDirectories(fi.FullName);
                            cpaT = Directory.GetFiles(fi.FullName);
                        }
                        catch (UnauthorizedAccessException)
                        {
                        }

                        // An empty folder, or one the user may not read, gets no placeholder and
                        // shows no plus sign, but it still takes the '?' tag.
                        if (cpaS.Length + cpaT.Length > 0)
                            tn.Nodes.Add("(more)"); // Fake node for "plus" sign

                        tn.Tag = "?" + fi.FullName; // Prefix '?' is a special flag allowing 
                        // for node to have items loaded just once
                    }
                }
            }

            tnp.TreeView.EndUpdate();

            Cursor.Current = cc;
        }

        /// <summary>
        /// Rebuilds the tree with a single root node for cPath, loads its first level at once and
        /// expands it.
        /// </summary>
        public static void LoadDirectoryOnTreeView(TreeView tvDir, string cPath)
        {
            tvDir.BeginUpdate();

            tvDir.Nodes.Clear();
            // A fresh image list on each call, so the root icon lands at index 0.
            tvDir.ImageList = new ImageList();
            tvDir.ImageList.ColorDepth = ColorDepth.Depth32Bit;
            tvDir.ImageList.ImageSize = new Size(16, 16);

            TreeNode tn = new TreeNode();
            tn.Text = cPath;
            tn.Tag = "?" + cPath;

            tvDir.ImageList.Images.Add(SysApi.GetFileIcon(cPath, tvDir.ImageList.ImageSize.Width));
            tn.ImageIndex = 0;
            tn.SelectedImageIndex = 0;
            tvDir.Nodes.Add(tn);

            // Called directly with a null sender, because the handler is not attached yet; this
            // also strips the root's '?', so the Expand below finds nothing left to load.
            LoadDirectoryOnTreeNode(null, new TreeViewCancelEventArgs(tn, false, TreeViewAction.Expand));

            tn.Expand();
            
            try
            {
                // Removing the handler first keeps it from being attached twice when the same
                // TreeView is loaded again.
                tvDir.BeforeExpand -= new TreeViewCancelEventHandler(LoadDirectoryOnTreeNode);
            }
            catch
            {                
            }

            tvDir.BeforeExpand += new TreeViewCancelEventHandler(LoadDirectoryOnTreeNode);

            tvDir.EndUpdate();           
        }

       
        public static void SelectPathOnTreeView(TreeView tvDir, string cPath)
        {
            if (cPath == null) return;
            TreeNode tn = tvDir.Nodes[0];
            // Only the root is ever selected, and only when cPath begins with the root's path; for
            // example, root C:\Data with path C:\Data\Sub selects the root, while path D:\ does
            // nothing.
            if(!cPath.StartsWith(GetPathOnTreeViewNode(tn))) return;
            tvDir.SelectedNode = tvDir.Nodes[0];
        }

        public static string GetPathOnTreeViewNode(TreeNode tn)
        {
            // Returns the path with any '?' prefix dropped, so loaded and unloaded folder nodes
            // give the same value.
            if (tn.Tag == null) return null;
            string s = (string)tn.Tag;
            if (s[0] == '?') return s.Substring(1);
            return s;
        }

        /// <summary>
        /// Rebuilds the list with one item per non-hidden entry of cPath, folders first; a null
        /// path leaves it empty. Each item carries the shell type text as its first sub-item.
        /// </summary>
        public static void LoadDirectoryOnListView(ListView lvDir, string cPath)
        {
            Cursor cc = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            lvDir.BeginUpdate();

            lvDir.Items.Clear();
            lvDir.SmallImageList = new ImageList();
            lvDir.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
            lvDir.SmallImageList.ImageSize = new Size(16, 16);
            lvDir.LargeImageList = new ImageList();
            lvDir.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
            lvDir.LargeImageList.ImageSize = new Size(32, 32);

            string[] cpa;

            if (cPath != null)
            {
                string[] cpaD = Directory.GetDirectories(cPath);
                cpa = Directory.GetFiles(cPath);

                List<string> l = new List<string>();
                l.AddRange(cpaD);
                l.AddRange(cpa);

                cpa = l.ToArray();
            }
            else
                cpa = new string[0];

            int n = 0;

            for (int i = 0; i < cpa.Length; i++)
            {
                FileInfo fi = new FileInfo(cpa[i]);
                if ((fi.Attributes & FileAttributes.Hidden) == 0)
                {
                    ListViewItem lvi = new ListViewItem(fi.Name);

                    string cDesc = SysApi.GetFileType(cpa[i]);

                    lvi.SubItems.Add(cDesc);

                    lvDir.LargeImageList.Images.Add(SysApi.GetFileIcon(cpa[i], lvDir.LargeImageList.ImageSize.Width));

                    lvDir.SmallImageList.Images.Add(SysApi.GetFileIcon(cpa[i], lvDir.SmallImageList.ImageSize.Width));


                    // Both image lists grow by one per shown item, so n is the same index in each;
                    // for example, the third shown entry gets 2 in both.
                    lvi.ImageIndex = n++;

                    if ((fi.Attributes & FileAttributes.Directory) != 0)
                    {
                        // Only folders get a Tag, so a null Tag marks a file.
                        lvi.Tag = fi.FullName;
                    }

                    lvDir.Items.Add(lvi);
                }
            }

            // Column widths are fitted only in Details view, and only when there are items.
            if (lvDir.View == View.Details && lvDir.Items.Count > 0)
                lvDir.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

            lvDir.EndUpdate();

            Cursor.Current = cc;
        }
    }
}
