// Stand-in for NetTopologySuite's TopoJSON reader (not served): reads a TopoJSON topology (quantized or not)
// into one feature collection holding the geometries of all its objects, with their "properties" as attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Newtonsoft.Json.Linq;

namespace NetTopologySuite.IO
{
    public class TopoJsonReader
    {
        private readonly GeometryFactory _factory;
        private List<Coordinate[]> _arcs;
        private double[] _scale;
        private double[] _translate;

        public TopoJsonReader(GeometryFactory factory)
        {
            _factory = factory;
        }

        public T Read<T>(string json) where T : class
        {
            if (typeof(T) != typeof(FeatureCollection))
                throw new NotSupportedException("TopoJSON is read as a FeatureCollection.");
            var topology = JObject.Parse(json);
            if ((string)topology["type"] != "Topology")
                throw new ArgumentException("The text is not a TopoJSON topology.", nameof(json));

            var transform = topology["transform"] as JObject;
            _scale = transform?["scale"]?.ToObject<double[]>();
            _translate = transform?["translate"]?.ToObject<double[]>();
            _arcs = new List<Coordinate[]>();
            foreach (JArray arc in topology["arcs"] ?? new JArray())
                _arcs.Add(DecodeArc(arc));

            var features = new FeatureCollection();
            foreach (JProperty item in ((JObject)topology["objects"]).Properties())
                AddFeatures((JObject)item.Value, features);
            return features as T;
        }

        private void AddFeatures(JObject topoObject, FeatureCollection features)
        {
            if ((string)topoObject["type"] == "GeometryCollection" && topoObject["properties"] == null)
            {
                foreach (JObject member in topoObject["geometries"])
                    AddFeatures(member, features);
                return;
            }
            var attributes = new AttributesTable();
            if (topoObject["properties"] is JObject properties)
                foreach (JProperty property in properties.Properties())
                    attributes.Add(property.Name, property.Value is JValue value ? value.Value : property.Value.ToString());
            features.Add(new Feature(ReadGeometry(topoObject), attributes));
        }

        private Geometry ReadGeometry(JObject topoObject)
        {
            JToken arcs = topoObject["arcs"];
            JToken coordinates = topoObject["coordinates"];
            switch ((string)topoObject["type"])
            {
                case "Point":
                    return _factory.CreatePoint(Position((JArray)coordinates));
                case "MultiPoint":
                    return _factory.CreateMultiPointFromCoords(coordinates.Select(c => Position((JArray)c)).ToArray());
                case "LineString":
                    return _factory.CreateLineString(Line((JArray)arcs));
                case "MultiLineString":
                    return _factory.CreateMultiLineString(arcs.Select(a => _factory.CreateLineString(Line((JArray)a))).ToArray());
                case "Polygon":
                    return Polygon((JArray)arcs);
                case "MultiPolygon":
                    return _factory.CreateMultiPolygon(arcs.Select(p => Polygon((JArray)p)).ToArray());
                case "GeometryCollection":
                    return _factory.CreateGeometryCollection(topoObject["geometries"].Select(g => ReadGeometry((JObject)g)).ToArray());
                default:
                    return null;
            }
        }

        private Polygon Polygon(JArray rings)
        {
            LinearRing[] linearRings = rings.Select(r => _factory.CreateLinearRing(Line((JArray)r))).ToArray();
            return _factory.CreatePolygon(linearRings[0], linearRings.Skip(1).ToArray());
        }

        /// <summary>Joins the arcs (a negative index ~i is arc i reversed); each arc after the first starts where the last ended.</summary>
        private Coordinate[] Line(JArray arcIndexes)
        {
            var line = new List<Coordinate>();
            foreach (JToken token in arcIndexes)
            {
                int index = (int)token;
                IEnumerable<Coordinate> arc = index >= 0 ? _arcs[index] : Enumerable.Reverse(_arcs[~index]);
                line.AddRange(line.Count == 0 ? arc.Select(c => c.Copy()) : arc.Skip(1).Select(c => c.Copy()));
            }
            return line.ToArray();
        }

        /// <summary>A quantized arc holds deltas from the previous position; a plain arc holds positions.</summary>
        private Coordinate[] DecodeArc(JArray arc)
        {
            var result = new Coordinate[arc.Count];
            double x = 0, y = 0;
            for (int i = 0; i < arc.Count; i++)
            {
                var position = (JArray)arc[i];
                if (_scale == null)
                {
                    result[i] = Position(position);
                    continue;
                }
                x += (double)position[0];
                y += (double)position[1];
                result[i] = NewCoordinate(x * _scale[0] + _translate[0], y * _scale[1] + _translate[1], position);
            }
            return result;
        }

        private Coordinate Position(JArray position)
        {
            double x = (double)position[0], y = (double)position[1];
            if (_scale != null)
            {
                x = x * _scale[0] + _translate[0];
                y = y * _scale[1] + _translate[1];
            }
            return NewCoordinate(x, y, position);
        }

        private static Coordinate NewCoordinate(double x, double y, JArray position)
        {
            return position.Count > 2 ? new CoordinateZ(x, y, (double)position[2]) : new Coordinate(x, y);
        }
    }
}
