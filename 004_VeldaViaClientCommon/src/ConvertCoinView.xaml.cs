/*
 * Constructs the coin-conversion RadWindow from its XAML and publishes the instance through
 * AppContext.ConvertCoinWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
	public partial class ConvertCoinView : RadWindow
	{
		public ConvertCoinView()
		{
			InitializeComponent();
			AppContext.ConvertCoinWindow = this;
		}



	}
}
