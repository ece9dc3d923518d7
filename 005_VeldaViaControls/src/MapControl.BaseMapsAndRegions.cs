/*
 * Adds base-map switching, a lazily filled administrative-region tree, a course-layer favorites
 * tree and a right-click map menu with measuring to the map user control. The Load handler builds
 * the menu and shape editor, starts the region fetch once, and removes or selects tab pages. The
 * region and favorites trees both add a root node first, fetch data on a BackgroundWorker into a
 * shared field (china, layerIndices), and fill children in the completed handler on the UI thread.
 * Region nodes below the root get a placeholder child, which expansion swaps for fetched children.
 * Clicking a region shows its boundary as _areaLayer, which ClearMeasureResult also removes.
 */
using DotSpatial.Controls;
using DotSpatial.Data;
using VeldaVia.Client.Common;
using VeldaVia.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using DotSpatial.Plugins.WebMap;
using DotSpatial.Plugins.ShapeEditor;

namespace VeldaVia.Controls
{ 
    public partial class MapControl : UserControl
    {
        #region 获取基础地图图层
        /// <summary>
        /// Yields null both before LoadBaseMap has created the plugin and while the plugin has no
        /// layer, so callers such as LoadBaseMap can test one value for both cases.
        /// </summary>
        public WebMapLayer BaseMapLayer
        {
            get
            {
                if (webMapPlugin == null || webMapPlugin.BaseMapLayer == null)
                {
                    return null;
                }
                else
                {
                    return webMapPlugin.BaseMapLayer;
                }
            }
        }
        #endregion

        #region 获取/设置地图图层数量
        /// <summary>
        /// Counts every layer in the inner map's collection, including the base-map layer and any
        /// region boundary layer added here.
        /// </summary>
        public int LayerCount
        {
            get
            {
                return this.map.Layers.Count;
            }
        }

        public Extent ViewExtents
        {
            get
            {
                return map.ViewExtents;
            }
            set
            {
                map.ViewExtents = value;
            }
        }
        #endregion

        #region 获取/设置地图最大可视范围
        /// <summary>
        /// Only stores the extent; nothing in this part applies it to the map.
        /// </summary>
        public Extent MaxExtent
        {
            get
            {
                return _maxExtent;
            }
            set
            {
                _maxExtent = value;
            }
        }
        #endregion

        #region 获取/设置地图宽度
        public int MapWidth
        {
            get
            {
                return this.map.Width;
            }
            set
            {
                this.map.Width = value;
            }
        }
        #endregion

        #region 获取/设置地图高度
        public int MapHeight
        {
            get
            {
                return this.map.Height;
            }
            set
            {
                this.map.Height = value;
            }
        }
        #endregion

        #region 获取/设置是否显示切换地图类型
        /// <summary>
        /// The getter returns the stored flag, not the controls' state; the setter shows or hides
        /// the map-type button and the base-map checkbox together.
        /// </summary>
        public bool IsMapTypeVisibility
        {
            get
            {
                return _isMapTypeVisibility;
            }
            set
            {
                _isMapTypeVisibility = value;
                this.buttonMapType.Visible = this.chkBaseMapVisibility.Visible = _isMapTypeVisibility;
            }
        }
        #endregion

        #region 窗体加载
        private void MapControl_Load(object sender, EventArgs e)
        {
            //加载切换地图的菜单
            buttonMapType.BackgroundImage = Properties.Resources.ditu;
            buttonMapType.BackgroundImageLayout = ImageLayout.Stretch;
            buttonMapType.Click += buttonMapType_Click;
            // The starting value sends the first button click to the else branch of
            // buttonMapType_Click.
            mapType = MapType.Satellite;
            //加载右键菜单
            LoadMenustrip(this.map);
            //扩展图层编辑功能
            _shapeEditorPlugin = new ShapeEditorPlugin();
            // App is assigned before Activate so the shape editor activates against this control's
            // appManager.
            _shapeEditorPlugin.App = appManager;
            _shapeEditorPlugin.Activate();
            // The flag makes the root node and worker of the region tree get created once per
            // control, even if Load is raised again.
            if (!isCountryLoad)
            {
                //加载行政区划
                InitChinaRegion();
                isCountryLoad = true;
            }
            // Removes the third page only when exactly three exist, then shows the second page.
            if (tabControl1.TabPages.Count == 3)
            {
                tabControl1.TabPages.RemoveAt(2);
            }
            tabControl1.SelectedIndex = 1;
        }
        #endregion

        //顶点捕捉
        public void MoveVertex()
        {
             // Does nothing until MapControl_Load has created the shape editor plugin.
             if(_shapeEditorPlugin!=null)
            {
                _shapeEditorPlugin.MoveVertex();
            }
        }

        #region 加载基础地图
        /// <summary>
        /// 加载基础地图
        /// </summary>
        private void buttonMapType_Click(object sender, EventArgs e)
        {
            // Toggles between two BaseMap constants and swaps the button image. Example: mapType
            // starts as Satellite, so the first click loads the else-branch map, shows the weixing
            // image and sets Common; the second click loads the terrain constant and sets
            // Satellite again.
            if (mapType == MapType.Common)
            {
                this.LoadBaseMap(BaseMap.GoogleTerrain);
                this.buttonMapType.BackgroundImage = Properties.Resources.ditu;
                mapType = MapType.Satellite;
            }
            else
            {
                this.LoadBaseMap(BaseMap.GoogleMap);
                this.buttonMapType.BackgroundImage = Properties.Resources.weixing;
                mapType = MapType.Common;
            }
        }

        /// <summary>
        /// 加载电子地图
        /// </summary>
        /// <param name="baseMapName"></param>
        public void LoadBaseMap(string baseMapName)
        {
            // Keeps the coordinate-system name of the outgoing base layer so the newly activated
            // layer can be given the same one.
            string csName = null;
            // The first call creates the plugin and binds it to appManager; every later call
            // captures CSName and deactivates the plugin before activating it again.
            if (webMapPlugin == null)
            {
                webMapPlugin = new WebMapPlugin();
                ((Extension)webMapPlugin).App = this.appManager;
            }
            else
            {
                if (BaseMapLayer != null)
                {
                    csName = BaseMapLayer.CSName;
                }
                //先卸载
                ((IExtension)webMapPlugin).Deactivate();
            }
            //开始加载电子地图
            switch (baseMapName)
            {
                // Each case activates the plugin with its own integer array, names the resulting
                // layer after the map and hides its legend item. A name matching no case leaves
                // the plugin created or deactivated but not activated again.
                case "Google地图":
                    webMapPlugin.Activate(new int[] { 8 });
                    webMapPlugin.BaseMapLayer.LegendText = "Google地图";
                    webMapPlugin.BaseMapLayer.LegendItemVisible = false;
                    break;
                case "Bing地图":
                    webMapPlugin.Activate(new int[] { 10, 9 });
                    webMapPlugin.BaseMapLayer.LegendText = "Bing地图";
                    webMapPlugin.BaseMapLayer.LegendItemVisible = false;
                    break;
                case "OpenStreetMap街道地图":
                    webMapPlugin.Activate(new int[] { 13 });
                    webMapPlugin.BaseMapLayer.LegendText = "OpenStreetMap街道地图";
                    webMapPlugin.BaseMapLayer.LegendItemVisible = false;
                    break;
                case "OpenTopoMap地形地图":
                    webMapPlugin.Activate(new int[] { 14 });
                    webMapPlugin.BaseMapLayer.LegendText = "OpenTopoMap地形地图";
                    webMapPlugin.BaseMapLayer.LegendItemVisible = false;
                    break;
                case "天地图":
                    webMapPlugin.Activate(new int[] { 16, 15 });
                    webMapPlugin.BaseMapLayer.LegendText = "天地图";
                    webMapPlugin.BaseMapLayer.LegendItemVisible = false;
                    break;
            }
            // The captured name is reapplied only if the old layer had a non-empty one; the base
            // layer is then moved to index 0 of the map's layer collection, ahead of layers added
            // earlier.
            if (BaseMapLayer != null)
            {
                if (!string.IsNullOrEmpty(csName))
                {
                    BaseMapLayer.CSName = csName;
                }
                map.Layers.Move(BaseMapLayer, 0);
            }
        }
        //卸载电子地图
        public void UnloadBaseMap()
        {
            // The plugin object is kept, so the next LoadBaseMap takes the
            // deactivate-then-activate path.
            if (webMapPlugin != null)
            {
                ((IExtension)this.webMapPlugin).Deactivate();
            }
        }
        #endregion

        #region 加载收藏层
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Favorites are fetched only on the first selection of the third page; the flag is set
            // right after the worker starts, so reselecting the page while it runs starts no
            // second fetch.
            if (tabControl1.SelectedIndex == 2 && !isFavoritesLoad)
            {
                InitFavorites();
                isFavoritesLoad = true;
            }
        }
        private void InitFavorites()
        {
            // The root is added synchronously so the completed handler can find it at Nodes[0].
            TreeNode rootNode = new TreeNode("课程数据");
            tvFavorites.Nodes.Add(rootNode);
            rootNode.Expand();

            BackgroundWorker workder = new BackgroundWorker();
            workder.DoWork += LoadFavoritesWorder_DoWork;
            workder.RunWorkerCompleted += LoadFavoritesWorder_RunWorkerCompleted;
            workder.RunWorkerAsync();
        }
        void LoadFavoritesWorder_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and stores the result in the shared layerIndices field,
            // which the completed handler reads on the UI thread.
            layerIndices = ClientCommon.GetLayerInfo(VeldaVia.Client.Common.ProductName.Course);

        }
        void LoadFavoritesWorder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null result leaves only the root node.
            if (layerIndices == null)
            {
                return;
            }
            TreeNode rootNode = tvFavorites.Nodes[0];
            // Entries of the "详细" type become direct children of the root; "概要" entries are
            // grouped by CourseName under one node per course. Example: "概要" entries with
            // CourseName A, A, B give group A with two leaves and group B with one. Entries of any
            // other type are not shown.
            foreach (LayerIndex layerIndex in layerIndices.Where(n => n.CourseType == "详细"))
            {
                TreeNode node = new TreeNode(layerIndex.LayerName);
                node.Tag = layerIndex;
                rootNode.Nodes.Add(node);
            }
            IEnumerable<IGrouping<string, LayerIndex>> layerGroups = layerIndices.Where(n => n.CourseType == "概要").GroupBy(n => n.CourseName);
            foreach (var layers in layerGroups)
            {
                TreeNode gNode = new TreeNode(layers.Key);
                rootNode.Nodes.Add(gNode);
                foreach (var layer in layers)
                {
                    TreeNode n = new TreeNode(layer.LayerName);
                    n.Tag = layer;
                    gNode.Nodes.Add(n);
                }
            }
            rootNode.Expand();
        }
        //加载右键菜单
        private void tvFavorites_MouseDown(object sender, MouseEventArgs e)
        {
            // On a right press over a node, only nodes tagged with a LayerIndex get the favorites
            // menu; root and group nodes get none. Any node hit is still selected and remembered
            // in _currentFavoritesNode for the menu handler.
            if (e.Button == MouseButtons.Right)
            {
                Point clickPoint = new Point(e.X, e.Y);
                TreeNode currentTreeNode = tvFavorites.GetNodeAt(clickPoint);
                if (currentTreeNode != null)
                {
                    LayerIndex layerIndex = currentTreeNode.Tag as LayerIndex;
                    if (layerIndex != null)
                    {
                        currentTreeNode.ContextMenuStrip = cmFavorites;
                    }
                    tvFavorites.SelectedNode = _currentFavoritesNode = currentTreeNode;
                }
            }
        }

        //加载到本地
        private void 加载到本地ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs a node remembered by tvFavorites_MouseDown; the login and VIP delegates are
            // consulted only when assigned, and a false result from either stops the load.
            if (_currentFavoritesNode != null)
            {
                if (this.IsLogin != null && !this.IsLogin())
                {
                    return;
                }
                if (this.IsValideVIP != null && !this.IsValideVIP())
                {
                    return;
                }
                LayerIndex layerIndex = _currentFavoritesNode.Tag as LayerIndex;
                if (layerIndex != null)
                {
                    // The layer is loaded on the UI thread by ID; LoadVector receives it as a
                    // one-element list with int.MaxValue as the second argument and is skipped
                    // when either value is null.
                    FeatureLayerCollection featureLayerCollection = ClientCommon.LoadLayer(layerIndex.ID, VeldaVia.Client.Common.ProductName.Course);
                    if (LoadVector != null && featureLayerCollection != null)
                    {
                        LoadVector(new List<FeatureLayerCollection>() { featureLayerCollection }, int.MaxValue);
                    }
                }
            }
        }
        #endregion

        #region 添加行政区划树
        /// <summary>
        /// 创建中国行政区划树
        /// </summary>
        private void InitChinaRegion()
        {
            // The root exists before the worker starts; loadChinaWorker_RunWorkerCompleted fills
            // it from Nodes[0].
            TreeNode rootNode = new TreeNode("中国");
            advTreeChina.Nodes.Add(rootNode);
            rootNode.Expand();
            //加载中国区域
            BackgroundWorker loadChinaWorker = new BackgroundWorker();
            loadChinaWorker.DoWork += loadChinaWorker_DoWork;
            loadChinaWorker.RunWorkerCompleted += loadChinaWorker_RunWorkerCompleted;
            loadChinaWorker.RunWorkerAsync();
        }
        /// <summary>
        /// 中国行政区划树加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void loadChinaWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Without a fetched country the handler returns before re-enabling the tree or hiding
            // the tip.
            if (china == null)
            {
                return;
            }
            try
            {
                if (china.Province != null)
                {
                    TreeNode rootNode = advTreeChina.Nodes[0];
                    foreach (Province p in china.Province)
                    {
                        TreeNode node = new TreeNode(p.Name);
                        node.Tag = p;
                        // The placeholder child gives each province an expand glyph;
                        // advTreeChina_BeforeExpand replaces it with the province's cities.
                        node.Nodes.Add(CreateTempNode());
                        rootNode.Nodes.Add(node);
                    }
                    rootNode.Expand();
                }
            }
            catch
            {

            }
            advTreeChina.Enabled = true;
            lblTip.Visible = false;
            // Because InitChinaRegion runs once per control, this click handler is subscribed
            // once, and only after the province nodes exist.
            advTreeChina.NodeMouseClick += advTreeChina_NodeMouseClick;
        }
        /// <summary>
        /// 创建空节点
        /// </summary>
        /// <returns></returns>
        private TreeNode CreateTempNode()
        {
            // A placeholder is identified by both its text and its tag string; IsTempNode checks
            // both.
            TreeNode tempNode = new TreeNode("临时节点");
            tempNode.Tag = "TempNode";
            return tempNode;
        }
        /// <summary>
        /// 是否是空节点
        /// </summary>
        /// <param name="tempNode"></param>
        /// <returns></returns>
        private bool IsTempNode(TreeNode tempNode)
        {
            return tempNode != null && tempNode.Text == "临时节点" && tempNode.Tag.ToString() == "TempNode";
        }

        private void InitCountryTree()
        {
            try
            {
                if (china.Province != null)
                {
                    foreach (Province province in china.Province)
                    {
                        TreeNode provinceNode = new TreeNode(province.Name);
                        provinceNode.Tag = province;
                        if (province.City != null)
                        {
                            foreach (City city in province.City)
                            {
                                TreeNode cityNode = new TreeNode(city.Name);
                                cityNode.Tag = city;
                                if (city.Piecearea != null)
                                {
                                    foreach (Piecearea piecearea in city.Piecearea)
                                    {
                                        if (piecearea.Name != "市辖区")
                                        {
                                            TreeNode pieceareaNode = new TreeNode(piecearea.Name);
                                            pieceareaNode.Tag = piecearea;
                                            pieceareaNode.Nodes.Add(CreateTempNode());
                                            cityNode.Nodes.Add(pieceareaNode);
                                        }
                                    }
                                }
                                provinceNode.Nodes.Add(cityNode);
                            }
                        }
                        TreeNode rootNode = advTreeChina.Nodes[0];
                        rootNode.Nodes.Add(provinceNode);
                        rootNode.Expand();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 树控件展开节点时候加载子节点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void advTreeChina_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Level 1 is a province, 2 a city and 3 a piecearea. The root (level 0) and town nodes
            // (level 4) have no case, and towns get no placeholder, so they are leaves.
            switch (e.Node.Level)
            {
                case 1:ExpandProvinceNode(e.Node); break;
                case 2: ExpandCityNode(e.Node); break;
                case 3: ExpandPieceareaNode(e.Node); break;
            }
        }
        /// <summary>
        /// 单击行政区节点时在地图上显示其边界，并缩放到该范围
        /// </summary>
        private void advTreeChina_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only left clicks on nodes below the root fetch a boundary.
            if (e.Button != MouseButtons.Left || e.Node.Level == 0)
            {
                return;
            }
            NetTopologySuite.Features.IFeature feature = GetAreaFeature(e.Node);
            if (feature == null || feature.Geometry == null)
            {
                return;
            }
            // The previous boundary layer is removed first, so this handler keeps at most one
            // boundary layer on the map.
            if (_areaLayer != null)
            {
                map.Layers.Remove(_areaLayer);
            }
            // The node's text names the feature set, and the map view is then set to the new
            // layer's extent, zooming to the region.
            FeatureSet featureSet = new FeatureSet();
            featureSet.Name = e.Node.Text;
            featureSet.AddFeature(feature.Geometry);
            _areaLayer = AddFeatureLayer1(featureSet);
            map.ViewExtents = _areaLayer.Extent;
        }
        /// <summary>
        /// 向服务请求节点所表示的行政区（带边界）并生成要素
        /// </summary>
        private NetTopologySuite.Features.IFeature GetAreaFeature(TreeNode node)
        {
            // Each level queries the service again using the tags of the node and its ancestors,
            // takes the first match and fetches its feature. Level 3 first sets ParentTown to the
            // city node's text; level 4 passes the text of the great-grandparent, which is the
            // province node.
            switch (node.Level)
            {
                case 1:
                    Province province = ClientCommon.GetProvinces(node.Tag as Province).FirstOrDefault();
                    return province == null ? null : ClientCommon.GetProvinceFeature(province);
                case 2:
                    City city = ClientCommon.GetCities(node.Parent.Tag as Province, node.Tag as City).FirstOrDefault();
                    return city == null ? null : ClientCommon.GetCityFeature(city);
                case 3:
                    Piecearea piecearea = ClientCommon.GetPieceareas(node.Parent.Parent.Tag as Province, node.Parent.Tag as City, node.Tag as Piecearea).FirstOrDefault();
                    if (piecearea == null)
                    {
                        return null;
                    }
                    piecearea.ParentTown = node.Parent.Text;
                    return ClientCommon.GetPieceareaFeature(piecearea);
                case 4:
                    Town town = ClientCommon.GetTowns(node.Parent.Parent.Parent.Text, node.Parent.Tag as Piecearea, node.Tag as Town).FirstOrDefault();
                    return town == null ? null : ClientCommon.GetTownFeature(town);
            }
            return null;
        }
        //请求省下面的地市
        private void ExpandProvinceNode(TreeNode provinceNode,bool isReturnGeometry=false)
        {
            //省
            if (provinceNode.Level == 1 && (IsTempNode(provinceNode.FirstNode)||isReturnGeometry))
            {
                // Reached only on a node's first expansion, while the placeholder is still the
                // first child, or when isReturnGeometry forces a refetch; clearing drops the
                // placeholder or earlier children before the fetched ones are added.
                provinceNode.Nodes.Clear();

                // Called from BeforeExpand, this fetch runs on the UI thread, and the tree waits
                // for it before expanding.
                List<City> cities=ClientCommon.GetCities(provinceNode.Tag as Province, null, isReturnGeometry);

                // Cities are added in Id order, each with a placeholder so it can be expanded to
                // its pieceareas.
                foreach (City city in cities.OrderBy(n => n.Id))
                {
                    // Invoke runs the delegate on the control's thread; when already on that
                    // thread it runs at once, so each node is added before the loop continues.
                    this.Invoke(new Action(() =>
                    {
                        //行政区划树上添加对应搜索节点, 并将该搜索节点的Tag属性设为该节点在数据结构中的索引供之后将搜索的数据显示在TreeList中时调用
                        TreeNode node = new TreeNode(city.Name);
                        node.Tag = city;
                        node.Nodes.Add(CreateTempNode());
                        provinceNode.Nodes.Add(node);
                    }));
                }
            }
        }
        //请求市下面的行政区划或市
        private void ExpandCityNode(TreeNode cityNode,bool isReturnGeometry = false)
        {
            //地市
            if (cityNode.Level == 2 && (IsTempNode(cityNode.FirstNode)||isReturnGeometry))
            {
                cityNode.Nodes.Clear();

                // The province comes from the parent node because the city's own tag alone does
                // not identify the query.
                Province province = cityNode.Parent.Tag as Province;
                City city = cityNode.Tag as City;

                List<Piecearea> pieceareas = ClientCommon.GetPieceareas(province, city, null, isReturnGeometry);

                // Pieceareas are added in Id order, each with a placeholder so it can be expanded
                // to its towns.
                foreach (Piecearea piecearea in pieceareas.OrderBy(n => n.Id))
                {
                    this.Invoke(new Action(() =>
                    {
                        //行政区划树上添加对应搜索节点, 并将该搜索节点的Tag属性设为该节点在数据结构中的索引供之后将搜索的数据显示在TreeList中时调用
                        TreeNode node = new TreeNode(piecearea.Name);
                        node.Tag = piecearea;
                        node.Nodes.Add(CreateTempNode());
                        cityNode.Nodes.Add(node);
                    }));
                }
            }
        }
        //请求镇级和区
        private void ExpandPieceareaNode(TreeNode pieceareaNode,bool isReturnGeometry =false)
        {
            if (pieceareaNode.Level == 3 && (IsTempNode(pieceareaNode.FirstNode)||isReturnGeometry))
            {
                pieceareaNode.Nodes.Clear();

                // The grandparent of a level-3 node is the province node, whose text is passed
                // along with the piecearea tag. Towns are added in OBJECTID order with no
                // placeholder.
                List<Town> towns = ClientCommon.GetTowns(pieceareaNode.Parent.Parent.Text, pieceareaNode.Tag as Piecearea, null,isReturnGeometry);

                foreach (Town town in towns.OrderBy(n => n.OBJECTID))
                {
                    this.Invoke(new Action(() =>
                    {
                        TreeNode node = new TreeNode(town.Name);
                        //行政区划树上添加对应搜索节点, 并将该搜索节点的Tag属性设为该节点在数据结构中的索引供之后将搜索的数据显示在TreeList中时调用
                        node.Tag = town;

                        pieceareaNode.Nodes.Add(node);
                    }));
                }
            }
        }
        /// <summary>
        /// 后台请求中国行政区划
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadChinaWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // DoWork runs on a worker thread, so these two controls are changed through Invoke.
                // The completed handler later undoes both of them on the UI thread.
                this.Invoke(new Action(() =>
                {
                    advTreeChina.Enabled = false;
                    lblTip.Visible = true;
                }));
                // The result goes to the shared china field for the completed handler. If an
                // exception is raised, the handler still runs with whatever was assigned before
                // it.
                china = new Country()
                {
                    Name = "中国"
                };
                china.Province = ClientCommon.GetProvinces(null,false);
            }
            catch (Exception ex)
            {
            }
        }

        #region 右键菜单

        /// <summary>
        /// Six items are added in a fixed order that ms_ItemClicked maps by index, so inserting or
        /// reordering items changes which action runs. The MouseUp subscription makes a
        /// right-button release on the control clear measurement results.
        /// </summary>
        private void LoadMenustrip(Control Control)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapControl));
            ms = new ContextMenuStrip();
            ms.Items.Add("拖动").Image = ((System.Drawing.Image)(resources.GetObject("实时拖动")));
            ms.Items.Add("放大").Image = ((System.Drawing.Image)(resources.GetObject("放大")));
            ms.Items.Add("全图").Image = ((System.Drawing.Image)(resources.GetObject("全图")));
            ms.Items.Add("测量距离");
            ms.Items.Add("属性").Image = ((System.Drawing.Image)(resources.GetObject("属性")));
            ms.Items.Add("打印").Image = ((System.Drawing.Image)(resources.GetObject("全文打印")));
            ms.ItemClicked += ms_ItemClicked;
            Control.ContextMenuStrip = ms;
            Control.MouseUp += Control_MouseUp;
        }

        private void ms_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by position in the strip: 0 pan, 1 zoom in, 2 full extent, 3
            // distance, 4 info, 5 print.
            if (((ContextMenuStrip)sender).Items[0] == e.ClickedItem)
            {
                btnPan_Click(sender, e);
            }
            else if (((ContextMenuStrip)sender).Items[1] == e.ClickedItem)
            {
                btnZoomIn_Click(sender, e);
            }
            else if (((ContextMenuStrip)sender).Items[2] == e.ClickedItem)
            {
                btnFullExtent_Click(sender, e);
            }
            else if (((ContextMenuStrip)sender).Items[3] == e.ClickedItem)
            {
                Distance();
            }
            else if (((ContextMenuStrip)sender).Items[4] == e.ClickedItem)
            {
                btnInfo_Click(sender, e);
            }
            else if (((ContextMenuStrip)sender).Items[5] == e.ClickedItem)
            {
                btnPrint_Click(sender, e);
            }
        }

        #region 测量距离

        /// <summary>
        /// Each call creates a new length measurement, makes it current and appends it to the list,
        /// so earlier ones stay until they are committed.
        /// </summary>
        public void Distance()
        {
            measureLengthFunction = new MeasureLengthFunction(this.map, false);
            measureLengthFunction.FunctionDeactivated += MeasureLengthFunction_FunctionDeactivated;
            //测量开始
            map.ActivateMapFunction(measureLengthFunction);
            // The list keeps every measurement started, so ClearMeasureResult can commit all of
            // them at once.
            measureLengthFunctions.Add(measureLengthFunction);
            map.Cursor = Cursors.Cross;
        }
        #endregion

        #region 测量面积

        /// <summary>
        /// Same sequence as Distance, but the second constructor argument is true.
        /// </summary>
        public void Area()
        {
            measureLengthFunction = new MeasureLengthFunction(this.map, true);
            measureLengthFunction.FunctionDeactivated += MeasureLengthFunction_FunctionDeactivated;
            //测量开始
            map.ActivateMapFunction(measureLengthFunction);
            measureLengthFunctions.Add(measureLengthFunction);
            map.Cursor = Cursors.Cross;
        }
        #endregion
        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Every right-button release on the map clears measurements and removes the region
                // boundary layer.
                ClearMeasureResult();
            }
        }
        /// <summary>
        /// Removes the region boundary, then acts on the current measurement. If it is not on
        /// standBy it is deactivated and the map returns to Select mode, and the list is left as
        /// is. Otherwise every stored measurement is committed and the list emptied. Example: after
        /// two measurements that are both on standBy, one right-click commits both; if the latest
        /// is still active, the first right-click only deactivates it and a later one commits all.
        /// </summary>
        public void ClearMeasureResult()
        {
            if (_areaLayer != null)
            {
                this.map.Layers.Remove(_areaLayer);
            }

            if (measureLengthFunction != null)
            {
                //测量进行时候
                if (!measureLengthFunction.standBy)
                {
                    measureLengthFunction.Deactivate();
                    map.FunctionMode = FunctionMode.Select;
                }
                else
                {
                    measureLengthFunctions.ForEach(n => n.Commit());
                    measureLengthFunctions.Clear();
                }
            }
        }
        private void MeasureLengthFunction_FunctionDeactivated(object sender, EventArgs e)
        {
            // Puts the control's context menu back on the map each time a measurement is
            // deactivated.
            map.ContextMenuStrip = ms;
        }
        #endregion
        #endregion

        #region 基础地图图层从显示

        /// <summary>
        /// Changes to the checkbox are ignored until a base layer exists.
        /// </summary>
        void chkBaseMapVisibility_CheckedChanged(object sender, EventArgs e)
        {
            if (webMapPlugin != null && webMapPlugin.BaseMapLayer != null)
            {
                webMapPlugin.BaseMapLayer.IsVisible = chkBaseMapVisibility.Checked;
            }
        }

        #endregion
    }
}
