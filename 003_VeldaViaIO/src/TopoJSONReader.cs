/*
 * Reads a TopoJSON file into a collection holding one layer named after the file. The whole file
 * is read as text and parsed by the NetTopologySuite TopoJSON reader into a feature collection.
 * Common.CreateFeatureLayer then converts that collection, receiving the log as well. Progress is
 * reported as 0 before parsing and 1 after.
 */
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace VeldaVia.IO
{
    public class TopoJSONReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 读入 TopoJSON
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public override FeatureLayerCollection Read(string filePath)
        {
            // The missing-file check throws before the log is cleared, so the previous read's log
            // is left as it was.
            if (!File.Exists(filePath)) throw new FileNotFoundException("请检查要读取的文件路径！", filePath);
            _logs.Clear();
            if (Progress != null) Progress(filePath, new ProgressEventArgs(0, 0, 0));

            string layerName = Path.GetFileNameWithoutExtension(filePath);
            FeatureLayer layer = new FeatureLayer(layerName);

            // The floating-precision factory keeps every decimal of the coordinates read.
            TopoJsonReader reader = new TopoJsonReader(NetTopologySuite.Geometries.GeometryFactory.Default);
            NetTopologySuite.Features.FeatureCollection featureCollection = reader.Read<NetTopologySuite.Features.FeatureCollection>(File.ReadAllText(filePath));
            // If parsing yields null, the empty layer created above with the file name is kept.
            if (featureCollection != null) layer = Common.CreateFeatureLayer(layerName, featureCollection, _logs);
            FeatureLayerCollection layerCollection = new FeatureLayerCollection()
            {
                FeatureLayers = new List<FeatureLayer>() { layer },
            };

            if (Progress != null) Progress(filePath, new ProgressEventArgs(1, 0, 0));
            return layerCollection;
        }
    }
}
