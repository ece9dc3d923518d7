using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Class for <see cref="PasswordBox"/> with attached property.
    /// </summary>
    public class PasswordBoxHelper
    {
        /// <summary>
        /// Gets the <see cref="DependencyProperty"/> to get <see cref="PasswordBox.Password"/>.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        /// <summary>
        /// Provides static access to set the Attach property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAttach(DependencyObject dp, bool value)
        {
            // Setting this to true subscribes to PasswordChanged, so edits in the box flow out to
            // the Password property.
            dp.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// Gets the Attach property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        /// <summary>
        /// Gets the Password property. This dependency property
        /// indicates the Password.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        /// <summary>
        /// Provides static access to set the Password property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        /// <summary>
        /// Gets the <see cref="DependencyProperty"/> for the Attach property.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// This flag is private and marks a write that comes from the box itself. It stops that
        /// write from being copied back into the box.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false));

        /// <summary>
        /// Gets the IsUpdating property. This dependency property
        /// indicates if the attached property if updating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        /// <summary>
        /// Provides static access to set the IsUpdating property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        /// <summary>
        /// Handles changes to the Password property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox == null)
                return;
            // Unsubscribes while Password is assigned, so the PasswordChanged event raised by the
            // assignment does not call back into the handler.
            passwordBox.PasswordChanged -= PasswordChanged;

            // Skips writing back when the change came from typing in the box. Without this,
            // assigning Password would reset the caret. A null value leaves the box unchanged.
            if (!GetIsUpdating(passwordBox) && e.NewValue != null)
            {
                passwordBox.Password = (string)e.NewValue;
            }
            // The handler is attached after any change to the bound value.
            passwordBox.PasswordChanged += PasswordChanged;
        }

        /// <summary>
        /// Handles changes to the Attach property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox == null)
                return;
            // Removing the handler from the old value first prevents a double subscription when
            // the value is toggled.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        /// <summary>
        /// Handles the password change event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            // The flag brackets the write so OnPasswordPropertyChanged sees it and does not assign
            // the same text back to the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
