/*
 * Collects a project name, a parent folder and a template for a new project, and returns them
 * through public properties when DialogResult is OK. On load, each subfolder of the application's
 * Templates folder becomes a list item, with its TemplateInfo.xml description and optional
 * TemplateIcon.png. Selecting an item sets NewProjectType, TemplateFolderPath and the folder label
 * text. The apply button checks the selection, the name and the folder before closing the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using MCXDesign;


namespace MCXDesign
{
  /*=========================================================================*/
  public class frmNewProject : Form
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TextBox txtProjectName;
    private System.Windows.Forms.TextBox txtProjectParentPath;
    private System.Windows.Forms.Button btnLoadParentDir;
    private System.Windows.Forms.Button btnApply;
    private System.Windows.Forms.Label labelPrjName;
    private System.Windows.Forms.Label labelPrjFolder;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label labelPrjType;
    private System.Windows.Forms.ListView lvTemplates;

    /// <summary>
    /// NewProjectName and NewProjectParentPath are copied from the text boxes when Apply is
    /// pressed; NewProjectType and TemplateFolderPath are set earlier, on selection change.
    /// </summary>
    public string NewProjectName { get; set; }
    public string NewProjectParentPath { get; set; }
    public byte NewProjectType { get; set; }
    public string TemplateFolderPath { get; set; }
    private string m_StartPath;

    /*------------------------------------------------------------------------*/
    //Constructor
    public frmNewProject(string initialPath)
    {
      InitializeComponent();

      NewProjectName = string.Empty;
      NewProjectParentPath = string.Empty;

      // Used only as the folder the browse dialog opens in.
      m_StartPath = initialPath;
    }


    #region Eventos
    private void btnCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void btnApply_Click(object sender, EventArgs e)
    {
      //Validando algumas informções
      TemplateInfo templateInfoSelected = GetSelectedTemplateInfo();
      if (templateInfoSelected == null)
      {
        MessageBox.Show("Project Type is not selected!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }

      // The text box is the source of truth here, so a path typed by hand replaces one picked
      // through the browse button.
      NewProjectName = txtProjectName.Text;
      NewProjectParentPath = txtProjectParentPath.Text;

      if (NewProjectName == string.Empty)
      {
        MessageBox.Show("Project Name is not valid!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }

      if (NewProjectParentPath == string.Empty)
      {
        MessageBox.Show("Project Folder is not valid!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }

      // Only checks that the parent folder exists; the name itself is not checked against the file
      // system.
      var dir = new DirectoryInfo(NewProjectParentPath);
      if (!dir.Exists)
      {
        MessageBox.Show("Project Folder Path not found!", "Attention", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      }
      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnLoadParentDir_Click(object sender, EventArgs e)
    {
      using FolderBrowserDialog fb = new FolderBrowserDialog();
      fb.ShowNewFolderButton = true;
      fb.SelectedPath = m_StartPath;

      DialogResult result = fb.ShowDialog();
      if (result == DialogResult.OK)
      {
      // Both the property and the text box are set, but Apply reads the text box again.
      NewProjectParentPath = fb.SelectedPath;
        txtProjectParentPath.Text = fb.SelectedPath;
      }
    }

    private void frmNewProject_Load(object sender, EventArgs e)
    {
      //Coletando os tipos que existem disponiveis
      string templatesPath = Program.AppBinPath + "Templates";
      lvTemplates.Items.Clear();

      if (!Directory.Exists(templatesPath))
        return;

      var templatesList = Directory.GetDirectories(templatesPath);
      int icoIndex = 0;
      for (int i = 0; i < templatesList.Length; i ++)
      {
        var info = new TemplateInfo();
        // Each template folder is read as XML into TemplateInfo; Directory is then overwritten
        // with the folder path so the selection can locate the template.
        info = (TemplateInfo)Utils.LoadXMLParams(templatesList[i] + @"\TemplateInfo.xml", info);
        info.Directory = templatesList[i];

        var lvItem = new ListViewItem();
        // The folder name serves as the item key and as the fallback text when Description is null
        // or empty.
        lvItem.Name = Path.GetFileName(templatesList[i]);

        //Colocando o nome do template na listbox
        if (info.Description is object && info.Description != "")
          lvItem.Text = info.Description;
        else
          lvItem.Text = lvItem.Name;

        //Colocando o icon do template
        if (File.Exists(templatesList[i] + @"\TemplateIcon.png"))
        {
          //Create ImageList
          if (lvTemplates.SmallImageList is null)
          {
            lvTemplates.SmallImageList = new ImageList();
            lvTemplates.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
            lvTemplates.SmallImageList.ImageSize = new Size(16, 16);

            lvTemplates.LargeImageList = new ImageList();
            lvTemplates.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
            lvTemplates.LargeImageList.ImageSize = new Size(32, 32);
          }

          lvTemplates.LargeImageList.Images.Add(Image.FromFile(templatesList[i] + @"\TemplateIcon.png"));
          lvTemplates.SmallImageList.Images.Add(Image.FromFile(templatesList[i] + @"\TemplateIcon.png"));
          // icoIndex counts only added images, so it stays in step with the image lists even when
          // some templates have no icon; e.g. if the icons are in folders 0 and 2, those items get
          // image indexes 0 and 1.
          lvItem.ImageIndex = icoIndex++;
        }

        lvItem.Tag = info;
        lvTemplates.Items.Add(lvItem);
      }

      // The large icon view is used only if at least one icon was loaded; otherwise the designer's
      // List view stays.
      if (lvTemplates.LargeImageList is object)
        lvTemplates.View = View.LargeIcon ;

      //Selecionando o primeiro item
      if (lvTemplates.Items.Count > 0)
        lvTemplates.Items[0].Selected = true;
    }

    public TemplateInfo GetSelectedTemplateInfo()
    {
      // Returns null unless exactly one item is selected; MultiSelect is false, so in practice
      // this means nothing is selected.
      if (lvTemplates.SelectedItems.Count != 1)
        return null;

      return (TemplateInfo)lvTemplates.SelectedItems[0].Tag;
    }

    private void lvTemplates_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      //Apontar o texto correspondente ao tipo do diretorio especificado.
      TemplateInfo templateInfoSelected = GetSelectedTemplateInfo();
      // The event also fires for the item being deselected; then nothing is selected and the
      // previous type and folder values are kept.
      if (templateInfoSelected is object)
      {
        //Informações do tipo que foi selecionado...
        if (templateInfoSelected.Type.ToUpper() == "APPLICATION")
        {
          NewProjectType = (byte)ProjectType.Application;
          labelPrjFolder.Text = "Project Parent Folder";
        }
        else
        {
          NewProjectType = (byte)ProjectType.Library;
          labelPrjFolder.Text = "Project Folder For Library";
        }

        TemplateFolderPath = templateInfoSelected.Directory;
      }
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.txtProjectName = new System.Windows.Forms.TextBox();
      this.txtProjectParentPath = new System.Windows.Forms.TextBox();
      this.btnLoadParentDir = new System.Windows.Forms.Button();
      this.btnApply = new System.Windows.Forms.Button();
      this.labelPrjName = new System.Windows.Forms.Label();
      this.labelPrjFolder = new System.Windows.Forms.Label();
      this.btnCancel = new System.Windows.Forms.Button();
      this.labelPrjType = new System.Windows.Forms.Label();
      this.lvTemplates = new System.Windows.Forms.ListView();
      this.SuspendLayout();
      //
      // txtProjectName
      //
      this.txtProjectName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtProjectName.Location = new System.Drawing.Point(272, 64);
      this.txtProjectName.Name = "txtProjectName";
      this.txtProjectName.Size = new System.Drawing.Size(440, 21);
      this.txtProjectName.TabIndex = 0;
      //
      // txtProjectParentPath
      //
      this.txtProjectParentPath.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtProjectParentPath.Location = new System.Drawing.Point(272, 124);
      this.txtProjectParentPath.Name = "txtProjectParentPath";
      this.txtProjectParentPath.Size = new System.Drawing.Size(438, 21);
      this.txtProjectParentPath.TabIndex = 1;
      //
      // btnLoadParentDir
      //
      this.btnLoadParentDir.Location = new System.Drawing.Point(713, 122);
      this.btnLoadParentDir.Name = "btnLoadParentDir";
      this.btnLoadParentDir.Size = new System.Drawing.Size(80, 22);
      this.btnLoadParentDir.TabIndex = 2;
      this.btnLoadParentDir.Text = "Search";
      this.btnLoadParentDir.UseVisualStyleBackColor = true;
      this.btnLoadParentDir.Click += new System.EventHandler(this.btnLoadParentDir_Click);
      //
      // btnApply
      //
      this.btnApply.Location = new System.Drawing.Point(361, 196);
      this.btnApply.Name = "btnApply";
      this.btnApply.Size = new System.Drawing.Size(159, 24);
      this.btnApply.TabIndex = 3;
      this.btnApply.Text = "Create New Project";
      this.btnApply.UseVisualStyleBackColor = true;
      this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
      //
      // labelPrjName
      //
      this.labelPrjName.AutoSize = true;
      this.labelPrjName.Location = new System.Drawing.Point(269, 48);
      this.labelPrjName.Name = "labelPrjName";
      this.labelPrjName.Size = new System.Drawing.Size(84, 13);
      this.labelPrjName.TabIndex = 4;
      this.labelPrjName.Text = "Project Name";
      //
      // labelPrjFolder
      //
      this.labelPrjFolder.AutoSize = true;
      this.labelPrjFolder.Location = new System.Drawing.Point(269, 108);
      this.labelPrjFolder.Name = "labelPrjFolder";
      this.labelPrjFolder.Size = new System.Drawing.Size(127, 13);
      this.labelPrjFolder.TabIndex = 5;
      this.labelPrjFolder.Text = "Project Parent Folder";
      //
      // btnCancel
      //
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(526, 196);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(150, 25);
      this.btnCancel.TabIndex = 6;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      //
      // labelPrjType
      //
      this.labelPrjType.AutoSize = true;
      this.labelPrjType.Location = new System.Drawing.Point(12, 9);
      this.labelPrjType.Name = "labelPrjType";
      this.labelPrjType.Size = new System.Drawing.Size(79, 13);
      this.labelPrjType.TabIndex = 7;
      this.labelPrjType.Text = "Project Type";
      //
      // lvTemplates
      //
      this.lvTemplates.FullRowSelect = true;
      this.lvTemplates.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lvTemplates.HideSelection = false;
      this.lvTemplates.Location = new System.Drawing.Point(12, 27);
      this.lvTemplates.MultiSelect = false;
      this.lvTemplates.Name = "lvTemplates";
      this.lvTemplates.Size = new System.Drawing.Size(232, 199);
      this.lvTemplates.TabIndex = 10;
      this.lvTemplates.UseCompatibleStateImageBehavior = false;
      this.lvTemplates.View = System.Windows.Forms.View.List;
      this.lvTemplates.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvTemplates_ItemSelectionChanged);
      //
      // frmNewProject
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(805, 232);
      this.Controls.Add(this.lvTemplates);
      this.Controls.Add(this.labelPrjType);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.labelPrjFolder);
      this.Controls.Add(this.labelPrjName);
      this.Controls.Add(this.btnApply);
      this.Controls.Add(this.btnLoadParentDir);
      this.Controls.Add(this.txtProjectParentPath);
      this.Controls.Add(this.txtProjectName);
      this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmNewProject";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "New Project";
      this.Load += new System.EventHandler(this.frmNewProject_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Fields are filled from TemplateInfo.xml during load and are held in each list item's Tag.
    /// </summary>
    public class TemplateInfo
    {
      public string Description;
      public string Type;
      public string DefaultPrjName;
      public string Directory;
    }
  }
}
