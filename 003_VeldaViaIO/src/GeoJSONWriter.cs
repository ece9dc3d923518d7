/*
 * Serializes FeatureLayerCollections to GeoJSON, either as one file per layer on disk or as
 * in-memory strings keyed by layer name. The file overload resolves the target directory and
 * applies TransCoord. It then writes each layer with one NetTopologySuite GeoJsonWriter and
 * records the chosen path in the _filePath field, which the Progress events and log entries read.
 * The constructor flag picks which of two looked-up extensions the per-layer files receive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using WW.Cad.Base;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Objects;
using WW.Cad.Base.Shx;
using WW.Math;
using WW.Cad.Drawing;
using WW.Cad.IO;
using WW.Math.Geometry;
using WW.Text;

using VeldaVia.Coord;

using GeoAPI.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;

namespace VeldaVia.IO
{
    public class GeoJSONWriter : SingleLayerWriter
    {
        /// <summary>
        /// Only consulted when writing into a directory; with an explicit file path the caller's
        /// own extension is kept.
        /// </summary>
        private bool _extIsGeoJson = false;

        /// <summary>
        /// Target path of the most recent layer write; it is a field, so it is reused across layers
        /// and across calls rather than held locally.
        /// </summary>
        private string _filePath;

        public GeoJSONWriter(bool extIsGeoJson = false)
        {
           _extIsGeoJson = extIsGeoJson;
        }

        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // base.Write runs before filePath is extended with the collection name, so it sees the
            // caller's original path.
            base.Write(filePath, featureLayerCollection, coordTrans);

            if (System.IO.Directory.Exists(filePath))  //该filePath为目录，
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))  //FeatureLayerCollection名称有效时，存到filePath下的FeatureLayerCollection名称子目录下
                {
                    filePath = filePath + StartEvn.Get(10848) + featureLayerCollection.Name;
                    if (!System.IO.Directory.Exists(filePath))
                        System.IO.Directory.CreateDirectory(filePath);
                }
            }


            // SavePath records the possibly extended directory before the coordinates are
            // transformed.
            featureLayerCollection.SavePath = filePath;
            featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

            GeoJsonWriter geoJsonWriter = new GeoJsonWriter();
            foreach (var item in featureLayerCollection.FeatureLayers)
            {

                // Layers without a geometry type are skipped with a log entry and raise no
                // Progress events.
                if (item.GeometryType == null)
                {
                    _logs.AddLog(StartEvn.Get(10854) + item.LayerName + StartEvn.Get(10868), LogLevel.Level1);
                    continue;
                }

                string outputFileFullName = null;

                if (Directory.Exists(filePath))  //filePath为目录， 存到filePath目录下，且文件名为FeatureLayer的名称
                {
                    outputFileFullName = filePath + StartEvn.Get(10900) + item.LayerName;

                    if (_extIsGeoJson) { _filePath = outputFileFullName + StartEvn.Get(10906); }
                    else { _filePath = outputFileFullName + StartEvn.Get(10926); }
                }
                else
                {
                    // With a file path, every layer targets that same file and File.WriteAllText
                    // replaces it each time, so only the last written layer remains; LastIndexOf
                    // must find the looked-up string, otherwise Remove receives -1 and throws.
                    outputFileFullName = filePath.Remove(filePath.LastIndexOf(StartEvn.Get(10940)));
                    this._filePath = filePath;
                }

                if (null != Progress)
                    Progress(_filePath, new ProgressEventArgs(0));

                _logs.AddLog(StartEvn.Get(10946) + _filePath, LogLevel.Level2);
                try
                {
                    FeatureCollection featureCollection = new FeatureCollection(new Collection<IFeature>(item.Features));
                    File.WriteAllText(_filePath, geoJsonWriter.Write(featureCollection));

                    // SavePath and the completion log are set only when the write above succeeded.
                    item.SavePath = _filePath;
                    _logs.AddLog(StartEvn.Get(10978) + _filePath, LogLevel.Level2);
                }
                catch (Exception ex)
                {
                    // A failed write is only logged; the progress below still reports the layer
                    // as finished.
                    _logs.AddLog(StartEvn.Get(10962), ex, LogLevel.Level1);
                }

                if (null != Progress)
                    Progress(_filePath, new ProgressEventArgs(1));
            }


            return featureLayerCollection;
        }

        /// <summary>
        /// Returns layer name to GeoJSON text, the shape GeoJSONReader.Read(Dictionary) accepts.
        /// Unlike the file overload, it applies no coordinate transform and keeps layers without a
        /// geometry type. It throws on duplicate layer names because Dictionary.Add rejects
        /// repeated keys.
        /// </summary>
        public Dictionary<string, string> Write(FeatureLayerCollection featureLayerCollection)
        {
            GeoJsonWriter geoJsonWriter = new GeoJsonWriter();

            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (var item in featureLayerCollection.FeatureLayers)
            {
                FeatureCollection featureCollection = new FeatureCollection(new Collection<IFeature>(item.Features));
                result.Add(item.LayerName, geoJsonWriter.Write(featureCollection));
            }

            return result;
        }
    }
}
