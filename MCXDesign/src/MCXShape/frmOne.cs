using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using MCXDesign;

namespace MCXShape
{
    /// <summary>
    /// The shape editor: it loads the .mcxs device data of a project into mcxData, shows it in a
    /// property grid where the user edits it, and saves it back. The IDE hides its menu and drives
    /// it through LoadProjectFile, SaveProjectFile and mcxData.
    /// </summary>
    public class frmOne : Form
    {
        public string[] args = new string[0];
        public int RetCode;

        /// <summary>Controllers and expansions of Devices.ini.</summary>
        public List<DeviceSettings> m_DeviceSettingList;
        public List<DeviceSettings> m_ExpansionSettingList;

        private MCXShapeData m_mcxData;
        private string m_FileName;
        // The data as last loaded or saved, to tell whether there are changes to save.
        private string m_SavedData;

        public frmOne()
        {
            InitializeComponent();

            TProjectManager devices = new TProjectManager();
            devices.ReadDevicesIniSettings();
            m_DeviceSettingList = devices.DevicesIniSettingList.FindAll(d => !MCXDesign.Utils.IsMcxExpansionElement(d.Code));
            m_ExpansionSettingList = devices.DevicesIniSettingList.FindAll(d => MCXDesign.Utils.IsMcxExpansionElement(d.Code));

            mcxData = new MCXShapeData();
            m_SavedData = MCXDesign.Utils.SaveXMLParamsToString(mcxData);
        }

        public MCXShapeData mcxData
        {
            get { return m_mcxData; }
            set
            {
                m_mcxData = value;
                propertyGridData.SelectedObject = value;
            }
        }

        /// <summary>
        /// Loads a .mcxs file; a missing or unreadable file gives empty data. Returns 1 when the
        /// file exists, else 0.
        /// </summary>
        public virtual int LoadProjectFile(string filename)
        {
            mcxData = (MCXShapeData)MCXDesign.Utils.LoadXMLParams(filename, new MCXShapeData());
            m_SavedData = MCXDesign.Utils.SaveXMLParamsToString(mcxData);
            SetFileName(filename);
            return File.Exists(filename) ? 1 : 0;
        }

        public virtual void SaveProjectFile(string filename)
        {
            MCXDesign.Utils.SaveXMLParams(filename, mcxData);
            m_SavedData = MCXDesign.Utils.SaveXMLParamsToString(mcxData);
            SetFileName(filename);
        }

        /// <summary>
        /// True when mcxData differs from the file as last loaded or saved.
        /// </summary>
        protected bool CheckIfYouNeedToSaveMcxs()
        {
            return MCXDesign.Utils.SaveXMLParamsToString(mcxData) != m_SavedData;
        }

        /// <summary>
        /// Builds the application of the open project in its App folder with the tools beside the
        /// program: writes the string table of each language (text_&lt;code&gt;.rc) and lists them in
        /// the package of App/resources.xml, pre-compiles main.c with dvmcc (it takes in the
        /// sources the block editor writes on save; -pl marks the source lines for the debugger),
        /// then packs App/app.pk with nvmresc, checked
        /// against the project's controller. The tools' messages are shown; the first tool that
        /// fails stops the build, and the message names it.
        /// </summary>
        public void GenerateAndCompileProcedure()
        {
            if (m_FileName == null)
            {
                MessageBox.Show("No project is open.", "Save And Compile", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string app = Path.Combine(Path.GetDirectoryName(m_FileName), "App");
            string bin = MCXDesign.Program.AppBinPath;
            StringBuilder log = new StringBuilder();
            bool ok;
            try
            {
                WriteStringTables(app);
                ok = RunTool(log, bin, "dvmcc", app, "-c", "main.c", "-o", "main.o", "-pl", "-ep", bin)
                    && RunTool(log, bin, "nvmresc", app, "-pk", "-c", "resources.xml", "-o", "app.pk", "-march=" + mcxData.MCXModel.ToLower());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException || e is Win32Exception)
            {
                log.AppendLine(e.Message);
                ok = false;
            }
            MessageBox.Show(log.ToString(), ok ? "Save And Compile" : "Save And Compile failed", MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        /// <summary>
        /// One table per language, its lines "id, text" from the application strings; the
        /// package's text entries of resources.xml are made anew from them, each with its
        /// language's font (font_WE.bin when none) and that font's .def.
        /// </summary>
        private void WriteStringTables(string app)
        {
            string resources = Path.Combine(app, "resources.xml");
            XDocument doc = XDocument.Load(resources);
            XElement package = doc.Root.Element("package");
            package.Elements("text").Remove();
            for (int i = 0; i < mcxData.LanguageList.Count; i++)
            {
                Language language = mcxData.LanguageList[i];
                StringBuilder table = new StringBuilder();
                for (int s = 0; s < mcxData.GeneralStringsInstance.AppStringList.Count; s++)
                    table.AppendLine(s + ", \"" + (mcxData.GeneralStringsInstance.AppStringList[s].Name ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                string rc = "text_" + language.Code + ".rc";
                File.WriteAllText(Path.Combine(app, rc), table.ToString());
                string font = String.IsNullOrEmpty(language.FontFileName) ? "font_WE.bin" : language.FontFileName;
                string def = String.IsNullOrEmpty(language.DefFileName) ? font.Replace(".bin", ".def") : language.DefFileName;
                package.Add(new XElement("text", new XAttribute("lang", i + 1), new XAttribute("src", rc), new XAttribute("font", font), new XAttribute("chars_file", def)));
            }
            doc.Save(resources);
        }

        /// <summary>Runs a tool of the program's folder in dir, adds what it printed to log; false when it failed.</summary>
        private static bool RunTool(StringBuilder log, string bin, string tool, string dir, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(bin + tool + ".exe", "\"" + String.Join("\" \"", args) + "\"");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WorkingDirectory = dir;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            log.AppendLine("> " + tool + " " + String.Join(" ", args));
            using (Process process = Process.Start(psi))
            {
                var errors = process.StandardError.ReadToEndAsync();
                log.Append(process.StandardOutput.ReadToEnd());
                log.Append(errors.Result);
                process.WaitForExit();
                if (process.ExitCode == 0)
                    return true;
                log.AppendLine(tool + " stopped the build (exit code " + process.ExitCode + ").");
                return false;
            }
        }

        private void SetFileName(string filename)
        {
            m_FileName = filename;
            this.Text = "MCXShape  -  " + filename;
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "MCX Shape files (*.mcxs)|*.mcxs|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                LoadProjectFile(openFileDialog.FileName);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_FileName != null)
            {
                SaveProjectFile(m_FileName);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Designer

        private IContainer components = null;
        public MenuStrip menuStripMain;
        public ToolStrip toolStripMainMenu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private PropertyGrid propertyGridData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuStripMain = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMainMenu = new ToolStrip();
            this.propertyGridData = new PropertyGrid();
            this.menuStripMain.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStripMain
            //
            this.menuStripMain.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem });
            this.menuStripMain.Name = "menuStripMain";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.openToolStripMenuItem, this.saveToolStripMenuItem, this.exitToolStripMenuItem });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new EventHandler(this.saveToolStripMenuItem_Click);
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            //
            // toolStripMainMenu
            //
            this.toolStripMainMenu.Name = "toolStripMainMenu";
            //
            // propertyGridData
            //
            this.propertyGridData.Dock = DockStyle.Fill;
            this.propertyGridData.Name = "propertyGridData";
            //
            // frmOne
            //
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.propertyGridData);
            this.Controls.Add(this.toolStripMainMenu);
            this.Controls.Add(this.menuStripMain);
            this.MainMenuStrip = this.menuStripMain;
            this.Name = "frmOne";
            this.Text = "MCXShape";
            this.menuStripMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Designer
    }
}
