/*
 * Holds a named set of feature layers and data tables, reports counts, presence and a first
 * coordinate over them, merges other collections into itself, and writes itself out through a
 * format model chosen by file extension, database type or PostgreSQL schema. Progress from
 * whichever format model is writing is relayed to this collection's ExportProgress event.
 * Coordinate conversion runs in two shapes sharing the same private helpers: TransCoord rebuilds
 * every layer and then swaps the new list in, while TransFeatureSet rewrites a DotSpatial
 * FeatureSet in place. The helpers nest from multi-geometries to single geometries down to
 * TransCoordinate, and a part that cannot be rebuilt comes back null and is left out by its
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using VeldaVia.Coord;
using VeldaVia.IO.Format;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using FileInfo = System.IO.FileInfo;
using System.Diagnostics;

namespace VeldaVia.IO
{
    /// <summary>
    /// 要素レイヤーコレクション
    /// </summary>
    public class FeatureLayerCollection
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        private string _name;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FeatureLayerCollection()
        {
            // The name starts empty rather than null so that AddRange treats it as blank and
            // adopts the merged collection's name; both lists are created here so AddRange and the
            // counting properties have something to append to and walk.
            _name = String.Empty;
            FeatureLayers = new List<FeatureLayer>();
            DataTables = new List<DataTable>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名称</param>
        public FeatureLayerCollection(string name)
        {
            // A null name passed here leaves _name null; AddRange still treats that as blank
            // because it tests with IsNullOrWhiteSpace.
            _name = String.Empty;
            _name = name;
            FeatureLayers = new List<FeatureLayer>();
            DataTables = new List<DataTable>();
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string filePath;

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string SavePath
        {
            // AddRange overwrites this with each merged collection's path, so after several merges
            // it holds the last one's value, even if that was null.
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// 要素数
        /// </summary>
        public int FeatureCount
        {
            get
            {
                // Sums Features.Length over non-null layers, so layers with 3 and 5 features plus
                // a null entry give 8; a null list gives 0.
                if (FeatureLayers == null) return 0;

                var count = 0;
                foreach (var featureLayer in FeatureLayers)
                {
                    if (featureLayer == null) continue;
                    count += featureLayer.Features.Length;
                }

                return count;
            }
        }

        /// <summary>
        /// 要素レイヤーリスト
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<FeatureLayer> featureLayers;

        /// <summary>
        /// 要素レイヤーリスト
        /// </summary>
        public List<FeatureLayer> FeatureLayers
        {
            get { return featureLayers; }
            set { featureLayers = value; }
        }

        /// <summary>
        /// テーブルリスト
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<DataTable> dataTables;

        /// <summary>
        /// テーブルリスト
        /// </summary>
        public List<DataTable> DataTables
        {
            get { return dataTables; }
            set { dataTables = value; }
        }

        /// <summary>
        /// 要素ありフラグ
        /// </summary>
        public bool HasFeature
        {
            get
            {
                // Stops at the first non-null layer whose own HasFeature is true; a null list, an
                // empty list or a list of only null layers gives false.
                if (FeatureLayers == null) return false;
                var has = false;
                foreach (var featureLayer in FeatureLayers)
                {
                    if (featureLayer == null) continue;
                    if (featureLayer.HasFeature)
                    {
                        has = true;
                        break;
                    }
                }

                return has;
            }
        }

        /// <summary>
        /// 最初の座標
        /// </summary>
        public GeoAPI.Geometries.Coordinate FirstCoord
        {
            get
            {
                // Walks layers and then features in stored order and returns the first coordinate
                // of the first non-empty geometry it can read; for polygons that is the shell's
                // first point, and for multi-geometries only the first part is looked at. A failed
                // case breaks out of the switch and moves on to the next feature, and geometry
                // types outside the six listed are passed over. Null comes back when nothing
                // qualifies.
                foreach (var featureLayer in FeatureLayers)
                {
                    if (featureLayer.Features != null)
                    {
                        foreach (var feature in featureLayer.Features)
                        {
                            if (feature == null) continue;
                            if (feature.Geometry == null || feature.Geometry.IsEmpty) continue;

                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case GeoAPI.Geometries.OgcGeometryType.Point:
                                    return (feature.Geometry as GeoAPI.Geometries.IPoint).Coordinate;
                                // Only the first member is tested; if it is not a point, the
                                // search moves on to the next feature rather than to later
                                // members.
                                case GeoAPI.Geometries.OgcGeometryType.MultiPoint:
                                    var mPoint = feature.Geometry as GeoAPI.Geometries.IMultiPoint;
                                    if (mPoint.Geometries.Length > 0 &&
                                        mPoint.Geometries[0] is GeoAPI.Geometries.IPoint)
                                        return (mPoint.Geometries[0] as GeoAPI.Geometries.IPoint).Coordinate;
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.LineString:
                                    var line =
                                        feature.Geometry as GeoAPI.Geometries.ILineString;
                                    if (line.Coordinates.Length > 0)
                                        return line.Coordinates[0];
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.MultiLineString:
                                    var mLine =
                                        feature.Geometry as GeoAPI.Geometries.IMultiLineString;
                                    if (mLine != null && mLine.Geometries != null &&
                                        mLine.Geometries.Length > 0)
                                    {
                                        var lineTmp = mLine.Geometries[0] as GeoAPI.Geometries.ILineString;
                                        if (lineTmp != null)
                                        {
                                            if (lineTmp.Coordinates.Length > 0)
                                                return lineTmp.Coordinates[0];
                                        }
                                    }

                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.Polygon:
                                    var polygon =
                                        feature.Geometry as GeoAPI.Geometries.IPolygon;
                                    if (polygon != null && polygon.Shell != null)
                                    {
                                        if (polygon.Shell.Coordinates.Length > 0)
                                            return polygon.Shell.Coordinates[0];
                                    }

                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.MultiPolygon:
                                    var mPolygon =
                                        feature.Geometry as GeoAPI.Geometries.IMultiPolygon;
                                    if (mPolygon != null && mPolygon.Geometries != null &&
                                        mPolygon.Geometries.Length > 0)
                                    {
                                        var polygonTmp =
                                            mPolygon.Geometries[0] as GeoAPI.Geometries.IPolygon;
                                        if (polygonTmp != null && polygonTmp.Shell != null)
                                        {
                                            if (polygonTmp.Shell.Coordinates.Length > 0)
                                                return polygonTmp.Shell.Coordinates[0];
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 結合処理
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(FeatureLayerCollection collection)
        {
            // A null collection is ignored. The name is taken only while ours is blank, but
            // SavePath is always replaced. List.AddRange appends the same layer and table objects,
            // so they are shared between both collections, not cloned.
            if (collection == null) return;

            if (String.IsNullOrWhiteSpace(_name))
                _name = collection.Name;

            this.SavePath = collection.SavePath;

            // If either side's list has been set to null, that part of the merge is skipped
            // without error.
            if (FeatureLayers != null)
            {
                if (collection.FeatureLayers != null)
                    FeatureLayers.AddRange(collection.FeatureLayers);
            }

            if (DataTables != null)
            {
                if (collection.DataTables != null)
                    DataTables.AddRange(collection.DataTables);
            }
        }

        /// <summary>
        /// ファイルエクスポートイベント
        /// </summary>
        public event ProgressEventHandler ExportProgress;

        /// <summary>
        /// ファイル出力
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="extension">拡張子</param>
        /// <param name="coordTrans">座標系変換</param>
        /// <returns>出力結果</returns>
        public bool ExportFile(string filePath, string extension = null, CoordTrans coordTrans = null)
        {
            // With no extension given, it comes from the path through FileInfo, which includes the
            // leading dot, for example ".shp"; a path with no extension yields an empty string.
            if (String.IsNullOrWhiteSpace(extension))
                extension = new FileInfo(filePath).Extension;

            var outputFormat = FileFormatModel.GetFormat(extension);
            // The .XLS and .XLSX checks run after the lookup and replace whatever GetFormat
            // returned for those extensions, compared without regard to case.
            if (extension.Equals(".XLS", StringComparison.OrdinalIgnoreCase))
                outputFormat = new Excel2003WKTFormatModel();
            else if (extension.Equals(".XLSX", StringComparison.OrdinalIgnoreCase))
                outputFormat = new Excel2007WKTFormatModel();

            // The handler is attached before Write so that progress raised during the write
            // reaches ExportProgress.
            outputFormat.WriteProgress += OutputFormat_WriteProgress;

            // The format model receives this whole collection together with the optional
            // CoordTrans, and its boolean result is passed back unchanged.
            return outputFormat.Write(filePath, this, coordTrans);
        }

        /// <summary>
        /// ファイル出力
        /// </summary>
        /// <param name="dbType">データベースタイプ</param>
        /// <param name="connStr">接続文字列</param>
        /// <param name="coordTrans">座標系変換</param>
        /// <returns>出力結果</returns>
        public bool ExportDatabase(DatabaseType dbType, string connStr, CoordTrans coordTrans = null)
        {
            // The format is looked up by the enum member's name through the same registry used for
            // file extensions, and the connection string takes the place of a file path.
            var outputFormat = FileFormatModel.GetFormat(dbType.ToString());
            outputFormat.WriteProgress += OutputFormat_WriteProgress;
            return outputFormat.Write(connStr, this, coordTrans);
        }

        /// <summary>
        /// ファイル出力
        /// </summary>
        /// <param name="connStr">接続文字列</param>
        /// <param name="schemaName">スキーマ名</param>
        /// <param name="coordTrans">座標系変換</param>
        /// <returns>出力結果</returns>
        public bool ExportPostDatabase(string connStr, string schemaName, CoordTrans coordTrans = null)
        {
            // PostgreSQL does not go through GetFormat; the schema name is given to the model's
            // constructor instead.
            var outputFormat = new PostgreSqlFormatModel(schemaName);
            outputFormat.WriteProgress += OutputFormat_WriteProgress;
            return outputFormat.Write(connStr, this, coordTrans);
        }

        /// <summary>
        /// The format model, not this collection, is passed on as sender. With no subscribers the
        /// event is dropped.
        /// </summary>
        private void OutputFormat_WriteProgress(object sender, ProgressEventArgs e)
        {
            if (ExportProgress != null)
                ExportProgress(sender, e);
        }

        /// <summary>
        /// 座標変換
        /// </summary>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>座標変換FeatureLayerCollection</returns>
        public FeatureLayerCollection TransCoord(CoordTrans coordTrans)
        {
            // With no CoordTrans or no layer list the collection is returned untouched (this is
            // never null inside an instance method). Otherwise each layer is rebuilt under the
            // same name and fields, and a feature whose geometry converts to null is dropped: an
            // empty geometry, an unhandled type, a polygon whose shell is no longer a ring, or a
            // line left with fewer than two points. A layer keeps its place even when all of its
            // features drop out.
            if (coordTrans == null || this == null || FeatureLayers == null) return this;
            var transFeatureLayers = new List<FeatureLayer>();

            foreach (var featureLayer in FeatureLayers)
            {
                var transFeatureLayer = new FeatureLayer(featureLayer.LayerName);
                // Fields are copied one at a time into the new layer; a null Fields collection is
                // skipped by the null-conditional.
                featureLayer.Fields?.ToList().ForEach(m => transFeatureLayer.AddField(m));
                if (featureLayer.Features != null)
                {
                    foreach (var feature in featureLayer.Features)
                    {
                        if (feature == null) continue;
                        GeoAPI.Geometries.IGeometry transGeometry = null;
                        if (!(feature.Geometry == null || feature.Geometry.IsEmpty))
                        {
                            switch (feature.Geometry.OgcGeometryType)
                            {
                                case GeoAPI.Geometries.OgcGeometryType.Point:
                                    transGeometry = TransPoint(feature.Geometry as GeoAPI.Geometries.IPoint,
                                        coordTrans);
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.MultiPoint:
                                    transGeometry = TransMultiPoint(feature.Geometry as GeoAPI.Geometries.IMultiPoint,
                                        coordTrans);
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.LineString:
                                    transGeometry = TransLineString(feature.Geometry as GeoAPI.Geometries.ILineString,
                                        coordTrans);
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.MultiLineString:
                                    transGeometry = TransMultiLineString(
                                        feature.Geometry as GeoAPI.Geometries.IMultiLineString,
                                        coordTrans);
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.Polygon:
                                    transGeometry = TransPolygon(feature.Geometry as GeoAPI.Geometries.IPolygon,
                                        coordTrans);
                                    break;
                                case GeoAPI.Geometries.OgcGeometryType.MultiPolygon:
                                    transGeometry = TransMultiPolygon(
                                        feature.Geometry as GeoAPI.Geometries.IMultiPolygon,
                                        coordTrans);
                                    break;
                            }
                        }

                        // The new feature is given the same attributes object as the source
                        // feature, so attribute edits on one are seen through the other.
                        if (transGeometry != null)
                            transFeatureLayer.AddFeature(new NetTopologySuite.Features.Feature(transGeometry, feature.Attributes));
                    }
                }

                transFeatureLayers.Add(transFeatureLayer);
            }

            // The list is replaced rather than edited, so code still holding the previous list or
            // its layers sees the unconverted geometries; returning this allows chained calls.
            FeatureLayers = transFeatureLayers;
            return this;
        }

        /// <summary>
        /// 座標変換
        /// </summary>
        /// <param name="featureSet">要素集合</param>
        /// <param name="coordTrans">座標変換</param>
        public void TransFeatureSet(FeatureSet featureSet, CoordTrans coordTrans)
        {
            // Converts a DotSpatial FeatureSet in place using the same helpers. Each converted
            // feature keeps its old geometry in ExtAtt, and features with no result are gathered
            // and removed only after the loop.
            if (featureSet == null) return;
            var delFeatures = new List<DotSpatial.Data.IFeature>();
            foreach (var feature in featureSet.Features)
            {
                if (feature == null) continue;
                GeoAPI.Geometries.IGeometry transGeometry = null;
                if (!(feature.Geometry == null || feature.Geometry.IsEmpty))
                {
                    switch (feature.Geometry.OgcGeometryType)
                    {
                        case GeoAPI.Geometries.OgcGeometryType.Point:
                            transGeometry = TransPoint(feature.Geometry as GeoAPI.Geometries.IPoint,
                                coordTrans);
                            break;
                        case GeoAPI.Geometries.OgcGeometryType.MultiPoint:
                            transGeometry = TransMultiPoint(feature.Geometry as GeoAPI.Geometries.IMultiPoint,
                                coordTrans);
                            break;
                        case GeoAPI.Geometries.OgcGeometryType.LineString:
                            transGeometry = TransLineString(feature.Geometry as GeoAPI.Geometries.ILineString,
                                coordTrans);
                            break;
                        case GeoAPI.Geometries.OgcGeometryType.MultiLineString:
                            transGeometry = TransMultiLineString(
                                feature.Geometry as GeoAPI.Geometries.IMultiLineString,
                                coordTrans);
                            break;
                        case GeoAPI.Geometries.OgcGeometryType.Polygon:
                            transGeometry = TransPolygon(feature.Geometry as GeoAPI.Geometries.IPolygon,
                                coordTrans);
                            break;
                        case GeoAPI.Geometries.OgcGeometryType.MultiPolygon:
                            transGeometry = TransMultiPolygon(
                                feature.Geometry as GeoAPI.Geometries.IMultiPolygon,
                                coordTrans);
                            break;
                    }
                }

                if (transGeometry != null)
                {
                    // The pre-conversion geometry is kept in ExtAtt so the original shape is still
                    // reachable after Geometry is replaced.
                    feature.ExtAtt = feature.Geometry;
                    feature.Geometry = transGeometry;
                }
                else
                    delFeatures.Add(feature);
            }

            // Removal waits until the loop has ended so the collection being enumerated is not
            // changed mid-iteration.
            delFeatures.ForEach(f => featureSet.Features.Remove(f));
        }

        /// <summary>
        /// マルチGeometry変換
        /// </summary>
        /// <param name="multiPolygon">マルチポリゴン</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>マルチポリゴン</returns>
        private GeoAPI.Geometries.IMultiPolygon TransMultiPolygon(GeoAPI.Geometries.IMultiPolygon multiPolygon,
            CoordTrans coordTrans)
        {
            // If every part drops out, an empty MultiPolygon is still returned, not null, so the
            // callers keep the feature with an empty geometry.
            var polygons = new List<GeoAPI.Geometries.IPolygon>();
            foreach (GeoAPI.Geometries.IPolygon polygon in multiPolygon.Geometries)
            {
                // A part that comes back null is left out of the multipolygon.
                var transPolygon = TransPolygon(polygon, coordTrans);
                if (transPolygon != null)
                    polygons.Add(transPolygon);
            }

            return new NetTopologySuite.Geometries.MultiPolygon(polygons.ToArray());
        }

        /// <summary>
        /// ポリゴン変換
        /// </summary>
        /// <param name="polygon">ポリゴン</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>ポリゴン</returns>
        private GeoAPI.Geometries.IPolygon TransPolygon(GeoAPI.Geometries.IPolygon polygon, CoordTrans coordTrans)
        {
            // Coordinates that report IsEmpty are skipped before conversion, so the shell may lose
            // points. A triangle stored as four points, first equal to last, stays a ring; if one
            // point is skipped, three remain and the whole polygon comes back null.
            var coords = new List<GeoAPI.Geometries.Coordinate>();
            foreach (var coord in polygon.Shell.Coordinates)
            {
                if (coord.IsEmpty())
                    continue;
                var transCoord = TransCoordinate(coord, coordTrans);
                coords.Add(transCoord);
            }

            var coordinates = coords.ToArray();
            // IsRing needs at least four coordinates with the first equal to the last, so a shell
            // failing it makes the polygon null, which drops the feature in TransCoord and
            // TransFeatureSet and the part in TransMultiPolygon.
            if (!NetTopologySuite.Geometries.CoordinateArrays.IsRing(coordinates)) return null;
            var shell = new NetTopologySuite.Geometries.LinearRing(coordinates);

            var holes = new List<GeoAPI.Geometries.ILinearRing>();
            foreach (var polygonHole in polygon.Holes)
            {
                // Each hole gets its own list. A hole that fails the ring test is dropped alone,
                // and the polygon keeps its shell and the remaining holes.
                coords = new List<GeoAPI.Geometries.Coordinate>();
                foreach (var coord in polygonHole.Coordinates)
                {
                    if (coord.IsEmpty())
                        continue;
                    var transCoord = TransCoordinate(coord, coordTrans);
                    coords.Add(transCoord);
                }

                coordinates = coords.ToArray();
                if (NetTopologySuite.Geometries.CoordinateArrays.IsRing(coordinates))
                    holes.Add(new NetTopologySuite.Geometries.LinearRing(coordinates));
            }

            return new NetTopologySuite.Geometries.Polygon(shell, holes.ToArray());
        }

        /// <summary>
        /// マルチライン変換
        /// </summary>
        /// <param name="multiLineString">マルチライン</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>マルチライン</returns>
        private GeoAPI.Geometries.IMultiLineString TransMultiLineString(GeoAPI.Geometries.IMultiLineString multiLineString,
            CoordTrans coordTrans)
        {
            // When no part survives, an empty MultiLineString is returned rather than null, so the
            // feature is kept.
            var lineStrings = new List<GeoAPI.Geometries.ILineString>();
            foreach (GeoAPI.Geometries.ILineString line in multiLineString.Geometries)
            {
                // TransLineString returns null for parts with fewer than two coordinates, and such
                // parts are left out of the array passed to MultiLineString.
                var transLine = TransLineString(line, coordTrans);
                if (transLine != null)
                    lineStrings.Add(transLine);
            }

            return new NetTopologySuite.Geometries.MultiLineString(lineStrings.ToArray());
        }

        /// <summary>
        /// ライン変換
        /// </summary>
        /// <param name="lineString">ライン</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>ライン</returns>
        private GeoAPI.Geometries.ILineString TransLineString(GeoAPI.Geometries.ILineString lineString,
            CoordTrans coordTrans)
        {
            // Empty coordinates are skipped and at least two must remain: three points with one
            // empty give a two-point line, while two points with one empty give null. Identical
            // points are not merged, so two equal points still pass the count.
            var coords = new List<GeoAPI.Geometries.Coordinate>();
            foreach (var coord in lineString.Coordinates)
            {
                if (coord.IsEmpty())
                    continue;
                var transCoord = TransCoordinate(coord, coordTrans);
                coords.Add(transCoord);
            }

            if (coords.Count > 1) return new NetTopologySuite.Geometries.LineString(coords.ToArray());
            return null;
        }

        /// <summary>
        /// マルチポイント変換
        /// </summary>
        /// <param name="multiPoint">マルチポイント</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>マルチポイント</returns>
        private GeoAPI.Geometries.IMultiPoint TransMultiPoint(GeoAPI.Geometries.IMultiPoint multiPoint,
            CoordTrans coordTrans)
        {
            // TransPoint never returns null, so every member is converted and the point count
            // stays the same as the source.
            var points = new List<GeoAPI.Geometries.IPoint>();
            foreach (GeoAPI.Geometries.IPoint point in multiPoint.Geometries)
            {
                points.Add(TransPoint(point, coordTrans));
            }

            return new NetTopologySuite.Geometries.MultiPoint(points.ToArray());
        }

        /// <summary>
        /// ポイント変換
        /// </summary>
        /// <param name="point">ポイント</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>ポイント</returns>
        private GeoAPI.Geometries.IPoint TransPoint(GeoAPI.Geometries.IPoint point, CoordTrans coordTrans)
        {
            // There is no emptiness check here; TransCoord and TransFeatureSet skip empty
            // geometries before dispatch.
            var transCoord = TransCoordinate(point.Coordinate, coordTrans);
            var transPoint = new NetTopologySuite.Geometries.Point(transCoord);
            // NO is copied only when the source is the concrete NetTopologySuite Point and its
            // value is not blank.
            if (point is NetTopologySuite.Geometries.Point)
            {
                var no = (point as NetTopologySuite.Geometries.Point).NO;
                if (!String.IsNullOrWhiteSpace(no))
                    transPoint.NO = no;
            }

            return transPoint;
        }

        /// <summary>
        /// 座標変換
        /// </summary>
        /// <param name="p">元座標</param>
        /// <param name="coordTrans">座標変換</param>
        /// <returns>変換座標</returns>
        private GeoAPI.Geometries.Coordinate TransCoordinate(GeoAPI.Geometries.Coordinate p, CoordTrans coordTrans)
        {
            // X, Y and Z go through CoordTrans as they are, including a NaN Z on a two-dimensional
            // coordinate, and the result is always a new Coordinate, so the source geometry is not
            // changed.
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, p.Z, out x, out y, out z);
            return new GeoAPI.Geometries.Coordinate(x, y, z);
        }
    }
}
