/*
 * Shows size estimates for the transport point and transport polygon layers on the download
 * settings form, and disposes the form's components. When a layer's checkbox is ticked and a
 * region is chosen, the handler asks ClientCommon for that layer's record count and file size in
 * the chosen province, city or piece area, and shows them. Otherwise it clears and hides those
 * labels.
 */
using System;
using System.Windows.Forms;
using VeldaVia.Client.Common;
using GMap.NET.WindowsForms;

namespace GMapDownload
{
    public partial class DownloadCfgForm : Form
    {
        private void chkTransportPoint_CheckedChanged(object sender, EventArgs e)
        {
            // && binds tighter than ||, so Province only counts when isVectorProvinceUse is true,
            // while a City or Piecearea alone is enough once the box is checked.
            if (chkTransportPoint.Checked && (isVectorProvinceUse && Province!=null || City != null || Piecearea!=null))
            {
                lblTransportPointCountTitle.Visible = true;
                lblTransportPointSizeTitle.Visible = true;
                //改为有范围非全国数据才去数据库统计总数和文件大小（过程可能比较慢）
                VectorDataInfo info =
                    ClientCommon.GetTransportPointInfo(VeldaVia.Client.Common.ProductName.Map, Province, City, Piecearea);
                lblTransportPointCount.Text = info.Count.ToString();
                // The FileSize value is shown as it is, with " MB" added after it.
                lblTransportPointFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                // Unchecking, or having no region, clears the texts as well as hiding the titles,
                // so old figures do not show up again later.
                lblTransportPointCount.Text = "";
                lblTransportPointCountTitle.Visible = false;
                lblTransportPointFileSize.Text = "";
                lblTransportPointSizeTitle.Visible = false;
            }
        }

        private void chkTransportPolygon_CheckedChanged(object sender, EventArgs e)
        {
            // This uses the same region test as the point layer, so both layers give figures under
            // the same conditions.
            if (chkTransportPolygon.Checked && (isVectorProvinceUse && Province != null || City != null || Piecearea != null))
            {
                lblTransportPolygonCountTitle.Visible = true;
                lblTransportPolygonSizeTitle.Visible = true;
                //改得有范围非全国数据才去数据库统计总数和文件大小（过程可能比较慢）
                VectorDataInfo info =
                    ClientCommon.GetTransportPolygonInfo(VeldaVia.Client.Common.ProductName.Map, Province, City, Piecearea);
                lblTransportPolygonCount.Text = info.Count.ToString();
                lblTransportPolygonFileSize.Text = info.FileSize.ToString() + " MB";
            }
            else
            {
                lblTransportPolygonCount.Text = "";
                lblTransportPolygonCountTitle.Visible = false;
                lblTransportPolygonFileSize.Text = "";
                lblTransportPolygonSizeTitle.Visible = false;
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is null when the designer created no container, so it is only disposed
            // when it exists and on the managed path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
