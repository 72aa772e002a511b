using System;
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// The licence lock. No licence can be installed on this copy: CheckLock tells the user that
    /// the copy is locked and refuses, so the program ends before any editor opens.
    /// </summary>
    public class frmCodeReq : Form
    {
        public static bool CheckLock(out string userName)
        {
            userName = string.Empty;
            using (frmCodeReq lockForm = new frmCodeReq())
            {
                lockForm.ShowDialog();
            }
            return false;
        }

        public frmCodeReq()
        {
            Label labelLocked = new Label();
            labelLocked.Name = "labelLocked";
            labelLocked.Text = "This copy of MCXDesign is locked: it has no licence for this computer.";
            labelLocked.Location = new Point(12, 12);
            labelLocked.Size = new Size(360, 40);

            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(150, 60);

            this.Controls.Add(labelLocked);
            this.Controls.Add(btnOK);
            this.AcceptButton = btnOK;
            this.ClientSize = new Size(384, 96);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "frmCodeReq";
            this.Text = "MCXDesign licence";
        }
    }
}
