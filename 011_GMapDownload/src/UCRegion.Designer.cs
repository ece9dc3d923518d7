namespace GMapDownload
{
    partial class UCRegion
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.cbCity = new System.Windows.Forms.ComboBox();
            this.cbTown = new System.Windows.Forms.ComboBox();
            this.cbPiecearea = new System.Windows.Forms.ComboBox();
            this.cbProvince = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cbCity
            // 
            this.cbCity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCity.FormattingEnabled = true;
            this.cbCity.Location = new System.Drawing.Point(202, 10);
            this.cbCity.Name = "cbCity";
            this.cbCity.Size = new System.Drawing.Size(161, 32);
            this.cbCity.TabIndex = 17;
            this.cbCity.DropDown += new System.EventHandler(this.cbCity_DropDown);
            this.cbCity.SelectedIndexChanged += new System.EventHandler(this.cbCity_SelectedIndexChanged);
            // 
            // cbTown
            // 
            this.cbTown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTown.FormattingEnabled = true;
            this.cbTown.Location = new System.Drawing.Point(581, 13);
            this.cbTown.Name = "cbTown";
            this.cbTown.Size = new System.Drawing.Size(161, 32);
            this.cbTown.TabIndex = 18;
            this.cbTown.DropDown += new System.EventHandler(this.cbTown_DropDown);
            // 
            // cbPiecearea
            // 
            this.cbPiecearea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPiecearea.FormattingEnabled = true;
            this.cbPiecearea.Location = new System.Drawing.Point(389, 13);
            this.cbPiecearea.Name = "cbPiecearea";
            this.cbPiecearea.Size = new System.Drawing.Size(161, 32);
            this.cbPiecearea.TabIndex = 19;
            this.cbPiecearea.DropDown += new System.EventHandler(this.cbPiecearea_DropDown);
            this.cbPiecearea.SelectedIndexChanged += new System.EventHandler(this.cbPiecearea_SelectedIndexChanged);
            // 
            // cbProvince
            // 
            this.cbProvince.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProvince.FormattingEnabled = true;
            this.cbProvince.Location = new System.Drawing.Point(17, 10);
            this.cbProvince.Name = "cbProvince";
            this.cbProvince.Size = new System.Drawing.Size(161, 32);
            this.cbProvince.TabIndex = 20;
            this.cbProvince.DropDown += new System.EventHandler(this.cbProvince_DropDown);
            this.cbProvince.SelectedIndexChanged += new System.EventHandler(this.cbProvince_SelectedIndexChanged);
            // 
            // UCRegion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbCity);
            this.Controls.Add(this.cbTown);
            this.Controls.Add(this.cbPiecearea);
            this.Controls.Add(this.cbProvince);
            this.Name = "UCRegion";
            this.Size = new System.Drawing.Size(759, 55);
            this.ResumeLayout(false);

        }

        #endregion
        internal System.Windows.Forms.ComboBox cbCity;
        internal System.Windows.Forms.ComboBox cbTown;
        internal System.Windows.Forms.ComboBox cbPiecearea;
        internal System.Windows.Forms.ComboBox cbProvince;
    }
}
