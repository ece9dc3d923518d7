namespace VeldaVia.Client.Common
{
    /// <summary>
    /// 转换币配置类
    /// </summary>
    public class ConvertCoinConfig
    {
        /// <summary>
        /// 单文件转换转换币
        /// </summary>
        public int SingleConvertCoin { get; set; }

        /// <summary>
        /// 批量转换转换币
        /// </summary>
        public int BatchConvertCoin { get; set; }
        
        /// <summary>
        /// 合并转换转换币
        /// </summary>
        public int MergeConvertCoin { get; set; }

        /// <summary>
        /// 坐标转换转换币
        /// </summary>
        public int CoordConvertCoin { get; set; }
        
        /// <summary>
        /// 通过推广码注册时间的转换币
        /// </summary>
        public int ReferrerRegiserCoin { get; set; }

        /// <summary>
        /// 通过推广码首次登录转换币
        /// </summary>
        public int ReferrerFirstLoginCoin { get; set; }

        /// <summary>
        /// 通过推广码第一次转换转换币
        /// </summary>
        public int ReferrerFirstConvertCoin { get; set; }

        /// <summary>
        /// 每个文件转换转换币
        /// </summary>
        public int EveryFileConvertCoin { get; set; }

        /// <summary>
        /// 免费模式下单个文件图层数
        /// </summary>
        public int FeatureCount_NoPay { get; set; }

        /// <summary>
        /// 任意模式下单个文件图层数
        /// </summary>
        public int FeatureCount_Max { get; set; }

        /// <summary>
        /// 3DModel格式转换转换币
        /// </summary>
        public int _3DModelConvertCoin { get; set; }

        /// <summary>
        /// 3DTiles格式转换转换币
        /// </summary>
        public int _3DTilesConvertCoin { get; set; }
    }
}
