/*
 * Builds matrices as plain two-dimensional arrays: an identity-like matrix, and random ones that
 * differ only in whether the Random is seeded.
 */
using System;
using System.Linq;

namespace VeldaVia.Coord
{
    internal sealed partial class SpecialMatrices
    {
        internal static double[,] Eye(int nRows, int nCols)
        {
            //Dimensione dell'identità
            int matDim = Math.Min(nRows, nCols);
            double[,] ret = new double[nRows, nCols];

            // For a 2x3 request only [0,0] and [1,1] become 1.0; every other cell keeps the
            // default 0.
            for (int i = 0; i < matDim; i++) ret[i, i] = 1.0;

            return ret;
        }

        #region Other Matrices
        internal static double[,] RandomMatrix(int nRows, int nCols, int seed)
        {
            return RandomMatrix(nRows, nCols, new Random(seed));
        }
        internal static double[,] RandomMatrix(int nRows, int nCols)
        {
            // An unseeded Random gives different values on each run.
            return RandomMatrix(nRows, nCols, new Random());
        }
        #endregion
    }
}
