/*
 * Turns a spreadsheet of coordinate rows into one feature layer named after the file. ExcelHelper
 * loads the sheet into a DataTable, and each row is then parsed into a Point. Two-column sheets
 * give x and y. Sheets of three or more columns may add a point number, a z value and extra
 * attribute columns. Values may be decimals or degree strings handled by DegreesTransfer. Rows
 * that fail are logged and skipped, and once all rows are read the CoordListConvertType setting
 * decides whether the points become separate point features, one line or one polygon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using VeldaVia.Coord;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;
using GeoAPI.Geometries;

namespace VeldaVia.IO
{
    public class ExcelReader : ReaderBase
    {
        #region Progress Event
        public override event ProgressEventHandler Progress;
        #endregion

        #region Read Method
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath))
                throw new FileNotFoundException(Resources.FileIORead, filePath);
            // _logs is emptied first so that messages from an earlier Read on this instance do not
            // carry over into this one.
            _logs.Clear();

            ExcelHelper eh = new ExcelHelper(filePath);
            DataTable dt = eh.ExcelToDataTable();
            eh.Dispose();

            // now counts rows as they are visited. It is also the row number in log messages and,
            // for two-column sheets, the point number; the first row of the DataTable is row 1.
            float now = 0f;
            float total = 0f;
            total = dt.Rows.Count;
            // An empty table gives no layer at all: the error is logged and null is returned
            // instead of an empty collection.
            if (total == 0)
            {
                _logs.AddLog(string.Format(Resources.ExcelReadMsg1, now), LogLevel.Error);

                return null;
            }
            FeatureLayer fl = new FeatureLayer(Path.GetFileNameWithoutExtension(filePath));
            List<Point> points = new List<Point>();
            List<DataRow> pointRows = new List<DataRow>();
            foreach (DataRow dr in dt.Rows)
            {
                now++;

                #region Points Read
                // Progress is raised for every row before it is parsed, including rows that are
                // later skipped; on row 3 of 10 the fraction is 0.3.
                if (Progress != null)
                    Progress(filePath, new ProgressEventArgs(now / total));

                //读取点数据
                double x, y;
                double z = 0;

                // With exactly two columns, column 0 is x and column 1 is y, z stays 0 and the
                // point number is the row ordinal.
                if (dt.Columns.Count == 2)
                {
                    if (dr[0] == null || dr[1] == null) continue;
                    string no = now.ToString();

                    // Every letter E and N is removed before parsing, so "E116.5" becomes "116.5";
                    // a value that is still not a plain number is tried as a degree string.
                    string strX = dr[0].ToString().Replace("E", "");
                    string strY = dr[1].ToString().Replace("N", "");

                    if (double.TryParse(strX, out x) && double.TryParse(strY, out y))
                    {
                        Point p = new Point(no, x, y, z);
                        points.Add(p);
                    }
                    else if (DegreesTransfer.IsContainDegrees(strX) && DegreesTransfer.IsContainDegrees(strY))
                    {
                        try
                        {
                            x = DegreesTransfer.ConvertDegreesToDigital(strX);
                            y = DegreesTransfer.ConvertDegreesToDigital(strY);
                            Point p = new Point(no, x, y, z);
                            points.Add(p);
                        }
                        catch
                        {
                            // Errors on row 1 are never logged, here or in the other branches;
                            // that row is simply skipped without a message.
                            if (now > 1) _logs.AddLog(string.Format(Resources.ExcelReaderMsg2, now), LogLevel.Error);
                        }

                    }
                    else
                    {
                        if (now > 1) _logs.AddLog(string.Format(Resources.ExcelReaderMsg3, now), LogLevel.Error);
                    }
                }
                else if (dt.Columns.Count == 3 || dt.Columns.Count >= 4)
                {
                    // For three or more columns the default layout is number, then column 1
                    // (yColumn, read into strX), column 2 (xColumn, read into strY) and column 3
                    // for z.
                    if (dr[1] == null || dr[2] == null) continue;
                    string no = now.ToString();
                    int noColumn = 0;
                    int yColumn = 1;
                    int xColumn = 2;
                    int zColumn = 3;
                    int noValue;
                    // With exactly three columns whose first cell is not an integer there is no
                    // number column, and columns 0, 1 and 2 feed strX, strY and z. Otherwise
                    // column 0 supplies the point number, so the three-column row 7, 116.5, 39.9
                    // gives point "7" with z left at 0.
                    if (dt.Columns.Count == 3 && (dt.Columns[0].ColumnName != "X" || !dt.Columns[0].ColumnName.Equals("E", StringComparison.OrdinalIgnoreCase)) && (dr[0] == null || !int.TryParse(dr[0].ToString(), out noValue)))
                    {
                        yColumn = 0;
                        xColumn = 1;
                        zColumn = 2;
                    }
                    else
                    {
                        if (dr[noColumn] != null) no = dr[noColumn].ToString();
                    }
                    string strX = dr[yColumn].ToString().Replace("E", "");
                    string strY = dr[xColumn].ToString().Replace("N", "");

                    // A coordinate is accepted if it parses as a number or DegreesTransfer reports
                    // degree notation. Degree strings are converted inside the try, so a bad one
                    // is logged rather than thrown.
                    if ((double.TryParse(strX, out x) || DegreesTransfer.IsContainDegrees(strX)) && (double.TryParse(strY, out y) || DegreesTransfer.IsContainDegrees(strY)))
                    {
                        try
                        {
                            if (DegreesTransfer.IsContainDegrees(strX)) x = DegreesTransfer.ConvertDegreesToDigital(strX);
                            if (DegreesTransfer.IsContainDegrees(strY)) y = DegreesTransfer.ConvertDegreesToDigital(strY);
                            // z is read only when a z column exists: column 2 in the shifted
                            // three-column layout, or column 3 with four or more columns. Every
                            // letter H is dropped first, and a value that still fails to parse
                            // leaves z at 0.
                            if (((dt.Columns.Count == 3 && zColumn == 2) || dt.Columns.Count >= 4) && dr[zColumn] != null)
                                double.TryParse(dr[zColumn].ToString().Replace("H", ""), out z);

                            Point p = new Point(no, x, y, z);
                            points.Add(p);
                            // pointRows is filled only here, in step with points, so each point
                            // from this branch keeps its source row for the attribute pass below.
                            pointRows.Add(dr);
                        }
                        catch
                        {
                            if (now > 1) _logs.AddLog(string.Format(Resources.ExcelReaderMsg4, now), LogLevel.Error);
                        }
                    }
                    else
                    {
                        if (now > 1) _logs.AddLog(string.Format(Resources.ExcelReaderMsg5, now), LogLevel.Error);
                    }
                }
                else
                {
                    if (now > 1) _logs.AddLog(string.Format(Resources.ExcelReaderMsg6, now), LogLevel.Error);
                }

                #endregion
            }

            // In point mode each point becomes a feature with a string NO field. Columns from
            // index 4 onward become extra fields with their DataTable types, and columns 0 to 3
            // are not copied as attributes.
            if (Settings.Default.CoordListConvertType.Equals("点", StringComparison.OrdinalIgnoreCase))
            {
                DbaseFieldDescriptor file = DbaseFieldDescriptor.GetDbaseField("NO", Type.GetType("System.String"));
                fl.AddField(file);
                if (dt.Columns.Count > 4)
                {
                    for (int i = 4; i < dt.Columns.Count; i++)
                    {
                        DbaseFieldDescriptor fd = DbaseFieldDescriptor.GetDbaseField(dt.Columns[i].ColumnName, dt.Columns[i].DataType);
                        fl.AddField(fd);
                    }
                }

                int pointIndex = 0;
                foreach (Point p in points)
                {
                    AttributesTable attributes = new AttributesTable();
                    attributes.AddAttribute("NO", p.NO);
                    // Extra attributes exist only with more than four columns, where every point
                    // came from the three-or-more branch, so pointIndex stays aligned with points.
                    if (dt.Columns.Count > 4)
                    {
                        // The row is the data row the point was read from, recorded alongside it.
                        DataRow row = pointRows[pointIndex++];
                        for (int i = 4; i < dt.Columns.Count; i++)
                        {
                            attributes.AddAttribute(dt.Columns[i].ColumnName, row[i]);
                        }
                    }
                    fl.AddFeature(new Feature(p, attributes));
                }
            }
            else if (Settings.Default.CoordListConvertType.Equals("线", StringComparison.OrdinalIgnoreCase))
            {
                // Line mode needs at least two parsed points; all of them, in row order, become a
                // single line feature with no attributes.
                if (points.Count > 1)
                {
                    List<Coordinate> coords = new List<Coordinate>();
                    points.ForEach(p => coords.Add(new GeoAPI.Geometries.Coordinate(p.X, p.Y, p.Z)));
                    ILineString line = new LineString(coords.ToArray());

                    fl.AddFeature(new Feature(line, new AttributesTable()));
                }
                else
                    _logs.AddLog(Resources.ExcelReaderLog, LogLevel.Error);
            }
            else if (Settings.Default.CoordListConvertType.Equals("面", StringComparison.OrdinalIgnoreCase))
            {
                // Polygon mode needs at least three points. The ring is closed by repeating the
                // first coordinate when the last one differs, so points A, B, C give the ring A,
                // B, C, A.
                if (points.Count > 2)
                {
                    List<Coordinate> coords = new List<Coordinate>();
                    points.ForEach(p => coords.Add(new GeoAPI.Geometries.Coordinate(p.X, p.Y, p.Z)));
                    if (!coords[0].Equals(coords[coords.Count - 1])) coords.Add(coords[0]);
                    Polygon poly = new Polygon(new LinearRing(coords.ToArray()));

                    fl.AddFeature(new Feature(poly, new AttributesTable()));
                }
                else
                    _logs.AddLog(Resources.ExcelReaderLog2, LogLevel.Error);
            }
            // The returned collection holds just this one layer; if the setting matches none of
            // the three modes, that layer has no features.
            FeatureLayerCollection featureLayers = new FeatureLayerCollection()
            {
                FeatureLayers = new List<FeatureLayer>() { fl }
            };

            return featureLayers;
            
        }
        #endregion
    }
}
