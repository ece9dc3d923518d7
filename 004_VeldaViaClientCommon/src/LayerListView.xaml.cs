/*
 * Code-behind for a WPF user control whose layout and behavior are defined in its XAML; the
 * constructor only loads that markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SimpleMvvmToolkit;
using VeldaVia.Client.Common;
using Telerik.Windows.Controls;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Operation.Union;
using VeldaVia.IO;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// LayerListView.xaml 的互動邏輯
    /// </summary>
    public partial class LayerListView : System.Windows.Controls.UserControl
    {
        public LayerListView()
        {
            InitializeComponent();
        }

    }
}
