namespace VeldaVia.Coord
{
    /// <summary>
    /// BD-09（百度）偏移坐标系
    /// </summary>
    internal class BD09 : WGS84
    {
        public BD09()
        {
            Name = "BD-09偏移坐标系";
        }

        public override CoordinateSystemName CoordinateSystemName
        {
            get { return Coord.CoordinateSystemName.BD09; }
        }

        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            bool isInverse = false;
            // 经纬颠倒的点先交换，结果再换回
            if (!CoordTrans.IsChinaGeographicCoordinate(Point.X, Point.Y) && CoordTrans.IsChinaGeographicCoordinate(Point.Y, Point.X))
            {
                Common.SwapXY(Point);
                isInverse = true;
            }
            // The conversion results are built from X and Y only, so the height is saved here and
            // restored afterwards.
            double z = Point.Z;
            if (TargetCS is GCJ02)
            {
                Point = PositionUtil.bd09_To_Gcj02(Point.X, Point.Y);
                Point.Z = z;
            }
            else
            {
                Point = PositionUtil.bd09_To_Gps84(Point.X, Point.Y);
                Point.Z = z;
                // WGS84 and CGCS2000 are both taken as the plain result of the BD-09 to GPS
                // conversion. Other targets continue through the WGS84 conversion.
                if (!(TargetCS is WGS84) && !(TargetCS is CGCS2000))
                {
                    Point = base.TransCoord(TargetCS, Point);
                }
            }
            if (isInverse)
            {
                Common.SwapXY(Point);
            }
            return Point;
        }

        public override void TransCoordFinished(Point Point)
        {
            // Only X and Y are overwritten, so the point's Z is kept.
            Point point = PositionUtil.Gps84_To_bd09(Point.X, Point.Y);
            Point.X = point.X;
            Point.Y = point.Y;
        }
    }
}
