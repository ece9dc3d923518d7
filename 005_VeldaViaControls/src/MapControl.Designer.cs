namespace VeldaVia.Controls
{
    partial class MapControl
    {
        /// <summary>
        /// 创建控件：工具栏、图层/行政区划/收藏选项卡、地图、状态栏和右键菜单，并连接各事件。
        /// 菜单文字即 GetExtension 所比较的文字；它不认得的格式，其菜单项不显示。
        /// 代码不使用的字段不创建，保持为 null：顶部菜单 menuStrip1 及其各项（地图切换、画图工具、地图操作、坐标转换），
        /// 隐藏的 spatialToolStrip1、spatialHeaderControl1，以及没有处理程序的隐藏菜单项（保存为MDB/KML、收藏菜单的导出项）。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.appManager = new DotSpatial.Controls.AppManager();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.map = new DotSpatial.Controls.Map();
            this.legend1 = new DotSpatial.Controls.Legend();
            this.spatialDockManager1 = new DotSpatial.Controls.SpatialDockManager();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tbLegend = new System.Windows.Forms.TabPage();
            this.tabArea = new System.Windows.Forms.TabPage();
            this.tabFavorites = new System.Windows.Forms.TabPage();
            this.advTreeChina = new System.Windows.Forms.TreeView();
            this.tvFavorites = new System.Windows.Forms.TreeView();
            this.lblTip = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonMapType = new System.Windows.Forms.Button();
            this.chkBaseMapVisibility = new System.Windows.Forms.CheckBox();
            this.spatialToolStripPanel1 = new DotSpatial.Controls.SpatialToolStripPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.spatialStatusStrip1 = new DotSpatial.Controls.SpatialStatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmChina = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmExport = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmFavorites = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.spatialDockManager1.Panel1.SuspendLayout();
            this.spatialDockManager1.Panel2.SuspendLayout();
            this.spatialDockManager1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // toolStrip1
            //
            this.btnPan = new System.Windows.Forms.ToolStripButton("平移", null, this.btnPan_Click);
            this.btnZoomIn = new System.Windows.Forms.ToolStripButton("放大", null, this.btnZoomIn_Click);
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton("缩小", null, this.btnZoomOut_Click);
            this.btnFullExtent = new System.Windows.Forms.ToolStripButton("全图", null, this.btnFullExtent_Click);
            this.btnPrevious = new System.Windows.Forms.ToolStripButton("上一视图", null, this.btnPrevious_Click);
            this.btnNext = new System.Windows.Forms.ToolStripButton("下一视图", null, this.btnNext_Click);
            this.btnSelect = new System.Windows.Forms.ToolStripButton("选择", null, this.btnSelect_Click);
            this.btnUnSelect = new System.Windows.Forms.ToolStripButton("清除选择", null, this.btnUnSelect_Click);
            this.btnInfo = new System.Windows.Forms.ToolStripButton("属性", null, this.btnInfo_Click);
            this.btnAddLayer = new System.Windows.Forms.ToolStripButton("添加图层", null, this.btnAddData_Click);
            this.btnRemoveLayer = new System.Windows.Forms.ToolStripButton("移除图层", null, this.btnRemoveLayer_Click);
            this.btnPrint = new System.Windows.Forms.ToolStripButton("打印", null, this.btnPrint_Click);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.btnPan,
                this.btnZoomIn,
                this.btnZoomOut,
                this.btnFullExtent,
                this.btnPrevious,
                this.btnNext,
                this.btnSelect,
                this.btnUnSelect,
                this.toolStripSeparator1,
                this.btnInfo,
                this.btnAddLayer,
                this.btnRemoveLayer,
                this.btnPrint});
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.spatialToolStripPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.spatialToolStripPanel1.Join(this.toolStrip1);
            //
            // cmExport: boundary export of the selected region
            //
            this.导出SHPToolStripMenuItem = MenuItem("行政区范围(SHP)", this.导出SHPToolStripMenuItem_Click);
            this.导出KMLToolStripMenuItem = MenuItem("行政区范围(Kml)", this.导出SHPToolStripMenuItem_Click);
            this.导出KMZToolStripMenuItem = MenuItem("行政区范围(Kmz)", this.导出SHPToolStripMenuItem_Click);
            this.导出DWGToolStripMenuItem = MenuItem("行政区范围(AutoCAD DWG格式)", this.导出SHPToolStripMenuItem_Click);
            this.导出DXFToolStripMenuItem = MenuItem("行政区范围(DXF)", this.导出SHPToolStripMenuItem_Click, false);
            this.导出MDBToolStripMenuItem = MenuItem("行政区范围(MDB)", this.导出SHPToolStripMenuItem_Click, false);
            this.导出GeoJSONToolStripMenuItem = MenuItem("行政区范围(GeoJSON)", this.导出SHPToolStripMenuItem_Click);
            this.导出GPXToolStripMenuItem = MenuItem("行政区范围(GPX)", this.导出SHPToolStripMenuItem_Click, false);
            this.导出EXCELToolStripMenuItem = MenuItem("行政区范围(Excel2007 WKT格式)", this.导出SHPToolStripMenuItem_Click);
            this.导出EXCELWKTToolStripMenuItem = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.导出SHPToolStripMenuItem_Click);
            this.导出TXTToolStripMenuItem = MenuItem("行政区范围(世界84坐标系Txt)", this.导出SHPToolStripMenuItem_Click);
            this.导出CSVToolStripMenuItem = MenuItem("行政区范围(CSV)", this.导出SHPToolStripMenuItem_Click, false);
            this.导出DATToolStripMenuItem = MenuItem("行政区范围(DAT)", this.导出SHPToolStripMenuItem_Click, false);
            this.导出数据库ToolStripMenuItem = MenuItem("行政区范围(写入数据库)", this.导出SHPToolStripMenuItem_Click);
            this.cmExport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.导出SHPToolStripMenuItem,
                this.导出KMLToolStripMenuItem,
                this.导出KMZToolStripMenuItem,
                this.导出DWGToolStripMenuItem,
                this.导出DXFToolStripMenuItem,
                this.导出MDBToolStripMenuItem,
                this.导出GeoJSONToolStripMenuItem,
                this.导出GPXToolStripMenuItem,
                this.导出EXCELToolStripMenuItem,
                this.导出EXCELWKTToolStripMenuItem,
                this.导出TXTToolStripMenuItem,
                this.导出CSVToolStripMenuItem,
                this.导出DATToolStripMenuItem,
                this.导出数据库ToolStripMenuItem});
            //
            // contextMenuStrip1: the region node menu: boundary export and data downloads
            //
            this.保存行政边界ToolStripMenuItem = MenuItem("保存行政边界");
            this.保存行政边界ToolStripMenuItem.DropDown = this.cmExport;
            this.保存为SHPToolStripMenuItem = MenuItem("保存为SHP", this.保存为SHPToolStripMenuItem_Click, false);
            this.加载示例数据ToolStripMenuItem = MenuItem("样张数据", this.保存POIToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem = MenuItem("行政区范围(SHP)", this.保存POIToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem = MenuItem("行政区范围(Kml)", this.保存POIToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem = MenuItem("行政区范围(Kmz)", this.保存POIToolStripMenuItem_Click);
            this.下载GeoJsonToolStripMenuItem = MenuItem("行政区范围(GeoJSON)", this.保存POIToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem = MenuItem("行政区范围(MDB)", this.保存POIToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem = MenuItem("行政区范围(AutoCAD DWG格式)", this.保存POIToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem = MenuItem("行政区范围(DXF)", this.保存POIToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem = MenuItem("行政区范围(GPX)", this.保存POIToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem = MenuItem("行政区范围(Excel2007 WKT格式)", this.保存POIToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.保存POIToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem = MenuItem("行政区范围(世界84坐标系Txt)", this.保存POIToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem = MenuItem("行政区范围(CSV)", this.保存POIToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem = MenuItem("行政区范围(DAT)", this.保存POIToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem = MenuItem("行政区范围(写入数据库)", this.保存POIToolStripMenuItem_Click);
            this.保存POIToolStripMenuItem = MenuItem("保存POI");
            this.保存POIToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem,
                this.下载SHPToolStripMenuItem,
                this.下载KMLToolStripMenuItem,
                this.下载KMZToolStripMenuItem,
                this.下载GeoJsonToolStripMenuItem,
                this.下载MDBToolStripMenuItem,
                this.下载DWGToolStripMenuItem,
                this.下载DXFToolStripMenuItem,
                this.下载GPXToolStripMenuItem,
                this.下载EXCELToolStripMenuItem,
                this.下载EXCELWKTToolStripMenuItem,
                this.下载TXTToolStripMenuItem,
                this.下载CSVToolStripMenuItem,
                this.下载DATToolStripMenuItem,
                this.下载到数据库ToolStripMenuItem});
            this.加载示例数据ToolStripMenuItem1 = MenuItem("样张数据", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem1 = MenuItem("行政区范围(SHP)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载ＫＭＬToolStripMenuItem = MenuItem("行政区范围(Kml)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem1 = MenuItem("行政区范围(Kmz)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem1 = MenuItem("行政区范围(GeoJSON)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem1 = MenuItem("行政区范围(MDB)", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem1 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem1 = MenuItem("行政区范围(DXF)", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem1 = MenuItem("行政区范围(GPX)", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem1 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem1 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem1 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem1 = MenuItem("行政区范围(CSV)", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem1 = MenuItem("行政区范围(DAT)", this.下载建筑轮廓ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem1 = MenuItem("行政区范围(写入数据库)", this.下载建筑轮廓ToolStripMenuItem_Click);
            this.保存建筑轮廓ToolStripMenuItem = MenuItem("保存建筑轮廓");
            this.保存建筑轮廓ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem1,
                this.下载SHPToolStripMenuItem1,
                this.下载ＫＭＬToolStripMenuItem,
                this.下载KMZToolStripMenuItem1,
                this.下载GeoJSONToolStripMenuItem1,
                this.下载MDBToolStripMenuItem1,
                this.下载DWGToolStripMenuItem1,
                this.下载DXFToolStripMenuItem1,
                this.下载GPXToolStripMenuItem1,
                this.下载EXCELToolStripMenuItem1,
                this.下载EXCELWKTToolStripMenuItem1,
                this.下载TXTToolStripMenuItem1,
                this.下载CSVToolStripMenuItem1,
                this.下载DATToolStripMenuItem1,
                this.下载到数据库ToolStripMenuItem1});
            this.加载示例数据ToolStripMenuItem2 = MenuItem("样张数据", this.下载道路ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem2 = MenuItem("行政区范围(SHP)", this.下载道路ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem1 = MenuItem("行政区范围(Kml)", this.下载道路ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem2 = MenuItem("行政区范围(Kmz)", this.下载道路ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem2 = MenuItem("行政区范围(GeoJSON)", this.下载道路ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem2 = MenuItem("行政区范围(MDB)", this.下载道路ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem2 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载道路ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem2 = MenuItem("行政区范围(DXF)", this.下载道路ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem2 = MenuItem("行政区范围(GPX)", this.下载道路ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem2 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载道路ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem2 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载道路ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem2 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载道路ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem2 = MenuItem("行政区范围(CSV)", this.下载道路ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem2 = MenuItem("行政区范围(DAT)", this.下载道路ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem2 = MenuItem("行政区范围(写入数据库)", this.下载道路ToolStripMenuItem_Click);
            this.下载道路路网ToolStripMenuItem = MenuItem("下载道路路网");
            this.下载道路路网ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem2,
                this.下载SHPToolStripMenuItem2,
                this.下载KMLToolStripMenuItem1,
                this.下载KMZToolStripMenuItem2,
                this.下载GeoJSONToolStripMenuItem2,
                this.下载MDBToolStripMenuItem2,
                this.下载DWGToolStripMenuItem2,
                this.下载DXFToolStripMenuItem2,
                this.下载GPXToolStripMenuItem2,
                this.下载EXCELToolStripMenuItem2,
                this.下载EXCELWKTToolStripMenuItem2,
                this.下载TXTToolStripMenuItem2,
                this.下载CSVToolStripMenuItem2,
                this.下载DATToolStripMenuItem2,
                this.下载到数据库ToolStripMenuItem2});
            this.加载示例数据ToolStripMenuItem3 = MenuItem("样张数据", this.下载水路ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem3 = MenuItem("行政区范围(SHP)", this.下载水路ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem2 = MenuItem("行政区范围(Kml)", this.下载水路ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem3 = MenuItem("行政区范围(Kmz)", this.下载水路ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem3 = MenuItem("行政区范围(GeoJSON)", this.下载水路ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem3 = MenuItem("行政区范围(MDB)", this.下载水路ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem3 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载水路ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem3 = MenuItem("行政区范围(DXF)", this.下载水路ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem3 = MenuItem("行政区范围(GPX)", this.下载水路ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem3 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载水路ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem3 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载水路ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem3 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载水路ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem3 = MenuItem("行政区范围(CSV)", this.下载水路ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem3 = MenuItem("行政区范围(DAT)", this.下载水路ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem3 = MenuItem("行政区范围(写入数据库)", this.下载水路ToolStripMenuItem_Click);
            this.下载水路线ToolStripMenuItem = MenuItem("下载水路线");
            this.下载水路线ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem3,
                this.下载SHPToolStripMenuItem3,
                this.下载KMLToolStripMenuItem2,
                this.下载KMZToolStripMenuItem3,
                this.下载GeoJSONToolStripMenuItem3,
                this.下载MDBToolStripMenuItem3,
                this.下载DWGToolStripMenuItem3,
                this.下载DXFToolStripMenuItem3,
                this.下载GPXToolStripMenuItem3,
                this.下载EXCELToolStripMenuItem3,
                this.下载EXCELWKTToolStripMenuItem3,
                this.下载TXTToolStripMenuItem3,
                this.下载CSVToolStripMenuItem3,
                this.下载DATToolStripMenuItem3,
                this.下载到数据库ToolStripMenuItem3});
            this.加载示例数据ToolStripMenuItem4 = MenuItem("样张数据", this.下载河流ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem4 = MenuItem("行政区范围(SHP)", this.下载河流ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem3 = MenuItem("行政区范围(Kml)", this.下载河流ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem4 = MenuItem("行政区范围(Kmz)", this.下载河流ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem4 = MenuItem("行政区范围(GeoJSON)", this.下载河流ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem4 = MenuItem("行政区范围(MDB)", this.下载河流ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem4 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载河流ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem4 = MenuItem("行政区范围(DXF)", this.下载河流ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem4 = MenuItem("行政区范围(GPX)", this.下载河流ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem4 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载河流ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem4 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载河流ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem4 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载河流ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem4 = MenuItem("行政区范围(CSV)", this.下载河流ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem4 = MenuItem("行政区范围(DAT)", this.下载河流ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem4 = MenuItem("行政区范围(写入数据库)", this.下载河流ToolStripMenuItem_Click);
            this.下载河流面ToolStripMenuItem = MenuItem("下载河流面");
            this.下载河流面ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem4,
                this.下载SHPToolStripMenuItem4,
                this.下载KMLToolStripMenuItem3,
                this.下载KMZToolStripMenuItem4,
                this.下载GeoJSONToolStripMenuItem4,
                this.下载MDBToolStripMenuItem4,
                this.下载DWGToolStripMenuItem4,
                this.下载DXFToolStripMenuItem4,
                this.下载GPXToolStripMenuItem4,
                this.下载EXCELToolStripMenuItem4,
                this.下载EXCELWKTToolStripMenuItem4,
                this.下载TXTToolStripMenuItem4,
                this.下载CSVToolStripMenuItem4,
                this.下载DATToolStripMenuItem4,
                this.下载到数据库ToolStripMenuItem4});
            this.加载示例数据ToolStripMenuItem5 = MenuItem("样张数据", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem5 = MenuItem("行政区范围(SHP)", this.下载铁路ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem4 = MenuItem("行政区范围(Kml)", this.下载铁路ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem5 = MenuItem("行政区范围(Kmz)", this.下载铁路ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem5 = MenuItem("行政区范围(GeoJSON)", this.下载铁路ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem5 = MenuItem("行政区范围(MDB)", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem5 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载铁路ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem5 = MenuItem("行政区范围(DXF)", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem5 = MenuItem("行政区范围(GPX)", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem5 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载铁路ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem5 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载铁路ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem5 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载铁路ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem5 = MenuItem("行政区范围(CSV)", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem5 = MenuItem("行政区范围(DAT)", this.下载铁路ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem5 = MenuItem("行政区范围(写入数据库)", this.下载铁路ToolStripMenuItem_Click);
            this.下载铁路线ToolStripMenuItem = MenuItem("下载铁路线");
            this.下载铁路线ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem5,
                this.下载SHPToolStripMenuItem5,
                this.下载KMLToolStripMenuItem4,
                this.下载KMZToolStripMenuItem5,
                this.下载GeoJSONToolStripMenuItem5,
                this.下载MDBToolStripMenuItem5,
                this.下载DWGToolStripMenuItem5,
                this.下载DXFToolStripMenuItem5,
                this.下载GPXToolStripMenuItem5,
                this.下载EXCELToolStripMenuItem5,
                this.下载EXCELWKTToolStripMenuItem5,
                this.下载TXTToolStripMenuItem5,
                this.下载CSVToolStripMenuItem5,
                this.下载DATToolStripMenuItem5,
                this.下载到数据库ToolStripMenuItem5});
            this.加载示例数据ToolStripMenuItem6 = MenuItem("样张数据", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem6 = MenuItem("行政区范围(SHP)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem5 = MenuItem("行政区范围(Kml)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem6 = MenuItem("行政区范围(Kmz)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem6 = MenuItem("行政区范围(GeoJSON)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem6 = MenuItem("行政区范围(MDB)", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem6 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem6 = MenuItem("行政区范围(DXF)", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem6 = MenuItem("行政区范围(GPX)", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem6 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem6 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem6 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem6 = MenuItem("行政区范围(CSV)", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem6 = MenuItem("行政区范围(DAT)", this.下载土地利用ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem6 = MenuItem("行政区范围(写入数据库)", this.下载土地利用ToolStripMenuItem_Click);
            this.下载土地利用面ToolStripMenuItem = MenuItem("下载土地利用面");
            this.下载土地利用面ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem6,
                this.下载SHPToolStripMenuItem6,
                this.下载KMLToolStripMenuItem5,
                this.下载KMZToolStripMenuItem6,
                this.下载GeoJSONToolStripMenuItem6,
                this.下载MDBToolStripMenuItem6,
                this.下载DWGToolStripMenuItem6,
                this.下载DXFToolStripMenuItem6,
                this.下载GPXToolStripMenuItem6,
                this.下载EXCELToolStripMenuItem6,
                this.下载EXCELWKTToolStripMenuItem6,
                this.下载TXTToolStripMenuItem6,
                this.下载CSVToolStripMenuItem6,
                this.下载DATToolStripMenuItem6,
                this.下载到数据库ToolStripMenuItem6});
            this.加载示例数据ToolStripMenuItem7 = MenuItem("样张数据", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem7 = MenuItem("行政区范围(SHP)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem6 = MenuItem("行政区范围(Kml)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem7 = MenuItem("行政区范围(Kmz)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem7 = MenuItem("行政区范围(GeoJSON)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem7 = MenuItem("行政区范围(MDB)", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem7 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem7 = MenuItem("行政区范围(DXF)", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem7 = MenuItem("行政区范围(GPX)", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem7 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem7 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem7 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem7 = MenuItem("行政区范围(CSV)", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem7 = MenuItem("行政区范围(DAT)", this.下载交通设施点ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem7 = MenuItem("行政区范围(写入数据库)", this.下载交通设施点ToolStripMenuItem_Click);
            this.下载交通设施点ToolStripMenuItem = MenuItem("下载交通设施点");
            this.下载交通设施点ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem7,
                this.下载SHPToolStripMenuItem7,
                this.下载KMLToolStripMenuItem6,
                this.下载KMZToolStripMenuItem7,
                this.下载GeoJSONToolStripMenuItem7,
                this.下载MDBToolStripMenuItem7,
                this.下载DWGToolStripMenuItem7,
                this.下载DXFToolStripMenuItem7,
                this.下载GPXToolStripMenuItem7,
                this.下载EXCELToolStripMenuItem7,
                this.下载EXCELWKTToolStripMenuItem7,
                this.下载TXTToolStripMenuItem7,
                this.下载CSVToolStripMenuItem7,
                this.下载DATToolStripMenuItem7,
                this.下载到数据库ToolStripMenuItem7});
            this.加载示例数据ToolStripMenuItem8 = MenuItem("样张数据", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem8 = MenuItem("行政区范围(SHP)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem7 = MenuItem("行政区范围(Kml)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem8 = MenuItem("行政区范围(Kmz)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem8 = MenuItem("行政区范围(GeoJSON)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem8 = MenuItem("行政区范围(MDB)", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem8 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem8 = MenuItem("行政区范围(DXF)", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem8 = MenuItem("行政区范围(GPX)", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem8 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem8 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem8 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem8 = MenuItem("行政区范围(CSV)", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem8 = MenuItem("行政区范围(DAT)", this.下载交通设施面ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem8 = MenuItem("行政区范围(写入数据库)", this.下载交通设施面ToolStripMenuItem_Click);
            this.下载交通设施面ToolStripMenuItem = MenuItem("下载交通设施面");
            this.下载交通设施面ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem8,
                this.下载SHPToolStripMenuItem8,
                this.下载KMLToolStripMenuItem7,
                this.下载KMZToolStripMenuItem8,
                this.下载GeoJSONToolStripMenuItem8,
                this.下载MDBToolStripMenuItem8,
                this.下载DWGToolStripMenuItem8,
                this.下载DXFToolStripMenuItem8,
                this.下载GPXToolStripMenuItem8,
                this.下载EXCELToolStripMenuItem8,
                this.下载EXCELWKTToolStripMenuItem8,
                this.下载TXTToolStripMenuItem8,
                this.下载CSVToolStripMenuItem8,
                this.下载DATToolStripMenuItem8,
                this.下载到数据库ToolStripMenuItem8});
            this.加载示例数据ToolStripMenuItem9 = MenuItem("样张数据", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem9 = MenuItem("行政区范围(SHP)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem8 = MenuItem("行政区范围(Kml)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem9 = MenuItem("行政区范围(Kmz)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem9 = MenuItem("行政区范围(GeoJSON)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem9 = MenuItem("行政区范围(MDB)", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem9 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem9 = MenuItem("行政区范围(DXF)", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem9 = MenuItem("行政区范围(GPX)", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem9 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem9 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem9 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem9 = MenuItem("行政区范围(CSV)", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem9 = MenuItem("行政区范围(DAT)", this.下载交通运输点ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem9 = MenuItem("行政区范围(写入数据库)", this.下载交通运输点ToolStripMenuItem_Click);
            this.下载交通运输点ToolStripMenuItem = MenuItem("下载交通运输点");
            this.下载交通运输点ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem9,
                this.下载SHPToolStripMenuItem9,
                this.下载KMLToolStripMenuItem8,
                this.下载KMZToolStripMenuItem9,
                this.下载GeoJSONToolStripMenuItem9,
                this.下载MDBToolStripMenuItem9,
                this.下载DWGToolStripMenuItem9,
                this.下载DXFToolStripMenuItem9,
                this.下载GPXToolStripMenuItem9,
                this.下载EXCELToolStripMenuItem9,
                this.下载EXCELWKTToolStripMenuItem9,
                this.下载TXTToolStripMenuItem9,
                this.下载CSVToolStripMenuItem9,
                this.下载DATToolStripMenuItem9,
                this.下载到数据库ToolStripMenuItem9});
            this.加载示例数据ToolStripMenuItem10 = MenuItem("样张数据", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载SHPToolStripMenuItem10 = MenuItem("行政区范围(SHP)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载KMLToolStripMenuItem9 = MenuItem("行政区范围(Kml)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载KMZToolStripMenuItem10 = MenuItem("行政区范围(Kmz)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载GeoJSONToolStripMenuItem10 = MenuItem("行政区范围(GeoJSON)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载MDBToolStripMenuItem10 = MenuItem("行政区范围(MDB)", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载DWGToolStripMenuItem10 = MenuItem("行政区范围(AutoCAD DWG格式)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载DXFToolStripMenuItem10 = MenuItem("行政区范围(DXF)", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载GPXToolStripMenuItem10 = MenuItem("行政区范围(GPX)", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载EXCELToolStripMenuItem10 = MenuItem("行政区范围(Excel2007 WKT格式)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载EXCELWKTToolStripMenuItem10 = MenuItem("行政区范围(Excel97-2003 WKT格式)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载TXTToolStripMenuItem10 = MenuItem("行政区范围(世界84坐标系Txt)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载CSVToolStripMenuItem10 = MenuItem("行政区范围(CSV)", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载DATToolStripMenuItem10 = MenuItem("行政区范围(DAT)", this.下载交通运输面ToolStripMenuItem_Click, false);
            this.下载到数据库ToolStripMenuItem10 = MenuItem("行政区范围(写入数据库)", this.下载交通运输面ToolStripMenuItem_Click);
            this.下载交通运输面ToolStripMenuItem = MenuItem("下载交通运输面");
            this.下载交通运输面ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.加载示例数据ToolStripMenuItem10,
                this.下载SHPToolStripMenuItem10,
                this.下载KMLToolStripMenuItem9,
                this.下载KMZToolStripMenuItem10,
                this.下载GeoJSONToolStripMenuItem10,
                this.下载MDBToolStripMenuItem10,
                this.下载DWGToolStripMenuItem10,
                this.下载DXFToolStripMenuItem10,
                this.下载GPXToolStripMenuItem10,
                this.下载EXCELToolStripMenuItem10,
                this.下载EXCELWKTToolStripMenuItem10,
                this.下载TXTToolStripMenuItem10,
                this.下载CSVToolStripMenuItem10,
                this.下载DATToolStripMenuItem10,
                this.下载到数据库ToolStripMenuItem10});
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.保存行政边界ToolStripMenuItem,
                this.保存为SHPToolStripMenuItem,
                this.保存POIToolStripMenuItem,
                this.保存建筑轮廓ToolStripMenuItem,
                this.下载道路路网ToolStripMenuItem,
                this.下载水路线ToolStripMenuItem,
                this.下载河流面ToolStripMenuItem,
                this.下载铁路线ToolStripMenuItem,
                this.下载土地利用面ToolStripMenuItem,
                this.下载交通设施点ToolStripMenuItem,
                this.下载交通设施面ToolStripMenuItem,
                this.下载交通运输点ToolStripMenuItem,
                this.下载交通运输面ToolStripMenuItem});
            //
            // cmChina: the tree's own menu (the country node)
            //
            this.生成目录ToolStripMenuItem = MenuItem("生成目录", this.生成目录ToolStripMenuItem_Click);
            this.cmChina.Items.Add(this.生成目录ToolStripMenuItem);
            //
            // cmFavorites
            //
            this.加载到本地ToolStripMenuItem = MenuItem("加载到本地", this.加载到本地ToolStripMenuItem_Click);
            this.cmFavorites.Items.Add(this.加载到本地ToolStripMenuItem);
            //
            // legend1, tabControl1
            //
            this.legend1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbLegend.Text = "图层";
            this.tbLegend.Controls.Add(this.legend1);
            this.advTreeChina.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advTreeChina.ContextMenuStrip = this.cmChina;
            this.advTreeChina.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.advTreeChina_BeforeExpand);
            this.advTreeChina.MouseDown += new System.Windows.Forms.MouseEventHandler(this.advTreeChina_MouseDown);
            this.lblTip.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTip.Text = "正在加载行政区划，请稍候...";
            this.lblTip.Visible = false;
            this.tabArea.Text = "行政区划";
            this.tabArea.Controls.Add(this.advTreeChina);
            this.tabArea.Controls.Add(this.lblTip);
            this.tvFavorites.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFavorites.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFavorites_MouseDown);
            this.tabFavorites.Text = "收藏";
            this.tabFavorites.Controls.Add(this.tvFavorites);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Controls.Add(this.tbLegend);
            this.tabControl1.Controls.Add(this.tabArea);
            this.tabControl1.Controls.Add(this.tabFavorites);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            //
            // map, panel1
            //
            this.map.Dock = System.Windows.Forms.DockStyle.Fill;
            this.map.Legend = this.legend1;
            this.map.ViewExtentsChanged += new System.EventHandler<DotSpatial.Data.ExtentArgs>(this.map_ViewExtentsChanged);
            this.appManager.Map = this.map;
            this.buttonMapType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonMapType.Size = new System.Drawing.Size(48, 48);
            this.chkBaseMapVisibility.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chkBaseMapVisibility.AutoSize = true;
            this.chkBaseMapVisibility.Checked = true;
            this.chkBaseMapVisibility.Text = "底图";
            this.chkBaseMapVisibility.CheckedChanged += new System.EventHandler(this.chkBaseMapVisibility_CheckedChanged);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Controls.Add(this.buttonMapType);
            this.panel1.Controls.Add(this.chkBaseMapVisibility);
            this.panel1.Controls.Add(this.map);
            this.panel1.Layout += (sender, e) =>
            {
                this.buttonMapType.Location = new System.Drawing.Point(this.panel1.Width - 56, 8);
                this.chkBaseMapVisibility.Location = new System.Drawing.Point(this.panel1.Width - 56, 60);
            };
            //
            // spatialDockManager1
            //
            this.spatialDockManager1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spatialDockManager1.Panel1.Controls.Add(this.tabControl1);
            this.spatialDockManager1.Panel2.Controls.Add(this.panel1);
            this.spatialDockManager1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.spatialDockManager1.Size = new System.Drawing.Size(900, 530);
            this.spatialDockManager1.SplitterDistance = 220;
            //
            // spatialStatusStrip1
            //
            this.toolStripStatusLabel1.Text = "就绪";
            this.toolStripStatusLabel3.Spring = true;
            this.spatialStatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabel1,
                this.toolStripProgressBar1,
                this.toolStripStatusLabel3});
            //
            // backgroundWorker1
            //
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            //
            // MapControl
            //
            this.Controls.Add(this.spatialDockManager1);
            this.Controls.Add(this.spatialToolStripPanel1);
            this.Controls.Add(this.spatialStatusStrip1);
            this.Name = "MapControl";
            this.Size = new System.Drawing.Size(900, 600);
            this.Load += new System.EventHandler(this.MapControl_Load);
            this.spatialDockManager1.Panel1.ResumeLayout(false);
            this.spatialDockManager1.Panel2.ResumeLayout(false);
            this.spatialDockManager1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static System.Windows.Forms.ToolStripMenuItem MenuItem(string text, System.EventHandler click = null, bool visible = true)
        {
            var item = new System.Windows.Forms.ToolStripMenuItem(text, null, click);
            item.Visible = visible;
            return item;
        }
    }
}
