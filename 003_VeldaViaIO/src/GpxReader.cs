/*
 * Converts a GPX file into a FeatureLayerCollection named after the file, with up to three layers
 * for waypoints, routes and tracks. The file is read twice. GetTotalCount first counts every
 * object the Gpx reader yields, and the second pass converts each object while reporting progress
 * as a fraction of that count. Waypoints become 3D points and routes or tracks become line
 * strings, each carrying an AttributesTable built from whichever optional GPX fields are present.
 * After conversion, Common.ParseField is applied to the whole collection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using GeoAPI.Geometries;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;

using Gpx;

using VeldaVia.Coord;

namespace VeldaVia.IO
{
    public class GpxReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException(StartEvn.Get(10994), filePath);

            _logs.Clear();

            // Counts objects read so far in the second pass; dividing by totalCount gives the
            // progress fraction, e.g. with 4 objects the events carry 0.25, 0.5, 0.75 and 1.
            float completePercent = 0;

            float totalCount = 0;
            // If the file holds no objects, totalCount is 0, but the loop below then never runs,
            // so no division by zero happens.
            totalCount = GetTotalCount(filePath);


            FeatureLayerCollection result = new FeatureLayerCollection(Path.GetFileNameWithoutExtension(filePath));

            using (FileStream fileStream = File.OpenRead(filePath))
            {
                using (Gpx.GpxReader gpxReader = new Gpx.GpxReader(fileStream))
                {
                    FeatureLayer wayPointFeatureLayer = new FeatureLayer(StartEvn.Get(11008));
                    FeatureLayer routeFeatureLayer = new FeatureLayer(StartEvn.Get(11028));
                    FeatureLayer trackFeatureLayer = new FeatureLayer(StartEvn.Get(11042));

                    while (gpxReader.Read())
                    {
                        // Every object advances progress, including object types the switch
                        // ignores, so the running count lines up with GetTotalCount.
                        completePercent++;
                        if (null != Progress)
                            Progress(filePath, new ProgressEventArgs(completePercent / totalCount));

                        try
                        {
                            switch (gpxReader.ObjectType)
                            {
                                case GpxObjectType.WayPoint:
                                    wayPointFeatureLayer.AddFeature(ConvertWayPoint(gpxReader.WayPoint));
                                    break;
                                case GpxObjectType.Route:
                                    routeFeatureLayer.AddFeature(ConvertTrackOrRoute(gpxReader.Route));
                                    break;
                                case GpxObjectType.Track:
                                    trackFeatureLayer.AddFeature(ConvertTrackOrRoute(gpxReader.Track));
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A conversion error drops only that object; reading continues with
                            // the next one.
                            _logs.AddLog(StartEvn.Get(11056), ex, LogLevel.Level1);
                        }
                    }

                    // Empty layers are left out, so the collection holds zero to three layers, in
                    // waypoint, route, track order.
                    if (wayPointFeatureLayer.Features.Length != 0)
                        result.FeatureLayers.Add(wayPointFeatureLayer);

                    if (routeFeatureLayer.Features.Length != 0)
                        result.FeatureLayers.Add(routeFeatureLayer);

                    if (trackFeatureLayer.Features.Length != 0)
                        result.FeatureLayers.Add(trackFeatureLayer);
                }
            }

            Common.ParseField(result);
            return result;
        }

        /// <summary>
        /// Does a full separate read of the file only to learn how many objects the second pass
        /// will see; both passes must yield the same count for progress to end at 1.
        /// </summary>
        private float GetTotalCount(string filePath)
        {
            float ret = 0;
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                using (Gpx.GpxReader gpxReader = new Gpx.GpxReader(fileStream))
                {
                    while (gpxReader.Read())
                    {
                        ret++;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Routes and tracks share one conversion: all their points become a single line string
        /// with the route or track attributes.
        /// </summary>
        private Feature ConvertTrackOrRoute(GpxTrackOrRoute trackOrRoute)
        {
            IEnumerable<GpxPoint> points = trackOrRoute.ToGpxPoints();
            var lineString = GetLineString(points);

            var attributes = GetRouteAttributes(trackOrRoute);

            return new Feature(lineString, attributes);
        }

        private Feature ConvertWayPoint(GpxWayPoint wayPoint)
        {
            // A missing elevation gives Z 0 in the geometry, while the elevation attribute is
            // written only when present, so only the attribute tells the two cases apart.
            double height = 0;
            if (null != wayPoint.Elevation)
            {
                height = wayPoint.Elevation.Value;
            }
            // NTS takes X before Y, so longitude goes first and latitude second.
            var point = new NetTopologySuite.Geometries.Point(wayPoint.Longitude, wayPoint.Latitude, height);

            var attributes = GetWayPointAttributes(wayPoint);
            return new Feature(point, attributes);
        }

        private ILineString GetLineString(IEnumerable<GpxPoint> points)
        {
            var coordinates = new List<Coordinate>();

            foreach (var item in points)
            {
                var coordinate = new Coordinate(item.Longitude, item.Latitude);
                // Unlike waypoints, points without elevation keep the Coordinate's default Z
                // instead of 0.
                if (null != item.Elevation)
                    coordinate.Z = item.Elevation.Value;
                coordinates.Add(coordinate);
            }

            // If the LineString constructor rejects the point count, the exception reaches the
            // catch in Read and this route or track is skipped.
            var lineString = new LineString(coordinates.ToArray());
            return lineString;
        }

        /// <summary>
        /// Adds an entry only for each GPX field that is set; absent optional values leave no key
        /// at all rather than a null entry.
        /// </summary>
        private NetTopologySuite.Features.AttributesTable GetWayPointAttributes(GpxWayPoint wayPoint)
        {
            NetTopologySuite.Features.AttributesTable result = new NetTopologySuite.Features.AttributesTable();
            if (null != wayPoint.Elevation)
                result.AddAttribute(StartEvn.Get(11076), wayPoint.Elevation.Value);
            if (null != wayPoint.Time)
                result.AddAttribute(StartEvn.Get(11086), ToGpxDateString(wayPoint.Time.Value));
            if (null != wayPoint.MagneticVar)
                result.AddAttribute(StartEvn.Get(11098), wayPoint.MagneticVar.Value);
            if (null != wayPoint.GeoidHeight)
                result.AddAttribute(StartEvn.Get(11114), wayPoint.GeoidHeight.Value);

            if (null != wayPoint.Name)
                result.AddAttribute(StartEvn.Get(11140), wayPoint.Name);
            if (null != wayPoint.Comment)
                result.AddAttribute(StartEvn.Get(11152), wayPoint.Comment);
            if (null != wayPoint.Description)
                result.AddAttribute(StartEvn.Get(11162), wayPoint.Description);
            if (null != wayPoint.Source)
                result.AddAttribute(StartEvn.Get(11174), wayPoint.Source);
            // Repeated values get numbered keys: the first uses the bare looked-up name and later
            // ones append their index, so three links give name, name1 and name2.
            for (int i = 0; i < wayPoint.Links.Count; i++)
            {
                GpxLink linkItem = wayPoint.Links[i];
                result.AddAttribute(StartEvn.Get(11184) + (i == 0 ? "" : i.ToString()), linkItem.Href);
            }
            if (null != wayPoint.Symbol)
                result.AddAttribute(StartEvn.Get(11196), wayPoint.Symbol);
            if (null != wayPoint.Type)
                result.AddAttribute(StartEvn.Get(11206), wayPoint.Type);
            if (null != wayPoint.FixType)
                result.AddAttribute(StartEvn.Get(11218), wayPoint.FixType);
            if (null != wayPoint.Satelites)
                result.AddAttribute(StartEvn.Get(11228), wayPoint.Satelites.Value);
            if (null != wayPoint.Hdop)
                result.AddAttribute(StartEvn.Get(11238), wayPoint.Hdop.Value);
            if (null != wayPoint.Vdop)
                result.AddAttribute(StartEvn.Get(11250), wayPoint.Vdop.Value);
            if (null != wayPoint.Pdop)
                result.AddAttribute(StartEvn.Get(11262), wayPoint.Pdop.Value);
            if (null != wayPoint.AgeOfData)
                result.AddAttribute(StartEvn.Get(11274), wayPoint.AgeOfData.Value);
            if (null != wayPoint.DgpsId)
                result.AddAttribute(StartEvn.Get(11304), wayPoint.DgpsId.Value);

            if (wayPoint.HasExtensions)
            {
                // Garmin-specific fields are read only when the waypoint has extensions and one of
                // the two Garmin flags is set; aliases and level below need extensions alone.
                if (wayPoint.HasGarminExtensions || wayPoint.HasGarminWaypointExtensions)
                {
                    if (null != wayPoint.Proximity)
                        result.AddAttribute(StartEvn.Get(11320), wayPoint.Proximity.Value);
                    if (null != wayPoint.Temperature)
                        result.AddAttribute(StartEvn.Get(11342), wayPoint.Temperature.Value);
                    if (null != wayPoint.Depth)
                        result.AddAttribute(StartEvn.Get(11368), wayPoint.Depth.Value);
                    if (null != wayPoint.DisplayMode)
                        result.AddAttribute(StartEvn.Get(11382), wayPoint.DisplayMode);
                    if (wayPoint.Categories.Count != 0)
                    {
                        for (int i = 0; i < wayPoint.Categories.Count; i++)
                        {
                            string itemValue = wayPoint.Categories[i];
                            result.AddAttribute(StartEvn.Get(11408) + (i == 0 ? "" : i.ToString()), itemValue);
                        }
                    }
                    if (null != wayPoint.Address)
                    {
                        // Country, state, city and street are joined with no separator, and only
                        // the postal code is set off by a looked-up string; null parts concatenate
                        // as empty text.
                        string value = wayPoint.Address.Country + wayPoint.Address.State + wayPoint.Address.City + wayPoint.Address.StreetAddress
                                + StartEvn.Get(11428) + wayPoint.Address.PostalCode;
                        result.AddAttribute(StartEvn.Get(11434), value);
                    }
                    for (int i = 0; i < wayPoint.Phones.Count; i++)
                    {
                        var phoneItem = wayPoint.Phones[i];
                        // The separator between category and number is added only when the
                        // category is not blank, so a phone without a category stores the bare
                        // number.
                        result.AddAttribute(StartEvn.Get(11452) + (i == 0 ? "" : i.ToString()),
                            phoneItem.Category + (string.IsNullOrWhiteSpace(phoneItem.Category) ? "" : StartEvn.Get(11466)) + phoneItem.Number);
                    }
                    if (null != wayPoint.Samples)
                        result.AddAttribute(StartEvn.Get(11472), wayPoint.Samples.Value);
                    if (null != wayPoint.Expiration)
                        result.AddAttribute(StartEvn.Get(11490), ToGpxDateString(wayPoint.Expiration.Value));
                }
                if (wayPoint.Aliases.Count != 0)
                {
                    for (int i = 0; i < wayPoint.Aliases.Count; i++)
                    {
                        string itemValue = wayPoint.Aliases[i];
                        result.AddAttribute(StartEvn.Get(11514) + (i == 0 ? "" : i.ToString()), itemValue);
                    }
                }
                if (null != wayPoint.Level)
                {
                    result.AddAttribute(StartEvn.Get(11528), wayPoint.Level.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same presence checks and numbered link keys as the waypoint attributes, but
        /// with its own looked-up key names.
        /// </summary>
        private NetTopologySuite.Features.AttributesTable GetRouteAttributes(GpxTrackOrRoute trackOrRoute)
        {
            NetTopologySuite.Features.AttributesTable result = new NetTopologySuite.Features.AttributesTable();

            if (null != trackOrRoute.Name)
                result.AddAttribute(StartEvn.Get(11542), trackOrRoute.Name);
            if (null != trackOrRoute.Comment)
                result.AddAttribute(StartEvn.Get(11554), trackOrRoute.Comment);
            if (null != trackOrRoute.Description)
                result.AddAttribute(StartEvn.Get(11564), trackOrRoute.Description);
            if (null != trackOrRoute.Source)
                result.AddAttribute(StartEvn.Get(11576), trackOrRoute.Source);
            for (int i = 0; i < trackOrRoute.Links.Count; i++)
            {
                GpxLink linkItem = trackOrRoute.Links[i];
                result.AddAttribute(StartEvn.Get(11586) + (i == 0 ? "" : i.ToString()), linkItem.Href);
            }
            if (null != trackOrRoute.Type)
                result.AddAttribute(StartEvn.Get(11598), trackOrRoute.Type);

            return result;
        }

        /// <summary>
        /// Waypoint times and Garmin expiration dates both go through this one format string, so
        /// every date attribute has the same text form.
        /// </summary>
        private string ToGpxDateString(DateTime date)
        {
            return date.ToString(StartEvn.Get(11610));
        }
    }
}
