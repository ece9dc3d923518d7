/*
 * Shows the user information window, registered in AppContext.UserInfoWindow, and keeps the
 * product name it was created with so the coin-conversion link can hand it to a new
 * ConvertCoinViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : RadWindow
    {
        private ProductName _productName;
        public UserInfoView(ProductName productName)
        {
            _productName = productName;
            this.InitializeComponent();
            AppContext.UserInfoWindow = this;
        }

        #region RequestNavigate
        /// <summary>
        /// Opens ConvertCoinView modally, owned by this window; ShowDialog blocks until it closes,
        /// and then the event is marked handled.
        /// </summary>
        private void Hyperlink_ConvertCoin(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            ConvertCoinView convertCoinView = new ConvertCoinView();
            convertCoinView.DataContext = new ConvertCoinViewModel(_productName);
            convertCoinView.Owner = this;
            convertCoinView.ShowDialog();
            e.Handled = true;
        }

        private void Hyperlink_MemberLevel(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
        }
        #endregion
    }
}
