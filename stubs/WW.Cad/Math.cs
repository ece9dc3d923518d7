// Stand-in for WW.Math of the WW.Cad library (not served): the point, vector, matrix and bounds types the
// project uses, written from its callers. Points and vectors are mutable structs; matrices act on column
// vectors, so the translation is M03, M13, M23.
using System.Collections.Generic;

namespace WW.Math
{
    public struct Point2D
    {
        public double X;
        public double Y;

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Point3D
    {
        public double X;
        public double Y;
        public double Z;

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point3D(Vector3D v) : this(v.X, v.Y, v.Z) { }

        public static Point3D operator +(Point3D p, Vector3D v)
        {
            return new Point3D(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        }

        public static Vector3D operator -(Point3D a, Point3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }
    }

    public struct Vector2D
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Vector2D operator *(Vector2D v, double factor)
        {
            return new Vector2D(v.X * factor, v.Y * factor);
        }
    }

    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3D operator *(Vector3D v, double factor)
        {
            return new Vector3D(v.X * factor, v.Y * factor, v.Z * factor);
        }
    }

    public struct Matrix4D
    {
        public double M00, M01, M02, M03;
        public double M10, M11, M12, M13;
        public double M20, M21, M22, M23;
        public double M30, M31, M32, M33;

        public static readonly Matrix4D Identity = Scaling(1, 1, 1);

        internal static Matrix4D Scaling(double x, double y, double z)
        {
            return new Matrix4D { M00 = x, M11 = y, M22 = z, M33 = 1 };
        }

        internal static Matrix4D Translation(double x, double y, double z)
        {
            Matrix4D m = Identity;
            m.M03 = x;
            m.M13 = y;
            m.M23 = z;
            return m;
        }

        internal static Matrix4D RotationZ(double angle)
        {
            Matrix4D m = Identity;
            m.M00 = System.Math.Cos(angle);
            m.M01 = -System.Math.Sin(angle);
            m.M10 = System.Math.Sin(angle);
            m.M11 = System.Math.Cos(angle);
            return m;
        }

        /// <summary>a * b: b is applied first.</summary>
        internal static Matrix4D Multiply(Matrix4D a, Matrix4D b)
        {
            double[] x = a.ToArray(), y = b.ToArray(), r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix4D
            {
                M00 = r[0], M01 = r[1], M02 = r[2], M03 = r[3],
                M10 = r[4], M11 = r[5], M12 = r[6], M13 = r[7],
                M20 = r[8], M21 = r[9], M22 = r[10], M23 = r[11],
                M30 = r[12], M31 = r[13], M32 = r[14], M33 = r[15]
            };
        }

        internal Point3D Transform(Point3D p)
        {
            return new Point3D(
                M00 * p.X + M01 * p.Y + M02 * p.Z + M03,
                M10 * p.X + M11 * p.Y + M12 * p.Z + M13,
                M20 * p.X + M21 * p.Y + M22 * p.Z + M23);
        }

        private double[] ToArray()
        {
            return new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33 };
        }
    }

    /// <summary>An axis-aligned box; Corner1 holds the minima and Corner2 the maxima.</summary>
    public class Bounds3D
    {
        internal bool Initialized;

        public Point3D Corner1 { get; private set; }

        public Point3D Corner2 { get; private set; }

        public Point3D Center
        {
            get { return new Point3D((Corner1.X + Corner2.X) / 2, (Corner1.Y + Corner2.Y) / 2, (Corner1.Z + Corner2.Z) / 2); }
        }

        internal void Update(Point3D p)
        {
            if (!Initialized)
            {
                Corner1 = p;
                Corner2 = p;
                Initialized = true;
                return;
            }
            Corner1 = new Point3D(System.Math.Min(Corner1.X, p.X), System.Math.Min(Corner1.Y, p.Y), System.Math.Min(Corner1.Z, p.Z));
            Corner2 = new Point3D(System.Math.Max(Corner2.X, p.X), System.Math.Max(Corner2.Y, p.Y), System.Math.Max(Corner2.Z, p.Z));
        }
    }

    public static class MathUtil
    {
        public const double DegreesToRadians = System.Math.PI / 180;

        public const double RadiansToDegrees = 180 / System.Math.PI;

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }
    }
}

namespace WW.Math.Geometry
{
    /// <summary>
    /// The arc of a polyline segment with a bulge (the tangent of a quarter of the included angle;
    /// positive turns counter-clockwise from the segment's start to its end).
    /// </summary>
    internal struct BulgeArc
    {
        public Point2D Center;
        public double Radius;
        /// <summary>Angle of the segment's start point, radians in [0, 2pi).</summary>
        public double StartAngle;
        /// <summary>Angle of the segment's end point, radians in [0, 2pi).</summary>
        public double EndAngle;
        /// <summary>Signed sweep from StartAngle to EndAngle: 4 * atan(bulge).</summary>
        public double Sweep;

        public BulgeArc(Point2D start, Point2D end, double bulge)
        {
            double dx = end.X - start.X, dy = end.Y - start.Y;
            double chord = System.Math.Sqrt(dx * dx + dy * dy);
            Sweep = 4 * System.Math.Atan(bulge);
            // Distance from the chord's midpoint to the centre, on the left of the chord for a
            // positive bulge below a half circle.
            double offset = chord * (1 - bulge * bulge) / (4 * bulge);
            Center = new Point2D((start.X + end.X) / 2 - offset * dy / chord, (start.Y + end.Y) / 2 + offset * dx / chord);
            Radius = chord * (1 + bulge * bulge) / (4 * System.Math.Abs(bulge));
            StartAngle = Normalize(System.Math.Atan2(start.Y - Center.Y, start.X - Center.X));
            EndAngle = Normalize(System.Math.Atan2(end.Y - Center.Y, end.X - Center.X));
        }

        /// <summary>Points along the arc from the start point to the end point, both included.</summary>
        public IEnumerable<Point2D> Approximate(int segments)
        {
            for (int i = 0; i <= segments; i++)
            {
                double a = StartAngle + Sweep * i / segments;
                yield return new Point2D(Center.X + Radius * System.Math.Cos(a), Center.Y + Radius * System.Math.Sin(a));
            }
        }

        private static double Normalize(double angle)
        {
            return angle < 0 ? angle + 2 * System.Math.PI : angle;
        }
    }
}
