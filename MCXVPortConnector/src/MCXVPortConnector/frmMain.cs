using System.Windows.Forms;

namespace MCXVPortConnector
{
    /// <summary>
    /// The settings that the CAN settings dialog shows and stores; the defaults are the dialog's own.
    /// </summary>
    public class TConfig
    {
        public bool AutoSelectMYK = true;
        /// <summary>0 none, 1 seconds, 2 milliseconds, 3 clock time.</summary>
        public int TimeFormat;
        public string CanLogFile = "canlog.log";
        public bool CanLogEnabled;
        public bool CanLogDecodeFrames = true;
        public bool CanHideHB = true;
        public bool Can_HideDataSegment;
    }

    public class frmMain : Form
    {
        public static TConfig Config = new TConfig();

        public frmMain()
        {
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.Add(new ToolStripMenuItem("CAN settings...", null, (s, e) =>
            {
                // The adapter is reopened only for a new choice or stored speed, so a forced speed stays.
                string id = Program.mcx.MyK_ID;
                int speed = Program.mcx.MyK_CANSpeed;
                using (CanConfig dlg = new CanConfig())
                    if (dlg.ShowDialog(this) == DialogResult.OK && (id != Program.mcx.MyK_ID || speed != Program.mcx.MyK_CANSpeed || !Program.mcx.MyK.IsOpen())) OpenMyK();
            }));
            Controls.Add(MainMenuStrip);
            OpenMyK();
        }

        /// <summary>
        /// Opens the adapter that the settings choose, the first one found under Auto.
        /// </summary>
        void OpenMyK()
        {
            string[] ser, descriptions;
            Program.mcx.MyK.Initialize(out ser, out descriptions);
            int i = Config.AutoSelectMYK ? 0 : System.Array.IndexOf(ser, Program.mcx.MyK_ID);
            if (i >= 0 && i < ser.Length && Program.mcx.MyK.Open(ser[i], Program.mcx.MyK_CANSpeed))
            {
                Program.mcx.MyK_CurrSpeed = Program.mcx.MyK.Speed;
                Text = "MCXVPortConnector - MyK " + ser[i] + " - " + descriptions[i];
            }
            else
                Text = "MCXVPortConnector - no MyK";
        }

        /// <summary>
        /// Forces the whole network to the speed at this index through the open adapter.
        /// </summary>
        public void SetNetworkSpeed(int speed)
        {
            Program.mcx.MyK.SetNetworkSpeed(speed);
            Program.mcx.MyK_CurrSpeed = Program.mcx.MyK.Speed;
        }
    }
}
