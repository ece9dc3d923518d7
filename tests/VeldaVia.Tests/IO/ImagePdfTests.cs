using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.Text;
using NetTopologySuite.Geometries;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class ImagePdfTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        // A 100 m square lake with a well in its middle.
        private static FeatureLayerCollection LakeWithWell()
        {
            var collection = new FeatureLayerCollection();
            collection.FeatureLayers.Add(NewLayer("lakes", NewFeature(Factory.CreatePolygon(new[] {
                new Coordinate(0, 0), new Coordinate(100, 0), new Coordinate(100, 100), new Coordinate(0, 100), new Coordinate(0, 0) }))));
            collection.FeatureLayers.Add(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(50, 50)))));
            return collection;
        }

        private static bool Inked(Bitmap bitmap, int x, int y)
        {
            for (int i = x - 2; i <= x + 2; i++)
            {
                for (int j = y - 2; j <= y + 2; j++)
                {
                    if (bitmap.GetPixel(i, j).ToArgb() != Color.White.ToArgb())
                        return true;
                }
            }
            return false;
        }

        // An A4 page at 100 pixels an inch (827 x 1169) with the drawing centred on it: across its middle
        // row the lake's two shores, the well between them and open water on either side of the well.
        [Fact]
        public void LayersRenderedToPng_ShowTheDrawing()
        {
            string path = PathOf("lake.png");

            var png = new ImageFormatModel(ImageFormat.Png);
            Assert.True(png.Write(path, LakeWithWell()));

            using (var bitmap = new Bitmap(path))
            {
                Assert.Equal(ImageFormat.Png, bitmap.RawFormat);
                Assert.Equal(new Size(827, 1169), bitmap.Size);
                int[] inked = Enumerable.Range(0, 827).Where(x => bitmap.GetPixel(x, 584).ToArgb() != Color.White.ToArgb()).ToArray();
                int west = inked.Min(), east = inked.Max();
                Assert.InRange(west + east, 824, 828);
                Assert.InRange(east - west, 400, 827);
                Assert.True(Inked(bitmap, 413, 584), "the well");
                Assert.False(Inked(bitmap, (west + 413) / 2, 584), "open water");
                Assert.True(Inked(bitmap, 413, 584 - (east - west) / 2), "the lake's north shore");
            }
        }

        [Fact]
        public void LayersWrittenToPdf_GiveAnA4PageWithTheDrawing()
        {
            string path = PathOf("lake.pdf");

            Assert.True(FileFormatModel.GetFormat(".pdf").Write(path, LakeWithWell()));

            using (PdfDocument document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, document.PageCount);
                PdfPage page = document.Pages[0];
                Assert.Equal(595.44, page.Width.Point, 2);
                Assert.Equal(841.68, page.Height.Point, 2);
                string content = Encoding.ASCII.GetString(page.Contents.Elements.GetDictionary(0).Stream.UnfilteredValue);
                // The drawing's top is pinned half an inch (36 points) below the page's top, and
                // the square fills the width between half-inch borders: its north-west and
                // north-east corners.
                Assert.Contains("36 805.68 l", content);
                Assert.Contains("559.44 805.68 l", content);
            }
        }
    }
}
