// Stand-in for DotSpatial.Symbology's ILayer / Layer: what every map layer has (legend text,
// visibility, extent, the group it sits in) and how it draws itself on the map.
using System.Drawing;
using DotSpatial.Controls;
using DotSpatial.Data;

namespace DotSpatial.Symbology
{
    public interface ILayer
    {
        string LegendText { get; set; }
        /// <summary>
        /// False keeps the layer out of the legend (a base map, for example).
        /// </summary>
        bool LegendItemVisible { get; set; }
        bool IsVisible { get; set; }
        /// <summary>
        /// The layer's bounds in map units, or null when it has none.
        /// </summary>
        Extent Extent { get; }
        /// <summary>
        /// The group holding this layer (the map frame for a top-level layer).
        /// </summary>
        ILayer GetParentItem();
    }

    public abstract class Layer : ILayer
    {
        private string _legendText;
        private bool _legendItemVisible = true;
        private bool _isVisible = true;

        public string LegendText
        {
            get { return _legendText; }
            set { _legendText = value; FindMap()?.OnLayersChanged(); }
        }

        public bool LegendItemVisible
        {
            get { return _legendItemVisible; }
            set { _legendItemVisible = value; FindMap()?.OnLayersChanged(); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; FindMap()?.Invalidate(); }
        }

        public virtual Extent Extent => null;

        internal IMapGroup Parent { get; set; }

        public ILayer GetParentItem()
        {
            return Parent;
        }

        /// <summary>
        /// The map this layer is shown in, found through its groups, or null.
        /// </summary>
        internal Map FindMap()
        {
            ILayer item = this;
            while (item != null)
            {
                if (item is MapFrame frame) return frame.Map;
                item = (item as Layer)?.Parent;
            }
            return null;
        }

        /// <summary>
        /// Draws the layer with map coordinates turned into pixels by <paramref name="map"/>.
        /// </summary>
        internal abstract void Draw(Graphics g, Map map);

        public override string ToString()
        {
            return LegendText ?? string.Empty;
        }
    }
}
