/*
 * Stores eigenvalues as parallel real and imaginary arrays and pairs them into complex numbers
 * when read.
 */
using System.Linq;
using System.Numerics;

namespace VeldaVia.Coord
{
    /// <summary>
    /// Eigenvalue Result
    /// </summary>
    public struct MatrixEigenValue
    {
        public double[] Real { get; set; }

        public double[] Imaginary { get; set; }

        public Complex[] ComplexArray
        {
            // Zip stops at the shorter array, so unequal lengths drop trailing values.
            get { return Real.Zip(Imaginary, (x, y) => new Complex(x, y)).ToArray(); }
        }
    }
}
