using System;
using System.Windows;
using System.Windows.Controls;

namespace VeldaVia.Client.Common
{
    public partial class AboutWin
    {
        private string produceName = "";
        private string versionInfo = "";

        public AboutWin(string produceName, string versionInfo)
        {
            this.produceName = produceName;
            this.versionInfo = versionInfo;
            // Both fields are stored before the controls are built and are only copied into the
            // controls once the window has loaded.
            InitializeComponent();
        }

        private void RadWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            hlText.Text = produceName + " " + versionInfo;
            tbCopyright.Text = string.Format("版权所有 © {0} 示例软件工作室", DateTime.Now.Year);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The link's absolute address goes to the shell's default handler, and marking the
            // event handled stops it from routing any further.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
