using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using OSGeo.GDAL;
using VeldaVia.Coord;
using VeldaVia.IO.Format;
using Xunit;
using GeographicCoordinateSystem = ProjNet.CoordinateSystems.GeographicCoordinateSystem;
using CoordinateSystemFactory = VeldaVia.Coord.CoordinateSystemFactory;

namespace VeldaVia.Tests.IO
{
    public class RasterTests : IoTestFiles
    {
        private static RasterFormatModel Format(string extension)
        {
            return (RasterFormatModel)FileFormatModel.GetFormat(extension);
        }

        // A north-up WGS84 GeoTIFF of equal byte bands (three unless told) made with GDAL, which also writes
        // the world file beside it (TFW=YES, lower case, the pixel centre as world files have it).
        private string MakeGeoTiff(string name, double left, double top, double pixelSize, int width, int height, Func<int, int, byte> pixel, int bands = 3)
        {
            string path = PathOf(name);
            Gdal.AllRegister();
            using (Dataset dataset = Gdal.GetDriverByName("GTiff").Create(path, width, height, bands, DataType.GDT_Byte, new[] { "TFW=YES" }))
            {
                dataset.SetGeoTransform(new[] { left, pixelSize, 0, top, 0, -pixelSize });
                dataset.SetProjection(GeographicCoordinateSystem.WGS84.WKT);
                byte[] pixels = Enumerable.Range(0, bands * width * height).Select(i => pixel(i % width, i / width % height)).ToArray();
                dataset.WriteRaster(0, 0, width, height, pixels, width, height, bands, Enumerable.Range(1, bands).ToArray(), 0, 0, 0);
            }
            return path;
        }

        private static double[] GeoTransform(Dataset dataset)
        {
            var geoTransform = new double[6];
            dataset.GetGeoTransform(geoTransform);
            return geoTransform;
        }

        private static byte[] Row(Dataset dataset, int band, int y)
        {
            var row = new byte[dataset.RasterXSize];
            dataset.GetRasterBand(band).ReadRaster(0, y, row.Length, 1, row, row.Length, 1, 0, 0);
            return row;
        }

        private static double[] WorldFile(string path)
        {
            return File.ReadAllLines(path).Select(double.Parse).ToArray();
        }

        [Fact]
        public void ReadRaster_GivesTheImageWithItsExtentAndCoordinateSystem()
        {
            string path = MakeGeoTiff("dem.tif", 116.0, 40.0, 0.25, 8, 4, (x, y) => (byte)(10 * y + x));
            RasterFormatModel tif = Format(".tif");

            using (Dataset dataset = tif.ReadRaster(path))
            {
                Assert.Equal(new[] { 8, 4, 3 }, new[] { dataset.RasterXSize, dataset.RasterYSize, dataset.RasterCount });
                Assert.Equal(new[] { 116.0, 0.25, 0, 40.0, 0, -0.25 }, GeoTransform(dataset));
                Assert.Equal(new byte[] { 30, 31, 32, 33, 34, 35, 36, 37 }, Row(dataset, 3, 3));
            }
            tif.ReadInfo(path);
            Assert.Equal("WGS 84", Assert.IsAssignableFrom<GeographicCoordinateSystem>(tif.Info).Name);
        }

        // The copy keeps the pixels and gets a world file like the source's.
        [Fact]
        public void WriteRaster_CopiesAGeoTiffToPngWithAWorldFile()
        {
            string source = MakeGeoTiff("dem.tif", 116.0, 40.0, 0.25, 8, 4, (x, y) => (byte)(10 * y + x));
            string target = PathOf("out/dem.png");
            RasterFormatModel png = Format(".png");

            Assert.True(png.WriteRaster(target, source));

            Assert.Equal(WorldFile(Path.ChangeExtension(source, ".tfw")), WorldFile(Path.ChangeExtension(target, ".pngw")));
            using (Dataset copy = png.ReadRaster(target))
                Assert.Equal(new byte[] { 10, 11, 12, 13, 14, 15, 16, 17 }, Row(copy, 2, 1));
        }

        // The tiles are placed by their world files (pixel centres), the merged GeoTIFF gets the outer corner
        // of their joint extent and its world file the centre of its top-left pixel. The east tile's column
        // offset, 0.32 / 0.01, comes out a hair above 32 and still starts at column 32.
        [Fact]
        public void MergeRaster_JoinsTwoTilesSideBySide()
        {
            string west = MakeGeoTiff("west.tif", 116.0, 40.0, 0.01, 32, 4, (x, y) => 10);
            string east = MakeGeoTiff("east.tif", 116.32, 40.0, 0.01, 32, 4, (x, y) => 200);
            string target = PathOf("out/merged.tif");
            RasterFormatModel tif = Format(".tif");

            Assert.True(tif.MergeRaster(target, new List<string> { west, east }));

            using (Dataset merged = tif.ReadRaster(target))
            {
                Assert.Equal(new[] { 64, 4 }, new[] { merged.RasterXSize, merged.RasterYSize });
                Assert.Equal(new[] { 116.0, 0.01, 0, 40.0, 0, -0.01 }, GeoTransform(merged).Select(v => Math.Round(v, 9)));
                Assert.Equal(Enumerable.Repeat((byte)10, 32).Concat(Enumerable.Repeat((byte)200, 32)), Row(merged, 1, 3));
            }
            Assert.Equal(new[] { 0.01, 0, 0, -0.01, 116.005, 39.995 }, WorldFile(Path.ChangeExtension(target, ".tfw")).Select(v => Math.Round(v, 9)));
        }

        // A tile of twice the pixel size is placed and scaled in mosaic pixels: each of its pixels covers
        // two by two of the mosaic's. The tile is grey, without a colour table, and keeps its grey.
        [Fact]
        public void MergeRaster_ScalesACoarserGreyTileToTheMosaicPixels()
        {
            string west = MakeGeoTiff("west.tif", 116.0, 40.0, 0.01, 32, 4, (x, y) => 10);
            string east = MakeGeoTiff("east.tif", 116.32, 40.0, 0.02, 16, 2, (x, y) => (byte)(100 + x), 1);
            string target = PathOf("out/merged.tif");
            RasterFormatModel tif = Format(".tif");

            Assert.True(tif.MergeRaster(target, new List<string> { west, east }));

            using (Dataset merged = tif.ReadRaster(target))
            {
                Assert.Equal(new[] { 64, 4 }, new[] { merged.RasterXSize, merged.RasterYSize });
                Assert.Equal(Enumerable.Repeat((byte)10, 32).Concat(Enumerable.Range(0, 32).Select(x => (byte)(100 + x / 2))), Row(merged, 3, 3));
            }
        }

        // Geographic to projected: the image is placed at its transformed corners, and a no-data pixel with
        // non-blank neighbours gets their average: (21 + 41 + 30 + 32) / 4 = 31.
        [Fact]
        public void WriteRaster_ReprojectsToMercator_AndFillsANoDataPixel()
        {
            string source = MakeGeoTiff("dem.tif", 116.0, 40.0, 0.25, 8, 4, (x, y) => x == 2 && y == 1 ? (byte)0 : (byte)(10 * (x + 1) + y));
            string target = PathOf("out/dem.tif");
            RasterFormatModel tif = Format(".tif");

            Assert.True(tif.WriteRaster(target, source, WgsToMercator()));

            using (Dataset projected = tif.ReadRaster(target))
            {
                double[] geoTransform = GeoTransform(projected);
                Assert.Equal(12913060.932, geoTransform[0], 3);
                Assert.Equal(4865942.280, geoTransform[3], 3);
                Assert.Contains("Mercator", projected.GetProjection());
                Assert.Equal(new byte[] { 11, 21, 31, 41, 51, 61, 71, 81 }, Row(projected, 1, 1));
            }
            Assert.Equal("13135699.9136063,4721671.57258011", File.ReadAllLines(Path.ChangeExtension(target, ".extent"))[2]);
        }

        // A grey image without a colour table keeps its grey in the three colour bands, and the dataset
        // handed back (WritedRaster) is still open.
        [Fact]
        public void WriteRaster_ReprojectsAGreyImage_AndHandsBackTheOpenDataset()
        {
            string source = MakeGeoTiff("grey.tif", 116.0, 40.0, 0.25, 8, 4, (x, y) => (byte)(10 * (x + 1) + y), 1);
            RasterFormatModel tif = Format(".tif");

            Assert.True(tif.WriteRaster(PathOf("out/grey.tif"), source, WgsToMercator()));

            using (Dataset projected = tif.WritedRaster)
            {
                Assert.Equal(4, projected.RasterCount);
                Assert.Equal(new byte[] { 11, 21, 31, 41, 51, 61, 71, 81 }, Row(projected, 3, 1));
            }
        }

        // Every CoordTrans constructor starts with the licence check, which refuses here; this sets what
        // the constructor sets after the check.
        private static CoordTrans WgsToMercator()
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.WGS84);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.Mercator);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, true);
            return coordTrans;
        }
    }
}
