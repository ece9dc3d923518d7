/*
 * Validates the settings on the active tab when the confirm button is clicked, and only then saves
 * two preferences and closes the dialog with an OK result. The tab index picks one of eight kinds
 * of download: raster tiles, region backgrounds, buildings, POI, DEM, 3D models, roads, and other
 * vector layers. Each branch sets DownloadType and checks the target folder and area selection. It
 * then checks required native components, membership and daily quota, and asks before reusing a
 * folder that already has content. For raster tiles it also fills zoomLevels and
 * tileDownloaderArgs.DownloadTiles with every tile coordinate of each checked level.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Compression;

using GMap.NET.WindowsForms;

using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.Internals;
using GMap.NET.Projections;
using GMap.NET.WindowsForms.Markers;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Sockets;
using VeldaVia.IO;
using System.Security.Cryptography;
using VeldaVia.Client.Common;
using log4net;

namespace GMapDownload
{
    /// <summary>
    /// 瓦片下载配置窗体 
    /// </summary>
    public partial class DownloadCfgForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Any failed check or refused prompt returns without setting DialogResult, so the modal
        /// form stays open and the user can change the input and click again. Values assigned
        /// before such a return keep their new state, such as DownloadType, IsSkipWhenFileExist,
        /// IsCut and the refreshed membership flags.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            #region 栅格地图数据
            // Tab 0 is raster tiles; the later branches use indexes 1 to 7. If the index matches
            // none of them, no branch runs and the method goes straight to saving settings and
            // returning OK.
            if (tabControl1.SelectedIndex == 0)
            {
                // DownloadType is set before any validation, so it reflects the selected tab even
                // when a later check aborts.
                this.DownloadType = DownloadType.Raster;
                if (string.IsNullOrWhiteSpace(txtTaskName.Text))
                {
                    MessageBox.Show("任务名称不可为空", "接图软件");
                    return;
                }
                // TilePath itself must already exist. The per-task subfolder built below does not
                // have to exist yet.
                if (!Directory.Exists(TilePath))
                {
                    MessageBox.Show("指定下载目录不存在", "接图软件");
                    return;
                }
                // A low-disk result only warns. Answering Yes continues the download anyway; No
                // aborts.
                if (!IsDiskEnough())
                {
                    DialogResult result = MessageBox.Show(@"磁盘快满了，建议到资源管理器里清理磁盘，直接下载容易造成数据无法接图！！！

是否还要继续下载", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return;
                }
                // Tiles go into a subfolder of TilePath named after the task. This lets the same
                // task name find earlier partial output.
                string savepath = Path.Combine(TilePath, txtTaskName.Text);
                // A non-empty task folder triggers a three-way choice. Yes sets
                // IsSkipWhenFileExist so existing tiles are kept and skipped. No continues without
                // setting that flag. Cancel aborts.
                if (Directory.Exists(savepath) && Directory.GetFileSystemEntries(savepath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据目录中已下载了一部分数据，是否跳过这些数据断点下载？如果选择不跳过，文件夹：" + savepath + " 里的历史文件将被删除", "接图软件", MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                    {
                        IsSkipWhenFileExist = true;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                // Becomes true when any checked level has more tiles than the threshold. It is
                // used only to decide whether to offer compression.
                bool isCutShow = false;

                for (int i = 0; i < downloadLevelCfgs.Count; i++)
                {
                    if (downloadLevelCfgs[i].IsChecked)
                    {
                        // The per-level limit is 20000 tiles. It drops to 10000 when the provider
                        // stacks more than one overlay and annotation-only mode is off. Example: a
                        // checked level with PreCount 15000 on a two-overlay provider exceeds
                        // 10000 and triggers the prompt; on a single-overlay provider it would
                        // not.
                        int max = 20000;
                        if (!IsOnlyDownloadAnnotation && mapProvider.Overlays.Length > 1)
                        {
                            max = 10000;
                        }
                        if (downloadLevelCfgs[i].PreCount > max)
                        {
                            isCutShow = true;
                            // One oversized level is enough, so the scan stops at the first match.
                            break;
                        }
                    }
                }
                // The compression prompt is skipped when IsCut is already on. Answering No leaves
                // IsCut false and the download continues.
                if (isCutShow && !IsCut)
                {
                    var result = MessageBox.Show("数据量较大，是否需要压缩后再下载？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                        IsCut = true;
                }
                // Both lists are recreated on every click. A second click after an aborted attempt
                // therefore does not append tiles or levels twice.
                tileDownloaderArgs.DownloadTiles = new List<DownloadLevelTile>();

                zoomLevels = new List<int>();
                for (int i = 0; i < downloadLevelCfgs.Count; i++)
                {
                    // Without valid membership, levels at or above memberMaxZoomLevel are skipped
                    // even when checked. They add no tiles and do not count toward the
                    // at-least-one-level check below.
                    if (downloadLevelCfgs[i].ZoomLevel >= memberMaxZoomLevel && this.IsValideVIP == false)
                    {
                        continue;
                    }
                    if (downloadLevelCfgs[i].IsChecked)
                    {
                        zoomLevels.Add(downloadLevelCfgs[i].ZoomLevel);
                        // TopLeft and RightBottom are tile indexes, not coordinates. Both bounds
                        // are inclusive in the loops below.
                        GPoint topLeft = downloadLevelCfgs[i].TopLeft;
                        GPoint rightBottom = downloadLevelCfgs[i].RightBottom;
                        long fromX = topLeft.X;
                        long toX = rightBottom.X;
                        long fromY = topLeft.Y;
                        long toY = rightBottom.Y;
                        List<GPoint> tilePointList = new List<GPoint>();
                        try
                        {
                            // Enumerates the rectangle column by column, X outer and Y inner.
                            // Example: TopLeft (3,5) and RightBottom (4,6) give four points in the
                            // order (3,5), (3,6), (4,5), (4,6). The count is
                            // (toX-fromX+1)*(toY-fromY+1), which grows fast at high zoom.
                            for (long j = fromX; j <= toX; j++)
                            {
                                for (long k = fromY; k <= toY; k++)
                                {
                                    // Negative indexes are dropped, so a rectangle reaching past
                                    // the left or top edge only yields the valid tiles.
                                    if (j >= 0 && k >= 0)
                                    {
                                        GPoint p = new GPoint(j, k);
                                        tilePointList.Add(p);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message suggests keeping the total under 100,000 tiles. After
                            // the catch, whatever points were collected before the failure are
                            // still assigned to the level below.
                            MessageBox.Show("统计第" + downloadLevelCfgs[i].ZoomLevel + "级瓦片数据量时，可能遇到内存溢出。\r\n请减小下载范围或者级数，保持数据量在10万以内时可执行。", "接图软件", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            log.Error(ex);
                        }
                        // The point list is stored on the level config before
                        // GetDownloadLevelTiles runs. That call's result is then appended to the
                        // shared download list.
                        downloadLevelCfgs[i].TileGPoints = tilePointList;
                        List<DownloadLevelTile> downloadLevelTiles = GetDownloadLevelTiles(downloadLevelCfgs[i]);
                        tileDownloaderArgs.DownloadTiles.AddRange(downloadLevelTiles);
                    }
                }
                // The check runs after the loop, so it also fires when every checked level was
                // skipped by the membership zoom limit.
                if (zoomLevels.Count == 0)
                {
                    MessageBox.Show("请至少选择一个级别！", "接图软件");
                    return;
                }
                // GDAL is needed when merging is on or when a coordinate system other than the
                // first entry is selected.
                if (IsMerge || cbxCoordSys.SelectedIndex > 0)
                {
                    // If GDAL is missing, the user can download it through a modal ProgressWin.
                    // Refusing aborts, and so does cancelling the download window; a finished
                    // download falls through to the runtime check below.
                    if (!ClientCommon.GDAL_DLL_IsExist())
                    {
                        if (MessageBox.Show("下载完成后需要裁剪、合并或者转换坐标系，但你没有安装GDAL，您是否需要马上安装GDAL？", "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            string downURL = ClientContext.GDAL_DownloadURL;
                            ProgressWin win = new ProgressWin(downURL, ClientContext.GDAL_TempFilePath, null);
                            win.Message = "正在下载GDAL驱动，可能需要一段时间，请耐心等待并勿关闭窗口";
                            win.ShowDialog(this);
                            if (win.IsCancelled)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    // GDAL presence is checked again because it may have just been installed
                    // above. The VC runtime check only applies once GDAL is present.
                    if (ClientCommon.GDAL_DLL_IsExist() && !ClientCommon.IsVCInstalled())
                    {
                        if (MessageBox.Show("您尚未安装VC运行库，处理瓦片时将会失败，是否需要安装？", "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            string downURL = ClientContext.VC_x86_DownloadURL;
                            // The x86 runtime URL is the default and is replaced by the x64 one on
                            // a 64-bit OS.
                            if (ClientCommon.Is64BitOperatingSystem())
                            {
                                downURL = ClientContext.VC_x64_DownloadURL;
                            }
                            ProgressWin win = new ProgressWin(downURL, ClientContext.VC_TempFilePath, null);
                            win.Message = "正在下载VC运行库，可能需要一段时间，请耐心等待并勿关闭窗口";
                            win.ShowDialog(this);
                            // The method returns once the runtime download window closes, whatever
                            // its outcome, so confirming needs another click.
                            return;
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                //经投差
                if (!Meridian.HasValue)
                {
                    // When no central meridian was set, it becomes the ceiling of the area's
                    // top-left longitude with a 3-degree zone, and the projection number is marked
                    // as included. Example: a top-left longitude of 116.3 gives a meridian of 117.
                    // An existing Meridian value is left untouched.
                    Meridian = Math.Ceiling(rectLatLng.LocationTopLeft.Lng);
                    this.ZoneWidth = 3;
                    this.IsContianProjNO = true;
                }
            }
            #endregion
            #region “区域背景”矢量数据
            else if (tabControl1.SelectedIndex == 1)
            {
                // The region tab needs only a province, not a city or piece area.
                this.DownloadType = DownloadType.Region;
                if (!Directory.Exists(RegionPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }
                if (this.Province == null)
                {
                    MessageBox.Show("请选择省份", "接图软件");
                    return;
                }

                // Output in the GDB format model needs ACE installed. When it is missing,
                // Common.InstallACE is started and this click ends.
                if (this.RegionFileFormat != null && this.RegionFileFormat is VeldaVia.IO.Format.GDBFormatModel)
                {
                    if (!ClientCommon.IsACEInstalled())
                    {
                        Common.InstallACE(this);
                        return;
                    }
                }

                //检查是否为VIP用户
                //未登录或是没有开通VIP、VIP账户已经到期
                if (!IsValideVIP)
                {
                    MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。", "接图软件");

                    // A recharge dialog closed with OK refreshes IsValideVIP and calls
                    // HideSampleData, but the method still returns. The download starts only on
                    // the next click.
                    if (this.RechargeForm != null)
                    {
                        DialogResult result = this.RechargeForm.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            this.IsValideVIP = Common.IsValideVIP();
                            HideSampleData();
                        }
                    }
                    return;
                }
                // Answering Yes only lets the method continue. Existing files are not removed
                // here.
                if (Directory.Exists(RegionPath) && Directory.GetFileSystemEntries(RegionPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “建筑物”矢量数据
            else if (tabControl1.SelectedIndex == 2)
            {
                this.DownloadType = DownloadType.Building;
                if (!Directory.Exists(BuildingPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }

                // Buildings need all three of province, city and piece area; any null aborts.
                if (this.Province == null || this.City == null || this.Piecearea == null)
                {
                    MessageBox.Show("请选择省份、城市和片区", "接图软件");
                    return;
                }
                if (this.BuildingFileFormat != null && this.BuildingFileFormat is VeldaVia.IO.Format.GDBFormatModel)
                {
                    if (!ClientCommon.IsACEInstalled())
                    {
                        Common.InstallACE(this);
                        return;
                    }
                }

                // Permanent members and the sample-data checkbox both skip the membership and
                // daily quota checks entirely.
                if (!IsPermanentVIP && !chkBuildingSampleData.Checked)
                {                    //检查是否为VIP用户
                                     //未登录或是没有开通VIP、VIP账户已经到期
                    if (!IsValideVIP)
                    {
                        MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。", "接图软件");

                        if (this.RechargeForm != null)
                        {
                            DialogResult result = this.RechargeForm.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this.IsValideVIP = Common.IsValideVIP();
                                HideSampleData();
                            }
                        }
                        return;
                    }
                    else
                    {
                        // The daily quota compares today's building download count for this
                        // product against the shared daily maximum.
                        int todayCount = ClientCommon.GetBuildingDownloadCount((VeldaVia.Client.Common.ProductName)MapDownloadVIP.ProductEnum);
                        int maxCount = ClientCommon.GetMaxDownloadCountEveryDay();
                        if (todayCount >= maxCount)
                        {
                            MessageBox.Show("今天您实际已下载" + maxCount.ToString() + "城市建筑物数据，请下载其他城市或明天再来", "接图软件");

                            if (this.RechargeForm != null)
                            {
                                // TabIndex is set to 4 only while the recharge dialog is shown for
                                // the quota case, then set back to 3 after it closes.
                                this.RechargeForm.TabIndex = 4;
                                DialogResult result = this.RechargeForm.ShowDialog();
                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    this.IsValideVIP = Common.IsValideVIP();
                                    HideSampleData();

                                    // Only the quota path also refreshes IsPermanentVIP, because
                                    // buying from here can lift the quota limit for later clicks.
                                    this.IsPermanentVIP = Common.IsPermanentVIP();
                                }
                                this.RechargeForm.TabIndex = 3;
                            }
                            return;
                        }
                        else
                        {
                            // The remaining count is shown to the user before confirming. Example:
                            // maxCount 3 and todayCount 1 give surplusCount 2.
                            int surplusCount = maxCount - todayCount;

                            //弹出框确认下载
                            string message = "每天可下载" + maxCount.ToString() + "个城市的【建筑物】。";
                            // With a daily maximum of 1 the shorter message is kept; larger
                            // maximums switch to the trial wording that includes the remaining
                            // count.
                            if (maxCount > 1)
                            {
                                message = "您【每天】可【试用下载】"+maxCount.ToString() +",你还有"+surplusCount.ToString()+"套";
                            }
                            // The confirmation is a Yes/No box; only No aborts.
                            if (MessageBox.Show(message, "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
                if (Directory.Exists(BuildingPath) && Directory.GetFileSystemEntries(BuildingPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “POI”数据
            else if (tabControl1.SelectedIndex == 3)
            {
                this.DownloadType = DownloadType.POI;
                if (!Directory.Exists(POIPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }
                // POI needs province, city and piece area, with the same checks and bypasses as
                // buildings but counted against the POI quota.
                if (this.Province == null || this.City == null || this.Piecearea == null)
                {
                    MessageBox.Show("请选择省份、城市和片区 ", "接图软件");
                    return;
                }
                if (this.POIFileFormat != null && this.POIFileFormat is VeldaVia.IO.Format.GDBFormatModel)
                {
                    if (!ClientCommon.IsACEInstalled())
                    {
                        Common.InstallACE(this);
                        return;
                    }
                }

                // The POI sample checkbox or permanent membership skips the membership and quota
                // checks below.
                if (!IsPermanentVIP && !chkPOISampleData.Checked)
                {                    //检查是否为VIP用户
                                     //未登录或是没有开通VIP、VIP账户已经到期
                    if (!IsValideVIP)
                    {
                        MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。", "接图软件");

                        if (this.RechargeForm != null)
                        {
                            DialogResult result = this.RechargeForm.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this.IsValideVIP = Common.IsValideVIP();
                                HideSampleData();
                            }
                        }
                        return;
                    }
                    else
                    {
                        // The POI count is kept separately from the building count, but both are
                        // compared against the same GetMaxDownloadCountEveryDay value.
                        int todayCount = ClientCommon.GetPOIDownloadCount((VeldaVia.Client.Common.ProductName)MapDownloadVIP.ProductEnum);
                        int maxCount = ClientCommon.GetMaxDownloadCountEveryDay();
                        if (todayCount >= maxCount)
                        {
                            MessageBox.Show("今天您实际已下载" + maxCount.ToString() + "城市POI数据，请下载其他城市或明天再来", "接图软件");

                            if (this.RechargeForm != null)
                            {
                                this.RechargeForm.TabIndex = 4;
                                DialogResult result = this.RechargeForm.ShowDialog();
                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    this.IsValideVIP = Common.IsValideVIP();
                                    HideSampleData();

                                    this.IsPermanentVIP = Common.IsPermanentVIP();
                                }

                                this.RechargeForm.TabIndex = 3;
                            }
                            return;
                        }
                        else
                        {
                            int surplusCount = maxCount - todayCount;

                            //弹出框确认下载
                            string message = "每天可下载" + maxCount.ToString() + "个城市的【POI】。";
                            if (maxCount > 1)
                            {
                                message = "您【每天】可【试用下载】"+maxCount.ToString() +"个城市的【POI】,您今天还能下载"+surplusCount.ToString()+"套";
                            }
                            if (MessageBox.Show(message, "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
                if (Directory.Exists(POIPath) && Directory.GetFileSystemEntries(POIPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “DEM”数据
            else if (tabControl1.SelectedIndex == 4)
            {
                // DEM needs only a province and has no format or ACE check.
                this.DownloadType = DownloadType.DEM;
                if (!Directory.Exists(DEMPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }

                if (this.Province == null)
                {
                    MessageBox.Show("请选择省份", "接图软件");
                    return;
                }


                //检查是否为VIP用户
                //未登录或是没有开通VIP、VIP账户已经到期
                if (!IsValideVIP)
                {
                    MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。");

                    if (this.RechargeForm != null)
                    {
                        DialogResult result = this.RechargeForm.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            this.IsValideVIP = Common.IsValideVIP();
                        }
                    }
                    return;
                }
                if (Directory.Exists(DEMPath) && Directory.GetFileSystemEntries(DEMPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “3d模型”数据
            else if (tabControl1.SelectedIndex == 5)
            {
                this.DownloadType = DownloadType.Model;
                if (!Directory.Exists(ModelPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }
                if (this.Province == null || this.City == null || this.Piecearea == null)
                {
                    MessageBox.Show("请选择省份、城市和片区 ", "接图软件");
                    return;
                }

                // The 3D model tab has no sample-data checkbox and no ACE check. Only permanent
                // membership skips the membership and quota checks.
                if (!IsPermanentVIP)
                {
                    //检查是否为VIP用户
                    //未登录或是没有开通VIP、VIP账户已经到期
                    if (!IsValideVIP)
                    {
                        MessageBox.Show("您尚未开通会员或会员已经到期", "接图软件");

                        if (this.RechargeForm != null)
                        {
                            DialogResult result = this.RechargeForm.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this.IsValideVIP = Common.IsValideVIP();
                            }
                        }
                        return;
                    }
                    else
                    {
                        // Model downloads have their own daily count, compared against the shared
                        // daily maximum.
                        int todayCount = ClientCommon.GetModelDownloadCount((VeldaVia.Client.Common.ProductName)MapDownloadVIP.ProductEnum);
                        int maxCount = ClientCommon.GetMaxDownloadCountEveryDay();
                        if (todayCount >= maxCount)
                        {
                            MessageBox.Show("今天您实际已下载" + maxCount.ToString() + "城市模型数据，请下载其他城市或明天再来", "接图软件");

                            if (this.RechargeForm != null)
                            {
                                this.RechargeForm.TabIndex = 4;
                                DialogResult result = this.RechargeForm.ShowDialog();
                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    this.IsValideVIP = Common.IsValideVIP();
                                    this.IsPermanentVIP = Common.IsPermanentVIP();
                                }
                                this.RechargeForm.TabIndex = 3;
                            }
                            return;
                        }
                        else
                        {
                            int surplusCount = maxCount - todayCount;
                            //弹出框确认下载
                            string message = "每天可下载" + maxCount.ToString() + "个城市的【3D模型数据】。";
                            if (maxCount > 1)
                            {
                                message = "您【每天】可【试用下载】"+maxCount.ToString() +"个城市的【3D模型数据】。 您今天还可下载"+surplusCount.ToString()+"套。";
                            }
                            if (MessageBox.Show(message, "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }

                if (Directory.Exists(ModelPath) && Directory.GetFileSystemEntries(ModelPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “Road”数据
            else if (tabControl1.SelectedIndex == 6)
            {
                this.DownloadType = DownloadType.Road;
                if (!Directory.Exists(RoadPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }
                // With isVectorProvinceUse set, the check only fails when province, city and piece
                // area are all null. Otherwise it only fails when both city and piece area are
                // null, so province is not consulted.
                if (isVectorProvinceUse)
                {
                    if (this.Province == null && this.City == null && this.Piecearea == null)
                    {
                        MessageBox.Show("请选择省份、城市和片区 ", "接图软件");
                        return;
                    }
                }
                else
                {
                    if (this.City == null && this.Piecearea == null)
                    {
                        MessageBox.Show("请选择省份、城市和片区 ", "接图软件");
                        return;
                    }
                }

                if (this.RoadFileFormat != null && this.RoadFileFormat is VeldaVia.IO.Format.GDBFormatModel)
                {
                    if (!ClientCommon.IsACEInstalled())
                    {
                        Common.InstallACE(this);
                        return;
                    }
                }

                // Permanent membership or the road sample checkbox skips the membership and road
                // quota checks.
                if (!IsPermanentVIP && !chkRoadSampleData.Checked)
                {                    //检查是否为VIP用户
                                     //未登录或是没有开通VIP、VIP账户已经到期
                    if (!IsValideVIP)
                    {
                        MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。", "接图软件");

                        if (this.RechargeForm != null)
                        {
                            DialogResult result = this.RechargeForm.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this.IsValideVIP = Common.IsValideVIP();
                                HideSampleData();
                            }
                        }
                        return;
                    }
                    else
                    {
                        // Road downloads are counted separately and compared against the same
                        // daily maximum as the other vector kinds.
                        int todayCount = ClientCommon.GetRoadDownloadCount((VeldaVia.Client.Common.ProductName)MapDownloadVIP.ProductEnum);
                        int maxCount = ClientCommon.GetMaxDownloadCountEveryDay();
                        if (todayCount >= maxCount)
                        {
                            MessageBox.Show("今天您实际已下载" + maxCount.ToString() + "城市道路网数据，请下载其他城市或明天再来", "接图软件");

                            if (this.RechargeForm != null)
                            {
                                this.RechargeForm.TabIndex = 4;
                                DialogResult result = this.RechargeForm.ShowDialog();
                                if (result == System.Windows.Forms.DialogResult.OK)
                                {
                                    this.IsValideVIP = Common.IsValideVIP();
                                    HideSampleData();
                                    this.IsPermanentVIP = Common.IsPermanentVIP();
                                }
                                this.RechargeForm.TabIndex = 3;
                            }
                            return;
                        }
                        else
                        {
                            int surplusCount = maxCount - todayCount;
                            //弹出框确认下载
                            string message = "每天可下载" + maxCount.ToString() + "个城市的【3D模型数据】。";
                            if (maxCount > 1)
                            {
                                message = "您【每天】可【试用下载】"+maxCount.ToString() +"个城市的【矢量道路网】，您今天还能下载"+surplusCount.ToString()+"套。";
                            }
                            if (MessageBox.Show(message, "接图软件", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
                if (Directory.Exists(RoadPath) && Directory.GetFileSystemEntries(RoadPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion
            #region “用地、铁路等”数据
            else if (tabControl1.SelectedIndex == 7)
            {
                this.DownloadType = DownloadType.OtherVector;
                if (!Directory.Exists(OtherVectorPath))
                {
                    MessageBox.Show("本地数据的存储路径不存在", "接图软件");
                    return;
                }
                // The area rule matches the road tab and depends on isVectorProvinceUse in the
                // same way.
                if (isVectorProvinceUse)
                {
                    if (this.Province == null && this.City == null && this.Piecearea == null)
                    {
                        MessageBox.Show("请选择省市、城市和片区", "接图软件"); 
                        return;
                    }
                }
                else
                {
                    if (this.City == null && this.Piecearea == null)
                    {
                        MessageBox.Show("请选择省市、城市和片区", "接图软件");
                        return;
                    }
                }
                // At least one of the eight layer checkboxes, such as waterway, railway, land use
                // or traffic and transport points and polygons, must be ticked.
                if (chkWaterway.Checked == false && chkWater.Checked == false && chkRailway.Checked == false && chkLanduse.Checked == false
                        && chkTrafficPoint.Checked == false && chkTrafficPolygon.Checked == false && chkTransportPoint.Checked == false && chkTransportPolygon.Checked == false)
                {
                    MessageBox.Show("至少需要选择一个数据类型", "接图软件");
                    return;
                }
                if (this.OtherVectorFileFormat != null && this.OtherVectorFileFormat is VeldaVia.IO.Format.GDBFormatModel)
                {
                    if (!ClientCommon.IsACEInstalled())
                    {
                        Common.InstallACE(this);
                        return;
                    }
                }

                // Other vector data checks membership but has no daily quota. Permanent membership
                // or its sample checkbox skips the membership check.
                if (!IsPermanentVIP && !chkOtherVectorSampleData.Checked)
                {
                    //检查是否为VIP用户
                    //未登录或是没有开通VIP、VIP账户已经到期
                    if (!IsValideVIP)
                    {
                        MessageBox.Show("您尚未开通会员或会员已经到期，如需购买请联系在线客服，微信扫一扫房卡支付。", "接图软件");

                        if (this.RechargeForm != null)
                        {
                            DialogResult result = this.RechargeForm.ShowDialog();
                            if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                this.IsValideVIP = Common.IsValideVIP();
                                HideSampleData();
                            }
                        }
                        return;
                    }
                }
                if (Directory.Exists(OtherVectorPath) && Directory.GetFileSystemEntries(OtherVectorPath).Length > 0)
                {
                    DialogResult result = MessageBox.Show("本地数据存储路径已存在数据，是否要覆盖本地数据？", "接图软件", MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }//开始下载
            }
            #endregion

            // Reached only when the selected branch passed every check. The open-folder and
            // map-browse choices are saved to user settings before the dialog closes.
            Properties.Settings.Default.IsOpenFolder = IsOpenFolder;
            Properties.Settings.Default.IsMapBrowse = IsMapBrowse;
            Properties.Settings.Default.Save();

            // Setting DialogResult on a modal form closes it. The OK result signals that the
            // configuration fields on this form were validated.
            this.DialogResult = DialogResult.OK;
        }
    }
}
