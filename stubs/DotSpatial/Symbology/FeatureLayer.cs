// Stand-in for DotSpatial.Symbology's IFeatureLayer / FeatureLayer: a layer over a feature set,
// with one legend category (its symbolizer), a selection, and plain System.Drawing rendering of
// points, lines and polygons.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using DotSpatial.Controls;
using DotSpatial.Data;
using NetTopologySuite.Geometries;

namespace DotSpatial.Symbology
{
    public interface IFeatureLayer : ILayer
    {
        IFeatureSet DataSet { get; }
        IEnumerable<FeatureCategory> LegendItems { get; }
    }

    public abstract class FeatureLayer : Layer, IFeatureLayer
    {
        private static readonly Color SelectionColor = Color.Cyan;
        private readonly HashSet<IFeature> _selection = new HashSet<IFeature>();

        protected FeatureLayer(IFeatureSet dataSet, FeatureCategory category)
        {
            DataSet = dataSet;
            Category = category;
        }

        public IFeatureSet DataSet { get; }

        internal FeatureCategory Category { get; }

        public IEnumerable<FeatureCategory> LegendItems => new[] { Category };

        public override Extent Extent => DataSet?.Extent;

        internal bool IsSelected(IFeature feature)
        {
            return _selection.Contains(feature);
        }

        public void Select(IFeature feature)
        {
            if (feature != null) _selection.Add(feature);
            FindMap()?.Invalidate();
        }

        public void Select(int index)
        {
            Select(DataSet.Features[index]);
        }

        public void UnSelect(IFeature feature)
        {
            if (feature != null) _selection.Remove(feature);
            FindMap()?.Invalidate();
        }

        public void UnSelect(int index)
        {
            UnSelect(DataSet.Features[index]);
        }

        public void SelectAll()
        {
            _selection.UnionWith(DataSet.Features.Where(f => f != null));
            FindMap()?.Invalidate();
        }

        public void UnSelectAll()
        {
            _selection.Clear();
            FindMap()?.Invalidate();
        }

        /// <summary>
        /// Fits the map's view to the selected features of this layer.
        /// </summary>
        public void ZoomToSelectedFeatures()
        {
            var envelope = new Envelope();
            foreach (var feature in DataSet.Features.Where(f => f?.Geometry != null && _selection.Contains(f)))
            {
                envelope.ExpandToInclude(feature.Geometry.EnvelopeInternal);
            }
            Map map = FindMap();
            if (map != null && !envelope.IsNull)
            {
                map.ViewExtents = Extent.FromEnvelope(envelope).Padded();
            }
        }

        internal override void Draw(Graphics g, Map map)
        {
            FeatureSymbolizer symbolizer = Category.Symbolizer;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (IFeature feature in DataSet.Features.ToList())
            {
                if (feature?.Geometry == null) continue;
                bool selected = _selection.Contains(feature);
                Color outline = selected ? SelectionColor : symbolizer.OutlineColor;
                Color fill = selected ? Color.FromArgb(128, SelectionColor) : symbolizer.FillColor;
                using (var pen = new Pen(outline, (float)(feature.Geometry is IPolygonal ? symbolizer.OutlineWidth : symbolizer.Width)))
                using (var brush = new SolidBrush(fill))
                {
                    DrawGeometry(g, map, feature.Geometry, pen, brush, symbolizer.Size);
                }
            }
        }

        private static void DrawGeometry(Graphics g, Map map, Geometry geometry, Pen pen, Brush brush, Size2D size)
        {
            switch (geometry)
            {
                case NetTopologySuite.Geometries.Point point:
                    if (point.IsEmpty) return;
                    PointF p = ToPixel(map, point.Coordinate);
                    float w = (float)size.Width, h = (float)size.Height;
                    g.FillEllipse(brush, p.X - w / 2, p.Y - h / 2, w, h);
                    break;
                case LineString line:
                    if (line.NumPoints > 1) g.DrawLines(pen, line.Coordinates.Select(c => ToPixel(map, c)).ToArray());
                    break;
                case Polygon polygon:
                    if (polygon.IsEmpty) return;
                    using (var path = new GraphicsPath(FillMode.Alternate))
                    {
                        path.AddPolygon(polygon.Shell.Coordinates.Select(c => ToPixel(map, c)).ToArray());
                        foreach (var hole in polygon.Holes)
                        {
                            path.AddPolygon(hole.Coordinates.Select(c => ToPixel(map, c)).ToArray());
                        }
                        g.FillPath(brush, path);
                        g.DrawPath(pen, path);
                    }
                    break;
                case GeometryCollection collection:
                    foreach (Geometry part in collection.Geometries)
                    {
                        DrawGeometry(g, map, part, pen, brush, size);
                    }
                    break;
            }
        }

        private static PointF ToPixel(Map map, Coordinate c)
        {
            return map.ProjToPixelF(c);
        }
    }
}
