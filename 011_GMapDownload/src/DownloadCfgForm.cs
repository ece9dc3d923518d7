/*
 * A dialog that sets up a map download for one rectangle and one map provider. The constructor
 * copies the area and provider into tileDownloaderArgs, fills the corner text boxes and starts a
 * background worker. ShowDialog(DownloadType) then selects the matching tab, pre-checks the chosen
 * vector layer and applies the saved settings and the AutoCAD and VIP limits before the form is
 * shown modally. Later tab changes write DownloadType back, so that field always follows the
 * visible tab. The public properties pass output paths and coordinate-system choices straight
 * through to the controls that hold them, so callers read the user's input from those controls.
 */
using VeldaVia;
using VeldaVia.Client.Common;
using VeldaVia.IO.Format;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GMapDownload
{
    public partial class DownloadCfgForm : Form
    {
        /// <summary>
        /// In a static field initializer GetCurrentMethod returns the type's static constructor, so
        /// DeclaringType is DownloadCfgForm and the logger is named after this form.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The download rectangle and provider are set once in the constructor, before InitUI reads
        /// the rectangle's corners.
        /// </summary>
        private RectLatLng rectLatLng;
        private GMapProvider mapProvider;
        List<DownloadLevelCfg> downloadLevelCfgs = new List<DownloadLevelCfg>();
        /// <summary>
        /// Shared argument object: the constructor fills MapProvider and DownloadArea from the same
        /// values it stores in rectLatLng and mapProvider.
        /// </summary>
        TileDownloaderArgs tileDownloaderArgs = new TileDownloaderArgs();

        /// <summary>
        /// 输出的栅格格式列表
        /// </summary>
        private List<FileFormatModel>  _outputFormats=null;

        /// <summary>
        /// The nullable bounds and flags stay null until some code assigns them, so a null value
        /// means "not set" rather than zero or false.
        /// </summary>
        private double? LeftLongitude;
        private double? TopLatitude;
        private bool? IncludeBoundary;
        private double? RightLongitude;
        private double? BottomLatitude;
        private bool? IsSubdivided;
       
        List<int> zoomLevels = new List<int>();

        private bool isFromAutoCad;
        private bool _isValideVIP;
        private bool isPermanentVip;
        private object lastArgs;
        private bool isBusy;

        /// <summary>
        /// The field starts at 18; its use is not shown here.
        /// </summary>
        int memberMaxZoomLevel = 18;

        private bool isVectorProvinceUse = false;

        /// <summary>
        ///  下载地图规则的类型
        /// </summary>
        public DownloadType DownloadType;

        private List<Province> provinces;
        private List<City> cities;
        private List<Piecearea> pieceareas;
        private List<Town> towns;

        public DownloadCfgForm(RectLatLng rectLatLng,GMapProvider mapProvider)
        {
            // This call runs before InitializeComponent, so it happens before any control of the
            // form exists.
            ValideAssembly.ValideCallingAssembly();

            InitializeComponent();

            // The annotation-only option is shown only when the provider has more than one
            // overlay, for example a base layer plus a label layer.
            if(mapProvider.Overlays.Length>1)
            {
                this.chkOnlyDownloadAnnotation.Visible = true;
            }
            {
                // The braces here open a plain block, not an else branch, so these statements run
                // for every provider whatever its overlay count.
                this.rectLatLng = rectLatLng;
                this.mapProvider = mapProvider;

                tileDownloaderArgs.MapProvider = mapProvider;
                tileDownloaderArgs.DownloadArea = rectLatLng;
                // InitUI must come after rectLatLng is assigned, because it formats that
                // rectangle's corners into the text boxes.
                this.InitUI();

                // The worker starts while the form is still being constructed. Its DoWork handler
                // runs on a thread-pool thread, and the completion handler can fire before or
                // after the dialog appears.
                BackgroundWorker bkWorker = new BackgroundWorker();
                bkWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                bkWorker.WorkerReportsProgress = true;
                bkWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                bkWorker.RunWorkerAsync();

                // Both flags are read once per form instance, and the recharge flag is stored in
                // the shared AppContext rather than on the form.
                AppContext.IsRecharge = ClientCommon.IsRecharge();
                this.isVectorProvinceUse = ClientCommon.IsVectorProvinceUse();
            }
        }

        /// <summary>
        /// 显示模态对话框
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog(DownloadType downloadType)
        {
            // The type is stored first because the switches below and the tab handler both work
            // from DownloadType.
            this.DownloadType = downloadType;
            // Tab indexes used here: 1 region, 2 building, 3 POI, 4 DEM, 5 model, 6 road, 7 other
            // vectors. Raster sets no index, so it stays on whatever tab is current, tab 0 by
            // default. Nine vector kinds share tab 7.
            switch (downloadType)
            {
                case DownloadType.Raster:
                    this.chkMapBrowse.Visible = false;
                    break;
                case DownloadType.Region:
                    this.tabControl1.SelectedIndex = 1;
                    this.chkMapBrowse.Visible = true;
                    break;
                case DownloadType.Building:
                    this.tabControl1.SelectedIndex = 2;
                    this.chkMapBrowse.Visible = true;
                    break;
                case DownloadType.POI:
                    this.tabControl1.SelectedIndex = 3;
                    this.chkMapBrowse.Visible = true;
                    break;
                case DownloadType.DEM:
                    this.chkMapBrowse.Visible = false;
                    this.tabControl1.SelectedIndex = 4;
                    break;
                case DownloadType.Model:
                    this.chkMapBrowse.Visible = true;
                    this.tabControl1.SelectedIndex = 5;
                    break;
                case DownloadType.Road:
                    this.tabControl1.SelectedIndex = 6;
                    this.chkMapBrowse.Visible = true;
                    break;
                case GMapDownload.DownloadType.Waterway:
                case GMapDownload.DownloadType.Water:
                case GMapDownload.DownloadType.Railway:
                case GMapDownload.DownloadType.Landuse:
                case GMapDownload.DownloadType.TrafficPoint:
                case GMapDownload.DownloadType.TrafficPolygon:
                case GMapDownload.DownloadType.TransportPoint:
                case GMapDownload.DownloadType.TransportPolygon:
                case DownloadType.OtherVector:
                    this.tabControl1.SelectedIndex = 7;
                    this.chkMapBrowse.Visible = true;
                    break;
            }
            // This second switch only pre-checks the layer box for the eight specific vector
            // kinds. For example, Railway lands on tab 7 with chkRailway ticked. Other types leave
            // every layer box as it is.
            switch (downloadType)
            {
                case DownloadType.Waterway:
                    this.chkWaterway.Checked = true;
                    break;
                case DownloadType.Water:
                    this.chkWater.Checked = true;
                    break;
                case DownloadType.Railway:
                    this.chkRailway.Checked = true;
                    break;
                case DownloadType.Landuse:
                    this.chkLanduse.Checked = true;
                    break;
                case DownloadType.TrafficPoint:
                    this.chkTrafficPoint.Checked = true;
                    break;
                case DownloadType.TrafficPolygon:
                    this.chkTrafficPolygon.Checked = true;
                    break;
                case DownloadType.TransportPoint:
                    this.chkTransportPoint.Checked = true;
                    break;
                case DownloadType.TransportPolygon:
                    this.chkTransportPolygon.Checked = true;
                    break;
            }
            // The open-folder and map-browse options come from persisted user settings, so they
            // reflect the last saved choice rather than the designer defaults.
            this.IsOpenFolder = Properties.Settings.Default.IsOpenFolder;
            this.IsMapBrowse = Properties.Settings.Default.IsMapBrowse;

            // For DEM only the province combo stays visible. Building, POI, road and other-vector
            // downloads hide just the town level, and the model region hides town only on
            // ucRegionBuildingModel.
            this.ucRegionDEM.cbCity.Visible = false;
            this.ucRegionDEM.cbPiecearea.Visible = false;
            this.ucRegionDEM.cbTown.Visible = false;

            this.ucRegionBuildingModel.cbTown.Visible = false;

            this.ucBuildingDownloadCfg.ucRegion.cbTown.Visible = false;
            this.ucPOIDownloadCfg.ucRegion.cbTown.Visible = false;
            // The region handlers are called directly with null sender and args to refresh each
            // tab for its current selection. Any such handler therefore must not read sender or e.
            ucBuildingDownloadCfg_Piecearea_SelectedIndexChanged(null, null);
            ucPOIDownloadCfg_Piecearea_SelectedIndexChanged(null, null);

            ucRegionDEM_Province_SelectedIndexChanged(null, null);

            this.ucRegionModel_Piecearea_SelectedIndexChanged(null, null);

            this.ucRoadDownloadCfg.ucRegion.cbTown.Visible = false;
            this.ucRoadDownloadCfg_Piecearea_SelectedIndexChanged(null, null);

            this.ucOtherVectorDownloadCfg.ucRegion.cbTown.Visible = false;

            // This runs after the settings load, so for VIP users the sample-data boxes end up
            // hidden regardless of earlier state.
            this.HideSampleData();

            //来自AutoCAD 
            if (this.IsFromAutoCAD)
            {
                // When opened from AutoCAD, the folder-open, map-browse, auto-close-app and
                // auto-close-windows options are forced to fixed values. Three of them are also
                // hidden, so the user cannot change them.
                this.chkOpenFolder.Checked = false;
                this.chkMapBrowse.Checked = false;
                this.chkMapBrowse.Visible = false;
                this.chkAutoCloseApp.Checked = true;
                this.chkAutoCloseApp.Visible = false;
                this.chkAutoCloseWindows.Checked = false;
                this.chkAutoCloseWindows.Visible = false;

                // For a VIP user in the AutoCAD case, cutting is forced on and its box is
                // disabled. A non-VIP user keeps whatever chkIsCut already holds.
                if (this.IsValideVIP)
                {
                    this.chkIsCut.Checked = true;
                    this.chkIsCut.Enabled = false;
                }

               

            }

            // All setup above must finish before this call, because base.ShowDialog blocks until
            // the dialog closes.
            return base.ShowDialog();

        }

        /// <summary>
        /// Maps the selected tab index back to DownloadType and refreshes that tab's region state.
        /// Selecting tab 7 always yields OtherVector, so a specific type such as Water chosen in
        /// ShowDialog is replaced once this handler runs. Indexes outside 0–7 leave DownloadType
        /// unchanged.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this.tabControl1.SelectedIndex)
            {
                // The raster tab has no region controls to refresh, so it only hides the
                // map-browse option.
                case 0:
                    this.DownloadType = DownloadType.Raster;
                    this.chkMapBrowse.Visible = false;
                    break;
                case 1:
                    this.DownloadType = DownloadType.Region;
                    this.chkMapBrowse.Visible = true;
                    break;
                case 2:
                    this.DownloadType = DownloadType.Building;
                    this.chkMapBrowse.Visible = true;
                    ucBuildingDownloadCfg_Piecearea_SelectedIndexChanged(null, null);
                    break;
                case 3:
                    this.DownloadType = DownloadType.POI;
                    this.chkMapBrowse.Visible = true;
                    ucPOIDownloadCfg_Piecearea_SelectedIndexChanged(null, null);
                    break;
                case 4:
                    this.DownloadType = DownloadType.DEM;
                    // DEM hides map-browse like raster, and then refreshes its province-only
                    // region selector.
                    this.chkMapBrowse.Visible = false;
                    this.ucRegionDEM_Province_SelectedIndexChanged(null, null);
                    break;
                case 5:
                    this.DownloadType = DownloadType.Model;
                    this.chkMapBrowse.Visible = true;
                    this.ucRegionModel_Piecearea_SelectedIndexChanged(null, null);
                    break;
                case 6:
                    this.DownloadType = DownloadType.Road;
                    this.chkMapBrowse.Visible = true;
                    this.ucRoadDownloadCfg_Piecearea_SelectedIndexChanged(null, null);
                    break;
                case 7:
                    this.DownloadType = DownloadType.OtherVector;
                    this.chkMapBrowse.Visible = true;
                    this.ucOtherVectorDownloadCfg_Piecearea_SelectedIndexChanged(null, null);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// The path and name properties read and write the text boxes or the user controls'
        /// FolderPath without any checks, so they can return empty or invalid paths.
        /// </summary>
        public string TaskName
        {
            get
            {
                return this.txtTaskName.Text;
            }
            set
            {
                this.txtTaskName.Text = value;
            }
        }

     

        public string TilePath
        {
            get
            {
                return this.txtTilePath.Text;
            }
            set
            {
                this.txtTilePath.Text = value;
            }
        }

        public string RegionPath
        {
            get
            {
                return this.txtRegionPath.Text;
            }
            set
            {
                this.txtRegionPath.Text = value;
            }
        }

        public string DEMPath
        {
            get
            {
                return this.txtDEMPath.Text;
            }
            set
            {
                this.txtDEMPath.Text = value;
            }
        }

        /// <summary>
        /// The building, POI, road and other-vector paths live inside their UCVectorDownloadCfg
        /// controls, not in text boxes on this form.
        /// </summary>
        public string BuildingPath
        {
            get
            {
                return this.ucBuildingDownloadCfg.FolderPath;
            }
            set
            {
                this.ucBuildingDownloadCfg.FolderPath = value;
            }
        }

        public string ModelPath
        {
            get
            {
                return this.txtModelPath.Text;
            }
            set
            {
                this.txtModelPath.Text = value;
            }
        }

        public string POIPath
        {
            get
            {
                return this.ucPOIDownloadCfg.FolderPath;
            }
            set
            {
                this.ucPOIDownloadCfg.FolderPath = value;
            }
        }

        public string RoadPath
        {
            get
            {
                return this.ucRoadDownloadCfg.FolderPath;
            }
            set
            {
                this.ucRoadDownloadCfg.FolderPath = value;
            }
        }


        public string OtherVectorPath
        {
            get
            {
                return this.ucOtherVectorDownloadCfg.FolderPath;
            }
            set
            {
                this.ucOtherVectorDownloadCfg.FolderPath = value;
            }
        }

        /// <summary>
        /// 坐标系方案列表，栅格
        /// </summary>
        public Dictionary<string,string> CoordSystems
        {
            get
            {
                // Returns null when no list has been bound yet, or when the bound source is not a
                // string dictionary.
                BindingSource bs = this.cbxCoordSys.DataSource as BindingSource;
                if (bs == null || bs.DataSource == null) { return null; }
                return bs.DataSource as Dictionary<string, string>;
            }
            set
            {
                
                // Each set wraps the dictionary in a new BindingSource. The combo then lists the
                // dictionary's KeyValuePair entries, shows Value as text, and reports Key as
                // SelectedValue.
                BindingSource bs = new BindingSource();
                bs.DataSource = value;
                this.cbxCoordSys.DataSource = bs;
                this.cbxCoordSys.DisplayMember = "Value";
                this.cbxCoordSys.ValueMember = "Key";
            }
        }



        /// <summary>
        /// 已选中的坐标系
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSys
        {
            get
            {
                // With nothing selected the cast yields null. An item that is not a string
                // KeyValuePair would make the cast throw InvalidCastException.
                return (KeyValuePair<string, string>?)this.cbxCoordSys.SelectedItem; 
            }
            set
            {

                // The same value is passed on to ShowCoordTransConfig after it is selected, so
                // both stay in step. A null value clears the selection.
                this.cbxCoordSys.SelectedItem = value;
                this.ShowCoordTransConfig(value);
            }
        }
       


        /// <summary>
        /// 坐标系方案列表，矢量
        /// </summary>
        public Dictionary<string, string> CoordSystemsRegion
        {
            get
            {

                // Same binding pattern as CoordSystems, but for the vector combo
                // cbxCoordSysRegion.
                BindingSource bs = this.cbxCoordSysRegion.DataSource as BindingSource;
                if (bs == null || bs.DataSource == null) { return null; }
                return bs.DataSource as Dictionary<string, string>;
            }
            set
            {

                BindingSource bs = new BindingSource();
                bs.DataSource = value;
                this.cbxCoordSysRegion.DataSource = bs;
                this.cbxCoordSysRegion.DisplayMember = "Value";
                this.cbxCoordSysRegion.ValueMember = "Key";
            }
        }

        /// <summary>
        /// 已选中的坐标系
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSysRegion
        {
            get
            {
                // Same nullable cast as SelectedCoordSys, so it returns null when nothing is
                // selected in the vector combo.
                return (KeyValuePair<string, string>?)  this.cbxCoordSysRegion.SelectedItem;
            }
            set
            {
                 // Selection and ShowCoordTransConfigRegion receive the same value, in this order.
                 this.cbxCoordSysRegion.SelectedItem = value;
                 this.ShowCoordTransConfigRegion(value);
            }
        }

        /// <summary>
        /// 坐标系方案列表，矢量
        /// </summary>
        public Dictionary<string, string> CoordSystemBuilding
        {
            get
            {

                // The building list is stored and bound inside ucBuildingDownloadCfg, not on this
                // form.
                return this.ucBuildingDownloadCfg.CoordSystems;
            }
            set
            {
                this.ucBuildingDownloadCfg.CoordSystems = value;
               
            }
            
            
        }
        
        /// <summary>
        /// 隐藏示例数据
        /// </summary>
        private void HideSampleData()
        {
            // The chained assignment sets the four sample-data boxes to hidden in one statement.
            // Non-VIP users keep their designer visibility, since this method never shows them.
            if (IsValideVIP)//vip不显示种子数据
            {
                this.chkBuildingSampleData.Visible =
                this.chkPOISampleData.Visible=
                this.chkRoadSampleData.Visible= this.chkOtherVectorSampleData.Visible= false;

            }
        }

      
        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            // double.ToString() uses the current culture, so the decimal separator depends on the
            // machine, for example 39.9 or 39,9.
            textBoxRightBottomLat.Text = rectLatLng.LocationRightBottom.Lat.ToString();
            textBoxRightBottomLng.Text = rectLatLng.LocationRightBottom.Lng.ToString();
            textBoxTopLeftLat.Text = rectLatLng.LocationTopLeft.Lat.ToString();
            textBoxTopLeftLng.Text = rectLatLng.LocationTopLeft.Lng.ToString();

            // The output formats are loaded once here, during construction.
            LoadFileFormat();
            // OK starts disabled, so the dialog cannot be confirmed directly after construction.
            this.buttonOK.Enabled = false;
        }

        private IContainer components;
        private BindingSource downloadLevelCfgBindingSource;
        private PrintDialog printDialog1;
        /// <summary>
        /// Tab order must match both index switches, 0 raster through 7 other vectors. Moving a tab
        /// means updating ShowDialog and tabControl1_SelectedIndexChanged together.
        /// </summary>
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Panel panelLevel;
        private Panel panel4;
        private Label label9;
        private Label label5;
        private DataGridView dataGridViewLevel;
        private DataGridViewCheckBoxColumn isCheckedDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn zoomLevelDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn zoomLevelRowDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn zoomLevelColDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn preCountDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn PreSize;
        private Panel panel3;
        private NumericUpDown threadNum;
        private Button button5;
        private Button button4;
        private Button button3;
        private Label label10;
        private Label label11;
        private Panel panel1;
        private Button btnCoordTransConfig;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox chkIsMerge;
        private CheckBox chkIsCut;
        private CheckBox chkOnlyDownloadAnnotation;
        private CheckBox chkIsStoreTiles;
        /// <summary>
        /// Bound by the CoordSystems setter and read through SelectedCoordSys.
        /// </summary>
        private ComboBox cbxCoordSys;
        private Button btnTilePath;
        private TextBox txtTaskName;
        private TextBox txtTilePath;
        private TextBox textBoxRightBottomLat;
        private Label label4;
        private TextBox textBoxTopLeftLat;
        private Label label7;
        private Label label8;
        private Label label6;
        private Label label3;
        private TextBox textBoxRightBottomLng;
        private TextBox textBoxTopLeftLng;
        private Label label2;
        private Label label1;
        private TabPage tabPage2;
        /// <summary>
        /// Disabled in InitUI.
        /// </summary>
        private Button buttonOK;
        private Button buttonCancel;
        private Panel panel2;
        private Panel panel5;
        private ComboBox cbCity;
        private ComboBox cbTown;
        private ComboBox cbPiecearea;
        private ComboBox cbProvince;
        private ComboBox cbFileFormat;
        private Label label16;
        private Label label12;
        private Button btnCoordTransConfigRegion;
        /// <summary>
        /// Bound by the CoordSystemsRegion setter and read through SelectedCoordSysRegion.
        /// </summary>
        private ComboBox cbxCoordSysRegion;
        private Button btnRegionPath;
        private TextBox txtRegionPath;
        private Label label14;
        private Label label15;
        private TabPage tabPage3;
        private Panel panel6;
        private Label label13;
        private Button btnDEMPath;
        private TextBox txtDEMPath;
        private Label label19;
        /// <summary>
        /// In ShowDialog the city, piece-area and town combos of this control are hidden, leaving
        /// province only.
        /// </summary>
        private UCRegion ucRegionDEM;
        private TabPage tabPage4;
        private TabPage tabPage5;
        /// <summary>
        /// Hold the building and POI paths and the building coordinate list; ShowDialog hides their
        /// town combos.
        /// </summary>
        private UCVectorDownloadCfg ucBuildingDownloadCfg;
        private UCVectorDownloadCfg ucPOIDownloadCfg;
        private UCDisclaimers ucDisclaimers1;
        private UCDisclaimers ucDisclaimers2;
        private UCDisclaimers ucDisclaimers3;
        private UCDisclaimers ucDisclaimers4;
        private CheckBox chkBuildingSampleData;
        private CheckBox checkBox1;
        private CheckBox chkSampleDataOther;
        private CheckBox chkPOISampleData;
        private Label lblBuildingCount;
        private Label lblBuildingSizeTitle;
        private Label lblBuildingCountTitle;
        private Label lblBuildingFileSize;
        private Label lblBuildingCountTip;
        private Label label18;
        private Label lblBuildingSizeTip;
        private Label lblPOIFileSize;
        private Label lblPOICount;
        private Label lblPOIFileSizeTitle;
        private Label lblPOICountTitle;
        private Label label22;
        private Label label20;
        private Label label21;
        private Label label17;
        private Label label23;
        private Label lblDEMFileSizeTitle;
        private Label label24;
        private Label lblDEMFileSize;
        private Label label25;
        private FlowLayoutPanel flowLayoutPanel2;
        private CheckBox chkOpenFolder;
        /// <summary>
        /// Hidden for raster and DEM, shown for the other types, and always hidden and unchecked
        /// when opened from AutoCAD.
        /// </summary>
        private CheckBox chkMapBrowse;
        private CheckBox chkAutoCloseWindows;
        private CheckBox chkAutoCloseApp;
        private Label label26;
        private Label label27;
        private TabPage tabPage6;
        private Panel panel7;
        private Label lblModelCount;
        private Label lblModelCountTitle;
        private Label label28;
        private Label label29;
        private Label lblModelFileSize;
        private Label lblModelFileSizeTitle;
        private UCRegion ucRegionBuildingModel;
        private Label label32;
        private Button btnModelPath;
        private TextBox txtModelPath;
        private Label label33;
        private UCRegion ucRegion1;
        private UCRegion ucRegionModel;
        private TextBox textBox1;
        private Button button1;
        private Label label34;
        private Label label30;
        private Label label35;
        private Label label31;
        private TabPage tabPage7;
        private Label lblRoadFileSize;
        private Label lblRoadCount;
        private Label lblRoadSizeTitle;
        private Label lblRoadCountTitle;
        private CheckBox chkRoadSampleData;
        private UCDisclaimers ucDisclaimers5;
        /// <summary>
        /// Supplies RoadPath; its town combo is hidden in ShowDialog.
        /// </summary>
        private UCVectorDownloadCfg ucRoadDownloadCfg;
        private Label label36;
        private CheckBox checkBox2;
        private Label lblRoadSize;
        private TabPage tabPage8;
        /// <summary>
        /// ShowDialog ticks one of these layer boxes when the matching specific vector type is
        /// requested.
        /// </summary>
        private CheckBox chkTransportPolygon;
        private CheckBox chkLanduse;
        private CheckBox chkTransportPoint;
        private CheckBox chkRailway;
        private Label lblTransportPolygonFileSize;
        private Label lblLanduseFileSize;
        private Label lblTransportPointFileSize;
        private Label lblRailwayFileSize;
        private CheckBox chkTrafficPolygon;
        private CheckBox chkWater;
        private Label lblTrafficPolygonFileSize;
        private Label lblWaterFileSize;
        private Label lblTransportPolygonCount;
        private Label lblLanduseCount;
        private Label lblTransportPointCount;
        private Label lblRailwayCount;
        private CheckBox chkTrafficPoint;
        private Label lblTrafficPolygonCount;
        private CheckBox chkWaterway;
        private Label lblTransportPolygonSizeTitle;
        private Label lblWaterCount;
        private Label lblTransportPointSizeTitle;
        private Label lblLanduseSizeTitle;
        private Label lblTrafficPointFileSize;
        private Label lblRailwaySizeTitle;
        private Label lblTrafficPolygonSizeTitle;
        private Label lblWaterwayFileSize;
        private Label lblTransportPolygonCountTitle;
        private Label lblWaterSizeTitle;
        private Label lblTransportPointCountTitle;
        private Label lblLanduseCountTitle;
        private Label lblTrafficPointCount;
        private Label lblRailwayCountTitle;
        private Label lblTrafficPolygonCountTitle;
        private Label lblWaterwayCount;
        private Label lblTrafficPointSizeTitle;
        private Label lblWaterCountTitle;
        private Label lblTrafficPointCountTitle;
        private Label lblWaterwaySizeTitle;
        private Label lblWaterwayCountTitle;
        /// <summary>
        /// Hidden by HideSampleData for VIP users, together with the building, POI and road sample
        /// boxes.
        /// </summary>
        private CheckBox chkOtherVectorSampleData;
        private UCDisclaimers ucDisclaimers6;
        /// <summary>
        /// Supplies OtherVectorPath, and ShowDialog hides its town combo.
        /// </summary>
        private UCVectorDownloadCfg ucOtherVectorDownloadCfg;
        private UCVectorDownloadCfg ucVectorDownloadCfg1;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private CheckBox checkBox7;
        private CheckBox checkBox8;
        private CheckBox checkBox9;
        private CheckBox checkBox10;
        private CheckBox checkBox11;
        private CheckBox checkBox3;
        private Label label40;
        private Label label41;
        private Label label45;
        private Label label49;
        private Label label53;
        private Label label55;
        private Label label57;
        private Label label58;
        private Label label39;
        private Label label42;
        private Label label46;
        private Label label50;
        private Label label54;
        private Label label59;
        private Label label61;
        private Label label62;
        private Label label38;
        private Label label43;
        private Label label47;
        private Label label51;
        private Label label56;
        private Label label63;
        private Label label64;
        private Label label65;
        private Label label37;
        private Label label44;
        private Label label48;
        private Label label52;
        private Label label60;
        private Label label66;
        private Label label67;
        private Label label68;
  
    }
}
