/*
 * Wraps a two-dimensional array to read and write its rows, columns and diagonals in place. The
 * getters yield elements lazily, reading the array only as they are enumerated. The setters walk
 * the input with one enumerator and need exactly as many values as the target has cells, throwing
 * ArgumentOutOfRangeException on too few or too many.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace VeldaVia.Coord
{
    internal sealed class MatrixSubset
    {
        /// <summary>
        /// Holds the caller's array reference, so the setters change that same array.
        /// </summary>
        private double[,] mat;

        internal MatrixSubset(double[,] Mat)
        {
            mat = Mat;
        }

        /// <summary>
        /// Being an iterator, a bad index only fails once enumeration reaches the array access.
        /// </summary>
        internal IEnumerable<double> GetRow(int index)
        {
            int colCount = Utility.ColumnCount(mat);
            for (int j = 0; j < colCount; j++) yield return mat[index, j];
        }

        internal IEnumerable<double> GetColumn(int index)
        {
            int rowCount = Utility.RowCount(mat);
            for (int i = 0; i < rowCount; i++) yield return mat[i, index];
        }

        internal IEnumerable<double> GetDiagonal(bool mainDiagonal = true)
        {
            // The diagonal length is the smaller dimension, so a 3x5 matrix gives three elements.
            int rowCount = Math.Min(Utility.RowCount(mat), Utility.ColumnCount(mat));
            if (mainDiagonal)
                for (int i = 0; i < rowCount; i++) yield return mat[i, i];
            else
            {
                int colCount = Utility.ColumnCount(mat);
                // The anti-diagonal starts at the top-right: for 3x5 it visits (0,4), (1,3),
                // (2,2).
                for (int i = 0; i < rowCount; i++) yield return mat[i, colCount - i - 1];
            }
        }

        internal void SetRow(int index, IEnumerable<double> data)
        {
            int colCount = Utility.ColumnCount(mat);
            using (var enumerator = data.GetEnumerator())
            {
                for (int j = 0; j < colCount; j++)
                {
                    // Too few values throws, but the cells already written keep their new values.
                    if (!(enumerator.MoveNext())) throw new ArgumentOutOfRangeException();
                    mat[index, j] = enumerator.Current;
                }
                // One extra value is enough to reject the input, after every cell has been
                // written.
                if (enumerator.MoveNext()) throw new ArgumentOutOfRangeException();
            }
        }

        internal void SetColumn(int index, IEnumerable<double> data)
        {
            int rowCount = Utility.RowCount(mat);
            using (var enumerator = data.GetEnumerator())
            {
                for (int i = 0; i < rowCount; i++)
                {
                    if (!(enumerator.MoveNext())) throw new ArgumentOutOfRangeException();
                    mat[i, index] = enumerator.Current;
                }
                if (enumerator.MoveNext()) throw new ArgumentOutOfRangeException();
            }
        }

        internal void SetDiagonal(IEnumerable<double> data, bool mainDiagonal = true)
        {
            int rowCount = Math.Min(Utility.RowCount(mat), Utility.ColumnCount(mat));
            int colCount = Utility.ColumnCount(mat);
            using (var enumerator = data.GetEnumerator())
            {
                for (int i = 0; i < rowCount; i++)
                {
                    if (!(enumerator.MoveNext())) throw new ArgumentOutOfRangeException();
                    // The anti-diagonal uses the same top-right indexing as GetDiagonal, so the
                    // two round-trip.
                    if (mainDiagonal) mat[i, i] = enumerator.Current;
                    else mat[i, colCount - i - 1] = enumerator.Current;
                }
                if (enumerator.MoveNext()) throw new ArgumentOutOfRangeException();
            }
        }
    }
}
