// Stand-in for DotSpatial.Symbology's legend categories and symbolizers (feature, point, line and
// polygon), SymbologyGlobal.GetRectangle and the ToTransparent colour helper. A category holds
// one symbolizer: the colours, widths and point size that its layer is drawn with.
using System;
using System.Drawing;
using DotSpatial.Data;

namespace DotSpatial.Symbology
{
    public interface IPointSymbolizer
    {
        void SetSize(Size2D size);
    }

    public interface ILineSymbolizer
    {
        void SetWidth(double width);
    }

    public interface IPolygonSymbolizer
    {
        void SetOutlineWidth(double width);
        Color GetFillColor();
        void SetFillColor(Color color);
    }

    /// <summary>
    /// Colours and sizes for drawing features: points are filled with FillColor at Size, lines
    /// use OutlineColor at Width, polygons are filled with FillColor and outlined with
    /// OutlineColor at OutlineWidth.
    /// </summary>
    public class FeatureSymbolizer : IPointSymbolizer, ILineSymbolizer, IPolygonSymbolizer
    {
        public Color FillColor { get; set; } = Color.SteelBlue;
        public Color OutlineColor { get; set; } = Color.SteelBlue;
        public double Width { get; set; } = 1;
        public double OutlineWidth { get; set; } = 1;
        public Size2D Size { get; set; } = new Size2D(4, 4);

        public void SetSize(Size2D size) { Size = size; }
        public void SetWidth(double width) { Width = width; }
        public void SetOutlineWidth(double width) { OutlineWidth = width; }
        public Color GetFillColor() { return FillColor; }
        public void SetFillColor(Color color) { FillColor = color; }
    }

    public interface IPointCategory
    {
        IPointSymbolizer Symbolizer { get; }
    }

    public interface ILineCategory
    {
        ILineSymbolizer Symbolizer { get; }
    }

    public interface IPolygonCategory
    {
        IPolygonSymbolizer Symbolizer { get; }
    }

    /// <summary>
    /// The legend entry of a feature layer and its symbolizer.
    /// </summary>
    public class FeatureCategory
    {
        public FeatureSymbolizer Symbolizer { get; } = new FeatureSymbolizer();

        /// <summary>
        /// Gives fill and outline the one colour.
        /// </summary>
        public void SetColor(Color color)
        {
            Symbolizer.FillColor = color;
            Symbolizer.OutlineColor = color;
        }
    }

    public class PointCategory : FeatureCategory, IPointCategory
    {
        IPointSymbolizer IPointCategory.Symbolizer => Symbolizer;
    }

    public class LineCategory : FeatureCategory, ILineCategory
    {
        ILineSymbolizer ILineCategory.Symbolizer => Symbolizer;
    }

    public class PolygonCategory : FeatureCategory, IPolygonCategory
    {
        IPolygonSymbolizer IPolygonCategory.Symbolizer => Symbolizer;
    }

    public static class SymbologyGlobal
    {
        /// <summary>
        /// The rectangle with the two points as opposite corners.
        /// </summary>
        public static Rectangle GetRectangle(Point a, Point b)
        {
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// The colour with its alpha set from <paramref name="opacity"/> (0 clear .. 1 opaque).
        /// </summary>
        public static Color ToTransparent(this Color color, float opacity)
        {
            int alpha = (int)Math.Round(Math.Max(0f, Math.Min(1f, opacity)) * 255);
            return Color.FromArgb(alpha, color);
        }
    }
}
