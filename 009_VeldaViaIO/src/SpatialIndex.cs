/*
 * Builds a fixed-depth grid tree over a feature list. The root extent is the union of the
 * features' envelopes, each node splits into indexX by indexY equal cells, and every feature is
 * copied into each child cell its envelope intersects, down to maxLevel. Cells at maxLevel are
 * recorded on each feature's SpatialIndexs, which Query(FeatureModel) and
 * FeatureModel.GetFeatureModels read to find features sharing a cell. The layer, code and type
 * queries scan the root's whole list rather than the tree. All construction happens in the
 * constructor, so each feature's Geom must be set before.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.IO
{
    /// <summary>
    ///  空间索引
    /// </summary>
    public class SpatialIndex : ISpatialIndex
    {
        /// <summary>
        /// X方向的格子数
        /// </summary>
        int indexX = 4;

        /// <summary>
        /// Y方向格子数
        /// </summary>
        int indexY = 4;

        /// <summary>
        /// 空间指数的级数
        /// </summary>
        int maxLevel = 4;

        /// <summary>
        /// 根节点
        /// </summary>
        SpatialIndexModel _RootSpaticalIndexModel;

        /// <summary>
        /// 空间索引范围
        /// </summary>
        public Envelope IndexEnvelope { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="entities">要素集合</param>
        public SpatialIndex(List<FeatureModel> entities)
            : this(entities, 4, 4, 4)
        {
        }
        /// <summary>
        /// Returns the union of envelopes of the non-null features whose geometry, simplified with
        /// Douglas-Peucker, is valid. Returns null for a null or empty list, or when no feature
        /// passes.
        /// </summary>
        private Envelope GetEnvelope(List<FeatureModel> entities)
        {
            if (entities == null || entities.Count() == 0) return null;
            Envelope envelope = null;
            int count = 0;
            foreach (var item in entities)
            {
                if (item==null) { continue; }
                // The simplified geometry serves only this validity test; the tolerance 0.001 is
                // in the geometry's coordinate units.
                Geometry tempmap = DouglasPeuckerSimplifier.Simplify(item.Geom, 0.001);
                var d =tempmap.IsValid;
                if (!d)
                {
                    continue;
                }

                // The envelope comes from the original geometry, not the simplified one.
                Envelope enve = item.Geom.EnvelopeInternal;
                // The first envelope is copied so that ExpandToInclude grows the copy and not the
                // feature's own EnvelopeInternal.
                if (envelope == null)
                    envelope = new Envelope(enve);
                else
                    envelope.ExpandToInclude(enve);
                count++;
            }
            return envelope;
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="entities">要素集合</param>
        /// <param name="maxLevel">空间索引级数</param>
        public SpatialIndex(List<FeatureModel> entities, int maxLevel)
            : this(entities, 4, 4, maxLevel)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="entities">要素集合</param>
        /// <param name="maxLevel">空间索引级数</param>
        public SpatialIndex(List<FeatureModel> entities, int indexX, int indexY, int maxLevel)
        {
            // The grid and depth are set before the tree is built.
            this.indexY = indexY;
            this.indexX = indexX;
            this.maxLevel = maxLevel;
            _RootSpaticalIndexModel = new SpatialIndexModel();
            // A null envelope skips tree building. The root still holds the list, so the attribute
            // queries work, but no feature gets any SpatialIndexs.
            this.IndexEnvelope = GetEnvelope(entities);
            _RootSpaticalIndexModel.Extent = this.IndexEnvelope;
            // The caller's list is assigned rather than copied, so GetFeatureInfos and the
            // attribute queries reflect later changes to it.
            _RootSpaticalIndexModel.EntityList = entities;
            _RootSpaticalIndexModel.Level = 0;
            _RootSpaticalIndexModel.Row = 0;
            _RootSpaticalIndexModel.Column = 0;
            if (this.IndexEnvelope != null)
                ConstructTree(_RootSpaticalIndexModel);

        }

        /// <summary>
        /// 构建索引树结构
        /// </summary>
        private void ConstructTree(SpatialIndexModel root)
        {
            // Children must exist before AddEntities can distribute this node's features into
            // them; recursion then splits each child's own list further.
            SubSpaticalIndex(root);
            AddEntities(root);


            foreach (SpatialIndexModel m in root.SubSpaticalIndexModels)
            {
                // Recursion stops at maxLevel. With the defaults 4, 4 and 4, each split makes 16
                // cells and the leaves number 16^4 = 65536.
                if (m.Level < maxLevel) ConstructTree(m);
            }

        }

        /// <summary>
        /// 添加实体
        /// </summary>
        private void AddEntities(SpatialIndexModel root)
        {
            foreach (FeatureModel p in root.EntityList)
            {
                // Features that GetEnvelope skipped as invalid are still distributed here; if they
                // lie outside the root extent, no cell matches and they are skipped below.
                Envelope extent = p.Geom.EnvelopeInternal;
                if (extent==null) {continue; }
                // Envelope.Intersects counts shared boundaries, so a feature touching a cell edge
                // is placed in both adjacent cells.
                SpatialIndexModel[] models = root.SubSpaticalIndexModels.Where(m => m.Extent.Intersects(extent)).ToArray();
                if(models.Length==0)
                { continue; }

                foreach (SpatialIndexModel model in models)
                {
                    model.EntityList.Add(p);
                    // Only leaf cells are recorded, so two features count as neighbours exactly
                    // when they share a cell at maxLevel.
                    if (model.Level == maxLevel) p.SpatialIndexs.Add(model);
                }
            }
        }

        /// <summary>
        /// 空间索引扩展
        /// </summary>
        private void SubSpaticalIndex(SpatialIndexModel model)
        {
            List<SpatialIndexModel> subModels = new List<SpatialIndexModel>();

            // Example: an extent from X 0 to 100 with indexX 4 gives stepx 25, so the cell with i
            // = 2 spans X 50 to 75.
            double stepx = (model.Extent.MaxX - model.Extent.MinX) / indexX;
            double stepy = (model.Extent.MaxY - model.Extent.MinY) / indexY;

            for (int i = 0; i < indexX; i++)
            {
                for (int j = 0; j < indexY; j++)
                {
                    // Row holds the X step index i and Column the Y step index j.
                    SpatialIndexModel subModel = new SpatialIndexModel() { Row = i, Column = j, Level = model.Level + 1 };

                    Coordinate mincoord = new Coordinate(model.Extent.MinX + stepx * i, model.Extent.MinY + stepy * j);
                    Coordinate maxcoord = new Coordinate(model.Extent.MinX + stepx * ( i+ 1), model.Extent.MinY + stepy * (j+ 1));

                    Envelope extent = new Envelope(mincoord, maxcoord);

                    subModel.Extent = extent;
                    subModel.ParentSpaticalIndexModel = model;

                    subModels.Add(subModel);
                }
            }

            model.SubSpaticalIndexModels = subModels;

        }

        /// <summary>
        /// 查询相交实体
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        public List<FeatureModel> Query(FeatureModel entity)
        {

            List<FeatureModel> entities = new List<FeatureModel>();
            // Results are concatenated without deduplication and include the entity itself; a
            // neighbour sharing three cells appears three times.
            foreach (SpatialIndexModel model in entity.SpatialIndexs)
                entities.AddRange(model.EntityList);

            return entities;
        }

        /// <summary>
        /// 获取所有实体
        /// </summary>
        /// <returns></returns>
        public List<FeatureModel> GetFeatureInfos()
        {
            return _RootSpaticalIndexModel.EntityList;
        }

        /// <summary>
        /// 按图层名称查询
        /// </summary>
        /// <param name="LayerName">图层名称</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            // A linear scan over every feature; the grid is not used.
            return _RootSpaticalIndexModel.EntityList.Where(p => p.LayerName == LayerName);
        }

        /// <summary>
        /// 按多个图层名称查询
        /// </summary>
        /// <param name="LayerNames"></param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            return _RootSpaticalIndexModel.EntityList.Where(p => LayerNames.Contains(p.LayerName));
        }

        /// <summary>
        /// 按CASS编码查询
        /// </summary>
        /// <param name="Codes">CASS编码列表</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            return _RootSpaticalIndexModel.EntityList.Where(p => Codes.Contains(p.CASSCode));
        }

        /// <summary>
        /// 按简单类别查询
        /// </summary>
        /// <param name="geoType">类别（如，线、面）</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            return _RootSpaticalIndexModel.EntityList.Where(p => p.Type == geoType);
        }

        /// <summary>
        /// 获取未编码要素集
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FeatureModel> GetNotAttr()
        {
            // A null or empty CASSCode both count as uncoded.
            return _RootSpaticalIndexModel.EntityList.Where(p => string.IsNullOrEmpty(p.CASSCode));
        }
    }
}
