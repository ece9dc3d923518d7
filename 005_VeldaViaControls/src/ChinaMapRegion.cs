/*
 * Turns a text list of points into a single-ring NetTopologySuite polygon, returning null when
 * there is no text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NetTopologySuite.Geometries;
using System.Runtime.CompilerServices;

namespace VeldaVia.Controls {
  public static class ChinaMapRegion {
    /// <summary>
    /// 获取地图区域多边形
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static public Polygon GetRegionPolygon(string name, string rings) {
      // Null or empty input yields null rather than an empty polygon, so callers must check the
      // result.
      if (string.IsNullOrEmpty(rings)) {
        return null;
      }
      List<Coordinate> vertexs = new List<Coordinate>();
      string[] pointStrS = rings.Split(new char[] { ',' });

      foreach (string pointStr in pointStrS) {
        // A piece like "1.5 2" gives two values; a double space or a missing coordinate gives
        // another count, and that point is dropped without error.
        string[] pointVal = pointStr.Split(new char[] { ' ' });

        if (pointVal.Length == 2) {
          // double.Parse uses the invariant culture, so decimal separators do not depend on the
          // machine's locale.
          Coordinate point = new Coordinate(double.Parse(pointVal[0], CultureInfo.InvariantCulture), double.Parse(pointVal[1], CultureInfo.InvariantCulture));

          vertexs.Add(point);
        }
      }

      // The polygon has only an outer ring and no holes.
      Polygon polygon = new Polygon(new LinearRing(vertexs.ToArray()));

      return polygon;
    }
  }
}
