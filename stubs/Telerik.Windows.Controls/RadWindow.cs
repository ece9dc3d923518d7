// Plain stand-in for Telerik UI for WPF's RadWindow: a WPF Window whose owner may be any content control,
// as Telerik's is.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWindow : Window
    {
        /// <summary>The owner: a window, or the window that holds the given control.</summary>
        public new ContentControl Owner
        {
            get { return base.Owner; }
            set { base.Owner = value == null ? null : value as Window ?? Window.GetWindow(value); }
        }
    }
}
