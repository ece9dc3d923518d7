/*
 * Holds a geometry as WKT text and an SRID for data-contract serialization, and can build one from
 * a SQL Server SqlGeometry value or pass an existing instance through.
 */
using System.Runtime.Serialization;
using App.Geometry;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// Microsoft数据库的几何类型
    /// </summary>
    [DataContract]
    [KnownType(typeof(CoordinateGeometry))]
    public class MyGeometry
    {
        /// <summary>
        /// MyGeometry构造函数
        /// </summary>
        public MyGeometry() { SRID = 0; }

        /// <summary>
        /// 获取或设置Microsoft数据库的WKT文本
        /// </summary>
        [DataMember]
        public string WKT { get; set; }

        /// <summary>
        /// 获取或设置Microsoft数据库的SRID
        /// </summary>
        [DataMember]
        public int SRID { get; set; }

        /// <summary>
        /// 转换为MyGeometry
        /// </summary>
        public static MyGeometry ToMyGeometry(object value)
        {
            // A null value throws at GetType before any check.
            if (value.GetType() == typeof(Microsoft.SqlServer.Types.SqlGeometry))
            {
                Microsoft.SqlServer.Types.SqlGeometry sg = value as Microsoft.SqlServer.Types.SqlGeometry;
                // A SQL-null geometry maps to null rather than to an instance.
                if (sg.IsNull)
                    return null;
                // WKT comes from the geometry's ToString, and the SRID is read straight from
                // STSrid.Value.
                return new MyGeometry() { WKT = sg.ToString(), SRID = sg.STSrid.Value };
            }
            // Through the as cast, a value of any other type gives null.
            return value as MyGeometry;
        }

        /// <summary>
        /// 转换为MyGeometry
        /// </summary>
        public static MyGeometry ToMyGeometry(string wkt, int srid) { return new MyGeometry() { WKT = wkt, SRID = srid }; }
    }
}
