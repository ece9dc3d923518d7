/*
 * Code-behind for a Telerik RadWindow whose content and layout come entirely from its XAML, loaded
 * by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    public partial class MemberLevelList : RadWindow
    {
        public MemberLevelList()
        {
            InitializeComponent();
        }
    }
}
