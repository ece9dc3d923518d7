/*
 * Reads a GPX file into a FeatureLayerCollection named after the file, with up to three layers:
 * waypoints as 3D points, and routes and tracks as line strings. Read first makes a full pass
 * through GetMaxCount to learn how many items the reader yields. It then reads the file again,
 * raising Progress with count/max after each item and dispatching the item by object type to
 * ToPoint or ToFeature. A failure on one item is logged into the inherited _logs and skipped, and
 * Common.ParseField runs on the finished collection.
 */
using Gpx;
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VeldaVia.IO
{
    /// <summary>
    /// Estrae dati da un gpx file avvalendosi della libreria gpx dotnet.
    /// </summary>
    public class GpxReader : ReaderBase
    {
        public override event ProgressEventHandler Progress;

        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException("File non esistente", filePath);

            // Clearing here means the logs describe only this call, not earlier reads.
            _logs.Clear();
            // Both are float so count / max divides fractionally, for example 3 / 12 gives 0.25;
            // with integers every value below the total would truncate to 0.
            float count = 0;
            float max = 0;

            // With a file that yields no items, max is 0, but the loop below then never runs, so
            // no 0/0 progress is raised.
            max = GetMaxCount(filePath);
            var shapeFile = new FeatureLayerCollection(Path.GetFileNameWithoutExtension(filePath));
            using (var filestream = File.OpenRead(filePath))
            {
                using (var reader = new Gpx.GpxReader(filestream))
                {
                    var waypointsLayer = new FeatureLayer("Waypoints");
                    var routesLayer = new FeatureLayer("Routes");
                    var tracksLayer = new FeatureLayer("Tracks");

                    // Any object type other than the three handled cases still advances count and
                    // progress but adds nothing.
                    while (reader.Read())
                    {
                        count++;
                        // Progress fires once per item and only when a handler is attached; the
                        // arguments carry the fraction done as the first value.
                        if (Progress != null)
                            Progress(filePath, new ProgressEventArgs(count / max, 0, 0, null));

                        // An exception from converting or adding one item is logged with its
                        // position and the loop continues, so one bad item does not lose the rest
                        // of the file.
                        try
                        {
                            switch (reader.ObjectType)
                            {
                                case GpxObjectType.WayPoint:
                                    waypointsLayer.AddFeature(ToPoint(reader.WayPoint));
                                    break;
                                case GpxObjectType.Route:
                                    routesLayer.AddFeature(ToFeature(reader.Route));
                                    break;
                                case GpxObjectType.Track:
                                    tracksLayer.AddFeature(ToFeature(reader.Track));
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            _logs.AddLog($"Errore lettura gpx {filePath} a posizione {count}.", ex, LogLevel.Error);
                        }
                    }

                    // Empty layers are left out, so the collection holds zero to three layers,
                    // always in the order waypoints, routes, tracks.
                    if (waypointsLayer.Features.Length > 0)
                        shapeFile.FeatureLayers.Add(waypointsLayer);

                    if (routesLayer.Features.Length > 0)
                        shapeFile.FeatureLayers.Add(routesLayer);

                    if (tracksLayer.Features.Length > 0)
                        shapeFile.FeatureLayers.Add(tracksLayer);
                }
            }

            Common.ParseField(shapeFile);
            return shapeFile;
        }

        /// <summary>
        /// Counts the items with its own stream and reader. If the file is unchanged between the
        /// two passes, Read reaches the same count and its last progress value is exactly 1, for
        /// example 12 / 12.
        /// </summary>
        private float GetMaxCount(string filePath)
        {
            float count = 0;
            using (var filestream = File.OpenRead(filePath))
            {
                using (var reader = new Gpx.GpxReader(filestream))
                {
                    while (reader.Read())
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Flattens the route or track to its points, builds one line string from them and pairs it
        /// with the line's attributes.
        /// </summary>
        private Feature ToFeature(GpxTrackOrRoute line)
        {
            var points = line.ToGpxPoints();
            var geo = GetLineString(points);
            var attribs = GetAttributesTable(line);
            return new Feature(geo, attribs);
        }

        private Feature ToPoint(GpxWayPoint point)
        {
            // A missing elevation becomes Z = 0, so such a point cannot be told apart from one at
            // elevation zero.
            double z = 0;
            if (point.Elevation.HasValue)
                z = point.Elevation.Value;

            var geo = new Point(point.Longitude, point.Latitude, z);
            var attribs = GetAttributesTable(point);
            return new Feature(geo, attribs);
        }

        /// <summary>
        /// X is longitude and Y latitude. A coordinate without elevation keeps the default Z of
        /// CoordinateZ rather than 0 as in ToPoint. If the LineString constructor rejects the
        /// coordinate count, the exception reaches the catch in Read.
        /// </summary>
        private LineString GetLineString(IEnumerable<GpxPoint> points)
        {
            var coords = new List<Coordinate>();
            foreach (var point in points)
            {
                var coord = new CoordinateZ(point.Longitude, point.Latitude);
                if (point.Elevation.HasValue)
                    coord.Z = point.Elevation.Value;

                coords.Add(coord);
            }

            return new LineString(coords.ToArray());
        }

        /// <summary>
        /// Only values that are present become attributes, so waypoints in the same layer can carry
        /// different attribute sets.
        /// </summary>
        private AttributesTable GetAttributesTable(GpxWayPoint wShapePoint)
        {
            var attribs = new AttributesTable();

            if (wShapePoint.Elevation.HasValue)
                attribs.AddAttribute("Elevaz.", wShapePoint.Elevation.Value);

            if (wShapePoint.Time.HasValue)
                attribs.AddAttribute("Relazione", ConvertDatetime(wShapePoint.Time.Value));

            if (wShapePoint.MagneticVar.HasValue)
                attribs.AddAttribute("Vmagnetica", wShapePoint.MagneticVar.Value);

            if (wShapePoint.GeoidHeight.HasValue)
                attribs.AddAttribute("GeoidH", wShapePoint.GeoidHeight.Value);

            if (wShapePoint.Name != null)
                attribs.AddAttribute("Nome", wShapePoint.Name);

            if (wShapePoint.Comment != null)
                attribs.AddAttribute("Commento", wShapePoint.Comment);

            if (wShapePoint.Description != null)
                attribs.AddAttribute("Descrizione", wShapePoint.Description);

            if (wShapePoint.Source != null)
                attribs.AddAttribute("Sorgente", wShapePoint.Source);

            // Repeated values get numbered keys: the first has no suffix, and later ones take
            // their index; three links give Link, Link1, Link2. Categories, phones and aliases
            // follow the same rule.
            for (int i = 0; i < wShapePoint.Links.Count; i++)
            {
                var link = wShapePoint.Links[i];
                attribs.AddAttribute("Link" + (i == 0 ? "" : i.ToString()),
                    link.Href);
            }

            if (wShapePoint.Symbol != null)
                attribs.AddAttribute("Simbolo", wShapePoint.Symbol);

            if (wShapePoint.Type != null)
                attribs.AddAttribute("TipoT", wShapePoint.Type);

            if (wShapePoint.FixType != null)
                attribs.AddAttribute("TipoFissato", wShapePoint.FixType);

            if (wShapePoint.Satelites.HasValue)
                attribs.AddAttribute("Satelliti", wShapePoint.Satelites.Value);

            if (wShapePoint.Hdop.HasValue)
                attribs.AddAttribute("Hdop", wShapePoint.Hdop.Value);


            if (wShapePoint.Vdop.HasValue)
                attribs.AddAttribute("Vdop", wShapePoint.Vdop.Value);

            if (wShapePoint.Pdop.HasValue)
                attribs.AddAttribute("Pdop", wShapePoint.Pdop.Value);

            if (wShapePoint.AgeOfData.HasValue)
                attribs.AddAttribute("EtaDati", wShapePoint.AgeOfData.Value);

            if (wShapePoint.DgpsId.HasValue)
                attribs.AddAttribute("DGPS", wShapePoint.DgpsId.Value);

            // The Garmin-specific fields are read only when extensions exist and a Garmin flag is
            // set, while aliases and level need only HasExtensions.
            if (wShapePoint.HasExtensions)
            {
                if (wShapePoint.HasGarminExtensions || wShapePoint.HasGarminWaypointExtensions)
                {
                    if (wShapePoint.Proximity.HasValue)
                        attribs.AddAttribute("Prossimita", wShapePoint.Proximity.Value);

                    if (wShapePoint.Temperature.HasValue)
                        attribs.AddAttribute("Temperatura", wShapePoint.Temperature.Value);

                    if (wShapePoint.Depth.HasValue)
                        attribs.AddAttribute("Profondita", wShapePoint.Depth.Value);

                    if (wShapePoint.DisplayMode != null)
                        attribs.AddAttribute("ModoDisplay", wShapePoint.DisplayMode);

                    if (wShapePoint.Categories.Count > 0)
                    {
                        for (int i = 0; i < wShapePoint.Categories.Count; i++)
                        {
                            var cat = wShapePoint.Categories[i];
                            attribs.AddAttribute("Categoria" + (i == 0 ? "" : i.ToString()),
                                cat);
                        }
                    }

                    if (wShapePoint.Address != null)
                    {
                        // The parts are joined with no separator except one space before the
                        // postal code; a null part adds nothing because string concatenation
                        // treats null as empty.
                        var addr = wShapePoint.Address.Country + wShapePoint.Address.State + wShapePoint.Address.City + wShapePoint.Address.StreetAddress + " " + wShapePoint.Address.PostalCode;
                        attribs.AddAttribute("Indirizzo", addr);
                    }


                    for (int i = 0; i < wShapePoint.Phones.Count; i++)
                    {
                        var phone = wShapePoint.Phones[i];
                        // The value is "category:number", or only the number when the category is
                        // blank; category "Casa" with number "123" gives "Casa:123".
                        attribs.AddAttribute("Telefono" + (i == 0 ? "" : i.ToString()),
                            phone.Category + (string.IsNullOrWhiteSpace(phone.Category) ? "" : ":") + phone.Number);
                    }

                    if (wShapePoint.Samples.HasValue)
                        attribs.AddAttribute("Campioni", wShapePoint.Samples.Value);

                    if (wShapePoint.Expiration.HasValue)
                        attribs.AddAttribute("Scadenza", ConvertDatetime(wShapePoint.Expiration.Value));
                }

                if (wShapePoint.Aliases.Count > 0)
                {
                    for (int i = 0; i < wShapePoint.Aliases.Count; i++)
                    {
                        var alias = wShapePoint.Aliases[i];
                        attribs.AddAttribute("Alias" + (i == 0 ? "" : i.ToString()),
                            alias);
                    }
                }

                if (wShapePoint.Level.HasValue)
                {
                    attribs.AddAttribute("Livello", wShapePoint.Level.Value);
                }
            }

            return attribs;
        }

        /// <summary>
        /// Routes and tracks get only this smaller set; their type key is "Tipo", unlike "TipoT"
        /// for waypoints.
        /// </summary>
        private AttributesTable GetAttributesTable(GpxTrackOrRoute wShapeLine)
        {
            var attribs = new AttributesTable();
            if (wShapeLine.Name != null)
                attribs.AddAttribute("Nome", wShapeLine.Name);

            if (wShapeLine.Comment != null)
                attribs.AddAttribute("Commento", wShapeLine.Comment);

            if (wShapeLine.Description != null)
                attribs.AddAttribute("Descrizione", wShapeLine.Description);

            if (wShapeLine.Source != null)
                attribs.AddAttribute("Sorgente", wShapeLine.Source);

            for (int i = 0; i < wShapeLine.Links.Count; i++)
            {
                var link = wShapeLine.Links[i];
                attribs.AddAttribute("Link" + (i == 0 ? "" : i.ToString()),
                    link.Href);
            }

            if (wShapeLine.Type != null)
                attribs.AddAttribute("Tipo", wShapeLine.Type);

            return attribs;
        }

        /// <summary>
        /// Produces a 14-digit string with a 24-hour clock and no separators, so text order matches
        /// time order. The value is formatted as given, with no time-zone conversion.
        /// </summary>
        private string ConvertDatetime(DateTime datetime)
        {
            return datetime.ToString("yyyyMMddHHmmss");
        }
    }
}
