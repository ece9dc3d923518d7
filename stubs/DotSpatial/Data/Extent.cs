// Stand-in for DotSpatial.Data's Extent, ExtentArgs and Size2D: a plain rectangle in map units,
// the argument of the map's ViewExtentsChanged event, and a symbol size.
using System;
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    /// <summary>
    /// A rectangle in map units, from (MinX, MinY) to (MaxX, MaxY).
    /// </summary>
    public class Extent : ICloneable
    {
        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double Width => MaxX - MinX;
        public double Height => MaxY - MinY;

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Grows this extent so that it also covers <paramref name="other"/>.
        /// </summary>
        public void ExpandToInclude(Extent other)
        {
            if (other == null) return;
            MinX = Math.Min(MinX, other.MinX);
            MinY = Math.Min(MinY, other.MinY);
            MaxX = Math.Max(MaxX, other.MaxX);
            MaxY = Math.Max(MaxY, other.MaxY);
        }

        internal Envelope ToEnvelope()
        {
            return new Envelope(MinX, MaxX, MinY, MaxY);
        }

        internal static Extent FromEnvelope(Envelope envelope)
        {
            return envelope == null || envelope.IsNull ? null : new Extent(envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY);
        }

        /// <summary>
        /// The extent grown to a visible size: a single point or a line along one axis has no
        /// width or height to fit a view to.
        /// </summary>
        internal Extent Padded()
        {
            double pad = Math.Max(Width, Height) * 0.05;
            if (pad <= 0) pad = 1;
            return new Extent(MinX - pad, MinY - pad, MaxX + pad, MaxY + pad);
        }
    }

    /// <summary>
    /// Carries the new view extent of a map.
    /// </summary>
    public class ExtentArgs : EventArgs
    {
        public ExtentArgs(Extent extent)
        {
            Extent = extent;
        }

        public Extent Extent { get; }
    }

    /// <summary>
    /// A width and height, in pixels for point symbols.
    /// </summary>
    public class Size2D
    {
        public Size2D(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }
}
