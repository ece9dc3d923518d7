using System;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 坐标转换异常
    /// </summary>
    public class CoordTransException : Exception
    {
        /// <summary>
        /// Only a message is kept, with no inner exception.
        /// </summary>
        public CoordTransException(string message) : base(message)
        {
        }
    }
}
