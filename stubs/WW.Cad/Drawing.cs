// Stand-in for the rendering of the WW.Cad CAD library (not served): WW.Cad.Drawing (graphics settings,
// bounds, paper sizes), WW.Cad.Drawing.GDI, and the image and PDF exporters of WW.Cad.IO. A plain
// renderer: points are dots, lightweight polylines are lines (bulges as arcs), texts are plain strings at
// their first alignment point; colours by layer are the layer's, and a colour too close to the background
// is drawn in black or white instead. Images are drawn with System.Drawing, PDF pages with PdfSharpCore.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using WW.Cad.Drawing;
using WW.Cad.Drawing.GDI;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;
using WW.Math.Geometry;
using SysColor = System.Drawing.Color;

namespace WW.Drawing
{
    internal static class ColorUtil
    {
        /// <summary>DXF colour numbers 1 to 9; 7 and all others are the foreground colour.</summary>
        private static readonly int[] IndexColors = { 0, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, -1, 0x808080, 0xC0C0C0 };

        internal static SysColor ToSystemColor(Color color, SysColor back)
        {
            SysColor foreground = back.GetBrightness() > 0.5f ? SysColor.Black : SysColor.White;
            int rgb = color.IsRgb ? color.Rgb : color.Index > 0 && color.Index < IndexColors.Length ? IndexColors[color.Index] : -1;
            if (rgb < 0)
                return foreground;
            SysColor result = SysColor.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
            int dr = result.R - back.R, dg = result.G - back.G, db = result.B - back.B;
            return dr * dr + dg * dg + db * db < 80 * 80 ? foreground : result;
        }
    }
}

namespace WW.Cad.Drawing
{
    public class GraphicsConfig
    {
        private GraphicsConfig(SysColor backColor)
        {
            BackColor = backColor;
        }

        public static GraphicsConfig BlackBackgroundCorrectForBackColor
        {
            get { return new GraphicsConfig(SysColor.Black); }
        }

        public static GraphicsConfig WhiteBackgroundCorrectForBackColor
        {
            get { return new GraphicsConfig(SysColor.White); }
        }

        internal SysColor BackColor { get; }
    }

    public class BoundsCalculator
    {
        public Bounds3D Bounds { get; private set; } = new Bounds3D();

        /// <summary>The bounds of what is drawn of the model.</summary>
        public void GetBounds(DxfModel model)
        {
            GetBounds(model, Matrix4D.Identity);
        }

        internal void GetBounds(DxfModel model, Matrix4D transform)
        {
            BoundsCanvas canvas = new BoundsCanvas();
            Painter.Paint(model, transform, SysColor.White, canvas);
            Bounds = canvas.Bounds;
        }

        private class BoundsCanvas : ICanvas
        {
            public Bounds3D Bounds = new Bounds3D();

            public void Polyline(Point3D[] points, SysColor color)
            {
                foreach (Point3D p in points)
                    Bounds.Update(p);
            }

            public void Dot(Point3D p, SysColor color)
            {
                Bounds.Update(p);
            }

            public void Text(string text, Point3D p, double height, SysColor color)
            {
                Bounds.Update(p);
            }
        }
    }

    public static class PaperSizes
    {
        /// <summary>Sizes in hundredths of an inch, portrait.</summary>
        private static readonly Dictionary<PaperKind, int[]> Sizes = new Dictionary<PaperKind, int[]>
        {
            { PaperKind.A3, new[] { 1169, 1654 } },
            { PaperKind.A4, new[] { 827, 1169 } },
            { PaperKind.A5, new[] { 583, 827 } },
            { PaperKind.Letter, new[] { 850, 1100 } },
            { PaperKind.Legal, new[] { 850, 1400 } },
        };

        public static PaperSize GetPaperSize(PaperKind paperKind)
        {
            int[] size;
            if (!Sizes.TryGetValue(paperKind, out size))
                throw new NotSupportedException("Paper size " + paperKind + " is not known.");
            return new PaperSize(paperKind.ToString(), size[0], size[1]) { RawKind = (int)paperKind };
        }
    }

    /// <summary>Receives what is drawn, in device coordinates.</summary>
    internal interface ICanvas
    {
        void Polyline(Point3D[] points, SysColor color);

        void Dot(Point3D p, SysColor color);

        /// <summary>A string standing on p, its height in device units.</summary>
        void Text(string text, Point3D p, double height, SysColor color);
    }

    internal static class Painter
    {
        internal static void Paint(DxfModel model, Matrix4D transform, SysColor back, ICanvas canvas)
        {
            foreach (DxfEntity entity in model.Entities)
            {
                if (!entity.Visible)
                    continue;
                Color color = entity.Color.IsByLayer ? (entity.Layer?.Color ?? new Color()) : entity.Color;
                SysColor c = WW.Drawing.ColorUtil.ToSystemColor(color, back);
                if (entity is DxfPoint)
                {
                    canvas.Dot(transform.Transform(((DxfPoint)entity).Position), c);
                }
                else if (entity is DxfLine)
                {
                    DxfLine line = (DxfLine)entity;
                    canvas.Polyline(new[] { transform.Transform(line.Start), transform.Transform(line.End) }, c);
                }
                else if (entity is DxfLwPolyline)
                {
                    canvas.Polyline(Outline((DxfLwPolyline)entity).Select(transform.Transform).ToArray(), c);
                }
                else if (entity is DxfText)
                {
                    DxfText text = (DxfText)entity;
                    Point3D p = transform.Transform(text.AlignmentPoint1);
                    Point3D top = transform.Transform(new Point3D(text.AlignmentPoint1.X, text.AlignmentPoint1.Y + text.Height, text.AlignmentPoint1.Z));
                    double height = System.Math.Sqrt((top.X - p.X) * (top.X - p.X) + (top.Y - p.Y) * (top.Y - p.Y));
                    canvas.Text(text.Text ?? "", p, height, c);
                }
            }
        }

        private static IEnumerable<Point3D> Outline(DxfLwPolyline polyline)
        {
            int n = polyline.Vertices.Count;
            for (int i = 0; i < n; i++)
            {
                DxfLwPolyline.Vertex a = polyline.Vertices[i];
                yield return new Point3D(a.X, a.Y, polyline.Elevation);
                if (a.Bulge != 0 && (i < n - 1 || polyline.Closed))
                {
                    DxfLwPolyline.Vertex b = polyline.Vertices[(i + 1) % n];
                    foreach (Point2D p in new BulgeArc(new Point2D(a.X, a.Y), new Point2D(b.X, b.Y), a.Bulge).Approximate(16).Skip(1).Take(15))
                        yield return new Point3D(p.X, p.Y, polyline.Elevation);
                }
            }
            if (polyline.Closed && n > 0)
                yield return new Point3D(polyline.Vertices[0].X, polyline.Vertices[0].Y, polyline.Elevation);
        }
    }
}

namespace WW.Cad.Drawing.GDI
{
    public class GDIGraphics3D
    {
        public GDIGraphics3D(GraphicsConfig config)
        {
            Config = config;
        }

        internal GraphicsConfig Config { get; }

        public float NonTextPenWidth { get; set; } = 1;

        /// <summary>
        /// This stub never reads this value, because texts are drawn with a font rather than
        /// stroked with a pen of this width.
        /// </summary>
        public float TextPenWidth { get; set; } = 1;

        internal class Canvas : ICanvas
        {
            private readonly System.Drawing.Graphics graphics;
            private readonly float penWidth;

            internal Canvas(System.Drawing.Graphics graphics, float penWidth)
            {
                this.graphics = graphics;
                this.penWidth = penWidth;
            }

            public void Polyline(Point3D[] points, SysColor color)
            {
                if (points.Length < 2)
                    return;
                using (System.Drawing.Pen pen = new System.Drawing.Pen(color, penWidth))
                    graphics.DrawLines(pen, points.Select(p => new System.Drawing.PointF((float)p.X, (float)p.Y)).ToArray());
            }

            public void Dot(Point3D p, SysColor color)
            {
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(color))
                    graphics.FillEllipse(brush, (float)p.X - 1.5f, (float)p.Y - 1.5f, 3, 3);
            }

            public void Text(string text, Point3D p, double height, SysColor color)
            {
                // Texts under a pixel high are not drawn.
                if (height < 1 || text.Length == 0)
                    return;
                using (System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, (float)height, System.Drawing.GraphicsUnit.Pixel))
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(color))
                    graphics.DrawString(text, font, brush, (float)p.X, (float)(p.Y - height));
            }
        }
    }
}

namespace WW.Cad.IO
{
    public static class ImageExporter
    {
        /// <summary>
        /// A bitmap of the given size filled with the back colour, with the transformed model drawn
        /// centred and scaled to fit, north up.
        /// </summary>
        public static System.Drawing.Bitmap CreateAutoSizedBitmap(DxfModel model, GDIGraphics3D graphics, Matrix4D transform, SysColor backColor, System.Drawing.Size size)
        {
            BoundsCalculator calculator = new BoundsCalculator();
            calculator.GetBounds(model, transform);
            Bounds3D bounds = calculator.Bounds;
            double margin = System.Math.Min(size.Width, size.Height) * 0.05;
            Matrix4D fit = DxfUtil.GetScaleTransform(bounds.Corner1, bounds.Corner2, bounds.Center,
                new Point3D(margin, margin, 0), new Point3D(size.Width - margin, size.Height - margin, 0), new Point3D(size.Width / 2.0, size.Height / 2.0, 0));
            Matrix4D flip = Matrix4D.Multiply(Matrix4D.Translation(0, size.Height, 0), Matrix4D.Scaling(1, -1, 1));
            Matrix4D toPixels = Matrix4D.Multiply(flip, Matrix4D.Multiply(fit, transform));

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size.Width, size.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
            {
                g.Clear(backColor);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                Painter.Paint(model, toPixels, backColor, new GDIGraphics3D.Canvas(g, graphics.NonTextPenWidth));
            }
            return bitmap;
        }

        public static void EncodeImageToBmp(System.Drawing.Bitmap bitmap, Stream stream)
        {
            bitmap.Save(stream, ImageFormat.Bmp);
        }

        public static void EncodeImageToGif(System.Drawing.Bitmap bitmap, Stream stream)
        {
            bitmap.Save(stream, ImageFormat.Gif);
        }

        public static void EncodeImageToTiff(System.Drawing.Bitmap bitmap, Stream stream)
        {
            bitmap.Save(stream, ImageFormat.Tiff);
        }

        public static void EncodeImageToPng(System.Drawing.Bitmap bitmap, Stream stream)
        {
            bitmap.Save(stream, ImageFormat.Png);
        }

        public static void EncodeImageToJpeg(System.Drawing.Bitmap bitmap, Stream stream)
        {
            bitmap.Save(stream, ImageFormat.Jpeg);
        }
    }

    /// <summary>Writes a PDF document, one page per DrawPage, to the stream given.</summary>
    public class PdfExporter
    {
        private readonly Stream stream;
        private readonly PdfDocument document = new PdfDocument();

        public PdfExporter(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// A page of the paper's size; the transform takes the model to PDF points, origin at the
        /// lower left corner.
        /// </summary>
        public void DrawPage(DxfModel model, GraphicsConfig config, Matrix4D transform, PaperSize paperSize)
        {
            PdfPage page = document.AddPage();
            page.Width = paperSize.Width * 0.72;
            page.Height = paperSize.Height * 0.72;
            Matrix4D flip = Matrix4D.Multiply(Matrix4D.Translation(0, page.Height, 0), Matrix4D.Scaling(1, -1, 1));
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(config.BackColor.ToArgb())), 0, 0, page.Width, page.Height);
                Painter.Paint(model, Matrix4D.Multiply(flip, transform), config.BackColor, new Canvas(graphics));
            }
        }

        public void EndDocument()
        {
            document.Save(stream, false);
        }

        private class Canvas : ICanvas
        {
            private readonly XGraphics graphics;

            internal Canvas(XGraphics graphics)
            {
                this.graphics = graphics;
            }

            public void Polyline(Point3D[] points, SysColor color)
            {
                if (points.Length >= 2)
                    graphics.DrawLines(new XPen(XColor.FromArgb(color.ToArgb()), 0.5), points.Select(p => new XPoint(p.X, p.Y)).ToArray());
            }

            public void Dot(Point3D p, SysColor color)
            {
                graphics.DrawEllipse(new XSolidBrush(XColor.FromArgb(color.ToArgb())), p.X - 1, p.Y - 1, 2, 2);
            }

            public void Text(string text, Point3D p, double height, SysColor color)
            {
                // Texts under a point high are not drawn.
                if (height < 1 || text.Length == 0)
                    return;
                graphics.DrawString(text, new XFont("Arial", height), new XSolidBrush(XColor.FromArgb(color.ToArgb())), p.X, p.Y);
            }
        }
    }
}
