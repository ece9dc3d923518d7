/*
 * Holds one feature's geometry, layer, CASS code and type, plus the finest-level grid cells of a
 * SpatialIndex that its envelope touches. SpatialIndex.AddEntities fills SpatialIndexs while the
 * tree is built. GetFeatureModels merges the entity lists of those cells into a deduplicated
 * neighbour list and caches it on first use. The Query overloads filter that cached list by layer,
 * code or type, so they only see results once the index has been built.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.IO
{
    public class FeatureModel
    {

        /// <summary>
        /// 要素信息
        /// </summary>
        public IFeature Feature { get; set; }

        /// <summary>
        /// 全局唯一标识符
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// 几何形状
        /// </summary>
        public Geometry Geom { get; set; }

        /// <summary>
        /// 几何类型
        /// </summary>
        public GeoType Type { get; set; }

        /// <summary>
        /// 排序索引
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 图层名称
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// CASS编码
        /// </summary>
        public string CASSCode { get; set; }

        /// <summary>
        /// 空间索引集合
        /// </summary>
        public List<SpatialIndexModel> SpatialIndexs { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FeatureModel()
        {
            IsIntersect = false;

            // Starts empty. SpatialIndex.AddEntities appends each maxLevel cell whose extent
            // intersects this feature's envelope.
            SpatialIndexs = new List<SpatialIndexModel>();
        }

        /// <summary>
        /// 所属的实体集合（Cache）
        /// </summary>
        List<FeatureModel> _entities;

        /// <summary>
        /// 是否相交
        /// </summary>
        public bool IsIntersect { get; set; }

        /// <summary>
        /// 获取相邻的实体集合
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FeatureModel> GetFeatureModels()
        {
            // The list is built once and then reused, so cells added to SpatialIndexs after the
            // first call are never reflected; a call made before indexing caches an empty list.
            if (_entities == null)
            {
                List<FeatureModel> ents = new List<FeatureModel>();
                foreach (SpatialIndexModel model in SpatialIndexs)
                    ents.AddRange(model.EntityList);

                // A neighbour spanning several of this feature's cells appears once per cell;
                // Distinct uses default equality, so duplicates are removed by reference. Two
                // shared cells holding the same neighbour yield it once.
                _entities = new List<FeatureModel>(ents.Distinct());
            }
            // This feature is in every one of its own cells, so it is removed from its own
            // neighbour list; after Distinct it occurs at most once.
            if(_entities.Contains(this))
                _entities.Remove(this);
            return _entities;
        }

        /// <summary>
        /// 按图层名称查询
        /// </summary>
        /// <param name="LayerName">图层名称</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            IEnumerable<FeatureModel> models = this.GetFeatureModels();
            return models.Where(m => m.LayerName == LayerName && m!=this);
        }
        /// <summary>
        /// 按多个图层名称查询
        /// </summary>
        /// <param name="LayerNames">多个图层</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            IEnumerable<FeatureModel> models = this.GetFeatureModels();
            // Matching uses exact string comparison against each name in the array.
            return models.Where(m => LayerNames.Contains(m.LayerName) && m != this);
        }

        /// <summary>
        /// 按CASS编号查询
        /// </summary>
        /// <param name="Codes">CASS编号列表</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            IEnumerable<FeatureModel> models = this.GetFeatureModels();
            return models.Where(m => Codes.Contains(m.CASSCode) && m != this);
        }

        /// <summary>
        /// 按类别查询
        /// </summary>
        /// <param name="geoType">类别（GeoType）</param>
        /// <returns></returns>
        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            IEnumerable<FeatureModel> models = this.GetFeatureModels();
            return models.Where(m => m.Type == geoType && m != this);
        }
    }
}
