namespace VeldaVia.Coord
{
    /// <summary>
    /// 四参数：平移Dx、Dy，K、T为尺度与旋转角余弦、正弦之积
    /// </summary>
    public class FourParameter : CoordTransParamBase
    {
        public double? Dx { get; set; }

        public double? Dy { get; set; }

        public double? K { get; set; }

        public double? T { get; set; }

        public override bool IsNull()
        {
            // True only when all four are unset; with any one set the object counts as given, even
            // if the others stay null.
            return !Dx.HasValue && !Dy.HasValue && !K.HasValue && !T.HasValue;
        }

        internal override ICoordTrans CreateCoordTrans()
        {
            ICoordTrans coordTrans = new Transformation.HelmertTransform();
            coordTrans.Param = this;
            return coordTrans;
        }
    }
}
