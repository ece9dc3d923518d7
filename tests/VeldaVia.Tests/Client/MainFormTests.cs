using System;
using System.Linq;
using System.Windows.Forms;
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
                Assert.Equal(116.2m, form.AreaLeft.Value);
                form.Close();
                Application.DoEvents();
                Assert.True(form.IsDisposed);
            }
        }

        // The region map's control asks ClientCommon while it is built: no window opens and the error is
        // shown. On .NET Framework ClientCommon's licence check refuses our build. Mono has no WPF, so
        // there the question (it reads ClientContext, whose fields are WPF windows) cannot be compiled
        // unless the check has already refused once in this process.
        [Fact]
        public void RegionMap_StopsAtTheGuard()
        {
            Action<Exception> show = MainForm.ShowRegionMapError;
            Exception shown = null;
            MainForm.ShowRegionMapError = error => shown = error;
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    form.MainMenu.Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "Region map").PerformClick();
                    Application.DoEvents();

                    Assert.True(shown is TypeInitializationException && shown.InnerException.StackTrace.Contains("ValideAssembly")
                        || shown is TypeLoadException && shown.Message.Contains("ClientContext") && shown.Message.Contains("PresentationFramework"), shown.ToString());
                    Assert.Empty(form.OwnedForms);
                }
            }
            finally
            {
                MainForm.ShowRegionMapError = show;
            }
        }
    }
}
