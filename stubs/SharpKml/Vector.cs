// Stand-in for SharpKml's Base.Vector: one KML coordinate, latitude first in the constructor as in
// SharpKml; the altitude is optional.
namespace SharpKml.Base
{
    public class Vector
    {
        internal Vector(double latitude, double longitude, double? altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public Vector(double latitude, double longitude, double altitude)
            : this(latitude, longitude, (double?)altitude)
        {
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public double? Altitude { get; }
    }
}
