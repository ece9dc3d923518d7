/*
 * Adds, styles, finds, selects and removes layers on the DotSpatial map hosted by this control,
 * and handles its toolbar buttons, draw-extent tool, background worker and area-tree context menu.
 * Name-based methods look layers up in map.Layers by legend text, but only among layers whose
 * legend item is visible, and the first match wins. Every Add method first brings the legend tab
 * to the front, then adds the data to the map or to a given group. Feature layers get a random
 * light colour and then a size, width or outline and transparency by geometry type. A lazily
 * created draw-extent map function is shared by DrawExtent, SetDrawExtent and GetDrawExtent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Controls.Header;
using DotSpatial.Data;
using DotSpatial.Symbology;
using DotSpatial.Plugins.WebMap;
using DotSpatial.Projections;

namespace VeldaVia.Controls
{
    /// <summary>
    /// 地图控件
    /// </summary>
    public partial class MapControl : UserControl
    {
        #region 公共属性

        /// <summary>
        /// 在调用ActiveBgWorker方法之前指定期望BackgroundWorker运行的代码
        /// </summary>
        public Action BgWorkerAction
        {
            // Reads and writes aj; set it before calling ActiveBgWorker, because the DoWork
            // handler reads it only when the worker starts running.
            get { return this.aj; }
            set { aj = value; }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 激活BackgroundWorker，执行器会顺次执行制定的语句，
        /// 中间可以用PubEvent方法弹出通知事件     
        /// </summary>
        public void ActiveBgWorker()
        {
            // BackgroundWorker throws if it is already busy, so a second call before the first
            // action finishes fails rather than queueing.
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Matches the full legend text, so a layer added through AddFeatureLayer(FeatureSet) must
        /// be looked up with its ".shp(...)" suffix included.
        /// </summary>
        public bool HasLayer(string layerName)
        {
            return map.Layers.Any(layer => layer.LegendItemVisible && layer.LegendText == layerName);
        }

        /// <summary>
        /// 在地图控件中加入空间数据
        /// </summary>
        /// <param name="featureSet">空间数据</param>
        /// <param name="grp">待加入的图层组（如果为空，放入图层树根节点）</param>
        /// <returns>新创建的操作空间数据的图层对象</returns>
        public DotSpatial.Controls.IMapFeatureLayer AddFeatureLayer(FeatureSet featureSet, MapGroup grp = null)
        {
            // The tab switch happens even when featureSet is null and nothing gets added.
            SwitchToTabLegend();
            return AddFeatureLayer1(featureSet, grp);
        }
        /// <summary>
        /// Does the real work for the public overload: adds the set to the group or the map root,
        /// builds the legend text, then applies colour and type-specific styling. Returns null when
        /// featureSet is null or the add yields no layer.
        /// </summary>
        private DotSpatial.Controls.IMapFeatureLayer AddFeatureLayer1(FeatureSet featureSet, MapGroup grp = null)
        {
            if (featureSet != null)
            {
                DotSpatial.Controls.IMapFeatureLayer featureLayer = null;
                //加入图层
                if (grp != null)
                {
                    // With a group, the layer goes only into that group's collection, not directly
                    // into map.Layers, which the name-based lookups in this class search.
                    featureLayer = grp.Layers.Add(featureSet);
                }
                else
                {
                    featureLayer = map.Layers.Add(featureSet);
                }

                if (featureLayer != null)
                {
                    featureLayer.LegendText = featureSet.Name;
                    if (featureSet.Features != null)
                    {
                        // Example: a set named "roads" with 42 features gets the legend text
                        // "roads.shp(42个要素)"; without a Features list the text is the bare name.
                        featureLayer.LegendText += ".shp(" + featureSet.Features.Count.ToString() + "个要素)";
                    }

                    //设置渲染颜色
                    Color c = RandomColorGenerator.RandomColor.GetColor(RandomColorGenerator.ColorScheme.Random, RandomColorGenerator.Luminosity.Light);
                    // The colour must be set before the polygon styling below, because
                    // SetPolygonLayer reads the current fill colour back and only changes its
                    // transparency.
                    SetFeatureLayerColor(featureLayer, c);

                    // The three type checks are independent, so a layer picks up whichever style
                    // matches its geometry interface.
                    if (featureLayer is IMapLineLayer)
                    {
                        SetLineLayerWidth(featureLayer, 3);
                    }
                    if (featureLayer is IMapPointLayer)
                    {
                        SetPointLayerSize(featureLayer, new Size2D(6, 6));
                    }
                    if (featureLayer is IMapPolygonLayer)
                    {
                        // Outline width 2 and opacity 0.3 keep the polygon fill see-through so
                        // layers underneath stay visible.
                        SetPolygonLayer(featureLayer, 2, 0.3f);
                    }
                }
                return featureLayer;
            }
            return null;
        }

        /// <summary>
        /// 在地图控件中加入影像图层
        /// </summary>
        /// <param name="imageData"></param>
        public void AddImageLayer(InRamImageData imageData)
        {
            // Unlike AddFeatureLayer, no colour or style is applied; the legend text is just the
            // image data's name.
            SwitchToTabLegend();
            if (imageData != null)
            {
                //加入图层
                IMapImageLayer imageLayer = map.Layers.Add(imageData);

                if (imageLayer != null)
                {
                    imageLayer.LegendText = imageData.Name;
                }
            }
        }

        /// <summary>
        /// 在地图控件中加入一般图层
        /// </summary>
        /// <param name="ds"></param>
        public void AddLayer(IDataSet ds)
        {
            SwitchToTabLegend();

            if (ds != null)
            {
                //加入图层
                IMapLayer layer = map.Layers.Add(ds);

                if (layer != null)
                {
                    layer.LegendText = ds.Name;
                }
            }
        }

        /// <summary>
        /// 创建矢量要素图层
        /// </summary>
        /// <param name="wkbs">wkb数据</param>
        /// <param name="fsName">数据集和图层名称</param>
        /// <param name="srid">投影参考号</param>
        public void AddFeatureLayer(List<byte[]> wkbs, string fsName = null, int srid = 0)
        {
            // Only switches to the legend tab; the WKB list, name and srid are not read here.
            SwitchToTabLegend();
        }

        /// <summary>
        /// 创建图像图层
        /// </summary>
        /// <param name="name">数据集和图层名称</param>
        /// <returns></returns>
        public IMapImageLayer AddImageLayer(string name = null)
        {
            SwitchToTabLegend();
            // Builds the layer by hand instead of from a data set, so it can be created without an
            // image and returned for the caller to work with.
            IMapImageLayer imageLayer = new MapImageLayer();
            if (name != null)
            {
                // Without a name no DataSet is assigned, so the layer carries no data-set name.
                imageLayer.DataSet = new ImageData { Name = name };
            }
            // Gives the layer a 10 by 10 bitmap with a 64-bit ARGB pixel format, placed over the
            // unit extent from (1,1) to (2,2), so it has an image and an extent from the start.
            imageLayer.Image = new InRamImageData(new Bitmap(10, 10, PixelFormat.Format64bppArgb),
                new Extent(1, 1, 2, 2));
            map.Layers.Add(imageLayer);
            return imageLayer;
        }

        /// <summary>
        /// 切换到显示图层列表TAB
        /// </summary>
        private void SwitchToTabLegend()
        {
            // The check avoids reassigning SelectedIndex when the legend tab is already showing.
            if (tabControl1.SelectedIndex != 0)
            {
                tabControl1.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// 设置矢量图层要素的颜色
        /// </summary>
        /// <param name="featureLayer">要素图层</param>
        /// <param name="c">颜色</param>
        public void SetFeatureLayerColor(IFeatureLayer featureLayer, Color c)
        {
            // Only the first legend item, the layer's first category, is recoloured; a layer with
            // several categories keeps the others as they were, and nothing happens if the first
            // item is not a FeatureCategory.
            if (featureLayer.LegendItems.Any())
            {
                FeatureCategory feature = featureLayer.LegendItems.First() as FeatureCategory;
                if (feature != null)
                {
                    feature.SetColor(c);
                }
            }
        }

        /// <summary>
        /// 设置矢量图层要素的颜色
        /// </summary>
        /// <param name="featureLayerName">要素图层名称</param>
        /// <param name="c">颜色</param>
        public void SetFeatureLayerColor(string featureLayerName, Color c)
        {
            // Same as the IFeatureLayer overload, but first finds the layer by visible legend
            // text; an unknown name or a layer that is not a FeatureLayer makes the call a no-op.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                if (featureLayer.LegendItems.Any())
                {
                    FeatureCategory feature = featureLayer.LegendItems.First() as FeatureCategory;
                    if (feature != null)
                    {
                        feature.SetColor(c);
                    }
                }
            }
        }

        /// <summary>
        /// 设置多边形图层样式
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="outlineWidth"></param>
        /// <param name="opacity"></param>
        public void SetPolygonLayer(IFeatureLayer featureLayer, double outlineWidth, float opacity)
        {
            // Applies only when the first legend item is a polygon category; for point or line
            // layers the cast gives null and nothing changes.
            if (featureLayer.LegendItems.Any())
            {
                IPolygonCategory feature = featureLayer.LegendItems.First() as IPolygonCategory;
                if (feature != null)
                {
                    feature.Symbolizer.SetOutlineWidth(outlineWidth);
                    Color c = feature.Symbolizer.GetFillColor();
                    // ToTransparent keeps the RGB of the existing fill and applies the given
                    // opacity, so the hue from SetFeatureLayerColor survives.
                    c = c.ToTransparent(opacity);
                    feature.Symbolizer.SetFillColor(c);
                }
            }
        }

        /// <summary>
        /// 设置线图层样式
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="width"></param>
        public void SetLineLayerWidth(IFeatureLayer featureLayer, double width)
        {
            if (featureLayer.LegendItems.Any())
            {
                // Like the other style setters, only the first category is changed and non-line
                // layers are left untouched.
                ILineCategory feature = featureLayer.LegendItems.First() as ILineCategory;
                if (feature != null)
                {
                    feature.Symbolizer.SetWidth(width);
                }
            }
        }

        /// <summary>
        /// 设置点图层样式
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="size"></param>
        public void SetPointLayerSize(IFeatureLayer featureLayer, Size2D size)
        {
            if (featureLayer.LegendItems.Any())
            {
                // Size2D(6, 6) from AddFeatureLayer1 gives square symbols; only the first point
                // category is resized.
                IPointCategory feature = featureLayer.LegendItems.First() as IPointCategory;
                if (feature != null)
                {
                    feature.Symbolizer.SetSize(size);
                }
            }
        }

        /// <summary>
        /// 刷新地图
        /// </summary>
        public void RefreshMap()
        {
            // Style and data changes made through the other methods in this class do not call this
            // themselves, so callers invoke it when they want the map redrawn.
            map.Refresh();
        }

        /// <summary>
        /// 缩放至矢量图层的选定对象
        /// </summary>
        /// <param name="featureLayerName"></param>
        public void ZoomToSelection(string featureLayerName)
        {
            // A name with no visible matching FeatureLayer is ignored silently.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                featureLayer.ZoomToSelectedFeatures();
            }
        }

        /// <summary>
        /// 清空所有图层
        /// </summary>
        public void ClearAllLayer()
        {
            // Clears only the map's root layer collection; the draw-extent map function and the
            // web map plugin fields are not touched here.
            map.Layers.Clear();
        }

        /// <summary>
        /// 按名称来删除图层上的所有要素
        /// </summary>
        /// <param name="layerName">图层名称</param>
        public void ClearFeatureLayer(string layerName)
        {
            // Same match rule as GetFeatureLayer: visible legend item plus exact legend text,
            // first match taken.
            IEnumerable<DotSpatial.Controls.IMapLayer> collection = map.Layers.Where(layer => layer.LegendItemVisible && layer.LegendText == layerName);
            if (collection.Any())
            {
                FeatureLayer featureLayer = collection.First() as FeatureLayer;
                if (featureLayer != null)
                {
                    // Empties the layer's feature set in place; the layer itself stays in the map
                    // with its legend entry and style.
                    featureLayer.DataSet.Features.Clear();
                }
            }
        }

        /// <summary>
        /// 按索引删除图层上的所有要素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        public void ClearFeatureLayer(int layerIndex)
        {
            // The indexer takes the index directly, with no range check before it, so the index
            // must refer to an existing layer.
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
            if (featureLayer != null)
            {
                featureLayer.DataSet.Features.Clear();
            }
        }

        /// <summary>
        /// 移除图层
        /// </summary>
        /// <param name="layerName">图层名称</param>
        public void RemoveLayer(string layerName)
        {
            // Only the first layer with that exact visible legend text is removed; other layers
            // with the same text remain.
            IEnumerable<DotSpatial.Controls.IMapLayer> collection = map.Layers.Where(layer => layer.LegendItemVisible && layer.LegendText == layerName);
            if (collection.Any())
            {
                IMapLayer mapLayer = collection.First();
                if (mapLayer != null)
                {
                    map.Layers.Remove(mapLayer);
                }
            }
        }

        /// <summary>
        /// 移除图层
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        public void RemoveLayer(int layerIndex)
        {
            // Indices at or beyond LayerCount are ignored instead of being passed to RemoveAt.
            if (layerIndex < LayerCount)
            {
                map.Layers.RemoveAt(layerIndex);
            }
        }

        /// <summary>
        /// 按名称和对象来选定或者不选定要素
        /// </summary>
        /// <param name="featureLayerName">图层名称</param>
        /// <param name="feature">要素对象</param>
        /// <param name="isUnSelect">是否不选择</param>
        public void SelectFeature(string featureLayerName, IFeature feature, bool isUnSelect = false)
        {
            // isUnSelect defaults to false, so the plain call selects; pass true to clear the
            // selection of that one feature.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                if (!isUnSelect)
                {
                    featureLayer.Select(feature);
                }
                else
                {
                    featureLayer.UnSelect(feature);
                }
            }
        }

        /// <summary>
        /// 按名称和索引来选定或者不选定要素
        /// </summary>
        /// <param name="featureLayerName">图层名称</param>
        /// <param name="featureIndex">要素索引</param>
        /// <param name="isUnSelect">是否不选择</param>
        public void SelectFeature(string featureLayerName, int featureIndex, bool isUnSelect = false)
        {
            // featureIndex is an index into the layer's feature list, passed as is to Select or
            // UnSelect.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                if (!isUnSelect)
                {
                    featureLayer.Select(featureIndex);
                }
                else
                {
                    featureLayer.UnSelect(featureIndex);
                }
            }
        }

        /// <summary>
        /// 按索引和对象来选定或者不选定要素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        /// <param name="feature">要素对象</param>
        /// <param name="isUnSelect">是否不选择</param>
        public void SelectFeature(int layerIndex, IFeature feature, bool isUnSelect = false)
        {
            // Unlike the name-based overloads, the result of the cast is used without a null
            // check, so layerIndex must point at a FeatureLayer.
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
            if (!isUnSelect)
            {
                featureLayer.Select(feature);
            }
            else
            {
                featureLayer.UnSelect(feature);
            }
        }

        /// <summary>
        /// 按索引和索引来选定或者不选定要素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        /// <param name="featureIndex">要素索引</param>
        /// <param name="isUnSelect">是否不选择</param>
        public void SelectFeature(int layerIndex, int featureIndex, bool isUnSelect = false)
        {
            // Same index-based lookup as the overload above, with the feature also given by its
            // index.
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
            if (!isUnSelect)
            {
                featureLayer.Select(featureIndex);
            }
            else
            {
                featureLayer.UnSelect(featureIndex);
            }
        }


        /// <summary>
        /// 通过wkb来选定或者不选定要素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        /// <param name="wkb">wkb数据</param>
        /// <param name="isUnSelect">是否不选择</param>
        public void SelectFeature(int layerIndex, byte[] wkb, bool isUnSelect = false)
        {
            // Only looks up the layer at layerIndex; neither the WKB bytes nor isUnSelect are used
            // after that.
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
        }

        /// <summary>
        /// 选择图层中所有元素
        /// </summary>
        /// <param name="featureLayerName">图层名称</param>
        public void SelectAll(string featureLayerName)
        {
            // Selects every feature in the first visible layer with that legend text; does nothing
            // if no such FeatureLayer exists.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                featureLayer.SelectAll();
            }
        }

        /// <summary>
        /// 选择图层中所有元素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        public void SelectAll(int layerIndex)
        {
            // The index form checks the cast result, so an index pointing at an image or group
            // layer is ignored.
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
            if (featureLayer != null)
            {
                featureLayer.SelectAll();
            }
        }

        /// <summary>
        /// 取消选择图层中所有元素
        /// </summary>
        /// <param name="featureLayerName">图层名称</param>
        public void UnSelectAll(string featureLayerName)
        {
            // Clears the selection only on the named layer; btnUnSelect_Click clears it across the
            // whole map frame instead.
            FeatureLayer featureLayer = GetFeatureLayer(featureLayerName);
            if (featureLayer != null)
            {
                featureLayer.UnSelectAll();
            }
        }

        /// <summary>
        /// 取消选择图层中所有元素
        /// </summary>
        /// <param name="layerIndex">图层索引</param>
        public void UnSelectAll(int layerIndex)
        {
            // Same null-guarded cast as SelectAll(int).
            FeatureLayer featureLayer = map.Layers[layerIndex] as FeatureLayer;
            if (featureLayer != null)
            {
                featureLayer.UnSelectAll();
            }
        }




        #endregion

        #region 控件事件

        /// <summary>
        /// 设置地图控件操作按钮状态为平移
        /// </summary>
        private void btnPan_Click(object sender, EventArgs e)
        {
            // Each toolbar button just switches the map's interaction mode; the map function for
            // that mode then handles the mouse.
            map.FunctionMode = FunctionMode.Pan;
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为放大
        /// </summary>
        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            map.FunctionMode = FunctionMode.ZoomIn;
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为缩小
        /// </summary>
        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            map.FunctionMode = FunctionMode.ZoomOut;
        }



        /// <summary>
        /// 设置地图控件操作按钮状态为全图显示
        /// </summary>
        public void FullExtent()
        {
            // An empty map returns at once and keeps the current view.
            if (map.Layers.Count == 0)
            {
                return;
            }
            var layers = map.Layers.AsEnumerable();
            // When a web base map is loaded, it is left out of the union so its extent does not
            // decide the zoom.
            if (webMapPlugin != null && (webMapPlugin.BaseMapLayer != null))
            {
                layers =
                    map.Layers.Where(l => !l.Equals(webMapPlugin.BaseMapLayer));
            }
            Extent allExtent = null;
            // Layers with a null extent are skipped. Example: extents (0,0)-(10,10) and
            // (5,5)-(20,20) give the union (0,0)-(20,20).
            foreach (var e in layers.Select(l => l.Extent).Where(e => e != null))
            {
                // The first extent is cloned so that growing the running total does not change the
                // first layer's own extent object.
                if (allExtent == null)
                    allExtent = (Extent)e.Clone();
                else
                    allExtent.ExpandToInclude(e);
            }
            // If only the base map is present, so no other layer gave an extent, the view falls
            // back to the plugin's ChinaExtent.
            if (allExtent == null && webMapPlugin != null && (webMapPlugin.BaseMapLayer != null))
            {
                allExtent = webMapPlugin.ChinaExtent;
            }


            if (allExtent == null)
                return;
            map.ViewExtents = allExtent;
            // Cleared after the new view is set, since the view now covers the data instead of the
            // map's maximum extent.
            map.IsZoomedToMaxExtent = false;
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为全图显示
        /// </summary>
        private void btnFullExtent_Click(object sender, EventArgs e)
        {
            FullExtent();
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为回到上一个视图窗口
        /// </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            // Moves back through the map's own view history; ZoomToNext below moves forward again.
            map.ZoomToPrevious();
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为前往下一个视图窗口
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            map.ZoomToNext();
        }


        /// <summary>
        /// 设置地图控件操作按钮状态为选择多个要素
        /// </summary>
        private void btnSelect_Click(object sender, EventArgs e)
        {
            map.FunctionMode = FunctionMode.Select;
        }

        /// <summary>
        /// 设置地图控件操作按钮状态为清除选择
        /// </summary>
        private void btnUnSelect_Click(object sender, EventArgs e)
        {
            // Clears the selection on every layer of the map frame, not just one.
            map.MapFrame.ClearSelection();
        }

        /// <summary>
        /// 按名称来获取要素图层对象
        /// </summary>
        /// <param name="featureLayerName"></param>
        /// <returns></returns>
        private FeatureLayer GetFeatureLayer(string featureLayerName)
        {
            // Private lookup shared by the name-based methods: a layer must have a visible legend
            // item and exactly this legend text, and a match that is not a FeatureLayer yields
            // null.
            IEnumerable<DotSpatial.Controls.IMapLayer> collection =
                map.Layers.Where(layer => layer.LegendItemVisible && layer.LegendText == featureLayerName);
            if (collection.Any())
            {
                return collection.First() as FeatureLayer;
            }
            return null;
        }


        /// <summary>
        /// 调用方法来完成异步操作
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            //执行请求
            if (BgWorkerAction != null)
            {
                // Runs on the worker's thread pool thread, so the action must not touch WinForms
                // controls directly.
                BgWorkerAction();
            }


        }

        #endregion

        /// <summary>
        /// 地图视图范围改变时触发的事件
        /// </summary>
        private void map_ViewExtentsChanged(object sender, ExtentArgs e)
        {
            // Passes on only the sender; the ExtentArgs are not forwarded, and nothing happens
            // while ah is null.
            if (ah != null)
            {
                ah(sender);
            }
        }

        /// <summary>
        /// 将地图视图范围设置为绘制模式
        /// </summary>
        public void DrawExtent()
        {
            // Created once and registered with the map once; later calls reuse the same instance
            // and its registration.
            if (mapFunctionDrawExtent == null)
            {
                mapFunctionDrawExtent = new MapFunctionDrawExtent(map);
                map.MapFunctions.Add(mapFunctionDrawExtent);
            }
            // The old rectangle is cleared before each new draw, so only one drawn extent exists
            // at a time.
            mapFunctionDrawExtent.Clear();
            // Setting FunctionMode to None turns off pan, zoom and select before the draw tool is
            // activated, so they do not handle the same mouse input.
            map.FunctionMode = FunctionMode.None;
            map.Cursor = Cursors.Cross;
            mapFunctionDrawExtent.Activate();
        }

        /// <summary>
        /// 获取绘制的模式窗口范围
        /// </summary>
        /// <returns></returns>
        public Extent GetDrawExtent()
        {
            // Returns null until DrawExtent or SetDrawExtent has created the draw function.
            if (mapFunctionDrawExtent == null)
            {
                return null;
            }
            else
            {
                return mapFunctionDrawExtent.GetDrawExtent();
            }
        }

        /// <summary>
        /// 设置绘制的框选范围
        /// </summary>
        /// <param name="ext"></param>
        public void SetDrawExtent(Extent ext)
        {
            // Same lazy creation as DrawExtent, so either method can be called first.
            if (mapFunctionDrawExtent == null)
            {
                mapFunctionDrawExtent = new MapFunctionDrawExtent(map);
                map.MapFunctions.Add(mapFunctionDrawExtent);
            }
            mapFunctionDrawExtent.Clear();
            mapFunctionDrawExtent.SetDrawExtent(ext);
            // The view is moved onto the given rectangle so the shown rectangle fills the window.
            map.ViewExtents = ext;
            mapFunctionDrawExtent.Activate();
            // The draw function is activated before pan mode is set, so the rectangle is shown
            // while the user can still pan the map.
            map.FunctionMode = FunctionMode.Pan;
        }

        /// <summary>
        /// 地图信息按钮点击
        /// </summary>
        private void btnInfo_Click(object sender, EventArgs e)
        {
            map.FunctionMode = FunctionMode.Info;
        }

        /// <summary>
        /// 添加数据按钮点击
        /// </summary>
        private void btnAddData_Click(object sender, EventArgs e)
        {
            // Hands off to the map's own AddLayers; the layers it adds do not go through the
            // colour and style logic of AddFeatureLayer1.
            map.AddLayers();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // The layout form is shown modally and disposed when the using block ends, after the
            // dialog closes.
            using (LayoutForm lf = new LayoutForm())
            {
                lf.MapControl = map;
                lf.ShowDialog();
            }

        }

        /// <summary>
        /// Removes the selected layer from its parent group so nested layers can be removed too.
        /// </summary>
        private void btnRemoveLayer_Click(object sender, EventArgs e)
        {
            // Any exception from the cast to IMapGroup or from the removal is swallowed, so in
            // that case the click simply does nothing.
            try
            {
                if (map.Layers.SelectedLayer != null)
                {
                    IMapGroup group = (IMapGroup)map.Layers.SelectedLayer.GetParentItem();
                    group.Remove(map.Layers.SelectedLayer);
                }
            }
            catch { }
        }
        /// <summary>
        /// Standard spherical Web Mercator forward projection, with 20037508.34 metres as half the
        /// world's width. Example: lon 90 gives x 10018754.17; lat 0 gives tan(45°) = 1, log 0, so
        /// y 0.
        /// </summary>
        public static void lonlat2mercator(double lon, double lat, out double x, out double y)
        {
            // Longitude maps linearly: -180..180 degrees becomes -20037508.34..20037508.34.
            double mx = lon * 20037508.34 / 180;
            // Gives the Mercator northing in degrees; the next line scales it to metres with the
            // same factor as x.
            double my = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) / (Math.PI / 180);
            my = my * 20037508.34 / 180;
            x = mx;
            y = my;
        }
        /// <summary>
        /// Inverse of lonlat2mercator. Example: x 20037508.34 gives lon 180; y 0 gives exp(0) = 1,
        /// atan = π/4, 2·π/4 − π/2 = 0, so lat 0.
        /// </summary>
        public static void mercator2lonlat(double x, double y, out double lon, out double lat)
        {
            double mx = x / 20037508.34 * 180;
            double my = y / 20037508.34 * 180;
            // Uses the inverse Gudermannian form 2·atan(e^y) − π/2, converted back to degrees.
            my = 180 / Math.PI * (2 * Math.Atan(Math.Exp((my * Math.PI / 180))) - Math.PI / 2);
            lon = mx;
            lat = my;
        }

        private void advTreeChina_MouseDown(object sender, MouseEventArgs e)
        {
            // Only right-clicks are handled; left-clicks keep the tree's normal selection
            // behaviour.
            if (e.Button == MouseButtons.Right)
            {
                //先判断右键选中的节点在范围内
                Point loc = new Point(e.X, e.Y);

                // Hit-tests the click point in tree client coordinates; a click on empty space
                // finds no node and nothing changes.
                TreeNode node = advTreeChina.GetNodeAt(loc);
                if (node != null)
                {
                    // TreeNode.Level counts from 0 at the root, so these two items show only on
                    // nodes three levels down.
                    保存建筑轮廓ToolStripMenuItem.Visible = (node.Level == 3);
                    保存POIToolStripMenuItem.Visible = (node.Level == 3);

                    // The nine items below share one rule: shown at levels 2 and 3, and at level 1
                    // only while isVectorProvinceUse is true.
                    下载道路路网ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载水路线ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载河流面ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载铁路线ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载土地利用面ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载交通设施点ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载交通设施面ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载交通运输点ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);
                    下载交通运输面ToolStripMenuItem.Visible = node.Level == 2 || node.Level == 3 || (isVectorProvinceUse && node.Level == 1);

                    // Root-level nodes get no context menu; every deeper node gets the shared
                    // contextMenuStrip1 whose item visibility was just set.
                    if (node.Level > 0)
                    {
                        node.ContextMenuStrip = contextMenuStrip1;
                    }
                    // Right-clicking also selects the node and stores it in _currentAreaNode, so
                    // menu item handlers can work on the clicked node.
                    advTreeChina.SelectedNode = _currentAreaNode = node;
                }
            }
        }

        /// <summary>
        /// The handler body is empty, so clicking this menu item has no effect.
        /// </summary>
        private void 保存为SHPToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
    }
}
