/*
 * Low-level helpers for matrices kept as row-major doubles, where element (r, c) of a matrix with
 * colNum columns sits at flat index r * colNum + c. Pointer-based swaps work on that flat layout:
 * SwapRows and SwapColumns each walk the buffer and hand index pairs to SwapDoubles. Other helpers
 * build a matrix from a flat array, render it as text, make independent copies, and join Matrix
 * objects top-to-bottom or side-by-side. The joining methods check that the shared dimension
 * matches before they copy any data.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using System.Web.Security;
using VeldaVia.Coord;
using MatrixExtensions;
using MatrixProducts;

namespace MatrixExtensions
{
	/// <summary>
	/// contain the low level methods like swaping, array handling, string handling, Matrix handling
	/// </summary>

	// =====================Extensions Methods================================
	internal static class MatrixHelpers
	{
		/// <summary>
		/// Exchanges the two doubles at flat offsets p_row and c_row of the buffer, so both offsets
		/// must lie inside the memory the pointer covers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static unsafe void SwapDoubles(double* inArrayStartAsPtr, int p_row, int c_row)
		{
			double num = inArrayStartAsPtr[p_row];
			inArrayStartAsPtr[p_row] = inArrayStartAsPtr[c_row];
			inArrayStartAsPtr[c_row] = num;
		}

		/// <summary>
		/// Array version of the same three-step exchange; an index outside the array raises
		/// IndexOutOfRangeException before anything is written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Swap<T>(T[] inArrayStartAsPtr, int p_row, int c_row)
		{
			T val = inArrayStartAsPtr[p_row];
			inArrayStartAsPtr[p_row] = inArrayStartAsPtr[c_row];
			inArrayStartAsPtr[c_row] = val;
		}

		/// <summary>
		/// Row r starts at offset r * colNum, so both offsets advance in step across one row. For
		/// example, with colNum 3, swapping rows 0 and 2 exchanges offsets 0↔6, 1↔7 and 2↔8.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal unsafe static void SwapRows(double* ptr, int p_row, int c_row, int colNum)
		{
			int num = p_row * colNum;
			int num2 = c_row * colNum;
			for (int i = 0; i < colNum; i++)
			{
				SwapDoubles(ptr, num, num2);
				num++;
				num2++;
			}
		}

		/// <summary>
		/// Column c holds offsets c, c + colNum, c + 2·colNum and so on, so each step moves one
		/// full row. For example, with colNum 3 and rowNum 2, swapping columns 1 and 2 exchanges
		/// 1↔2 and then 4↔5.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal unsafe static void SwapColumns(double* ptr, int p_col, int c_col, int rowNum, int colNum)
		{
			int num = p_col;
			int num2 = c_col;
			for (int i = 0; i < rowNum; i++)
			{
				SwapDoubles(ptr, num, num2);
				num += colNum;
				num2 += colNum;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRowCount(this double[,] inMatrix)
		{
			return inMatrix.GetLength(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetColumnCount(this double[,] inMatrix)
		{
			return inMatrix.GetLength(1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double[,] CreateMatrix(int rowNum, int colNum, double[] Elements)
		{
			int num = rowNum * colNum;
			// The flat array must hold exactly rowNum * colNum values, or an exception is thrown
			// before any allocation.
			if (num != Elements.Length)
			{
				throw new Exception(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1304));
			}
			double[,] array = new double[rowNum, colNum];
			// Buffer.BlockCopy counts bytes, hence 8 bytes per double, and it fills the 2-D array
			// in row-major order. For example, with 2×3 and {1,2,3,4,5,6}, 48 bytes are copied and
			// give rows {1,2,3} and {4,5,6}.
			Buffer.BlockCopy(Elements, 0, array, 0, 8 * num);
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string MatrixToString(double[,] dms)
		{
			int num = GetRowCount(dms);
			// This is the index of the last column. Every earlier column is followed by a resource
			// separator, while the last one ends the line instead.
			int num2 = GetColumnCount(dms) - 1;
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					stringBuilder.Append(dms[i, j].ToString());
					stringBuilder.Append(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1412));
				}

				stringBuilder.AppendLine(dms[i, num2].ToString());
			}

			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string MatrixToFormattedString(double[,] dms, string format, IFormatProvider fmt)
		{
			int num = GetRowCount(dms);
			int num2 = GetColumnCount(dms) - 1;
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < num2; j++)
				{
					// Same layout as MatrixToString, but each value is formatted with the caller's
					// format string and provider.
					stringBuilder.Append(dms[i, j].ToString(format, fmt));
					stringBuilder.Append(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1418));
				}

				stringBuilder.AppendLine(dms[i, num2].ToString(format, fmt));
			}

			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double[,] CloneMatrix(this double[,] Elements)
		{
			double[,] array = new double[Elements.GetRowCount(), Elements.GetColumnCount()];
			// Array.Copy treats a rectangular array as one flat row-major run, so copying Length
			// elements copies every cell.
			Array.Copy(Elements, array, Elements.Length);
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double[] CloneVector(this double[] Elements)
		{
			double[] array = new double[Elements.Length];
			Array.Copy(Elements, array, Elements.Length);
			return array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Matrix StackVertically(Matrix[] Arg)
		{
			int num = 0;
			int columnCount = Arg[0].ColumnCount;
			int i;
			// The first pass checks that every matrix has the same column count as the first and
			// sums the row counts. An empty Arg fails earlier, at Arg[0].
			for (i = 0; i < Arg.Length; i++)
			{
				if (columnCount != Arg[i].ColumnCount)
				{
					throw new Exception(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1424));
				}

				num += Arg[i].RowCount;
			}

			double[,] array = new double[num, columnCount];
			int num2 = 0;
			int num3 = 0;
			for (i = 0; i < Arg.Length; i++)
			{
				num3 = Arg[i].Count;
				// Because storage is row-major, each matrix's elements form one contiguous block
				// that goes right after the previous block. num2 is the running flat offset.
				Array.Copy(Arg[i].Elements, 0, array, num2, num3);
				num2 += num3;
			}

			return (Matrix)array;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Matrix StackHorizontally(Matrix[] Arg)
		{
			int num = 0;
			int rowCount = Arg[0].RowCount;
			for (int i = 0; i < Arg.Length; i++)
			{
				if (rowCount != Arg[i].RowCount)
				{
					throw new Exception(adc1mrcdlTA3ZhXBpg5.MessageResources.GetString(1460));
				}

				num += Arg[i].ColumnCount;
			}

			// The result has the common row count and the summed column count. num2 tracks the
			// column where the current matrix begins.
			double[,] array = new double[rowCount, num];
			int num2 = 0;
			for (int j = 0; j < Arg.Length; j++)
			{
				int columnCount = Arg[j].ColumnCount;
				for (int k = 0; k < rowCount; k++)
				{
					// Row k of matrix j lands at flat offset num2 + k * num in the result. For
					// example, joining 2×2 with 2×1 gives num 3, and row 1 of the second matrix
					// starts at 2 + 1·3 = 5.
					Array.Copy(Arg[j].Elements, k * columnCount, array, num2 + k * num, columnCount);
				}

				num2 += columnCount;
			}

			return (Matrix)array;
		}
	}
}
