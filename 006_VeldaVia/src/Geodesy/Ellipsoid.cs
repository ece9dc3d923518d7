/*
 * Holds an ellipsoid's name, semi-major axis a, semi-minor axis b and flattening value, and
 * derives the squared first and second eccentricities from a and b. The two-argument constructor
 * accepts the flattening either as f or as its reciprocal and derives b from it. Type lookup runs
 * through FindByEllipsoid and FindByParameters, which compare this instance's a and flattening,
 * using Matches, against the ellipsoid that CoordinateSystemFactory supplies for each
 * EllipsoidType.
 */
namespace Geodesy {
using VeldaVia.Coord;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// 地球椭球
/// </summary>
/// 集中管理坐标系统常用的地球椭球长轴和扁率参数，方便程序使用
internal class Ellipsoid
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Double semiMajorAxis;
    /// <summary>
    /// Set by the two-argument constructor but never recomputed by the setters, so after changing a
    /// or the flattening the caller must also set b, or the eccentricities go stale. Example:
    /// a=6378137 and f=298.257223563 gives b≈6356752.314 and e²≈0.00669438.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Double semiMinorAxis;
    /// <summary>
    /// Holds the value exactly as passed, which may be either f or 1/f.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Double inverseFlattening;

    /// <summary>
    /// 构造椭球
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Ellipsoid() { }

    /// <summary>
    /// 构造自定义椭球
    /// </summary>
    /// <param name="semiMajorAxis">长轴 a</param>
    /// <param name="f">扁率 1/f</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Ellipsoid(Double semiMajorAxis, Double f) { SetSemiMajorAxis(semiMajorAxis); SetInverseFlattening(f); SetSemiMinorAxis(semiMajorAxis * (1 - (f > 1 ? 1 / f : f))); }

    #region 辅助属性。名称，a, f, b, e, e1, e2

    /// <summary>
    /// 椭球名称
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public String Name() { return name; }

    /// <summary>
    /// 椭球名称
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetName(String value) { name = value; }

    /// <summary>
    /// 长轴 a
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSemiMajorAxis(Double value) { semiMajorAxis = value; }

    /// <summary>
    /// 长轴 a
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Double SemiMajorAxis() { return semiMajorAxis; }

    /// <summary>
    /// 短轴 b
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSemiMinorAxis(Double value) { semiMinorAxis = value; }

    /// <summary>
    /// 短轴 b
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Double SemiMinorAxis() { return semiMinorAxis; }

    /// <summary>
    /// 扁率 1/f
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetInverseFlattening(Double value) { inverseFlattening = value; }

    /// <summary>
    /// 扁率 1/f
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Double InverseFlattening() { return inverseFlattening; }
    #endregion

    #region 相关方法

    /// <summary>
    /// 第一偏心率的平方 e²
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Double FirstEccentricitySquared()
    { return (SemiMajorAxis() * SemiMajorAxis() - SemiMinorAxis() * SemiMinorAxis()) / (SemiMajorAxis() * SemiMajorAxis()); }

    /// <summary>
    /// 第二偏心率的平方 e'²
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Double SecondEccentricitySquared()
    { return (SemiMajorAxis() * SemiMajorAxis() - SemiMinorAxis() * SemiMinorAxis()) / (SemiMinorAxis() * SemiMinorAxis()); }

    /// <summary>
    /// 获取椭球类型
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public EllipsoidType Type()
    {
        // Returns EllipsoidType.None when no predefined ellipsoid matches.
        return FindByEllipsoid(this);
    }
    #endregion

    #region 静态方法

    /// <summary>
    /// 判断椭球参数是否相同
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Matches(Double semiMajorAxis, Double f)
    {
        // A value above 1 is treated as the reciprocal and turned into the flattening itself, so
        // 298.257223563 becomes about 0.0033528.
        if (f > 1)
            f = 1 / f;
        // Both comparisons use exact double equality, so the values must match exactly and no
        // tolerance applies.
        return SemiMajorAxis() == semiMajorAxis && InverseFlattening() == f;
    }

    /// <summary>
    /// 判断椭球参数是否相同
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Matches(Ellipsoid other)
    {
        // other is dereferenced, so it must not be null.
        return Matches(other.SemiMajorAxis(), other.InverseFlattening());
    }

    /// <summary>
    /// 根据读取椭球类型
    /// </summary>
    /// <param name="semiMajorAxis">长轴 a</param>
    /// <param name="f">扁率 1/f</param>
    /// <returns>椭球类型</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static EllipsoidType FindByParameters(Double semiMajorAxis, Double f)
    {
        // Enum values are visited in declaration order, and the first match wins if several types
        // share parameters.
        foreach (EllipsoidType type in Enum.GetValues(typeof(EllipsoidType)))
        {
            Ellipsoid ellipsoid = CoordinateSystemFactory.GetEllipsoid(type);
            // A null result from the factory is skipped rather than dereferenced.
            if (ellipsoid != null && ellipsoid.Matches(semiMajorAxis, f))
                return type;
        }
        return EllipsoidType.None;
    }

    /// <summary>
    /// 根据读取椭球类型
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static EllipsoidType FindByEllipsoid(Ellipsoid ellipsoid)
    {
        // Passes the stored flattening field as it stands, and Matches normalises it if it is
        // above 1.
        return FindByParameters(ellipsoid.SemiMajorAxis(), ellipsoid.InverseFlattening());
    }
    #endregion
}

}
