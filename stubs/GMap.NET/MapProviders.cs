// Stand-in for GMap.NET's map providers: a tile source with its projection, its zoom range and the layers
// fetched for each tile, and an OpenStreetMap provider (web Mercator, levels 0 to 19). No tiles are fetched
// here: the project only reads these figures to count the tiles of an area.
using GMap.NET.Projections;

namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public abstract PureProjection Projection { get; }

        public int MinZoom { get; protected set; }

        /// <summary>The deepest zoom level, or null where the provider has none.</summary>
        public int? MaxZoom { get; protected set; }

        /// <summary>The layers fetched for one tile, bottom first: the provider alone unless it lays others over a base map.</summary>
        public virtual GMapProvider[] Overlays
        {
            get { return new[] { this }; }
        }
    }

    public class OpenStreetMapProvider : GMapProvider
    {
        static readonly PureProjection projection = new MercatorProjection();

        public OpenStreetMapProvider()
        {
            MinZoom = 0;
            MaxZoom = 19;
        }

        public override PureProjection Projection
        {
            get { return projection; }
        }
    }
}
