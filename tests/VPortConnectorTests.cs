/*
 * Drives the connector program in two ways. One test runs it as a separate mono process and finds
 * its main window through xwininfo. The others run it inside the test process: OnSta builds a
 * fresh config, link and main window on an STA thread, and Settings opens the CAN settings dialog
 * from the menu and works its controls by name. Adapters are offered through the MYK_ADAPTERS
 * environment variable as id=name pairs. Results are read from the statics Program.mcx,
 * frmMain.Config and Program.MainForm, which each OnSta call replaces; test parallelization is
 * disabled, so only one test uses them at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using LandeTec;
using MCXVPortConnector;
using Xunit;

namespace Tests
{
    public class VPortConnectorTests
    {
        /// <summary>
        /// The id before = appears in window titles as MyK 0001 and in the adapter list as 0001 -
        /// MyK USB-CAN.
        /// </summary>
        const string TwoAdapters = "0001=MyK USB-CAN;0002=MyK USB-CAN FD";

        [Fact]
        public void StartsWithTheMainWindowAndTheFirstAdapterOpen()
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Tool.Bin, "MCXVPortConnector.exe") + "\"") { UseShellExecute = false };
            psi.EnvironmentVariables["MYK_ADAPTERS"] = TwoAdapters;
            using (var p = Process.Start(psi))
            {
                try
                {
                    const string title = "\"MCXVPortConnector - MyK 0001 - MyK USB-CAN\"";
                    string windows = "";
                    // Polls the X window tree every 300 ms, at most 100 times (about 30 s), until
                    // that exact name appears; xwininfo prints window names in double quotes, so
                    // the title includes them.
                    for (int i = 0; i < 100 && !windows.Contains(title); i++)
                    {
                        Thread.Sleep(300);
                        var x = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
                        windows = x.StandardOutput.ReadToEnd();
                        x.WaitForExit();
                    }
                    Assert.Contains(title, windows);
                    // The program must still be running with its window up; the finally kills it
                    // either way, so it never outlives the test.
                    Assert.False(p.HasExited);
                }
                finally { p.Kill(); }
            }
        }

        [Fact]
        public void SettingsListTheAdaptersAndOkStoresWhatOpensAgain()
        {
            // The first dialog shows the defaults of a fresh config: Auto mode, with the Auto
            // entry naming the first adapter.
            OnSta(TwoAdapters, () =>
            {
                Settings(d =>
                {
                    Assert.Equal(new[] { "(Auto) 0001 - MyK USB-CAN", "0001 - MyK USB-CAN", "0002 - MyK USB-CAN FD" }, Items(d, "txtMyK"));
                    Assert.Equal(0, Get<ComboBox>(d, "txtMyK").SelectedIndex);
                    Assert.Equal(new[] { "" }.Concat(Enumerable.Range(1, 127).Select(i => "" + i)), Items(d, "txtNodeID"));
                    Assert.Equal(new[] { "1000 kbps", "---", "500 kbps", "250 kbps", "125 kbps", "---", "50 kbps", "20 kbps", "---", "AUTO" }, Items(d, "txtSpeed"));
                    // The adapter's speed is not known yet: 50 kbps under the adapter's default.
                    Assert.Equal(6, Get<ComboBox>(d, "txtSpeed").SelectedIndex);
                    Assert.True(Get<CheckBox>(d, "chkAuto").Checked);
                    Assert.True(Get<RadioButton>(d, "radTimeNone").Checked);

                    // Index 2 picks adapter 0002, and speed index 4 is 125 kbps; the link keeps
                    // the list index, so MyK_CANSpeed becomes 4, not 125.
                    Get<ComboBox>(d, "txtMyK").SelectedIndex = 2;
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 4;
                    Get<RadioButton>(d, "radTimemmmm").Checked = true;
                    Get<TextBox>(d, "txtCanLogFileName").Text = "bus.log";
                    Get<CheckBox>(d, "chkEnableFileLog").Checked = true;
                    Get<CheckBox>(d, "chkDecodeFrames").Checked = false;
                    Get<CheckBox>(d, "chkHideHB").Checked = false;
                    Get<CheckBox>(d, "chkHideDataSegment").Checked = true;
                    Get<Button>(d, "btnOK").PerformClick();
                });
                // Picking a fixed adapter turns Auto off and the window title follows it;
                // radTimemmmm is stored as TimeFormat 2, and radTimeHHMM below as 3.
                Assert.Equal("0002", Program.mcx.MyK_ID);
                Assert.Equal(4, Program.mcx.MyK_CANSpeed);
                Assert.False(frmMain.Config.AutoSelectMYK);
                Assert.Equal(2, frmMain.Config.TimeFormat);
                Assert.Equal("bus.log", frmMain.Config.CanLogFile);
                Assert.True(frmMain.Config.CanLogEnabled && !frmMain.Config.CanLogDecodeFrames && !frmMain.Config.CanHideHB && frmMain.Config.Can_HideDataSegment);
                Assert.Equal("MCXVPortConnector - MyK 0002 - MyK USB-CAN FD", Program.MainForm.Text);

                Settings(d =>
                {
                    Assert.Equal(2, Get<ComboBox>(d, "txtMyK").SelectedIndex);
                    Assert.Equal(4, Get<ComboBox>(d, "txtSpeed").SelectedIndex);
                    Assert.False(Get<CheckBox>(d, "chkAuto").Checked);
                    Assert.True(Get<RadioButton>(d, "radTimemmmm").Checked);
                    Assert.Equal("bus.log", Get<TextBox>(d, "txtCanLogFileName").Text);
                    Assert.True(Get<CheckBox>(d, "chkEnableFileLog").Checked && !Get<CheckBox>(d, "chkDecodeFrames").Checked);
                    Assert.True(!Get<CheckBox>(d, "chkHideHB").Checked && Get<CheckBox>(d, "chkHideDataSegment").Checked);

                    // Back to Auto: the adapter keeps the speed it runs at, shown under its default.
                    Get<ComboBox>(d, "txtMyK").SelectedIndex = 0;
                    Get<CheckBox>(d, "chkAuto").Checked = true;
                    Get<RadioButton>(d, "radTimeHHMM").Checked = true;
                    Get<Button>(d, "btnOK").PerformClick();
                });
                // In Auto mode no adapter id is kept and the stored speed is -1, yet the next
                // dialog still shows speed index 4.
                Assert.Null(Program.mcx.MyK_ID);
                Assert.True(frmMain.Config.AutoSelectMYK);
                Assert.Equal(-1, Program.mcx.MyK_CANSpeed);
                Assert.Equal(3, frmMain.Config.TimeFormat);
                Settings(d =>
                {
                    Assert.Equal(0, Get<ComboBox>(d, "txtMyK").SelectedIndex);
                    Assert.Equal(4, Get<ComboBox>(d, "txtSpeed").SelectedIndex);
                    Assert.True(Get<CheckBox>(d, "chkAuto").Checked);
                    Get<Button>(d, "btnCancel").PerformClick();
                });
            });
        }

        [Fact]
        public void CancelKeepsTheOldValues()
        {
            OnSta(TwoAdapters, () =>
            {
                // Every field is changed and then cancelled; the values checked below are the
                // defaults of the fresh TConfig and MCXLink, so none of the edits reached them,
                // and the window still names the first adapter.
                Settings(d =>
                {
                    Get<ComboBox>(d, "txtMyK").SelectedIndex = 2;
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 0;
                    Get<RadioButton>(d, "radTimeHHMM").Checked = true;
                    Get<TextBox>(d, "txtCanLogFileName").Text = "other.log";
                    Get<CheckBox>(d, "chkHideHB").Checked = false;
                    Get<Button>(d, "btnCancel").PerformClick();
                });
                Assert.Null(Program.mcx.MyK_ID);
                Assert.Equal(-1, Program.mcx.MyK_CANSpeed);
                Assert.True(frmMain.Config.AutoSelectMYK && frmMain.Config.CanHideHB);
                Assert.Equal(0, frmMain.Config.TimeFormat);
                Assert.Equal("canlog.log", frmMain.Config.CanLogFile);
                Assert.Equal("MCXVPortConnector - MyK 0001 - MyK USB-CAN", Program.MainForm.Text);
            });
        }

        [Fact]
        public void ForcesAFixedSpeedOnAnOpenAdapterOnly()
        {
            OnSta(TwoAdapters, () =>
            {
                Settings(d =>
                {
                    // In a fresh config's Auto mode the force box starts disabled; OK with index 4
                    // stores 125 kbps.
                    Assert.False(Get<CheckBox>(d, "chkForceNetSpeed").Enabled);
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 4;
                    Get<Button>(d, "btnOK").PerformClick();
                });
                Settings(d =>
                {
                    var force = Get<CheckBox>(d, "chkForceNetSpeed");
                    // Index 9 (AUTO) leaves the force box disabled and index 2 (500 kbps) enables
                    // it; checking Auto both disables and clears it, so the box is ticked again
                    // once Auto is off.
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 9;
                    Assert.False(force.Enabled);
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 2;
                    Assert.True(force.Enabled);
                    force.Checked = true;
                    Get<CheckBox>(d, "chkAuto").Checked = true;
                    Assert.False(force.Enabled || force.Checked);
                    Get<CheckBox>(d, "chkAuto").Checked = false;
                    force.Checked = true;
                    Get<Button>(d, "btnOK").PerformClick();
                });
                // The forced 500 kbps stays over the stored 125 kbps.
                Assert.Equal(2, Program.mcx.MyK.Speed);
                Assert.Equal(2, Program.mcx.MyK_CurrSpeed);
                Assert.Equal(4, Program.mcx.MyK_CANSpeed);
                Settings(d =>
                {
                    // The dialog shows the speed the adapter runs at, index 2, not the stored
                    // index 4.
                    Assert.Equal(2, Get<ComboBox>(d, "txtSpeed").SelectedIndex);
                    Get<Button>(d, "btnCancel").PerformClick();
                });
            });
        }

        [Fact]
        public void WithNoAdapterTheListIsJustAutoAndNoSpeedIsForced()
        {
            // A null list removes MYK_ADAPTERS, so no adapter exists and the title says so.
            OnSta(null, () =>
            {
                Assert.Equal("MCXVPortConnector - no MyK", Program.MainForm.Text);
                Settings(d =>
                {
                    Assert.Equal(new[] { "(Auto)" }, Items(d, "txtMyK"));
                    // Index 3 is 250 kbps; with no adapter open the force box stays disabled, and
                    // OK stores only the speed while the adapter stays closed.
                    Get<ComboBox>(d, "txtSpeed").SelectedIndex = 3;
                    Assert.False(Get<CheckBox>(d, "chkForceNetSpeed").Enabled);
                    Get<Button>(d, "btnOK").PerformClick();
                });
                Assert.Null(Program.mcx.MyK_ID);
                Assert.Equal(3, Program.mcx.MyK_CANSpeed);
                Assert.False(Program.mcx.MyK.IsOpen());
            });
        }

        [Fact]
        public void Crc32OfABufferAndTheLibrarysOwnTest()
        {
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 123456789.
            Assert.Equal(0xCBF43926u, new CRC32().CalcCRC32(System.Text.Encoding.ASCII.GetBytes("123456789")));
            Assert.True(CRC32.TestCRC32());
        }

        /// <summary>Starts the program as Main does, with these adapters plugged in, and runs body on an STA thread of its own.</summary>
        static void OnSta(string adapters, Action body)
        {
            Exception err = null;
            // WinForms needs a single-threaded apartment, so the body runs on its own STA thread;
            // an exception is kept and rethrown on the test thread after Join, with its original
            // stack trace preserved.
            var t = new Thread(() =>
            {
                try
                {
                    // Set first so the link and window created next can see this adapter list;
                    // fresh config and link objects make every test start from defaults.
                    Environment.SetEnvironmentVariable("MYK_ADAPTERS", adapters);
                    frmMain.Config = new TConfig();
                    Program.mcx = new MCXLink();
                    using (Program.MainForm = new frmMain())
                    {
                        Program.MainForm.Show();
                        body();
                    }
                }
                catch (Exception e) { err = e; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>Opens the CAN settings from the main window's menu and hands the shown dialog to act, which ends it.</summary>
        static void Settings(Action<CanConfig> act)
        {
            Exception err = null;
            // The menu click below does not return while the dialog is open, so act runs from a 20
            // ms timer whose ticks the dialog's message loop still delivers on this thread.
            using (var timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    // Ticks before the dialog is visible do nothing; the first tick that finds it
                    // stops the timer, so act runs only once.
                    var d = Application.OpenForms.OfType<CanConfig>().FirstOrDefault(f => f.Visible);
                    if (d == null) return;
                    timer.Stop();
                    // act must end the dialog with OK or Cancel; if it throws, the dialog is
                    // closed here so the click returns and the error is rethrown afterward.
                    try { act(d); }
                    catch (Exception x) { err = x; d.Close(); }
                };
                timer.Start();
                Program.MainForm.MainMenuStrip.Items[0].PerformClick();
            }
            if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
        }

        /// <summary>
        /// Searches all nested controls for the name and takes the first match; an unknown name
        /// throws because the result array is empty.
        /// </summary>
        static T Get<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

        static string[] Items(Form f, string name) => Get<ComboBox>(f, name).Items.Cast<object>().Select(o => o.ToString()).ToArray();
    }
}
