// Stand-in for GMap.NET's point and rectangle types: a geographic point, a geographic rectangle given by
// its corners, and a point in pixels or tiles.
namespace GMap.NET
{
    /// <summary>A geographic point in degrees.</summary>
    public struct PointLatLng
    {
        public double Lat { get; set; }
        public double Lng { get; set; }

        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }
    }

    /// <summary>A geographic rectangle, held by its top-left (north-west) and right-bottom (south-east) corners.</summary>
    public struct RectLatLng
    {
        public PointLatLng LocationTopLeft { get; set; }
        public PointLatLng LocationRightBottom { get; set; }

        public RectLatLng(PointLatLng locationTopLeft, PointLatLng locationRightBottom)
        {
            LocationTopLeft = locationTopLeft;
            LocationRightBottom = locationRightBottom;
        }

        /// <summary>The rectangle between the west and east longitudes and the north and south latitudes.</summary>
        public static RectLatLng FromLTRB(double leftLng, double topLat, double rightLng, double bottomLat)
        {
            return new RectLatLng(new PointLatLng(topLat, leftLng), new PointLatLng(bottomLat, rightLng));
        }
    }

    /// <summary>A point in whole pixels or whole tiles: X grows to the east, Y to the south.</summary>
    public struct GPoint
    {
        public long X { get; set; }
        public long Y { get; set; }

        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }
}
