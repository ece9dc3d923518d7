using System;
using System.Linq;

namespace VeldaVia.Coord
{
    /// <summary>
    /// QR Decomposition Result
    /// </summary>
    public struct MatrixQR
    {
        /// <summary>
        /// Matrix Q
        /// </summary>
        public Matrix Q { get; set; }

        /// <summary>
        /// Matrix R
        /// </summary>
        public Matrix R { get; set; }

        /// <summary>
        /// Prints Q above R, separated by a new line, using each matrix's default formatting.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, Q, R);
        }

        /// <summary>
        /// Gives the custom ToString for each element with specified format, separated by spaces.
        /// </summary>
        /// <param name="format">Standard or custom numeric format string to use for each element.</param>
        /// <returns>Each element in the matrix, separated by spaces, using the format string.</returns>
        public string ToString(string format)
        {
            return string.Join(Environment.NewLine, new[] { Q.ToString(format), R.ToString(format) });
        }
    }
}
