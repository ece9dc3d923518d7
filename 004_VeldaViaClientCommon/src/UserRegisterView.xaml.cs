/*
 * Builds the registration window, publishes it as AppContext.UserRegisterWindow so the view model
 * can parent its message boxes on it, and puts keyboard focus in the name box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// UserRegisterView.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegisterView : RadWindow
    {
        public UserRegisterView()
        {
            this.InitializeComponent();
            AppContext.UserRegisterWindow = this;
            // Deferred at Background priority so that focus is set after loading and layout have
            // run.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(this.txtName);
            }));
        }

        #region Control Event
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
