// Stand-in for the Gpx library's object model: points (the GPX wptType fields), waypoints with the Garmin
// waypoint extensions, routes, tracks with their segments, links, addresses and phone numbers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gpx
{
    /// <summary>The kinds of item that GpxReader.Read stops at, in a file's order.</summary>
    public enum GpxObjectType
    {
        Metadata,
        WayPoint,
        Route,
        Track
    }

    public class GpxLink
    {
        public string Href { get; set; }
    }

    public class GpxAddress
    {
        public string StreetAddress { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PostalCode { get; set; }
    }

    public class GpxPhone
    {
        public string Number { get; set; }

        public string Category { get; set; }
    }

    /// <summary>A waypoint, route point or track point: GPX's wptType.</summary>
    public class GpxPoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Elevation { get; set; }

        public DateTime? Time { get; set; }

        public double? MagneticVar { get; set; }

        public double? GeoidHeight { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public string Description { get; set; }

        public string Source { get; set; }

        public IList<GpxLink> Links { get; } = new List<GpxLink>();

        public string Symbol { get; set; }

        public string Type { get; set; }

        /// <summary>none, 2d, 3d, dgps or pps.</summary>
        public string FixType { get; set; }

        public int? Satelites { get; set; }

        public double? Hdop { get; set; }

        public double? Vdop { get; set; }

        public double? Pdop { get; set; }

        public double? AgeOfData { get; set; }

        public int? DgpsId { get; set; }
    }

    public class GpxWayPoint : GpxPoint
    {
        /// <summary>The waypoint has an extensions element.</summary>
        public bool HasExtensions { get; set; }

        /// <summary>The extensions hold Garmin's GpxExtensions v3 WaypointExtension.</summary>
        public bool HasGarminExtensions { get; set; }

        /// <summary>The extensions hold Garmin's WaypointExtension v1.</summary>
        public bool HasGarminWaypointExtensions { get; set; }

        public double? Proximity { get; set; }

        public double? Temperature { get; set; }

        public double? Depth { get; set; }

        public string DisplayMode { get; set; }

        public IList<string> Categories { get; } = new List<string>();

        public GpxAddress Address { get; set; }

        public IList<GpxPhone> Phones { get; } = new List<GpxPhone>();

        public int? Samples { get; set; }

        public DateTime? Expiration { get; set; }

        /// <summary>Other names of the point: Alias elements of an Aliases extension element.</summary>
        public IList<string> Aliases { get; } = new List<string>();

        /// <summary>A Level extension element.</summary>
        public int? Level { get; set; }
    }

    public class GpxTrackPoint : GpxPoint
    {
    }

    public abstract class GpxTrackOrRoute
    {
        public string Name { get; set; }

        public string Comment { get; set; }

        public string Description { get; set; }

        public string Source { get; set; }

        public IList<GpxLink> Links { get; } = new List<GpxLink>();

        public string Type { get; set; }

        /// <summary>All points in order: a route's points, or every segment of a track one after another.</summary>
        public abstract IEnumerable<GpxPoint> ToGpxPoints();
    }

    public class GpxRoute : GpxTrackOrRoute
    {
        internal readonly List<GpxPoint> RoutePoints = new List<GpxPoint>();

        public override IEnumerable<GpxPoint> ToGpxPoints()
        {
            return RoutePoints;
        }
    }

    public class GpxTrackSegment
    {
        public IList<GpxTrackPoint> TrackPoints { get; } = new List<GpxTrackPoint>();
    }

    public class GpxTrack : GpxTrackOrRoute
    {
        public IList<GpxTrackSegment> Segments { get; } = new List<GpxTrackSegment>();

        public override IEnumerable<GpxPoint> ToGpxPoints()
        {
            return Segments.SelectMany(s => s.TrackPoints);
        }
    }
}
