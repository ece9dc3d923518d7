/*
 * Builds a fixed-depth grid tree over a list of features and answers lookups on it. The
 * constructors store the grid size and depth, then BuildIndex computes the overall extent and
 * makes a root cell holding every feature. InitIndex splits each cell into IndexX by IndexY
 * children down to MaxLevel, adding each feature to every child its envelope touches. The deepest
 * cells are also recorded on the features, so neighbour lookups need no search, while the layer,
 * code and type queries filter the root list instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeoAPI.Geometries;
using NetTopologySuite.Simplify;
using System.Diagnostics;

namespace VeldaVia.IO
{
    /// <summary>
    /// 空间索引
    /// </summary>
    public class SpatialIndex : ISpatialIndex
    {
        /// <summary>
        /// 横向分割
        /// </summary>
        int IndexX;
        
        /// <summary>
        /// 纵向分割
        /// </summary>
       int IndexY;
        /// <summary>
        /// 最大分割级别
        /// </summary>
        int MaxLevel;
        
        /// <summary>
        /// 父级空间索引
        /// </summary>
       SpatialIndexModel ParentSpatialIndex;

        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Envelope IndexEnvelope
        {
            get; set;
        }

        /// <summary>
        /// Defaults to a 4 by 4 split to level 4, which makes 16 + 256 + 4096 + 65536 = 69904
        /// cells, since every cell is split whether or not it holds features.
        /// </summary>
        public SpatialIndex(List<FeatureModel> entities)
            : this(entities, 4, 4, 4)
        {
        }

        private void BuildIndex(List<FeatureModel> entities)
        {
            ParentSpatialIndex = new SpatialIndexModel();
            IndexEnvelope = GetExtent(entities);
            ParentSpatialIndex.Extent = IndexEnvelope;
            ParentSpatialIndex.EntityList = entities;
            ParentSpatialIndex.Level = 0;
            ParentSpatialIndex.Row = 0;
            ParentSpatialIndex.Column = 0;
            // The whole tree is built here, after the constructors have assigned the grid size
            // and maximum level, so those values shape the cells and the depth test alike.
            InitIndex(ParentSpatialIndex);
        }

        private Envelope GetExtent(List<FeatureModel> entities)
        {
            if (entities == null || entities.Count() == 0) return null;
            Envelope extent = null;
            int count = 0;
            foreach (var item in entities)
            {
                if (item == null) continue;
                // Each geometry is simplified with tolerance 0.001 only to test validity; a
                // feature whose simplified shape is invalid adds nothing to the extent but stays
                // in the root list, and the envelope used is that of the unsimplified geometry.
                var ggg = DouglasPeuckerSimplifier.Simplify(item.Geom, 0.001);
                if (!ggg.IsValid)
                {
                    continue;
                }
                var iextent = item.Geom.EnvelopeInternal;
                // The first counted envelope is copied so that expanding the extent leaves that
                // feature's own envelope unchanged.
                if (extent == null) extent = new Envelope(iextent);
                extent.ExpandToInclude(iextent);
                count++;
            }
            return extent;
        }

        /// <summary>
        /// 初始化空间索引
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="maxLevel"></param>
        public SpatialIndex(List<FeatureModel> entities, int maxLevel)
            : this(entities, 4, 4, maxLevel)
        {
            // Repeats the value already set by the chained constructor, which has built the whole
            // tree by this point.
            MaxLevel = maxLevel;
        }

        public SpatialIndex(List<FeatureModel> entities, int indexX, int indexY, int maxLevel)
        {
            IndexY = indexY;
            IndexX = indexX;
            MaxLevel = maxLevel;
            BuildIndex(entities);
        }

        private void InitIndex(SpatialIndexModel parentModel)
        {
            SetSubIndex(parentModel);
            foreach (var entity in parentModel.EntityList)
            {
                Envelope extent = entity.Geom.EnvelopeInternal;
                if (extent == null) continue;
                // Envelope.Intersects counts touching boundaries, so a feature lying on a cell
                // border is added to both cells; a feature touching no child is skipped.
                var subIndexs = parentModel.SubSpaticalIndexModels.Where(m => m.Extent.Intersects(extent)).ToArray();

                if (subIndexs.Length == 0)
                    continue;
                foreach (var item in subIndexs)
                {
                    item.EntityList.Add(entity);
                    // Only deepest-level cells are linked back to the feature, so
                    // FeatureModel.GetFeatureModels and Query(entity) see neighbours at the finest
                    // grid resolution.
                    if (item.Level == MaxLevel)
                        entity.SpatialIndexs.Add(item);
                }
            }

            foreach (var subModel in parentModel.SubSpaticalIndexModels)
            {
                // Recursion stops at MaxLevel; with maxLevel 0 the root is still split once,
                // because SetSubIndex runs before any level test, yet no child has level 0, so no
                // cell is linked to a feature.
                if (subModel.Level < MaxLevel)
                    InitIndex(subModel);
            }
        }

        private void SetSubIndex(SpatialIndexModel parentModel)
        {
            List<SpatialIndexModel> subSpaticalIndexModels = new List<SpatialIndexModel>();
            // With an extent from (0,0) to (100,80) and a 4 by 4 split, lengthX is 25 and lengthY
            // is 20, so the cell i = 1, j = 2 spans x 25 to 50 and y 40 to 60; Row takes the x
            // step i and Column the y step j.
            double lengthX = (parentModel.Extent.MaxX - parentModel.Extent.MinX) / IndexX;
            double lengthY = (parentModel.Extent.MaxY - parentModel.Extent.MinY) / IndexY;
            for (int i = 0; i < IndexX; i++)
            {
                for (int j = 0; j < IndexY; j++)
                {
                    SpatialIndexModel subIndex = new SpatialIndexModel()
                    {
                        Row = i,
                        Column = j,
                        Level = parentModel.Level + 1,
                    };
                    Coordinate min = new Coordinate(parentModel.Extent.MinX + lengthX * i, parentModel.Extent.MinY + lengthY * j);
                    Coordinate max = new Coordinate(parentModel.Extent.MinX + lengthX * (i + 1), parentModel.Extent.MinY + lengthY * (j + 1));
                    Envelope extent = new Envelope(min, max);
                    subIndex.Extent = extent;
                    subIndex.ParentSpaticalIndexModel = parentModel;
                    subSpaticalIndexModels.Add(subIndex);
                }
            }
            parentModel.SubSpaticalIndexModels = subSpaticalIndexModels;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public List<FeatureModel> Query(FeatureModel entity)
        {
            List<FeatureModel> result = new List<FeatureModel>();
            // Unlike FeatureModel.GetFeatureModels, the result keeps duplicates and includes the
            // entity itself, once for each cell it occupies.
            foreach (var item in entity.SpatialIndexs)
                result.AddRange(item.EntityList);
            return result;
        }

        /// <summary>
        /// 获取要素详情
        /// </summary>
        /// <returns></returns>
        public List<FeatureModel> GetFeatureInfos()
        {
            // Returns the same list that was passed to the constructor, not a copy.
            return ParentSpatialIndex.EntityList;
        }

        /// <summary>
        /// 根据图层查找
        /// </summary>
        /// <param name="LayerName"></param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            // These lookups scan the root list lazily, enumerating the whole collection rather
            // than using the grid.
            return ParentSpatialIndex.EntityList.Where(m => m.LayerName == LayerName);
        }

        /// <summary>
        /// 根据图层集合查找
        /// </summary>
        /// <param name="LayerNames"></param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            return ParentSpatialIndex.EntityList.Where(m => LayerNames.Contains(m.LayerName));
        }

        /// <summary>
        /// 根据编码集合查找
        /// </summary>
        /// <param name="Codes"></param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            return ParentSpatialIndex.EntityList.Where(m => Codes.Contains(m.CASSCode));
        }

        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            return ParentSpatialIndex.EntityList.Where(m => m.Type == geoType);
        }

        public IEnumerable<FeatureModel> GetNotAttr()
        {
            // Lists the features whose CASS code is null or empty.
            return ParentSpatialIndex.EntityList.Where(m=>string.IsNullOrEmpty(m.CASSCode));
        }
    }
}
