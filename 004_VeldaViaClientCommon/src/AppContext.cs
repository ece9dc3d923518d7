/*
 * Keeps one static RadWindow field per dialog, so any code in the assembly can reach the same
 * window instance. Each field is null until something assigns it.
 */
using System;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    class AppContext
    {
        internal static RadWindow UserRegisterWindow;
        internal static RadWindow LoginWindow;
        internal static RadWindow ChangePasswordWindow;
        internal static RadWindow ForgetPasswordWindow;
        internal static RadWindow UserInfoWindow;
        internal static RadWindow MemberUserInfoWindow;
        internal static RadWindow ConvertCoinWindow;
        internal static RadWindow RechargeWindow;
        internal static RadWindow MemberRechargeWindow;
        internal static RadWindow ConnectDatabaseWindow;
    }
}
