/*
 * Converts between vector tile forms: folders of GeoJSON or PBF tiles are packed into an MBTiles
 * file, an MBTiles file is unpacked into a tile folder, and a PBF tile folder is flattened into
 * one GeoJSON file per layer. The three FileFormat3D subclasses keep the input path in filename
 * when constructed. Their Convert methods normalise the format id, hand off to VectorTilesHelper,
 * and judge success by what was written to disk. VectorTilesConverter and VectorTile2File read
 * only the highest zoom present and gather features of same-named layers across tiles. For the
 * per-layer export, polygon and line layers are run through a repeated pass before writing. The
 * static unionTol is set from that zoom at the start of each export and read later when polygons
 * are post-processed.
 */
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.IO.VectorTiles;
using NetTopologySuite.IO.VectorTiles.GeoJson;
using NetTopologySuite.IO.VectorTiles.Mapbox;
using NetTopologySuite.IO.VectorTiles.Tiles;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// for geojson tiles converter
    /// </summary>
    public class GeoJSONTilesConverter : FileFormat3D
    {
        /// <summary>
        /// GeoJSONTilesConverter construcor
        /// </summary>
        /// <param name="inputFilename">geojson tiles folder name</param>
        public GeoJSONTilesConverter(string inputFilename)
            : base()
        {
            this.filename = inputFilename;
        }

        /// <summary>
        /// Convert GeoJSON Tiles into MBTiles
        /// </summary>
        /// <param name="outputFilename">output file path</param>
        /// <param name="exportFormatId">export format</param>
        /// <returns>success or not</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // A leading dot is stripped and the rest lowercased, so ".MBTiles" becomes "mbtiles";
            // the ToLower in the check below covers ids given without a dot.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            if (exportFormatId.ToLower() == "mbtiles")
            {
                VectorTilesHelper.FolderTiles2MBTiles(this.filename, outputFilename);

                // Success is judged by the output file existing with a nonzero length.
                return File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0;
            }

            // Any other target format returns false without touching the disk.
            return false;
        }
    }

    /// <summary>
    /// for mbtiles converter
    /// </summary>
    public class MBTilesConverter : FileFormat3D
    {
        /// <summary>
        /// MBTilesConverter construcor
        /// </summary>
        /// <param name="inputFilename">mbtilesfile name</param>
        public MBTilesConverter(string inputFilename)
            : base()
        {
            this.filename = inputFilename;
        }

        /// <summary>
        /// MBTiles 转瓦片目录
        /// </summary>
        /// <param name="outputFilename">output file path</param>
        /// <param name="exportFormatId">export format</param>
        /// <returns>success or not</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            var exfmtid = exportFormatId.ToLower();
            if (exfmtid == "geojson" || exfmtid == "pbf")
            {
                // The id passed on keeps its original case when no dot was given, while the check
                // above used the lowercased copy.
                VectorTilesHelper.MBTiles2FolderTiles(this.filename, outputFilename, exportFormatId);
                // Success means the output directory exists and holds at least one subdirectory,
                // so a folder containing only loose files counts as failure.
                return Directory.Exists(outputFilename) && new DirectoryInfo(outputFilename).GetDirectories().Length > 0;
            }

            return false;
        }

        /// <summary>
        /// 获取pbf瓦片文件
        /// </summary>
        /// <param name="mbtiles">mbtiles</param>
        /// <param name="z">z</param>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <returns>PBF</returns>
        public static byte[] GetPBFFile(string mbtiles, int z, int x, int y)
        {
            // Returns whatever the helper reads for tile z/x/y from the given MBTiles file;
            // nothing is converted here.
            return VectorTilesHelper.GetPBFFromMBTiles(mbtiles, z, x, y);
        }
    }

    /// <summary>
    /// for pbf tiles converter
    /// </summary>
    public class PBFTilesConverter : FileFormat3D
    {
        /// <summary>
        /// PBFTilesConverter construcor
        /// </summary>
        /// <param name="inputFilename">pbf tiles folder name</param>
        public PBFTilesConverter(string inputFilename)
            : base()
        {
            this.filename = inputFilename;
        }

        /// <summary>
        /// Convert PBF Tiles into MBTiles 
        /// </summary>
        /// <param name="outputFilename">output file path</param>
        /// <param name="exportFormatId">export format</param>
        /// <returns>success or not</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // Uses the same dot stripping, folder-to-MBTiles routine and file-size success test as
            // the GeoJSON tiles converter.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            if (exportFormatId.ToLower() == "mbtiles")
            {
                VectorTilesHelper.FolderTiles2MBTiles(this.filename, outputFilename);

                return File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0;
            }

            return false;
        }
    }

    /// <summary>
    /// Geometry converter
    /// </summary>
    public class VectorTilesConverter
    {
        #region gis geometry -> vectortile response
        /// <summary>
        /// 获取最大层级的要素集合
        /// </summary>
        /// <param name="inputFilename">文件路径</param>
        /// <returns>要素集合</returns>
        public static List<Layer> GetVectorTileLayers(string inputFilename)
        {
            int maxZoom = 0;
            VectorTileTree tiles = null;
            // MBTiles input is recognised by its extension alone, ignoring case. Any other path is
            // treated as a tile folder whose subfolders are named by zoom, and only the folder for
            // the highest zoom is loaded.
            if (Path.GetExtension(inputFilename).Equals(".mbtiles", StringComparison.OrdinalIgnoreCase))
            {
                maxZoom = VectorTilesHelper.GetMaxZoomFromMBTiles(inputFilename);
                tiles = VectorTilesHelper.GetMBTiles(inputFilename, maxZoom);
            }
            else
            {
                maxZoom = VectorTilesHelper.GetMaxZoomPBFFiles(inputFilename);
                tiles = VectorTilesHelper.GetPBFTiles(Path.Combine(inputFilename, maxZoom.ToString()));
            }

            var allLayers = new Dictionary<string, List<IFeature>>();
            foreach (var tileid in tiles)
            {
                foreach (var layer in tiles[tileid].Layers)
                {
                    // The zoom test keeps only tiles at maxZoom, and empty layers are skipped.
                    if (!layer.IsEmpty && new Tile(tileid).Zoom == maxZoom)
                    {
                        // Layers with the same name from different tiles share one list, and
                        // features are appended in tile order with no de-duplication.
                        if (!allLayers.ContainsKey(layer.Name))
                        {
                            allLayers.Add(layer.Name, new List<IFeature>());
                        }

                        allLayers[layer.Name].AddRange(layer.Features);
                    }
                }
            }

            // The output follows the dictionary's enumeration order; input with no non-empty layer
            // gives an empty list.
            var layerlist = new List<Layer>();
            foreach (var layer in allLayers)
            {
                string key = layer.Key;
                var layerfeats = layer.Value;

                var newlayer = new Layer() { Name = key };
                layerfeats.ForEach(f => newlayer.Features.Add(f));
                layerlist.Add(newlayer);
            }

            return layerlist;
        }
        #endregion

        #region gis geometry -> geojson tiles or file
        /// <summary>
        /// PBF tiles 根目录瓦片 convert to GeoJSON Tiles 库/x/y/n.geojson
        /// </summary>
        /// <param name="inputFilename">根目录，PBF Tiles</param>
        /// <param name="outputFilename">输出目录</param>
        /// <returns>是否成功</returns>
        public static bool PBFTiles2GeoJSONTiles(string inputFilename, string outputFilename)
        {
            var tiles = VectorTilesHelper.GetPBFTiles(inputFilename);

            GeoJsonTileWriter.Write(tiles, outputFilename);

            // Success means at least one subdirectory was created under the output folder.
            return Directory.Exists(outputFilename) && new DirectoryInfo(outputFilename).GetDirectories().Length > 0;
        }

        /// <summary>
        /// 按图层导出geojson带属性要素文件
        /// </summary>
        /// <param name="inputFilename">pbf tiles根目录</param>
        /// <param name="outputFilename">geojson文件目录</param>
        /// <returns>是否成功</returns>
        public static bool PBFTiles2GeoJSONFile(string inputFilename, string outputFilename)
        {
            return VectorTile2File.PBFTiles2GeoJSONFile(inputFilename, outputFilename);
        }
        #endregion
    }

    /// <summary>
    /// 矢量瓦片转文件
    /// </summary>
    partial class VectorTile2File
    {
        #region geojson to features
        /// <summary>
        /// This tolerance is in coordinate units. PBFTiles2GeoJSONFile overwrites it on every call
        /// and SecondDeal reads it, so its value is the one set by the most recent export's zoom.
        /// </summary>
        private static double unionTol = 0.000005;

        public static bool PBFTiles2GeoJSONFile(string inputFilename, string outputFilename)
        {
            int zoomlevel = VectorTilesHelper.GetMaxZoomPBFFiles(inputFilename);
            // The tolerance shrinks as zoom grows: zoom 20 and above gives 1e-7, 18–19 gives 5e-7,
            // 16–17 gives 9.9e-7, and anything lower gives 5e-6; for example, zoom 17 sets
            // 0.00000099.
            if (zoomlevel >= 20)
            {
                unionTol = 0.0000001;
            }
            else if (zoomlevel >= 18)
            {
                unionTol = 0.0000005;
            }
            else if (zoomlevel >= 16)
            {
                unionTol = 0.00000099;
            }
            else
            {
                unionTol = 0.000005;
            }
            
            // Only tiles from the subfolder named after the highest zoom are read.
            var allTiles = VectorTilesHelper.GetPBFTiles(Path.Combine(inputFilename, zoomlevel.ToString()));

            var allLayers = new Dictionary<string, List<IFeature>>();
            foreach (var tileid in allTiles)
            {
                foreach (var layer in allTiles[tileid].Layers)
                {
                    if (!layer.IsEmpty && new Tile(tileid).Zoom == zoomlevel)
                    {
                        if (!allLayers.ContainsKey(layer.Name))
                        {
                            allLayers.Add(layer.Name, new List<IFeature>());
                        }

                        allLayers[layer.Name].AddRange(layer.Features);
                    }
                }
            }

            // f becomes true once any written file is non-empty and then stays true; it is false
            // when no layer had features.
            bool f = false;
            foreach (var layer in allLayers)
            {
                string key = layer.Key;
                var layerfeats = layer.Value;

                var features = new FeatureCollection();
                layerfeats.ForEach(feat => features.Add(feat));

                if (features.Count > 0)
                {
                    // The whole layer's treatment is chosen from its first feature. A Polygon
                    // layer goes through the polygon loop and then SecondDeal, and a LineString
                    // layer goes through the line loop. Anything else, such as MultiPolygon or
                    // Point geometry, is written unchanged.
                    if (features[0].Geometry is Polygon)
                    {
                        int num = int.MaxValue;
                        // Starting from int.MaxValue makes the pass run at least once; it repeats
                        // while a pass returns a positive count and stops at zero or less.
                        while (num > 0)
                        {
                            num = UnionPolygonFeatures(features, true);
                        }
                        SecondDeal(features);
                    }
                    else if (features[0].Geometry is LineString)
                    {
                        int num = int.MaxValue;
                        while (num > 0)
                        {
                            num = UnionLineStringFeatures(features, true);
                        }
                    }

                    GeoJsonWriter geojsonWriter = new GeoJsonWriter();
                    // The file is named after the layer and written into outputFilename, replacing
                    // any file of that name; File.WriteAllText throws if that directory does not
                    // exist.
                    string geojsonpath = Path.Combine(outputFilename, key + ".geojson");
                    File.WriteAllText(geojsonpath, geojsonWriter.Write(features));

                    if (!f)
                    {
                        f = File.Exists(geojsonpath) && new FileInfo(geojsonpath).Length > 0;
                    }
                }
            }

            return f;
        }

       /// <summary>
       /// 计算两个几何结构的坐标点之间的最小距离
       /// </summary>
        static Double GetCoordMinDist(Geometry geom1, Geometry geom2)
        {
            // Every vertex pair is compared, so the cost is the product of the two vertex counts;
            // if either geometry has no coordinates the result stays double.MaxValue.
            double mindist = double.MaxValue;
            foreach (var coord1 in geom1.Coordinates)
            {
                foreach (var coord2 in geom2.Coordinates)
                {
                    double dist = coord1.Distance(coord2);
                    if (dist < mindist)
                    {
                        mindist = dist;
                    }
                }
            }

            return mindist;
        }
       
        /// <summary>
        /// 构面要素后处理修改Z
        /// </summary>
        /// <param name="fc"></param>
        static void SecondDeal(FeatureCollection fc)
        {
            // Each Polygon feature is reduced to its outer shell, has near-duplicate vertices
            // snapped together, is closed if needed, and then replaces the feature's geometry;
            // features of other geometry types are left as they are.
            foreach (var feature in fc)
            {
                if (feature.Geometry is Polygon)
                {
                    var poly = feature.Geometry as Polygon;

                    //删除内孔
                    if (poly.Holes.Length > 0)
                    {
                        // Holes are dropped by rebuilding the polygon from its shell alone.
                        poly = new Polygon((LinearRing)poly.Shell);
                    }

                    //将距离在容差之内的顶点移到相邻顶点上
                    var dict = new Dictionary<int, Coordinate>();
                    for (int i = 0; i < poly.Shell.Coordinates.Length; i++)
                    {
                        Coordinate coord = poly.Shell.Coordinates[i];
                        // A vertex already chosen as a snap target is not moved. Each other index
                        // takes the first vertex, scanning from index 0, whose distance is above
                        // zero and below unionTol. With unionTol 0.000005, A(0,0) at index 1 and
                        // B(0.000003,0) at index 2, index 1 maps to B; B is then skipped because
                        // it is a target, so A moves onto B and B stays.
                        if (!dict.Values.Contains(coord))
                        {
                            for (int j = 0; j < poly.Shell.Coordinates.Length; j++)
                            {
                                Coordinate o = poly.Shell.Coordinates[j];
                                var dis = coord.Distance(o);
                                // Requiring dis > 0 stops a vertex from matching itself or an
                                // exact copy, such as the ring's closing point.
                                if (dis > 0 && dis < unionTol)
                                {
                                    dict.Add(i, o);
                                    break;
                                }
                            }
                        }
                    }

                    foreach (var item in dict)
                    {
                        int index = item.Key;
                        Coordinate coord = item.Value;
                        // The shell's coordinate sequence is written in place, so the move changes
                        // poly itself; Z is copied only when the target has one.
                        poly.Shell.CoordinateSequence.SetX(index, coord.X);
                        poly.Shell.CoordinateSequence.SetY(index, coord.Y);
                        if (!double.IsNaN(coord.Z))
                        {
                            poly.Shell.CoordinateSequence.SetZ(index, coord.Z);
                        }                        
                    }

                    //非闭合 && 点数大于2
                    if (!poly.Shell.IsClosed && poly.Shell.Count >= 3)
                    {
                        var coords2close = new List<Coordinate>(poly.Shell.Coordinates);
                        coords2close.Add(coords2close[0].Copy());
                        poly = new Polygon(new LinearRing(coords2close.ToArray()));
                    }

                    try
                    {
                        // Douglas-Peucker runs with tolerance zero; if it throws, the snapped
                        // polygon is kept as the feature's geometry.
                        feature.Geometry = NetTopologySuite.Simplify.DouglasPeuckerSimplifier.Simplify(poly, 0.000000);
                    }
                    catch
                    {
                        feature.Geometry = (Geometry)poly;
                    }
                }
            }
        }

        /// <summary>
        /// Attributes match only when the counts agree, every name in the first feature exists in
        /// the second, and each same-named value passes object.Equals. That comparison also checks
        /// the boxed type, so an int 1 and a long 1 count as different.
        /// </summary>
        static bool IsAttEqual(IFeature feature, IFeature queryFeature)
        {
            bool equalornot = true;
            //属性数量一样吗
            var attrMum1 = feature.Attributes.Count;
            var attrMum2 = queryFeature.Attributes.Count;
            if (attrMum1 != attrMum2)
            {
                equalornot = false;
                return equalornot;
            }
            //属性名一样吗
            var attrNames1 = feature.Attributes.GetNames();
            var attrNames2 = queryFeature.Attributes.GetNames();
            foreach (var name in attrNames1)
            {
                if (!attrNames2.Contains(name))
                {
                    equalornot = false;
                    return equalornot;
                }
            }
            //属性值一样吗
            // Each value is compared with the value of the same name in the other feature.
            foreach (var name in attrNames1)
            {
                if (!object.Equals(feature.Attributes[name], queryFeature.Attributes[name]))
                {
                    equalornot = false;
                    return equalornot;
                }
            }

            return equalornot;
        }
        #endregion
    }
}
