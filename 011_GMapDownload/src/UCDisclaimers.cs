using System.Windows.Forms;

namespace GMapDownload
{
    /// <summary>
    /// 免责声明
    /// </summary>
    public class UCDisclaimers : UserControl
    {
        private Label lblDisclaimers;

        public UCDisclaimers()
        {
            this.lblDisclaimers = new Label();
            // Fill docking makes the label follow the control's size.
            this.lblDisclaimers.Dock = DockStyle.Fill;
            // The pixel sizes below were laid out for this font size. At another font they scale
            // by the ratio.
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lblDisclaimers);
            this.Size = new System.Drawing.Size(1500, 60);
        }
    }
}
