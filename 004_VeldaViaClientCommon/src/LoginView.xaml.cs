/*
 * Code-behind for the login window. It registers itself as AppContext.LoginWindow, opens the
 * registration and forgot-password dialogs modally from hyperlinks, and on load places keyboard
 * focus on whichever field still needs typing.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : Telerik.Windows.Controls.RadWindow
    {
        public LoginView()
        {
            InitializeComponent();
            AppContext.LoginWindow = this;
        }

        private void Hyperlink_Register(object sender, RequestNavigateEventArgs e)
        {
            UserRegisterView view = new UserRegisterView();
            // Setting Owner ties the dialog to this login window, and ShowDialog blocks here until
            // the dialog closes.
            view.Owner = this;
            view.ShowDialog();
        }

        private void Hyperlink_ForgetPassword(object sender, RequestNavigateEventArgs e)
        {
            ForgetPassword view = new ForgetPassword();
            view.Owner = this;
            view.ShowDialog();
        }

        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only email box gets focus; if an email is already filled in,
            // the password box gets it instead. Both use Background priority so the load work
            // finishes first.
            if (string.IsNullOrWhiteSpace(this.txtEmail.Text))
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
                {
                    Keyboard.Focus(this.txtEmail);
                }));
            else
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
                {
                    Keyboard.Focus(this.txtPassword);
                }));
        }


    }
}
