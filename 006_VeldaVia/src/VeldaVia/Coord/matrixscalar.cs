/*
 * Gives scalar-first overloads that forward to the matrix-first versions, and turns division into
 * multiplication by a reciprocal.
 */
namespace VeldaVia.Coord
{
    internal static partial class MatrixScalar
    {
        internal static double[,] AddScalar(double Scalar, double[,] Mat)
        {
            return AddScalar(Mat, Scalar);
        }

        internal static double[,] MultiplyScalar(double Scalar, double[,] Mat)
        {
            return MultiplyScalar(Mat, Scalar);
        }

        internal static double[,] DivideScalar(double[,] Mat, double Scalar)
        {
            // With Scalar 0, 1.0 / 0 is Infinity in double arithmetic, so no exception is raised.
            return MultiplyScalar(Mat, 1.0 / Scalar);
        }

        internal static double[,] DivideScalar(double Scalar, double[,] InverseMat)
        {
            // InverseMat is multiplied, not divided into, so it is used as given.
            return MultiplyScalar(Scalar, InverseMat);
        }
    }
}
