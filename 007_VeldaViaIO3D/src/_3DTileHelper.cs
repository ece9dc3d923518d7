/*
 * Runs an external converter executable from the application's base directory to build 3D Tiles
 * from OSGB data or a shapefile, or to turn a b3dm model into glTF. Each method first changes to
 * that directory and then passes quoted arguments on the command line. Tiling succeeds when the
 * expected tileset.json is present and non-empty and at least one output subdirectory exists; the
 * b3dm result comes from parsing the command's output.
 */
using System;
using System.IO;

namespace VeldaVia.IO._3D
{
    public class _3DTileHelper
    {
        /// <param name="osgbPath">osgb路径</param>
        /// <param name="_3dtilePath">3dtile生成路径</param>
        /// <returns>是否成功</returns>
        public static bool OSGB23DTiles(string osgbPath, string _3dtilePath)
        {
            // This method uses the RunCmd overload that takes the directory change and the command
            // as separate arguments, and it captures no output.
            Base.CmdHelper.RunCmd(string.Format("CD/d {0}", AppDomain.CurrentDomain.BaseDirectory),
                string.Format("_3DTilesConverter_py2.exe -osgb23dtileset {0} {1}", QuoteArg(osgbPath), QuoteArg(_3dtilePath)));
            // For OSGB input, success is marked by Tile_Root/tileset.json under the output folder.
            var tilesetPath = Path.Combine(_3dtilePath, "Tile_Root/tileset.json");
            var f = File.Exists(tilesetPath) && new FileInfo(tilesetPath).Length > 0 && Directory.GetDirectories(_3dtilePath).Length > 0;

            return f;
        }

        /// <param name="shapefilePath">shapefile路径</param>
        /// <param name="_3dtilePath">3dtile生成路径</param>
        /// <param name="height">高度</param>
        /// <returns>是否成功</returns>
        public static bool Shapefile23DTiles(string shapefilePath, string _3dtilePath, string height)
        {
            string output = null;
            Base.CmdHelper.RunCmd(string.Format("CD/d {0}" + "\n" + @"_3DTilesConverter_py2.exe -shp23dtileset  {1} {2} {3}", AppDomain.CurrentDomain.BaseDirectory, QuoteArg(shapefilePath), QuoteArg(_3dtilePath), QuoteArg(height)), ref output);
            // Shapefile output is checked at tileset1.0/tileset.json instead; the height string is
            // quoted in the same way as the paths.
            var tilesetPath = Path.Combine(_3dtilePath, "tileset1.0/tileset.json");
            var f = File.Exists(tilesetPath) && new FileInfo(tilesetPath).Length > 0 && Directory.GetDirectories(_3dtilePath).Length > 0;

            return f;
        }

        public static bool B3DMModel2GLTF(string b3dmFilePath, string gltfFilePath)
        {
            string output = null;
            Base.CmdHelper.RunCmd(string.Format("CD/d {0}" + "\n" + "_3DTilesConverter_py2.exe -b3dm23dgltf {1} {2}", AppDomain.CurrentDomain.BaseDirectory, QuoteArg(b3dmFilePath), QuoteArg(gltfFilePath)), ref output);
            // Success rests entirely on how Common.ParseOutput reads the captured console text.
            bool f = Common.ParseOutput(output);
            return f;
        }

        /// <summary>
        /// 将参数加引号，去掉引号和换行，防止命令注入
        /// </summary>
        private static string QuoteArg(string value)
        {
            // A null value becomes an empty quoted argument.
            if (value == null)
            {
                return "\"\"";
            }

            // Embedded double quotes, carriage returns and line feeds are removed before wrapping,
            // so a"b becomes "ab".
            return "\"" + value.Replace("\"", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty) + "\"";
        }
    }
}
