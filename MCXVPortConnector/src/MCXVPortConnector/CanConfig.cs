/*
 * Dialog that fills its controls from Program.mcx and frmMain.Config on Load and writes the edited
 * values back only when OK is pressed. A timer keeps the time-format radio labels showing live
 * samples of each format. The speed list, the auto checkbox and the device's open state together
 * decide whether forcing a network speed is offered.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace MCXVPortConnector
{
    public partial class CanConfig : Form
    {
        public CanConfig()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Set on Load; the origin for the elapsed-time samples in tmrRefresh_Tick.
        /// </summary>
        private DateTime EnterTime;

        /// <summary>
        /// Combo entry i+1 of txtMyK maps to ser[i] because entry 0 is the auto choice; btnOK_Click
        /// relies on that offset.
        /// </summary>
        string[] ser;
        private void CanConfig_Load(object sender, EventArgs e)
        {
            string[] descriptions;
            Program.mcx.MyK.Initialize(out ser, out descriptions);
            txtMyK.Items.Clear();
            txtMyK.Items.Add("(Auto)");
            txtMyK.SelectedIndex = 0;
            // With no stored MyK the loop below never changes the selection, so auto stays
            // selected.
            if (Program.mcx.MyK_ID == null) frmMain.Config.AutoSelectMYK = true;
           
             for (int i = 0; i < ser.Length; i++)
            {
                txtMyK.Items.Add(ser[i] + " - " + descriptions[i]);
                if (frmMain.Config.AutoSelectMYK == false)
                    if (Program.mcx.MyK_ID == ser[i])
                        txtMyK.SelectedIndex = i + 1;
            }
            if (ser.Length > 0) txtMyK.Items[0] = "(Auto) " + ser[0] + " - " + descriptions[0];

            txtNodeID.Items.Clear();
            txtNodeID.Items.Add("");
            // Entries 1 to 127 make the item index equal the node ID; an out-of-range ID selects
            // the blank entry 0.
            for (int i = 1; i < 128; i++)
                txtNodeID.Items.Add("" + i);
            if (Program.mcx.MyK_NodeID < 0 || Program.mcx.MyK_NodeID >= txtNodeID.Items.Count)
                txtNodeID.SelectedIndex = 0;
            else
                txtNodeID.SelectedIndex = Program.mcx.MyK_NodeID;

            EnterTime = DateTime.Now;
            if (Program.mcx.MyK_CurrSpeed < 0 || Program.mcx.MyK_CurrSpeed >= txtSpeed.Items.Count)
            {
                // Setting SelectedIndex fires txtSpeed_SelectedIndexChanged, which unchecks
                // chkAuto, so chkAuto must be set after it in both branches.
                this.txtSpeed.SelectedIndex = 6;
                this.chkAuto.Checked = true;
            }
            else
            {
                this.txtSpeed.SelectedIndex = Program.mcx.MyK_CurrSpeed;
                this.chkAuto.Checked = (Program.mcx.MyK_CANSpeed == -1);
            }
            // Codes: 0 none, 1 ss.mmm, 2 milliseconds, 3 hh:mm:ss.mmm; any other value leaves
            // every button unchecked.
            this.radTimeNone.Checked =  (frmMain.Config.TimeFormat == 0);
            this.radTimeSSmmm.Checked = (frmMain.Config.TimeFormat == 1);
            this.radTimemmmm.Checked  = (frmMain.Config.TimeFormat == 2);
            this.radTimeHHMM.Checked  = (frmMain.Config.TimeFormat == 3);

            txtCanLogFileName.Text = frmMain.Config.CanLogFile;
            chkEnableFileLog.Checked = frmMain.Config.CanLogEnabled;
            chkDecodeFrames.Checked = frmMain.Config.CanLogDecodeFrames;
            chkHideHB.Checked = frmMain.Config.CanHideHB;
            chkHideDataSegment.Checked = frmMain.Config.Can_HideDataSegment;

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Entry 0 or no selection stores null, which also turns auto-select on below.
            if (txtMyK.SelectedIndex <= 0)
            {
                Program.mcx.MyK_ID = null;
            }
            else
            {
                Program.mcx.MyK_ID = ser[txtMyK.SelectedIndex - 1];
            }

            frmMain.Config.AutoSelectMYK = (Program.mcx.MyK_ID == null);
            
            // If no button is checked, TimeFormat keeps its earlier value.
            if (radTimeNone.Checked) frmMain.Config.TimeFormat = 0;
            else
            if (radTimeHHMM.Checked) frmMain.Config.TimeFormat = 3;
            else
            if (radTimeSSmmm.Checked) frmMain.Config.TimeFormat = 1;
            else
            if (radTimemmmm.Checked) frmMain.Config.TimeFormat = 2;
            
            frmMain.Config.CanLogFile  = txtCanLogFileName.Text;
            frmMain.Config.CanLogEnabled = chkEnableFileLog.Checked;
            frmMain.Config.CanLogDecodeFrames = chkDecodeFrames.Checked;
            frmMain.Config.CanHideHB = chkHideHB.Checked;
            frmMain.Config.Can_HideDataSegment = chkHideDataSegment.Checked;

            // -1 marks automatic speed; otherwise the list index is the speed code, either sent
            // through SetNetworkSpeed when forcing or only stored.
            if (this.chkAuto.Checked)
            {
                Program.mcx.MyK_CANSpeed = -1;
            }
            else
            {
                if (chkForceNetSpeed.Checked)
                {
                    Program.MainForm.SetNetworkSpeed(this.txtSpeed.SelectedIndex);
                }
                else
                    Program.mcx.MyK_CANSpeed = this.txtSpeed.SelectedIndex;
            }
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            TimeSpan delta = DateTime.Now - EnterTime;

            radTimeHHMM.Text = DateTime.Now.ToString("HH:mm:ss.fff");
            // For example, 2.5 s elapsed shows "2.500 s"; the invariant culture keeps the dot as
            // separator.
            radTimeSSmmm.Text = delta.TotalSeconds.ToString("###0.000 s", System.Globalization.CultureInfo.InvariantCulture);
            // The cast truncates, so 1234.9 ms shows "1234 ms".
            radTimemmmm.Text = (int)delta.TotalMilliseconds + " ms";
        }


        private void btnBrowse_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = txtCanLogFileName.Text;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtCanLogFileName.Text = openFileDialog1.FileName;
            }
        }

        private void txtSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            chkAuto.Checked = false;
            // Called directly because CheckedChanged fires only on a change, and chkAuto may
            // already be unchecked.
            chkAuto_CheckedChanged(sender, e);
        }

        private void chkAuto_CheckedChanged(object sender, EventArgs e)
        {
            // Index 9 is the "AUTO" entry, so forcing is offered only for a manual speed below it
            // while the MyK is open.
            chkForceNetSpeed.Enabled = !chkAuto.Checked && txtSpeed.SelectedIndex < 9 && Program.mcx.MyK.IsOpen();
            // Unchecking when disabled keeps btnOK_Click from forcing a speed that is no longer
            // allowed.
            if (chkForceNetSpeed.Enabled == false) chkForceNetSpeed.Checked = false;
        }

    }
}
