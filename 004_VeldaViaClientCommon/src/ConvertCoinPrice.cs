namespace VeldaVia.Client.Common
{
    /// <summary>
    /// 转换币价格
    /// </summary>
    public class ConvertCoinPrice
    {
        public int ID { get; set; }
        
        /// <summary>
        /// 转换币数量，-1表示无限
        /// </summary>
        public int ConvertCoin { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Nullable, so a price may have no month. Check HasValue before use.
        /// </summary>
        public int? Month { get; set; }

        /// <summary>
        /// 0:一期，1：二期，2：三期
        /// </summary>
        public string ProductName { get; set; }
    }
}
