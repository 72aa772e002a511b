using System;
using System.Windows.Forms;

namespace MCXVPortConnector
{
    public static class Program
    {
        public static MCXLink mcx;
        public static frmMain MainForm;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            mcx = new MCXLink();
            MainForm = new frmMain();
            Application.Run(MainForm);
        }
    }

    /// <summary>
    /// The link to the controllers: the MyK adapter and the settings it is opened with.
    /// </summary>
    public class MCXLink
    {
        public MyK MyK = new MyK();
        /// <summary>Serial of the chosen adapter; null takes the first one found.</summary>
        public string MyK_ID;
        public int MyK_NodeID;
        /// <summary>Index in the speed list that the adapter runs at; -1 when unknown.</summary>
        public int MyK_CurrSpeed = -1;
        /// <summary>Index in the speed list that the adapter is opened at; -1 keeps its default.</summary>
        public int MyK_CANSpeed = -1;
    }
}
