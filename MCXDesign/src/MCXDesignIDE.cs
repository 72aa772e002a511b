/*
 * Hosts a shape editor and a device editor as maximized MDI children of one container form and
 * keeps their project data in step. A project lives in two files: the device editor owns the .mcxb
 * file and the shape editor owns the .mcxs file. Loading or saving through either editor also
 * handles the other file through the other editor's "Only" method. Those methods call the base
 * implementation, so the companion step does not bounce back. The static Shape, Design,
 * ShapeIsActive and mnuSwitchApp fields are shared by both nested classes and the switch handler,
 * so StartIDE must build both editors before any load, save or switch.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    public class MCXDesignIDE : Form
    {
        private IContainer components = null;
        private MenuStrip mnuDesignIDE;

        public MCXDesignIDE()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by InitShape when Devices.ini is missing; StartIDE then skips the message loop but
        /// still runs Program.DoneDesign.
        /// </summary>
        static bool QuitApp = false;
        static MCXDesignIDE MainForm;

        #region Shape

        /// <summary>
        /// Shape editor variant whose project load and save also carry along the .mcxb file that
        /// the device editor owns.
        /// </summary>
        class frmOne4IDE : MCXShape.frmOne
        {
            /// <summary>
            /// Returns the base load's result; the result of the .mcxb merge is not reported.
            /// </summary>
            public override int LoadProjectFile(string filename)
            {
                int retValue;

                retValue = base.LoadProjectFile(filename);

                // Merge "MCXB" data
                MCXDesignIDE.Design.LoadProjectOnlyMCXB(Utils.ReplaceExtension(filename, ".mcxb"));

                return retValue;
            }

            /// <summary>
            /// Reads only the shape file; the device editor uses it after loading its own .mcxb so
            /// that no second .mcxb load follows.
            /// </summary>
            public int LoadProjectFileOnlyMCXS(string filename)
            {
                return base.LoadProjectFile(filename);
            }

            /// <summary>
            /// Design's shape project is copied in before the base save, so the written .mcxs holds
            /// the device editor's current version rather than a stale copy.
            /// </summary>
            public override void SaveProjectFile(string filename)
            {
                if (MCXDesignIDE.Design.MCXShapePrj != null)
                {
                    // Align "MCXS" data if necessary
                    MCXDesignIDE.Shape.mcxData = MCXDesignIDE.Design.MCXShapePrj;
                }

                base.SaveProjectFile(filename);

                // Align "MCXB" data
                MCXDesignIDE.Design.SaveProjectOnlyMCXB(Utils.ReplaceExtension(filename, ".mcxb"));

                // Restore the culture setting to the device culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = Program.DeviceCurrentCulture;
            }

            public void SaveProjectFileOnlyMCXS(string filename)
            {
                base.SaveProjectFile(filename);
            }

            /// <summary>
            /// Lets the static switch handler decide whether the .mcxs must be written before the
            /// data goes back to the device editor.
            /// </summary>
            public bool CheckIfYouNeedToSave()
            {
                return base.CheckIfYouNeedToSaveMcxs();
            }
        }

        #endregion

        #region Editor

        /// <summary>
        /// Device editor variant whose project load and save also carry along the .mcxs file
        /// through the shape editor.
        /// </summary>
        class frmEditor4IDE : MCXDesign.frmEditor
        {
            /// <summary>
            /// After the .mcxb is read, the sibling .mcxs is loaded into Shape and its mcxData
            /// object is shared with Design, so both editors work on one shape project.
            /// </summary>
            public override void LoadProject(string cName)
            {
                base.LoadProject(cName);

                MCXDesignIDE.Shape.LoadProjectFileOnlyMCXS(Utils.ReplaceExtension(cName, ".mcxs"));
                MCXDesignIDE.Design.MCXShapePrj = MCXDesignIDE.Shape.mcxData;

                // Library projects get no switch button, and the device and expansion setting
                // lists are not taken from Shape.
                if (Utils.CheckIfProjectIsLibrary(cName))
                {
                    MCXDesignIDE.mnuSwitchApp.Enabled = false;
                }
                else
                {
                    MCXDesignIDE.mnuSwitchApp.Enabled = true;

                    MCXDesignIDE.Design.MCXDeviceSettingList = MCXDesignIDE.Shape.m_DeviceSettingList;
                    MCXDesignIDE.Design.MCXExpansionSettingList = MCXDesignIDE.Shape.m_ExpansionSettingList;
                }

                // With this flag set, both files are written back at once; SaveProject writes the
                // .mcxb and, for non-library projects, the .mcxs again.
                if (MCXShape.Program.EnableSaveAfterConversion)
                {
                    MCXDesignIDE.Shape.SaveProjectFileOnlyMCXS(Utils.ReplaceExtension(cName, ".mcxs"));
                    SaveProject(cName);
                }
            }

            /// <summary>
            /// Called from the shape editor's load; going to base avoids reloading the .mcxs it has
            /// just read.
            /// </summary>
            public void LoadProjectOnlyMCXB(string cName)
            {
                base.LoadProject(cName);
            }

            /// <summary>
            /// Library projects end up with only the .mcxb; other projects also get the .mcxs,
            /// filled from Design's shape data when it has any.
            /// </summary>
            public override void SaveProject(string cName)
            {
                // Save the "mcxb" file at first
                base.SaveProject(cName);

                if (!Utils.CheckIfProjectIsLibrary(cName))
                {
                    if (MCXDesignIDE.Design.MCXShapePrj != null)
                    {
                        MCXDesignIDE.Shape.mcxData = MCXDesignIDE.Design.MCXShapePrj;
                    }

                    MCXDesignIDE.Shape.SaveProjectFileOnlyMCXS(Utils.ReplaceExtension(cName, ".mcxs"));
                }
            }

            /// <summary>
            /// Follows the same pattern as SaveProject, but after the base shape-project save.
            /// </summary>
            public override void SaveMCXShapeProject(string cName)
            {
                base.SaveMCXShapeProject(cName);

                if (!Utils.CheckIfProjectIsLibrary(cName))
                {
                    if (MCXDesignIDE.Design.MCXShapePrj != null)
                    {
                        MCXDesignIDE.Shape.mcxData = MCXDesignIDE.Design.MCXShapePrj;
                    }

                    MCXDesignIDE.Shape.SaveProjectFileOnlyMCXS(Utils.ReplaceExtension(cName, ".mcxs"));
                }
            }

            /// <summary>
            /// Called from the shape editor's save; going to base keeps the .mcxs from being
            /// written a second time.
            /// </summary>
            public void SaveProjectOnlyMCXB(string cName)
            {
                base.SaveProject(cName);
            }

            /// <summary>
            /// Runs the shape procedure generation only after the device application has been
            /// generated.
            /// </summary>
            public override void GenerateAndCompileApplication()
            {
                base.GenerateAndCompileApplication();

                MCXDesignIDE.Shape.GenerateAndCompileProcedure();
            }
        }

        #endregion

        #region Main

        /// <summary>
        /// Both editors stay null until StartIDE builds them; ShapeIsActive records which one is in
        /// front.
        /// </summary>
        static MCXDesignIDE.frmOne4IDE Shape;
        static MCXDesignIDE.frmEditor4IDE Design;
        static bool ShapeIsActive;
        static ToolStripItem mnuSwitchApp;

        /// <summary>
        /// Builds the splash, design state, container and both editors in this order; Design is
        /// shown last, so it starts in front.
        /// </summary>
        [STAThread]
        static public int StartIDE(string[] args)
        {
            frmSplash tmpSplash = new frmSplash(false);
            tmpSplash.Show();
            tmpSplash.Refresh();

            Program.InitDesign(args);

            MainForm = new MCXDesignIDE();
            Icon tmpIcon = MainForm.Icon;

            InitShape();

            #region Create Shape Editor

            MCXShape.Program.IsRunningIntoDesign = true;

            Shape = new frmOne4IDE();

            Shape.args = new string[0];
            Shape.RetCode = 0;

            Shape.MdiParent = MainForm;

            // Shape's menu bar is hidden, so the switch button goes on its tool bar and its Exit
            // item is rewired to the container's quit handler below.
            Shape.toolStripMainMenu.Items.Add("MCXDesign", MCXDesign.Properties.Resources.icoShift, mnuSwitchApp_Click);
            Shape.menuStripMain.Visible = false;

            ToolStripItem mnu = Utils.GetMenuItemByName(Shape.menuStripMain.Items, "exitToolStripMenuItem");
            mnu.Click += new EventHandler(MainForm.mnuQuit_Click);

            Shape.Icon = tmpIcon;
            Shape.ControlBox = false;
            Shape.MinimizeBox = false;
            Shape.MaximizeBox = true;
            Shape.WindowState = FormWindowState.Maximized;
            Shape.Show();
            Shape.Refresh();
            // False because Design is created and shown after Shape and ends up on top.
            ShapeIsActive = false;

            #endregion Shape Editor

            #region Create Device Editor

            Design = new frmEditor4IDE();

            Design.MdiParent = MainForm;

            // Only Design's switch button is kept, so LoadProject can disable it for library
            // projects.
            mnuSwitchApp = Design.toolStrip1.Items.Add("MCXShape", MCXDesign.Properties.Resources.icoShift, mnuSwitchApp_Click);
            mnuSwitchApp.Name = "mnuSwitchApp";
            Design.menuStrip1.Visible = false;
            // Mono's tool strip panel keeps the hidden menu's row, below which the tool bar is cut off.
            Design.toolStrip1.Location = new Point(3, 0);

            // This swaps the icons: the container takes Design's icon and Design gets the
            // container's original one.
            MainForm.Icon = Design.Icon; // Replace system default icon with Design Icon.

            Design.Icon = tmpIcon;
            Design.imgLogo.Visible = false;

            Design.MinimizeBox = false;
            Design.ControlBox = false;
            Design.MaximizeBox = true;
            Design.WindowState = FormWindowState.Maximized;
            Design.Show();
            Design.Refresh();

            #endregion Device Editor

            tmpSplash.Close();

            // The editors have already been created, but no message loop runs when Devices.ini was
            // missing.
            if (false == QuitApp)
            {
                Application.Run(MainForm);
            }

            Program.DoneDesign();

            return 0;
        }

        /// <summary>
        /// Looks for Devices.ini next to the executable and only records failure in QuitApp,
        /// leaving the exit to StartIDE.
        /// </summary>
        static void InitShape()
        {
            string StartupPath = Application.StartupPath;
            System.IO.FileInfo tmpFile = new System.IO.FileInfo(StartupPath + "\\Devices.ini");
            if (tmpFile.Exists == false)
            {
                MessageBox.Show("File device.ini not found! The program can not start!", "Attention please!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                QuitApp = true;
            }
        }

        /// <summary>
        /// When leaving Shape, a dirty .mcxs is saved under the last project's name and Shape's
        /// data goes to Design, which refreshes its project browser. When leaving Design, its shape
        /// project is handed to Shape, if it has one. The flag flips after either branch.
        /// </summary>
        private static void mnuSwitchApp_Click(object sender, EventArgs e)
        {
            if (Design.MdiParent == null)
            {
                return;
            }

            if (ShapeIsActive)
            {
                if (Shape.CheckIfYouNeedToSave())
                {
                    Shape.SaveProjectFileOnlyMCXS(Utils.ReplaceExtension(Program.GlobalConfig.LastPrj, ".mcxs"));
                }

                Design.MCXShapePrj = Shape.mcxData;
                Design.RefreshPrjBrowserFromMCXS();
                Design.Activate();
            }
            else
            {
                if (Design.MCXShapePrj != null)
                {
                    Shape.mcxData = Design.MCXShapePrj;
                }

                Shape.Activate();
            }

            ShapeIsActive = !ShapeIsActive;
        }

        public void mnuQuit_Click(object sender, EventArgs e)
        {
            // Mono's Application.Exit closes this window before the editors are asked to save, so their
            // Cancel would not keep it open; closing it asks them first.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Close();
            else
                Application.Exit(); // Just exit because we saved everything while child editor was closed. Ignore ".mcxs".
        }

        #endregion Main

        /// <summary>
        /// Window position is restored from and saved to Program.GlobalConfig.EditorWindowPos.
        /// </summary>
        private void MCXDesignIDE_Load(object sender, EventArgs e)
        {
            Program.GlobalConfig.EditorWindowPos.RestoreWindowPosition(this);
        }

        private void MCXDesignIDE_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.GlobalConfig.EditorWindowPos.SaveWindowPosition(this);
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// IsMdiContainer lets both editors become child windows through their MdiParent.
        /// </summary>
        private void InitializeComponent()
        {
            this.mnuDesignIDE = new System.Windows.Forms.MenuStrip();
            this.SuspendLayout();
            // 
            // mnuDesignIDE
            // 
            this.mnuDesignIDE.Location = new System.Drawing.Point(0, 0);
            this.mnuDesignIDE.Name = "mnuDesignIDE";
            this.mnuDesignIDE.Size = new System.Drawing.Size(632, 24);
            this.mnuDesignIDE.TabIndex = 1;
            this.mnuDesignIDE.Text = "mnuDesignIDE";
            // 
            // MCXDesignIDE
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.mnuDesignIDE);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnuDesignIDE;
            this.Name = "MCXDesignIDE";
            this.Text = "MCXDesignIDE";
            this.Load += new System.EventHandler(this.MCXDesignIDE_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MCXDesignIDE_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Designer
    }
}
