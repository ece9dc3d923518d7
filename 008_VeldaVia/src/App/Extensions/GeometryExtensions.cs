using System.Globalization;
using System.Linq;
using App.Geometry;

namespace App.Extensions
{
    internal static class GeometryExtensions
    {
        /// <summary>
        /// The coordinates as a SQL value list: "x1,y1,x2,y2,...".
        /// </summary>
        internal static string ToWhereString(this CoordinateGeometry geometry)
        {
            return string.Join(",", (geometry.Coordinates ?? new double[0]).Select(c => c.ToString("R", CultureInfo.InvariantCulture)));
        }
    }
}
