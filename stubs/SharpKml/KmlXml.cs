// Stand-in for SharpKml's parser and serializer: turns KML elements into the DOM classes and back.
// Elements are matched by local name, so KML 2.0-2.2 files and files without a namespace all load;
// elements the DOM does not hold (styles, overlays, views...) are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Dom.GX;

namespace SharpKml.Engine
{
    internal static class KmlXml
    {
        internal const string Namespace = "http://www.opengis.net/kml/2.2";
        private const string GxNamespace = "http://www.google.com/kml/ext/2.2";

        internal static Element Read(XElement element)
        {
            if (element == null) return null;
            if (element.Name.LocalName == "kml")
                return new Kml { Feature = element.Elements().Select(ReadFeature).FirstOrDefault(f => f != null) };
            return (Element)ReadFeature(element) ?? ReadGeometry(element);
        }

        private static XElement Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        private static IEnumerable<XElement> Children(XElement element, string name)
        {
            return element.Elements().Where(e => e.Name.LocalName == name);
        }

        private static Feature ReadFeature(XElement element)
        {
            Feature feature;
            switch (element.Name.LocalName)
            {
                case "Document": feature = new Document(); break;
                case "Folder": feature = new Folder(); break;
                case "Placemark":
                    feature = new Placemark { Geometry = element.Elements().Select(ReadGeometry).FirstOrDefault(g => g != null) };
                    break;
                default: return null;
            }
            // Id attributes are not read, unlike SharpKml, which keeps each element's Id.
            feature.Name = Child(element, "name")?.Value;
            var description = Child(element, "description");
            if (description != null) feature.Description = new Description { Text = description.Value };
            var extended = Child(element, "ExtendedData");
            if (extended != null)
            {
                feature.ExtendedData = new ExtendedData();
                // Only Data pairs are kept; SchemaData and a Data's displayName, which SharpKml
                // reads, are dropped.
                foreach (var data in Children(extended, "Data"))
                    feature.ExtendedData.AddData(new Data { Name = (string)data.Attribute("name"), Value = Child(data, "value")?.Value });
            }
            if (feature is Container container)
            {
                foreach (var child in element.Elements().Select(ReadFeature).Where(f => f != null))
                    container.AddFeature(child);
            }
            return feature;
        }

        private static Geometry ReadGeometry(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Point":
                    return new Dom.Point { Coordinate = ReadCoordinates(Child(element, "coordinates"))?.FirstOrDefault() };
                case "LineString":
                    return new LineString { Coordinates = ReadCoordinates(Child(element, "coordinates")) };
                case "LinearRing":
                    return new LinearRing { Coordinates = ReadCoordinates(Child(element, "coordinates")) };
                case "Polygon":
                    var polygon = new Polygon();
                    var extrude = Child(element, "extrude");
                    if (extrude != null) polygon.Extrude = extrude.Value.Trim() == "1" || extrude.Value.Trim() == "true";
                    var outer = Child(element, "outerBoundaryIs");
                    if (outer != null) polygon.OuterBoundary = new OuterBoundary { LinearRing = (LinearRing)ReadGeometry(Child(outer, "LinearRing") ?? outer) };
                    foreach (var ring in Children(element, "innerBoundaryIs").SelectMany(inner => Children(inner, "LinearRing")))
                        polygon.InnerBoundaries.Add(new InnerBoundary { LinearRing = (LinearRing)ReadGeometry(ring) });
                    return polygon;
                case "MultiGeometry":
                    var multi = new MultipleGeometry();
                    multi.Parts.AddRange(element.Elements().Select(ReadGeometry).Where(g => g != null));
                    return multi;
                case "Track":
                    var track = new Track();
                    // Only gx:coord is read; SharpKml's Track also keeps the when times and
                    // angles, which are lost here and on writing.
                    foreach (var coord in Children(element, "coord"))
                    {
                        var vector = ReadVector(coord.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                        if (vector != null) track.Coords.Add(vector);
                    }
                    return track;
                case "MultiTrack":
                    var tracks = new MultipleTrack();
                    tracks.Parts.AddRange(Children(element, "Track").Select(t => (Track)ReadGeometry(t)));
                    return tracks;
                default:
                    return null;
            }
        }

        /// <summary>Reads "lon,lat[,alt]" tuples separated by white space; a tuple that is not numbers is skipped.</summary>
        private static CoordinateCollection ReadCoordinates(XElement element)
        {
            if (element == null) return null;
            var coordinates = new CoordinateCollection();
            var text = Regex.Replace(element.Value, @"\s*,\s*", ",");
            foreach (var tuple in text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                var vector = ReadVector(tuple.Split(','));
                if (vector != null) coordinates.Add(vector);
            }
            return coordinates;
        }

        private static Vector ReadVector(string[] parts)
        {
            double longitude, latitude, altitude;
            if (parts.Length < 2 || !TryNumber(parts[0], out longitude) || !TryNumber(parts[1], out latitude)) return null;
            if (parts.Length > 2 && TryNumber(parts[2], out altitude)) return new Vector(latitude, longitude, altitude);
            return new Vector(latitude, longitude, null);
        }

        private static bool TryNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        internal static void Write(XmlWriter writer, Element element)
        {
            switch (element)
            {
                case Kml kml:
                    writer.WriteStartElement("kml", Namespace);
                    if (kml.Feature != null) Write(writer, kml.Feature);
                    break;
                case Feature feature:
                    writer.WriteStartElement(feature is Placemark ? "Placemark" : feature is Folder ? "Folder" : "Document", Namespace);
                    WriteText(writer, "name", feature.Name);
                    WriteText(writer, "description", feature.Description?.Text);
                    if (feature.ExtendedData != null)
                    {
                        writer.WriteStartElement("ExtendedData", Namespace);
                        foreach (var data in feature.ExtendedData.Data)
                        {
                            writer.WriteStartElement("Data", Namespace);
                            if (data.Name != null) writer.WriteAttributeString("name", data.Name);
                            WriteText(writer, "value", data.Value ?? string.Empty);
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    if (feature is Placemark placemark && placemark.Geometry != null) Write(writer, placemark.Geometry);
                    if (feature is Container container)
                        foreach (var child in container.Features) Write(writer, child);
                    break;
                case Dom.Point point:
                    writer.WriteStartElement("Point", Namespace);
                    if (point.Coordinate != null) WriteCoordinates(writer, new[] { point.Coordinate });
                    break;
                case LineString line:
                    writer.WriteStartElement("LineString", Namespace);
                    WriteCoordinates(writer, line.Coordinates);
                    break;
                case LinearRing ring:
                    writer.WriteStartElement("LinearRing", Namespace);
                    WriteCoordinates(writer, ring.Coordinates);
                    break;
                case Polygon polygon:
                    writer.WriteStartElement("Polygon", Namespace);
                    if (polygon.Extrude.HasValue) WriteText(writer, "extrude", polygon.Extrude.Value ? "1" : "0");
                    WriteBoundary(writer, "outerBoundaryIs", polygon.OuterBoundary?.LinearRing);
                    foreach (var inner in polygon.InnerBoundary) WriteBoundary(writer, "innerBoundaryIs", inner.LinearRing);
                    break;
                case MultipleGeometry multi:
                    writer.WriteStartElement("MultiGeometry", Namespace);
                    foreach (var part in multi.Geometry) Write(writer, part);
                    break;
                case Track track:
                    writer.WriteStartElement("gx", "Track", GxNamespace);
                    foreach (var v in track.Coordinates)
                        writer.WriteElementString("gx", "coord", GxNamespace, string.Join(" ", Format(v).Split(',')));
                    break;
                case MultipleTrack tracks:
                    writer.WriteStartElement("gx", "MultiTrack", GxNamespace);
                    foreach (var part in tracks.Tracks) Write(writer, part);
                    break;
                default:
                    return;
            }
            writer.WriteEndElement();
        }

        private static void WriteBoundary(XmlWriter writer, string name, LinearRing ring)
        {
            if (ring == null) return;
            writer.WriteStartElement(name, Namespace);
            Write(writer, ring);
            writer.WriteEndElement();
        }

        private static void WriteText(XmlWriter writer, string name, string text)
        {
            if (text != null) writer.WriteElementString(name, Namespace, text);
        }

        private static void WriteCoordinates(XmlWriter writer, IEnumerable<Vector> coordinates)
        {
            if (coordinates != null) WriteText(writer, "coordinates", string.Join(" ", coordinates.Select(Format)));
        }

        /// <summary>"lon,lat" or "lon,lat,alt" in invariant culture, round-trip precision.</summary>
        private static string Format(Vector v)
        {
            var text = v.Longitude.ToString("R", CultureInfo.InvariantCulture) + "," + v.Latitude.ToString("R", CultureInfo.InvariantCulture);
            return v.Altitude.HasValue ? text + "," + v.Altitude.Value.ToString("R", CultureInfo.InvariantCulture) : text;
        }
    }
}
