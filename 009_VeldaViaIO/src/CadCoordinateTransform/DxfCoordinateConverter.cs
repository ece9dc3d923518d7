/*
 * Reprojects the geometry of CAD drawing entities in place through a coordinate transformation
 * supplied at construction. ConvertEntity dispatches each entity by its runtime type to a per-type
 * routine, and that routine sends every stored position through one of the Transform helpers,
 * which all call TransCoord on the shared transformation. The constructor compares the source and
 * target coordinate system types once and sets two flags. When the conversion goes from projected
 * to geographic or back, sizes such as radii, text heights, widths and scale factors are
 * multiplied by a fixed factor instead of being reprojected. A hatch without a name comes back as
 * a new object, so callers must keep the returned entity.
 */
using VeldaVia.Coord;
using System.Collections.Generic;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;
using System.Runtime.CompilerServices;
namespace CadCoordinateTransform
{
    class DxfCoordinateConverter
    {
        /// <summary>
        /// Transformation set once by the constructor and used by every Transform helper; a null
        /// argument makes the constructor throw when it reads FromCoordinateSystem.
        /// </summary>
        CoordTrans coordTrans = null;
        /// <summary>
        /// At most one of this flag and sphereToPlane is true. When both are false, for example
        /// projected to projected, positions are still reprojected but no size is rescaled.
        /// </summary>
        bool planToSphere = false;
        bool sphereToPlane = false;
        /// <summary>
        /// The two scale factors are reciprocals (0.00001 × 100000 = 1), so a size taken one way
        /// and back returns to its value, for example a radius of 50 becomes 0.0005 and then 50
        /// again.
        /// </summary>
        double planToSphereScale = 0.00001;
        double sphereToPlaneScale = 100000;

        /// <summary>
        /// Derives the size-scaling direction from the two coordinate system types; only the
        /// projected-to-geographic and geographic-to-projected pairs set a flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DxfCoordinateConverter(CoordTrans tr)
        {
            // Both flags are reset before the comparison, so exactly the matching branch below
            // decides which one, if any, ends up true.
            planToSphere = false;
            sphereToPlane = false;

            coordTrans = tr;
            if (tr.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected
            && tr.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic)
                planToSphere = true;
            else if (tr.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic
                && tr.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected)
                sphereToPlane = true;
        }

        /// <summary>
        /// Returns the entity to use from now on: the same object for every type except an unnamed
        /// hatch, which ConvertHatch replaces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public WW.Cad.Model.Entities.DxfEntity ConvertEntity(WW.Cad.Model.Entities.DxfEntity entity)
        {
            // The first matching test wins and later ones are skipped, so a type derived from
            // another listed type has to be tested before its base. An entity of no listed type,
            // or null, falls through and is returned unchanged.
            if (entity is DxfPoint)
                ConvertPoint(entity as DxfPoint);
            else if (entity is DxfLine)
                ConvertLine(entity as DxfLine);
            else if (entity is DxfXLine)
                ConvertXLine(entity as DxfXLine);
            else if (entity is DxfRay)
                ConvertRay(entity as DxfRay);
            else if (entity is DxfMLine)
                ConvertMLine(entity as DxfMLine);
            else if (entity is DxfLeader)
                ConvertLeader(entity as DxfLeader);
            else if (entity is DxfArc)
                ConvertArc(entity as DxfArc);
            else if (entity is DxfCircle)
                ConvertCircle(entity as DxfCircle);
            else if (entity is DxfEllipse)
                ConvertEllipse(entity as DxfEllipse);
            else if (entity is DxfPolyline2D)
                ConvertPolyline2D(entity as DxfPolyline2D);
            else if (entity is DxfPolyline2DSpline)
                ConvertPolyline2DSpline(entity as DxfPolyline2DSpline);
            else if (entity is DxfPolyline3D)
                ConvertPolyline3D(entity as DxfPolyline3D);
            else if (entity is DxfPolyline3DSpline)
                ConvertPolyline3DSpline(entity as DxfPolyline3DSpline);
            else if (entity is DxfLwPolyline)
                ConvertLwPolyline(entity as DxfLwPolyline);
            else if (entity is DxfSolid)
                ConvertSolid(entity as DxfSolid);
            else if (entity is Dxf3DFace)
                Convert3DFace(entity as Dxf3DFace);
            else if (entity is DxfPolyfaceMesh)
                ConvertPolyfaceMesh(entity as DxfPolyfaceMesh);
            else if (entity is DxfPolygonMesh)
                ConvertPolygonMesh(entity as DxfPolygonMesh);
            else if (entity is DxfText)
                ConvertText(entity as DxfText);
            else if (entity is DxfMText)
                ConvertMText(entity as DxfMText);
            else if (entity is DxfSpline)
                ConvertSpline(entity as DxfSpline);
            else if (entity is DxfHatch)
               entity = ConvertHatch(entity as DxfHatch);
            else if (entity is DxfInsert)
                ConvertInsert(entity as DxfInsert);
            return entity;
        }

        /// <summary>
        /// Reprojects every boundary path of a hatch, then replaces a hatch whose name is blank
        /// with a new hatch that carries over the transformed paths and the properties listed
        /// below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DxfHatch ConvertHatch(DxfHatch a)
        {
            if (a.BoundaryPaths != null)
            {
                foreach (DxfHatch.BoundaryPath path in a.BoundaryPaths)
                {
                    // Polyline boundaries have their vertices changed in place; their bulge and
                    // width values are left as they are.
                    if (path.IsPolyline)
                    {
                        foreach (DxfHatch.BoundaryPath.Polyline.Vertex vertex in path.PolylineData.Vertices)
                            TransformHatchVertex(vertex);
                    }
                    else
                    {
                        // Edge-based boundaries mix line, ellipse, arc and spline edges; an edge
                        // of any other kind is left untouched.
                        if (path.Edges != null)
                        {
                            foreach (DxfHatch.BoundaryPath.Edge edge in path.Edges)
                            {
                                if (edge is DxfHatch.BoundaryPath.LineEdge)
                                {
                                    var line = edge as DxfHatch.BoundaryPath.LineEdge;
                                    line.Start = TransformPoint2D(line.Start);
                                    line.End = TransformPoint2D(line.End);
                                }
                                else if (edge is DxfHatch.BoundaryPath.EllipseEdge)
                                {
                                    var line = edge as DxfHatch.BoundaryPath.EllipseEdge;
                                    line.Center = TransformPoint2D(line.Center);
                                    // MajorAxisEndPoint is a vector relative to the center, so it
                                    // is only scaled rather than reprojected like a position.
                                    if (planToSphere)
                                        line.MajorAxisEndPoint *= planToSphereScale;
                                    else if (sphereToPlane)
                                        line.MajorAxisEndPoint *= sphereToPlaneScale;
                                }
                                else if (edge is DxfHatch.BoundaryPath.ArcEdge)
                                {
                                    var line = edge as DxfHatch.BoundaryPath.ArcEdge;
                                    line.Center = TransformPoint2D(line.Center);
                                    // The arc radius is a length and follows the same scale rule
                                    // as circle and arc entities.
                                    if (planToSphere)
                                        line.Radius *= planToSphereScale;
                                    else if (sphereToPlane)
                                        line.Radius *= sphereToPlaneScale;
                                }
                                else if (edge is DxfHatch.BoundaryPath.SplineEdge)
                                {
                                    var line = edge as DxfHatch.BoundaryPath.SplineEdge;
                                    // The transformed control points go into a separate list
                                    // first, so the control point collection is not modified while
                                    // the foreach is still enumerating it; it is then cleared and
                                    // refilled in the same order.
                                    List<Point2D> list = new List<Point2D>();
                                    foreach (Point2D p in line.ControlPoints)
                                    {
                                        list.Add(TransformPoint2D(p));
                                    }
                                    line.ControlPoints.Clear();
                                    line.ControlPoints.AddRange(list);
                                }
                            }
                        }
                    }
                }
            }
            // create anonymous hatch
            if (string.IsNullOrWhiteSpace(a.Name))
            {
                // Only the properties assigned here reach the new hatch; anything else set on the
                // original is not carried over. The boundary path items themselves are taken from
                // the original's collection.
                DxfHatch b = new DxfHatch();
                b.BoundaryPaths.AddRange(a.BoundaryPaths);
                b.Layer = a.Layer;
                b.Associative = a.Associative;
                b.Color = a.Color;
                b.DxfColor = a.DxfColor;
                b.ElevationPoint = a.ElevationPoint;
                b.ExtensionDictionary = a.ExtensionDictionary;
                b.FillColor = a.FillColor;
                b.HatchPatternAngle = a.HatchPatternAngle;
                b.HatchPatternType = a.HatchPatternType;
                b.HatchStyle = a.HatchStyle;
                b.IsDouble = a.IsDouble;
                b.LineType = a.LineType;
                b.LineTypeScale = a.LineTypeScale;
                b.LineWeight = a.LineWeight;
                b.PaperSpace = a.PaperSpace;
                b.PixelSize = a.PixelSize;
                b.Scale = a.Scale;
                b.Transparency = a.Transparency;
                b.Visible = a.Visible;
                b.ZAxis = a.ZAxis;
                a = b;
            }
            return a;
        }

        /// <summary>
        /// Rescales the block scale factor and attribute heights, then reprojects the insertion
        /// point and each attribute's alignment points.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DxfInsert ConvertInsert(DxfInsert a)
        {
            if (planToSphere)
            {
                // The scale factor is multiplied as a whole, so a factor of (1,1,1) becomes
                // (0.00001,0.00001,0.00001) when converting plan to sphere.
                a.ScaleFactor *= planToSphereScale;
                foreach (DxfAttribute att in a.Attributes)
                {
                    att.Height *= planToSphereScale;
                }
            }
            else if (sphereToPlane)
            {
                a.ScaleFactor *= sphereToPlaneScale;
                foreach (DxfAttribute att in a.Attributes)
                {
                    att.Height *= sphereToPlaneScale;
                }
            }

            // The stored InsertionPoint value is reprojected, because the translation column of
            // the block insertion grid also carries the scaled block base-point offset.
            Point3D pp = a.InsertionPoint;
            pp = TransformPoint(pp);
            a.InsertionPoint = pp;

            // Attribute alignment points are positions, so they go through TransformPoint
            // independently of the height scaling above. AlignmentPoint2 is only touched when it
            // has a value.
            foreach (DxfAttribute att in a.Attributes)
            {
                att.AlignmentPoint1 = TransformPoint(att.AlignmentPoint1);
                if (att.AlignmentPoint2.HasValue)
                {
                    att.AlignmentPoint2 = TransformPoint(att.AlignmentPoint2.Value);
                }
            }

            return a;
        }

        /// <summary>
        /// The corner points are copied into a snapshot list first, so each write to a.Points reads
        /// its input from the original values. The loop bound also comes from the snapshot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertSolid(DxfSolid a)
        {
            List<Point3D> points = new List<Point3D>(a.Points);
            for (int i = 0; i < points.Count; i++)
            {
                a.Points[i] = TransformPoint(points[i]);
            }
        }

        /// <summary>
        /// Same snapshot-then-write pattern as ConvertSolid, applied to the face's corner points.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Convert3DFace(Dxf3DFace a)
        {
            List<Point3D> points = new List<Point3D>(a.Points);
            for (int i = 0; i < points.Count; i++)
            {
                a.Points[i] = TransformPoint(points[i]);
            }
        }

        /// <summary>
        /// Each vertex goes through TransformVertex2D, which also rescales that vertex's own start
        /// and end widths. The polyline-wide default widths are handled separately below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolyline2D(DxfPolyline2D a)
        {
            for (int i = 0; i < a.Vertices.Count; i++)
            {
                a.Vertices[i] = TransformVertex2D(a.Vertices[i]);
            }
            // Default widths are rescaled in both directions.
            if (planToSphere)
            {
                a.DefaultStartWidth *= planToSphereScale;
                a.DefaultEndWidth *= planToSphereScale;
            }
            else if (sphereToPlane)
            {
                a.DefaultStartWidth *= sphereToPlaneScale;
                a.DefaultEndWidth *= sphereToPlaneScale;
            }
        }

        /// <summary>
        /// Unlike the 2D variant, 3D vertices carry no widths, so only X, Y and Z change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolyline3D(DxfPolyline3D a)
        {
            for (int i = 0; i < a.Vertices.Count; i++)
            {
                a.Vertices[i] = TransformVertex3D(a.Vertices[i]);
            }
        }

        /// <summary>
        /// Every vertex in the list is reprojected with its Z, whatever role it plays in the mesh.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolyfaceMesh(DxfPolyfaceMesh a)
        {
            for (int i = 0; i < a.Vertices.Count; i++)
            {
                a.Vertices[i] = TransformVertex3D(a.Vertices[i]);
            }
        }

        /// <summary>
        /// Walks the two-dimensional vertex array from its lower to its upper bound in each
        /// dimension, inclusive; a 3×4 array visits rows 0..2 and columns 0..3, 12 vertices in all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolygonMesh(DxfPolygonMesh a)
        {
            DxfVertex3D[,] vertices = a.Vertices;
            int upperRow = vertices.GetUpperBound(0);
            int upperColumn = vertices.GetUpperBound(1);

            for (int i = vertices.GetLowerBound(0); i <= upperRow; i++)
            {
                for (int j = vertices.GetLowerBound(1); j <= upperColumn; j++)
                {
                    // The transformed coordinates are copied back onto the vertex held in the
                    // array instead of assigning a new element into the array.
                    DxfVertex3D vertex = vertices[i, j];
                    DxfVertex3D transformed = TransformVertex3D(vertex);
                    vertex.X = transformed.X;
                    vertex.Y = transformed.Y;
                    vertex.Z = transformed.Z;
                }
            }
        }

        /// <summary>
        /// Control points and approximation points are both reprojected, so the stored curve and
        /// its sampled points stay consistent with each other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolyline2DSpline(DxfPolyline2DSpline a)
        {
            for (int i = 0; i < a.ControlPoints.Count; i++)
            {
                a.ControlPoints[i] = TransformVertex2D(a.ControlPoints[i]);
            }
            for (int i = 0; i < a.ApproximationPoints.Count; i++)
            {
                a.ApproximationPoints[i] = TransformVertex2D(a.ApproximationPoints[i]);
            }
            // As in the 2D polyline, default widths are rescaled in both directions.
            if (planToSphere)
            {
                a.DefaultStartWidth *= planToSphereScale;
                a.DefaultEndWidth *= planToSphereScale;
            }
            else if (sphereToPlane)
            {
                a.DefaultStartWidth *= sphereToPlaneScale;
                a.DefaultEndWidth *= sphereToPlaneScale;
            }
        }

        /// <summary>
        /// The 3D counterpart of ConvertPolyline2DSpline, with Z included and no widths involved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertPolyline3DSpline(DxfPolyline3DSpline a)
        {
            for (int i = 0; i < a.ControlPoints.Count; i++)
            {
                a.ControlPoints[i] = TransformVertex3D(a.ControlPoints[i]);
            }
            for (int i = 0; i < a.ApproximationPoints.Count; i++)
            {
                a.ApproximationPoints[i] = TransformVertex3D(a.ApproximationPoints[i]);
            }
        }

        /// <summary>
        /// Fit points and control points are null-checked independently, so a spline with only one
        /// of them set is still converted. Knots and weights are not changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertSpline(DxfSpline a)
        {
            if (a.FitPoints != null)
            {
                for (int i = 0; i < a.FitPoints.Count; i++)
                {
                    a.FitPoints[i] = TransformPoint(a.FitPoints[i]);
                }
            }
            if (a.ControlPoints != null)
            {
                for (int i = 0; i < a.ControlPoints.Count; i++)
                {
                    a.ControlPoints[i] = TransformPoint(a.ControlPoints[i]);
                }
            }
        }

        /// <summary>
        /// Reprojects the text anchor points and rescales the character height by the same rule as
        /// other sizes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertText(DxfText a)
        {
            a.AlignmentPoint1 = TransformPoint(a.AlignmentPoint1);
            if (a.AlignmentPoint2.HasValue)
            {
                a.AlignmentPoint2 = TransformPoint(a.AlignmentPoint2.Value);
            }
            if (planToSphere)
                a.Height *= planToSphereScale;
            else if (sphereToPlane)
                a.Height *= sphereToPlaneScale;
        }

        /// <summary>
        /// Only the insertion point is a position here; the height and the reference rectangle
        /// dimensions are lengths and are scaled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertMText(DxfMText a)
        {
            a.InsertionPoint = TransformPoint(a.InsertionPoint);
            // The reference rectangle height and width are scaled with the text height so that
            // the wrapping box keeps its proportion to the text.
            if (planToSphere)
            {
                a.Height *= planToSphereScale;
                a.ReferenceRectangleHeight *= planToSphereScale;
                a.ReferenceRectangleWidth *= planToSphereScale;
            }
            else if (sphereToPlane)
            {
                a.Height *= sphereToPlaneScale;
                a.ReferenceRectangleHeight *= sphereToPlaneScale;
                a.ReferenceRectangleWidth *= sphereToPlaneScale;
            }
        }

        /// <summary>
        /// Both end points are reprojected independently; the line between them stays straight even
        /// where the projection would curve it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLine(DxfLine a)
        {
            a.Start = TransformPoint(a.Start);
            a.End = TransformPoint(a.End);
        }

        /// <summary>
        /// Only each segment's position is reprojected; the segment's other values are left as they
        /// are.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertMLine(DxfMLine a)
        {
            foreach (DxfMLine.Segment s in a.Segments)
            {
                s.Position = TransformPoint(s.Position);
            }
        }

        /// <summary>
        /// The original start point is captured before StartPoint is overwritten, because the point
        /// one step ahead must be built from the untransformed values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertXLine(DxfXLine a)
        {
            Point3D start = a.StartPoint;
            a.StartPoint = TransformPoint(start);
            // The direction is taken from the reprojected start point to the reprojected point one
            // direction step ahead of it.
            a.Direction = TransformPoint(start + a.Direction) - a.StartPoint;
        }

        /// <summary>
        /// Same start-capture and differenced-direction method as ConvertXLine.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertRay(DxfRay a)
        {
            Point3D start = a.StartPoint;
            a.StartPoint = TransformPoint(start);
            a.Direction = TransformPoint(start + a.Direction) - a.StartPoint;
        }

        /// <summary>
        /// Uses the snapshot-then-write pattern over the leader's vertices; a null leader is
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLeader(DxfLeader a)
        {
            if (a != null)
            {
                List<Point3D> points = new List<Point3D>(a.Vertices);
                for (int i = 0; i < points.Count; i++)
                    a.Vertices[i] = TransformPoint(points[i]);
            }
        }

        /// <summary>
        /// Each vertex is reprojected and has its own widths rescaled in TransformLwVertex; the
        /// constant width below is a separate polyline-wide value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertLwPolyline(DxfLwPolyline a)
        {
            if (a != null)
            {
                foreach (DxfLwPolyline.Vertex v in a.Vertices)
                    TransformLwVertex(v);

                // Constant width is rescaled in both directions.
                if (planToSphere)
                    a.ConstantWidth *= planToSphereScale;
                else if (sphereToPlane)
                    a.ConstantWidth *= sphereToPlaneScale;
            }
        }

        /// <summary>
        /// A point entity only has a position, so nothing is rescaled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertPoint(DxfPoint a)
        {
            a.Position = TransformPoint(a.Position);
        }

        /// <summary>
        /// The center is reprojected while the radius is scaled by a fixed factor, so the circle
        /// stays round regardless of any local distortion of the projection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertCircle(DxfCircle a)
        {
            a.Center = TransformPoint(a.Center);
            if (planToSphere)
                a.Radius *= planToSphereScale;
            else if (sphereToPlane)
                a.Radius *= sphereToPlaneScale;
        }

        /// <summary>
        /// The major axis end point is relative to the center and is scaled, not reprojected; the
        /// minor-to-major ratio is not touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertEllipse(DxfEllipse a)
        {
            a.Center = TransformPoint(a.Center);
            if (planToSphere)
                a.MajorAxisEndPoint *= planToSphereScale;
            else if (sphereToPlane)
                a.MajorAxisEndPoint *= sphereToPlaneScale;
        }

        /// <summary>
        /// Arc start and end angles are left unchanged; only the center and the radius move.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertArc(DxfArc a)
        {
            a.Center = TransformPoint(a.Center);
            if (planToSphere)
                a.Radius *= planToSphereScale;
            else if (sphereToPlane)
                a.Radius *= sphereToPlaneScale;
        }

        /// <summary>
        /// Passes 0 as Z and discards the returned z, since a 2D vertex only stores X and Y.
        /// Returns the vertex with new coordinates and, when a flag is set, rescaled widths.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DxfVertex2D TransformVertex2D(DxfVertex2D p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, 0, out x, out y, out z);
            p.X = x;
            p.Y = y;
            // Vertex widths are rescaled here in both directions.
            if (planToSphere)
            {
                p.StartWidth *= planToSphereScale;
                p.EndWidth *= planToSphereScale;
            }
            else if (sphereToPlane)
            {
                p.StartWidth *= sphereToPlaneScale;
                p.EndWidth *= sphereToPlaneScale;
            }
            return p;
        }

        /// <summary>
        /// Full 3D reprojection of a vertex; no size values are touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private DxfVertex3D TransformVertex3D(DxfVertex3D p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, p.Z, out x, out y, out z);
            p.X = x;
            p.Y = y;
            p.Z = z;
            return p;
        }

        /// <summary>
        /// Changes the hatch polyline vertex in place with Z passed as 0; hatch vertices have no
        /// widths to scale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TransformHatchVertex(DxfHatch.BoundaryPath.Polyline.Vertex p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, 0, out x, out y, out z);
            p.X = x;
            p.Y = y;
        }

        /// <summary>
        /// The new coordinates are computed first and written after the widths are scaled; the
        /// widths do not depend on X or Y, so this order has no effect on the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TransformLwVertex(DxfLwPolyline.Vertex p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, 0, out x, out y, out z);
            if (planToSphere)
            {
                p.StartWidth *= planToSphereScale;
                p.EndWidth *= planToSphereScale;
            }
            else if (sphereToPlane)
            {
                p.StartWidth *= sphereToPlaneScale;
                p.EndWidth *= sphereToPlaneScale;
            }
            p.X = x;
            p.Y = y;
        }

        /// <summary>
        /// Treats the vector's components as if they were a position and reprojects them directly,
        /// unlike ConvertXLine and ConvertRay, which take the difference of two reprojected points.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Vector3D TransformVector(Vector3D dir)
        {
            double x, y, z;
            coordTrans.TransCoord(dir.X, dir.Y, dir.Z, out x, out y, out z);
            dir.X = x;
            dir.Y = y;
            dir.Z = z;
            return dir;
        }

        /// <summary>
        /// Every 3D position in the converter goes through here: the transformed X, Y and Z are
        /// written onto p and p is returned for the caller to store.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Point3D TransformPoint(Point3D p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, p.Z, out x, out y, out z);
            p.X = x;
            p.Y = y;
            p.Z = z;
            return p;
        }

        /// <summary>
        /// The 2D counterpart of TransformPoint, using Z = 0 and dropping the returned z; it is
        /// used for hatch edge geometry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Point2D TransformPoint2D(Point2D p)
        {
            double x, y, z;
            coordTrans.TransCoord(p.X, p.Y, 0, out x, out y, out z);
            p.X = x;
            p.Y = y;
            return p;
        }
    }
}
