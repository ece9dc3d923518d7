using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace VeldaVia.Controls
{
    /// <summary>
    /// 测量距离或面积的地图工具：左键依次取点，量得的长度或面积标在最后一点旁。
    /// 地图右键时 MapControl 停用本工具，结果留在图上（standBy），再次右键时 Commit 清除。
    /// 坐标按经纬度计算，在半径为 WGS84 长半轴的球面上量取。
    /// </summary>
    public class MeasureLengthFunction : MapFunction
    {
        /// <summary>
        /// The WGS84 semi-major axis serves as the sphere radius for both length and area. One
        /// degree of arc is about 111319.5 m.
        /// </summary>
        private const double EarthRadius = 6378137;
        private readonly bool _isArea;
        private readonly List<Coordinate> _points = new List<Coordinate>();
        private Point _mousePosition;

        /// <summary>
        /// 测量已结束，结果仍显示在地图上
        /// </summary>
        public bool standBy;

        public MeasureLengthFunction(IMap map, bool isArea)
            : base(map)
        {
            _isArea = isArea;
            // Both buttons are declared because the left button adds points and the right button
            // ends the measurement.
            YieldStyle = YieldStyles.LeftButton | YieldStyles.RightButton;
            Name = isArea ? "MeasureArea" : "MeasureLength";
        }

        /// <summary>
        /// 量得的长度（米）或面积（平方米）
        /// </summary>
        public double Result
        {
            // This is recomputed on every read. Fewer than two points give length 0, and fewer
            // than three give area 0.
            get { return _isArea ? GetArea(_points) : GetLength(_points); }
        }

        protected override void OnActivate()
        {
            // 测量时右键结束测量，不弹出地图的右键菜单；停用时 MapControl 把菜单交还地图。
            var control = Map as Control;
            if (control != null)
            {
                control.ContextMenuStrip = null;
            }
        }

        protected override void OnDeactivate()
        {
            // Once in stand-by, clicks and mouse moves are ignored. The redraw then drops the line
            // that follows the mouse.
            standBy = true;
            Map.Invalidate();
        }

        /// <summary>
        /// 结束测量并从地图上清除结果
        /// </summary>
        public void Commit()
        {
            // Clearing the points makes OnDraw return early, so the redraw leaves nothing on the
            // map.
            _points.Clear();
            var map = Map as Map;
            if (map != null)
            {
                map.MapFunctions.Remove(this);
            }
            Map.Invalidate();
        }

        protected override void OnMouseUp(GeoMouseArgs e)
        {
            if (!standBy && e.Button == MouseButtons.Left)
            {
                // Points are stored in geographic coordinates, and the length and area formulas
                // read X as longitude and Y as latitude.
                _points.Add(e.GeographicLocation);
                Map.Invalidate();
            }
        }

        protected override void OnMouseMove(GeoMouseArgs e)
        {
            if (!standBy && _points.Count > 0)
            {
                _mousePosition = e.Location;
                Map.Invalidate();
            }
        }

        protected override void OnDraw(MapDrawArgs e)
        {
            if (_points.Count == 0)
            {
                return;
            }
            var pixels = _points.Select(Map.ProjToPixel).ToList();
            using (var pen = new Pen(Color.Red, 2f))
            using (var fill = new SolidBrush(Color.FromArgb(60, Color.Red)))
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                if (_isArea && pixels.Count > 2)
                {
                    e.Graphics.FillPolygon(fill, pixels.ToArray());
                    e.Graphics.DrawPolygon(pen, pixels.ToArray());
                }
                else if (pixels.Count > 1)
                {
                    e.Graphics.DrawLines(pen, pixels.ToArray());
                }
                if (!standBy)
                {
                    // This is a rubber-band segment from the last point to the cursor, shown only
                    // while measuring.
                    e.Graphics.DrawLine(pen, pixels[pixels.Count - 1], _mousePosition);
                }
                // Square metres become square kilometres and metres become kilometres, with up to
                // three decimals. For example, 2500000 m² shows as 2.5.
                string text = _isArea
                    ? string.Format("面积：{0:0.###}平方公里", Result / 1e6)
                    : string.Format("长度：{0:0.###}公里", Result / 1e3);
                Point last = pixels[pixels.Count - 1];
                e.Graphics.DrawString(text, font, Brushes.Black, last.X + 6, last.Y + 6);
            }
        }

        /// <summary>
        /// 折线的球面长度（米），各段按大圆距离相加
        /// </summary>
        public static double GetLength(IList<Coordinate> points)
        {
            double length = 0;
            for (int i = 1; i < points.Count; i++)
            {
                double lat1 = ToRadians(points[i - 1].Y), lat2 = ToRadians(points[i].Y);
                double dLat = lat2 - lat1, dLon = ToRadians(points[i].X - points[i - 1].X);
                // Haversine term for the segment.
                double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
                // Rounding can push sqrt(h) slightly above 1, and clamping keeps Asin from
                // returning NaN.
                length += 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
            }
            return length;
        }

        /// <summary>
        /// 以各点为顶点的闭合多边形的球面面积（平方米）
        /// </summary>
        public static double GetArea(IList<Coordinate> points)
        {
            if (points.Count < 3)
            {
                return 0;
            }
            double sum = 0;
            for (int i = 0; i < points.Count; i++)
            {
                // The modulo wraps the last vertex back to the first, which closes the ring.
                Coordinate p1 = points[i], p2 = points[(i + 1) % points.Count];
                sum += ToRadians(p2.X - p1.X) * (2 + Math.Sin(ToRadians(p1.Y)) + Math.Sin(ToRadians(p2.Y)));
            }
            // Abs makes the result independent of clockwise or counter-clockwise vertex order.
            return Math.Abs(sum * EarthRadius * EarthRadius / 2);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
