// Plain stand-in for netoaster's Toaster: shows the message in a small borderless window at the bottom
// right of the owner's window for a few seconds (no animation, no styling by toast type).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace netoaster
{
    public enum ToastType { INFORMATION, SUCCESS, WARNING, ERROR }

    public enum ToasterPosition { RIGHT_BOTTOM }

    public enum ToasterAnimation { FADE }

    public static class Toaster
    {
        public static void ShowSuccess(FrameworkElement owner, string title = "", string msg = "", ToasterPosition position = ToasterPosition.RIGHT_BOTTOM, ToasterAnimation animation = ToasterAnimation.FADE, double margin = 10) => Show(owner, title, msg, margin);

        public static void ShowError(FrameworkElement owner, string title = "", string msg = "", ToasterPosition position = ToasterPosition.RIGHT_BOTTOM, ToasterAnimation animation = ToasterAnimation.FADE, double margin = 10) => Show(owner, title, msg, margin);

        public static void ShowWarning(FrameworkElement owner, string title = "", string msg = "", ToasterPosition position = ToasterPosition.RIGHT_BOTTOM, ToasterAnimation animation = ToasterAnimation.FADE, double margin = 10) => Show(owner, title, msg, margin);

        public static void ShowInfo(FrameworkElement owner, string title = "", string msg = "", ToasterPosition position = ToasterPosition.RIGHT_BOTTOM, ToasterAnimation animation = ToasterAnimation.FADE, double margin = 10) => Show(owner, title, msg, margin);

        private static void Show(FrameworkElement owner, string title, string msg, double margin)
        {
            Window ownerWindow = owner as Window ?? Window.GetWindow(owner);
            var toast = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Owner = ownerWindow,
                Content = new TextBlock { Text = string.IsNullOrEmpty(title) ? msg : title + "\n" + msg, Margin = new Thickness(margin) }
            };
            toast.Loaded += (s, e) =>
            {
                Rect area = ownerWindow != null ? new Rect(ownerWindow.Left, ownerWindow.Top, ownerWindow.ActualWidth, ownerWindow.ActualHeight) : SystemParameters.WorkArea;
                toast.Left = area.Right - toast.ActualWidth - margin;
                toast.Top = area.Bottom - toast.ActualHeight - margin;
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (s, e) => { timer.Stop(); toast.Close(); };
            toast.Show();
            timer.Start();
        }
    }
}
