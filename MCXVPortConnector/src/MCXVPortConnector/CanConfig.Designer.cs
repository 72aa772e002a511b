namespace MCXVPortConnector
{
    partial class CanConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtMyK = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSpeed = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkAuto = new System.Windows.Forms.CheckBox();
            this.selTimeFormat = new System.Windows.Forms.GroupBox();
            this.radTimeNone = new System.Windows.Forms.RadioButton();
            this.radTimemmmm = new System.Windows.Forms.RadioButton();
            this.radTimeSSmmm = new System.Windows.Forms.RadioButton();
            this.radTimeHHMM = new System.Windows.Forms.RadioButton();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.chkEnableFileLog = new System.Windows.Forms.CheckBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.txtCanLogFileName = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.chkDecodeFrames = new System.Windows.Forms.CheckBox();
            this.chkHideHB = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtNodeID = new System.Windows.Forms.ComboBox();
            this.chkForceNetSpeed = new System.Windows.Forms.CheckBox();
            this.chkHideDataSegment = new System.Windows.Forms.CheckBox();
            this.selTimeFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtMyK
            // 
            this.txtMyK.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.txtMyK.FormattingEnabled = true;
            this.txtMyK.Location = new System.Drawing.Point(64, 16);
            this.txtMyK.Name = "txtMyK";
            this.txtMyK.Size = new System.Drawing.Size(221, 21);
            this.txtMyK.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(7, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "MyK:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(51, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "Speed:";
            // 
            // txtSpeed
            // 
            this.txtSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.txtSpeed.FormattingEnabled = true;
            this.txtSpeed.Items.AddRange(new object[] {
            "1000 kbps",
            "---",
            "500 kbps",
            "250 kbps",
            "125 kbps",
            "---",
            "50 kbps",
            "20 kbps",
            "---",
            "AUTO"});
            this.txtSpeed.Location = new System.Drawing.Point(64, 51);
            this.txtSpeed.Name = "txtSpeed";
            this.txtSpeed.Size = new System.Drawing.Size(77, 21);
            this.txtSpeed.TabIndex = 2;
            this.txtSpeed.SelectedIndexChanged += new System.EventHandler(this.txtSpeed_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.Location = new System.Drawing.Point(24, 319);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(96, 40);
            this.btnOK.TabIndex = 10;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(246, 319);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 40);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkAuto
            // 
            this.chkAuto.AutoSize = true;
            this.chkAuto.Location = new System.Drawing.Point(147, 56);
            this.chkAuto.Name = "chkAuto";
            this.chkAuto.Size = new System.Drawing.Size(82, 17);
            this.chkAuto.TabIndex = 11;
            this.chkAuto.Text = "MyK default";
            this.chkAuto.UseVisualStyleBackColor = true;
            this.chkAuto.CheckedChanged += new System.EventHandler(this.chkAuto_CheckedChanged);
            // 
            // selTimeFormat
            // 
            this.selTimeFormat.Controls.Add(this.radTimeNone);
            this.selTimeFormat.Controls.Add(this.radTimemmmm);
            this.selTimeFormat.Controls.Add(this.radTimeSSmmm);
            this.selTimeFormat.Controls.Add(this.radTimeHHMM);
            this.selTimeFormat.Location = new System.Drawing.Point(47, 131);
            this.selTimeFormat.Name = "selTimeFormat";
            this.selTimeFormat.Size = new System.Drawing.Size(276, 97);
            this.selTimeFormat.TabIndex = 12;
            this.selTimeFormat.TabStop = false;
            this.selTimeFormat.Text = "Time format";
            // 
            // radTimeNone
            // 
            this.radTimeNone.Location = new System.Drawing.Point(163, 24);
            this.radTimeNone.Name = "radTimeNone";
            this.radTimeNone.Size = new System.Drawing.Size(107, 17);
            this.radTimeNone.TabIndex = 3;
            this.radTimeNone.TabStop = true;
            this.radTimeNone.Text = "(no time)";
            this.radTimeNone.UseVisualStyleBackColor = true;
            // 
            // radTimemmmm
            // 
            this.radTimemmmm.Location = new System.Drawing.Point(17, 66);
            this.radTimemmmm.Name = "radTimemmmm";
            this.radTimemmmm.Size = new System.Drawing.Size(120, 17);
            this.radTimemmmm.TabIndex = 2;
            this.radTimemmmm.TabStop = true;
            this.radTimemmmm.Text = "mmmm";
            this.radTimemmmm.UseVisualStyleBackColor = true;
            // 
            // radTimeSSmmm
            // 
            this.radTimeSSmmm.Location = new System.Drawing.Point(17, 43);
            this.radTimeSSmmm.Name = "radTimeSSmmm";
            this.radTimeSSmmm.Size = new System.Drawing.Size(120, 17);
            this.radTimeSSmmm.TabIndex = 1;
            this.radTimeSSmmm.TabStop = true;
            this.radTimeSSmmm.Text = "ss.mmm";
            this.radTimeSSmmm.UseVisualStyleBackColor = true;
            // 
            // radTimeHHMM
            // 
            this.radTimeHHMM.Location = new System.Drawing.Point(17, 20);
            this.radTimeHHMM.Name = "radTimeHHMM";
            this.radTimeHHMM.Size = new System.Drawing.Size(120, 24);
            this.radTimeHHMM.TabIndex = 0;
            this.radTimeHHMM.TabStop = true;
            this.radTimeHHMM.Text = "hh:mm:ss.mmm";
            this.radTimeHHMM.UseVisualStyleBackColor = true;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Enabled = true;
            this.tmrRefresh.Interval = 13;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // chkEnableFileLog
            // 
            this.chkEnableFileLog.AutoSize = true;
            this.chkEnableFileLog.Location = new System.Drawing.Point(26, 240);
            this.chkEnableFileLog.Name = "chkEnableFileLog";
            this.chkEnableFileLog.Size = new System.Drawing.Size(92, 17);
            this.chkEnableFileLog.TabIndex = 13;
            this.chkEnableFileLog.Text = "Enable file log";
            this.chkEnableFileLog.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.CheckFileExists = false;
            this.openFileDialog1.DefaultExt = "log";
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
            this.openFileDialog1.Title = "Select log file name";
            // 
            // txtCanLogFileName
            // 
            this.txtCanLogFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCanLogFileName.Location = new System.Drawing.Point(26, 263);
            this.txtCanLogFileName.Name = "txtCanLogFileName";
            this.txtCanLogFileName.Size = new System.Drawing.Size(297, 20);
            this.txtCanLogFileName.TabIndex = 14;
            this.txtCanLogFileName.Text = "canlog.log";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(327, 261);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(33, 22);
            this.btnBrowse.TabIndex = 15;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // chkDecodeFrames
            // 
            this.chkDecodeFrames.Checked = true;
            this.chkDecodeFrames.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDecodeFrames.Location = new System.Drawing.Point(135, 240);
            this.chkDecodeFrames.Name = "chkDecodeFrames";
            this.chkDecodeFrames.Size = new System.Drawing.Size(109, 17);
            this.chkDecodeFrames.TabIndex = 17;
            this.chkDecodeFrames.Text = "Decode frames";
            this.chkDecodeFrames.UseVisualStyleBackColor = true;
            // 
            // chkHideHB
            // 
            this.chkHideHB.Checked = true;
            this.chkHideHB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkHideHB.Location = new System.Drawing.Point(35, 289);
            this.chkHideHB.Name = "chkHideHB";
            this.chkHideHB.Size = new System.Drawing.Size(122, 17);
            this.chkHideHB.TabIndex = 17;
            this.chkHideHB.Text = "Hide Heartbeat";
            this.chkHideHB.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 92);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 16);
            this.label3.TabIndex = 19;
            this.label3.Text = "NodeID:";
            // 
            // txtNodeID
            // 
            this.txtNodeID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.txtNodeID.Enabled = false;
            this.txtNodeID.FormattingEnabled = true;
            this.txtNodeID.Location = new System.Drawing.Point(64, 87);
            this.txtNodeID.Name = "txtNodeID";
            this.txtNodeID.Size = new System.Drawing.Size(53, 21);
            this.txtNodeID.TabIndex = 18;
            // 
            // chkForceNetSpeed
            // 
            this.chkForceNetSpeed.AutoSize = true;
            this.chkForceNetSpeed.Enabled = false;
            this.chkForceNetSpeed.Location = new System.Drawing.Point(240, 56);
            this.chkForceNetSpeed.Name = "chkForceNetSpeed";
            this.chkForceNetSpeed.Size = new System.Drawing.Size(126, 17);
            this.chkForceNetSpeed.TabIndex = 20;
            this.chkForceNetSpeed.Text = "Force network speed";
            this.chkForceNetSpeed.UseVisualStyleBackColor = true;
            // 
            // chkHideDataSegment
            // 
            this.chkHideDataSegment.Location = new System.Drawing.Point(163, 289);
            this.chkHideDataSegment.Name = "chkHideDataSegment";
            this.chkHideDataSegment.Size = new System.Drawing.Size(122, 17);
            this.chkHideDataSegment.TabIndex = 21;
            this.chkHideDataSegment.Text = "Hide data segment";
            this.chkHideDataSegment.UseVisualStyleBackColor = true;
            // 
            // CanConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(372, 371);
            this.Controls.Add(this.chkHideDataSegment);
            this.Controls.Add(this.chkForceNetSpeed);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtNodeID);
            this.Controls.Add(this.chkHideHB);
            this.Controls.Add(this.chkDecodeFrames);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtCanLogFileName);
            this.Controls.Add(this.chkEnableFileLog);
            this.Controls.Add(this.selTimeFormat);
            this.Controls.Add(this.chkAuto);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtSpeed);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMyK);
            this.Name = "CanConfig";
            this.Text = "CAN Config";
            this.Load += new System.EventHandler(this.CanConfig_Load);
            this.selTimeFormat.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ComboBox txtMyK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox txtSpeed;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkAuto;
        private System.Windows.Forms.GroupBox selTimeFormat;
        private System.Windows.Forms.RadioButton radTimemmmm;
        private System.Windows.Forms.RadioButton radTimeSSmmm;
        private System.Windows.Forms.RadioButton radTimeHHMM;
        private System.Windows.Forms.Timer tmrRefresh;
        private System.Windows.Forms.CheckBox chkEnableFileLog;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TextBox txtCanLogFileName;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.RadioButton radTimeNone;
        private System.Windows.Forms.CheckBox chkDecodeFrames;
        private System.Windows.Forms.CheckBox chkHideHB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox txtNodeID;
        private System.Windows.Forms.CheckBox chkForceNetSpeed;
        private System.Windows.Forms.CheckBox chkHideDataSegment;
    }
}
