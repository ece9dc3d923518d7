/*
 * Describes one geographic feature for the spatial index: its source feature, geometry, geometry
 * kind, layer name, CASS code and the deepest grid cells it falls in. SpatialIndex fills
 * SpatialIndexs while building its tree. GetFeatureModels then gathers the features that share
 * those cells and caches them. The Query overloads filter that cached neighbour list by layer,
 * code or geometry kind.
 */
using GeoAPI.Geometries;
using NetTopologySuite.Features;
using NetTopologySuite.Simplify;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace VeldaVia.IO
{
    public class FeatureModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IFeature Feature
        {
            get;
            set;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string guid
        {
            get;
            set;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IGeometry Geom
        {
            get;
            set;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public GeoType Type
        {
            get;
            set;
        }
        /// <summary>
        /// 信息化元素的索引
        /// </summary>
        public int Index
        {
            get;
            set;
        }

        public string LayerName
        {
            get;
            set;
        }

        public string CASSCode
        {
            get;
            set;
        }

        /// <summary>
        /// 空间索引
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public List<SpatialIndexModel> SpatialIndexs
        {
            // The index build adds each deepest-level cell whose extent intersects this feature's
            // envelope, so a feature that crosses cell borders lies in several cells.
            get;
            private set;
        }

        /// <summary>
        /// Cached neighbour list built on the first GetFeatureModels call; cells added to
        /// SpatialIndexs afterwards are not reflected in it.
        /// </summary>
        private List<FeatureModel> m_Features = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIntersect
        {
            get; set;
        }
        public FeatureModel()
        {
            IsIntersect = false;
            SpatialIndexs = new List<SpatialIndexModel>();
        }

        public IEnumerable<FeatureModel> GetFeatureModels()
        {
            if (m_Features == null)
            {
                List<FeatureModel> relationFeature = new List<FeatureModel>();
                foreach (var spatialItem in SpatialIndexs)
                    relationFeature.AddRange(spatialItem.EntityList);
                // A feature sharing several cells appears in several EntityLists; Distinct keeps
                // one copy, compared by reference since no equality override is defined here.
                m_Features = new List<FeatureModel>(relationFeature.Distinct());
            }
            // The feature itself sits in every cell it occupies, so it is removed to leave only
            // other features; on later calls the check finds nothing.
            if (m_Features.Contains(this)) m_Features.Remove(this);
            return m_Features;
        }

        /// <summary>
        /// 按图层查找要素集合
        /// </summary>
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            var testList = GetFeatureModels();
            // Filtering is deferred until the result is enumerated, runs over the cached list and
            // compares layer names with ordinal string equality.
            return testList.Where(m => m.LayerName == LayerName && m != this);
        }

        /// <summary>
        /// 按图层集合查找要素集合
        /// </summary>
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            var testList = GetFeatureModels();
            return testList.Where(m => LayerNames.Contains(m.LayerName) && m != this);
        }
        /// <summary>
        /// 按CASS编码集合查找要素集合
        /// </summary>
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            var testList = GetFeatureModels();
            return testList.Where(m => Codes.Contains(m.CASSCode) && m != this);
        }

        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            var testList = GetFeatureModels();
            return testList.Where(m => m.Type == geoType && m != this);
        }
    }
}
