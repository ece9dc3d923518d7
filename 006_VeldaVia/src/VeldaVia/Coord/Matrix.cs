using System;
using MatrixExtensions;
using MatrixProducts;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 矩阵：乘法与转置由MatrixOps计算，求逆为列主元高斯-约当消元
    /// </summary>
    internal class Matrix
    {
        /// <summary>
        /// Keeps the given array itself, so later writes to that array show through this matrix.
        /// </summary>
        public Matrix(double[,] Elements)
        {
            this.Elements = Elements;
        }

        public double[,] Elements { get; private set; }

        public int RowCount
        {
            get { return Elements.GetRowCount(); }
        }

        public int ColumnCount
        {
            get { return Elements.GetColumnCount(); }
        }

        /// <summary>
        /// Total element count, e.g. 12 for a 3 by 4 matrix, not the row count.
        /// </summary>
        public int Count
        {
            get { return Elements.Length; }
        }

        public static explicit operator Matrix(double[,] Elements)
        {
            return new Matrix(Elements);
        }

        public static Matrix operator *(Matrix A, Matrix B)
        {
            return new Matrix(MatrixOps.ParallelMultiply(A.Elements, B.Elements));
        }

        public Matrix Transpose()
        {
            return new Matrix(MatrixOps.Transpose(Elements));
        }

        /// <summary>
        /// Gauss-Jordan on a square matrix of size RowCount; it throws only when a pivot is exactly
        /// zero, so a nearly singular matrix still returns a result.
        /// </summary>
        public unsafe Matrix Inverse()
        {
            int n = RowCount;
            double[,] a = Elements.CloneMatrix();
            double[,] inverse = new double[n, n];
            for (int i = 0; i < n; i++)
                inverse[i, i] = 1.0;
            fixed (double* ptrA = &a[0, 0], ptrInverse = &inverse[0, 0])
            {
                // Picking the largest absolute value at or below the diagonal limits the growth of
                // rounding error.
                for (int col = 0; col < n; col++)
                {
                    int pivot = col;
                    for (int row = col + 1; row < n; row++)
                        if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                            pivot = row;
                    if (a[pivot, col] == 0.0)
                        throw new CoordTransException("矩阵不可逆");
                    // Rows swap in both arrays so that each right-hand row stays paired with its
                    // row.
                    MatrixHelpers.SwapRows(ptrA, col, pivot, n);
                    MatrixHelpers.SwapRows(ptrInverse, col, pivot, n);

                    // The pivot is read once because the loop below divides a[col, col] itself
                    // when j == col.
                    double d = a[col, col];
                    for (int j = 0; j < n; j++)
                    {
                        a[col, j] /= d;
                        inverse[col, j] /= d;
                    }
                    for (int row = 0; row < n; row++)
                    {
                        // Read before the loop for the same reason: a[row, col] becomes zero when
                        // j == col.
                        double factor = a[row, col];
                        if (row == col || factor == 0.0)
                            continue;
                        for (int j = 0; j < n; j++)
                        {
                            a[row, j] -= factor * a[col, j];
                            inverse[row, j] -= factor * inverse[col, j];
                        }
                    }
                }
            }
            return new Matrix(inverse);
        }
    }
}
