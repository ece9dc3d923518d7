/*
 * Parses GeoJSON text into FeatureLayerCollection objects from a file, from a dictionary of
 * layer-name to JSON pairs, or from one name and one JSON string. The file and dictionary
 * overloads both pass their text to Read(layerName, json). That method first tries the text as a
 * FeatureCollection and, if that is empty, as a single Feature. It then hands the features to
 * Common.CreateFeatureLayer together with the shared _logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GeoAPI.Geometries;

using NetTopologySuite.Features;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;

namespace VeldaVia.IO
{
    public class GeoJSONReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException(StartEvn.Get(10834), filePath);

            // Only this overload clears _logs; the dictionary and JSON overloads append to
            // whatever earlier calls logged.
            _logs.Clear();

            if (null != Progress)
                Progress(filePath, new ProgressEventArgs(0));

            string layerName = Path.GetFileNameWithoutExtension(filePath);
            string json = File.ReadAllText(filePath);

            FeatureLayerCollection result = this.Read(layerName, json);

            if (null != Progress)
                Progress(filePath, new ProgressEventArgs(1));

            return result;
        }

        public FeatureLayerCollection Read(Dictionary<string, string> jsonFeatureLayers)
        {
            FeatureLayerCollection featureLayerCollection = new FeatureLayerCollection();

            foreach (KeyValuePair<string, string> item in jsonFeatureLayers)
            {
                string layerName = item.Key;
                string json = item.Value;
                // Each entry can yield several layers, so results are concatenated in the
                // dictionary's enumeration order.
                featureLayerCollection.AddRange(this.Read(layerName, json));
            }

            return featureLayerCollection;
        }

        public FeatureLayerCollection Read(string layerName, string json)
        {
            FeatureLayer featureLayer = new FeatureLayer(layerName);

            GeoJsonReader geoJsonReader = new GeoJsonReader();

            FeatureCollection featureCollection = geoJsonReader.Read<FeatureCollection>(json);

            // A collection that parsed but is empty triggers a second parse of the same text as a
            // lone Feature; a Feature without geometry is dropped.
            if (null != featureCollection && 0 == featureCollection.Features.Count)
            {
                Feature feature = geoJsonReader.Read<Feature>(json);
                if (null != feature && null != feature.Geometry)
                    featureCollection.Add(feature);
            }

            if (null != featureCollection && featureCollection.Features.Count > 0)
                featureLayer = Common.CreateFeatureLayer(layerName, featureCollection.Features, _logs);

            FeatureLayerCollection result = new FeatureLayerCollection()
            {
                FeatureLayers = new List<FeatureLayer>() { featureLayer }
            };

            // Layers split off for other geometry types follow the main layer in the result.
            result.FeatureLayers.AddRange(featureLayer.OtherGeometryTypeFeatureLayers);

            return result;
        }
    }
}
