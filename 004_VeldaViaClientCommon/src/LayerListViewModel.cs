/*
 * An empty view model derived from ViewModelBase, declaring no properties, commands or state.
 */
using System.Windows;
using SimpleMvvmToolkit;
using VeldaVia.Client.Common;
using VeldaVia.IO.DataBase;
using VeldaVia.IO;

namespace VeldaVia.Client.Common
{
    public class LayerListViewModel : ViewModelBase<LayerListViewModel>
    {
        public LayerListViewModel()
        {
        }
    }
}
