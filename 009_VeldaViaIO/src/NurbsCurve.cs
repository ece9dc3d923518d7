using System.Collections.Generic;
using NetTopologySuite.Geometries;

namespace VeldaVia.IO
{
    /// <summary>
    /// NURBS 曲线的控制点：坐标和权重（权重不大于 0 时按 1 计）
    /// </summary>
    public class NurbsVertex
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Weight { get; set; }

        public NurbsVertex(double x, double y, double weight)
        {
            X = x;
            Y = y;
            Weight = weight;
        }
    }

    /// <summary>
    /// NURBS 曲线：给定阶数（次数加一）的均匀夹持节点曲线，按参数等分离散为折线
    /// </summary>
    public class NurbsCurve
    {
        /// <summary>
        /// Kept by reference. Adding or removing vertices later does not resize the knots built
        /// below.
        /// </summary>
        private readonly List<NurbsVertex> _vertexes;
        private readonly int _order;
        private readonly double[] _knots;

        public NurbsCurve(List<NurbsVertex> vertexes, int order)
        {
            _vertexes = vertexes;
            _order = order;
            int n = vertexes.Count;
            // The vertex count must be at least the order, or PointAt reads past the vertex list.
            _knots = new double[n + order];
            for (int i = 0; i < _knots.Length; i++)
                _knots[i] = i < order ? 0 : i >= n ? 1 : (double)(i - order + 1) / (n - order + 1);
        }

        /// <summary>
        /// 曲线上参数等分的 count 个点（首末点为曲线端点）
        /// </summary>
        public List<Coordinate> PolygonalVertexes(int count)
        {
            var result = new List<Coordinate>();
            if (_vertexes.Count == 0 || _order < 1)
                return result;
            // Fewer than two points is raised to two, so both curve ends are always included.
            if (count < 2)
                count = 2;
            for (int i = 0; i < count; i++)
                result.Add(PointAt((double)i / (count - 1)));
            return result;
        }

        // de Boor's algorithm on the weighted (homogeneous) control points.
        private Coordinate PointAt(double t)
        {
            int p = _order - 1;
            int n = _vertexes.Count;
            int span = p;
            // Finds the knot span holding t. The cap at n - 1 makes t = 1 use the last span
            // instead of running past it.
            while (span < n - 1 && _knots[span + 1] <= t)
                span++;
            var x = new double[p + 1];
            var y = new double[p + 1];
            var w = new double[p + 1];
            for (int j = 0; j <= p; j++)
            {
                NurbsVertex v = _vertexes[span - p + j];
                double weight = v.Weight > 0 ? v.Weight : 1;
                // Points are premultiplied by their weight so the rational curve blends like a
                // polynomial one. The division by w[p] undoes it.
                x[j] = v.X * weight;
                y[j] = v.Y * weight;
                w[j] = weight;
            }
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    int i = span - p + j;
                    double denominator = _knots[i + p - r + 1] - _knots[i];
                    // A zero-length knot interval gives alpha 0 instead of a division by zero.
                    double alpha = denominator == 0 ? 0 : (t - _knots[i]) / denominator;
                    x[j] = (1 - alpha) * x[j - 1] + alpha * x[j];
                    y[j] = (1 - alpha) * y[j - 1] + alpha * y[j];
                    w[j] = (1 - alpha) * w[j - 1] + alpha * w[j];
                }
            }
            return new Coordinate(x[p] / w[p], y[p] / w[p]);
        }
    }
}
