// Plain stand-in for DotSpatial.Controls' IMap / Map: a WinForms control that keeps its layers, view
// extent, function mode and added map functions, hands its mouse events to the active map functions,
// raises ViewExtentsChanged, and draws its layers plainly with System.Drawing. It has none of the
// library's own tools (pan, zoom, select, info, view history, adding layers from files). Coordinates
// are drawn as given: nothing is reprojected.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using Point = System.Drawing.Point;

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
        private Extent _view;
        private FunctionMode _functionMode;
        private Legend _legend;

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
        /// The library's mouse tool (kept, not run). Setting it deactivates every active map function.
        /// </summary>
        public FunctionMode FunctionMode
        {
            get { return _functionMode; }
            set
            {
                foreach (var function in MapFunctions.Where(f => f.Enabled).ToList()) function.Deactivate();
                _functionMode = value;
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
            set { SetView(value); }
        }

        public void ActivateMapFunction(MapFunction function)
        {
            FunctionMode = FunctionMode.None;
            if (!MapFunctions.Contains(function)) MapFunctions.Add(function);
            if (function.Map == null) function.Map = this;
            function.Activate();
        }

        /// <summary>
        /// The library's view history is not kept: does nothing.
        /// </summary>
        public void ZoomToPrevious()
        {
        }

        /// <summary>
        /// The library's view history is not kept: does nothing.
        /// </summary>
        public void ZoomToNext()
        {
        }

        /// <summary>
        /// The library's dialog for adding layers from files: does nothing.
        /// </summary>
        public void AddLayers()
        {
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

        #endregion

        private void SetView(Extent extent)
        {
            if (extent == null) return;
            _view = (Extent)extent.Clone();
            Invalidate();
            ViewExtentsChanged?.Invoke(this, new ExtentArgs(_view));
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
            Dispatch(e, (f, a) => f.DoMouseDown(a));
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Dispatch(e, (f, a) => f.DoMouseMove(a));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Dispatch(e, (f, a) => f.DoMouseUp(a));
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _frame.Draw(e.Graphics, this);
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
                if (full != null) SetView(full.Padded());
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
