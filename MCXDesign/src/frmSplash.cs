/*
 * Builds a borderless splash window. A label filling the window shows the program name over a line
 * that depends on the constructor flag: "Loading project..." for true, "Starting..." for false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MCXDesign
{
    /// <summary>
    /// Shown while the IDE starts (false) or while a project loads (true).
    /// </summary>
    public class frmSplash : Form
    {
        public frmSplash(bool bLoadingProject)
        {
            Label labelSplash = new Label();
            labelSplash.Name = "labelSplash";
            labelSplash.Text = bLoadingProject ? "MCXDesign\n\nLoading project..." : "MCXDesign\n\nStarting...";
            labelSplash.TextAlign = ContentAlignment.MiddleCenter;
            labelSplash.Dock = DockStyle.Fill;

            this.Controls.Add(labelSplash);
            this.ClientSize = new Size(320, 120);
            // With no border the window has no title bar or close box, so closing it is left to
            // the code that shows it.
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "frmSplash";
            this.Text = "MCXDesign";
        }
    }
}
