// Stand-in for DotSpatial.Controls' IMap / Map: a WinForms control that keeps its layers and view
// extent (with a history for previous/next), runs the built-in pan / zoom / select / info tools
// and added map functions, raises ViewExtentsChanged, and draws its layers plainly with
// System.Drawing. Coordinates are drawn as given: nothing is reprojected.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Data.Forms;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;
using Point = System.Drawing.Point;
using NetTopologySuite.IO.Esri;

namespace DotSpatial.Controls
{
    public interface IMap
    {
        IMapFrame MapFrame { get; }
        MapLayerCollection Layers { get; }
        Extent ViewExtents { get; set; }
        Rectangle ClientRectangle { get; }
        void Invalidate();
        void Invalidate(Rectangle rc);
        Point PointToClient(Point p);
        Rectangle ProjToPixel(Extent extent);
        Point ProjToPixel(Coordinate coordinate);
        Coordinate PixelToProj(Point point);
        void ActivateMapFunction(MapFunction function);
    }

    public class Map : Control, IMap
    {
        private readonly MapFrame _frame;
        private readonly List<Extent> _history = new List<Extent>();
        private int _historyIndex = -1;
        private Extent _view;
        private FunctionMode _functionMode;
        private Legend _legend;
        private bool _dragging;
        private Point _downPoint;
        private Extent _downView;
        private Rectangle _band;

        public Map()
        {
            _frame = new MapFrame(this);
            MapFunctions = new List<MapFunction>();
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public event EventHandler<ExtentArgs> ViewExtentsChanged;

        public IMapFrame MapFrame => _frame;
        public MapLayerCollection Layers => _frame.Layers;
        /// <summary>
        /// The added map functions; each draws on every repaint.
        /// </summary>
        public List<MapFunction> MapFunctions { get; }
        public ActionMode ProjectionModeDefine { get; set; }
        public bool IsZoomedToMaxExtent { get; set; }

        /// <summary>
        /// The legend listing this map's layers.
        /// </summary>
        public Legend Legend
        {
            get { return _legend; }
            set
            {
                _legend = value;
                _legend?.Attach(this);
            }
        }

        /// <summary>
        /// The built-in mouse tool. Setting it deactivates every active map function.
        /// </summary>
        public FunctionMode FunctionMode
        {
            get { return _functionMode; }
            set
            {
                foreach (var function in MapFunctions.Where(f => f.Enabled).ToList()) function.Deactivate();
                _functionMode = value;
                Cursor = value == FunctionMode.Pan ? Cursors.Hand : value == FunctionMode.None ? Cursors.Default : Cursors.Cross;
            }
        }

        /// <summary>
        /// The area in map units that the map shows; it is fitted to the control keeping its
        /// proportions. Until a view is set or a layer with an extent is added it is the whole
        /// world in degrees.
        /// </summary>
        public Extent ViewExtents
        {
            get { return _view ?? new Extent(-180, -90, 180, 90); }
            set { SetView(value, true); }
        }

        public void ActivateMapFunction(MapFunction function)
        {
            FunctionMode = FunctionMode.None;
            if (!MapFunctions.Contains(function)) MapFunctions.Add(function);
            if (function.Map == null) function.Map = this;
            function.Activate();
        }

        public void ZoomToPrevious()
        {
            if (_historyIndex > 0) SetView(_history[--_historyIndex], false);
        }

        public void ZoomToNext()
        {
            if (_historyIndex < _history.Count - 1) SetView(_history[++_historyIndex], false);
        }

        /// <summary>
        /// Asks for shapefiles and adds a layer for each.
        /// </summary>
        public void AddLayers()
        {
            using (var dialog = new OpenFileDialog { Filter = "Shapefile (*.shp)|*.shp", Multiselect = true })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                foreach (string file in dialog.FileNames)
                {
                    Layers.Add(ReadShapefile(file));
                }
            }
        }

        private static FeatureSet ReadShapefile(string path)
        {
            var featureSet = new FeatureSet { Name = Path.GetFileNameWithoutExtension(path) };
            foreach (var feature in Shapefile.ReadAllFeatures(path))
            {
                var attributes = feature.Attributes;
                foreach (string name in attributes.GetNames())
                {
                    if (!featureSet.DataTable.Columns.Contains(name)) featureSet.DataTable.Columns.Add(name, attributes.GetType(name));
                }
                DataRow row = featureSet.AddFeature(feature.Geometry).DataRow;
                foreach (string name in attributes.GetNames())
                {
                    row[name] = attributes[name] ?? DBNull.Value;
                }
            }
            return featureSet;
        }

        #region map units and pixels

        private double UnitsPerPixel()
        {
            Extent view = ViewExtents;
            double scale = Math.Max(view.Width / Math.Max(ClientSize.Width, 1), view.Height / Math.Max(ClientSize.Height, 1));
            return scale > 0 ? scale : 1;
        }

        internal PointF ProjToPixelF(Coordinate c)
        {
            Extent view = ViewExtents;
            double scale = UnitsPerPixel();
            double x = ClientSize.Width / 2.0 + (c.X - (view.MinX + view.MaxX) / 2) / scale;
            double y = ClientSize.Height / 2.0 - (c.Y - (view.MinY + view.MaxY) / 2) / scale;
            // GDI+ fails on coordinates far outside the drawing surface.
            const double limit = 1e7;
            return new PointF((float)Math.Max(-limit, Math.Min(limit, x)), (float)Math.Max(-limit, Math.Min(limit, y)));
        }

        public Point ProjToPixel(Coordinate coordinate)
        {
            return Point.Round(ProjToPixelF(coordinate));
        }

        public Rectangle ProjToPixel(Extent extent)
        {
            Point topLeft = ProjToPixel(new Coordinate(extent.MinX, extent.MaxY));
            Point bottomRight = ProjToPixel(new Coordinate(extent.MaxX, extent.MinY));
            return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }

        public Coordinate PixelToProj(Point point)
        {
            Extent view = ViewExtents;
            double scale = UnitsPerPixel();
            return new Coordinate((view.MinX + view.MaxX) / 2 + (point.X - ClientSize.Width / 2.0) * scale,
                (view.MinY + view.MaxY) / 2 - (point.Y - ClientSize.Height / 2.0) * scale);
        }

        private Extent PixelToProj(Rectangle rectangle)
        {
            Coordinate bottomLeft = PixelToProj(new Point(rectangle.Left, rectangle.Bottom));
            Coordinate topRight = PixelToProj(new Point(rectangle.Right, rectangle.Top));
            return new Extent(bottomLeft.X, bottomLeft.Y, topRight.X, topRight.Y);
        }

        #endregion

        private void SetView(Extent extent, bool record)
        {
            if (extent == null) return;
            _view = (Extent)extent.Clone();
            if (record)
            {
                _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                _history.Add(_view);
                _historyIndex = _history.Count - 1;
            }
            Invalidate();
            ViewExtentsChanged?.Invoke(this, new ExtentArgs(_view));
        }

        /// <summary>
        /// Zooms by <paramref name="factor"/> (below 1 in, above 1 out) keeping the map point
        /// under <paramref name="pixel"/> in place.
        /// </summary>
        private void ZoomAt(Point pixel, double factor)
        {
            Coordinate c = PixelToProj(pixel);
            Extent view = ViewExtents;
            ViewExtents = new Extent(c.X - (c.X - view.MinX) * factor, c.Y - (c.Y - view.MinY) * factor,
                c.X + (view.MaxX - c.X) * factor, c.Y + (view.MaxY - c.Y) * factor);
        }

        /// <summary>
        /// The visible feature layers' features that touch the pixel rectangle.
        /// </summary>
        private IEnumerable<(FeatureLayer Layer, IFeature Feature)> FeaturesIn(Rectangle pixels)
        {
            Envelope envelope = PixelToProj(pixels).ToEnvelope();
            Geometry box = new GeometryFactory().ToGeometry(envelope);
            foreach (var layer in Layers.AllLayers().OfType<FeatureLayer>().Where(l => l.IsVisible))
            {
                foreach (var feature in layer.DataSet.Features.ToList())
                {
                    if (feature?.Geometry != null && feature.Geometry.EnvelopeInternal.Intersects(envelope) && feature.Geometry.Intersects(box))
                    {
                        yield return (layer, feature);
                    }
                }
            }
        }

        private static Rectangle Around(Point p)
        {
            return new Rectangle(p.X - 3, p.Y - 3, 6, 6);
        }

        private void SelectIn(Rectangle pixels, bool addToSelection)
        {
            if (!addToSelection) _frame.ClearSelection();
            foreach (var hit in FeaturesIn(pixels).ToList()) hit.Layer.Select(hit.Feature);
        }

        #region mouse and painting

        private void Dispatch(MouseEventArgs e, Action<MapFunction, GeoMouseArgs> action)
        {
            foreach (var function in MapFunctions.Where(f => f.Enabled).ToList())
            {
                action(function, new GeoMouseArgs(e, this));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _dragging = true;
                _downPoint = e.Location;
                _downView = ViewExtents;
            }
            Dispatch(e, (f, a) => f.DoMouseDown(a));
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragging && _functionMode == FunctionMode.Pan)
            {
                double scale = UnitsPerPixel();
                double dx = (e.X - _downPoint.X) * scale, dy = (e.Y - _downPoint.Y) * scale;
                _view = new Extent(_downView.MinX - dx, _downView.MinY + dy, _downView.MaxX - dx, _downView.MaxY + dy);
                Invalidate();
            }
            else if (_dragging && (_functionMode == FunctionMode.ZoomIn || _functionMode == FunctionMode.Select))
            {
                _band = SymbologyGlobal.GetRectangle(_downPoint, e.Location);
                Invalidate();
            }
            Dispatch(e, (f, a) => f.DoMouseMove(a));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_dragging && e.Button == MouseButtons.Left)
            {
                _dragging = false;
                Rectangle band = SymbologyGlobal.GetRectangle(_downPoint, e.Location);
                bool dragged = band.Width > 4 || band.Height > 4;
                _band = Rectangle.Empty;
                switch (_functionMode)
                {
                    case FunctionMode.Pan:
                        Extent moved = _view;
                        _view = _downView;
                        if (dragged) ViewExtents = moved;
                        else Invalidate();
                        break;
                    case FunctionMode.ZoomIn:
                        if (dragged) ViewExtents = PixelToProj(band);
                        else ZoomAt(e.Location, 0.5);
                        break;
                    case FunctionMode.ZoomOut:
                        ZoomAt(e.Location, 2);
                        break;
                    case FunctionMode.Select:
                        SelectIn(dragged ? band : Around(e.Location), (ModifierKeys & Keys.Shift) != 0);
                        break;
                    case FunctionMode.Info:
                        FeatureInfoDialog.Show(this, FeaturesIn(Around(e.Location)).Select(hit => (hit.Layer.LegendText, hit.Feature)).ToList());
                        break;
                }
            }
            Dispatch(e, (f, a) => f.DoMouseUp(a));
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _frame.Draw(e.Graphics, this);
            if (!_band.IsEmpty)
            {
                using (var pen = new Pen(Color.Black) { DashStyle = DashStyle.Dash }) e.Graphics.DrawRectangle(pen, _band);
            }
            foreach (var function in MapFunctions.ToList())
            {
                function.DoDraw(new MapDrawArgs(e.Graphics));
            }
            base.OnPaint(e);
        }

        #endregion

        /// <summary>
        /// Called when a layer is added, removed, moved or renamed: a map without a view yet
        /// fits its layers, the legend is refilled, and the map repaints.
        /// </summary>
        internal void OnLayersChanged()
        {
            if (_view == null)
            {
                Extent full = _frame.Extent;
                if (full != null) SetView(full.Padded(), true);
            }
            _legend?.ShowLayers();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var function in MapFunctions) function.DoUnload();
            }
            base.Dispose(disposing);
        }
    }
}
