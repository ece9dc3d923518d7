using System.Collections.Generic;
using GMap.NET;
using GMap.NET.MapProviders;

namespace GMapDownload
{
    /// <summary>
    /// 级别列表的一行：一个缩放级别的瓦片范围、数目与预计大小。
    /// </summary>
    public class DownloadLevelCfg
    {
        public bool IsChecked { get; set; }
        public int ZoomLevel { get; set; }
        public long ZoomLevelRow { get; set; }
        public long ZoomLevelCol { get; set; }
        public long PreCount { get; set; }
        /// <summary>
        /// Kept as display text, so it is never summed or compared as a number here.
        /// </summary>
        public string PreSize { get; set; }
        /// <summary>左上角瓦片</summary>
        public GPoint TopLeft { get; set; }
        /// <summary>右下角瓦片</summary>
        public GPoint RightBottom { get; set; }
        /// <summary>要下载的瓦片</summary>
        public List<GPoint> TileGPoints { get; set; }
    }

    /// <summary>
    /// 一张要下载的瓦片：行列号与级别。
    /// </summary>
    public class DownloadLevelTile
    {
        /// <summary>
        /// A tile's row and column only mean something at one zoom level, so the level is kept with
        /// the point.
        /// </summary>
        public DownloadLevelTile(GPoint tilePoint, int zoomLevel)
        {
            TilePoint = tilePoint;
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Both are set only in the constructor, so a tile cannot change once it is in a list.
        /// </summary>
        public GPoint TilePoint { get; private set; }
        public int ZoomLevel { get; private set; }
    }

    /// <summary>
    /// 瓦片下载的参数：地图源、下载范围与各级别的瓦片。
    /// </summary>
    public class TileDownloaderArgs
    {
        public GMapProvider MapProvider { get; set; }
        public RectLatLng DownloadArea { get; set; }
        /// <summary>
        /// One flat list for all levels; each entry carries its own zoom level.
        /// </summary>
        public List<DownloadLevelTile> DownloadTiles { get; set; }
    }
}
