/*
 * Moves Mapbox vector tiles between an MBTiles SQLite database and a z/x/y folder tree of .pbf
 * files, and reads either source into a NetTopologySuite VectorTileTree. Every database method
 * first assigns the static SQLiteHelper.SetConnectionString and then queries through SQLiteHelper.
 * That connection string is therefore shared state, so calls on different databases must not
 * interleave. Folder paths are parsed back into zoom, column and row by GetColRowZoom. The
 * Progress event reports the fraction of work done every 100 tiles during bulk copies.
 */
using VeldaVia.IO.DataBase;
using NetTopologySuite.IO.VectorTiles;
using NetTopologySuite.IO.VectorTiles.Mapbox;
using NetTopologySuite.IO.VectorTiles.Tiles;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace VeldaVia.IO._3D
{
    ///<summary>
    ///Vector Tiles Class Helper
    ///</summary>
    class VectorTilesHelper
    {
        /// <summary>
        /// 通过MBTiles获取切片根据层级，列号，行号
        /// </summary>
        /// <param name="mbtiles"></param>
        /// <param name="z"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static byte[] GetPBFFromMBTiles(
            string mbtiles,
            int z,
            int x,
            int y
            )
        {
            SQLiteHelper.SetConnectionString = $@"Data Source={mbtiles};Version=3;";
            // x is matched to tile_column and y to tile_row exactly as stored, with no row flip
            // applied. A missing tile makes ExecuteScalar return null, which is passed on to the
            // caller.
            string sql = $@"SELECT tile_data FROM tiles WHERE tile_column = {x} and tile_row = {y} and zoom_level = {z}";
            object data = SQLiteHelper.ExecuteScalar(CommandType.Text, sql);
            if (data == null)
            {
                return null;
            }
            return (byte[])data;
        }

        /// <summary>
        /// 进度
        /// </summary>
        public static event ProgressEventHandler Progress;

        /// <summary>
        /// MBTiles数据库转文件夹
        /// </summary>
        /// <param name="mbtiles"></param>
        /// <param name="outroot"></param>
        /// <param name="extname"></param>
        public static void MBTiles2FolderTiles(
            string mbtiles,
            string outroot,
            string extname = "pbf"
            )
        {
            SQLiteHelper.SetConnectionString = $@"Data Source={mbtiles};Version=3;";

            // 获取有效数据条数
            string sql = "";
            sql = $@"SELECT COUNT(*) FROM tiles WHERE tile_data IS NOT NULL ";
            // The count of non-null tiles is the denominator for progress. It uses the same filter
            // as the reader below, so the reported fraction stays between 0 and 1.
            int tilesLength = Convert.ToInt32((SQLiteHelper.ExecuteScalar(CommandType.Text, sql)));

            // 遍历
            sql = $@"SELECT * FROM tiles WHERE tile_data IS NOT NULL ";
            SQLiteDataReader da = SQLiteHelper.ExecuteReader(CommandType.Text, sql);
            int itemcount = 0;
            while (da.Read())
            {
                // 读取一行
                int y = Convert.ToInt32(da["tile_row"]);
                int z = Convert.ToInt32(da["zoom_level"]);
                int x = Convert.ToInt32(da["tile_column"]);
                Byte[] b = (Byte[])da["tile_data"];
                // Column becomes the folder and row the file name, so tile z=5, column 12, row 9
                // is written to outroot\5\12\9.pbf, the layout GetColRowZoom reads back.
                string filename = $@"{outroot}\{z}\{x}\{y}.{extname}";
                // 目录
                string Directoryname = Path.GetDirectoryName(filename);
                if (!Directory.Exists(Directoryname))
                {
                    Directory.CreateDirectory(Directoryname);
                }
                // Progress fires on the 0th, 100th, 200th and later tiles before the counter
                // increases. With 250 tiles it reports 0, 0.4 and 0.8, and never 1.0.
                if (itemcount % 100 == 0 && Progress != null)
                {
                    Progress(filename, new ProgressEventArgs((float)itemcount / tilesLength, 0, 0, null));
                }
                itemcount++;
                File.WriteAllBytes(filename, b);
            }
        }

        /// <summary>
        /// 文件夹切片转到MBTiles数据
        /// </summary>
        /// <param name="path"></param>
        /// <param name="mbtiles"></param>
        public static void FolderTiles2MBTiles(string path, string mbtiles)
        {
            SQLiteHelper.SetConnectionString = $@"Data Source={mbtiles};Version=3;";

            // InitDB runs through the helper's own connections before this connection opens. Its
            // metadata inserts run on every call and skip names that are already present.
            InitDB();
            //单线程
            SQLiteConnection sqllit = new SQLiteConnection($@"Data Source={mbtiles}");
            // Inserts go through a separate connection with one transaction that is committed only
            // after every file is processed, so nothing is stored if the loop throws.
            sqllit.Open();
            SQLiteTransaction trans = sqllit.BeginTransaction();

            int itemCount = 0;
            // Only .pbf files are collected, whatever extension was used when tiles were written
            // out.
            string[] tiles = Directory.GetFiles(path, "*.pbf", SearchOption.AllDirectories);
            foreach (var filename in tiles)
            {
                if (itemCount % 100 == 0 && Progress != null)
                {
                    Progress(filename, new ProgressEventArgs((float)itemCount / tiles.Length, 0, 0, null));
                }
                itemCount++;

                double[] rzxy = GetColRowZoom(filename);
                // Files whose path does not parse into three numbers come back as an empty array
                // and are skipped, but they still count toward progress.
                if (rzxy != null && rzxy.Length == 3)
                {
                    byte[] data = File.ReadAllBytes(filename);
                    string sql = $@"INSERT INTO tiles (zoom_level,tile_column,tile_row,tile_data) VALUES(@zoom_level,@tile_column,@tile_row,@tile_data)";
                    // GetColRowZoom returns {row, col, zoom}, so rzxy[0] is the file name and
                    // rzxy[2] is the top folder. Binding them here as tile_row and zoom_level
                    // matches what MBTiles2FolderTiles writes.
                    SQLiteParameter[] parameters = { new SQLiteParameter("@zoom_level", rzxy[2]),
                        new SQLiteParameter("@tile_column", rzxy[1]),
                        new SQLiteParameter("@tile_row", rzxy[0]),
                        new SQLiteParameter("@tile_data", data),
                    };
                    // Each insert is passed the transaction. The tiles primary key on zoom, column
                    // and row allows one row per tile position.
                    SQLiteHelper.ExecuteNonQuery(trans, CommandType.Text, sql, parameters);
                }
            }

            trans.Commit();
            sqllit.Close();
        }

        ///<summary>
        ///Get Col, Row and Zoom
        ///</summary>
        public static double[] GetColRowZoom(string filename)
        {
            // The full path is split on backslashes and its last three segments are taken as zoom,
            // column and row. For C:\out\5\12\9.pbf this returns {9, 12, 5}.
            string[] filenameArray = Path.GetFullPath(filename).Split('\\');
            try
            {
                ulong row = ulong.Parse(Path.GetFileNameWithoutExtension(filenameArray[filenameArray.Length - 1]));
                ulong col = ulong.Parse(filenameArray[filenameArray.Length - 2]);
                ulong z = ulong.Parse(filenameArray[filenameArray.Length - 3]);
                return new double[] { row, col, z };
            }
            catch (Exception)
            {
                // A non-numeric or negative segment, or a path with fewer than three segments,
                // lands here and yields an empty array, which callers treat as not a tile.
                return new double[] { };
            }
        }

        /// <summary>
        /// 得到所有的数据
        /// </summary>
        /// <param name="inputFilename"></param>
        public static VectorTileTree GetPBFTiles(string inputFilename)
        {
            VectorTileTree tree = new VectorTileTree();
            string[] tiles = Directory.GetFiles(inputFilename, "*.pbf", SearchOption.AllDirectories);
            foreach (var filename in tiles)
            {
                double[] rzxy = GetColRowZoom(filename);
                if (rzxy != null && rzxy.Length == 3)
                {
                    int zoom = (int)rzxy[2];
                    int col = (int)rzxy[1];
                    int row = (int)rzxy[0];
                    // Column is x and row is y. The tile Id computed from them is both the key in
                    // the tree and the tile passed to the reader.
                    Tile tile = new Tile(col, row, zoom);
                    using (var file = File.Open(filename, FileMode.Open))
                    {
                        var vectorTile = new MapboxTileReader().Read(file, new Tile(tile.Id));
                        file.Close();
                        tree.Add(tile.Id, vectorTile);
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// 得到所有的数据
        /// </summary>
        /// <param name="mbtiles"></param>
        /// <param name="zoom"></param>
        public static VectorTileTree GetMBTiles(string mbtiles, int? zoom = null)
        {
            VectorTileTree tree = new VectorTileTree();
            SQLiteHelper.SetConnectionString = $@"Data Source={mbtiles};Version=3;";
            string sql = $@"SELECT * FROM tiles";
            if (zoom != null)
            {
                // With a zoom value only that level is read; zoom 3 appends " WHERE zoom_level
                // =3". Without a value, every tile is loaded into memory.
                sql += $@" WHERE zoom_level =" + zoom.Value.ToString() + "";
            }
            SQLiteDataReader reader = SQLiteHelper.ExecuteReader(CommandType.Text, sql);
            while (reader.Read())
            {
                int zoomlevel = Convert.ToInt32(reader["zoom_level"]);
                int row = Convert.ToInt32(reader["tile_row"]);
                int col = Convert.ToInt32(reader["tile_column"]);
                Byte[] b = (Byte[])reader["tile_data"];
                // Column is passed as x and row as y, as GetPBFTiles does, so tiles from the
                // database are keyed the same way as from the folder reader.
                Tile tile = new Tile(col, row, zoomlevel);
                using (MemoryStream file = new MemoryStream(b))
                {
                    // Each blob is decoded from a memory stream, so no files are touched.
                    var vectorTile = new MapboxTileReader().Read(file, new Tile(tile.Id));
                    file.Close();
                    tree.Add(tile.Id, vectorTile);
                }
            }
            return tree;
        }

        /// <summary>
        /// 得到最大层级
        /// </summary>
        /// <param name="inputFilename"></param>
        public static int GetMaxZoomPBFFiles(string inputFilename)
        {
            int maxzoom = 0;
            // Only direct subfolders of the root are checked, and names that are not integers are
            // ignored. Folders 3, 7 and tmp give 7, and no numeric folder gives 0.
            string[] dirs = Directory.GetDirectories(inputFilename);
            foreach (var item in dirs)
            {
                int zoom;
                if (int.TryParse(Path.GetFileName(item), out zoom))
                {
                    if (zoom > maxzoom)
                    {
                        maxzoom = zoom;
                    }
                }
            }
            return maxzoom;
        }

        /// <summary>
        /// 得到最大层级，从数据库
        /// </summary>
        /// <param name="mbtiles"></param>
        /// <returns></returns>
        public static int GetMaxZoomFromMBTiles(string mbtiles)
        {
            SQLiteHelper.SetConnectionString = $@"Data Source={mbtiles};Version=3;";
            string sql = $@"SELECT MAX(zoom_level) FROM tiles";
            object maxzoom = SQLiteHelper.ExecuteScalar(CommandType.Text, sql);
            // MAX over an empty table returns SQL NULL, read as DBNull, so an empty database
            // reports zoom 0.
            if (maxzoom == null || maxzoom == DBNull.Value)
            {
                return 0;
            }
            return Convert.ToInt32(maxzoom);
        }

        #region Private

        /// <summary>
        /// 初始化 Init MBTiles数据库
        /// </summary>
        private static void InitDB()
        {
            // Every statement uses IF NOT EXISTS or INSERT OR IGNORE, so calling this on an
            // existing database keeps its tables and any metadata values already stored under
            // these names.
            string sql = "";
            /*这个表是非标准的MBTILES设计，只有 z/x/y 三个变量可以唯一确定地图切片文件，通用性更好*/
            sql = $@" CREATE TABLE IF NOT EXISTS tiles(
                    zoom_level integer NOT NULL,
	                tile_column integer NOT NULL,
	                tile_row integer NOT NULL,
	                tile_data blob,
	                primary key(zoom_level,tile_column,tile_row)
                    )";
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            // 这个表是矢量图磁帖规范(Vector Tiles)的MBTILES数据库必须的表，无索引
            sql = $@"create table if not exists metadata (
	                name text,
	                value text,
	                unique(name)
                    );";
            // unique(name) is what lets the INSERT OR IGNORE statements below skip a name that
            // already has a value.
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            // 写入作者信息
            sql = $@"insert or ignore into metadata (name,value) 
                    values('agent','Author:Sample Author;Email:author@mail.example');";
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            // 可多次插入同名项的表，无索引
            sql = $@"create table if not exists logs (
	                time integer,
	                operate text,
	                save_at text
                    );";
            // The logs table is created here but not written by this class.
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            /*必须有为vector类型*/
            sql = "insert or ignore into metadata(name,value) values('bounds','-180,-85.0511,180,85.0511')";//建立全球范围为null取值
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            sql = "insert or ignore into metadata(name,value) values('center','0,0,1')";
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            sql = "insert or ignore into metadata(name,value) values('description','Transparent For 3DTiles')";
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);

            sql = "insert or ignore into metadata(name,value) values('generator','Obj2Tiles')";
            SQLiteHelper.ExecuteNonQuery(CommandType.Text, sql);
        }

        #endregion
    }
}
