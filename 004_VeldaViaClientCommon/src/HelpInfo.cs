/*
 * Declares two plain data shapes. One is a help entry holding an ID, a title and a link address.
 * The other is a response wrapper with a status code, a message and a QRCodeModel2 payload.
 */
using VeldaVia.IO;
using VeldaVia.IO.DataBase;
using Newtonsoft.Json;
namespace VeldaVia.Client.Common
{
    public class HelpInfo
    {
        public int ID { get; set; }
        public string HelpTitle { get; set; }
        public string HelpUrl { get; set; }
    }

    /// <summary>
    /// JSON返回数据结构
    /// </summary>
    class JsonResponseQR2
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 反馈消息
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 结果数据
        /// </summary>
        public QRCodeModel2 data { get; set; }
    }
}
