/*
 * Multiplies dense matrices by spreading the result rows over Parallel.For. One ProductState
 * instance holds the operands, their column counts and the result array, and every loop iteration
 * shares it. The product is left in state.Result, and each iteration receives its row index
 * through ComputeRow. MultiplyRow accumulates one row of a product over flat row-major pointers in
 * i-k-j order.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Transformation;

namespace MatrixProducts
{
	/// <summary>
	/// 提供矩阵计算静态方法
	/// </summary>
	internal static partial class MatrixOps
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double[,] ParallelMultiply(double[,] A, double[,] B)
		{
			ProductState state = new ProductState();
			state.Left = A;
			state.Right = B;
			int num = MatrixExtensions.MatrixHelpers.GetRowCount(state.Left);
			int num2 = MatrixExtensions.MatrixHelpers.GetRowCount(state.Right);
			state.LeftColumns = MatrixExtensions.MatrixHelpers.GetColumnCount(state.Left);
			state.RightColumns = MatrixExtensions.MatrixHelpers.GetColumnCount(state.Right);
			// The inner dimensions must agree: A's column count has to equal B's row count. For
			// example, a 3×2 times a 2×4 gives a 3×4 result.
			if (state.LeftColumns != num2)
			{
				throw new ArgumentException(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1034));
			}
			state.Result = new double[num, state.RightColumns];
			// Each iteration gets a distinct row index of the result, so the rows can be filled
			// independently.
			Parallel.For(0, num, state.ComputeRow);
			return state.Result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private unsafe static void MultiplyRow(double* ptrAns, double* ptrA, double* ptrB, int pa, int sizeA, int nB)
		{
			// num is the start of row pa in A and num2 is the start of row pa in the answer. i is
			// the start of row num3 in B, which advances by nB each pass.
			int num = pa * sizeA;
			int num2 = pa * nB;
			for (int i = 0, num3 = 0; num3 < sizeA; num3++)
			{
				double num4 = ptrA[num + num3];
				for (int j = 0; j < nB; j++)
				{
					// This adds A[pa,k] times row k of B into the answer row, so the row must
					// start at zero. For example, with sizeA 2 the row becomes A[pa,0]·B₀ +
					// A[pa,1]·B₁.
					ptrAns[num2 + j] = ptrAns[num2 + j] + num4 * ptrB[i + j];
				}

				i += nB;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double[,] MultiplyTransposed(double[,] A, double[,] B)
		{
			// Computes A·Bᵀ by transposing B first, so A and B must have the same column count.
			return ParallelMultiply(A, Transpose(B));
		}

		private sealed partial class ProductState
		{
			public double[,] Result;

			public double[,] Left;

			public double[,] Right;

			public int LeftColumns;

			public int RightColumns;
		}
	}
}
