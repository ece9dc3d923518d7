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
    }
}
