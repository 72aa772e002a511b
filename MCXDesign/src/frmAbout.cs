/*
 * Shows an About window with the user or trial title, a version string built from packed numbers
 * and the executable's last write date, then checks in the background for a newer version. Load
 * fills the labels and starts the worker. DoWork stores the downloaded version info in WebVersion.
 * The completed handler compares it with the application's version and reveals the link label. OK
 * cancels a running check before closing, so a late result shows nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace MCXDesign
{
    public class frmAbout : System.Windows.Forms.Form
    {
        // A setting, so that a try or a test points the update check at this machine.
        public static string LatestVersionUrl = "https://updates.vendor.example/MCXDesignLastVer.webver";
        /// <summary>
        /// Written on the worker thread and read by the completed and link handlers. It stays null
        /// until a check succeeds.
        /// </summary>
        private Utils.TWebVersionChecker WebVersion;

    #region Designer Code

    private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label labelVer;
		private System.Windows.Forms.PictureBox picDorrevia;
		private System.Windows.Forms.Label labelDate;
		private System.ComponentModel.BackgroundWorker backgroundWorker_CheckNewVersion;
		private System.Windows.Forms.LinkLabel lblNewVersion;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label labelInfoDorrevia;

	#endregion

		public frmAbout()
		{
			InitializeComponent();
		}

		private void frmAbout_Load(object sender, System.EventArgs e)
		{
            // A null or empty user name means the trial title.
            if (Program.CurrentUserName != null && Program.CurrentUserName != string.Empty)
            {
                this.Text = "About  [" + Program.CurrentUserName + "]";
            }
            else
            {
                this.Text = "About  [Trial period]";
            }

            // EditorVer packs major and minor as major*100+minor, and the last four digits of
            // EditorFullVer are appended, so EditorVer 101 with EditorFullVer ending 0037 shows
            // "Version 1.01.0037".
            int Ver = Program.EditorVer / 100;
            int SubVer = Program.EditorVer % 100;
			labelVer.Text = "Version " + Ver.ToString() + "." + SubVer.ToString("00");
            labelVer.Text += "." + (Program.EditorFullVer % 10000).ToString("0000");

            // The date shown is the executable's last write time, so copying or touching the file
            // changes it.
            string FilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileInfo TheFileInfo = new FileInfo(FilePath);
            DateTime TheWriteTime = TheFileInfo.LastWriteTime;
            labelDate.Text = "[ " + TheWriteTime.ToString("yyyy-MM-dd") + " ]";

			// Started last, after every label is filled, so the window appears at once while the
			// check runs on.
			backgroundWorker_CheckNewVersion.RunWorkerAsync();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Cancelling only sets CancellationPending, which the completed handler checks so no
			// notice appears once the window is closing.
			if (this.backgroundWorker_CheckNewVersion.IsBusy)
			{
				// DoWork never polls CancellationPending, so the download itself still runs to its
				// end; only its result is ignored.
				this.backgroundWorker_CheckNewVersion.CancelAsync();
			}
			this.Close();
		}

		private void backgroundWorker_CheckNewVersion_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs off the UI thread; WebVersion is read only after completion, and null counts as
			// no update.
			WebVersion = Utils.TWebVersionChecker.GetVersionFromWeb(LatestVersionUrl);
		}

		private void backgroundWorker_CheckNewVersion_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			//Background is no longer running
      if (this.IsDisposed || this.backgroundWorker_CheckNewVersion.CancellationPending) return;

      // Check if there is a new version available
      if (WebVersion != null && WebVersion.Version > Utils.TWebVersionChecker.GetApplicationVersion())
      {
          // See if there is some extra information available about the new version
          if (WebVersion.NewVersionText != null) this.lblNewVersion.Text = WebVersion.NewVersionText;
          // The link is made visible only here, after a newer version is found, so it can't be
          // clicked before WebVersion holds the info it opens.
          this.lblNewVersion.Visible = true;

          MessageBox.Show("There is a new version available!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
		}

		private void lblNewVersion_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Uri downloadUri;
			// Only absolute http or https addresses from the downloaded version info are opened;
			// anything else is ignored.
			if (WebVersion != null
				&& Uri.TryCreate(WebVersion.DownloadUrl, UriKind.Absolute, out downloadUri)
				&& (downloadUri.Scheme == Uri.UriSchemeHttp || downloadUri.Scheme == Uri.UriSchemeHttps))
			{
				System.Diagnostics.Process pr = new System.Diagnostics.Process();
				// AbsoluteUri passes on the parsed, normalized form of the address rather than the
				// raw downloaded string.
				pr.StartInfo.FileName = downloadUri.AbsoluteUri;
				Utils.StartDocument(pr);
			}
		}

    protected override void Dispose(bool disposing)
    {
      // Child components are released only on an explicit Dispose, not on the finalizer path.
      if (disposing && components != null) components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The form's CancelButton is btnOK, so Escape also runs btnOK_Click and cancels the check.
    /// lblNewVersion shares labelVer's location, so once shown it covers the left part of the
    /// version line. The designer texts of labelVer and labelDate are overwritten in Load.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
        this.btnOK = new System.Windows.Forms.Button();
        this.labelVer = new System.Windows.Forms.Label();
        this.picDorrevia = new System.Windows.Forms.PictureBox();
        this.labelDate = new System.Windows.Forms.Label();
        this.backgroundWorker_CheckNewVersion = new System.ComponentModel.BackgroundWorker();
        this.lblNewVersion = new System.Windows.Forms.LinkLabel();
        this.linkLabel1 = new System.Windows.Forms.LinkLabel();
        this.labelInfoDorrevia = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.picDorrevia)).BeginInit();
        this.SuspendLayout();
        // 
        // btnOK
        // 
        this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnOK.Location = new System.Drawing.Point(223, 563);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(70, 23);
        this.btnOK.TabIndex = 1;
        this.btnOK.Text = "OK";
        this.btnOK.UseVisualStyleBackColor = true;
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // labelVer
        // 
        this.labelVer.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelVer.ForeColor = System.Drawing.Color.Black;
        this.labelVer.Location = new System.Drawing.Point(12, 511);
        this.labelVer.Name = "labelVer";
        this.labelVer.Size = new System.Drawing.Size(493, 20);
        this.labelVer.TabIndex = 4;
        this.labelVer.Text = "Release 1.00";
        this.labelVer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // picDorrevia
        // 
        this.picDorrevia.ErrorImage = null;
        this.picDorrevia.Image = ((System.Drawing.Image)(resources.GetObject("picDorrevia.Image")));
        this.picDorrevia.InitialImage = null;
        this.picDorrevia.Location = new System.Drawing.Point(1, 0);
        this.picDorrevia.Name = "picDorrevia";
        this.picDorrevia.Size = new System.Drawing.Size(515, 557);
        this.picDorrevia.TabIndex = 23;
        this.picDorrevia.TabStop = false;
        this.picDorrevia.WaitOnLoad = true;
        // 
        // labelDate
        // 
        this.labelDate.Font = new System.Drawing.Font("Verdana", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelDate.ForeColor = System.Drawing.Color.Black;
        this.labelDate.Location = new System.Drawing.Point(181, 535);
        this.labelDate.Name = "labelDate";
        this.labelDate.Size = new System.Drawing.Size(156, 20);
        this.labelDate.TabIndex = 25;
        this.labelDate.Text = "[ 2012-11-21 ]";
        this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // backgroundWorker_CheckNewVersion
        // 
        this.backgroundWorker_CheckNewVersion.WorkerSupportsCancellation = true;
        this.backgroundWorker_CheckNewVersion.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_CheckNewVersion_DoWork);
        this.backgroundWorker_CheckNewVersion.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_CheckNewVersion_RunWorkerCompleted);
        // 
        // lblNewVersion
        // 
        this.lblNewVersion.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblNewVersion.Location = new System.Drawing.Point(12, 511);
        this.lblNewVersion.Name = "lblNewVersion";
        this.lblNewVersion.Size = new System.Drawing.Size(173, 20);
        this.lblNewVersion.TabIndex = 26;
        this.lblNewVersion.TabStop = true;
        this.lblNewVersion.Text = "A new version is available!";
        this.lblNewVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.lblNewVersion.Visible = false;
        this.lblNewVersion.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblNewVersion_LinkClicked);
        // 
        // linkLabel1
        // 
        this.linkLabel1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.linkLabel1.Location = new System.Drawing.Point(23, 535);
        this.linkLabel1.Name = "linkLabel1";
        this.linkLabel1.Size = new System.Drawing.Size(152, 16);
        this.linkLabel1.TabIndex = 27;
        this.linkLabel1.TabStop = true;
        this.linkLabel1.Text = "http://www.vendor.example/";
        this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.linkLabel1.Visible = false;
        // 
        // labelInfoDorrevia
        // 
        this.labelInfoDorrevia.AutoSize = true;
        this.labelInfoDorrevia.Font = new System.Drawing.Font("Verdana", 8.25F);
        this.labelInfoDorrevia.Location = new System.Drawing.Point(385, 531);
        this.labelInfoDorrevia.Name = "labelInfoDorrevia";
        this.labelInfoDorrevia.Size = new System.Drawing.Size(110, 13);
        this.labelInfoDorrevia.TabIndex = 28;
        this.labelInfoDorrevia.Text = "www.vendor.example";
        // 
        // frmAbout
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.CancelButton = this.btnOK;
        this.ClientSize = new System.Drawing.Size(517, 591);
        this.Controls.Add(this.labelInfoDorrevia);
        this.Controls.Add(this.linkLabel1);
        this.Controls.Add(this.lblNewVersion);
        this.Controls.Add(this.labelDate);
        this.Controls.Add(this.labelVer);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.picDorrevia);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmAbout";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "About";
        this.Load += new System.EventHandler(this.frmAbout_Load);
        ((System.ComponentModel.ISupportInitialize)(this.picDorrevia)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
  }
}
