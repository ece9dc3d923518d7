using NetTopologySuite.Geometries;
using System.Collections.Generic;

namespace VeldaVia.IO
{
    /// <summary>
    /// 空间索引接口
    /// </summary>
    public interface ISpatialIndex
    {
        /// <summary>
        /// 查询空间索引
        /// </summary>
        List<FeatureModel> Query(FeatureModel entity);

        /// <summary>
        /// 查询空间索引
        /// </summary>
        IEnumerable<FeatureModel> Query(string LayerName);

        /// <summary>
        /// 查询空间索引
        /// </summary>
        IEnumerable<FeatureModel> Query(string[] Codes);

        /// <summary>
        /// 查询空间索引
        /// </summary>
        IEnumerable<FeatureModel> Query(GeoType geoType);

        /// <summary>
        /// 查询空间索引
        /// </summary>
        IEnumerable<FeatureModel> GetNotAttr();
    }
}
