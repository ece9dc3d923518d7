// Stand-in for DotSpatial.Controls' host controls: Legend (the layer list of a map, with a check
// box per layer for its visibility), SpatialStatusStrip (a status strip that shows progress),
// SpatialDockManager, SpatialToolStrip, SpatialToolStripPanel and SpatialHeaderControl (plain
// WinForms containers and a component).
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls.Header;
using DotSpatial.Data;

namespace DotSpatial.Controls
{
    /// <summary>
    /// Lists the layers of the map it is given to (Map.Legend), top layer first; the check box
    /// shows or hides a layer, and picking a layer makes it the map's selected layer.
    /// </summary>
    public class Legend : CheckedListBox
    {
        private Map _map;
        private bool _filling;

        public Legend()
        {
            CheckOnClick = true;
        }

        internal void Attach(Map map)
        {
            _map = map;
            ShowLayers();
        }

        internal void ShowLayers()
        {
            if (_map == null) return;
            _filling = true;
            Items.Clear();
            foreach (var layer in _map.Layers.AllLayers().Reverse().Where(l => l.LegendItemVisible))
            {
                Items.Add(layer, layer.IsVisible);
            }
            SelectedItem = _map.Layers.SelectedLayer;
            _filling = false;
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            if (!_filling && Items[ice.Index] is IMapLayer layer)
            {
                layer.IsVisible = ice.NewValue == CheckState.Checked;
            }
            base.OnItemCheck(ice);
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            if (!_filling && _map != null)
            {
                _map.Layers.SelectedLayer = SelectedItem as IMapLayer;
            }
            base.OnSelectedIndexChanged(e);
        }
    }

    /// <summary>
    /// Shows progress in its first progress bar and message in its first label.
    /// </summary>
    public class SpatialStatusStrip : StatusStrip, IProgressHandler
    {
        public void Progress(string key, int percent, string message)
        {
            var bar = Items.OfType<ToolStripProgressBar>().FirstOrDefault();
            if (bar != null) bar.Value = System.Math.Max(bar.Minimum, System.Math.Min(bar.Maximum, percent));
            var label = Items.OfType<ToolStripStatusLabel>().FirstOrDefault();
            if (label != null) label.Text = message;
        }
    }

    public class SpatialDockManager : SplitContainer
    {
    }

    public class SpatialToolStrip : ToolStrip
    {
    }

    public class SpatialToolStripPanel : ToolStripPanel
    {
    }

    public class SpatialHeaderControl : Component, IHeaderControl
    {
    }
}

namespace DotSpatial.Controls.Header
{
    /// <summary>
    /// The application's menu and tool bar host.
    /// </summary>
    public interface IHeaderControl
    {
    }
}
