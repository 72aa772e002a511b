using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MCXDesign;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The MCXDesign IDE's jobs, each in a process of its own (see IdeHarness.cs), behind the
    /// licence lock.
    /// </summary>
    public class MCXDesignTests
    {
        [Fact]
        public void TheProgramShowsTheLockAndEndsWithZero()
        {
            Ide.Run(this, () =>
            {
                int result = -1;
                Ide ide = Ide.Launch(() => result = (int)typeof(MCXDesignIDE).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
                Form lockForm = ide.WaitForm(f => f is frmCodeReq);
                Assert.Contains("locked", lockForm.Controls["labelLocked"].Text);
                lockForm.Invoke((Action)(() => ((Button)lockForm.Controls["btnOK"]).PerformClick()));
                Assert.True(ide.Ended(10000));
                Assert.Equal(0, result);
            });
        }

        [Fact]
        public void StartOpensBothEditorsOnTheWiringTabWithTheLibraryPalette()
        {
            Ide.Run(this, () =>
            {
                using (Ide ide = Ide.Start())
                {
                    Assert.NotNull(ide.Shape);
                    TabControl tabs = Ide.Field<TabControl>(ide.Design, "tabView");
                    Assert.Equal("tabWire", ide.Ui(() => tabs.SelectedTab.Name));
                    MCXBlocksEditor editor = Ide.Field<MCXBlocksEditor>(ide.Design, "ViewEditor");
                    Assert.Equal("Wire", ide.Ui(() => editor.ProjectView.Name));
                    ListView palette = Ide.Field<ListView>(ide.Design, "lvComponents");
                    Assert.Contains("MCX06C", ide.Ui(() => palette.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
                    Assert.NotNull(ide.Ui(() => ide.Design.toolStrip1.Items["mnuSwitchApp"]));
                }
            });
        }

        [Fact]
        public void StartWithoutDevicesIniShowsTheErrorAndDoesNotRun()
        {
            Ide.Run(this, () =>
            {
                Ide ide = Ide.Launch(() => MCXDesignIDE.StartIDE(new string[0]));
                Assert.Contains("not found", ide.Answer("OK"));
                Assert.True(ide.Ended(20000));
            }, () =>
            {
                string bin = Tool.NewDir();
                foreach (string file in Directory.GetFiles(Ide.Bin))
                    if (Path.GetFileName(file) != "Devices.ini")
                        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
                return bin;
            });
        }
    }
}
