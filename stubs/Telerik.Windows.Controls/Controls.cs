// Plain stand-in for Telerik UI for WPF's simple controls: each is the WPF control it extends.
namespace Telerik.Windows.Controls
{
    public class RadButton : System.Windows.Controls.Button
    {
    }

    public class RadComboBox : System.Windows.Controls.ComboBox
    {
    }

    public class RadProgressBar : System.Windows.Controls.ProgressBar
    {
    }
}
