using System.Windows;
using System.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// The message box the client's dialogs show: a WPF message box owned by the window that holds
    /// the given control, or by none when there is no control.
    /// </summary>
    public static class RadMessageBox
    {
        public static MessageBoxResult Show(ContentControl ownerControl, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Window owner = ownerControl == null ? null : ownerControl as Window ?? Window.GetWindow(ownerControl);
            if (owner == null)
                return MessageBox.Show(messageBoxText, caption ?? string.Empty, button, icon);
            return MessageBox.Show(owner, messageBoxText, caption ?? string.Empty, button, icon);
        }
    }

    /// <summary>
    /// The name the dialogs use for MessageBoxHelper.
    /// </summary>
    public class RadMessageBoxHelper : MessageBoxHelper
    {
    }
}
