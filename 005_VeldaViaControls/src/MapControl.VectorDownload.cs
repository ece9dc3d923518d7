/*
 * Downloads vector map data (POIs, roads, waterways, rivers, railways, land use, and traffic and
 * transport points and polygons) in the background for the area node currently selected, then
 * saves the result or shows it on the map. Each menu handler asks GetExtensionWithValide for an
 * output choice and stores it in the shared _extension field. It then disables advTreeChina, shows
 * a wait tip and starts a new BackgroundWorker. Each DoWork handler calls DownloadDoWork to turn
 * _currentAreaNode into province, city and piece-area objects plus a sample-data flag, then
 * fetches one layer collection from ClientCommon into the shared flc field. Every worker finishes
 * in downloadVectorsWorker_RunWorkerCompleted, which reports an error or hands off to
 * DownloadCompleted.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using VeldaVia.IO;
using DotSpatial.Data;
using DotSpatial.Controls;
using DotSpatial.Symbology;
using DotSpatial.Projections;
using VeldaVia.Client.Common;
using System.ComponentModel;
using Newtonsoft.Json.Linq;

namespace VeldaVia.Controls
{
    public partial class MapControl : UserControl
    {
        #region POI数据下载

        #region "保存POI数据文件"
        /// <summary>
        /// 保存POI数据文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 保存POIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A cast with as yields null when the event comes from anything other than a
            // ToolStripMenuItem. The handler then does nothing, because the menu text is needed
            // below.
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }
            // The POI count comes from ClientCommon for this product and is passed as the third
            // argument of GetExtensionWithValide. The water, river, rail, land-use, traffic and
            // transport handlers use the two-argument form with no count.
            int maxPOIDownloadCount = ClientCommon.GetPOIDownloadCount(VeldaVia.Client.Common.ProductName.房屋建筑AE);//2017-07-28
            // The choice is kept in _extension because the worker and the completion handler both
            // read it later. A null, empty or whitespace result means no usable choice was made,
            // so nothing is started.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text, maxPOIDownloadCount);//2017-07-28
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            // The area tree stays disabled and the tip visible until
            // downloadVectorsWorker_RunWorkerCompleted restores them, on both its error and
            // success paths.
            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载POI，请稍等...";
            lblTip.Visible = true;

            // A fresh worker is created per click. DoWork runs on a thread-pool thread, while
            // RunWorkerCompleted is raised back on the UI thread, so the shared completion handler
            // may touch controls.
            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadPOIsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }
        
        /// <summary>
        /// 下载POI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void downloadPOIsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            // DownloadDoWork clears flc and resolves the selected tree node into area objects. Any
            // level it cannot resolve stays null.
            DownloadDoWork(out province, out city, out piecearea,out isSampleData);
            // POI fetching needs all three of province, city and piece area, so it runs only for a
            // third-level node whose tags cast correctly. For a province or city node, flc stays
            // null and the completion step shows nothing.
            if (province != null && city != null && piecearea != null)
            {
                // The result goes into the shared flc field rather than e.Result.
                // DownloadCompleted reads it from there after the worker ends.
                flc = ClientCommon.GetPOIs(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion
        #endregion

        #region "道路下载"
        /// <summary>
        /// 下载道路
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载道路ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // Like the POI path, roads pass a per-product download count from ClientCommon as the
            // third argument of GetExtensionWithValide.
            int maxDownloadCount = ClientCommon.GetRoadDownloadCount(VeldaVia.Client.Common.ProductName.房屋建筑AE);
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text, maxDownloadCount);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载道路，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadRoadsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadRoadsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // Here any one resolved area object is enough. A province node fetches with city and
            // piecearea null, and a city node fetches with piecearea null. Only when all three are
            // null (a level-4 node, or tags of other types) is the fetch skipped and flc left
            // null.
            if (province != null || city != null || piecearea != null)
            {
                // The road collection is written to the shared flc field, which the completion
                // handler then checks for features.
                flc = ClientCommon.GetRoads(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载水路"
        /// <summary>
        /// 下载水路
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载水路ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // No count limit is passed for waterways, so the two-argument overload of
            // GetExtensionWithValide is used.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载水路，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadWaterwaysWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadWaterwaysWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // This uses the same any-of-three test as the road worker. For example, a level-2 node
            // gives a province and a city with piecearea null, and GetWaterways is still called.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetWaterways(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion 

        #region "下载河流"
        ///<summary>
        /// 下载河流水系
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载河流ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // River downloads also take the overload without a count, and stop here when the
            // returned choice is blank.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载河流水系，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadWatersWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadWatersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // The fetch proceeds whenever at least one area level was resolved. The levels that
            // were not resolved reach GetWaters as null.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetWaters(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion 

        #region "下载铁路"
        /// <summary>
        /// 下载铁路
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载铁路ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // Railways follow the same flow: get a choice, stop on blank, then lock the tree and
            // start a worker.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载铁路，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadRailwaysWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadRailwaysWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // A province-only selection still calls GetRailways, with city and piecearea both
            // null.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetRailways(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载土地利用"

        /// <summary>
        /// 下载土地利用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载土地利用ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // The land-use choice is stored in _extension before the worker starts, since
            // DownloadDoWork reads it to set the sample flag.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载土地利用，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadLandusesWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadLandusesWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // As with the other non-POI layers, one resolved area object suffices to call
            // GetLanduses.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetLanduses(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载交通设施点"
        /// <summary>
        /// 下载交通设施点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载交通设施点ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // Traffic-point downloads use the unlimited overload and the same blank-choice early
            // exit.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载交通设施点，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadTrafficPointsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadTrafficPointsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // If the selected node resolves nothing, flc keeps the null set by DownloadDoWork, and
            // the completion step loads nothing.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetTrafficPoints(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载交通设施面"
        /// <summary>
        ///下载交通设施面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载交通设施面ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // The traffic-polygon handler differs from the traffic-point handler only in the tip
            // text and the DoWork method it attaches.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载交通设施面，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadTrafficPolygonsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadTrafficPolygonsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // This uses the same any-of-three test as the other non-POI workers.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetTrafficPolygons(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载交通运输点"
        /// <summary>
        /// 下载交通运输点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载交通运输点ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            // Transport points use the same choice handling as the other layers without a count.
            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载交通运输点，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadTransportPointsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadTransportPointsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // GetTransportPoints is called whenever at least one of the three area objects is
            // non-null.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetTransportPoints(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        #region "下载交通运输面"
        /// <summary>
        /// 下载交通运输面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下载交通运输面ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
            {
                return;
            }

            _extension = GetExtensionWithValide("请先选择要下载的地图范围！", menu.Text);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }

            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载交通运输面，请稍等...";
            lblTip.Visible = true;

            BackgroundWorker downloadVectorsWorker = new BackgroundWorker();
            downloadVectorsWorker.DoWork += new DoWorkEventHandler(downloadTransportPolygonsWorker_DoWork);
            downloadVectorsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(downloadVectorsWorker_RunWorkerCompleted);
            downloadVectorsWorker.RunWorkerAsync();
        }

        private void downloadTransportPolygonsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool isSampleData;
            DownloadDoWork(out province, out city, out piecearea, out isSampleData);
            // For the last layer type too, a partial selection is passed through with the
            // unresolved levels as null.
            if (province != null || city != null || piecearea != null)
            {
                flc = ClientCommon.GetTransportPolygons(VeldaVia.Client.Common.ProductName.房屋建筑AE, province, city, piecearea, isSampleData);
            }
        }
        #endregion

        /// <summary>
        /// 下载矢量结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void downloadVectorsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Any exception thrown in DoWork, whether from DownloadDoWork or the ClientCommon
            // fetch, arrives here as e.Error. In that case flc is not read and only the message is
            // shown.
            if (e.Error != null)
            {
                // This path restores the tree and tip itself because it returns before
                // DownloadCompleted, which does the same on success.
                advTreeChina.Enabled = true;
                lblTip.Visible = false;
                MessageBox.Show(e.Error.Message, "地图下载");
                return;
            }
            DownloadCompleted();
        }

        /// <summary>
        /// 下载矢量后台处理前
        /// </summary>
        /// <param name="province"></param>
        /// <param name="city"></param>
        /// <param name="piecearea"></param>
        /// <param name="isSampleData"></param>
        private void DownloadDoWork(out Province province, out City city, out Piecearea piecearea,out bool isSampleData)
        {
            // All out parameters must be assigned before return. Starting them at null leaves
            // every level the switch does not set as null.
            province = null;
            city = null;
            piecearea = null;
            // Clearing flc first means a result left from an earlier download cannot be saved or
            // shown again if this run fetches nothing.
            flc = null;

            //获取当前选中的地图范围
            switch (_currentAreaNode.Level)
            {
                // The node level decides how far up the tree to climb. A level-1 node is the
                // province itself, a level-2 node is a city under a province, and a level-3 node
                // is a piece area under a city under a province.
                case 1://省
                    // The as cast leaves the value null when the node's Tag holds another type,
                    // and the DoWork null checks then see that.
                    province = _currentAreaNode.Tag as Province;
                    break;
                case 2://市
                    province = _currentAreaNode.Parent.Tag as Province;
                    city = _currentAreaNode.Tag as City;
                    break;
                case 3://小块地区
                    province = _currentAreaNode.Parent.Parent.Tag as Province;
                    city = _currentAreaNode.Parent.Tag as City;
                    piecearea = _currentAreaNode.Tag as Piecearea;
                    break;
                // Level 4 and any other level resolve nothing, so every area object stays null.
                case 4:
                    break;
                default:
                    break;
            }

            // The sample flag depends only on the stored choice, not on the area. Any other
            // choice, including Database or shp, leaves it false.
            isSampleData = false;
            if (_extension == "样张数据")
            {
                isSampleData = true;
            }
        }

        /// <summary>
        /// 下载矢量后台处理完成
        /// </summary>
        private void DownloadCompleted()
        {
            // This runs on the UI thread after a worker ends without error, so the controls are
            // restored first whatever the outcome.
            advTreeChina.Enabled = true;
            lblTip.Visible = false;

            // Nothing is saved or loaded when no choice is stored, when the worker fetched nothing
            // (flc is null), or when the collection has no features. In those cases no message is
            // shown.
            if(!string.IsNullOrWhiteSpace(_extension)&& flc != null&& flc.HasFeature)
            { 
                bool result = false;
                // The "Database" choice puts the result straight onto the map without asking, then
                // returns so the save-and-prompt path below does not run.
                if (_extension == "Database")
                {
                    // LoadVector is an optional callback. When no handler is attached, the data is
                    // not shown, yet this branch still returns without saving.
                    if (LoadVector != null && flc != null)
                    {
                        if (_areaLayer != null)
                        {
                            // When an area layer is present, it is removed from map.Layers before
                            // the downloaded layers are added. The prompt path below repeats the
                            // same removal.
                            map.Layers.Remove(_areaLayer);//2017-06-02 fix 正常预期应该是下载数据正常加载地图上面,如果绘制边框图层 
                        }
                        LoadVector(new List<FeatureLayerCollection> { flc }, int.MaxValue);//加载到地图
                    }
                    return;
                }
                else if (_extension.Equals("shp",StringComparison.OrdinalIgnoreCase))//2017-07-28 add
                {
                    // A shp choice, matched case-insensitively, goes through SaveDatabase. Any
                    // other choice that is not Database is passed to SaveFile together with the
                    // choice string.
                    result = SaveDatabase(flc);
                }
                else
                {
                    result = SaveFile(flc, _extension);
                }
                // The question is asked only when saving reported success. A false result from
                // SaveDatabase or SaveFile ends the method silently.
                if (result && MessageBox.Show("数据下载完成，是否加载到地图上查看？", "地图下载", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Loading here mirrors the Database branch, but only after the user answers
                    // Yes.
                    if (LoadVector != null && flc != null)
                    {
                        if (_areaLayer != null)
                        {
                            map.Layers.Remove(_areaLayer);//2017-06-02 fix 正常预期应该是下载数据正常加载地图上面,如果绘制边框图层 
                        }
                        LoadVector(new List<FeatureLayerCollection> { flc }, int.MaxValue);//加载到地图
                    }
                }
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose call (disposing is true) and only
            // when it exists. The base class then disposes the control itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
