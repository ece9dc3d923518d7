// Stand-in for the Gpx library's reader: walks a GPX 1.0 or 1.1 document item by item (metadata,
// waypoints, routes, tracks, in the file's order) with System.Xml. Elements are matched by local name,
// and a waypoint's Garmin WaypointExtension (GpxExtensions v3 or WaypointExtension v1) is read too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Gpx
{
    public class GpxReader : IDisposable
    {
        private const string GarminExtensions = "http://www.garmin.com/xmlschemas/GpxExtensions/v3";
        private const string GarminWaypointExtensions = "http://www.garmin.com/xmlschemas/WaypointExtension/v1";

        private readonly XmlReader xml;

        /// <summary>Reads from the stream, which stays open after Dispose.</summary>
        public GpxReader(Stream stream)
        {
            xml = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreComments = true });
        }

        public GpxObjectType ObjectType { get; private set; }

        public GpxWayPoint WayPoint { get; private set; }

        public GpxRoute Route { get; private set; }

        public GpxTrack Track { get; private set; }

        /// <summary>Moves to the next item of the file; false at its end.</summary>
        public bool Read()
        {
            if (xml.ReadState == ReadState.Initial)
            {
                xml.MoveToContent();
                if (xml.NodeType != XmlNodeType.Element || xml.LocalName != "gpx")
                    throw new FormatException("The file is not a GPX document.");
                if (xml.IsEmptyElement) return false;
                xml.Read();
            }
            while (!xml.EOF)
            {
                if (xml.NodeType != XmlNodeType.Element || xml.Depth != 1)
                {
                    xml.Read();
                    continue;
                }
                // ReadFrom leaves the reader on the node after the item.
                var element = (XElement)XNode.ReadFrom(xml);
                switch (element.Name.LocalName)
                {
                    case "metadata":
                        ObjectType = GpxObjectType.Metadata;
                        return true;
                    case "wpt":
                        WayPoint = ReadWayPoint(element);
                        ObjectType = GpxObjectType.WayPoint;
                        return true;
                    case "rte":
                        Route = ReadLine(element, new GpxRoute());
                        Route.RoutePoints.AddRange(Children(element, "rtept").Select(p => ReadPoint(p, new GpxPoint())));
                        ObjectType = GpxObjectType.Route;
                        return true;
                    case "trk":
                        Track = ReadLine(element, new GpxTrack());
                        foreach (var segment in Children(element, "trkseg"))
                        {
                            var trackSegment = new GpxTrackSegment();
                            foreach (var point in Children(segment, "trkpt"))
                                trackSegment.TrackPoints.Add(ReadPoint(point, new GpxTrackPoint()));
                            Track.Segments.Add(trackSegment);
                        }
                        ObjectType = GpxObjectType.Track;
                        return true;
                }
            }
            return false;
        }

        public void Dispose()
        {
            xml.Dispose();
        }

        private static IEnumerable<XElement> Children(XElement element, string name)
        {
            return element.Elements().Where(e => e.Name.LocalName == name);
        }

        private static string Text(XElement element, string name)
        {
            return Children(element, name).FirstOrDefault()?.Value;
        }

        private static double Number(string text)
        {
            return XmlConvert.ToDouble(text.Trim());
        }

        private static DateTime Time(string text)
        {
            var time = XmlConvert.ToDateTime(text.Trim(), XmlDateTimeSerializationMode.RoundtripKind);
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
        }

        /// <summary>A link: GPX 1.1's link element (href attribute) or GPX 1.0's url element.</summary>
        private static IEnumerable<GpxLink> Links(XElement element)
        {
            return element.Elements()
                .Where(e => e.Name.LocalName == "link" || e.Name.LocalName == "url")
                .Select(e => new GpxLink { Href = (string)e.Attribute("href") ?? e.Value.Trim() });
        }

        private static T ReadLine<T>(XElement element, T line) where T : GpxTrackOrRoute
        {
            line.Name = Text(element, "name");
            line.Comment = Text(element, "cmt");
            line.Description = Text(element, "desc");
            line.Source = Text(element, "src");
            line.Type = Text(element, "type");
            foreach (var link in Links(element)) line.Links.Add(link);
            return line;
        }

        private static T ReadPoint<T>(XElement element, T point) where T : GpxPoint
        {
            point.Latitude = Number((string)element.Attribute("lat"));
            point.Longitude = Number((string)element.Attribute("lon"));
            foreach (var link in Links(element)) point.Links.Add(link);
            foreach (var child in element.Elements())
            {
                var text = child.Value;
                switch (child.Name.LocalName)
                {
                    case "ele": point.Elevation = Number(text); break;
                    case "time": point.Time = Time(text); break;
                    case "magvar": point.MagneticVar = Number(text); break;
                    case "geoidheight": point.GeoidHeight = Number(text); break;
                    case "name": point.Name = text; break;
                    case "cmt": point.Comment = text; break;
                    case "desc": point.Description = text; break;
                    case "src": point.Source = text; break;
                    case "sym": point.Symbol = text; break;
                    case "type": point.Type = text; break;
                    case "fix": point.FixType = text.Trim(); break;
                    case "sat": point.Satelites = XmlConvert.ToInt32(text.Trim()); break;
                    case "hdop": point.Hdop = Number(text); break;
                    case "vdop": point.Vdop = Number(text); break;
                    case "pdop": point.Pdop = Number(text); break;
                    case "ageofdgpsdata": point.AgeOfData = Number(text); break;
                    case "dgpsid": point.DgpsId = XmlConvert.ToInt32(text.Trim()); break;
                }
            }
            return point;
        }

        private static GpxWayPoint ReadWayPoint(XElement element)
        {
            var point = ReadPoint(element, new GpxWayPoint());
            var extensions = Children(element, "extensions").FirstOrDefault();
            if (extensions == null) return point;
            point.HasExtensions = true;
            foreach (var extension in extensions.Elements())
            {
                if (extension.Name == XName.Get("WaypointExtension", GarminExtensions))
                    point.HasGarminExtensions = true;
                else if (extension.Name == XName.Get("WaypointExtension", GarminWaypointExtensions))
                    point.HasGarminWaypointExtensions = true;
                else
                    continue;
                ReadGarminWaypoint(point, extension);
            }
            foreach (var alias in extensions.Descendants().Where(e => e.Name.LocalName == "Aliases").SelectMany(e => Children(e, "Alias")))
                point.Aliases.Add(alias.Value);
            var level = extensions.Descendants().FirstOrDefault(e => e.Name.LocalName == "Level");
            if (level != null) point.Level = XmlConvert.ToInt32(level.Value.Trim());
            return point;
        }

        private static void ReadGarminWaypoint(GpxWayPoint point, XElement extension)
        {
            foreach (var child in extension.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Proximity": point.Proximity = Number(child.Value); break;
                    case "Temperature": point.Temperature = Number(child.Value); break;
                    case "Depth": point.Depth = Number(child.Value); break;
                    case "DisplayMode": point.DisplayMode = child.Value.Trim(); break;
                    case "Categories":
                        foreach (var category in Children(child, "Category")) point.Categories.Add(category.Value);
                        break;
                    case "Address":
                        point.Address = new GpxAddress
                        {
                            StreetAddress = Children(child, "StreetAddress").Any() ? string.Join(" ", Children(child, "StreetAddress").Select(e => e.Value)) : null,
                            City = Text(child, "City"),
                            State = Text(child, "State"),
                            Country = Text(child, "Country"),
                            PostalCode = Text(child, "PostalCode"),
                        };
                        break;
                    case "PhoneNumber":
                        point.Phones.Add(new GpxPhone { Number = child.Value, Category = (string)child.Attribute("Category") });
                        break;
                    case "Samples": point.Samples = XmlConvert.ToInt32(child.Value.Trim()); break;
                    case "Expiration": point.Expiration = Time(child.Value); break;
                }
            }
        }
    }
}
