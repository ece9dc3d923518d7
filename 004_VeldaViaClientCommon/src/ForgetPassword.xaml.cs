/*
 * Registers the forgotten-password RadWindow in AppContext, focuses its email box after startup
 * and closes the window when its button is clicked.
 */
using System;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
	public partial class ForgetPassword : RadWindow
	{
		public ForgetPassword()
		{
			InitializeComponent();
			AppContext.ForgetPasswordWindow = this;
			// Background priority defers the focus call until the dispatcher has finished
			// higher-priority work such as layout, so txtEmail can take focus.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { Keyboard.Focus(txtEmail); }));
		}

		private void RadButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
