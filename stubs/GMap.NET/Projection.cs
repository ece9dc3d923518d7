// Stand-in for GMap.NET's projections: the base that turns geographic points into pixels and pixels into
// tile indices, and the web-Mercator projection (EPSG:3857) with square 256-pixel tiles.
using System;

namespace GMap.NET
{
    public abstract class PureProjection
    {
        /// <summary>The edge of a square tile, in pixels.</summary>
        public abstract int TileSize { get; }

        /// <summary>The pixel of the whole map at the given zoom level that holds the point.</summary>
        public abstract GPoint FromLatLngToPixel(PointLatLng p, int zoom);

        /// <summary>The column (X) and row (Y) of the tile that holds the pixel.</summary>
        public GPoint FromPixelToTileXY(GPoint p)
        {
            return new GPoint(p.X / TileSize, p.Y / TileSize);
        }
    }
}

namespace GMap.NET.Projections
{
    /// <summary>Web Mercator: at zoom z the world is 256 * 2^z pixels square, the origin at 180° W, 85.05° N.</summary>
    public class MercatorProjection : PureProjection
    {
        const double MaxLatitude = 85.05112878;

        public override int TileSize
        {
            get { return 256; }
        }

        public override GPoint FromLatLngToPixel(PointLatLng p, int zoom)
        {
            double lat = Math.Min(Math.Max(p.Lat, -MaxLatitude), MaxLatitude);
            double lng = Math.Min(Math.Max(p.Lng, -180), 180);
            double x = (lng + 180) / 360;
            double sinLat = Math.Sin(lat * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI);

            long mapSize = (long)TileSize << zoom;
            return new GPoint(ToPixel(x, mapSize), ToPixel(y, mapSize));
        }

        static long ToPixel(double share, long mapSize)
        {
            return Math.Min(Math.Max((long)(share * mapSize), 0), mapSize - 1);
        }
    }
}
