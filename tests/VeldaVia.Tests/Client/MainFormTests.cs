using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using GMapDownload;
using VeldaVia.MapDownloader.Client;
using Xunit;

namespace VeldaVia.Tests.Client
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindow_OpensAndCloses()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.True(form.Visible);
                form.Close();
                Application.DoEvents();
                Assert.True(form.IsDisposed);
            }
        }

        internal class RecordingMainForm : MainForm
        {
            internal readonly List<Exception> Errors = new List<Exception>();

            internal override void ShowError(Exception ex)
            {
                Errors.Add(ex);
            }
        }

        // The region map's control asks ClientCommon while it is built: no window opens and the error is
        // shown. On .NET Framework ClientCommon's licence check refuses our build. Mono has no WPF, so
        // there the question (it reads ClientContext, whose fields are WPF windows) cannot be compiled
        // unless the check has already refused once in this process.
        [Fact]
        public void RegionMap_StopsAtTheGuard()
        {
            using (var form = new RecordingMainForm())
            {
                form.Show();
                form.MainMenu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "行政区划地图").PerformClick();
                Application.DoEvents();

                Exception shown = Assert.Single(form.Errors);
                Assert.True(shown is TypeInitializationException && shown.InnerException.StackTrace.Contains("ValideAssembly")
                    || shown is TypeLoadException && shown.Message.Contains("ClientContext") && shown.Message.Contains("PresentationFramework"), shown.ToString());
                Assert.Empty(form.OwnedForms);
                form.Close();
            }
        }

        // The Download menu has one item per download type, each opening the download dialog for the
        // window's area; the dialog's licence check refuses this program, and the window shows why.
        [Fact]
        public void DownloadMenu_OpensTheDialog_WhichStopsAtItsGuard()
        {
            using (var form = new RecordingMainForm())
            {
                form.Show();
                var download = form.MainMenu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "下载");
                foreach (ToolStripItem item in download.DropDownItems)
                {
                    item.PerformClick();
                }

                Assert.Equal(Enum.GetValues(typeof(DownloadType)).Cast<Enum>().Select(EnumHelper.GetEnumItemText), download.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal(download.DropDownItems.Count, form.Errors.Count);
                Assert.All(form.Errors, ex =>
                {
                    var thrower = new StackTrace(ex).GetFrame(0).GetMethod().DeclaringType;
                    Assert.Equal("VeldaVia.ValideAssembly", thrower.FullName);
                    Assert.Equal(typeof(DownloadCfgForm).Assembly, thrower.Assembly);
                });
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is DownloadCfgForm);
                form.Close();
            }
        }
    }
}
