using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMapDownload
{
    partial class DownloadCfgForm
    {
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法。页签顺序（0 栅格、1 行政区划、2 建筑物、3 POI、4 高程、5 三维模型、6 道路网、
        /// 7 其他矢量）与 ShowDialog 和 tabControl1_SelectedIndexChanged 中的编号一致。除页签上可见的说明标签和免责声明外，
        /// 只创建分部文件所用的控件及容纳它们的页签、面板、表格列和绑定源；分部文件不使用的隐藏控件（编号的标签和复选框、
        /// 备用的矢量面板和行政区选择等）和打印对话框不创建，其字段保持为 null。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.downloadLevelCfgBindingSource = new BindingSource(this.components);
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.tabPage4 = new TabPage();
            this.tabPage5 = new TabPage();
            this.tabPage3 = new TabPage();
            this.tabPage6 = new TabPage();
            this.tabPage7 = new TabPage();
            this.tabPage8 = new TabPage();
            this.flowLayoutPanel2 = new FlowLayoutPanel();
            this.chkOpenFolder = new CheckBox();
            this.chkMapBrowse = new CheckBox();
            this.chkAutoCloseWindows = new CheckBox();
            this.chkAutoCloseApp = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.panelLevel = new Panel();
            this.panel4 = new Panel();
            this.label9 = new Label();
            this.label5 = new Label();
            this.dataGridViewLevel = new DataGridView();
            this.isCheckedDataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
            this.zoomLevelDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.zoomLevelRowDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.zoomLevelColDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.preCountDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.PreSize = new DataGridViewTextBoxColumn();
            this.panel3 = new Panel();
            this.button3 = new Button();
            this.button4 = new Button();
            this.button5 = new Button();
            this.label10 = new Label();
            this.threadNum = new NumericUpDown();
            this.label11 = new Label();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.txtTaskName = new TextBox();
            this.label2 = new Label();
            this.txtTilePath = new TextBox();
            this.btnTilePath = new Button();
            this.label3 = new Label();
            this.textBoxTopLeftLng = new TextBox();
            this.label6 = new Label();
            this.textBoxTopLeftLat = new TextBox();
            this.label7 = new Label();
            this.textBoxRightBottomLng = new TextBox();
            this.label4 = new Label();
            this.textBoxRightBottomLat = new TextBox();
            this.label8 = new Label();
            this.cbxCoordSys = new ComboBox();
            this.btnCoordTransConfig = new Button();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.chkIsMerge = new CheckBox();
            this.chkIsCut = new CheckBox();
            this.chkOnlyDownloadAnnotation = new CheckBox();
            this.chkIsStoreTiles = new CheckBox();
            this.panel2 = new Panel();
            this.label12 = new Label();
            this.panel5 = new Panel();
            this.cbProvince = new ComboBox();
            this.cbCity = new ComboBox();
            this.cbPiecearea = new ComboBox();
            this.cbTown = new ComboBox();
            this.label14 = new Label();
            this.txtRegionPath = new TextBox();
            this.btnRegionPath = new Button();
            this.label15 = new Label();
            this.cbFileFormat = new ComboBox();
            this.label16 = new Label();
            this.cbxCoordSysRegion = new ComboBox();
            this.btnCoordTransConfigRegion = new Button();
            this.ucDisclaimers3 = new UCDisclaimers();
            this.ucBuildingDownloadCfg = new UCVectorDownloadCfg();
            this.lblBuildingCountTitle = new Label();
            this.lblBuildingCount = new Label();
            this.lblBuildingSizeTitle = new Label();
            this.lblBuildingFileSize = new Label();
            this.chkBuildingSampleData = new CheckBox();
            this.ucDisclaimers1 = new UCDisclaimers();
            this.ucPOIDownloadCfg = new UCVectorDownloadCfg();
            this.lblPOICountTitle = new Label();
            this.lblPOICount = new Label();
            this.lblPOIFileSizeTitle = new Label();
            this.lblPOIFileSize = new Label();
            this.chkPOISampleData = new CheckBox();
            this.ucDisclaimers2 = new UCDisclaimers();
            this.panel6 = new Panel();
            this.label13 = new Label();
            this.ucRegionDEM = new UCRegion();
            this.label19 = new Label();
            this.txtDEMPath = new TextBox();
            this.btnDEMPath = new Button();
            this.lblDEMFileSizeTitle = new Label();
            this.label23 = new Label();
            this.ucDisclaimers4 = new UCDisclaimers();
            this.panel7 = new Panel();
            this.label32 = new Label();
            this.ucRegionBuildingModel = new UCRegion();
            this.label33 = new Label();
            this.txtModelPath = new TextBox();
            this.btnModelPath = new Button();
            this.lblModelCountTitle = new Label();
            this.lblModelCount = new Label();
            this.lblModelFileSizeTitle = new Label();
            this.lblModelFileSize = new Label();
            this.ucRoadDownloadCfg = new UCVectorDownloadCfg();
            this.lblRoadCountTitle = new Label();
            this.lblRoadCount = new Label();
            this.lblRoadSizeTitle = new Label();
            this.lblRoadFileSize = new Label();
            this.chkRoadSampleData = new CheckBox();
            this.ucDisclaimers5 = new UCDisclaimers();
            this.ucOtherVectorDownloadCfg = new UCVectorDownloadCfg();
            this.chkWaterway = new CheckBox();
            this.lblWaterwayCountTitle = new Label();
            this.lblWaterwayCount = new Label();
            this.lblWaterwaySizeTitle = new Label();
            this.lblWaterwayFileSize = new Label();
            this.chkWater = new CheckBox();
            this.lblWaterCountTitle = new Label();
            this.lblWaterCount = new Label();
            this.lblWaterSizeTitle = new Label();
            this.lblWaterFileSize = new Label();
            this.chkRailway = new CheckBox();
            this.lblRailwayCountTitle = new Label();
            this.lblRailwayCount = new Label();
            this.lblRailwaySizeTitle = new Label();
            this.lblRailwayFileSize = new Label();
            this.chkLanduse = new CheckBox();
            this.lblLanduseCountTitle = new Label();
            this.lblLanduseCount = new Label();
            this.lblLanduseSizeTitle = new Label();
            this.lblLanduseFileSize = new Label();
            this.chkTrafficPoint = new CheckBox();
            this.lblTrafficPointCountTitle = new Label();
            this.lblTrafficPointCount = new Label();
            this.lblTrafficPointSizeTitle = new Label();
            this.lblTrafficPointFileSize = new Label();
            this.chkTrafficPolygon = new CheckBox();
            this.lblTrafficPolygonCountTitle = new Label();
            this.lblTrafficPolygonCount = new Label();
            this.lblTrafficPolygonSizeTitle = new Label();
            this.lblTrafficPolygonFileSize = new Label();
            this.chkTransportPoint = new CheckBox();
            this.lblTransportPointCountTitle = new Label();
            this.lblTransportPointCount = new Label();
            this.lblTransportPointSizeTitle = new Label();
            this.lblTransportPointFileSize = new Label();
            this.chkTransportPolygon = new CheckBox();
            this.lblTransportPolygonCountTitle = new Label();
            this.lblTransportPolygonCount = new Label();
            this.lblTransportPolygonSizeTitle = new Label();
            this.lblTransportPolygonFileSize = new Label();
            this.chkOtherVectorSampleData = new CheckBox();
            this.ucDisclaimers6 = new UCDisclaimers();
            ((System.ComponentModel.ISupportInitialize)(this.downloadLevelCfgBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadNum)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.tabPage8.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panelLevel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel7.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // downloadLevelCfgBindingSource
            this.downloadLevelCfgBindingSource.DataSource = typeof(DownloadLevelCfg);
            // tabControl1
            this.tabControl1.Controls.AddRange(new Control[] {
                this.tabPage1, this.tabPage2, this.tabPage4, this.tabPage5,
                this.tabPage3, this.tabPage6, this.tabPage7, this.tabPage8});
            this.tabControl1.Location = new Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new Size(1576, 900);
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            // tabPage1
            this.tabPage1.Controls.AddRange(new Control[] {
                this.panelLevel, this.panel1});
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "栅格地图";
            this.tabPage1.UseVisualStyleBackColor = true;
            // tabPage2
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "行政区划";
            this.tabPage2.UseVisualStyleBackColor = true;
            // tabPage4
            this.tabPage4.Controls.AddRange(new Control[] {
                this.lblBuildingCountTitle, this.lblBuildingCount, this.lblBuildingSizeTitle, this.lblBuildingFileSize,
                this.ucBuildingDownloadCfg, this.chkBuildingSampleData, this.ucDisclaimers1});
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Text = "建筑物";
            this.tabPage4.UseVisualStyleBackColor = true;
            // tabPage5
            this.tabPage5.Controls.AddRange(new Control[] {
                this.lblPOICountTitle, this.lblPOICount, this.lblPOIFileSizeTitle, this.lblPOIFileSize,
                this.ucPOIDownloadCfg, this.chkPOISampleData, this.ucDisclaimers2});
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Text = "POI";
            this.tabPage5.UseVisualStyleBackColor = true;
            // tabPage3
            this.tabPage3.Controls.Add(this.panel6);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "高程";
            this.tabPage3.UseVisualStyleBackColor = true;
            // tabPage6
            this.tabPage6.Controls.Add(this.panel7);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Text = "三维模型";
            this.tabPage6.UseVisualStyleBackColor = true;
            // tabPage7
            this.tabPage7.Controls.AddRange(new Control[] {
                this.lblRoadCountTitle, this.lblRoadCount, this.lblRoadSizeTitle, this.lblRoadFileSize,
                this.ucRoadDownloadCfg, this.chkRoadSampleData, this.ucDisclaimers5});
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Text = "道路网";
            this.tabPage7.UseVisualStyleBackColor = true;
            // tabPage8
            this.tabPage8.Controls.AddRange(new Control[] {
                this.chkWaterway, this.lblWaterwayCountTitle, this.lblWaterwayCount, this.lblWaterwaySizeTitle,
                this.lblWaterwayFileSize, this.chkWater, this.lblWaterCountTitle, this.lblWaterCount,
                this.lblWaterSizeTitle, this.lblWaterFileSize, this.chkRailway, this.lblRailwayCountTitle,
                this.lblRailwayCount, this.lblRailwaySizeTitle, this.lblRailwayFileSize, this.chkLanduse,
                this.lblLanduseCountTitle, this.lblLanduseCount, this.lblLanduseSizeTitle, this.lblLanduseFileSize,
                this.chkTrafficPoint, this.lblTrafficPointCountTitle, this.lblTrafficPointCount, this.lblTrafficPointSizeTitle,
                this.lblTrafficPointFileSize, this.chkTrafficPolygon, this.lblTrafficPolygonCountTitle, this.lblTrafficPolygonCount,
                this.lblTrafficPolygonSizeTitle, this.lblTrafficPolygonFileSize, this.chkTransportPoint, this.lblTransportPointCountTitle,
                this.lblTransportPointCount, this.lblTransportPointSizeTitle, this.lblTransportPointFileSize, this.chkTransportPolygon,
                this.lblTransportPolygonCountTitle, this.lblTransportPolygonCount, this.lblTransportPolygonSizeTitle, this.lblTransportPolygonFileSize,
                this.ucOtherVectorDownloadCfg, this.chkOtherVectorSampleData, this.ucDisclaimers6});
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Text = "其他矢量";
            this.tabPage8.UseVisualStyleBackColor = true;
            // flowLayoutPanel2
            this.flowLayoutPanel2.Controls.AddRange(new Control[] {
                this.chkOpenFolder, this.chkMapBrowse, this.chkAutoCloseWindows, this.chkAutoCloseApp});
            this.flowLayoutPanel2.Location = new Point(12, 925);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new Size(1200, 50);
            // chkOpenFolder
            this.chkOpenFolder.AutoSize = true;
            this.chkOpenFolder.Name = "chkOpenFolder";
            this.chkOpenFolder.Text = "完成后打开文件夹";
            this.chkOpenFolder.UseVisualStyleBackColor = true;
            this.chkOpenFolder.Checked = true;
            // chkMapBrowse
            this.chkMapBrowse.AutoSize = true;
            this.chkMapBrowse.Name = "chkMapBrowse";
            this.chkMapBrowse.Text = "完成后浏览地图";
            this.chkMapBrowse.UseVisualStyleBackColor = true;
            this.chkMapBrowse.Checked = true;
            // chkAutoCloseWindows
            this.chkAutoCloseWindows.AutoSize = true;
            this.chkAutoCloseWindows.Name = "chkAutoCloseWindows";
            this.chkAutoCloseWindows.Text = "完成后关机";
            this.chkAutoCloseWindows.UseVisualStyleBackColor = true;
            // chkAutoCloseApp
            this.chkAutoCloseApp.AutoSize = true;
            this.chkAutoCloseApp.Name = "chkAutoCloseApp";
            this.chkAutoCloseApp.Text = "完成后退出程序";
            this.chkAutoCloseApp.UseVisualStyleBackColor = true;
            // buttonOK
            this.buttonOK.Location = new Point(1280, 925);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(137, 45);
            this.buttonOK.Text = "确定";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.button1_Click);
            // buttonCancel
            this.buttonCancel.Location = new Point(1440, 925);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(137, 45);
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.button2_Click);
            // panelLevel
            this.panelLevel.Controls.AddRange(new Control[] {
                this.dataGridViewLevel, this.panel4, this.panel3});
            this.panelLevel.Dock = DockStyle.Fill;
            this.panelLevel.Name = "panelLevel";
            // panel4
            this.panel4.Controls.AddRange(new Control[] {
                this.label9, this.label5});
            this.panel4.Dock = DockStyle.Top;
            this.panel4.Size = new Size(200, 50);
            this.panel4.Name = "panel4";
            // label9
            this.label9.AutoSize = true;
            this.label9.Location = new Point(20, 12);
            this.label9.Name = "label9";
            this.label9.Text = "下载级别";
            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new Point(200, 12);
            this.label5.Name = "label5";
            this.label5.Text = "（18级及以上为VIP会员功能）";
            // dataGridViewLevel
            this.dataGridViewLevel.AllowUserToAddRows = false;
            this.dataGridViewLevel.AllowUserToDeleteRows = false;
            this.dataGridViewLevel.AutoGenerateColumns = false;
            this.dataGridViewLevel.Columns.AddRange(new DataGridViewColumn[] {
                this.isCheckedDataGridViewCheckBoxColumn,
                this.zoomLevelDataGridViewTextBoxColumn,
                this.zoomLevelRowDataGridViewTextBoxColumn,
                this.zoomLevelColDataGridViewTextBoxColumn,
                this.preCountDataGridViewTextBoxColumn,
                this.PreSize});
            this.dataGridViewLevel.DataSource = this.downloadLevelCfgBindingSource;
            this.dataGridViewLevel.Dock = DockStyle.Fill;
            this.dataGridViewLevel.Name = "dataGridViewLevel";
            this.dataGridViewLevel.RowHeadersVisible = false;
            this.dataGridViewLevel.CellContentClick += new DataGridViewCellEventHandler(this.dataGridViewLevel_CellContentClick);
            // isCheckedDataGridViewCheckBoxColumn
            this.isCheckedDataGridViewCheckBoxColumn.DataPropertyName = "IsChecked";
            this.isCheckedDataGridViewCheckBoxColumn.HeaderText = "选择";
            this.isCheckedDataGridViewCheckBoxColumn.Name = "isCheckedDataGridViewCheckBoxColumn";
            // zoomLevelDataGridViewTextBoxColumn
            this.zoomLevelDataGridViewTextBoxColumn.DataPropertyName = "ZoomLevel";
            this.zoomLevelDataGridViewTextBoxColumn.HeaderText = "级别";
            this.zoomLevelDataGridViewTextBoxColumn.Name = "zoomLevelDataGridViewTextBoxColumn";
            this.zoomLevelDataGridViewTextBoxColumn.ReadOnly = true;
            // zoomLevelRowDataGridViewTextBoxColumn
            this.zoomLevelRowDataGridViewTextBoxColumn.DataPropertyName = "ZoomLevelRow";
            this.zoomLevelRowDataGridViewTextBoxColumn.HeaderText = "横向瓦片数";
            this.zoomLevelRowDataGridViewTextBoxColumn.Name = "zoomLevelRowDataGridViewTextBoxColumn";
            this.zoomLevelRowDataGridViewTextBoxColumn.ReadOnly = true;
            // zoomLevelColDataGridViewTextBoxColumn
            this.zoomLevelColDataGridViewTextBoxColumn.DataPropertyName = "ZoomLevelCol";
            this.zoomLevelColDataGridViewTextBoxColumn.HeaderText = "纵向瓦片数";
            this.zoomLevelColDataGridViewTextBoxColumn.Name = "zoomLevelColDataGridViewTextBoxColumn";
            this.zoomLevelColDataGridViewTextBoxColumn.ReadOnly = true;
            // preCountDataGridViewTextBoxColumn
            this.preCountDataGridViewTextBoxColumn.DataPropertyName = "PreCount";
            this.preCountDataGridViewTextBoxColumn.HeaderText = "瓦片数";
            this.preCountDataGridViewTextBoxColumn.Name = "preCountDataGridViewTextBoxColumn";
            this.preCountDataGridViewTextBoxColumn.ReadOnly = true;
            // PreSize
            this.PreSize.DataPropertyName = "PreSize";
            this.PreSize.HeaderText = "预计大小";
            this.PreSize.Name = "PreSize";
            this.PreSize.ReadOnly = true;
            this.PreSize.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // panel3
            this.panel3.Controls.AddRange(new Control[] {
                this.button3, this.button4, this.button5, this.label10,
                this.threadNum, this.label11});
            this.panel3.Dock = DockStyle.Bottom;
            this.panel3.Size = new Size(200, 60);
            this.panel3.Name = "panel3";
            // button3
            this.button3.Location = new Point(20, 8);
            this.button3.Name = "button3";
            this.button3.Size = new Size(137, 45);
            this.button3.Text = "全选";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // button4
            this.button4.Location = new Point(170, 8);
            this.button4.Name = "button4";
            this.button4.Size = new Size(137, 45);
            this.button4.Text = "反选";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // button5
            this.button5.Location = new Point(320, 8);
            this.button5.Name = "button5";
            this.button5.Size = new Size(137, 45);
            this.button5.Text = "全不选";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            // label10
            this.label10.AutoSize = true;
            this.label10.Location = new Point(520, 16);
            this.label10.Name = "label10";
            this.label10.Text = "线程数";
            // threadNum
            this.threadNum.Location = new Point(640, 10);
            this.threadNum.Maximum = 32;
            this.threadNum.Minimum = 1;
            this.threadNum.Name = "threadNum";
            this.threadNum.Size = new Size(100, 35);
            this.threadNum.Value = 4;
            // label11
            this.label11.AutoSize = true;
            this.label11.Location = new Point(760, 16);
            this.label11.Name = "label11";
            this.label11.Text = "（1-32）";
            // panel1
            this.panel1.Controls.AddRange(new Control[] {
                this.label1, this.txtTaskName, this.label2, this.txtTilePath,
                this.btnTilePath, this.label3, this.textBoxTopLeftLng, this.label6,
                this.textBoxTopLeftLat, this.label7, this.textBoxRightBottomLng, this.label4,
                this.textBoxRightBottomLat, this.label8, this.cbxCoordSys, this.btnCoordTransConfig,
                this.flowLayoutPanel1});
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Size = new Size(200, 330);
            this.panel1.Name = "panel1";
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 20);
            this.label1.Name = "label1";
            this.label1.Text = "任务名称";
            // txtTaskName
            this.txtTaskName.Location = new Point(177, 15);
            this.txtTaskName.Name = "txtTaskName";
            this.txtTaskName.Size = new Size(500, 35);
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new Point(20, 75);
            this.label2.Name = "label2";
            this.label2.Text = "存储路径";
            // txtTilePath
            this.txtTilePath.Location = new Point(177, 70);
            this.txtTilePath.Name = "txtTilePath";
            this.txtTilePath.Size = new Size(1000, 35);
            // btnTilePath
            this.btnTilePath.Location = new Point(1200, 65);
            this.btnTilePath.Name = "btnTilePath";
            this.btnTilePath.Size = new Size(137, 45);
            this.btnTilePath.Text = "浏览...";
            this.btnTilePath.UseVisualStyleBackColor = true;
            this.btnTilePath.Click += new EventHandler(this.btnTilePath_Click);
            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new Point(20, 130);
            this.label3.Name = "label3";
            this.label3.Text = "左上经度";
            // textBoxTopLeftLng
            this.textBoxTopLeftLng.Location = new Point(177, 125);
            this.textBoxTopLeftLng.Name = "textBoxTopLeftLng";
            this.textBoxTopLeftLng.Size = new Size(240, 35);
            this.textBoxTopLeftLng.ReadOnly = true;
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new Point(460, 130);
            this.label6.Name = "label6";
            this.label6.Text = "左上纬度";
            // textBoxTopLeftLat
            this.textBoxTopLeftLat.Location = new Point(617, 125);
            this.textBoxTopLeftLat.Name = "textBoxTopLeftLat";
            this.textBoxTopLeftLat.Size = new Size(240, 35);
            this.textBoxTopLeftLat.ReadOnly = true;
            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new Point(20, 185);
            this.label7.Name = "label7";
            this.label7.Text = "右下经度";
            // textBoxRightBottomLng
            this.textBoxRightBottomLng.Location = new Point(177, 180);
            this.textBoxRightBottomLng.Name = "textBoxRightBottomLng";
            this.textBoxRightBottomLng.Size = new Size(240, 35);
            this.textBoxRightBottomLng.ReadOnly = true;
            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new Point(460, 185);
            this.label4.Name = "label4";
            this.label4.Text = "右下纬度";
            // textBoxRightBottomLat
            this.textBoxRightBottomLat.Location = new Point(617, 180);
            this.textBoxRightBottomLat.Name = "textBoxRightBottomLat";
            this.textBoxRightBottomLat.Size = new Size(240, 35);
            this.textBoxRightBottomLat.ReadOnly = true;
            // label8
            this.label8.AutoSize = true;
            this.label8.Location = new Point(20, 240);
            this.label8.Name = "label8";
            this.label8.Text = "坐标系";
            // cbxCoordSys
            this.cbxCoordSys.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxCoordSys.Location = new Point(177, 235);
            this.cbxCoordSys.Name = "cbxCoordSys";
            this.cbxCoordSys.Size = new Size(600, 32);
            this.cbxCoordSys.SelectedIndexChanged += new EventHandler(this.cbxCoordSys_SelectedIndexChanged);
            // btnCoordTransConfig
            this.btnCoordTransConfig.Location = new Point(800, 230);
            this.btnCoordTransConfig.Name = "btnCoordTransConfig";
            this.btnCoordTransConfig.Size = new Size(137, 45);
            this.btnCoordTransConfig.Text = "投影设置";
            this.btnCoordTransConfig.UseVisualStyleBackColor = true;
            this.btnCoordTransConfig.Visible = false;
            this.btnCoordTransConfig.Click += new EventHandler(this.btnCoordTransConfig_Click);
            // flowLayoutPanel1
            this.flowLayoutPanel1.Controls.AddRange(new Control[] {
                this.chkIsMerge, this.chkIsCut, this.chkOnlyDownloadAnnotation, this.chkIsStoreTiles});
            this.flowLayoutPanel1.Location = new Point(20, 280);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(1400, 45);
            // chkIsMerge
            this.chkIsMerge.AutoSize = true;
            this.chkIsMerge.Name = "chkIsMerge";
            this.chkIsMerge.Text = "合并瓦片";
            this.chkIsMerge.UseVisualStyleBackColor = true;
            this.chkIsMerge.CheckedChanged += new EventHandler(this.chkIsMerge_CheckedChanged);
            // chkIsCut
            this.chkIsCut.AutoSize = true;
            this.chkIsCut.Name = "chkIsCut";
            this.chkIsCut.Text = "裁切";
            this.chkIsCut.UseVisualStyleBackColor = true;
            this.chkIsCut.CheckedChanged += new EventHandler(this.chkIsCut_CheckedChanged);
            // chkOnlyDownloadAnnotation
            this.chkOnlyDownloadAnnotation.AutoSize = true;
            this.chkOnlyDownloadAnnotation.Name = "chkOnlyDownloadAnnotation";
            this.chkOnlyDownloadAnnotation.Text = "只下载注记";
            this.chkOnlyDownloadAnnotation.UseVisualStyleBackColor = true;
            this.chkOnlyDownloadAnnotation.Visible = false;
            // chkIsStoreTiles
            this.chkIsStoreTiles.AutoSize = true;
            this.chkIsStoreTiles.Name = "chkIsStoreTiles";
            this.chkIsStoreTiles.Text = "保留瓦片";
            this.chkIsStoreTiles.UseVisualStyleBackColor = true;
            this.chkIsStoreTiles.Checked = true;
            // panel2
            this.panel2.Controls.AddRange(new Control[] {
                this.label12, this.panel5, this.label14, this.txtRegionPath,
                this.btnRegionPath, this.label15, this.cbFileFormat, this.label16,
                this.cbxCoordSysRegion, this.btnCoordTransConfigRegion, this.ucDisclaimers3});
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Name = "panel2";
            // label12
            this.label12.AutoSize = true;
            this.label12.Location = new Point(20, 25);
            this.label12.Name = "label12";
            this.label12.Text = "行政区";
            // panel5
            this.panel5.Controls.AddRange(new Control[] {
                this.cbProvince, this.cbCity, this.cbPiecearea, this.cbTown});
            this.panel5.Location = new Point(160, 5);
            this.panel5.Size = new Size(800, 60);
            this.panel5.Name = "panel5";
            // cbProvince
            this.cbProvince.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbProvince.Location = new Point(17, 10);
            this.cbProvince.Name = "cbProvince";
            this.cbProvince.Size = new Size(161, 32);
            this.cbProvince.DropDown += new EventHandler(this.cbProvince_DropDown);
            this.cbProvince.SelectedIndexChanged += new EventHandler(this.cbProvince_SelectedIndexChanged);
            // cbCity
            this.cbCity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbCity.Location = new Point(202, 10);
            this.cbCity.Name = "cbCity";
            this.cbCity.Size = new Size(161, 32);
            this.cbCity.DropDown += new EventHandler(this.cbCity_DropDown);
            this.cbCity.SelectedIndexChanged += new EventHandler(this.cbCity_SelectedIndexChanged);
            // cbPiecearea
            this.cbPiecearea.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbPiecearea.Location = new Point(389, 10);
            this.cbPiecearea.Name = "cbPiecearea";
            this.cbPiecearea.Size = new Size(161, 32);
            this.cbPiecearea.DropDown += new EventHandler(this.cbPiecearea_DropDown);
            this.cbPiecearea.SelectedIndexChanged += new EventHandler(this.cbPiecearea_SelectedIndexChanged);
            // cbTown
            this.cbTown.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTown.Location = new Point(581, 10);
            this.cbTown.Name = "cbTown";
            this.cbTown.Size = new Size(161, 32);
            this.cbTown.DropDown += new EventHandler(this.cbTown_DropDown);
            // label14
            this.label14.AutoSize = true;
            this.label14.Location = new Point(20, 90);
            this.label14.Name = "label14";
            this.label14.Text = "存储路径";
            // txtRegionPath
            this.txtRegionPath.Location = new Point(177, 85);
            this.txtRegionPath.Name = "txtRegionPath";
            this.txtRegionPath.Size = new Size(1000, 35);
            // btnRegionPath
            this.btnRegionPath.Location = new Point(1200, 80);
            this.btnRegionPath.Name = "btnRegionPath";
            this.btnRegionPath.Size = new Size(137, 45);
            this.btnRegionPath.Text = "浏览...";
            this.btnRegionPath.UseVisualStyleBackColor = true;
            this.btnRegionPath.Click += new EventHandler(this.btnRegionPath_Click);
            // label15
            this.label15.AutoSize = true;
            this.label15.Location = new Point(20, 150);
            this.label15.Name = "label15";
            this.label15.Text = "文件格式";
            // cbFileFormat
            this.cbFileFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFileFormat.Location = new Point(177, 145);
            this.cbFileFormat.Name = "cbFileFormat";
            this.cbFileFormat.Size = new Size(400, 32);
            // label16
            this.label16.AutoSize = true;
            this.label16.Location = new Point(20, 210);
            this.label16.Name = "label16";
            this.label16.Text = "坐标系";
            // cbxCoordSysRegion
            this.cbxCoordSysRegion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxCoordSysRegion.Location = new Point(177, 205);
            this.cbxCoordSysRegion.Name = "cbxCoordSysRegion";
            this.cbxCoordSysRegion.Size = new Size(600, 32);
            this.cbxCoordSysRegion.SelectedIndexChanged += new EventHandler(this.cbxCoordSysRegion_SelectedIndexChanged);
            // btnCoordTransConfigRegion
            this.btnCoordTransConfigRegion.Location = new Point(800, 200);
            this.btnCoordTransConfigRegion.Name = "btnCoordTransConfigRegion";
            this.btnCoordTransConfigRegion.Size = new Size(137, 45);
            this.btnCoordTransConfigRegion.Text = "投影设置";
            this.btnCoordTransConfigRegion.UseVisualStyleBackColor = true;
            this.btnCoordTransConfigRegion.Visible = false;
            this.btnCoordTransConfigRegion.Click += new EventHandler(this.btnCoordTransConfigRegion_Click);
            // ucDisclaimers3
            this.ucDisclaimers3.Location = new Point(20, 760);
            this.ucDisclaimers3.Name = "ucDisclaimers3";
            // ucBuildingDownloadCfg
            this.ucBuildingDownloadCfg.Location = new Point(0, 0);
            this.ucBuildingDownloadCfg.Name = "ucBuildingDownloadCfg";
            this.ucBuildingDownloadCfg.Piecearea_SelectedIndexChanged += new EventHandler(this.ucBuildingDownloadCfg_Piecearea_SelectedIndexChanged);
            // lblBuildingCountTitle
            this.lblBuildingCountTitle.AutoSize = true;
            this.lblBuildingCountTitle.Location = new Point(20, 290);
            this.lblBuildingCountTitle.Name = "lblBuildingCountTitle";
            this.lblBuildingCountTitle.Text = "建筑数量：";
            this.lblBuildingCountTitle.Visible = false;
            // lblBuildingCount
            this.lblBuildingCount.AutoSize = true;
            this.lblBuildingCount.Location = new Point(200, 290);
            this.lblBuildingCount.Name = "lblBuildingCount";
            this.lblBuildingCount.Text = "";
            // lblBuildingSizeTitle
            this.lblBuildingSizeTitle.AutoSize = true;
            this.lblBuildingSizeTitle.Location = new Point(20, 340);
            this.lblBuildingSizeTitle.Name = "lblBuildingSizeTitle";
            this.lblBuildingSizeTitle.Text = "文件大小：";
            this.lblBuildingSizeTitle.Visible = false;
            // lblBuildingFileSize
            this.lblBuildingFileSize.AutoSize = true;
            this.lblBuildingFileSize.Location = new Point(200, 340);
            this.lblBuildingFileSize.Name = "lblBuildingFileSize";
            this.lblBuildingFileSize.Text = "";
            // chkBuildingSampleData
            this.chkBuildingSampleData.AutoSize = true;
            this.chkBuildingSampleData.Location = new Point(20, 400);
            this.chkBuildingSampleData.Name = "chkBuildingSampleData";
            this.chkBuildingSampleData.Text = "下载示例数据";
            this.chkBuildingSampleData.UseVisualStyleBackColor = true;
            // ucDisclaimers1
            this.ucDisclaimers1.Location = new Point(20, 760);
            this.ucDisclaimers1.Name = "ucDisclaimers1";
            // ucPOIDownloadCfg
            this.ucPOIDownloadCfg.Location = new Point(0, 0);
            this.ucPOIDownloadCfg.Name = "ucPOIDownloadCfg";
            this.ucPOIDownloadCfg.Piecearea_SelectedIndexChanged += new EventHandler(this.ucPOIDownloadCfg_Piecearea_SelectedIndexChanged);
            // lblPOICountTitle
            this.lblPOICountTitle.AutoSize = true;
            this.lblPOICountTitle.Location = new Point(20, 290);
            this.lblPOICountTitle.Name = "lblPOICountTitle";
            this.lblPOICountTitle.Text = "POI数量：";
            this.lblPOICountTitle.Visible = false;
            // lblPOICount
            this.lblPOICount.AutoSize = true;
            this.lblPOICount.Location = new Point(200, 290);
            this.lblPOICount.Name = "lblPOICount";
            this.lblPOICount.Text = "";
            // lblPOIFileSizeTitle
            this.lblPOIFileSizeTitle.AutoSize = true;
            this.lblPOIFileSizeTitle.Location = new Point(20, 340);
            this.lblPOIFileSizeTitle.Name = "lblPOIFileSizeTitle";
            this.lblPOIFileSizeTitle.Text = "文件大小：";
            this.lblPOIFileSizeTitle.Visible = false;
            // lblPOIFileSize
            this.lblPOIFileSize.AutoSize = true;
            this.lblPOIFileSize.Location = new Point(200, 340);
            this.lblPOIFileSize.Name = "lblPOIFileSize";
            this.lblPOIFileSize.Text = "";
            // chkPOISampleData
            this.chkPOISampleData.AutoSize = true;
            this.chkPOISampleData.Location = new Point(20, 400);
            this.chkPOISampleData.Name = "chkPOISampleData";
            this.chkPOISampleData.Text = "下载示例数据";
            this.chkPOISampleData.UseVisualStyleBackColor = true;
            // ucDisclaimers2
            this.ucDisclaimers2.Location = new Point(20, 760);
            this.ucDisclaimers2.Name = "ucDisclaimers2";
            // panel6
            this.panel6.Controls.AddRange(new Control[] {
                this.label13, this.ucRegionDEM, this.label19, this.txtDEMPath,
                this.btnDEMPath, this.lblDEMFileSizeTitle, this.label23, this.ucDisclaimers4});
            this.panel6.Dock = DockStyle.Fill;
            this.panel6.Name = "panel6";
            // label13
            this.label13.AutoSize = true;
            this.label13.Location = new Point(20, 25);
            this.label13.Name = "label13";
            this.label13.Text = "省份";
            // ucRegionDEM
            this.ucRegionDEM.Location = new Point(160, 5);
            this.ucRegionDEM.Name = "ucRegionDEM";
            this.ucRegionDEM.Province_SelectedIndexChanged += new EventHandler(this.ucRegionDEM_Province_SelectedIndexChanged);
            // label19
            this.label19.AutoSize = true;
            this.label19.Location = new Point(20, 90);
            this.label19.Name = "label19";
            this.label19.Text = "存储路径";
            // txtDEMPath
            this.txtDEMPath.Location = new Point(177, 85);
            this.txtDEMPath.Name = "txtDEMPath";
            this.txtDEMPath.Size = new Size(1000, 35);
            // btnDEMPath
            this.btnDEMPath.Location = new Point(1200, 80);
            this.btnDEMPath.Name = "btnDEMPath";
            this.btnDEMPath.Size = new Size(137, 45);
            this.btnDEMPath.Text = "浏览...";
            this.btnDEMPath.UseVisualStyleBackColor = true;
            this.btnDEMPath.Click += new EventHandler(this.btnDEMPath_Click);
            // lblDEMFileSizeTitle
            this.lblDEMFileSizeTitle.AutoSize = true;
            this.lblDEMFileSizeTitle.Location = new Point(20, 150);
            this.lblDEMFileSizeTitle.Name = "lblDEMFileSizeTitle";
            this.lblDEMFileSizeTitle.Text = "文件大小：";
            this.lblDEMFileSizeTitle.Visible = false;
            // label23
            this.label23.AutoSize = true;
            this.label23.Location = new Point(200, 150);
            this.label23.Name = "label23";
            this.label23.Text = "";
            // ucDisclaimers4
            this.ucDisclaimers4.Location = new Point(20, 760);
            this.ucDisclaimers4.Name = "ucDisclaimers4";
            // panel7
            this.panel7.Controls.AddRange(new Control[] {
                this.lblModelCountTitle, this.lblModelCount, this.lblModelFileSizeTitle, this.lblModelFileSize,
                this.label32, this.ucRegionBuildingModel, this.label33, this.txtModelPath,
                this.btnModelPath});
            this.panel7.Dock = DockStyle.Fill;
            this.panel7.Name = "panel7";
            // label32
            this.label32.AutoSize = true;
            this.label32.Location = new Point(20, 25);
            this.label32.Name = "label32";
            this.label32.Text = "行政区";
            // ucRegionBuildingModel
            this.ucRegionBuildingModel.Location = new Point(160, 5);
            this.ucRegionBuildingModel.Name = "ucRegionBuildingModel";
            this.ucRegionBuildingModel.Piecearea_SelectedIndexChanged += new EventHandler(this.ucRegionModel_Piecearea_SelectedIndexChanged);
            // label33
            this.label33.AutoSize = true;
            this.label33.Location = new Point(20, 90);
            this.label33.Name = "label33";
            this.label33.Text = "存储路径";
            // txtModelPath
            this.txtModelPath.Location = new Point(177, 85);
            this.txtModelPath.Name = "txtModelPath";
            this.txtModelPath.Size = new Size(1000, 35);
            // btnModelPath
            this.btnModelPath.Location = new Point(1200, 80);
            this.btnModelPath.Name = "btnModelPath";
            this.btnModelPath.Size = new Size(137, 45);
            this.btnModelPath.Text = "浏览...";
            this.btnModelPath.UseVisualStyleBackColor = true;
            this.btnModelPath.Click += new EventHandler(this.btnModelPath_Click);
            // lblModelCountTitle
            this.lblModelCountTitle.AutoSize = true;
            this.lblModelCountTitle.Location = new Point(20, 150);
            this.lblModelCountTitle.Name = "lblModelCountTitle";
            this.lblModelCountTitle.Text = "模型数量：";
            this.lblModelCountTitle.Visible = false;
            // lblModelCount
            this.lblModelCount.AutoSize = true;
            this.lblModelCount.Location = new Point(200, 150);
            this.lblModelCount.Name = "lblModelCount";
            this.lblModelCount.Text = "";
            // lblModelFileSizeTitle
            this.lblModelFileSizeTitle.AutoSize = true;
            this.lblModelFileSizeTitle.Location = new Point(20, 200);
            this.lblModelFileSizeTitle.Name = "lblModelFileSizeTitle";
            this.lblModelFileSizeTitle.Text = "文件大小：";
            this.lblModelFileSizeTitle.Visible = false;
            // lblModelFileSize
            this.lblModelFileSize.AutoSize = true;
            this.lblModelFileSize.Location = new Point(200, 200);
            this.lblModelFileSize.Name = "lblModelFileSize";
            this.lblModelFileSize.Text = "";
            // ucRoadDownloadCfg
            this.ucRoadDownloadCfg.Location = new Point(0, 0);
            this.ucRoadDownloadCfg.Name = "ucRoadDownloadCfg";
            this.ucRoadDownloadCfg.Piecearea_SelectedIndexChanged += new EventHandler(this.ucRoadDownloadCfg_Piecearea_SelectedIndexChanged);
            // lblRoadCountTitle
            this.lblRoadCountTitle.AutoSize = true;
            this.lblRoadCountTitle.Location = new Point(20, 290);
            this.lblRoadCountTitle.Name = "lblRoadCountTitle";
            this.lblRoadCountTitle.Text = "道路数量：";
            this.lblRoadCountTitle.Visible = false;
            // lblRoadCount
            this.lblRoadCount.AutoSize = true;
            this.lblRoadCount.Location = new Point(200, 290);
            this.lblRoadCount.Name = "lblRoadCount";
            this.lblRoadCount.Text = "";
            // lblRoadSizeTitle
            this.lblRoadSizeTitle.AutoSize = true;
            this.lblRoadSizeTitle.Location = new Point(20, 340);
            this.lblRoadSizeTitle.Name = "lblRoadSizeTitle";
            this.lblRoadSizeTitle.Text = "文件大小：";
            this.lblRoadSizeTitle.Visible = false;
            // lblRoadFileSize
            this.lblRoadFileSize.AutoSize = true;
            this.lblRoadFileSize.Location = new Point(200, 340);
            this.lblRoadFileSize.Name = "lblRoadFileSize";
            this.lblRoadFileSize.Text = "";
            // chkRoadSampleData
            this.chkRoadSampleData.AutoSize = true;
            this.chkRoadSampleData.Location = new Point(20, 400);
            this.chkRoadSampleData.Name = "chkRoadSampleData";
            this.chkRoadSampleData.Text = "下载示例数据";
            this.chkRoadSampleData.UseVisualStyleBackColor = true;
            // ucDisclaimers5
            this.ucDisclaimers5.Location = new Point(20, 760);
            this.ucDisclaimers5.Name = "ucDisclaimers5";
            // ucOtherVectorDownloadCfg
            this.ucOtherVectorDownloadCfg.Location = new Point(0, 0);
            this.ucOtherVectorDownloadCfg.Name = "ucOtherVectorDownloadCfg";
            this.ucOtherVectorDownloadCfg.Piecearea_SelectedIndexChanged += new EventHandler(this.ucOtherVectorDownloadCfg_Piecearea_SelectedIndexChanged);
            // chkWaterway
            this.chkWaterway.AutoSize = true;
            this.chkWaterway.Location = new Point(20, 280);
            this.chkWaterway.Name = "chkWaterway";
            this.chkWaterway.Text = "河流";
            this.chkWaterway.UseVisualStyleBackColor = true;
            this.chkWaterway.CheckedChanged += new EventHandler(this.chkWaterway_CheckedChanged);
            // lblWaterwayCountTitle
            this.lblWaterwayCountTitle.AutoSize = true;
            this.lblWaterwayCountTitle.Location = new Point(300, 280);
            this.lblWaterwayCountTitle.Name = "lblWaterwayCountTitle";
            this.lblWaterwayCountTitle.Text = "数量：";
            this.lblWaterwayCountTitle.Visible = false;
            // lblWaterwayCount
            this.lblWaterwayCount.AutoSize = true;
            this.lblWaterwayCount.Location = new Point(420, 280);
            this.lblWaterwayCount.Name = "lblWaterwayCount";
            this.lblWaterwayCount.Text = "";
            // lblWaterwaySizeTitle
            this.lblWaterwaySizeTitle.AutoSize = true;
            this.lblWaterwaySizeTitle.Location = new Point(620, 280);
            this.lblWaterwaySizeTitle.Name = "lblWaterwaySizeTitle";
            this.lblWaterwaySizeTitle.Text = "大小：";
            this.lblWaterwaySizeTitle.Visible = false;
            // lblWaterwayFileSize
            this.lblWaterwayFileSize.AutoSize = true;
            this.lblWaterwayFileSize.Location = new Point(740, 280);
            this.lblWaterwayFileSize.Name = "lblWaterwayFileSize";
            this.lblWaterwayFileSize.Text = "";
            // chkWater
            this.chkWater.AutoSize = true;
            this.chkWater.Location = new Point(20, 325);
            this.chkWater.Name = "chkWater";
            this.chkWater.Text = "水系面";
            this.chkWater.UseVisualStyleBackColor = true;
            this.chkWater.CheckedChanged += new EventHandler(this.chkWater_CheckedChanged);
            // lblWaterCountTitle
            this.lblWaterCountTitle.AutoSize = true;
            this.lblWaterCountTitle.Location = new Point(300, 325);
            this.lblWaterCountTitle.Name = "lblWaterCountTitle";
            this.lblWaterCountTitle.Text = "数量：";
            this.lblWaterCountTitle.Visible = false;
            // lblWaterCount
            this.lblWaterCount.AutoSize = true;
            this.lblWaterCount.Location = new Point(420, 325);
            this.lblWaterCount.Name = "lblWaterCount";
            this.lblWaterCount.Text = "";
            // lblWaterSizeTitle
            this.lblWaterSizeTitle.AutoSize = true;
            this.lblWaterSizeTitle.Location = new Point(620, 325);
            this.lblWaterSizeTitle.Name = "lblWaterSizeTitle";
            this.lblWaterSizeTitle.Text = "大小：";
            this.lblWaterSizeTitle.Visible = false;
            // lblWaterFileSize
            this.lblWaterFileSize.AutoSize = true;
            this.lblWaterFileSize.Location = new Point(740, 325);
            this.lblWaterFileSize.Name = "lblWaterFileSize";
            this.lblWaterFileSize.Text = "";
            // chkRailway
            this.chkRailway.AutoSize = true;
            this.chkRailway.Location = new Point(20, 370);
            this.chkRailway.Name = "chkRailway";
            this.chkRailway.Text = "铁路";
            this.chkRailway.UseVisualStyleBackColor = true;
            this.chkRailway.CheckedChanged += new EventHandler(this.chkRailway_CheckedChanged);
            // lblRailwayCountTitle
            this.lblRailwayCountTitle.AutoSize = true;
            this.lblRailwayCountTitle.Location = new Point(300, 370);
            this.lblRailwayCountTitle.Name = "lblRailwayCountTitle";
            this.lblRailwayCountTitle.Text = "数量：";
            this.lblRailwayCountTitle.Visible = false;
            // lblRailwayCount
            this.lblRailwayCount.AutoSize = true;
            this.lblRailwayCount.Location = new Point(420, 370);
            this.lblRailwayCount.Name = "lblRailwayCount";
            this.lblRailwayCount.Text = "";
            // lblRailwaySizeTitle
            this.lblRailwaySizeTitle.AutoSize = true;
            this.lblRailwaySizeTitle.Location = new Point(620, 370);
            this.lblRailwaySizeTitle.Name = "lblRailwaySizeTitle";
            this.lblRailwaySizeTitle.Text = "大小：";
            this.lblRailwaySizeTitle.Visible = false;
            // lblRailwayFileSize
            this.lblRailwayFileSize.AutoSize = true;
            this.lblRailwayFileSize.Location = new Point(740, 370);
            this.lblRailwayFileSize.Name = "lblRailwayFileSize";
            this.lblRailwayFileSize.Text = "";
            // chkLanduse
            this.chkLanduse.AutoSize = true;
            this.chkLanduse.Location = new Point(20, 415);
            this.chkLanduse.Name = "chkLanduse";
            this.chkLanduse.Text = "土地利用";
            this.chkLanduse.UseVisualStyleBackColor = true;
            this.chkLanduse.CheckedChanged += new EventHandler(this.chkLanduse_CheckedChanged);
            // lblLanduseCountTitle
            this.lblLanduseCountTitle.AutoSize = true;
            this.lblLanduseCountTitle.Location = new Point(300, 415);
            this.lblLanduseCountTitle.Name = "lblLanduseCountTitle";
            this.lblLanduseCountTitle.Text = "数量：";
            this.lblLanduseCountTitle.Visible = false;
            // lblLanduseCount
            this.lblLanduseCount.AutoSize = true;
            this.lblLanduseCount.Location = new Point(420, 415);
            this.lblLanduseCount.Name = "lblLanduseCount";
            this.lblLanduseCount.Text = "";
            // lblLanduseSizeTitle
            this.lblLanduseSizeTitle.AutoSize = true;
            this.lblLanduseSizeTitle.Location = new Point(620, 415);
            this.lblLanduseSizeTitle.Name = "lblLanduseSizeTitle";
            this.lblLanduseSizeTitle.Text = "大小：";
            this.lblLanduseSizeTitle.Visible = false;
            // lblLanduseFileSize
            this.lblLanduseFileSize.AutoSize = true;
            this.lblLanduseFileSize.Location = new Point(740, 415);
            this.lblLanduseFileSize.Name = "lblLanduseFileSize";
            this.lblLanduseFileSize.Text = "";
            // chkTrafficPoint
            this.chkTrafficPoint.AutoSize = true;
            this.chkTrafficPoint.Location = new Point(20, 460);
            this.chkTrafficPoint.Name = "chkTrafficPoint";
            this.chkTrafficPoint.Text = "交通设施点";
            this.chkTrafficPoint.UseVisualStyleBackColor = true;
            this.chkTrafficPoint.CheckedChanged += new EventHandler(this.chkTrafficPoint_CheckedChanged);
            // lblTrafficPointCountTitle
            this.lblTrafficPointCountTitle.AutoSize = true;
            this.lblTrafficPointCountTitle.Location = new Point(300, 460);
            this.lblTrafficPointCountTitle.Name = "lblTrafficPointCountTitle";
            this.lblTrafficPointCountTitle.Text = "数量：";
            this.lblTrafficPointCountTitle.Visible = false;
            // lblTrafficPointCount
            this.lblTrafficPointCount.AutoSize = true;
            this.lblTrafficPointCount.Location = new Point(420, 460);
            this.lblTrafficPointCount.Name = "lblTrafficPointCount";
            this.lblTrafficPointCount.Text = "";
            // lblTrafficPointSizeTitle
            this.lblTrafficPointSizeTitle.AutoSize = true;
            this.lblTrafficPointSizeTitle.Location = new Point(620, 460);
            this.lblTrafficPointSizeTitle.Name = "lblTrafficPointSizeTitle";
            this.lblTrafficPointSizeTitle.Text = "大小：";
            this.lblTrafficPointSizeTitle.Visible = false;
            // lblTrafficPointFileSize
            this.lblTrafficPointFileSize.AutoSize = true;
            this.lblTrafficPointFileSize.Location = new Point(740, 460);
            this.lblTrafficPointFileSize.Name = "lblTrafficPointFileSize";
            this.lblTrafficPointFileSize.Text = "";
            // chkTrafficPolygon
            this.chkTrafficPolygon.AutoSize = true;
            this.chkTrafficPolygon.Location = new Point(20, 505);
            this.chkTrafficPolygon.Name = "chkTrafficPolygon";
            this.chkTrafficPolygon.Text = "交通设施面";
            this.chkTrafficPolygon.UseVisualStyleBackColor = true;
            this.chkTrafficPolygon.CheckedChanged += new EventHandler(this.chkTrafficPolygon_CheckedChanged);
            // lblTrafficPolygonCountTitle
            this.lblTrafficPolygonCountTitle.AutoSize = true;
            this.lblTrafficPolygonCountTitle.Location = new Point(300, 505);
            this.lblTrafficPolygonCountTitle.Name = "lblTrafficPolygonCountTitle";
            this.lblTrafficPolygonCountTitle.Text = "数量：";
            this.lblTrafficPolygonCountTitle.Visible = false;
            // lblTrafficPolygonCount
            this.lblTrafficPolygonCount.AutoSize = true;
            this.lblTrafficPolygonCount.Location = new Point(420, 505);
            this.lblTrafficPolygonCount.Name = "lblTrafficPolygonCount";
            this.lblTrafficPolygonCount.Text = "";
            // lblTrafficPolygonSizeTitle
            this.lblTrafficPolygonSizeTitle.AutoSize = true;
            this.lblTrafficPolygonSizeTitle.Location = new Point(620, 505);
            this.lblTrafficPolygonSizeTitle.Name = "lblTrafficPolygonSizeTitle";
            this.lblTrafficPolygonSizeTitle.Text = "大小：";
            this.lblTrafficPolygonSizeTitle.Visible = false;
            // lblTrafficPolygonFileSize
            this.lblTrafficPolygonFileSize.AutoSize = true;
            this.lblTrafficPolygonFileSize.Location = new Point(740, 505);
            this.lblTrafficPolygonFileSize.Name = "lblTrafficPolygonFileSize";
            this.lblTrafficPolygonFileSize.Text = "";
            // chkTransportPoint
            this.chkTransportPoint.AutoSize = true;
            this.chkTransportPoint.Location = new Point(20, 550);
            this.chkTransportPoint.Name = "chkTransportPoint";
            this.chkTransportPoint.Text = "交通运输点";
            this.chkTransportPoint.UseVisualStyleBackColor = true;
            this.chkTransportPoint.CheckedChanged += new EventHandler(this.chkTransportPoint_CheckedChanged);
            // lblTransportPointCountTitle
            this.lblTransportPointCountTitle.AutoSize = true;
            this.lblTransportPointCountTitle.Location = new Point(300, 550);
            this.lblTransportPointCountTitle.Name = "lblTransportPointCountTitle";
            this.lblTransportPointCountTitle.Text = "数量：";
            this.lblTransportPointCountTitle.Visible = false;
            // lblTransportPointCount
            this.lblTransportPointCount.AutoSize = true;
            this.lblTransportPointCount.Location = new Point(420, 550);
            this.lblTransportPointCount.Name = "lblTransportPointCount";
            this.lblTransportPointCount.Text = "";
            // lblTransportPointSizeTitle
            this.lblTransportPointSizeTitle.AutoSize = true;
            this.lblTransportPointSizeTitle.Location = new Point(620, 550);
            this.lblTransportPointSizeTitle.Name = "lblTransportPointSizeTitle";
            this.lblTransportPointSizeTitle.Text = "大小：";
            this.lblTransportPointSizeTitle.Visible = false;
            // lblTransportPointFileSize
            this.lblTransportPointFileSize.AutoSize = true;
            this.lblTransportPointFileSize.Location = new Point(740, 550);
            this.lblTransportPointFileSize.Name = "lblTransportPointFileSize";
            this.lblTransportPointFileSize.Text = "";
            // chkTransportPolygon
            this.chkTransportPolygon.AutoSize = true;
            this.chkTransportPolygon.Location = new Point(20, 595);
            this.chkTransportPolygon.Name = "chkTransportPolygon";
            this.chkTransportPolygon.Text = "交通运输面";
            this.chkTransportPolygon.UseVisualStyleBackColor = true;
            this.chkTransportPolygon.CheckedChanged += new EventHandler(this.chkTransportPolygon_CheckedChanged);
            // lblTransportPolygonCountTitle
            this.lblTransportPolygonCountTitle.AutoSize = true;
            this.lblTransportPolygonCountTitle.Location = new Point(300, 595);
            this.lblTransportPolygonCountTitle.Name = "lblTransportPolygonCountTitle";
            this.lblTransportPolygonCountTitle.Text = "数量：";
            this.lblTransportPolygonCountTitle.Visible = false;
            // lblTransportPolygonCount
            this.lblTransportPolygonCount.AutoSize = true;
            this.lblTransportPolygonCount.Location = new Point(420, 595);
            this.lblTransportPolygonCount.Name = "lblTransportPolygonCount";
            this.lblTransportPolygonCount.Text = "";
            // lblTransportPolygonSizeTitle
            this.lblTransportPolygonSizeTitle.AutoSize = true;
            this.lblTransportPolygonSizeTitle.Location = new Point(620, 595);
            this.lblTransportPolygonSizeTitle.Name = "lblTransportPolygonSizeTitle";
            this.lblTransportPolygonSizeTitle.Text = "大小：";
            this.lblTransportPolygonSizeTitle.Visible = false;
            // lblTransportPolygonFileSize
            this.lblTransportPolygonFileSize.AutoSize = true;
            this.lblTransportPolygonFileSize.Location = new Point(740, 595);
            this.lblTransportPolygonFileSize.Name = "lblTransportPolygonFileSize";
            this.lblTransportPolygonFileSize.Text = "";
            // chkOtherVectorSampleData
            this.chkOtherVectorSampleData.AutoSize = true;
            this.chkOtherVectorSampleData.Location = new Point(20, 650);
            this.chkOtherVectorSampleData.Name = "chkOtherVectorSampleData";
            this.chkOtherVectorSampleData.Text = "下载示例数据";
            this.chkOtherVectorSampleData.UseVisualStyleBackColor = true;
            // ucDisclaimers6
            this.ucDisclaimers6.Location = new Point(20, 760);
            this.ucDisclaimers6.Name = "ucDisclaimers6";
            // DownloadCfgForm
            this.AutoScaleDimensions = new SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1600, 990);
            this.Controls.AddRange(new Control[] { this.tabControl1, this.flowLayoutPanel2, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadCfgForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "下载设置";
            ((System.ComponentModel.ISupportInitialize)(this.downloadLevelCfgBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.threadNum)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            this.tabPage7.PerformLayout();
            this.tabPage8.ResumeLayout(false);
            this.tabPage8.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panelLevel.ResumeLayout(false);
            this.panelLevel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
