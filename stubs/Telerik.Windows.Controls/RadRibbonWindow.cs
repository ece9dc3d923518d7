// Plain stand-in for Telerik UI for WPF's RadRibbonWindow: a plain WPF Window.
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class RadRibbonWindow : Window
    {
    }
}
