/*
 * Converts points from the GCJ-02 offset system to other systems and back. TransCoord swaps axes
 * when a point only reads as a China coordinate in (Y, X) order, and swaps the result back. It
 * goes directly to BD09, or otherwise through WGS84, and hands any target other than WGS84 or
 * CGCS2000 to the inherited WGS84 transform. TransCoordFinished maps a WGS84 result onto GCJ-02 in
 * place.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProjNet.CoordinateSystems;

namespace VeldaVia.Coord;

internal class GCJ02 : WGS84
{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GCJ02()
		{
			Name = "GCJ-02偏移坐标系";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GCJ02(CoordTransParamBase Param)
			: this()
		{
			_coordTransParam = Param;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GCJ02(Dictionary<Point, Point> SamePoints)
			: this()
		{
			_samePoints = SamePoints;
		}

		public override CoordinateSystemName CoordinateSystemName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return VeldaVia.Coord.CoordinateSystemName.GCJ02;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
		{
			bool isInverse = false;
			if (!CoordTrans.IsChinaGeographicCoordinate(Point.X, Point.Y) && CoordTrans.IsChinaGeographicCoordinate(Point.Y, Point.X))
			{
				Common.SwapXY(Point);
				isInverse = true;
			}
			// PositionUtil works on X and Y only and returns a new point, so Z is saved here and
			// restored after each conversion.
			double z = Point.Z;
			if (TargetCS is BD09)
			{
				Point = PositionUtil.gcj02_To_Bd09(Point.X, Point.Y);
				Point.Z = z;
			}
			else
			{
				Point = PositionUtil.gcj_To_Gps84(Point.X, Point.Y);
				Point.Z = z;
				if (!(TargetCS is WGS84) && !(TargetCS is CGCS2000))
				{
					// The point is already WGS84 here, so the inherited WGS84 transform carries it
					// on to the target.
					Point = base.TransCoord(TargetCS, Point);
				}
			}
			if (isInverse)
			{
				Common.SwapXY(Point);
			}
			return Point;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TransCoordFinished(Point Point)
		{
			Point point = PositionUtil.gps84_To_Gcj02(Point.X, Point.Y);
			Point.X = point.X;
			Point.Y = point.Y;
		}
}
