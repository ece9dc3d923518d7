namespace MatrixProducts
{
	/// <summary>
	/// 矩阵转置，及并行乘法中每行的计算
	/// </summary>
	internal static partial class MatrixOps
	{
		internal static double[,] Transpose(double[,] A)
		{
			int rows = A.GetLength(0);
			int columns = A.GetLength(1);
			// A rows×columns input gives a columns×rows result. For example, 2×3 becomes 3×2.
			double[,] result = new double[columns, rows];
			for (int i = 0; i < rows; i++)
				for (int j = 0; j < columns; j++)
					result[j, i] = A[i, j];
			return result;
		}

		private sealed partial class ProductState
		{
			internal unsafe void ComputeRow(int row)
			{
				// Pinning keeps the three arrays in place while MultiplyRow works through raw
				// pointers. An empty array makes [0, 0] throw.
				fixed (double* ptrAns = &Result[0, 0], ptrA = &Left[0, 0], ptrB = &Right[0, 0])
				{
					MultiplyRow(ptrAns, ptrA, ptrB, row, LeftColumns, RightColumns);
				}
			}
		}
	}
}
