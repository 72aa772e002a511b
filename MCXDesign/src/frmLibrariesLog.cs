/*
 * Shows a dialog that compares an old and a new list of libraries by name and lists each library
 * whose version changed or that is missing from the new list. The constructor stores both lists,
 * switches between a notification layout (OK only) and a question layout (YES/NO), and then fills
 * the list view. ShowLibrariesOnList rebuilds the view from the stored lists each time the "Show
 * Only Major" box changes. The caller reads the choice from DialogResult: OK, Yes or No.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MCXDesign;
using System.Collections.Generic;

namespace MCXDesign
{
  /*=========================================================================*/
  public class frmLibrariesLog : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.ListView listViewLibrariesLog;
    private System.Windows.Forms.ColumnHeader colLibName;
    private System.Windows.Forms.ColumnHeader colLibOldVersion;
    private System.Windows.Forms.ColumnHeader colLibNewVersion;
    private System.Windows.Forms.ColumnHeader colLibChangeType;
    private System.Windows.Forms.RichTextBox richTextBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnYES;
    private System.Windows.Forms.Button btnNO;
    private System.Windows.Forms.Label labelQuestion;
    private System.Windows.Forms.CheckBox checkBoxOnlyMajor;

    /// <summary>
    /// Both lists are replaced by the constructor arguments; the empty starting lists only matter
    /// if CheckedChanged fires before that assignment.
    /// </summary>
    List<GraphicItem_Library> m_oldList = new List<GraphicItem_Library>();
    List<GraphicItem_Library> m_newList = new List<GraphicItem_Library>();

    /*------------------------------------------------------------------------*/
    //Constructor
    public frmLibrariesLog(List<GraphicItem_Library> oldList, List<GraphicItem_Library> newList, bool onlyNotification)
    {
      InitializeComponent();

      // The lists are stored before the checkbox is set, because setting Checked to true raises
      // CheckedChanged, and that handler rebuilds the view from these fields.
      m_oldList = oldList;
      m_newList = newList;

      //Questions or Notification
      if (onlyNotification == true)
      {
        this.btnOK.Visible = true;
        this.btnYES.Visible = false;
        this.btnNO.Visible = false;
        this.labelQuestion.Visible = false;
        checkBoxOnlyMajor.Checked = false;
      }
      else
      {
        this.btnOK.Visible = false;
        this.btnYES.Visible = true;
        this.btnNO.Visible = true;
        this.labelQuestion.Visible = true;
        // Question mode starts filtered to Major and Missing changes; notification mode starts
        // with every change shown.
        checkBoxOnlyMajor.Checked = true;
      }

      //List libraries on ListView
      ShowLibrariesOnList(m_oldList, m_newList);
    }

    /*------------------------------------------------------------------------*/
    //Reinicializa a lista
    private void ShowLibrariesOnList(List<GraphicItem_Library> oldList, List<GraphicItem_Library> newList)
    {
      // Clears first so each call is a full rebuild; only entries of oldList are walked, so a
      // library that exists only in newList never appears.
      listViewLibrariesLog.Items.Clear();
      if (oldList.Count <= 0)
        return;

      //Verifica se existes mudanças na versão...
      for (int i = 0; i < oldList.Count; i++)
      {
        bool diffVersion = false;
        var diffVersionName = string.Empty;
        var diffVersionType = string.Empty;

        //Verifica a versao
        int foundIndex = newList.FindIndex(item => item.Name == oldList[i].Name);
        if (foundIndex >= 0)
        {
          //Verificando se a versao é diferente...
          if (newList[foundIndex].LibraryVersion != oldList[i].LibraryVersion)
          {
            diffVersionName = Utils.FormatVersionNumber(newList[foundIndex].LibraryVersion);

            //Verificando o tipo da mudança na versao
            int diffVersionMajor = Math.Abs((newList[foundIndex].LibraryVersion / 1000000) - (oldList[i].LibraryVersion / 1000000));
            if (diffVersionMajor > 0)
              diffVersionType = "Major";
            else
            {
              // Continuing the example, minors 2 and 3 differ by 1, so the type is "Minor"; if
              // both major and minor match, any other difference is "Patch".
              int diffVersionMinor = Math.Abs((newList[foundIndex].LibraryVersion % 1000000 / 10000) - ((oldList[i].LibraryVersion % 1000000)) / 10000);
              if (diffVersionMinor > 0)
                diffVersionType = "Minor";
              else
                diffVersionType = "Patch";
            }
            diffVersion = true;
          }
        }
        else
        {
          diffVersionName = "Missing";
          diffVersionType = "Missing";
          diffVersion = true;
        }

        //ADICIONA O ITEM NA LISTVIEW
        if (diffVersion == true)
        {
          //Preenche a lista com todas as mudanças nas versões
          if (this.checkBoxOnlyMajor.Checked == false || (this.checkBoxOnlyMajor.Checked == true && (diffVersionType == "Major" || diffVersionType == "Missing")))
          {
            string nameLib = string.Empty;
            // A LibraryFile that starts with ".." is labelled as a project library, and anything
            // else is labelled as a system library.
            if (oldList[i].LibraryFile.Substring(0, 2) == "..") // Project
              nameLib = "Project Library: ";
            else
              nameLib = "System Library: "; // Prog/Library
            nameLib = nameLib + oldList[i].Name;

            ListViewItem item = new ListViewItem(nameLib);
            item.SubItems.Add(Utils.FormatVersionNumber(oldList[i].LibraryVersion));
            item.SubItems.Add(diffVersionName);
            item.SubItems.Add(diffVersionType);
            // Tag keeps the old library object and Name keeps the plain library name, without the
            // label prefix shown in the first column.
            item.Tag = oldList[i];
            item.Name = oldList[i].Name;
            listViewLibrariesLog.Items.Add(item);
          }
        }
      }
    }

    #region Eventos
    private void btnOK_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnYES_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Yes;
      Close();
    }

    private void btnNO_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.No;
      Close();
    }

    private void checkBoxOnlyMajor_CheckedChanged(object sender, EventArgs e)
    {
      //Refaz a lista
      ShowLibrariesOnList(m_oldList, m_newList);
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLibrariesLog));
      this.btnOK = new System.Windows.Forms.Button();
      this.listViewLibrariesLog = new System.Windows.Forms.ListView();
      this.colLibName = new System.Windows.Forms.ColumnHeader();
      this.colLibOldVersion = new System.Windows.Forms.ColumnHeader();
      this.colLibNewVersion = new System.Windows.Forms.ColumnHeader();
      this.colLibChangeType = new System.Windows.Forms.ColumnHeader();
      this.richTextBox1 = new System.Windows.Forms.RichTextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.btnYES = new System.Windows.Forms.Button();
      this.btnNO = new System.Windows.Forms.Button();
      this.labelQuestion = new System.Windows.Forms.Label();
      this.checkBoxOnlyMajor = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      //
      // btnOK
      //
      this.btnOK.Location = new System.Drawing.Point(309, 461);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(111, 28);
      this.btnOK.TabIndex = 0;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      //
      // listViewLibrariesLog
      //
      this.listViewLibrariesLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.colLibName,
        this.colLibOldVersion,
        this.colLibNewVersion,
        this.colLibChangeType});
      this.listViewLibrariesLog.FullRowSelect = true;
      this.listViewLibrariesLog.GridLines = true;
      this.listViewLibrariesLog.HideSelection = false;
      this.listViewLibrariesLog.Location = new System.Drawing.Point(3, 3);
      this.listViewLibrariesLog.Name = "listViewLibrariesLog";
      this.listViewLibrariesLog.Size = new System.Drawing.Size(741, 312);
      this.listViewLibrariesLog.TabIndex = 1;
      this.listViewLibrariesLog.UseCompatibleStateImageBehavior = false;
      this.listViewLibrariesLog.View = System.Windows.Forms.View.Details;
      //
      // colLibName
      //
      this.colLibName.Text = "Library Name";
      this.colLibName.Width = 320;
      //
      // colLibOldVersion
      //
      this.colLibOldVersion.Text = "Old Version";
      this.colLibOldVersion.Width = 130;
      //
      // colLibNewVersion
      //
      this.colLibNewVersion.Text = "New Version";
      this.colLibNewVersion.Width = 130;
      //
      // colLibChangeType
      //
      this.colLibChangeType.Text = "Change Type";
      this.colLibChangeType.Width = 130;
      //
      // richTextBox1
      //
      this.richTextBox1.BackColor = System.Drawing.Color.LightYellow;
      this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.richTextBox1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.richTextBox1.ForeColor = System.Drawing.Color.Black;
      this.richTextBox1.Location = new System.Drawing.Point(3, 354);
      this.richTextBox1.Name = "richTextBox1";
      this.richTextBox1.Size = new System.Drawing.Size(743, 94);
      this.richTextBox1.TabIndex = 2;
      this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label1.Location = new System.Drawing.Point(0, 337);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(55, 14);
      this.label1.TabIndex = 3;
      this.label1.Text = "Legend";
      //
      // btnYES
      //
      this.btnYES.Location = new System.Drawing.Point(278, 461);
      this.btnYES.Name = "btnYES";
      this.btnYES.Size = new System.Drawing.Size(84, 28);
      this.btnYES.TabIndex = 4;
      this.btnYES.Text = "YES";
      this.btnYES.UseVisualStyleBackColor = true;
      this.btnYES.Click += new System.EventHandler(this.btnYES_Click);
      //
      // btnNO
      //
      this.btnNO.Location = new System.Drawing.Point(368, 461);
      this.btnNO.Name = "btnNO";
      this.btnNO.Size = new System.Drawing.Size(82, 28);
      this.btnNO.TabIndex = 5;
      this.btnNO.Text = "NO";
      this.btnNO.UseVisualStyleBackColor = true;
      this.btnNO.Click += new System.EventHandler(this.btnNO_Click);
      //
      // labelQuestion
      //
      this.labelQuestion.BackColor = System.Drawing.Color.Transparent;
      this.labelQuestion.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelQuestion.ForeColor = System.Drawing.Color.DarkRed;
      this.labelQuestion.Location = new System.Drawing.Point(9, 451);
      this.labelQuestion.Name = "labelQuestion";
      this.labelQuestion.Size = new System.Drawing.Size(263, 47);
      this.labelQuestion.TabIndex = 6;
      this.labelQuestion.Text = "Are you sure you want to save your project?";
      this.labelQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      //
      // checkBoxOnlyMajor
      //
      this.checkBoxOnlyMajor.AutoSize = true;
      this.checkBoxOnlyMajor.Location = new System.Drawing.Point(148, 321);
      this.checkBoxOnlyMajor.Name = "checkBoxOnlyMajor";
      this.checkBoxOnlyMajor.Size = new System.Drawing.Size(123, 17);
      this.checkBoxOnlyMajor.TabIndex = 7;
      this.checkBoxOnlyMajor.Text = "Show Only Major";
      this.checkBoxOnlyMajor.UseVisualStyleBackColor = true;
      this.checkBoxOnlyMajor.CheckedChanged += new System.EventHandler(this.checkBoxOnlyMajor_CheckedChanged);
      //
      // frmLibrariesLog
      //
      this.AcceptButton = this.btnYES;
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnNO;
      this.ClientSize = new System.Drawing.Size(749, 501);
      this.Controls.Add(this.checkBoxOnlyMajor);
      this.Controls.Add(this.labelQuestion);
      this.Controls.Add(this.btnNO);
      this.Controls.Add(this.btnYES);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.richTextBox1);
      this.Controls.Add(this.listViewLibrariesLog);
      this.Controls.Add(this.btnOK);
      this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmLibrariesLog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Libraries Log";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
