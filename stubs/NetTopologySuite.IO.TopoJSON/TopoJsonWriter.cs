// Stand-in for NetTopologySuite's TopoJSON writer (not served): writes a feature collection as a TopoJSON
// topology with one object, "data", a GeometryCollection of the features; every line and ring is its own arc
// (arcs are not shared or quantized), points keep their coordinates, attributes become "properties".
using System.Collections.Generic;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NetTopologySuite.IO
{
    public class TopoJsonWriter
    {
        public string Write(FeatureCollection featureCollection)
        {
            var arcs = new JArray();
            var geometries = new JArray();
            foreach (IFeature feature in featureCollection)
            {
                JObject geometry = WriteGeometry(feature.Geometry, arcs);
                if (feature.Attributes != null && feature.Attributes.Count > 0)
                {
                    var properties = new JObject();
                    foreach (string name in feature.Attributes.GetNames())
                    {
                        object value = feature.Attributes[name];
                        properties[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                    }
                    geometry["properties"] = properties;
                }
                geometries.Add(geometry);
            }
            var topology = new JObject
            {
                ["type"] = "Topology",
                ["objects"] = new JObject { ["data"] = new JObject { ["type"] = "GeometryCollection", ["geometries"] = geometries } },
                ["arcs"] = arcs
            };
            return topology.ToString(Formatting.None);
        }

        private static JObject WriteGeometry(Geometry geometry, JArray arcs)
        {
            if (geometry == null || geometry.IsEmpty)
                return new JObject { ["type"] = null };
            var result = new JObject { ["type"] = geometry.GeometryType };
            switch (geometry)
            {
                case Point point:
                    result["coordinates"] = Position(point.Coordinate);
                    break;
                case MultiPoint multiPoint:
                    result["coordinates"] = new JArray(Positions(multiPoint.Coordinates));
                    break;
                case LineString lineString:
                    result["arcs"] = new JArray(Arc(lineString, arcs));
                    break;
                case MultiLineString multiLineString:
                    var lines = new JArray();
                    foreach (Geometry line in multiLineString.Geometries)
                        lines.Add(new JArray(Arc((LineString)line, arcs)));
                    result["arcs"] = lines;
                    break;
                case Polygon polygon:
                    result["arcs"] = Rings(polygon, arcs);
                    break;
                case MultiPolygon multiPolygon:
                    var polygons = new JArray();
                    foreach (Geometry member in multiPolygon.Geometries)
                        polygons.Add(Rings((Polygon)member, arcs));
                    result["arcs"] = polygons;
                    break;
                case GeometryCollection collection:
                    var members = new JArray();
                    foreach (Geometry member in collection.Geometries)
                        members.Add(WriteGeometry(member, arcs));
                    result["geometries"] = members;
                    break;
            }
            return result;
        }

        private static JArray Rings(Polygon polygon, JArray arcs)
        {
            var rings = new JArray();
            rings.Add(new JArray(Arc(polygon.Shell, arcs)));
            foreach (LinearRing hole in polygon.Holes)
                rings.Add(new JArray(Arc(hole, arcs)));
            return rings;
        }

        /// <summary>Adds the line's coordinates as a new arc and returns its index.</summary>
        private static int Arc(LineString line, JArray arcs)
        {
            arcs.Add(new JArray(Positions(line.Coordinates)));
            return arcs.Count - 1;
        }

        private static IEnumerable<JArray> Positions(Coordinate[] coordinates)
        {
            foreach (Coordinate coordinate in coordinates)
                yield return Position(coordinate);
        }

        private static JArray Position(Coordinate coordinate)
        {
            var position = new JArray(coordinate.X, coordinate.Y);
            if (!double.IsNaN(coordinate.Z))
                position.Add(coordinate.Z);
            return position;
        }
    }
}
