// Stand-in for WW.Cad.Model.Entities of the WW.Cad CAD library (not served): the entity kinds the project
// names, as plain data with the members it calls. Only points, lightweight polylines and texts (the kinds
// the project makes) are read, written, cloned deeply and drawn; the other kinds are kept as given.
using System;
using System.Collections;
using System.Collections.Generic;
using WW.Cad.Model.Tables;
using WW.Collections.Generic;
using WW.Math;
using WW.Math.Geometry;

namespace WW.Cad.Model.Entities
{
    public abstract class DxfEntity
    {
        public DxfLayer Layer { get; set; }

        public ulong Handle { get; set; }

        /// <summary>The DXF name of the kind, e.g. POINT, LWPOLYLINE, TEXT.</summary>
        public virtual string EntityType
        {
            get { return GetType().Name.Substring(3).ToUpperInvariant(); }
        }

        public List<DxfExtendedData> ExtendedDataCollection { get; private set; } = new List<DxfExtendedData>();

        public Color Color { get; set; }

        /// <summary>Not interpreted here; kept so that it can be copied.</summary>
        public object DxfColor { get; set; }

        /// <summary>Not interpreted here; kept so that it can be copied.</summary>
        public object ExtensionDictionary { get; set; }

        public DxfLineType LineType { get; set; }

        public double LineTypeScale { get; set; } = 1;

        public short LineWeight { get; set; }

        public bool PaperSpace { get; set; }

        public int Transparency { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// A copy whose lists are its own; layer, style and application ids stay shared until the
        /// context's ResolveReferences.
        /// </summary>
        public object Clone(CloneContext cloneContext)
        {
            DxfEntity clone = (DxfEntity)MemberwiseClone();
            clone.ExtendedDataCollection = new List<DxfExtendedData>();
            foreach (DxfExtendedData data in ExtendedDataCollection)
            {
                DxfExtendedData copy = new DxfExtendedData(data.AppId);
                copy.Values.AddRange(data.Values);
                clone.ExtendedDataCollection.Add(copy);
            }
            clone.CopyLists();
            cloneContext.Register(clone);
            return clone;
        }

        /// <summary>Replaces the clone's mutable lists by copies.</summary>
        protected virtual void CopyLists()
        {
        }
    }

    public class DxfPoint : DxfEntity
    {
        public DxfPoint(double x, double y) : this(x, y, 0) { }

        public DxfPoint(double x, double y, double z)
        {
            Position = new Point3D(x, y, z);
        }

        public Point3D Position { get; set; }
    }

    public class DxfLine : DxfEntity
    {
        public DxfLine(Point2D start, Point2D end) : this(new Point3D(start.X, start.Y, 0), new Point3D(end.X, end.Y, 0)) { }

        public DxfLine(Point3D start, Point3D end)
        {
            Start = start;
            End = end;
        }

        public Point3D Start { get; set; }

        public Point3D End { get; set; }
    }

    public class DxfXLine : DxfEntity
    {
        public Point3D StartPoint { get; set; }

        public Vector3D Direction { get; set; }
    }

    public class DxfRay : DxfEntity
    {
        public Point3D StartPoint { get; set; }

        public Vector3D Direction { get; set; }
    }

    public class DxfMLine : DxfEntity
    {
        public List<Segment> Segments { get; } = new List<Segment>();

        public bool Closed { get; set; }

        public class Segment
        {
            public Point3D Position { get; set; }
        }
    }

    public class DxfLeader : DxfEntity
    {
        public IList<Point3D> Vertices { get; } = new List<Point3D>();
    }

    public class DxfCircle : DxfEntity
    {
        public Point3D Center { get; set; }

        public double Radius { get; set; }
    }

    /// <summary>Angles in radians, counter-clockwise from StartAngle to EndAngle.</summary>
    public class DxfArc : DxfEntity
    {
        public DxfArc(Point3D center, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3D Center { get; set; }

        public double Radius { get; set; }

        public double StartAngle { get; set; }

        public double EndAngle { get; set; }
    }

    /// <summary>The major axis end point is relative to the centre; parameters run 0 to 2pi by default.</summary>
    public class DxfEllipse : DxfEntity
    {
        public DxfEllipse(Point3D center, Vector3D majorAxisEndPoint, double minorToMajorRatio)
        {
            Center = center;
            MajorAxisEndPoint = majorAxisEndPoint;
            MinorToMajorRatio = minorToMajorRatio;
        }

        public Point3D Center { get; set; }

        public Vector3D MajorAxisEndPoint { get; set; }

        public double MinorToMajorRatio { get; set; }

        public double StartParameter { get; set; }

        public double EndParameter { get; set; } = 2 * System.Math.PI;

        /// <summary>Centre + major * cos(t) + minor * sin(t), the minor axis a quarter turn from the major one.</summary>
        public Point3D GetPoint(double parameter)
        {
            Vector3D a = MajorAxisEndPoint;
            double c = System.Math.Cos(parameter), s = System.Math.Sin(parameter) * MinorToMajorRatio;
            return new Point3D(Center.X + a.X * c - a.Y * s, Center.Y + a.Y * c + a.X * s, Center.Z + a.Z * c);
        }
    }

    public class DxfVertex2D
    {
        public DxfVertex2D() { }

        public DxfVertex2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Bulge { get; set; }

        public double StartWidth { get; set; }

        public double EndWidth { get; set; }
    }

    public class DxfVertex3D
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }

    public class DxfPolyline2D : DxfEntity
    {
        public List<DxfVertex2D> Vertices { get; } = new List<DxfVertex2D>();

        public bool Closed { get; set; }

        public double DefaultStartWidth { get; set; }

        public double DefaultEndWidth { get; set; }
    }

    public class DxfPolyline2DSpline : DxfEntity
    {
        public List<DxfVertex2D> ControlPoints { get; } = new List<DxfVertex2D>();

        public List<DxfVertex2D> ApproximationPoints { get; } = new List<DxfVertex2D>();

        public bool Closed { get; set; }

        public double DefaultStartWidth { get; set; }

        public double DefaultEndWidth { get; set; }
    }

    public class DxfPolyline3D : DxfEntity
    {
        public List<DxfVertex3D> Vertices { get; } = new List<DxfVertex3D>();

        public bool Closed { get; set; }
    }

    public class DxfPolyline3DSpline : DxfEntity
    {
        public List<DxfVertex3D> ControlPoints { get; } = new List<DxfVertex3D>();

        public List<DxfVertex3D> ApproximationPoints { get; } = new List<DxfVertex3D>();

        public bool Closed { get; set; }
    }

    public class DxfPolyfaceMesh : DxfEntity
    {
        public List<DxfVertex3D> Vertices { get; } = new List<DxfVertex3D>();
    }

    public class DxfPolygonMesh : DxfEntity
    {
        public DxfVertex3D[,] Vertices { get; } = new DxfVertex3D[0, 0];
    }

    public class DxfSolid : DxfEntity
    {
        public IList<Point3D> Points { get; } = new List<Point3D>();
    }

    public class Dxf3DFace : DxfEntity
    {
        public IList<Point3D> Points { get; } = new List<Point3D>();
    }

    /// <summary>A planar polyline at one elevation; each vertex's bulge curves the segment that starts at it.</summary>
    public class DxfLwPolyline : DxfEntity
    {
        public VertexCollection Vertices { get; private set; } = new VertexCollection();

        public bool Closed { get; set; }

        public double Elevation { get; set; }

        public double ConstantWidth { get; set; }

        /// <summary>The vertices, which control the shape.</summary>
        public IList InteractionControlPoints
        {
            get { return Vertices; }
        }

        /// <summary>
        /// One line or arc per segment, in vertex order (segment i starts at vertex i; a closed polyline
        /// ends with the segment back to vertex 0). An arc's StartAngle is at vertex i and its EndAngle at
        /// vertex i + 1, whatever the bulge's sign.
        /// </summary>
        public IList<DxfEntity> ExplodeIntoLinesAndArcs()
        {
            List<DxfEntity> parts = new List<DxfEntity>();
            int count = Closed ? Vertices.Count : Vertices.Count - 1;
            for (int i = 0; i < count; i++)
            {
                Vertex a = Vertices[i], b = Vertices[(i + 1) % Vertices.Count];
                DxfEntity part;
                if (a.Bulge == 0)
                {
                    part = new DxfLine(new Point3D(a.X, a.Y, Elevation), new Point3D(b.X, b.Y, Elevation));
                }
                else
                {
                    BulgeArc arc = new BulgeArc(new Point2D(a.X, a.Y), new Point2D(b.X, b.Y), a.Bulge);
                    part = new DxfArc(new Point3D(arc.Center.X, arc.Center.Y, Elevation), arc.Radius, arc.StartAngle, arc.EndAngle);
                }
                part.Layer = Layer;
                part.Color = Color;
                parts.Add(part);
            }
            return parts;
        }

        protected override void CopyLists()
        {
            VertexCollection copy = new VertexCollection();
            foreach (Vertex v in Vertices)
                copy.Add(new Vertex(new Point2D(v.X, v.Y), v.Bulge) { StartWidth = v.StartWidth, EndWidth = v.EndWidth });
            Vertices = copy;
        }

        public class Vertex
        {
            public Vertex(Point2D position, double bulge)
            {
                X = position.X;
                Y = position.Y;
                Bulge = bulge;
            }

            public double X { get; set; }

            public double Y { get; set; }

            public double Bulge { get; set; }

            public double StartWidth { get; set; }

            public double EndWidth { get; set; }
        }

        public class VertexCollection : List<Vertex>
        {
            public void Add(double x, double y)
            {
                Add(new Vertex(new Point2D(x, y), 0));
            }
        }
    }

    /// <summary>One line of text; AlignmentPoint1 is where it stands, AlignmentPoint2 is set only for aligned texts.</summary>
    public class DxfText : DxfEntity
    {
        public DxfText() { }

        public DxfText(string text, Point3D position) : this(text, position, 1) { }

        public DxfText(string text, Point3D position, double height)
        {
            Text = text;
            AlignmentPoint1 = position;
            Height = height;
        }

        public string Text { get; set; }

        public Point3D AlignmentPoint1 { get; set; }

        public Point3D? AlignmentPoint2 { get; set; }

        public double Height { get; set; }

        public DxfTextStyle Style { get; set; }
    }

    public class DxfAttribute : DxfText
    {
    }

    public class DxfAttributeDefinition : DxfText
    {
    }

    public class DxfMText : DxfEntity
    {
        public string Text { get; set; }

        public Point3D InsertionPoint { get; set; }

        public double Height { get; set; }

        public double ReferenceRectangleHeight { get; set; }

        public double ReferenceRectangleWidth { get; set; }
    }

    public class DxfSpline : DxfEntity
    {
        public int Degree { get; set; }

        public List<Point3D> ControlPoints { get; } = new List<Point3D>();

        public List<Point3D> FitPoints { get; } = new List<Point3D>();

        public Vector3D StartTangent { get; set; }

        public Vector3D EndTangent { get; set; }

        public List<double> Knots { get; } = new List<double>();

        public List<double> Weights { get; } = new List<double>();

        public bool IsPeriodic { get; set; }

        public bool Rational { get; set; }

        public bool Closed { get; set; }
    }

    /// <summary>A block placed at a point, scaled and turned (radians), with its attribute values.</summary>
    public class DxfInsert : DxfEntity
    {
        public DxfBlock Block { get; set; }

        public Point3D InsertionPoint { get; set; }

        public Vector3D ScaleFactor { get; set; } = new Vector3D(1, 1, 1);

        public double Rotation { get; set; }

        public List<DxfAttribute> Attributes { get; } = new List<DxfAttribute>();

        /// <summary>The block-to-drawing transform of each placement; a single insert has one.</summary>
        public Matrix4D[,] BlockInsertionTransformations
        {
            get
            {
                Matrix4D m = Matrix4D.Multiply(Matrix4D.RotationZ(Rotation), Matrix4D.Scaling(ScaleFactor.X, ScaleFactor.Y, ScaleFactor.Z));
                m = Matrix4D.Multiply(Matrix4D.Translation(InsertionPoint.X, InsertionPoint.Y, InsertionPoint.Z), m);
                return new Matrix4D[,] { { m } };
            }
        }
    }

    public enum HatchPatternType
    {
        UserDefined,
        Predefined,
        Custom
    }

    public enum HatchStyle
    {
        Normal,
        Outermost,
        Ignore
    }

    public class DxfHatch : DxfEntity
    {
        /// <summary>The pattern's name; empty for an anonymous hatch.</summary>
        public string Name { get; set; }

        public List<BoundaryPath> BoundaryPaths { get; } = new List<BoundaryPath>();

        public bool Associative { get; set; }

        public Point3D ElevationPoint { get; set; }

        public Color FillColor { get; set; }

        public double HatchPatternAngle { get; set; }

        public HatchPatternType HatchPatternType { get; set; }

        public HatchStyle HatchStyle { get; set; }

        public bool IsDouble { get; set; }

        public double PixelSize { get; set; }

        public double Scale { get; set; } = 1;

        public Vector3D ZAxis { get; set; } = new Vector3D(0, 0, 1);

        /// <summary>One loop: a polyline, or edges, and for associative hatches the entities it follows.</summary>
        public class BoundaryPath
        {
            public bool IsExternal { get; set; }

            public bool IsOutermost { get; set; }

            public bool IsPolyline { get; set; }

            public Polyline PolylineData { get; set; }

            public List<Edge> Edges { get; } = new List<Edge>();

            public ActiveList<DxfEntity> BoundaryObjects { get; } = new ActiveList<DxfEntity>();

            public class Polyline
            {
                public List<Vertex> Vertices { get; } = new List<Vertex>();

                public class Vertex
                {
                    public double X { get; set; }

                    public double Y { get; set; }

                    public double Bulge { get; set; }
                }
            }

            public abstract class Edge
            {
            }

            public class LineEdge : Edge
            {
                public Point2D Start { get; set; }

                public Point2D End { get; set; }
            }

            public class ArcEdge : Edge
            {
                public Point2D Center { get; set; }

                public double Radius { get; set; }

                public double StartAngle { get; set; }

                public double EndAngle { get; set; }

                public bool CounterClockWise { get; set; }
            }

            public class EllipseEdge : Edge
            {
                public Point2D Center { get; set; }

                public Vector2D MajorAxisEndPoint { get; set; }

                public double MinorToMajorRatio { get; set; }

                public double StartAngle { get; set; }

                public double EndAngle { get; set; }

                public bool CounterClockWise { get; set; }
            }

            public class SplineEdge : Edge
            {
                public int Degree { get; set; }

                public List<Point2D> ControlPoints { get; } = new List<Point2D>();

                public FitData FitPointData { get; set; }

                public List<double> Knots { get; } = new List<double>();

                public List<double> Weights { get; } = new List<double>();

                public bool Periodic { get; set; }

                public bool Rational { get; set; }

                public class FitData
                {
                    public List<Point2D> FitPoints { get; } = new List<Point2D>();

                    public Vector2D StartTangent { get; set; }

                    public Vector2D EndTangent { get; set; }
                }
            }
        }
    }
}
