using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VeldaVia.IO.Format;

namespace GMapDownload
{
    /// <summary>
    /// 矢量数据（建筑、POI、道路、其他矢量）下载配置：区域、存储路径、文件格式与坐标系。
    /// </summary>
    public class UCVectorDownloadCfg : UserControl
    {
        internal UCRegion ucRegion;
        private TextBox txtFolderPath;
        private Button btnFolderPath;
        private ComboBox cbFileFormat;
        private ComboBox cbxCoordSys;

        public UCVectorDownloadCfg()
        {
            InitializeComponent();
            // 可写的矢量格式，与区域页签相同：数据库、PDF与图片格式除外
            this.cbFileFormat.DataSource = FileFormatModel.FileFormats.Where(x => x.IsOutputEnabled && !(x is DatabaseFormatModel || x is PDFFormatModel || x is ImageFormatModel)).ToList();
            // This names a property of the items as a string, so the compiler does not catch a
            // rename.
            this.cbFileFormat.DisplayMember = "Display";
        }

        /// <summary>
        /// 区域的片区改变时发生
        /// </summary>
        public event EventHandler Piecearea_SelectedIndexChanged
        {
            // Handlers go onto the inner UCRegion, so ucRegion must exist before anyone
            // subscribes.
            add { this.ucRegion.Piecearea_SelectedIndexChanged += value; }
            remove { this.ucRegion.Piecearea_SelectedIndexChanged -= value; }
        }

        /// <summary>
        /// 存储路径
        /// </summary>
        public string FolderPath
        {
            get { return this.txtFolderPath.Text; }
            set { this.txtFolderPath.Text = value; }
        }

        /// <summary>
        /// 输出的文件格式
        /// </summary>
        public FileFormatModel FileFormat
        {
            get { return this.cbFileFormat.SelectedItem as FileFormatModel; }
        }

        /// <summary>
        /// 坐标系方案列表：键是方案标识，值是显示的文字
        /// </summary>
        public Dictionary<string, string> CoordSystems
        {
            get
            {
                BindingSource bs = this.cbxCoordSys.DataSource as BindingSource;
                // Gives null when nothing is bound. The as cast also gives null when the binding
                // holds something other than this dictionary type.
                if (bs == null || bs.DataSource == null) { return null; }
                return bs.DataSource as Dictionary<string, string>;
            }
            set
            {
                // ComboBox.DataSource takes only an IList or IListSource, and Dictionary is
                // neither, so the dictionary is wrapped in a BindingSource.
                BindingSource bs = new BindingSource();
                bs.DataSource = value;
                this.cbxCoordSys.DataSource = bs;
                // The bound items are KeyValuePair<string, string>, hence Value for the text and
                // Key for the value.
                this.cbxCoordSys.DisplayMember = "Value";
                this.cbxCoordSys.ValueMember = "Key";
            }
        }

        /// <summary>
        /// 已选中的坐标系
        /// </summary>
        public KeyValuePair<string, string>? SelectedCoordSys
        {
            // No selection gives null. Any other item must be a KeyValuePair<string, string>, or
            // the cast throws.
            get { return (KeyValuePair<string, string>?)this.cbxCoordSys.SelectedItem; }
            // A pair with the same key and text as a bound item selects it, since KeyValuePair
            // compares by its fields.
            set { this.cbxCoordSys.SelectedItem = value; }
        }

        /// <summary>
        /// 输出投影的带宽
        /// </summary>
        public double? ZoneWidth { get; set; }

        /// <summary>
        /// 输出投影的中央经线
        /// </summary>
        public double? Meridian { get; set; }

        /// <summary>
        /// 输出坐标是否含带号
        /// </summary>
        public bool? IsContianProjNO { get; set; }

        private void btnFolderPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialogEx dialog = new FolderBrowserDialogEx();
            dialog.Description = "请选择一个文件夹";
            dialog.ShowNewFolderButton = true;
            // Only an existing folder is preset, so the dialog never opens on a missing path.
            if (Directory.Exists(FolderPath))
            {
                dialog.SelectedPath = FolderPath;
            }
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            // The folder is checked again because it may have been removed while the dialog was
            // open.
            if (dialog.ShowDialog() == DialogResult.OK && Directory.Exists(dialog.SelectedPath))
            {
                FolderPath = dialog.SelectedPath;
            }
        }

        private void InitializeComponent()
        {
            var lblRegion = new Label();
            var lblFolderPath = new Label();
            var lblFileFormat = new Label();
            var lblCoordSys = new Label();
            this.ucRegion = new UCRegion();
            this.txtFolderPath = new TextBox();
            this.btnFolderPath = new Button();
            this.cbFileFormat = new ComboBox();
            this.cbxCoordSys = new ComboBox();
            this.SuspendLayout();

            lblRegion.AutoSize = true;
            lblRegion.Location = new System.Drawing.Point(20, 25);
            lblRegion.Text = "行政区";
            this.ucRegion.Location = new System.Drawing.Point(160, 5);

            lblFolderPath.AutoSize = true;
            lblFolderPath.Location = new System.Drawing.Point(20, 90);
            lblFolderPath.Text = "存储路径";
            this.txtFolderPath.Location = new System.Drawing.Point(177, 85);
            this.txtFolderPath.Size = new System.Drawing.Size(1000, 35);
            this.btnFolderPath.Location = new System.Drawing.Point(1200, 80);
            this.btnFolderPath.Size = new System.Drawing.Size(137, 45);
            this.btnFolderPath.Text = "浏览...";
            this.btnFolderPath.Click += new EventHandler(this.btnFolderPath_Click);

            lblFileFormat.AutoSize = true;
            lblFileFormat.Location = new System.Drawing.Point(20, 150);
            lblFileFormat.Text = "文件格式";
            this.cbFileFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFileFormat.Location = new System.Drawing.Point(177, 145);
            this.cbFileFormat.Size = new System.Drawing.Size(400, 32);

            lblCoordSys.AutoSize = true;
            lblCoordSys.Location = new System.Drawing.Point(20, 210);
            lblCoordSys.Text = "坐标系";
            this.cbxCoordSys.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxCoordSys.Location = new System.Drawing.Point(177, 205);
            this.cbxCoordSys.Size = new System.Drawing.Size(600, 32);

            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.AddRange(new Control[] { lblRegion, this.ucRegion, lblFolderPath, this.txtFolderPath, this.btnFolderPath, lblFileFormat, this.cbFileFormat, lblCoordSys, this.cbxCoordSys });
            this.Size = new System.Drawing.Size(1500, 260);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
