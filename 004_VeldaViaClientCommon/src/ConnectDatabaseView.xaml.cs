/*
 * Registers this window as AppContext.ConnectDatabaseWindow, focuses the cbxIP box once it is
 * loaded, turns the test-connection link into a Messenger message, and filters what can be typed
 * into the port box.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Text.RegularExpressions;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// ConnectDatabaseView.xaml 的交互逻辑
    /// </summary>

    public partial class ConnectDatabaseView : Telerik.Windows.Controls.RadWindow
    {
        public ConnectDatabaseView()
        {
            InitializeComponent();
            AppContext.ConnectDatabaseWindow = this;
            // Background priority runs the focus after pending higher-priority work such as
            // loading and layout.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                Keyboard.Focus(this.cbxIP);
            }));
            
        }

        private void Hyperlink_TestConnection(object sender, RequestNavigateEventArgs e)
        {
            // The empty payload carries nothing; only the TestConnection token decides which
            // recipients react.
            Messenger.Default.Send<string>("", MessengerToken.TestConnection);
        }

        private void TxtPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any run of characters other than digits, '.' and '-' makes the regex match, so
            // Handled blocks it: "8" is accepted, "a" is rejected.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

    }
}
