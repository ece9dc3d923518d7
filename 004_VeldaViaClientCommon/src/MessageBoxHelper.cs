/*
 * Static wrappers around RadMessageBox.Show, with eight overloads that fill in whatever the caller
 * leaves out: caption null, button OK and icon Exclamation. The four overloads taking a
 * ContentControl use it as the owner. The other four use ClientContext.CurrentMainWindow, read at
 * the moment of the call. Each returns the MessageBoxResult that RadMessageBox.Show returns.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace VeldaVia.Client.Common
{
    public class MessageBoxHelper
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its caller, so it stays a
        /// separate stack frame. Every overload below carries the same setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(ContentControl ctrlOwner, string messageBoxText)
        {
            return RadMessageBox.Show(ownerControl: ctrlOwner,
                messageBoxText: messageBoxText,
                caption: null,
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Exclamation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(ContentControl ctrlOwner, string messageBoxText, string caption)
        {
            return RadMessageBox.Show(ownerControl: ctrlOwner,
                messageBoxText: messageBoxText,
                caption: caption,
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Exclamation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(ContentControl ctrlOwner, string messageBoxText, string caption, MessageBoxButton button)
        {
            return RadMessageBox.Show(ownerControl: ctrlOwner,
                messageBoxText: messageBoxText,
                caption: caption,
                button: button,
                icon: MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// This is the only owner-taking overload that passes all five values through unchanged,
        /// including the icon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(ContentControl ctrlOwner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return RadMessageBox.Show(ownerControl: ctrlOwner,
                messageBoxText: messageBoxText,
                caption: caption,
                button: button,
                icon: icon);
        }

        /// <summary>
        /// There is no owner parameter, so the dialog is tied to whichever window
        /// ClientContext.CurrentMainWindow refers to at this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(string messageBoxText)
        {
            return RadMessageBox.Show(ownerControl: ClientContext.CurrentMainWindow,
                messageBoxText: messageBoxText,
                caption: null,
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Exclamation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return RadMessageBox.Show(ownerControl: ClientContext.CurrentMainWindow,
                messageBoxText: messageBoxText,
                caption: caption,
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Exclamation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return RadMessageBox.Show(ownerControl: ClientContext.CurrentMainWindow,
                messageBoxText: messageBoxText,
                caption: caption,
                button: button,
                icon: MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// This overload passes everything through except the owner, which comes from
        /// ClientContext.CurrentMainWindow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return RadMessageBox.Show(ownerControl: ClientContext.CurrentMainWindow,
                messageBoxText: messageBoxText,
                caption: caption,
                button: button,
                icon: icon);
        }
    }
}
