/*
 * Attached property that closes a RadWindow through a binding: when DialogResult changes on a
 * window, the new value becomes that window's DialogResult and the window closes.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common {
    /// <summary>
    /// 对话框关闭附加属性
    /// </summary>
    public class DialogCloser {
        /// <summary>
        /// 对话框结果
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(new PropertyChangedCallback(DialogResultChanged)));

        /// <summary>
        /// Elements other than RadWindow are ignored. The callback fires only on a change, so
        /// setting the same value again does nothing.
        /// </summary>
        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var window = d as RadWindow;
            if (window != null) {
                window.DialogResult = e.NewValue as bool?;
                window.Close();
            }
        }

        public static bool? GetDialogResult(DependencyObject dp) {
            return (bool?)dp.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(DependencyObject target, bool? value) {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
