using System;
using System.Windows.Forms;

namespace GMapDownload
{
    /// <summary>
    /// 高斯-克吕格投影设置：带宽、中央经线与坐标是否含带号。
    /// </summary>
    public class CoordTransConfigForm : Form
    {
        private ComboBox cbZoneWidth;
        private NumericUpDown numMeridian;
        private CheckBox chkContianProjNO;
        private Button btnOK;
        private Button btnCancel;

        public CoordTransConfigForm()
        {
            InitializeComponent();
            // Index 0 makes ZoneWidth start at 3, and any other index reads as 6.
            this.cbZoneWidth.SelectedIndex = 0;
        }

        /// <summary>
        /// 带宽（3度或6度）
        /// </summary>
        public double ZoneWidth { get { return this.cbZoneWidth.SelectedIndex == 0 ? 3 : 6; } }

        /// <summary>
        /// 中央经线
        /// </summary>
        public double Meridian { get { return (double)this.numMeridian.Value; } }

        /// <summary>
        /// 坐标是否含带号
        /// </summary>
        public bool IsContianProjNO { get { return this.chkContianProjNO.Checked; } }

        /// <summary>
        /// Meridian accepts -180 to 180 with one decimal, and the zone-number box starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            var lblZoneWidth = new Label();
            var lblMeridian = new Label();
            this.cbZoneWidth = new ComboBox();
            this.numMeridian = new NumericUpDown();
            this.chkContianProjNO = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numMeridian)).BeginInit();
            this.SuspendLayout();

            lblZoneWidth.AutoSize = true;
            lblZoneWidth.Location = new System.Drawing.Point(30, 30);
            lblZoneWidth.Text = "带宽";

            this.cbZoneWidth.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbZoneWidth.Items.AddRange(new object[] { "3度带", "6度带" });
            this.cbZoneWidth.Location = new System.Drawing.Point(180, 25);
            this.cbZoneWidth.Size = new System.Drawing.Size(240, 32);

            lblMeridian.AutoSize = true;
            lblMeridian.Location = new System.Drawing.Point(30, 90);
            lblMeridian.Text = "中央经线";

            this.numMeridian.DecimalPlaces = 1;
            this.numMeridian.Maximum = 180;
            this.numMeridian.Minimum = -180;
            this.numMeridian.Location = new System.Drawing.Point(180, 85);
            this.numMeridian.Size = new System.Drawing.Size(240, 32);

            this.chkContianProjNO.AutoSize = true;
            this.chkContianProjNO.Checked = true;
            this.chkContianProjNO.Location = new System.Drawing.Point(180, 145);
            this.chkContianProjNO.Text = "坐标含带号";

            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(120, 210);
            this.btnOK.Size = new System.Drawing.Size(137, 47);
            this.btnOK.Text = "确定";

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(283, 210);
            this.btnCancel.Size = new System.Drawing.Size(137, 47);
            this.btnCancel.Text = "取消";

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 290);
            this.Controls.AddRange(new Control[] { lblZoneWidth, this.cbZoneWidth, lblMeridian, this.numMeridian, this.chkContianProjNO, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "投影设置";
            ((System.ComponentModel.ISupportInitialize)(this.numMeridian)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
