/*
 * Builds a grid-based spatial index over a list of features and lets each feature find the other
 * features that share its finest grid cells. SpatialIndex takes the combined envelope of the
 * features and splits it into IndexX by IndexY cells. It repeats that split down to MaxLevel,
 * adding each feature to every cell its envelope touches. Leaf cells are recorded in the feature's
 * SpatialIndexs, which FeatureModel.GetFeatureModels merges into a cached neighbour list for its
 * layer, code and type queries. The index must be built before those queries run, because the
 * cache is filled on the first call.
 */
using VeldaVia.IO._3D;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Simplify;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.IO._3D
{
    public class FeatureModel
    {
        public FeatureModel()
        {
            IsIntersect = false;
            // SpatialIndexs starts empty and is filled only by SpatialIndex.InitIndex, which adds
            // each cell with Level equal to MaxLevel that this feature's envelope touches.
            SpatialIndexs = new List<SpatialIndexModel>();
        }
        //
        // 摘要:
        //     特征
        public IFeature Feature { get; set; }

        //
        // 摘要:
        //     全球唯一码
        public string guid { get; set; }

        //
        // 摘要:
        //     地物空间几何
        public Geometry Geom { get; set; }

        //
        // 摘要:
        //     地物空间类型
        public GeoType Type { get; set; }

        //
        // 摘要:
        //     属性索引
        public int Index { get; set; }

        //
        // 摘要:
        //     地物属图层
        public string LayerName { get; set; }

        //
        // 摘要:
        //     地物属换算码
        public string CASSCode { get; set; }

        //
        // 摘要:
        //     此矢量数据所属的空间索引
        public List<SpatialIndexModel> SpatialIndexs { get; private set; }

        //
        // 摘要:
        //     内置的临时的矢量集合
        private List<FeatureModel> m_Features { get; set; }

        //
        // 摘要:
        //     此矢量数据是否已被分配过用于可视化
        public bool IsIntersect { get; set; }

        //
        // 摘要:
        //     获取与此矢量数据处于相同空间块的数据集合（不包含自身）
        public IEnumerable<FeatureModel> GetFeatureModels()
        {
            // The neighbour list is built once and cached in m_Features, so cells added to
            // SpatialIndexs afterwards do not show in later calls.
            if (m_Features == null)
            {
                List<FeatureModel> lst = new List<FeatureModel>();
                foreach (SpatialIndexModel spatialIndexModel in SpatialIndexs)
                {
                    // A feature lying in several leaf cells gets a shared neighbour once per
                    // shared cell here, and each of those cells also holds this feature itself.
                    lst.AddRange(spatialIndexModel.EntityList);
                }

                // Distinct removes the repeats by reference, since FeatureModel does not override
                // Equals; for example, cells holding A, B and B, C give A, B, C.
                m_Features = new List<FeatureModel>(lst.Distinct());
            }

            // Runs on every call; after Distinct, a single Remove is enough to leave this feature
            // out.
            if (m_Features.Contains(this)) m_Features.Remove(this);

            // The returned sequence is the cached list itself, not a copy.
            return m_Features;
        }

        //
        // 摘要:
        //     判断与当前矢量数据处于相同地物类型的数据（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            // GetFeatureModels runs as soon as this method is called, while the layer filter runs
            // only when the result is enumerated; string == is ordinal and case-sensitive.
            return from m in GetFeatureModels()
                   where m.LayerName == LayerName && m != this
                   select m;
        }

        //
        // 摘要:
        //     判断指定的一组地物类型中是否包含当前矢量数据（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            // A null LayerNames array throws only when the result is enumerated, since Contains
            // runs inside the filter.
            return from m in GetFeatureModels()
                   where LayerNames.Contains(m.LayerName) && m != this
                   select m;
        }

        //
        // 摘要:
        //     判断与当前矢量数据属于相同换算码（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            // Same neighbour filtering as QueryFeaFromLayerNames, but matched on CASSCode, so a
            // feature with a null code matches only if Codes contains null.
            return from m in GetFeatureModels()
                   where Codes.Contains(m.CASSCode) && m != this
                   select m;
        }

        //
        // 摘要:
        //     判断与当前矢量数据属于相同空间类型的数据
        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            return from m in GetFeatureModels()
                   where m.Type == geoType && m != this
                   select m;
        }
    }
}

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// Holds the root cell over all features; Query(FeatureModel) reads leaf cells, while the other
    /// queries scan the root's full entity list.
    /// </summary>
    public class SpatialIndex : ISpatialIndex
    {
        private int IndexX;

        private int IndexY;

        private int MaxLevel;

        private SpatialIndexModel ParentSpatialIndex;

        public Envelope IndexEnvelope { get; set; }

        /// <summary>
        /// Defaults to a 4 by 4 split per level and four levels, which gives 16 to the power 4, or
        /// 65,536, leaf cells.
        /// </summary>
        public SpatialIndex(List<FeatureModel> entities)
            : this(entities, 4, 4, 4)
        {
        }

        //
        // 摘要:
        //     取得所有数据集合的范围
        private Envelope GetExtent(List<FeatureModel> entities)
        {
            // A null or empty list yields a null extent, and the constructor then throws when
            // SetSubIndex reads that extent.
            if (entities == null || entities.Count() == 0)
            {
                return null;
            }

            Envelope evp = null;

            int num = 0;
            foreach (FeatureModel m in entities)
            {
                if (m == null) continue;

                Geometry g = m.Geom;
                var simple_g = DouglasPeuckerSimplifier.Simplify(g, 0.001);
                // Null entries and features whose geometry is not valid after simplifying with a
                // 0.001 tolerance are left out of the extent.
                if (!simple_g.IsValid) continue;

                // The envelope comes from the unsimplified geometry, so the simplification only
                // decides whether a feature counts toward the extent.
                Envelope envelopeInternal = m.Geom.EnvelopeInternal;
                if (evp == null)
                {
                    // The first envelope is copied, so ExpandToInclude below leaves that
                    // feature's own cached envelope as it is.
                    evp = new Envelope(envelopeInternal);
                }

                evp.ExpandToInclude(envelopeInternal);
                num++;
            }

            return evp;
        }

        //
        // 摘要:
        //     构建基于二级分块的空间索引
        //
        // 参数:
        //   entities:
        //     集合
        public SpatialIndex(List<FeatureModel> entities, int maxLevel)
            : this(entities, 4, 4, maxLevel)
        {
        }

        //
        // 摘要:
        //     构建空间索引
        //
        // 参数:
        //   entities:
        //     集合
        //
        //   indexX:
        //     横向切割次数
        //
        //   indexY:
        //     纵向切割次数
        public SpatialIndex(List<FeatureModel> entities, int indexX, int indexY, int maxLevel)
        {
            // The root cell at level 0 covers the combined extent and uses the caller's list as
            // its EntityList, so GetFeatureInfos returns that same list.
            IndexY = indexY;
            IndexX = indexX;
            MaxLevel = maxLevel;
            ParentSpatialIndex = new SpatialIndexModel();
            IndexEnvelope = GetExtent(entities);
            ParentSpatialIndex.Extent = IndexEnvelope;
            ParentSpatialIndex.EntityList = entities;
            ParentSpatialIndex.Level = 0;
            ParentSpatialIndex.Row = 0;
            ParentSpatialIndex.Column = 0;
            // The whole tree is built inside the constructor, so its cost grows with the number of
            // cells and with how many cells each feature touches.
            InitIndex(ParentSpatialIndex);
        }

        //
        // 摘要:
        //     初始化索引
        private void InitIndex(SpatialIndexModel parentModel)
        {
            // Children are created before features are distributed, and every child below MaxLevel
            // is recursed into, even one that no feature reached.
            SetSubIndex(parentModel);
            foreach (FeatureModel item in parentModel.EntityList)
            {
                Envelope extent = item.Geom.EnvelopeInternal;
                if (extent != null)
                {
                    // Envelope.Intersects counts shared edges, so a feature touching a cell
                    // boundary goes into both cells, and a large feature can land in many cells at
                    // each level.
                    SpatialIndexModel[] array = (from m in parentModel.SubSpaticalIndexModels
                                                 where m.Extent.Intersects(extent)
                                                 select m).ToArray();
                    if (array.Length != 0)
                    {
                        SpatialIndexModel[] array2 = array;
                        foreach (SpatialIndexModel spatialIndexModel in array2)
                        {
                            spatialIndexModel.EntityList.Add(item);
                            // Only leaf cells are recorded on the feature, so
                            // FeatureModel.GetFeatureModels finds neighbours at the finest level
                            // only.
                            if (spatialIndexModel.Level == MaxLevel)
                            {
                                item.SpatialIndexs.Add(spatialIndexModel);
                            }
                        }
                    }
                }
            }

            foreach (SpatialIndexModel subSpaticalIndexModel in parentModel.SubSpaticalIndexModels)
            {
                // The root is level 0 and its children are level 1, so MaxLevel is the number of
                // times the extent is split.
                if (subSpaticalIndexModel.Level < MaxLevel)
                {
                    InitIndex(subSpaticalIndexModel);
                }
            }
        }

        //
        // 摘要:
        //     设置子索引
        private void SetSubIndex(SpatialIndexModel parentModel)
        {
            List<SpatialIndexModel> list = new List<SpatialIndexModel>();
            // Cell width and height; for example, an extent from x 0 to 100 and y 0 to 40 with a 4
            // by 4 split gives cells 25 wide and 10 high.
            double num = (parentModel.Extent.MaxX - parentModel.Extent.MinX) / (double)IndexX;
            double num2 = (parentModel.Extent.MaxY - parentModel.Extent.MinY) / (double)IndexY;
            for (int i = 0; i < IndexX; i++)
            {
                for (int j = 0; j < IndexY; j++)
                {
                    SpatialIndexModel spatialIndexModel = new SpatialIndexModel();
                    // Row takes the X step i and Column the Y step j; in the example above, i 1
                    // and j 2 give the cell spanning x 25 to 50 and y 20 to 30.
                    spatialIndexModel.Row = i;
                    spatialIndexModel.Column = j;
                    spatialIndexModel.Level = parentModel.Level + 1;
                    Coordinate coordinate = new Coordinate(parentModel.Extent.MinX + num * (double)i, parentModel.Extent.MinY + num2 * (double)j);
                    Coordinate coordinate2 = new Coordinate(parentModel.Extent.MinX + num * (double)(i + 1), parentModel.Extent.MinY + num2 * (double)(j + 1));
                    Envelope extent = new Envelope(coordinate, coordinate2);
                    spatialIndexModel.Extent = extent;
                    spatialIndexModel.ParentSpaticalIndexModel = parentModel;
                    list.Add(spatialIndexModel);
                }
            }

            // Assigning a new list replaces any children created earlier for this cell.
            parentModel.SubSpaticalIndexModels = list;
        }

        //
        // 摘要:
        //     判断与当前矢量数据处于相同空间块的数据集合
        public List<FeatureModel> Query(FeatureModel entity)
        {
            List<FeatureModel> list = new List<FeatureModel>();
            // Unlike FeatureModel.GetFeatureModels, this keeps duplicates and includes entity
            // itself once for each leaf cell it lies in.
            foreach (SpatialIndexModel spatialIndex in entity.SpatialIndexs)
            {
                list.AddRange(spatialIndex.EntityList);
            }

            return list;
        }

        //
        // 摘要:
        //     将整个空间索引数据转换成Features
        public List<FeatureModel> GetFeatureInfos()
        {
            // Returns the list passed to the constructor, not a copy.
            return ParentSpatialIndex.EntityList;
        }

        //
        // 摘要:
        //     判断与当前矢量数据处于相同地物类型的数据（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> Query(string LayerName)
        {
            return from m in ParentSpatialIndex.EntityList
                   where m.LayerName == LayerName
                   select m;
        }

        //
        // 摘要:
        //     判断指定的一组地物类型中是否包含当前矢量数据（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> QueryFeaFromLayerNames(string[] LayerNames)
        {
            return from m in ParentSpatialIndex.EntityList
                   where LayerNames.Contains(m.LayerName)
                   select m;
        }

        //
        // 摘要:
        //     判断与当前矢量数据属于相同换算码（应保证数据包中图层属性规范）
        public IEnumerable<FeatureModel> Query(string[] Codes)
        {
            return from m in ParentSpatialIndex.EntityList
                   where Codes.Contains(m.CASSCode)
                   select m;
        }

        //
        // 摘要:
        //     判断与当前矢量数据属于相同空间类型的数据
        public IEnumerable<FeatureModel> Query(GeoType geoType)
        {
            return from m in ParentSpatialIndex.EntityList
                   where m.Type == geoType
                   select m;
        }

        //
        // 摘要:
        //     获取无属性的Feature集合
        //
        // 返回结果:
        //     获取结果
        public IEnumerable<FeatureModel> GetNotAttr()
        {
            // A feature counts as having no attributes when its CASSCode is null or empty; no
            // other property is checked.
            return ParentSpatialIndex.EntityList.Where(m => string.IsNullOrEmpty(m.CASSCode));
        }
    }
}

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// One grid cell of the tree: EntityList holds every feature whose envelope touches Extent, and
    /// the children split Extent evenly.
    /// </summary>
    public class SpatialIndexModel
    {
        public SpatialIndexModel()
        {
            SubSpaticalIndexModels = new List<SpatialIndexModel>();
            EntityList = new List<FeatureModel>();
        }

        //
        // 摘要:
        //     边界
        public Envelope Extent { get; set; }

        //
        // 摘要:
        //     下级索引
        public List<SpatialIndexModel> SubSpaticalIndexModels { get; set; }

        //
        // 摘要:
        //     上级
        public SpatialIndexModel ParentSpaticalIndexModel { get; set; }

        //
        // 摘要:
        //     数据列表
        public List<FeatureModel> EntityList { get; set; }

        //
        // 摘要:
        //     当前级数
        public int Level { get; set; }

        //
        // 摘要:
        //     当前格网所在行号
        public int Row { get; set; }

        //
        // 摘要:
        //     当前格网所在列号
        public int Column { get; set; }
    }
}
