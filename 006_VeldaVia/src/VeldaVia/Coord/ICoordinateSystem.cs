using ProjNet.CoordinateSystems;
using System.Collections.Generic;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 坐标系
    /// </summary>
    public interface ICoordinateSystem
    {
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// 坐标系类型
        /// </summary>
        CoordinateSystemType CoordinateSystemType { get; }
        /// <summary>
        /// 坐标系名称
        /// </summary>
        CoordinateSystemName CoordinateSystemName { get; }
        /// <summary>
        /// 设置转换参数
        /// </summary>
        /// <param name="CoordTransParam">转换参数</param>
        void SetCoordTransParam(CoordTransParamBase CoordTransParam);
        /// <summary>
        /// 获取投影坐标系的空间参考对象
        /// </summary>
        IInfo Info { get; }
        /// <summary>
        /// 坐标转换参数类型
        /// </summary>
        CoordTransParamType CoordTransParamType { get; }
        /// <summary>
        /// 坐标转换参数
        /// </summary>
        CoordTransParamBase CoordTransParam { get; }
        /// <summary>
        /// 相同点坐标
        /// </summary>
        Dictionary<Point, Point> SamePoints { get; }
        /// <summary>
        /// 设置相同点
        /// </summary>
        /// <param name="SamePoints">相同点参数</param>
        /// <param name="CoordTransParamType">转换类型（四参数、七参数）</param>
        void SetSamePoints(Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType);
        /// <summary>
        /// 处理相同点
        /// </summary>
        /// <param name="SamePoints">相同点参数</param>
        void DealSamePoints(Dictionary<Point, Point> SamePoints);
        /// <summary>
        /// 投影面内坐标转换
        /// </summary>
        /// <param name="TargetCS">目标坐标系</param>
        /// <param name="Point">当前点</param>
        /// <returns>当前点在目标坐标系中的坐标</returns>
        Point TransCoord(ICoordinateSystem TargetCS, Point Point);
        /// <summary>
        /// 投影面内坐标转换
        /// </summary>
        /// <param name="TargetCS">目标坐标系</param>
        /// <param name="X">当前点的x</param>
        /// <param name="Y">当前点的y</param>
        /// <param name="Z">当前点的z</param>
        /// <returns>当前点在目标坐标系中的坐标</returns>
        Point TransCoord(ICoordinateSystem TargetCS, double X, double Y, double Z);
        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="TargetCSType">目标坐标系</param>
        /// <param name="Point">当前点的坐标对象</param>
        /// <param name="TargetZoneWide">目标坐标系目标投影带</param>
        /// <param name="TargetMeridian">目标坐标系目标中央子午线</param>
        /// <returns>当前点在目标坐标系中的坐标</returns>
        Point TransCoord(CoordinateSystemName TargetCSType, Point Point, double? TargetZoneWide = null, double? TargetMeridian = null);
        /// <summary>
        /// 坐标转换
        /// </summary>
        /// <param name="TargetCSType">目标坐标系</param>
        /// <param name="X">当前点的x</param>
        /// <param name="Y">当前点的y</param>
        /// <param name="Z">当前点的z</param>
        /// <param name="TargetZoneWide">目标坐标系目标投影带</param>
        /// <param name="TargetMeridian">目标坐标系目标中央子午线</param>
        /// <returns>当前点在目标坐标系中的坐标</returns>
        Point TransCoord(CoordinateSystemName TargetCSType, double X, double Y, double Z, double? TargetZoneWide = null, double? TargetMeridian = null);
        /// <summary>
        /// 扩展坐标转换后的信息
        /// </summary>
        /// <param name="Point">转换后的点</param>
        void TransCoordFinished(Point Point);
        /// <summary>
        /// 比较当前坐标系和目标坐标系所在椭球是否相同
        /// </summary>
        /// <param name="TargetCS">目标坐标系</param>
        /// <returns>bool</returns>
        bool EllipsoidEqual(ICoordinateSystem TargetCS);
    }
}
