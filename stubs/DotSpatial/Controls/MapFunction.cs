// Stand-in for DotSpatial.Controls' map functions: the MapFunction base that map tools derive
// from (activation, mouse and draw hooks), its argument types, and the FunctionMode / ActionMode /
// YieldStyles enums.
using System;
using System.Drawing;
using System.Windows.Forms;
using NetTopologySuite.Geometries;

namespace DotSpatial.Controls
{
    /// <summary>
    /// The library's mouse tools; the stand-in keeps the one set and runs none.
    /// </summary>
    public enum FunctionMode
    {
        None,
        Pan,
        ZoomIn,
        ZoomOut,
        Select,
        Info
    }

    /// <summary>
    /// When the map applies a setting without asking.
    /// </summary>
    public enum ActionMode
    {
        Always
    }

    /// <summary>
    /// The mouse buttons a map function uses.
    /// </summary>
    [Flags]
    public enum YieldStyles
    {
        None = 0,
        LeftButton = 1,
        RightButton = 2
    }

    public class MapDrawArgs : EventArgs
    {
        public MapDrawArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; }
    }

    /// <summary>
    /// Mouse arguments with the map position under the mouse.
    /// </summary>
    public class GeoMouseArgs : MouseEventArgs
    {
        public GeoMouseArgs(MouseEventArgs e, IMap map)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Map = map;
            GeographicLocation = map.PixelToProj(e.Location);
        }

        public IMap Map { get; }
        public Coordinate GeographicLocation { get; }
    }

    /// <summary>
    /// A tool working on a map. While active (Enabled) it gets the map's mouse events; once it is
    /// in the map's MapFunctions it draws on every repaint, active or not.
    /// </summary>
    public abstract class MapFunction
    {
        protected MapFunction()
        {
        }

        protected MapFunction(IMap map)
        {
            Map = map;
        }

        public IMap Map { get; set; }
        public string Name { get; set; }
        public YieldStyles YieldStyle { get; set; }
        public bool Enabled { get; set; }

        public event EventHandler FunctionDeactivated;

        public void Activate()
        {
            Enabled = true;
            OnActivate();
        }

        public void Deactivate()
        {
            Enabled = false;
            OnDeactivate();
            FunctionDeactivated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnActivate() { }
        protected virtual void OnDeactivate() { }
        protected virtual void OnUnload() { }
        protected virtual void OnDraw(MapDrawArgs e) { }
        protected virtual void OnMouseDown(GeoMouseArgs e) { }
        protected virtual void OnMouseMove(GeoMouseArgs e) { }
        protected virtual void OnMouseUp(GeoMouseArgs e) { }

        internal void DoDraw(MapDrawArgs e) { OnDraw(e); }
        internal void DoMouseDown(GeoMouseArgs e) { OnMouseDown(e); }
        internal void DoMouseMove(GeoMouseArgs e) { OnMouseMove(e); }
        internal void DoMouseUp(GeoMouseArgs e) { OnMouseUp(e); }
        internal void DoUnload() { OnUnload(); }
    }
}
