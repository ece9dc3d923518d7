/*
 * Exports the administrative area selected in advTreeChina as vector data, and gates that export
 * and the building-outline download behind login, VIP and daily-quota checks. A menu click runs
 * the checks, stores the chosen format in _extension and starts a BackgroundWorker. Its DoWork
 * picks a Save method by the selected node's tree level; that method fills the shared flc field
 * with one FeatureLayer per level below the selection, reading each node's Tag as Province, City,
 * Piecearea or Town. The completed handler then runs on the UI thread and writes flc through
 * SaveFile or SaveDatabase. It can then load the result onto the map. A separate handler mirrors
 * the tree as folders on disk.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DotSpatial.Controls;
using VeldaVia.Client.Common;
using VeldaVia.Coord;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Microsoft.WindowsAPICodePack.Dialogs;
using NetTopologySuite.Geometries;

#endregion

namespace VeldaVia.Controls
{
    public partial class MapControl : UserControl
    {
        #region 导出

        /// <summary>
        /// Replaces flc with a collection of four layers, added in order for the province, its
        /// cities, their districts and their towns. Every layer gets the same fields from
        /// ClientCommon.AddFields. It walks the tree three levels deep, expanding each node before
        /// reading its Nodes. Because it runs on the worker thread, any change to a Piecearea goes
        /// through Invoke.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveProvince(TreeNode provinceNode)
        {
            // Tag is cast with as, so a node whose Tag is not a Province gives null, and reading
            // Name then throws. The BackgroundWorker catches that and passes it to the completed
            // handler as e.Error.
            var province = provinceNode.Tag as Province;
            flc = new FeatureLayerCollection(province.Name);

            var shengFeatureLayer = new FeatureLayer(province.Name + "-省");
            ClientCommon.AddFields(shengFeatureLayer);
            flc.FeatureLayers.Add(shengFeatureLayer);
            shengFeatureLayer.AddFeature(ClientCommon.GetProvinceFeature(province));
            // The province node is expanded before its Nodes are enumerated below, with the same
            // true argument that every Save method passes.
            ExpandProvinceNode(provinceNode, true);

            var shiFeatureLayer = new FeatureLayer(province.Name + "-市");
            ClientCommon.AddFields(shiFeatureLayer);
            flc.FeatureLayers.Add(shiFeatureLayer);

            var quFeatureLayer = new FeatureLayer(province.Name + "-区");
            ClientCommon.AddFields(quFeatureLayer);
            flc.FeatureLayers.Add(quFeatureLayer);

            var zhenFeatureLayer = new FeatureLayer(province.Name + "-镇");
            ClientCommon.AddFields(zhenFeatureLayer);
            flc.FeatureLayers.Add(zhenFeatureLayer);

            foreach (TreeNode cityNode in provinceNode.Nodes)
            {
                var city = cityNode.Tag as City;
                shiFeatureLayer.AddFeature(ClientCommon.GetCityFeature(city));

                ExpandCityNode(cityNode, true);

                foreach (TreeNode pieceareaNode in cityNode.Nodes)
                {
                    var piecearea = pieceareaNode.Tag as Piecearea;
                    // Invoke blocks until the UI thread has set ParentTown, so the value is in
                    // place before GetPieceareaFeature builds the district feature on the next
                    // line.
                    Invoke(new Action(() => { piecearea.ParentTown = city.Name; }));
                    quFeatureLayer.AddFeature(ClientCommon.GetPieceareaFeature(piecearea));

                    ExpandPieceareaNode(pieceareaNode, true);

                    foreach (TreeNode townNode in pieceareaNode.Nodes)
                    {
                        zhenFeatureLayer.AddFeature(ClientCommon.GetTownFeature(townNode.Tag as Town));
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern as SaveProvince, one level lower: flc gets three layers for the city, its
        /// districts and their towns, in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveCity(TreeNode cityNode)
        {
            var city = cityNode.Tag as City;
            flc = new FeatureLayerCollection(city.Name);

            var shiFeatureLayer = new FeatureLayer(city.Name + "-市");
            ClientCommon.AddFields(shiFeatureLayer);
            flc.FeatureLayers.Add(shiFeatureLayer);
            shiFeatureLayer.AddFeature(ClientCommon.GetCityFeature(city));
            ExpandCityNode(cityNode, true);

            var quFeatureLayer = new FeatureLayer(city.Name + "-区");
            ClientCommon.AddFields(quFeatureLayer);
            flc.FeatureLayers.Add(quFeatureLayer);

            var zhenFeatureLayer = new FeatureLayer(city.Name + "-镇");
            ClientCommon.AddFields(zhenFeatureLayer);
            flc.FeatureLayers.Add(zhenFeatureLayer);

            foreach (TreeNode pieceareaNode in cityNode.Nodes)
            {
                var piecearea = pieceareaNode.Tag as Piecearea;
                // ParentTown is set to the enclosing city's name on the UI thread before the
                // district feature is built, just as in SaveProvince.
                Invoke(new Action(() => { piecearea.ParentTown = city.Name; }));
                quFeatureLayer.AddFeature(ClientCommon.GetPieceareaFeature(piecearea));

                ExpandPieceareaNode(pieceareaNode, true);

                foreach (TreeNode townNode in pieceareaNode.Nodes)
                {
                    zhenFeatureLayer.AddFeature(ClientCommon.GetTownFeature(townNode.Tag as Town));
                }
            }
        }
        /// <summary>
        /// Builds a two-layer collection: the district's own layer first, then a layer with one
        /// feature per town under it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SavePiecearea(TreeNode pieceareaNode)
        {
            var piecearea = pieceareaNode.Tag as Piecearea;
            flc = new FeatureLayerCollection(piecearea.Name);

            var quFeatureLayer = new FeatureLayer(piecearea.Name + "-区");
            ClientCommon.AddFields(quFeatureLayer);
            // The district's parent node is taken to be a City. Its name becomes ParentTown, set
            // on the UI thread before the feature is built on the next line.
            Invoke(new Action(() => { piecearea.ParentTown = (pieceareaNode.Parent.Tag as City).Name; }));
            quFeatureLayer.AddFeature(ClientCommon.GetPieceareaFeature(piecearea));
            flc.FeatureLayers.Add(quFeatureLayer);

            var zhenFeatureLayer = new FeatureLayer(piecearea.Name + "-镇");
            ClientCommon.AddFields(zhenFeatureLayer);
            flc.FeatureLayers.Add(zhenFeatureLayer);

            // Expansion happens after the district layer is filled but before the town loop reads
            // pieceareaNode.Nodes.
            ExpandPieceareaNode(pieceareaNode, true);

            foreach (TreeNode townNode in pieceareaNode.Nodes)
            {
                zhenFeatureLayer.AddFeature(ClientCommon.GetTownFeature(townNode.Tag as Town));
            }
        }
        /// <summary>
        /// The one-level case. flc holds a single layer with a single town feature and reads no
        /// child nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveTown(TreeNode townNode)
        {
            var town = townNode.Tag as Town;

            var zhenFeatureLayer = new FeatureLayer(town.Name + "-镇");
            ClientCommon.AddFields(zhenFeatureLayer);
            zhenFeatureLayer.AddFeature(ClientCommon.GetTownFeature(town));

            // Unlike the other Save methods, the collection is named after the layer name,
            // including its suffix, not the bare area name. SaveFile later offers this name as the
            // default file name.
            flc = new FeatureLayerCollection(zhenFeatureLayer.LayerName);
            flc.FeatureLayers.Add(zhenFeatureLayer);
        }

        /// <summary>
        /// Mirrors the first root of advTreeChina as nested folders, country then province, city,
        /// district and town. The country folder is a relative path, so it lands under the
        /// process's current directory. Directory.CreateDirectory leaves folders that already exist
        /// untouched, so running it again does not fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void 生成目录ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var countrNode = advTreeChina.Nodes[0];
            var directoryInfo = Directory.CreateDirectory(countrNode.Text);
            foreach (TreeNode provinceNode in countrNode.Nodes)
            {
                var provinceDir = Directory.CreateDirectory(Path.Combine(directoryInfo.FullName, provinceNode.Text));
                // Province and city nodes are expanded with false while district nodes use true.
                // Each node is expanded before its Nodes are enumerated.
                ExpandProvinceNode(provinceNode, false);
                foreach (TreeNode cityNode in provinceNode.Nodes)
                {
                    var cityDir = Directory.CreateDirectory(Path.Combine(provinceDir.FullName, cityNode.Text));
                    ExpandCityNode(cityNode, false);
                    foreach (TreeNode pieceareaNode in cityNode.Nodes)
                    {
                        var pieceareaDir = Directory.CreateDirectory(Path.Combine(cityDir.FullName, pieceareaNode.Text));
                        ExpandPieceareaNode(pieceareaNode, true);
                        foreach (TreeNode townNode in pieceareaNode.Nodes)
                        {
                            var townDir = Directory.CreateDirectory(Path.Combine(pieceareaDir.FullName,
                                townNode.Text));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Export is allowed only when an area node is selected. An unset IsLogin or IsValideVIP
        /// delegate counts as passing, and only a delegate that returns false blocks the export.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCanExport()
        {
            if (_currentAreaNode == null)
            {
                return false;
            }
            if (IsLogin != null)
            {
                if (!IsLogin())
                {
                    return false;
                }
            }
            if (IsValideVIP != null)
            {
                if (!IsValideVIP())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts an export for the clicked menu item. It does nothing if the checks fail, the
        /// sender is not a ToolStripMenuItem, or the caption maps to no format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void 导出SHPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!IsCanExport())
            {
                return;
            }
            var t = sender as ToolStripMenuItem;
            if (t != null)
            {
                // An empty result means either an unknown caption or the DWG caption when
                // IsACEInstalled returns false. In both cases nothing is started and the UI stays
                // enabled.
                _extension = GetExtension(t.Text);
                if (string.IsNullOrWhiteSpace(_extension))
                {
                    return;
                }

                // The tree is disabled so the selection cannot change while the worker reads
                // _currentAreaNode. The completed handler enables it again.
                advTreeChina.Enabled = false;
                lblTip.Text = "正在导出数据，请稍候...";
                lblTip.Visible = true;
                // A new worker is created on each click. Its completed event runs on the UI
                // thread, which the file dialogs and map calls in the completed handler need.
                var saveFileWorker = new System.ComponentModel.BackgroundWorker();
                saveFileWorker.DoWork += saveFileWorker_DoWork;
                saveFileWorker.RunWorkerCompleted += saveFileWorkerWorker_RunWorkerCompleted;
                saveFileWorker.RunWorkerAsync();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveFileWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Only tree levels 1 to 4 export; level 0 (the country root) or any deeper level
            // matches no case and leaves flc null, so the completed handler writes nothing.
            flc = null;
            // Tree depth picks the export scope, for example a city node at level 2 goes to
            // SaveCity and yields three layers.
            switch (_currentAreaNode.Level)
            {
                case 1:
                    {
                        SaveProvince(_currentAreaNode);
                        break;
                    }
                case 2:
                    {
                        SaveCity(_currentAreaNode);
                        break;
                    }
                case 3:
                    {
                        SavePiecearea(_currentAreaNode);
                        break;
                    }
                case 4:
                    {
                        SaveTown(_currentAreaNode);
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends, including when DoWork threw. It restores the
        /// tree and tip first, so the UI is usable again whatever the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveFileWorkerWorker_RunWorkerCompleted(object sender,
            System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            advTreeChina.Enabled = true;
            lblTip.Visible = false;
            // e.Error carries any exception from DoWork, for example from a Tag cast that failed.
            // Only its message is shown and nothing is saved.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "提示");
                return;
            }
            // flc is null when DoWork matched no level, so that case exits silently with no
            // dialog.
            if (!string.IsNullOrWhiteSpace(_extension) && flc != null)
            {
                bool saveSucceed = false;

                // Database is a pseudo-extension from GetExtension and is compared
                // case-insensitively. Every other value is treated as a file format.
                if (_extension.Equals("Database", StringComparison.OrdinalIgnoreCase))
                {
                    saveSucceed = SaveDatabase(flc);
                }
                else
                {
                    saveSucceed = SaveFile(flc, _extension);
                }
                if (saveSucceed)
                {
                    if (MessageBox.Show("导出成功！是否显示在地图上？", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        if (LoadVector != null && flc != null)
                        {
                            if (_areaLayer != null)
                            {
                                // The current area highlight layer is removed first so it is not
                                // left on the map beside the exported layers.
                                map.Layers.Remove(_areaLayer);
                            }
                            // The exported collection is handed to the LoadVector delegate, with
                            // int.MaxValue as its second argument.
                            LoadVector(new List<FeatureLayerCollection>() { flc }, int.MaxValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks a file format model, asks where to save, and writes the collection. It returns
        /// false when the user cancels a dialog, otherwise whatever Write returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveFile(FeatureLayerCollection featureLayerCollection, string extension)
        {
            // The format is looked up by a dotted extension, for example SHP becomes .SHP. The two
            // WKT keys then replace that lookup, ExcelWKT with the 2003 model and WKT with the
            // 2007 model.
            FileFormatModel fileFormat = FileFormatModel.GetFormat("." + extension);
            if (extension.Equals("ExcelWKT", StringComparison.OrdinalIgnoreCase))
            {
                fileFormat = new Excel2003WKTFormatModel();
            }
            else if (extension.Equals("WKT", StringComparison.OrdinalIgnoreCase))
            {
                fileFormat = new Excel2007WKTFormatModel();
            }

            string fileName = null;
            // A multi-file format with more than one layer needs a folder, for example a province
            // export of four layers. A single-file format, or a one-layer export such as a town,
            // gets a normal save dialog.
            if (!fileFormat.IsSingleFile &&
                featureLayerCollection.FeatureLayers.Count > 1)
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                dialog.Title = "选择文件夹";
                CommonFileDialogResult result = dialog.ShowDialog();
                if (result == CommonFileDialogResult.Ok)
                {
                    fileName = dialog.FileName;
                }
            }
            else
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = FileFormatModel.GetFilterString(fileFormat);
                // The default file name is the collection name. If that is blank it falls back to
                // the first layer's name, and with no layers no default is set.
                if (string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    if (featureLayerCollection.FeatureLayers != null &&
                        featureLayerCollection.FeatureLayers.Count > 0)
                    {
                        saveFileDialog.FileName = featureLayerCollection.FeatureLayers.First().LayerName;
                    }
                }
                else
                {
                    saveFileDialog.FileName = featureLayerCollection.Name;
                }
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    fileName = saveFileDialog.FileName;
                }
            }
            if (fileName != null)
            {
                // Source and target are both WGS84, so Write receives a transform between
                // identical systems.
                CoordTrans coordTrans = new CoordTrans(CoordinateSystemName.WGS84,
                    CoordinateSystemName.WGS84);

                var result = fileFormat.Write(fileName, featureLayerCollection, coordTrans);
                return result;
            }

            return false;
        }

        /// <summary>
        /// Maps an export menu caption to a format key, with string.Empty for any caption not
        /// listed. The captions must match the menu text exactly, since the match is an ordinal
        /// switch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetExtension(string menuText)
        {
            switch (menuText)
            {
                case "行政区范围(SHP)":
                    {
                        return "SHP";
                    }
                case "行政区范围(Kml)":
                    {
                        return "Kml";
                    }
                case "行政区范围(Kmz)":
                    {
                        return "Kmz";
                    }
                case "行政区范围(Excel97-2003 WKT格式)":
                    {
                        return "ExcelWKT";
                    }
                // Both the Excel2007 WKT caption and the plain WKT caption yield WKT, so SaveFile
                // writes both with Excel2007WKTFormatModel.
                case "行政区范围(Excel2007 WKT格式)":
                    {
                        return "WKT";
                    }
                case "行政区范围(WKT)":
                    {
                        return "WKT";
                    }
                case "行政区范围(MapInfo TAB格式)":
                    {
                        return "TAB";
                    }
                case "行政区范围(AutoCAD DWG格式)":
                    {
                        // DWG is offered only when IsACEInstalled returns true. Otherwise the
                        // empty string stops the caller before any work starts.
                        if (!IsACEInstalled())
                        {
                            return string.Empty;
                        }
                        return "DWG";
                    }
                case "行政区范围(GeoJSON)":
                    {
                        return "GeoJSON";
                    }
                case "行政区范围(世界84坐标系Txt)":
                    {
                        return "Txt";
                    }
                case "行政区范围(火星坐标系Txt)":
                    {
                        return "MarsTxt";
                    }
                case "行政区范围(写入数据库)":
                    {
                        return "Database";
                    }
                default:
                    {
                        return string.Empty;
                    }

            }
        }

        /// <summary>
        /// Runs the access checks for a quota-limited download and returns the format key, or
        /// string.Empty when any check or prompt stops it. The order is: selection, login, a WKT
        /// shortcut, then VIP and quota unless the user is a permanent VIP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetExtensionWithValide(string vectorName, string menuText, int? todayDownloadCount = null)
        {
            if (_currentAreaNode == null)
            {
                return string.Empty;
            }
            if (IsLogin != null)
            {
                if (!IsLogin())
                {
                    return string.Empty;
                }
            }
            // This caption returns before any VIP or quota check, so it skips the daily limit.
            if (menuText == "行政区范围(WKT)")
            {
                return "WKT";
            }
            // When IsPermanentVIP is unset, the VIP and quota checks inside this block are skipped
            // as well.
            if (IsPermanentVIP != null)
            {
                if (!IsPermanentVIP())
                {
                    if (IsValideVIP != null)
                    {
                        if (!IsValideVIP())
                        {
                            return string.Empty;
                        }
                    }
                    // A null count skips the quota. For example, with a maximum of 3 and 1
                    // download today, canDownloadCount is 2 and the user is asked to confirm. With
                    // 3 today the limit message and recharge window appear instead.
                    if (todayDownloadCount != null)
                    {
                        var maxDownloadCount = ClientCommon.GetMaxDownloadCountEveryDay();
                        if (todayDownloadCount >= maxDownloadCount)
                        {
                            MessageBox.Show(string.Format("每日下载数量最多只能下载{0}次，您的额度已用完，届时您可以充值，增加额度。", maxDownloadCount), "提示信息");
                            ShowRechargeWin();
                            return string.Empty;
                        }
                        int canDownloadCount = maxDownloadCount - todayDownloadCount.Value;
                        string message = string.Format("您要下载{0}，非常权用户每日限额下载次数【{1}】次，要继续操作吗？", vectorName, maxDownloadCount);
                        // With a maximum above 1 the prompt includes the remaining count. With a
                        // maximum of 1 it gives only the limit.
                        if (maxDownloadCount > 1)
                        {
                            message = string.Format("您不是 非永久VIP会员或 VIP会员，下载{0}次数限制为{1}次，您还可以下载{2}次，要继续操作吗？", vectorName, maxDownloadCount, canDownloadCount);
                        }
                        if (MessageBox.Show(message, "确认信息", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            return string.Empty;
                        }
                    }
                }
            }

            return GetExtension(menuText);
        }

        /// <summary>
        /// Starts a building-outline download for the selected area after the quota-aware checks.
        /// It reuses _extension and the tip label like the export does, but has its own DoWork and
        /// completed handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void 下载建筑轮廓ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var t = sender as ToolStripMenuItem;
            if (t == null)
            {
                return;
            }
            // Today's download count is fetched on the UI thread before validation, so the quota
            // prompt in GetExtensionWithValide can compare it with the daily maximum.
            var buildingDownloadCount = VeldaVia.Client.Common.ClientCommon.GetBuildingDownloadCount(VeldaVia.Client.Common.ProductName.VIPArea);
            _extension = GetExtensionWithValide("建筑轮廓", t.Text, buildingDownloadCount);
            if (string.IsNullOrWhiteSpace(_extension))
            {
                return;
            }
            advTreeChina.Enabled = false;
            lblTip.Text = "正在下载建筑轮廓...";
            lblTip.Visible = true;
            var downloadBuildingsWorker = new System.ComponentModel.BackgroundWorker();
            downloadBuildingsWorker.DoWork += downloadBuildingsWorker_DoWork;
            downloadBuildingsWorker.RunWorkerCompleted += downloadVectorsWorker_RunWorkerCompleted;
            downloadBuildingsWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. DownloadDoWork supplies the selected area's province, city
        /// and district through out parameters, plus the flag passed on to GetBuildings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadBuildingsWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Province province;
            City city;
            Piecearea piecearea;
            bool downloadCount;
            DownloadDoWork(out province, out city, out piecearea, out downloadCount);
            // GetBuildings is called only when all three levels come back set, so a selection
            // above district level downloads nothing and flc stays null.
            if (province != null && city != null && piecearea != null)
            {
                flc = ClientCommon.GetBuildings(VeldaVia.Client.Common.ProductName.VIPArea, province, city, piecearea, downloadCount);
            }
        }
        #endregion

    }
}
