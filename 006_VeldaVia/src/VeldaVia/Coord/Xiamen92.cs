/*
 * Converts points from a local grid through the Beijing54 projection by adding fixed offsets of
 * 79400000 to X and 2700000 to Y before the base transform. Same-point pairs get the same offsets.
 * TransCoordFinished then cuts leading digits off a long result and adds small fixed shifts.
 */
using System;
using System.Collections.Generic;
namespace VeldaVia.Coord
{
    /// <summary>
    /// 厦门92坐标转换
    /// </summary>
    partial class Xiamen92 : Beijing54Proj
    {
        public Xiamen92(CoordTransParamBase Param) : this()
        {
            _coordTransParam = Param;
        }
        public Xiamen92(Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType) : this()
        {
            SetSamePoints(SamePoints,CoordTransParamType);
        }

        public override CoordinateSystemName CoordinateSystemName
        {
            get
            {
                return CoordinateSystemName.Xiamen92;
            }
        }
        public override void SetSamePoints(Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType)
        {
            _coordTransParamType = CoordTransParamType;
            _samePoints = new Dictionary<Point, Point>();
            foreach (KeyValuePair<Point, Point> p in SamePoints)
            {
                // Only the key side is offset; the value point is copied as given. For example,
                // key (1000, 500) becomes (79401000, 2700500).
                double x = p.Key.X + 79400000;
                double y = p.Key.Y + 2700000;
                _samePoints.Add(new Point(x, y, p.Key.Z), new Point(p.Value.X, p.Value.Y, p.Value.Z));
            }
        }
        public override void DealSamePoints(Dictionary<Point, Point> SamePoints)
        {
            Dictionary<Point, Point> temp = new Dictionary<Point, Point>();
            foreach (KeyValuePair<Point, Point> sp in SamePoints)
            {
                // Unlike SetSamePoints, this offsets the value side and builds the new point from
                // X and Y only.
                double x = sp.Value.X + 79400000;
                double y = sp.Value.Y + 2700000;
                temp.Add(sp.Key, new Point(x, y));
            }
            SamePoints = temp;
        }
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            // Uses the same offsets as SetSamePoints, so input points line up with the offset key
            // points used for the parameters.
            Point point = new Point(79400000 + Point.X, 2700000 + Point.Y, Point.Z);
            return base.TransCoord(TargetCS, point);
        }
        public override void TransCoordFinished(Point Point)
        {
            // When the integer part of Y has more than five digits, the first character of X's
            // text and the first two of Y's are dropped. For example, X 3012345.5 becomes 12345.5,
            // plus 7.56 gives 12353.06.
            if (((int)Point.Y).ToString().Length > 5)
            {
                Point.X = Convert.ToDouble(Point.X.ToString().Substring(1)) + 7.56;
                Point.Y = Convert.ToDouble(Point.Y.ToString().Substring(2)) + 40.74;
            }
            else
            {
                Point.X = Point.X + 7.56;
                Point.Y = Point.Y + 40.74;
            }

        }
    }
}
