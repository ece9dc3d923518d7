// Stand-in for the Geo geometry library: a geographic coordinate, a read-only sequence of coordinates and a
// linear ring (a closed sequence), the members that the client's conversion helpers call.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Geo
{
    /// <summary>A geographic coordinate in degrees.</summary>
    public class Coordinate
    {
        public double Latitude { get; }
        public double Longitude { get; }

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }

    public class CoordinateSequence : ReadOnlyCollection<Coordinate>
    {
        public CoordinateSequence(IEnumerable<Coordinate> coordinates)
            : base(coordinates.ToList())
        {
        }
    }
}

namespace Geo.Geometries
{
    /// <summary>A closed line: where the given coordinates do not end at their start, the start is added again at the end.</summary>
    public class LinearRing
    {
        public CoordinateSequence Coordinates { get; }

        public LinearRing(IEnumerable<Coordinate> coordinates)
        {
            var list = coordinates.ToList();
            if (list.Count > 0 && (list[0].Latitude != list[list.Count - 1].Latitude || list[0].Longitude != list[list.Count - 1].Longitude))
            {
                list.Add(list[0]);
            }
            Coordinates = new CoordinateSequence(list);
        }
    }
}
