/*
 * Code-behind for a Telerik RadWindow. Its constructor builds the XAML-defined content and then
 * publishes the new window through AppContext.MemberUserInfoWindow, so other code can reach it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using System.Windows.Navigation;

namespace VeldaVia.Client.Common
{
    public partial class MemberUserInfoView : RadWindow
    {
        /// <summary>
        /// 初始化此类
        /// </summary>
        public MemberUserInfoView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so any code that reads this reference gets a
            // window whose controls already exist.
            AppContext.MemberUserInfoWindow = this;
        }

        private void Hyperlink_ConvertCoin(object sender, RequestNavigateEventArgs e)
        {
        }

        private void Hyperlink_MemberLevel(object sender, RequestNavigateEventArgs e)
        {
        }
    }
}
