using System;
using System.Diagnostics;

namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// 表示一个旋转椭球体（或者简称为椭球体）
    /// </summary>
    internal class EllipsoidBase
    {

        public EllipsoidBase()
        {
        }

        /// <summary>
        /// Both values are stored as given. The derived types pass the flattening itself here (for
        /// example 1/298.3), so this property holds a value below 1.
        /// </summary>
        public EllipsoidBase(double SemiMajorAxis, double InverseFlattening)
        {
            this.SemiMajorAxis = SemiMajorAxis;
            this.InverseFlattening = InverseFlattening;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_Name;
        /// <summary>
        /// 椭球体参数的别名
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_SemiMajorAxis;
        /// <summary>
        /// 长半轴
        /// </summary>
        public double SemiMajorAxis
        {
            get { return m_SemiMajorAxis; }
            set { m_SemiMajorAxis = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_SemiMinorAxis;
        /// <summary>
        /// 短半轴
        /// </summary>
        public double SemiMinorAxis
        {
            get { return m_SemiMinorAxis; }
            set { m_SemiMinorAxis = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double m_InverseFlattening;
        /// <summary>
        /// 椭球体的扁率，也可以叫做第一扁率。<br />
        /// 扁率为椭球体半径差（长半径与短半径差）与长半径之商
        /// </summary>
        public double InverseFlattening
        {
            get { return m_InverseFlattening; }
            set { m_InverseFlattening = value; }
        }

        /// <summary>
        /// 椭球体的第一偏心率平方
        /// </summary>
        public double FirstE
        {
            get
            {
                // First eccentricity squared, e² = (a² − b²)/a², taken from the two axes; when
                // SemiMinorAxis is not set, b is derived from the flattening.
                double b = MinorAxisOrDerived();
                return (SemiMajorAxis * SemiMajorAxis - b * b) / (SemiMajorAxis * SemiMajorAxis);
            }
        }
        /// <summary>
        /// 椭球体的第二偏心率平方
        /// </summary>
        public double SecondE
        {
            get
            {
                // Second eccentricity squared, e'² = (a² − b²)/b²; when SemiMinorAxis is not
                // set, b is derived from the flattening.
                double b = MinorAxisOrDerived();
                return (SemiMajorAxis * SemiMajorAxis - b * b) / (b * b);
            }
        }

        private double MinorAxisOrDerived()
        {
            if (SemiMinorAxis != 0)
                return SemiMinorAxis;
            double f = InverseFlattening > 1 ? 1 / InverseFlattening : InverseFlattening;
            return SemiMajorAxis * (1 - f);
        }

        /// <summary>
        /// 获取椭球体参数的类型
        /// </summary>
        public EllipsoidType EllipsoidType
        {
            get
            {
                // Matching is by parameter values, not by runtime type, so any instance holding
                // CGCS2000's values reports CGCS2000.
                return GetEllipsoidType(this);
            }
        }

        /// <summary>
        /// 判断当前椭球体参数与指定的椭球体参数是否相等
        /// </summary>
        /// <param name="SemiMajorAxis">长半轴</param>
        /// <param name="InverseFlattening">椭球体的扁率，大于1时视为扁率的倒数</param>
        /// <returns>如果相等返回true，否则返回false</returns>
        public bool IsEqual(double SemiMajorAxis, double InverseFlattening)
        {
            // Values above 1 are taken as 1/f, so 298.3 becomes 1/298.3 and matches Krasovsky.
            // Values of 1 or less are compared unchanged.
            if (InverseFlattening > 1)
                InverseFlattening = 1 / InverseFlattening;
            // Exact double comparison, so only a value produced the same way matches, e.g. 1d /
            // 298.257222101.
            return this.SemiMajorAxis == SemiMajorAxis && this.InverseFlattening == InverseFlattening;
        }

        /// <summary>
        /// 判断当前椭球体参数与指定的椭球体参数是否相等
        /// </summary>
        /// <param name="ellipsoid">椭球体</param>
        /// <returns>如果相等返回true，否则返回false</returns>
        public bool IsEqual(EllipsoidBase ellipsoid)
        {
            return IsEqual(ellipsoid.SemiMajorAxis, ellipsoid.InverseFlattening);
        }

        /// <summary>
        /// 获取指定的椭球体参数的类型
        /// </summary>
        /// <param name="SemiMajorAxis">长半轴</param>
        /// <param name="InverseFlattening">椭球体的扁率，大于1时视为扁率的倒数</param>
        /// <returns></returns>
        public static EllipsoidType GetEllipsoidType(double SemiMajorAxis, double InverseFlattening)
        {
            // If two types ever hold equal parameters, the first in enum order is returned.
            foreach (EllipsoidType item in Enum.GetValues(typeof(EllipsoidType)))
            {
                EllipsoidBase tmp = CoordinateSystemFactory.CreateEllipsoid(item);
                // Types for which the factory returns null are skipped.
                if (tmp != null && tmp.IsEqual(SemiMajorAxis, InverseFlattening))
                    return item;
            }
            // Returned when no known ellipsoid matches.
            return EllipsoidType.None;
        }

        /// <summary>
        /// 获取指定的椭球体参数的类型
        /// </summary>
        /// <param name="ellipsoid">椭球体</param>
        /// <returns></returns>
        public static EllipsoidType GetEllipsoidType(EllipsoidBase ellipsoid)
        {
            return GetEllipsoidType(ellipsoid.SemiMajorAxis, ellipsoid.InverseFlattening);
        }
    }
}
