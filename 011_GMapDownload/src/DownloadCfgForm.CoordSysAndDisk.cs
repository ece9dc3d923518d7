/*
 * Handles the parts of the map download settings dialog that cover coordinate-system choice,
 * zoom-level selection, crop and merge options, the free-disk check and the selected province.
 * Several handlers gate options on IsValideVIP. When it is false they show a message and undo the
 * user's choice; if RechargeForm is set, they show it modally and, on OK, refresh IsValideVIP from
 * Common.IsValideVIP. The tile and region coordinate combos each show their own transform-settings
 * button, and that button fills a separate set of zone-width, meridian and projection-number
 * fields. The Province property reads from the control that matches DownloadType but writes to all
 * of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using GMap.NET.WindowsForms;
using log4net;
using System.Xml.Serialization;
using VeldaVia.Client.Common;
using ICSharpCode.SharpZipLib.Zip;
using System.Web.UI.WebControls;
using System.Drawing;
using VeldaVia.IO;

namespace GMapDownload
{
    /// <summary>
    /// 地图下载配置窗口
    /// </summary>
    public partial class DownloadCfgForm : Form
    {
        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 获取下载的地理坐标集合
        /// </summary>
        public TileDownloaderArgs GetDownloadTileGPoints()
        {
            // Returns the stored tileDownloaderArgs field as it is; nothing is computed here.
            return tileDownloaderArgs;
        }

        private void cbxCoordSys_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only index 0 is open to non-VIP users; any higher index is rejected and the combo is
            // reset to 0.
            if (!IsValideVIP && cbxCoordSys.SelectedIndex > 0)
            {
                MessageBox.Show("  请购买VIP会员，开启下载自定义坐标服务.  ", "提示");
                // The handler is detached while the index is reset so that the assignment does not
                // re-enter this method and show the message again.
                this.cbxCoordSys.SelectedIndexChanged -= new System.EventHandler(this.cbxCoordSys_SelectedIndexChanged);
                cbxCoordSys.SelectedIndex = 0;
                this.cbxCoordSys.SelectedIndexChanged += new System.EventHandler(this.cbxCoordSys_SelectedIndexChanged);
                if (RechargeForm != null)
                {
                    if (((dynamic)RechargeForm).ShowDialog() == DialogResult.OK)
                    {
                        // Even after a successful recharge the combo stays at index 0, so the user
                        // has to pick the coordinate system again.
                        IsValideVIP = Common.IsValideVIP();
                    }
                }
               
            }
            else
            {
                // Relies on the combo items being in the same order as CoordSystems, because the
                // selected index is used directly as a position in that collection.
                var coord = CoordSystems.ElementAt(cbxCoordSys.SelectedIndex);
                ShowCoordTransConfig(coord);
            }
        }

        private void cbxCoordSysRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same lookup as the tile combo, but against CoordSystemsRegion and with no VIP check.
            var coord = CoordSystemsRegion.ElementAt(cbxCoordSysRegion.SelectedIndex);
            ShowCoordTransConfigRegion(coord);
        }

        /// <summary>
        /// 展示坐标转换配置
        /// </summary>
        /// <param name="value"></param>
        private void ShowCoordTransConfig(KeyValuePair<string, string>? value)
        {
            //显示
            if (value.HasValue && value.Value.Key.Equals(EnumHelper.GetEnumItemText(CoordSysIDEnum.CGCS2000_3_Degree_Gauss_Kruger_Zone_CM)))
            {
                btnCoordTransConfig.Visible = true;
            }//隐藏
            else
            {
                btnCoordTransConfig.Visible = false;
            }
        }

        private void ShowCoordTransConfigRegion(KeyValuePair<string, string>? value)
        {
            //显示
            if (value.HasValue && value.Value.Key.Equals(EnumHelper.GetEnumItemText(CoordSysIDEnum.CGCS2000_3_Degree_Gauss_Kruger_Zone_CM)))
            {
                btnCoordTransConfigRegion.Visible = true;
            }//隐藏
            else
            {
                btnCoordTransConfigRegion.Visible = false;
            }
        }

        private void chkIsMerge_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void dataGridViewLevel_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && e.RowIndex >= 0)
            {
                // EditedFormattedValue is read instead of Value because, during a content click,
                // the checkbox's new state is still a pending edit and has not been committed to
                // the cell.
                var cellValue = dataGridViewLevel.Rows[e.RowIndex].Cells[0].EditedFormattedValue;
                bool isChecked;
                if (cellValue != null && bool.TryParse(cellValue.ToString(), out isChecked))
                {
                    if (isChecked)
                    {
                        // Column 1 holds the zoom level as text, which is parsed to decide whether
                        // the row needs VIP access.
                        cellValue = dataGridViewLevel.Rows[e.RowIndex].Cells[1].EditedFormattedValue;
                        int tileZoom;

                        //切片层级大于17并且当前账号是免费的
                        if (int.TryParse(cellValue.ToString(), out tileZoom) && tileZoom >= 18 && !IsValideVIP)
                        {
                            MessageBox.Show("18级以上切片是VIP会员功能.请购马上充值或联系客服小姐姐：10000000000.", "提示");
                            // Unlike the combo and checkbox handlers, no detach is needed here,
                            // because setting a cell value does not raise CellContentClick;
                            // RefreshEdit then pushes the false value into the open editor so the
                            // tick disappears.
                            dataGridViewLevel.Rows[e.RowIndex].Cells[0].Value = false;
                            dataGridViewLevel.RefreshEdit();
                            if (RechargeForm!=null)
                            {
                                if (((dynamic)RechargeForm).ShowDialog() == DialogResult.OK)
                                {
                                    IsValideVIP = Common.IsValideVIP();
                                }
                            }
                            
                        }
                    }
                }
            }
        }

        private void chkIsCut_CheckedChanged(object sender, EventArgs e)
        {
            // Cropping implies merging: when a VIP user checks crop, merge is forced on and
            // locked.
            if (chkIsCut.Checked)
            {
                if (!IsValideVIP)
                {
                    MessageBox.Show("裁切功能是VIP会员功能 \n并且同时会合并图片", "提示");
                    // The handler is detached so that clearing Checked does not fire this method
                    // again through its unchecked branch.
                    chkIsCut.CheckedChanged -= new EventHandler(chkIsCut_CheckedChanged);
                    chkIsCut.Checked = false;
                    chkIsCut.CheckedChanged += new EventHandler(chkIsCut_CheckedChanged);
                    if (RechargeForm != null)
                    {
                        if (((dynamic)RechargeForm).ShowDialog() == DialogResult.OK)
                        {
                            IsValideVIP = Common.IsValideVIP();
                        }
                    }
                }
                else
                {
                    chkIsMerge.Checked = true;
                    chkIsMerge.Enabled = false;
                }
            }
            else
            {
                // Unchecking crop only unlocks merge; merge itself stays checked.
                chkIsMerge.Enabled = true;
            }
        }

        private bool IsDiskEnough()
        {
            // Estimate, in bytes, for every checked level: PreCount × 15 × 1024 × 10, which is
            // 153,600 bytes per unit of PreCount. For example, a PreCount of 1,000 gives
            // 153,600,000 bytes. Unchecked levels add nothing.
            long limit = 0;
            for (int i = 0; i < downloadLevelCfgs.Count; i++)
            {
                if (downloadLevelCfgs[i].IsChecked)
                {
                    limit += downloadLevelCfgs[i].PreCount * 15L * 1024 * 10;
                }
            }
            //切片缓存目录
            var path = Path.GetPathRoot(txtTilePath.Text);

            var drivers = DriveInfo.GetDrives();

            for (int i = 0; i < drivers.Length; i++)
            {
                // GetPathRoot returns a value such as "C:\", which is the same form DriveInfo.Name
                // uses, so a case-insensitive string comparison matches the drive.
                if (string.Equals(drivers[i].Name, path, StringComparison.OrdinalIgnoreCase))
                {
                    // Succeeds only when the drive's free space is strictly greater than the
                    // estimate.
                    return drivers[i].TotalFreeSpace > limit;
                }
            }

            // Reached when no drive name matches the path root, for example a relative tile path,
            // so the check fails.
            return false;
        }

        private void btnCoordTransConfig_Click(object sender, EventArgs e)
        {
            CoordTransConfigForm coordTransConfigForm = new CoordTransConfigForm();
            if (coordTransConfigForm.ShowDialog() == DialogResult.OK)
            {
                // These fields are updated only on OK; cancelling the dialog keeps whatever values
                // were set before.
                this.ZoneWidth = coordTransConfigForm.ZoneWidth;
                this.Meridian = coordTransConfigForm.Meridian;
                this.IsContianProjNO = coordTransConfigForm.IsContianProjNO;
            }
        }

        private void btnCoordTransConfigRegion_Click(object sender, EventArgs e)
        {
            CoordTransConfigForm coordTransConfigForm = new CoordTransConfigForm();
            if (coordTransConfigForm.ShowDialog() == DialogResult.OK)
            {
                // Writes the region-specific fields, so tile and region downloads keep independent
                // transform settings.
                this.ZoneWidthRegion = coordTransConfigForm.ZoneWidth;
                this.MeridianRegion = coordTransConfigForm.Meridian;
                this.IsContianProjNORegion = coordTransConfigForm.IsContianProjNO;
            }
        }

        public Province Province
        {
            get
            {
                // Each download type keeps its province in a different control, so the getter
                // returns only the one that matches the current DownloadType.
                if (DownloadType == DownloadType.Region)
                {
                    if (cbProvince.SelectedIndex > -1)
                    {
                        // For region downloads, an entry with a null Code counts as no province
                        // and falls through to null.
                        Province province = provinces[cbProvince.SelectedIndex];
                        if (province.Code != null)
                        {
                            return province;
                        }
                    }
                }
                else if (DownloadType == DownloadType.DEM)
                {
                    return ucRegionDEM.Province;
                }
                else if (DownloadType == DownloadType.Building)
                {
                    return ucBuildingDownloadCfg.ucRegion.Province;
                }
                else if (DownloadType == DownloadType.POI)
                {
                    return ucPOIDownloadCfg.ucRegion.Province;
                }
                else if (DownloadType == DownloadType.Model)
                {
                    return ucRegionBuildingModel.Province;
                }
                else if (DownloadType == DownloadType.Road)
                {
                    return ucRoadDownloadCfg.ucRegion.Province;
                }
                else if (DownloadType >= DownloadType.EcoEnv|| DownloadType == DownloadType.AdministraDiv)
                {
                    return ucOtherVectorDownloadCfg.ucRegion.Province;
                }
                return null;
            }
            set
            {
                if (value == null)
                {
                    // A null province clears the data sources of all four region combos.
                    cbProvince.DataSource = null;
                    cbCity.DataSource = null;
                    cbPiecearea.DataSource = null;
                    cbTown.DataSource = null;
                }
                else
                {
                    LoadProvinces();
                    if (provinces != null && provinces.Count > 1)
                    {
                        // If no entry matches, FindIndex returns -1, which leaves cbProvince with
                        // no selection. The lookup runs only when the list has more than one
                        // entry.
                        cbProvince.SelectedIndex = provinces.FindIndex((x) => x.Code != null && x.Code.Equals(value.Code));
                    }
                }
                // Regardless of which branch ran, the same value is pushed into every region
                // control so that switching DownloadType shows a consistent province.
                ucRegionDEM.Province = value;
                ucRegionBuildingModel.Province = value;
                ucBuildingDownloadCfg.ucRegion.Province = value;
                ucPOIDownloadCfg.ucRegion.Province = value;
                ucRoadDownloadCfg.ucRegion.Province = value;
                ucOtherVectorDownloadCfg.ucRegion.Province = value;
            }
        }
    }
}
