namespace VeldaVia.Coord
{
    /// <summary>
    /// 七参数转换（布尔莎模型，小旋转角线性化），旋转角RX、RY、RZ为弧度，K为尺度差：
    /// X2 = DX + (1 + K)X1 + RZ·Y1 - RY·Z1，Y2 = DY + (1 + K)Y1 - RZ·X1 + RX·Z1，Z2 = DZ + (1 + K)Z1 + RY·X1 - RX·Y1
    /// </summary>
    internal class CoordTrans7Param : ICoordTrans
    {
        private SevenParameter parameters = new SevenParameter();

        public double DX { get; set; }

        public double DY { get; set; }

        public double DZ { get; set; }

        public double RX { get; set; }

        public double RY { get; set; }

        public double RZ { get; set; }

        public double K { get; set; }

        public CoordTransParamBase Param
        {
            get
            {
                // This copies the current properties into the cached object and returns that same
                // object. Later property changes overwrite what callers hold.
                parameters.Dx = DX;
                parameters.Dy = DY;
                parameters.Dz = DZ;
                parameters.Rx = RX;
                parameters.Ry = RY;
                parameters.Rz = RZ;
                parameters.K = K;
                return parameters;
            }
            set
            {
                // Values of any other parameter type are ignored. Unset components become 0.
                if (value is SevenParameter)
                {
                    // The caller's object is kept by reference, so the getter will later write
                    // into it.
                    parameters = value as SevenParameter;
                    DX = parameters.Dx ?? 0.0;
                    DY = parameters.Dy ?? 0.0;
                    DZ = parameters.Dz ?? 0.0;
                    RX = parameters.Rx ?? 0.0;
                    RY = parameters.Ry ?? 0.0;
                    RZ = parameters.Rz ?? 0.0;
                    K = parameters.K ?? 0.0;
                }
            }
        }

        /// <summary>
        /// 由同名点按最小二乘求七参数，每点三个方程，每行依次为原点X、Y、Z与目标点X、Y、Z
        /// </summary>
        public void CalculateTransParam(double[,] inputNum, int varNum)
        {
            // Each point gives three rows, so 3 points make a 9×7 system. Fewer than 3 points
            // leave AᵀA singular and the inverse cannot exist.
            double[,] a = new double[varNum * 3, 7];
            double[,] b = new double[varNum * 3, 1];
            for (int i = 0; i < varNum; i++)
            {
                double x = inputNum[i, 0], y = inputNum[i, 1], z = inputNum[i, 2];
                // 未知数次序：DX、DY、DZ、RX、RY、RZ、K
                a[3 * i, 0] = 1; a[3 * i, 4] = -z; a[3 * i, 5] = y; a[3 * i, 6] = x;
                a[3 * i + 1, 1] = 1; a[3 * i + 1, 3] = z; a[3 * i + 1, 5] = -x; a[3 * i + 1, 6] = y;
                a[3 * i + 2, 2] = 1; a[3 * i + 2, 3] = -y; a[3 * i + 2, 4] = x; a[3 * i + 2, 6] = z;
                // (1 + K)·X1 is split into X1 plus K·X1. X1 moves to the right-hand side, and K·X1
                // stays as column 6.
                b[3 * i, 0] = inputNum[i, 3] - x;
                b[3 * i + 1, 0] = inputNum[i, 4] - y;
                b[3 * i + 2, 0] = inputNum[i, 5] - z;
            }
            Matrix A = new Matrix(a);
            Matrix At = A.Transpose();
            // Least-squares solution from the normal equations: (AᵀA)⁻¹Aᵀb.
            Matrix result = (At * A).Inverse() * (At * new Matrix(b));
            DX = result.Elements[0, 0];
            DY = result.Elements[1, 0];
            DZ = result.Elements[2, 0];
            RX = result.Elements[3, 0];
            RY = result.Elements[4, 0];
            RZ = result.Elements[5, 0];
            K = result.Elements[6, 0];
        }

        public void TransCoord(double x1, double y1, double z1, out double x2, out double y2, out double z2)
        {
            // K is a scale difference. For example, K = 1e-6 adds 0.001 m to a coordinate of 1000
            // m.
            x2 = DX + (1 + K) * x1 + RZ * y1 - RY * z1;
            y2 = DY + (1 + K) * y1 - RZ * x1 + RX * z1;
            z2 = DZ + (1 + K) * z1 + RY * x1 - RX * y1;
        }
    }
}
