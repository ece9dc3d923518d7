/*
 * Hosts a DotSpatial map together with its legend, toolbars, status strip and a large set of menu
 * items inside one WinForms user control. The constructor first creates a WKT geometry reader and
 * an empty list of length-measuring functions, then builds the child controls and sets the map's
 * projection handling and default tool. Outside the designer it goes on to change process-wide
 * state: it turns off cross-thread control checks, may install its status strip as the default
 * progress handler, and publishes itself through a static composition export before the app
 * manager loads extensions. The host application supplies its behavior through public delegate
 * fields for login, membership, recharge, installation and database checks, and it listens to the
 * two events. The remaining fields hold the child controls and menu items built by
 * InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Controls.Header;
using DotSpatial.Data;
using VeldaVia.Client.Common;
using VeldaVia.IO;
using VeldaVia.IO.Base;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Taskbar;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using DotSpatial.Plugins.ShapeEditor;
using DotSpatial.Plugins.WebMap;

namespace VeldaVia.Controls
{
    public partial class MapControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Builds the control in a fixed order: helper objects first, then child controls, then map
        /// settings, and finally global setup and extension loading. Moving the map settings above
        /// InitializeComponent would dereference a null map, and loading extensions before Shell is
        /// assigned would compose them against a stale or null shell.
        /// </summary>
        public MapControl()
        {
            // One WKTReader is kept for the life of the control, so well-known-text strings can be
            // parsed into NetTopologySuite geometries without building a new reader for each call.
            reader = new WKTReader();
            // The collection is created here and starts empty, while the single
            // measureLengthFunction field stays null until something assigns it. Code that uses
            // the single field must therefore handle null, but it can iterate the list without a
            // null check.
            measureLengthFunctions = new List<MeasureLengthFunction>();
            // Creates map, appManager, spatialStatusStrip1, the legend and every menu item. Every
            // statement after this line depends on those fields being non-null.
            InitializeComponent();
            // ActionMode.Always tells the map to apply its projection rule for layers that have no
            // projection defined without asking the user each time.
            map.ProjectionModeDefine = ActionMode.Always;
            // Info is the starting tool, so clicks on the map identify features until the user
            // picks another mode such as pan or zoom.
            map.FunctionMode = FunctionMode.Info;
            // Inside the designer the control stops after layout and map settings. The static
            // switch, the shared progress handler, the Shell export and extension loading are not
            // touched while a form is being edited.
            if (DesignMode)
            {
                return;
            }
            // This is a static property, so setting it affects every control in the process and
            // not only this one. After this line, work done on other threads, such as
            // backgroundWorker1, raises no cross-thread exception when it touches a control.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            //Set default progress handler for application first before any extension loading.
            if (DataManager.DefaultDataManager.ProgressHandler == null && spatialStatusStrip1 != null)
            {
                // The status strip is installed only when no handler exists yet, so the first
                // MapControl created wins. For example, a second MapControl finds the handler
                // already set and leaves it pointing at the first control's strip, even after that
                // first control is gone.
                DataManager.DefaultDataManager.ProgressHandler = spatialStatusStrip1;
            }
            // The shared, exported Shell is replaced by this control every time a
            // MapControl is built.
            Shell = this;

            // The Export attribute makes the static Shell field available to composition under the
            // contract name "Shell" as a ContainerControl. Shell must therefore be assigned before
            // this call so that extensions importing that contract receive this control.
            appManager.LoadExtensions();

            // The result is read once per control instance and cached, so later changes to the
            // setting are not seen until a new MapControl is built.
            isVectorProvinceUse = ClientCommon.IsVectorProvinceUse();
        }

        #region 画图工具
        /// <summary>
        /// Stays null until code assigns it, because neither the constructor nor
        /// InitializeComponent sets it.
        /// </summary>
        private ShapeEditorPlugin _shapeEditorPlugin;
        private WebMapPlugin webMapPlugin;
        #endregion
        #region 变量
        /// <summary>
        /// The contract name and type must match the importer exactly: an import of "Shell" typed
        /// as a different class would not bind to this field. Because the field is static, every
        /// MapControl shares one value, which the constructor overwrites each time.
        /// </summary>
        [Export("Shell", typeof(ContainerControl))]
        private static ContainerControl Shell;
        private WKTReader reader;
        /// <summary>
        /// Defaults to false, and only code outside the constructor changes it.
        /// </summary>
        private bool isCountryLoad;
        /// <summary>
        /// Null until assigned, since the constructor never sets it.
        /// </summary>
        private Country china;
        /// <summary>
        /// Defaults to false, the same as isCountryLoad. The constructor sets neither flag.
        /// </summary>
        private bool isFavoritesLoad;
        /// <summary>
        /// Unlike measureLengthFunctions, this list is not created in the constructor, so it is
        /// null until assigned and callers must check for null before adding to it.
        /// </summary>
        private List<LayerIndex> layerIndices;
        private TreeNode _currentFavoritesNode;
        /// <summary>
        /// Null until a layer is assigned. Code that reads it has to handle the case where no such
        /// layer exists yet.
        /// </summary>
        private IMapFeatureLayer _areaLayer;
        /// <summary>
        /// This context menu is not one of the designer's menus (contextMenuStrip1, cmChina,
        /// cmExport, cmFavorites), so creating and disposing it is up to the code that assigns it.
        /// </summary>
        private ContextMenuStrip ms;
        private List<MeasureLengthFunction> measureLengthFunctions;
        private MeasureLengthFunction measureLengthFunction;
        /// <summary>
        /// Null until set, because Extent is a reference type and nothing here initializes it.
        /// </summary>
        private Extent _maxExtent;
        private bool _isMapTypeVisibility;
        private Action aj;

        /// <summary>
        /// Null until assigned. The constructor leaves it unset.
        /// </summary>
        private MapFunctionDrawExtent mapFunctionDrawExtent;
        private TreeNode _currentAreaNode;
        /// <summary>
        /// 标注图层
        /// </summary>
        private FeatureLayerCollection flc;

        /// <summary>
        /// Event is raised when the view extents for the map have changed.
        /// </summary>
        public event ViewExtentsChangedDelegate ViewExtentsChanged { add { ah += value; } remove { ah -= value; } }
        /// <summary>
        /// The ViewExtentsChanged accessors add handlers to and remove them from this delegate, so
        /// it is null while no handler is attached and must be checked before it is invoked.
        /// </summary>
        private ViewExtentsChangedDelegate ah;
        /// <summary>
        /// A plain field-like event. It is null while nobody subscribes, so whoever raises it must
        /// guard against null.
        /// </summary>
        public event EventHandler ChinaBoundaryLoad;
        /// <summary>
        /// A public delegate field rather than an event, so the host can replace it with a plain
        /// assignment and outside code can invoke it directly. It is null unless the host sets it.
        /// </summary>
        public Action<List<FeatureLayerCollection>, int> LoadVector;
        /// <summary>
        /// When several delegates are combined with += into one of these Func&lt;bool&gt; fields,
        /// invoking it runs all of them but returns only the last result. For example, if one
        /// returns true and a later one returns false, the result is false.
        /// </summary>
        public Func<bool> IsLogin;
        /// <summary>
        /// Null until the host assigns it, like the other hook fields. Calling it unassigned throws
        /// NullReferenceException.
        /// </summary>
        public Func<bool> IsValideVIP;
        public Func<bool> IsPermanentVIP;
        /// <summary>
        /// Each Func&lt;bool&gt; hook here is a public field, so a later plain assignment silently
        /// discards an earlier handler instead of adding to it.
        /// </summary>
        public Func<bool> ShowRechargeWin;
        public Func<bool> IsACEInstalled;
        /// <summary>
        /// Unlike the parameterless hooks, this one takes the FeatureLayerCollection that is to be
        /// saved and reports the outcome as a bool.
        /// </summary>
        public Func<FeatureLayerCollection, bool> SaveDatabase;

        #endregion
        #endregion

        #region 属性

        /// <summary>
        /// Holds the enum's zero value until assigned, because the constructor does not set it.
        /// </summary>
        private MapType mapType;
        private bool isVectorProvinceUse;

        /// <summary>
        /// Null until assigned. String operations on it need a null check first.
        /// </summary>
        private string _extension;
        #endregion

        #region 控件
        /// <summary>
        /// Holds the components created by InitializeComponent so that they can be disposed
        /// together with the control.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its LoadExtensions call at the end of the constructor runs only outside design mode, and
        /// it runs after the Shell export and the progress handler are in place.
        /// </summary>
        private DotSpatial.Controls.AppManager appManager;
        /// <summary>
        /// May become the process-wide default progress handler when this is the first MapControl
        /// built, so it can keep receiving progress messages after this control is closed.
        /// </summary>
        private DotSpatial.Controls.SpatialStatusStrip spatialStatusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Runs work off the UI thread. The constructor turns off cross-thread checks, so that work
        /// touching controls does not throw.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DotSpatial.Controls.SpatialDockManager spatialDockManager1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tbLegend;
        private DotSpatial.Controls.Legend legend1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnPan;
        private System.Windows.Forms.ToolStripButton btnZoomIn;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripButton btnFullExtent;
        private System.Windows.Forms.ToolStripButton btnPrevious;
        private System.Windows.Forms.ToolStripButton btnNext;
        private System.Windows.Forms.ToolStripButton btnSelect;
        private System.Windows.Forms.ToolStripButton btnUnSelect;
        private System.Windows.Forms.ToolStripButton btnAddLayer;
        private System.Windows.Forms.ToolStripButton btnInfo;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripButton btnRemoveLayer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private DotSpatial.Controls.SpatialHeaderControl spatialHeaderControl1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 地图切换ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 画图工具ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 地图操作ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 谷歌地图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 谷歌卫星图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 谷歌卫星混合图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 谷歌地形图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem 百度地图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 高德地图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 腾讯地图ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 标点ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 画线ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 画面ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 画矩形ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 画圆ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 读取KMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 读取ShapefileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 读取CADToolStripMenuItem;
        /// <summary>
        /// The only control field declared public, so outside code can reach the DotSpatial map
        /// directly, for example to add layers or change its function mode.
        /// </summary>
        public DotSpatial.Controls.Map map;
        private System.Windows.Forms.ToolStripMenuItem 坐标转换ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 西安80国家2000ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 国家2000火星ToolStripMenuItem;
        private System.Windows.Forms.Button buttonMapType;
        private System.Windows.Forms.CheckBox chkBaseMapVisibility;
        private System.Windows.Forms.TabPage tabArea;
        private System.Windows.Forms.TreeView advTreeChina;
        private DotSpatial.Controls.SpatialToolStripPanel spatialToolStripPanel1;
        private DotSpatial.Controls.SpatialToolStrip spatialToolStrip1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 保存行政边界ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存为SHPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存为MDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存为KMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存POIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 保存建筑轮廓ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip cmChina;
        private System.Windows.Forms.ToolStripMenuItem 生成目录ToolStripMenuItem;
        private System.Windows.Forms.Label lblTip;
        private System.Windows.Forms.ContextMenuStrip cmExport;
        private System.Windows.Forms.ToolStripMenuItem 导出SHPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出KMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出KMZToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出DWGToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出DXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出MDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出GeoJSONToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出GPXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出EXCELToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出EXCELWKTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出TXTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出CSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出DATToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出数据库ToolStripMenuItem;
        private System.Windows.Forms.TabPage tabFavorites;
        private System.Windows.Forms.TreeView tvFavorites;
        private System.Windows.Forms.ContextMenuStrip cmFavorites;
        private System.Windows.Forms.ToolStripMenuItem 加载到本地ToolStripMenuItem;
        /// <summary>
        /// The numeric suffix on this and the following export items only keeps the field names
        /// distinct from the unsuffixed items with the same caption, such as
        /// 导出KMZToolStripMenuItem.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 导出KMZToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出GeoJSONToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出DWGToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出DXFToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出GPXToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出EXCELToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出EXCELWKTToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出TXTToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出CSVToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出DATToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出数据库ToolStripMenuItem1;
        /// <summary>
        /// The first group of download items has no numeric suffix, and 下载GeoJsonToolStripMenuItem
        /// uses a different casing from the later 下载GeoJSONToolStripMenuItem fields, so a
        /// case-sensitive search for one spelling misses the other.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJsonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem;
        /// <summary>
        /// Two sample-data items sit next to each other here, 加载示例数据ToolStripMenuItem and
        /// 加载示例数据ToolStripMenuItem1. Each later group begins with one of these items and continues
        /// with fourteen download items, from SHP through 数据库.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem1;
        /// <summary>
        /// This field name spells KML with full-width letters, so it is a different identifier from
        /// the ASCII 下载KMLToolStripMenuItem. Because of it, the ASCII KML fields in the later
        /// groups carry a suffix one lower than their neighbours; for example,
        /// 下载SHPToolStripMenuItem2 is grouped with 下载KMLToolStripMenuItem1.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 下载ＫＭＬToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem1;
        /// <summary>
        /// These nine download items form one run with no numeric suffixes, and they are the only
        /// ones between the first two sample-data groups.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 下载道路路网ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载水路线ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载河流面ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载铁路线ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载土地利用面ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载交通设施点ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载交通设施面ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载交通运输点ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 下载交通运输面ToolStripMenuItem;
        /// <summary>
        /// Same layout as the group that starts with 加载示例数据ToolStripMenuItem1: the sample-data item
        /// is followed by SHP, KML, KMZ, GeoJSON, MDB, DWG, DXF, GPX, EXCEL, EXCELWKT, TXT, CSV,
        /// DAT and 数据库. Every field shares suffix 2 except KML, which has 1.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem2;
        /// <summary>
        /// Group suffix 3, with KML at 2. The layout matches the group above, so a change made to
        /// one group's items has to be repeated in each group.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem3;
        /// <summary>
        /// Group suffix 4, with KML at 3, in the same fourteen-item layout.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem4;
        /// <summary>
        /// Group suffix 5, with KML at 4.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem5;
        /// <summary>
        /// Group suffix 6, with KML at 5.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem6;
        /// <summary>
        /// Group suffix 7, with KML at 6.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem7;
        /// <summary>
        /// Group suffix 8, with KML at 7.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem8;
        /// <summary>
        /// Group suffix 9, with KML at 8.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem9;
        /// <summary>
        /// This is the last group, with suffix 10 and KML at 9. Adding another group means
        /// continuing with suffix 11 and KML at 10 to keep the pattern.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem 加载示例数据ToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载SHPToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载KMLToolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem 下载KMZToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载GeoJSONToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载MDBToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载DWGToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载DXFToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载GPXToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载EXCELWKTToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载TXTToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载CSVToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载DATToolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem 下载到数据库ToolStripMenuItem10;
        #endregion
    }
}
