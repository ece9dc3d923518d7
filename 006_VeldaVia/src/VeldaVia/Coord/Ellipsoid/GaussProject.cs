using System;

namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// 高斯-克吕格投影正反算，椭球体参数（长半轴、扁率）由派生的椭球体设置。
    /// 平面坐标X为横坐标（东，加500公里），Y为纵坐标（北）；带号在X的百万位以上，如39533387.025。
    /// </summary>
    internal class GaussProject : EllipsoidBase
    {
        /// <summary>
        /// 由带宽与中央子午线求投影带号：6度带中央子午线为6n-3，3度带为3n
        /// </summary>
        public static int GetProjNO(double ZoneWide, double Meridian)
        {
            // For 6-degree zones a meridian of 117 gives zone 20. For 3-degree zones it gives zone
            // 39.
            if (ZoneWide == 6.0)
                return (int)((Meridian + 3.0) / 6.0);
            return (int)(Meridian / ZoneWide);
        }

        /// <summary>
        /// 由带宽与带号求中央子午线
        /// </summary>
        private static double GetMeridian(double ZoneWide, int ProjNO)
        {
            return ZoneWide == 6.0 ? ProjNO * 6.0 - 3.0 : ProjNO * ZoneWide;
        }

        /// <summary>
        /// 高斯投影正算：经纬度（度）转平面坐标。
        /// 未给中央子午线时按经度所在的带取中央子午线，X前加带号；给定中央子午线时X不含带号。
        /// </summary>
        public void GaussPrjCalculate(double longitude, double latitude, out double X, out double Y, double ZoneWide, double? Meridian)
        {
            // ProjNO stays 0 when a meridian is given, so X carries no zone prefix.
            int ProjNO = 0;
            double L0;
            if (Meridian.HasValue)
                L0 = Meridian.Value;
            else
            {
                // In 6-degree zones, 117.5° gives zone 20 and meridian 117. In 3-degree zones the
                // longitude rounds to the nearest multiple of 3, so 117.5° gives zone 39 and
                // meridian 117.
                ProjNO = ZoneWide == 6.0 ? (int)Math.Floor(longitude / 6.0) + 1 : (int)Math.Floor(longitude / ZoneWide + 0.5);
                L0 = GetMeridian(ZoneWide, ProjNO);
            }

            double e2 = 2 * InverseFlattening - InverseFlattening * InverseFlattening;
            double ep2 = e2 / (1 - e2);
            double B = latitude * Math.PI / 180.0;
            double sinB = Math.Sin(B), cosB = Math.Cos(B), t = Math.Tan(B);
            double N = SemiMajorAxis / Math.Sqrt(1 - e2 * sinB * sinB);
            double T = t * t, C = ep2 * cosB * cosB;
            // A is the longitude offset in radians times cosB. The series is accurate only for
            // small offsets from the central meridian.
            double A = (longitude - L0) * Math.PI / 180.0 * cosB;
            double A2 = A * A;

            Y = MeridianArc(B) + N * t * A2 * (0.5 + A2 * ((5 - T + 9 * C + 4 * C * C) / 24
                + A2 * (61 - 58 * T + T * T + 600 * C - 330 * ep2) / 720));
            // With zone 39, an easting of 33387.025 m becomes 39533387.025.
            X = N * A * (1 + A2 * ((1 - T + C) / 6 + A2 * (5 - 18 * T + T * T + 72 * C - 58 * ep2) / 120))
                + 500000.0 + ProjNO * 1000000.0;
        }

        /// <summary>
        /// 高斯投影反算：平面坐标转经纬度（度）。
        /// X含带号时去掉带号；未给中央子午线时由带号求中央子午线。
        /// </summary>
        public void GaussPrjInvCalculate(double X, double Y, out double longitude, out double latitude, double ZoneWide, double? Meridian)
        {
            // The integer part of X/1000000 is taken as the zone. If X has no prefix it is 0, so
            // Meridian must be supplied.
            int ProjNO = (int)(X / 1000000.0);
            double L0 = Meridian.HasValue ? Meridian.Value : GetMeridian(ZoneWide, ProjNO);
            double x = X - ProjNO * 1000000.0 - 500000.0;

            double f = InverseFlattening;
            double e2 = 2 * f - f * f;
            double ep2 = e2 / (1 - e2);
            double n = f / (2 - f);
            // This inverts MeridianArc to get the rectifying latitude for the northing Y.
            double mu = Y / (SemiMajorAxis / (1 + n) * (1 + n * n / 4 + n * n * n * n / 64));
            // Footpoint latitude, meaning the latitude whose meridian arc equals Y.
            double B1 = mu + (3 * n / 2 - 27 * n * n * n / 32) * Math.Sin(2 * mu)
                + (21 * n * n / 16 - 55 * n * n * n * n / 32) * Math.Sin(4 * mu)
                + 151 * n * n * n / 96 * Math.Sin(6 * mu) + 1097 * n * n * n * n / 512 * Math.Sin(8 * mu);

            double sinB1 = Math.Sin(B1), cosB1 = Math.Cos(B1), t1 = Math.Tan(B1);
            double W2 = 1 - e2 * sinB1 * sinB1;
            double N1 = SemiMajorAxis / Math.Sqrt(W2);
            double R1 = SemiMajorAxis * (1 - e2) / (W2 * Math.Sqrt(W2));
            double T1 = t1 * t1, C1 = ep2 * cosB1 * cosB1;
            double D = x / N1, D2 = D * D;

            double B = B1 - N1 * t1 / R1 * D2 * (0.5 - D2 * ((5 + 3 * T1 + 10 * C1 - 4 * C1 * C1 - 9 * ep2) / 24
                - D2 * (61 + 90 * T1 + 298 * C1 + 45 * T1 * T1 - 252 * ep2 - 3 * C1 * C1) / 720));
            double l = D * (1 - D2 * ((1 + 2 * T1 + C1) / 6 - D2 * (5 - 2 * C1 + 28 * T1 - 3 * C1 * C1 + 8 * ep2 + 24 * T1 * T1) / 120)) / cosB1;

            latitude = B * 180.0 / Math.PI;
            // The longitude offset is added back to the central meridian used in the forward
            // projection.
            longitude = L0 + l * 180.0 / Math.PI;
        }

        /// <summary>
        /// 赤道至纬度B（弧度）的子午线弧长
        /// </summary>
        private double MeridianArc(double B)
        {
            double n = InverseFlattening / (2 - InverseFlattening);
            double n2 = n * n;
            return SemiMajorAxis / (1 + n) * ((1 + n2 / 4 + n2 * n2 / 64) * B
                - (3 * n / 2 - 3 * n * n2 / 16) * Math.Sin(2 * B) + (15 * n2 / 16 - 15 * n2 * n2 / 64) * Math.Sin(4 * B)
                - 35 * n * n2 / 48 * Math.Sin(6 * B) + 315 * n2 * n2 / 512 * Math.Sin(8 * B));
        }
    }
}
