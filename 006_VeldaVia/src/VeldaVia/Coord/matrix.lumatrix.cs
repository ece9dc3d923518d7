using System;
using System.Linq;

namespace VeldaVia.Coord
{
    /// <summary>
    /// LU Factorization Result
    /// </summary>
    public struct MatrixLU
    {
        /// <summary>
        /// Lower triangular
        /// </summary>
        public Matrix L { get; set; }

        /// <summary>
        /// Upper triangular
        /// </summary>
        public Matrix U { get; set; }

        /// <summary>
        /// Indicates the number of switches in rows.
        /// </summary>
        public int Parity { get; set; }

        /// <summary>
        /// Prints L above U, one after the other, separated by a new line.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, L, U);
        }

        /// <summary>
        /// Gives the custom ToString for each element with specified format, separated by new line.
        /// </summary>
        /// <param name="format">Standard or custom numeric format string to use for each element.</param>
        /// <returns>Each element in the matrix, separated by spaces, using the format string.</returns>
        public string ToString(string format)
        {
            return string.Join(Environment.NewLine, new[] { L.ToString(format), U.ToString(format) });
        }
    }
}
