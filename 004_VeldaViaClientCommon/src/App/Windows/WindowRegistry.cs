/*
 * Holds one shared RadWindow reference per kind of dialog in static fields, so all code in the
 * assembly reads and replaces the same instances.
 */
namespace App.Windows
{
    #region Using Directives

    using Telerik.Windows.Controls;

    #endregion

    internal class WindowRegistry
    {
        #region Static Fields
        
        /// <summary>
        /// Like every field here, this is null until some code assigns it, since static reference
        /// fields start as null.
        /// </summary>
        internal static RadWindow ProgressWindow;

        internal static RadWindow SettingsWindow;

        internal static RadWindow AboutWindow;

        internal static RadWindow LoginWindow;

        internal static RadWindow ErrorWindow;

        internal static RadWindow ConfirmWindow;

        internal static RadWindow SearchWindow;

        internal static RadWindow PreviewWindow;

        internal static RadWindow HelpWindow;

        internal static RadWindow WizardWindow;

        #endregion
    }
}
