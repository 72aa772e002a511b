/*
 * Builds a fixed dialog with four captioned fields in rows 30 pixels apart. Three constructors
 * chain one to the next. The parameterless one starts on analog input. The one taking a type sets
 * that type and locks the combo box. The full one also fills the texts and makes the variable name
 * read-only. The public fields are copied from the controls only when OK is clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// Edits a virtual I/O function: its I/O type (0 analog input, 1 analog output, 2 digital
    /// input, 3 digital output), label, variable name and description, read back by the caller
    /// after OK. Add asks for everything; Insert fixes the type to the group it inserts into;
    /// Edit also keeps the variable name, which the drawings use.
    /// </summary>
    public class frmVirtualFunction : Form
    {
        public string Label;
        public string VariableName;
        public string Description;
        /// <summary>
        /// Stores the combo box index, so the order of the four entries added to the combo box
        /// defines the numbering.
        /// </summary>
        public byte IOType;

        private ComboBox cmbIOType;
        private TextBox txtLabel;
        private TextBox txtVariableName;
        private TextBox txtDescription;

        public frmVirtualFunction()
        {
            cmbIOType = new ComboBox();
            cmbIOType.Name = "cmbIOType";
            cmbIOType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbIOType.Items.AddRange(new object[] { "Analog input", "Analog output", "Digital input", "Digital output" });
            cmbIOType.SelectedIndex = 0;
            AddField("I/O type", cmbIOType, 12);
            txtLabel = new TextBox();
            txtLabel.Name = "txtLabel";
            AddField("Label", txtLabel, 42);
            txtVariableName = new TextBox();
            txtVariableName.Name = "txtVariableName";
            AddField("Variable name", txtVariableName, 72);
            txtDescription = new TextBox();
            txtDescription.Name = "txtDescription";
            AddField("Description", txtDescription, 102);

            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(172, 140);
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(256, 140);

            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(344, 176);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "frmVirtualFunction";
            this.Text = "Virtual Function";
        }

        /// <summary>
        /// ioType becomes the combo box index, so it must be 0 to 3; the combo box rejects any
        /// other value.
        /// </summary>
        public frmVirtualFunction(byte ioType) : this()
        {
            cmbIOType.SelectedIndex = ioType;
            cmbIOType.Enabled = false;
        }

        /// <summary>
        /// This calls this(ioType) first, so the type is locked as well as the variable name.
        /// </summary>
        public frmVirtualFunction(byte ioType, string label, string variableName, string description) : this(ioType)
        {
            txtLabel.Text = label;
            txtVariableName.Text = variableName;
            txtVariableName.ReadOnly = true;
            txtDescription.Text = description;
        }

        /// <summary>
        /// Each caption is placed 3 pixels lower than its field so the text lines up with the
        /// field's text, and every field gets the same width.
        /// </summary>
        private void AddField(string caption, Control field, int y)
        {
            Label lbl = new Label();
            lbl.Text = caption;
            lbl.Location = new Point(12, y + 3);
            lbl.Size = new Size(100, 20);
            field.Location = new Point(116, y);
            field.Size = new Size(216, 20);
            this.Controls.Add(lbl);
            this.Controls.Add(field);
        }

        /// <summary>
        /// After Cancel this does not run, so the strings stay null and IOType stays 0.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The list starts at index 0 and can only be picked from, so the index is one of the
            // four entries.
            IOType = (byte)cmbIOType.SelectedIndex;
            Label = txtLabel.Text;
            VariableName = txtVariableName.Text;
            Description = txtDescription.Text;
        }
    }
}
