using NetTopologySuite.Geometries;
using System.Collections.Generic;

namespace VeldaVia.IO
{
    /// <summary>
    /// 空间索引
    /// </summary>
    public class SpatialIndexModel
    {
        #region 构造函数
        /// <summary>
        /// Both lists start empty rather than null, so a leaf cell can be enumerated and a new cell
        /// can have children or features added without a null check.
        /// </summary>
        public SpatialIndexModel()
        {
            // A cell with no sub-cells is a leaf; its features are kept in EntityList instead.
            SubSpaticalIndexModels = new List<SpatialIndexModel>();
            EntityList = new List<FeatureModel>();
        }
        #endregion

        #region 公有属性
        /// <summary>
        /// 每个格网范围
        /// </summary>
        public Envelope Extent { get; set; }
        /// <summary>
        /// 子格子集合,每个索引内部都拥有四个象限
        /// </summary>
        public List<SpatialIndexModel> SubSpaticalIndexModels { get; set; }
        /// <summary>
        /// 该格网的父格网，可以利用此属性直接搜索父格子
        /// </summary>
        public SpatialIndexModel ParentSpaticalIndexModel { get; set; }
        /// <summary>
        /// 要素集合，注意，格网不会无限向下继续分割，当格网中的要素个数小于一定数量时，停止分割，同时将要素存放在格网
        /// 的EntityList属性中，方便后面搜索空间要素时使用。
        /// </summary>
        public List<FeatureModel> EntityList { get; set; }
        /// <summary>
        /// 当前层
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 格子行
        /// </summary>
        public int Row { get; set; }
        /// <summary>
        /// 格子列
        /// </summary>
        public int Column { get; set; }
        #endregion
    }
}
