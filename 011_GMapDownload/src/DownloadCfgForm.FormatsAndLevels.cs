/*
 * Partial class for the download configuration dialog. Most properties forward to this form's
 * check boxes or to the four child configuration controls (building, POI, road, other vector), so
 * reading them returns whatever the user set in the dialog. LoadFileFormat must run before
 * RegionFileFormat can return a format, because the combo box indices map into the list it builds.
 * backgroundWorker_DoWork computes tile counts and estimated sizes for every zoom level of the
 * selected map provider and rectangle, and fills downloadLevelCfgs. The select-all, invert and
 * clear buttons then change the IsChecked flags in that same list and rebind it to the level grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using log4net;
using GMap.NET;
using GMap.NET.MapProviders;
using System.Linq;
using VeldaVia.IO.Format;

namespace GMapDownload
{
    /// <summary>
    /// 配置对话框
    /// </summary>
    public partial class DownloadCfgForm : Form
    {
        /// <summary>
        /// 输出结果的文件格式
        /// </summary>
        public FileFormatModel RegionFileFormat
        {
            // Indexes _outputFormats with the combo box's SelectedIndex, which works because
            // LoadFileFormat binds the combo to that very list, so positions match one to one.
            // Returns null when LoadFileFormat has not run yet or nothing is selected
            // (SelectedIndex is -1).
            get
            {
                if (_outputFormats != null && cbFileFormat.SelectedIndex > -1)
                {
                    return _outputFormats[cbFileFormat.SelectedIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// 是否采集建筑样本数据
        /// </summary>
        public bool IsBuildingSampleData { get { return chkBuildingSampleData.Checked; } }

        /// <summary>
        /// 是否采集POI样本数据
        /// </summary>
        public bool IsPOISampleData { get { return chkPOISampleData.Checked; } }

        /// <summary>
        /// 是否采集道路样本数据
        /// </summary>
        public bool IsRoadSampleData { get { return chkRoadSampleData.Checked; } }

        /// <summary>
        /// 是否采集其他矢量样本数据
        /// </summary>
        public bool IsOtherVectorSampleData { get { return chkOtherVectorSampleData.Checked; } }

        /// <summary>
        /// 加载影像输出格式
        /// </summary>
        private void LoadFileFormat()
        {
            // A fresh list is built on every call, so the combo box always shows the current
            // filtered set and does not pick up entries from an earlier call.
            _outputFormats = new List<FileFormatModel>();
            // Only formats whose IsOutputEnabled is true are considered; the result is copied into
            // a new list before it is filtered further.
            var availableFormat = new List<FileFormatModel>(FileFormatModel.FileFormats.Where(x => x.IsOutputEnabled == true));
            foreach (var format in availableFormat)
            {
                // Database, PDF and image format models are kept out of this combo box even when
                // they are output-enabled.
                if (format is DatabaseFormatModel || format is PDFFormatModel || format is ImageFormatModel)
                {
                    continue;
                }
                _outputFormats.Add(format);
            }
            // The combo box is bound through a BindingSource: the Display property supplies the
            // shown text and Name becomes the SelectedValue.
            BindingSource source = new BindingSource();
            source.DataSource = _outputFormats;
            cbFileFormat.DataSource = source;
            cbFileFormat.DisplayMember = "Display";
            cbFileFormat.ValueMember = "Name";
        }

        /// <summary>
        /// 建筑采集格式
        /// </summary>
        public FileFormatModel BuildingFileFormat
        {
            get
            {
                // The vector output formats are chosen inside the child configuration controls;
                // these getters only pass on each control's FileFormat.
                return ucBuildingDownloadCfg.FileFormat;
            }
        }

        /// <summary>
        /// POI采集格式
        /// </summary>
        public FileFormatModel POIFileFormat
        {
            get
            {
                return ucPOIDownloadCfg.FileFormat;
            }
        }

        /// <summary>
        /// 道路采集格式
        /// </summary>
        public FileFormatModel RoadFileFormat
        {
            get
            {
                return ucRoadDownloadCfg.FileFormat;
            }
        }

        /// <summary>
        /// 其他矢量采集格式
        /// </summary>
        public FileFormatModel OtherVectorFileFormat
        {
            get
            {
                return ucOtherVectorDownloadCfg.FileFormat;
            }
        }

        /// <summary>
        /// 带号宽度
        /// </summary>
        public double? ZoneWidth { get { return LeftLongitude; } set { LeftLongitude = value; } }
        /// <summary>
        /// 经线
        /// </summary>
        public double? Meridian { get { return TopLatitude; } set { TopLatitude = value; } }
        /// <summary>
        /// 是否带号
        /// </summary>
        public bool? IsContianProjNO { get { return IncludeBoundary; } set { IncludeBoundary = value; } }

        /// <summary>
        /// 较大数据输出影像的带号宽度
        /// </summary>
        public double? ZoneWidthRegion { get { return RightLongitude; } set { RightLongitude = value; } }
        /// <summary>
        /// 较大数据输出影像的经线
        /// </summary>
        public double? MeridianRegion { get { return BottomLatitude; } set { BottomLatitude = value; } }
        /// <summary>
        /// 是否较大数据输出影像带号
        /// </summary>
        public bool? IsContianProjNORegion { get { return IsSubdivided; } set { IsSubdivided = value; } }

        /// <summary>
        /// 输出影像的带号宽度
        /// </summary>
        public double? ZoneWidthBuilding { get { return ucBuildingDownloadCfg.ZoneWidth; } set { ucBuildingDownloadCfg.ZoneWidth = value; } }
        /// <summary>
        /// 输出影像的经线
        /// </summary>
        public double? MeridianBuilding { get { return ucBuildingDownloadCfg.Meridian; } set { ucBuildingDownloadCfg.Meridian = value; } }
        /// <summary>
        /// 是否带号
        /// </summary>
        public bool? IsContianProjNOBuilding { get { return ucBuildingDownloadCfg.IsContianProjNO; } set { ucBuildingDownloadCfg.IsContianProjNO = value; } }

        /// <summary>
        /// 输出影像的带号宽度
        /// </summary>
        public double? ZoneWidthPOI { get { return ucPOIDownloadCfg.ZoneWidth; } set { ucPOIDownloadCfg.ZoneWidth = value; } }
        /// <summary>
        /// 输出影像的经线
        /// </summary>
        public double? MeridianPOI { get { return ucPOIDownloadCfg.Meridian; } set { ucPOIDownloadCfg.Meridian = value; } }
        /// <summary>
        /// 是否带号
        /// </summary>
        public bool? IsContianProjNOPOI { get { return ucPOIDownloadCfg.IsContianProjNO; } set { ucPOIDownloadCfg.IsContianProjNO = value; } }

        /// <summary>
        /// 输出影像的带号宽度
        /// </summary>
        public double? ZoneWidthRoad { get { return ucRoadDownloadCfg.ZoneWidth; } set { ucRoadDownloadCfg.ZoneWidth = value; } }
        /// <summary>
        /// 输出影像的经线
        /// </summary>
        public double? MeridianRoad { get { return ucRoadDownloadCfg.Meridian; } set { ucRoadDownloadCfg.Meridian = value; } }
        /// <summary>
        /// 是否带号
        /// </summary>
        public bool? IsContianProjNORoad { get { return ucRoadDownloadCfg.IsContianProjNO; } set { ucRoadDownloadCfg.IsContianProjNO = value; } }

        /// <summary>
        /// 输出影像的带号宽度
        /// </summary>
        public double? ZoneWidthOtherVector { get { return ucOtherVectorDownloadCfg.ZoneWidth; } set { ucOtherVectorDownloadCfg.ZoneWidth = value; } }
        /// <summary>
        /// 输出影像的经线
        /// </summary>
        public double? MeridianOtherVector { get { return ucOtherVectorDownloadCfg.Meridian; } set { ucOtherVectorDownloadCfg.Meridian = value; } }
        /// <summary>
        /// 是否带号
        /// </summary>
        public bool? IsContianProjNOOtherVector { get { return ucOtherVectorDownloadCfg.IsContianProjNO; } set { ucOtherVectorDownloadCfg.IsContianProjNO = value; } }

        /// <summary>
        /// 用户选择的下载级别列表
        /// </summary>
        public List<int> ZoomLevels { get { return zoomLevels; } }

        /// <summary>
        /// POI采集坐标系集合
        /// </summary>
        public Dictionary<string, string> CoordSystemPOI
        {
            set
            {
                // Passes the dictionary straight to the POI control, and the getter reads it back
                // from there, so this form holds no copy of its own.
                ucPOIDownloadCfg.CoordSystems = value;
            }
            get
            {
                return ucPOIDownloadCfg.CoordSystems;
            }
        }
        /// <summary>
        /// 道路采集坐标系集合
        /// </summary>
        public Dictionary<string, string> CoordSystemRoad
        {
            set
            {
                ucRoadDownloadCfg.CoordSystems = value;
            }
            get
            {
                return ucRoadDownloadCfg.CoordSystems;
            }
        }

        /// <summary>
        /// 其他矢量采集坐标系集合
        /// </summary>
        public Dictionary<string, string> CoordSystemOtherVector
        {
            set
            {
                ucOtherVectorDownloadCfg.CoordSystems = value;
            }
            get
            {
                return ucOtherVectorDownloadCfg.CoordSystems;
            }
        }

        /// <summary>
        /// 建筑采集选中项
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSysBuilding
        {
            set
            {
                // The selected coordinate system is nullable; a null value is passed through to
                // the child control unchanged.
                ucBuildingDownloadCfg.SelectedCoordSys = value;
            }
            get
            {
                return ucBuildingDownloadCfg.SelectedCoordSys;
            }
        }
        /// <summary>
        /// POI采集选中项
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSysPOI
        {
            set
            {
                ucPOIDownloadCfg.SelectedCoordSys = value;
            }
            get
            {
                return ucPOIDownloadCfg.SelectedCoordSys;
            }
        }
        /// <summary>
        /// 道路采集选中项
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSysRoad
        {
            set
            {
                ucRoadDownloadCfg.SelectedCoordSys = value;
            }
            get
            {
                return ucRoadDownloadCfg.SelectedCoordSys;
            }
        }
        /// <summary>
        /// 其他矢量采集选中项
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSysOtherVector
        {
            set
            {
                ucOtherVectorDownloadCfg.SelectedCoordSys = value;
            }
            get
            {
                return ucOtherVectorDownloadCfg.SelectedCoordSys;
            }
        }

        /// <summary>
        /// 是否是从CAD端发起的采集
        /// </summary>
        public bool IsFromAutoCAD { get { return isFromAutoCad; } set { isFromAutoCad = value; } }

        public bool IsAutoCloseApp { get { return this.chkAutoCloseApp.Checked; } set { this.chkAutoCloseApp.Checked = value; } }
        public bool IsAutoCloseWindows
        {
            get { return this.chkAutoCloseWindows.Checked; }
        }
        public bool IsOpenFolder
        {
            get { return this.chkOpenFolder.Checked; }
            set { this.chkOpenFolder.Checked = value; }
        }

        public bool IsMapBrowse
        {
            get { return this.chkMapBrowse.Checked; }
            set { this.chkMapBrowse.Checked = value; }
        }

        /// <summary>
        /// 是否 显示 产出图查看器的复选框
        /// </summary>
        public bool IsMapBrowserVisible
        {
            get { return this.chkMapBrowse.Visible; }
            set { this.chkMapBrowse.Visible = value; }
        }

        /// <summary>
        /// VIP是否有效
        /// </summary>
        public bool IsValideVIP
        {
            get { return _isValideVIP; }
            set
            {
                // The value is stored first and then, when it is true, the merge check box is
                // forced on. Setting it to false leaves the merge check box as the user last set
                // it.
                _isValideVIP = value;
                if (value)
                {
                    //如果是VIP有效的，必须开启合并
                    this.chkIsMerge.Checked = true;
                }
            }
        }

        /// <summary>
        /// 是否永久VIP
        /// </summary>
        public bool IsPermanentVIP { get { return isPermanentVip; } set { isPermanentVip = value; } }

        /// <summary>
        /// 充值界面地址
        /// </summary>
        public Form RechargeForm { get { return (Form)lastArgs; } set { lastArgs = value; } }

        /// <summary>
        /// 是否需要合并
        /// </summary>
        public bool IsMerge
        {
            get { return this.chkIsMerge.Checked; }
            set { this.chkIsMerge.Checked = value; }
        }

        /// <summary>
        /// 是否需要裁切瓦片（用于栅格拼接）
        /// </summary>
        public bool IsCut
        {
            get { return this.chkIsCut.Checked; }
            set { this.chkIsCut.Checked = value; }
        }

        /// <summary>
        /// 是否在合并成功后删除单张瓦片
        /// </summary>
        public bool IsDeleteTiles
        {
            // The meaning is inverted from the check box: when "store tiles" is checked,
            // IsDeleteTiles is false, and when it is unchecked, IsDeleteTiles is true. The setter
            // writes the negated value back the same way.
            get { return !this.chkIsStoreTiles.Checked; }
            set { this.chkIsStoreTiles.Checked = !value; }
        }

        /// <summary>
        /// 是否仅下载注记
        /// </summary>
        public bool IsOnlyDownloadAnnotation
        {
            get { return this.chkOnlyDownloadAnnotation.Checked; }
        }

        /// <summary>
        /// 切片存在是略过,true:略过已经存在的切片
        /// </summary>
        public bool IsSkipWhenFileExist { get { return isBusy; } set { isBusy = value; } }

        /// <summary>
        /// 线程数
        /// </summary>
        public int ThreadNum
        {
            get
            {
                // The control's Value is converted with an explicit cast to int before it is
                // returned.
                return (int)this.threadNum.Value;
            }
            set
            {
                this.threadNum.Value = value;
            }
        }

        /// <summary>
        /// 请求切片的文件夹路径
        /// </summary>
        private string SelectFolder(string folderPath)
        {
            // Shows a folder picker that can create new folders and has an editable full-path box.
            // It returns null when the user cancels or when the chosen path does not exist on
            // disk.
            FolderBrowserDialogEx dialog = new FolderBrowserDialogEx();
            dialog.Description = "请选择一个文件夹";
            dialog.ShowNewFolderButton = true;
            dialog.ShowEditBox = true;
            dialog.ShowFullPathInEditBox = true;
            // The current path is preselected only when it exists; otherwise the dialog opens at
            // its default position under the MyComputer root.
            if (Directory.Exists(folderPath))
            {
                dialog.SelectedPath = folderPath;
            }
            dialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            if (dialog.ShowDialog() == DialogResult.OK && Directory.Exists(dialog.SelectedPath))
            {
                return dialog.SelectedPath;
            }
            return null;
        }

        /// <summary>
        /// 瓦片采集路径
        /// </summary>
        private void btnTilePath_Click(object sender, EventArgs e)
        {
            // A null or blank result from SelectFolder leaves TilePath unchanged, so cancelling
            // the dialog never clears an existing path. The three handlers below follow the same
            // pattern.
            string newPath = SelectFolder(TilePath);
            if (!string.IsNullOrWhiteSpace(newPath)) TilePath = newPath;
        }
        /// <summary>
        /// 较大分辨率影像采集路径
        /// </summary>
        private void btnRegionPath_Click(object sender, EventArgs e)
        {
            string newPath = SelectFolder(RegionPath);
            if (!string.IsNullOrWhiteSpace(newPath)) RegionPath = newPath;
        }
        /// <summary>
        /// 高程采集路径
        /// </summary>
        private void btnDEMPath_Click(object sender, EventArgs e)
        {
            string newPath = SelectFolder(DEMPath);
            if (!string.IsNullOrWhiteSpace(newPath)) DEMPath = newPath;
        }
        /// <summary>
        /// 三维模型采集路径
        /// </summary>
        private void btnModelPath_Click(object sender, EventArgs e)
        {
            string newPath = SelectFolder(ModelPath);
            if (!string.IsNullOrWhiteSpace(newPath)) ModelPath = newPath;
        }

        #region 统计各个级别的瓦片数目
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // MaxZoom is nullable, and .Value is read directly here. A null value throws, and
                // the catch at the end only logs it.
                int minZoom = mapProvider.MinZoom;
                int maxZoom = mapProvider.MaxZoom.Value;
                // Walks from the highest zoom level down to the lowest, so the grid lists the most
                // detailed levels first.
                for (int i = maxZoom; i >= minZoom; i--)
                {
                    // Each corner of rectLatLng is projected to pixel coordinates at zoom i and
                    // then converted to tile coordinates. The two tile points bound the tile range
                    // for that level.
                    GPoint pxTopLeft = mapProvider.Projection.FromLatLngToPixel(rectLatLng.LocationTopLeft, i);
                    GPoint gpTopLeft = mapProvider.Projection.FromPixelToTileXY(pxTopLeft);
                    GPoint pxRightBottom = mapProvider.Projection.FromLatLngToPixel(rectLatLng.LocationRightBottom, i);
                    GPoint gpRightBottom = mapProvider.Projection.FromPixelToTileXY(pxRightBottom);

                    long xMin = gpTopLeft.X;
                    long xMax = gpRightBottom.X;
                    long yMin = gpTopLeft.Y;
                    long yMax = gpRightBottom.Y;

                    // Both bounds are inclusive, so one is added. For example, tiles X 10..12 and
                    // Y 5..6 give 3 columns × 2 rows = 6 tiles.
                    long colCount = xMax - xMin + 1;
                    long rowCount = yMax - yMin + 1;
                    long count = colCount * rowCount;
                    DownloadLevelCfg cfg = new DownloadLevelCfg();
                    cfg.TopLeft = gpTopLeft;
                    cfg.RightBottom = gpRightBottom;
                    cfg.IsChecked = false;
                    cfg.ZoomLevel = i;
                    cfg.ZoomLevelCol = rowCount;
                    cfg.ZoomLevelRow = colCount;
                    cfg.PreCount = count;
                    // The estimate is count × 15, then divided by 1024 with integer division,
                    // which truncates. For 100,000 tiles: 1,500,000 → 1464 → 1, so the text shows
                    // "1Mb". Fewer than about 69,906 tiles give an MB value of 0, and the Kb
                    // branch is used instead.
                    long KB = count * 15 / 1024;
                    long MB = count * 15 / 1024 / 1024;
                    if (MB > 0)
                    {
                        cfg.PreSize = string.Format("预计大小:{0}Mb", MB);
                    }
                    else if (KB > 0)
                    {
                        cfg.PreSize = string.Format("预计大小:{0}Kb", KB);
                    }
                    else
                    {
                        // Reached only when count × 15 is below 1024, including a count of zero.
                        cfg.PreSize = string.Format("预计大小:{0}byte", count * 15);
                    }
                    downloadLevelCfgs.Add(cfg);
                }

                // The finished list is wrapped in a BindingList for the grid. downloadLevelCfgs
                // remains the list that the selection buttons modify.
                var downloadLevelCfgList = new BindingList<DownloadLevelCfg>(downloadLevelCfgs);
                // The DoWork handler does not run on the UI thread when started through
                // RunWorkerAsync, so once the form has a handle control properties are set through
                // Invoke; before that they are set directly.
                MethodInvoker showLevels = () =>
                {
                    dataGridViewLevel.DataSource = downloadLevelCfgList;
                    // The OK button is enabled only after the levels are bound, so it cannot be
                    // pressed before the grid has rows.
                    buttonOK.Enabled = true;
                };
                if (this.InvokeRequired) this.Invoke(showLevels); else showLevels();
            }
            catch (Exception ex)
            {
                // Any failure during the count is logged and swallowed. In that case the grid is
                // not bound and buttonOK keeps its earlier Enabled state.
                log.Error(ex);
            }
        }
        #endregion

        #region 全部选中、全部反选、全部不选按钮
        /// <summary>
        /// 全部选中
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // Sets IsChecked on levels below memberMaxZoomLevel, or on every level when
            // IsValideVIP is true. Without VIP, levels at or above the limit keep their current
            // state rather than being cleared.
            for (int i = 0; i < downloadLevelCfgs.Count; i++)
            {
                //  不是 vip 用户的时候，不会自动选择会员最大级别及以上的瓦片

                if (downloadLevelCfgs[i].ZoomLevel < memberMaxZoomLevel || IsValideVIP)
                {
                    downloadLevelCfgs[i].IsChecked = true;     //选中  
                }
            }
            // The same objects are wrapped in a new BindingList and rebound, so the grid
            // redisplays the changed IsChecked flags.
            var downloadLevelCfgList = new BindingList<DownloadLevelCfg>(downloadLevelCfgs);
            dataGridViewLevel.DataSource = downloadLevelCfgList;
        }
        /// <summary>
        /// 全部反选
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Inverts IsChecked under the same VIP gate. For example, with memberMaxZoomLevel 15
            // and no VIP, level 14 is toggled while levels 15 and higher are left as they are.
            for (int i = 0; i < downloadLevelCfgs.Count; i++)
            {
                //  不是 vip 用户的时候，不会自动选择会员最大级别及以上的瓦片
                if (downloadLevelCfgs[i].ZoomLevel < memberMaxZoomLevel || IsValideVIP)
                {
                    downloadLevelCfgs[i].IsChecked = !downloadLevelCfgs[i].IsChecked;    //反选  
                }
            }
            var downloadLevelCfgList = new BindingList<DownloadLevelCfg>(downloadLevelCfgs);
            dataGridViewLevel.DataSource = downloadLevelCfgList;
        }
        /// <summary>
        /// 全部不选
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // Clears every level regardless of VIP status, since unchecking never selects a
            // restricted level.
            for (int i = 0; i < downloadLevelCfgs.Count; i++)
            {
                downloadLevelCfgs[i].IsChecked = false;    //全部不选  
            }
            var downloadLevelCfgList = new BindingList<DownloadLevelCfg>(downloadLevelCfgs);
            dataGridViewLevel.DataSource = downloadLevelCfgList;
        }
        #endregion

        #region 获取所有级别的瓦片坐标列表
        /// <summary>
        /// 获取所有级别的瓦片坐标列表
        /// </summary>
        /// <param name="downloadLevelCfg">级别配置信息</param>
        /// <returns>瓦片列表</returns>
        private List<DownloadLevelTile> GetDownloadLevelTiles(DownloadLevelCfg downloadLevelCfg)
        {
            // Builds one DownloadLevelTile for each entry in the level's TileGPoints, in the same
            // order, each carrying that level's ZoomLevel. The list is created with its final
            // capacity, and an empty TileGPoints yields an empty list.
            int cnt = downloadLevelCfg.TileGPoints.Count;
            List<DownloadLevelTile> downloadLevelTiles = new List<DownloadLevelTile>(cnt);
            for (int i = 0; i < cnt; i++)
            {
                DownloadLevelTile downloadLevelTile = new DownloadLevelTile(downloadLevelCfg.TileGPoints[i], downloadLevelCfg.ZoomLevel);
                downloadLevelTiles.Add(downloadLevelTile);
            }
            return downloadLevelTiles;
        }
        #endregion
    }
}
