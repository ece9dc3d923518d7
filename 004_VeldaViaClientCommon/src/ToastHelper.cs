/*
 * Shows toast notifications over a WPF element through the netoaster Toaster. Each of the four
 * public methods fixes a ToastType and hands off to ShowToast. ShowToast applies one shared style:
 * an empty title, the bottom-right corner, a fade animation and a margin of 10. It then runs the
 * matching Toaster call on the owner element's dispatcher.
 */
using System;
using System.Windows;
using netoaster;

namespace VeldaVia.Client.Common
{
    class ToastHelper
    {
        public static void ShowSuccessToast(FrameworkElement ownerWin, string msg)
        {
            ShowToast(ownerWin, msg, ToastType.SUCCESS);
        }
        public static void ShowInfoToast(FrameworkElement ownerWin, string msg)
        {
            ShowToast(ownerWin, msg, ToastType.INFORMATION);
        }
        public static void ShowErrorToast(FrameworkElement ownerWin, string msg)
        {
            ShowToast(ownerWin, msg, ToastType.ERROR);
        }
        public static void ShowWaringToast(FrameworkElement ownerWin, string msg)
        {
            ShowToast(ownerWin, msg, ToastType.WARNING);
        }
        /// <summary>
        /// The type picks the Toaster method; the switch's default branch shares the INFORMATION
        /// case.
        /// </summary>
        private static void ShowToast(FrameworkElement ownerWin, string msg, ToastType type = ToastType.INFORMATION)
        {
            var title = "";
            var position = ToasterPosition.RIGHT_BOTTOM;
            var animation = ToasterAnimation.FADE;
            var margin = 10;
            // Dispatcher.Invoke is synchronous, so the caller waits until the Toaster call has run
            // on ownerWin's thread. This lets the public methods be called from non-UI threads,
            // and a null ownerWin fails here before any toast is shown.
            ownerWin.Dispatcher.Invoke(new Action(() =>
            {
                switch (type)
                {
                    case ToastType.SUCCESS:
                        Toaster.ShowSuccess(ownerWin, title, msg: msg, position: position, animation: animation, margin: margin);
                        break;
                    case ToastType.ERROR:
                        Toaster.ShowError(ownerWin, title, msg: msg, position: position, animation: animation, margin: margin);
                        break;
                    case ToastType.WARNING:
                        Toaster.ShowWarning(ownerWin, title, msg: msg, position: position, animation: animation, margin: margin);
                        break;
                    // Any ToastType value not listed above falls through to the information toast.
                    default:
                    case ToastType.INFORMATION:
                        Toaster.ShowInfo(ownerWin, title, msg: msg, position: position, animation: animation, margin: margin);
                        break;
                }
            }));
        }
    }

}
