/*
 * Code-behind for the change-password RadWindow: the constructor loads its XAML, then stores the
 * instance in AppContext.ChangePasswordWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
	public partial class ChangePasswordView : RadWindow
	{
		public ChangePasswordView()
		{
			InitializeComponent();
			AppContext.ChangePasswordWindow = this;
		}
	}
}
