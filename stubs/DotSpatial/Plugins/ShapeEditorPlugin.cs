// Stand-in for DotSpatial.Plugins.ShapeEditor: ShapeEditorPlugin, of which the project uses the
// vertex move tool: drag a vertex of a feature on the map to a new place.
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;

namespace DotSpatial.Plugins.ShapeEditor
{
    public class ShapeEditorPlugin : Extension
    {
        private MoveVertexFunction _moveVertex;

        /// <summary>
        /// Makes the vertex move tool the map's active function.
        /// </summary>
        public void MoveVertex()
        {
            IMap map = App?.Map;
            if (map == null) return;
            if (_moveVertex == null || _moveVertex.Map != map) _moveVertex = new MoveVertexFunction(map);
            map.ActivateMapFunction(_moveVertex);
        }

        /// <summary>
        /// Pressing the left button within a few pixels of a vertex of a visible feature picks it;
        /// dragging moves every vertex of that geometry at the same place (so a ring's closing
        /// point follows its first).
        /// </summary>
        private sealed class MoveVertexFunction : MapFunction
        {
            private const int PickPixels = 6;
            private Geometry _geometry;
            private Coordinate _vertex;

            public MoveVertexFunction(IMap map)
                : base(map)
            {
                Name = "MoveVertex";
                YieldStyle = YieldStyles.LeftButton;
            }

            protected override void OnMouseDown(GeoMouseArgs e)
            {
                _geometry = null;
                if (e.Button != MouseButtons.Left) return;
                foreach (var layer in Map.Layers.AllLayers().OfType<FeatureLayer>().Where(l => l.IsVisible))
                {
                    foreach (var feature in layer.DataSet.Features.Where(f => f?.Geometry != null))
                    {
                        foreach (Coordinate c in feature.Geometry.Coordinates)
                        {
                            var p = Map.ProjToPixel(c);
                            if (System.Math.Abs(p.X - e.X) <= PickPixels && System.Math.Abs(p.Y - e.Y) <= PickPixels)
                            {
                                _geometry = feature.Geometry;
                                _vertex = c.Copy();
                                return;
                            }
                        }
                    }
                }
            }

            protected override void OnMouseMove(GeoMouseArgs e)
            {
                if (_geometry == null) return;
                Coordinate to = e.GeographicLocation;
                _geometry.Apply(new VertexMover(_vertex, to));
                _vertex = to.Copy();
                Map.Invalidate();
            }

            protected override void OnMouseUp(GeoMouseArgs e)
            {
                _geometry = null;
            }
        }

        private sealed class VertexMover : ICoordinateSequenceFilter
        {
            private readonly Coordinate _from;
            private readonly Coordinate _to;

            public VertexMover(Coordinate from, Coordinate to)
            {
                _from = from;
                _to = to;
            }

            public bool Done => false;
            public bool GeometryChanged => true;

            public void Filter(CoordinateSequence seq, int i)
            {
                if (seq.GetX(i) == _from.X && seq.GetY(i) == _from.Y)
                {
                    seq.SetX(i, _to.X);
                    seq.SetY(i, _to.Y);
                }
            }
        }
    }
}
