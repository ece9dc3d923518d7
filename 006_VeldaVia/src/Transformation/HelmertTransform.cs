/*
 * A four-parameter plane similarity transform: a shift Dx, Dy plus ScaleCos and ScaleSin, which
 * together encode scale and rotation. CalculateTransParam fits these four values by least squares
 * from control-point pairs. Alternatively, SetParameters loads them from a FourParameter object.
 * TransCoord then maps points with them and passes Z through unchanged. The Param property links
 * this class to its FourParameter instance. Until either setter runs, all four values are zero,
 * and every point maps to (0, 0).
 */
using System.Runtime.CompilerServices;
using VeldaVia.Coord;

namespace Transformation
{
	internal class HelmertTransform : ICoordTrans
	{
		/// <summary>
		/// GetParameters writes the current values into this same instance and returns it, rather
		/// than creating a new object.
		/// </summary>
		private FourParameter parameters;

		public CoordTransParamBase Param
		{
			get { return GetParameters(); }
			set { SetParameters(value); }
		}

		private double dx;

		private double dy;

		private double scaleCos;

		private double scaleSin;

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CoordTransParamBase GetParameters()
		{
			parameters.Dx = Dx;
			parameters.Dy = Dy;
			parameters.K = ScaleCos;
			parameters.T = ScaleSin;
			return parameters;
		}

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetParameters(CoordTransParamBase c)
		{
			// A null argument, or one that is not a FourParameter, is ignored and the current
			// values are kept. Missing components become 0.
			if (c != null && c is FourParameter)
			{
				parameters = c as FourParameter;
				Dx = (parameters.Dx.HasValue ? parameters.Dx.Value : 0.0);
				Dy = (parameters.Dy.HasValue ? parameters.Dy.Value : 0.0);
				ScaleCos = (parameters.K.HasValue ? parameters.K.Value : 0.0);
				ScaleSin = (parameters.T.HasValue ? parameters.T.Value : 0.0);
			}
		}

		public double Dx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dx;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dx = value;
			}
		}

		public double Dy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return dy;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				dy = value;
			}
		}

		public double ScaleCos
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return scaleCos;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				scaleCos = value;
			}
		}

		public double ScaleSin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return scaleSin;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				scaleSin = value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public HelmertTransform()
		{
			parameters = new FourParameter();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CalculateTransParam(double[,] source, int group)
		{
			// The first group rows of source hold x, y, z of a source point in columns 0–2 and the
			// matching target point in columns 3–5. The z values are copied but never used in the
			// fit.
			double[,] array = new double[group, 3];
			double[,] array2 = new double[group, 3];
			for (int i = 0; i < group; i++)
			{
				array[i, 0] = source[i, 0];
				array[i, 1] = source[i, 1];
				array[i, 2] = source[i, 2];
				array2[i, 0] = source[i, 3];
				array2[i, 1] = source[i, 4];
				array2[i, 2] = source[i, 5];
			}
			// Each point adds two rows to the design matrix: [1, 0, x, −y] for the target x and
			// [0, 1, y, x] for the target y. These match the equations used in TransCoord.
			double[,] array3 = new double[array.GetLength(0) * 2, 4];
			for (int j = 0; j <= array3.GetLength(0) - 1; j++)
			{
				if (j % 2 == 0)
				{
					array3[j, 0] = 1.0;
					array3[j, 1] = 0.0;
					array3[j, 2] = array[j / 2, 0];
					array3[j, 3] = -array[j / 2, 1];
				}
				else if (j % 2 == 1)
				{
					array3[j, 0] = 0.0;
					array3[j, 1] = 1.0;
					array3[j, 2] = array[j / 2, 1];
					array3[j, 3] = array[j / 2, 0];
				}
			}
			// Target x and y alternate down column 0. The other three columns stay zero, and only
			// column 0 of the solution is read.
			double[,] array4 = new double[array2.GetLength(0) * 2, 4];
			for (int k = 0; k <= array4.GetLength(0) - 1; k++)
			{
				if (k % 2 == 0)
				{
					array4[k, 0] = array2[k / 2, 0];
				}
				else if (k % 2 == 1)
				{
					array4[k, 0] = array2[k / 2, 1];
				}
			}
			Matrix a = new Matrix(array3);
			Matrix b = new Matrix(array4);
			Matrix a2 = a.Transpose();
			// Solves the normal equations (AᵀA)⁻¹·Aᵀb. With four unknowns and two rows per point,
			// at least two distinct points are needed for AᵀA to have full rank.
			Matrix a3 = a2 * a;
			Matrix a4 = a3.Inverse();
			Matrix b2 = a2 * b;
			Matrix matrix = a4 * b2;
			Dx = matrix.Elements[0, 0];
			Dy = matrix.Elements[1, 0];
			ScaleCos = matrix.Elements[2, 0];
			ScaleSin = matrix.Elements[3, 0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TransCoord(double px, double py, double pz, out double qx, out double qy, out double qz)
		{
			// For example, with Dx 10, Dy 0, ScaleCos 1 and ScaleSin 0, the point (2, 3) maps to
			// (12, 3).
			qx = Dx + (ScaleCos * px - ScaleSin * py);
			qy = Dy + (ScaleSin * px + ScaleCos * py);
			qz = pz;
		}
	}
}
