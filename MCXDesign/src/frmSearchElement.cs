/*
 * Shows a small dialog with two choices, each paired with a text box prefilled by the caller. The
 * public fields are written only by the Search button's click handler, which runs before the
 * dialog closes with OK. After Cancel, VariableName and LabelName stay null and QueryType stays 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// Asks what to search: a variable name (query type 0) or the label of a parameter or alarm
    /// (query type 1). The caller reads VariableName, LabelName and QueryType after OK.
    /// </summary>
    public class frmSearchElement : Form
    {
        public string VariableName;
        public string LabelName;
        /// <summary>
        /// 1 means label search; 0 means variable-name search.
        /// </summary>
        public byte QueryType;

        private RadioButton rbVariable;
        private RadioButton rbLabel;
        private TextBox txtVariableName;
        private TextBox txtLabelName;

        public frmSearchElement(string variableName, string labelName, byte queryType)
        {
            rbVariable = AddChoice("rbVariable", "Variable name", 12);
            txtVariableName = AddField("txtVariableName", variableName, 12);
            rbLabel = AddChoice("rbLabel", "Parameter or alarm label", 42);
            txtLabelName = AddField("txtLabelName", labelName, 42);
            // Any query type other than 1, such as 0 or 2, checks the variable choice.
            rbVariable.Checked = (queryType != 1);
            rbLabel.Checked = (queryType == 1);

            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "Search";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(236, 78);
            // Both text boxes are read whichever choice is checked, so the caller gets both
            // values.
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(318, 78);

            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(404, 114);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmSearchElement";
            this.Text = "Search";
        }

        private RadioButton AddChoice(string name, string text, int y)
        {
            RadioButton choice = new RadioButton();
            choice.Name = name;
            choice.Text = text;
            choice.Location = new Point(12, y);
            choice.Size = new Size(180, 20);
            this.Controls.Add(choice);
            return choice;
        }

        private TextBox AddField(string name, string text, int y)
        {
            TextBox field = new TextBox();
            field.Name = name;
            field.Text = text;
            field.Location = new Point(196, y);
            field.Size = new Size(196, 20);
            this.Controls.Add(field);
            return field;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Surrounding spaces are trimmed, so "  Temp " is returned as "Temp".
            VariableName = txtVariableName.Text.Trim();
            LabelName = txtLabelName.Text.Trim();
            // The checked radio button decides the type, not the text box the user typed into.
            QueryType = (byte)(rbLabel.Checked ? 1 : 0);
        }
    }
}
