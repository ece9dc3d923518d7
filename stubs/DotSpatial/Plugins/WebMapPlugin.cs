// Stand-in for DotSpatial.Plugins.WebMap: WebMapPlugin, which puts an online tile base map under
// the map's layers, and its WebMapLayer. The stand-in fetches no tiles: the base map layer keeps
// the services it was asked for and its coordinate system name, and draws only its name.
using System.Drawing;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;

namespace DotSpatial.Plugins.WebMap
{
    public class WebMapPlugin : Extension
    {
        /// <summary>
        /// The base map layer while the plug-in is active, else null.
        /// </summary>
        public WebMapLayer BaseMapLayer { get; private set; }

        /// <summary>
        /// The default view over China, in degrees of longitude and latitude (the stand-in map
        /// draws coordinates as given).
        /// </summary>
        public Extent ChinaExtent => new Extent(73, 3, 136, 54);

        /// <summary>
        /// Adds a base map layer for the tile services numbered <paramref name="serviceIds"/>.
        /// </summary>
        public void Activate(int[] serviceIds)
        {
            Activate();
            BaseMapLayer = new WebMapLayer(serviceIds);
            App?.Map?.Layers.Add(BaseMapLayer);
        }

        /// <summary>
        /// Takes the base map layer off the map.
        /// </summary>
        public override void Deactivate()
        {
            if (BaseMapLayer != null) App?.Map?.Layers.Remove(BaseMapLayer);
            BaseMapLayer = null;
            base.Deactivate();
        }
    }

    public class WebMapLayer : Layer, IMapLayer
    {
        public WebMapLayer(int[] serviceIds)
        {
            ServiceIds = serviceIds;
        }

        public int[] ServiceIds { get; }

        /// <summary>
        /// The name of the coordinate system the tiles are in.
        /// </summary>
        public string CSName { get; set; }

        internal override void Draw(Graphics g, Map map)
        {
            if (string.IsNullOrEmpty(LegendText)) return;
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                g.DrawString(LegendText, font, Brushes.Gray, 4, map.ClientSize.Height - 16);
            }
        }
    }
}
