using System;

namespace VeldaVia.Coord
{
    /// <summary>
    /// WGS84、GCJ-02（国测局）与BD-09（百度）经纬度之间的偏移转换；点的X为经度，Y为纬度。
    /// 中国范围外的坐标不加偏移。
    /// </summary>
    internal static class PositionUtil
    {
        /// <summary>GCJ-02所用克拉索夫斯基椭球长半轴</summary>
        private const double a = 6378245.0;
        /// <summary>GCJ-02所用椭球第一偏心率平方</summary>
        private const double ee = 0.00669342162296594323;
        private const double x_pi = Math.PI * 3000.0 / 180.0;

        /// <summary>
        /// Outside the OutOfChina box, the input comes back unchanged.
        /// </summary>
        public static Point gps84_To_Gcj02(double lon, double lat)
        {
            if (OutOfChina(lon, lat))
                return new Point(lon, lat);
            // Both offsets are taken from 105°E, 35°N.
            double dLat = TransformLat(lon - 105.0, lat - 35.0);
            double dLon = TransformLon(lon - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - ee * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            // The shift becomes degrees through the meridian radius a(1−ee)/(1−ee·sin²φ)^1.5 for
            // latitude and a·cosφ/√(1−ee·sin²φ) for longitude.
            dLat = (dLat * 180.0) / ((a * (1 - ee)) / (magic * sqrtMagic) * Math.PI);
            dLon = (dLon * 180.0) / (a / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new Point(lon + dLon, lat + dLat);
        }

        /// <summary>
        /// GCJ-02转WGS84：反复以正算的偏差修正，直至偏差可略
        /// </summary>
        public static Point gcj_To_Gps84(double lon, double lat)
        {
            Point gps = new Point(lon, lat);
            // At most 20 rounds, each subtracting the forward error. Outside China the forward
            // step changes nothing, so the first round stops with the input returned.
            for (int i = 0; i < 20; i++)
            {
                Point gcj = gps84_To_Gcj02(gps.X, gps.Y);
                double dLon = gcj.X - lon, dLat = gcj.Y - lat;
                gps.X -= dLon;
                gps.Y -= dLat;
                // The check runs after correcting, so the result includes the last correction;
                // 1e-12 is in degrees.
                if (Math.Abs(dLon) < 1e-12 && Math.Abs(dLat) < 1e-12)
                    break;
            }
            return gps;
        }

        /// <summary>
        /// No OutOfChina check here, so the BD-09 offset applies everywhere.
        /// </summary>
        public static Point gcj02_To_Bd09(double lon, double lat)
        {
            double z = Math.Sqrt(lon * lon + lat * lat) + 0.00002 * Math.Sin(lat * x_pi);
            double theta = Math.Atan2(lat, lon) + 0.000003 * Math.Cos(lon * x_pi);
            return new Point(z * Math.Cos(theta) + 0.0065, z * Math.Sin(theta) + 0.006);
        }

        public static Point bd09_To_Gcj02(double lon, double lat)
        {
            // The fixed shift is undone before the polar correction; the correction terms use
            // shifted values, so round trips agree only approximately.
            double x = lon - 0.0065, y = lat - 0.006;
            double z = Math.Sqrt(x * x + y * y) - 0.00002 * Math.Sin(y * x_pi);
            double theta = Math.Atan2(y, x) - 0.000003 * Math.Cos(x * x_pi);
            return new Point(z * Math.Cos(theta), z * Math.Sin(theta));
        }

        public static Point Gps84_To_bd09(double lon, double lat)
        {
            Point gcj = gps84_To_Gcj02(lon, lat);
            return gcj02_To_Bd09(gcj.X, gcj.Y);
        }

        /// <summary>
        /// The GCJ-02 step back is iterative and can cost up to 20 forward transforms.
        /// </summary>
        public static Point bd09_To_Gps84(double lon, double lat)
        {
            Point gcj = bd09_To_Gcj02(lon, lat);
            return gcj_To_Gps84(gcj.X, gcj.Y);
        }

        /// <summary>
        /// Bounds are exclusive, so a point exactly on an edge counts as inside.
        /// </summary>
        private static bool OutOfChina(double lon, double lat)
        {
            return lon < 72.004 || lon > 137.8347 || lat < 0.8293 || lat > 55.8271;
        }

        private static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320.0 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLon(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
