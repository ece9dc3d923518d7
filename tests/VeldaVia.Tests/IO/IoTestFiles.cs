using System;
using System.IO;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using VeldaVia.IO;

namespace VeldaVia.Tests.IO
{
    /// <summary>A temporary folder per test, and the coordinate-list setting put back afterwards.</summary>
    public abstract class IoTestFiles : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "veldavia-io-" + Guid.NewGuid().ToString("N"));
        private readonly object convertType = Settings.Default["CoordListConvertType"];

        protected IoTestFiles()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Settings.Default["CoordListConvertType"] = convertType;
            Directory.Delete(Folder, true);
        }

        protected string PathOf(string fileName, string text = null)
        {
            string path = Path.Combine(Folder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        protected static void ConvertCoordListTo(string type)
        {
            Settings.Default["CoordListConvertType"] = type;
        }

        protected static Feature NewFeature(Geometry geometry, params object[] namesAndValues)
        {
            var attributes = new AttributesTable();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                attributes.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            return new Feature(geometry, attributes);
        }

        protected static FeatureLayer NewLayer(string name, params IFeature[] features)
        {
            var layer = new FeatureLayer(name);
            layer.AddFeatures(features);
            return layer;
        }

        protected static double[] XYZ(Coordinate coordinate)
        {
            return new[] { coordinate.X, coordinate.Y, coordinate.Z };
        }

        protected static string[] LayerNames(FeatureLayerCollection collection)
        {
            return collection.FeatureLayers.Select(l => l.LayerName).ToArray();
        }
    }
}
