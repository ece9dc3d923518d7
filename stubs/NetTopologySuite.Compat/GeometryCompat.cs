// Stand-in for members of the old customised NetTopologySuite that NetTopologySuite 2 lacks
// (Point.NO, Coordinate.IsEmpty()); each hands on to the served NetTopologySuite package.
namespace NetTopologySuite.Geometries
{
    public static class GeometryCompat
    {
        /// <summary>A coordinate whose X or Y is NaN (NetTopologySuite's null ordinate) is empty.</summary>
        public static bool IsEmpty(this Coordinate coordinate)
        {
            return double.IsNaN(coordinate.X) || double.IsNaN(coordinate.Y);
        }

        extension(Point point)
        {
            /// <summary>The point's number (label), kept in the geometry's UserData.</summary>
            public string NO
            {
                get { return point.UserData as string; }
                set { point.UserData = value; }
            }
        }
    }
}
