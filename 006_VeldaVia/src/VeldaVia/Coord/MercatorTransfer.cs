using System;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 经纬度（度）与Web墨卡托（球体，半径6378137米）平面坐标互转
    /// </summary>
    internal static class MercatorTransfer
    {
        private const double EarthRadius = 6378137.0;

        public static void lonlat2mercator(double lon, double lat, out double mercatorX, out double mercatorY)
        {
            // Longitude 180 gives 6378137 * π ≈ 20037508.34 m, which is half the map width.
            mercatorX = EarthRadius * lon * Math.PI / 180.0;
            // Latitude 0 gives 0, and Y grows without bound toward ±90.
            mercatorY = EarthRadius * Math.Log(Math.Tan(Math.PI / 4.0 + lat * Math.PI / 360.0));
        }

        public static void mercator2lonlat(double mercatorX, double mercatorY, out double lon, out double lat)
        {
            lon = mercatorX / EarthRadius * 180.0 / Math.PI;
            lat = (2.0 * Math.Atan(Math.Exp(mercatorY / EarthRadius)) - Math.PI / 2.0) * 180.0 / Math.PI;
        }
    }
}
