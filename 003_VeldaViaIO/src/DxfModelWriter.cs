/*
 * Reprojects CAD entities one at a time. SetEntity(DxfEntity) tests the runtime type and hands the
 * entity to a type-specific overload. That overload passes each stored position through the
 * CoordTrans given to the constructor. When the conversion runs between a projected and a
 * geographic system, it also multiplies sizes such as radii, text heights, widths and scale
 * factors by a fixed factor. All point conversion goes through ConvertPoint, ConvertDxfVertex2D/3D
 * and ConvertVertex, which call TransCoord. Entities are changed in place, except a hatch with a
 * blank or whitespace name, which is rebuilt, so callers must keep the entity that SetEntity
 * returns.
 */
using System.Collections.Generic;
using WW.Cad.Base;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;
using VeldaVia.Coord;

namespace VeldaVia.IO
{
    /// <summary>
    /// Holds one coordinate transformation and applies it to every geometric value of an entity, so
    /// one instance can be reused for every entity of a model converted with the same pair of
    /// coordinate systems.
    /// </summary>
    class DxfModelWriter
    {
        /// <summary>
        /// Shared by every conversion helper; each stored position of an entity goes through its
        /// TransCoord.
        /// </summary>
        CoordTrans _coordTrans;
        /// <summary>
        /// Set only for a projected source with a geographic target; it is never true together with
        /// _isGeoToProj.
        /// </summary>
        bool _isProjToGeo = false;
        /// <summary>
        /// Set only for a geographic source with a projected target; when both flags are false,
        /// coordinates are still transformed but no size is scaled.
        /// </summary>
        bool _isGeoToProj = false;
        /// <summary>
        /// The two factors are reciprocals (1e-5 and 1e5), so scaling one way and then back gives
        /// the original size: a radius of 250 becomes 0.0025, and 0.0025 becomes 250 again.
        /// </summary>
        double projToGeoScale = 0.00001;
        double geoToProjScale = 100000.0;
        public DxfModelWriter(CoordTrans coordTrans)
        {
            // The constructor reads FromCoordinateSystem and ToCoordinateSystem at once, so both
            // must be set on coordTrans before it is passed in.
            _coordTrans = coordTrans;
            // Pairs of the same kind (projected to projected, geographic to geographic) match
            // neither branch and leave both flags false.
            if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic)
            {
                _isProjToGeo = true;
            }
            else if (coordTrans.FromCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Geographic && coordTrans.ToCoordinateSystem.CoordinateSystemType == CoordinateSystemType.Projected)
            {
                _isGeoToProj = true;
            }
        }
        /// <summary>
        /// Returns the same object for every handled type except a hatch, whose overload may return
        /// a new instance. Types not listed, and a null entity (for which every 'is' test is
        /// false), are returned unchanged.
        /// </summary>
        public DxfEntity SetEntity(DxfEntity entity)
        {
            // The tests run in order and the first match wins, so a listed type that derives from
            // another listed type has to be tested before its base.
            if (entity is DxfPoint)
                SetEntity(entity as DxfPoint);
            else if (entity is DxfLine)
                SetEntity(entity as DxfLine);
            else if (entity is DxfXLine)
                SetEntity(entity as DxfXLine);
            else if (entity is DxfRay)
                SetEntity(entity as DxfRay);
            else if (entity is DxfMLine)
                SetEntity(entity as DxfMLine);
            else if (entity is DxfLeader)
                SetEntity(entity as DxfLeader);
            else if (entity is DxfArc)
                SetEntity(entity as DxfArc);
            else if (entity is DxfCircle)
                SetEntity(entity as DxfCircle);
            else if (entity is DxfEllipse)
                SetEntity(entity as DxfEllipse);
            else if (entity is DxfPolyline2D)
                SetEntity(entity as DxfPolyline2D);
            else if (entity is DxfPolyline2DSpline)
                SetEntity(entity as DxfPolyline2DSpline);
            else if (entity is DxfPolyline3D)
                SetEntity(entity as DxfPolyline3D);
            else if (entity is DxfPolyline3DSpline)
                SetEntity(entity as DxfPolyline3DSpline);
            else if (entity is DxfLwPolyline)
                SetEntity(entity as DxfLwPolyline);
            else if (entity is DxfSolid)
                SetEntity(entity as DxfSolid);
            else if (entity is Dxf3DFace)
                SetEntity(entity as Dxf3DFace);
            else if (entity is DxfPolyfaceMesh)
                SetEntity(entity as DxfPolyfaceMesh);
            else if (entity is DxfPolygonMesh)
                SetEntity(entity as DxfPolygonMesh);
            else if (entity is DxfText)
                SetEntity(entity as DxfText);
            else if (entity is DxfMText)
                SetEntity(entity as DxfMText);
            else if (entity is DxfSpline)
                SetEntity(entity as DxfSpline);
            else if (entity is DxfHatch)
                entity = SetEntity(entity as DxfHatch);
            else if (entity is DxfInsert)
                SetEntity(entity as DxfInsert);
            return entity;
        }
        /// <summary>
        /// Converts boundary geometry in place and then, for a blank name, builds a fresh hatch
        /// carrying the converted boundary paths and a copy of the listed properties.
        /// </summary>
        DxfHatch SetEntity(DxfHatch entity)
        {
            if (entity.BoundaryPaths != null)
            {
                foreach (DxfHatch.BoundaryPath bdPath in entity.BoundaryPaths)
                {
                    // Polyline paths keep their vertices in PolylineData; other paths are lists of
                    // edges, each handled by its edge type.
                    if (bdPath.IsPolyline)
                    {
                        foreach (DxfHatch.BoundaryPath.Polyline.Vertex pt in bdPath.PolylineData.Vertices)
                        {
                            // Hatch polyline vertices have only X and Y; ConvertVertex feeds Z as
                            // 0 and does not keep the returned z.
                            ConvertVertex(pt);
                        }
                    }
                    else
                    {
                        if (bdPath.Edges != null)
                        {
                            foreach (DxfHatch.BoundaryPath.Edge edge in bdPath.Edges)
                            {
                                // Only line, ellipse, arc and spline edges are converted; any
                                // other edge type is left as it is.
                                if (edge is DxfHatch.BoundaryPath.LineEdge)
                                {
                                    DxfHatch.BoundaryPath.LineEdge lineEdge = (DxfHatch.BoundaryPath.LineEdge)edge;
                                    lineEdge.Start = ConvertPoint(lineEdge.Start);
                                    lineEdge.End = ConvertPoint(lineEdge.End);
                                }
                                else if (edge is DxfHatch.BoundaryPath.EllipseEdge)
                                {
                                    DxfHatch.BoundaryPath.EllipseEdge ellipseEdge = (DxfHatch.BoundaryPath.EllipseEdge)edge;
                                    ellipseEdge.Center = ConvertPoint(ellipseEdge.Center);
                                    // In DXF the major-axis end point is stored relative to the
                                    // center, so it is scaled like a length instead of being
                                    // passed through the transform.
                                    if (_isProjToGeo)
                                        ellipseEdge.MajorAxisEndPoint *= projToGeoScale;
                                    else if (_isGeoToProj)
                                        ellipseEdge.MajorAxisEndPoint *= geoToProjScale;
                                }
                                else if (edge is DxfHatch.BoundaryPath.ArcEdge)
                                {
                                    DxfHatch.BoundaryPath.ArcEdge arcEdge = (DxfHatch.BoundaryPath.ArcEdge)edge;
                                    arcEdge.Center = ConvertPoint(arcEdge.Center);
                                    if (_isProjToGeo)
                                        arcEdge.Radius *= projToGeoScale;
                                    else if (_isGeoToProj)
                                        arcEdge.Radius *= geoToProjScale;
                                }
                                else if (edge is DxfHatch.BoundaryPath.SplineEdge)
                                {
                                    DxfHatch.BoundaryPath.SplineEdge splEdge = (DxfHatch.BoundaryPath.SplineEdge)edge;
                                    // Converted points are collected first, because ControlPoints
                                    // is being enumerated and cannot change until the loop ends;
                                    // it is then cleared and refilled in the same order.
                                    List<Point2D> pts = new List<Point2D>();
                                    foreach (Point2D pt in splEdge.ControlPoints)
                                        pts.Add(ConvertPoint(pt));
                                    splEdge.ControlPoints.Clear();
                                    splEdge.ControlPoints.AddRange(pts);
                                }
                            }
                        }
                    }
                }
            }
            // The replacement hatch gets the same BoundaryPaths objects, already converted above,
            // and only the properties assigned below; anything else on the old entity is not
            // carried over.
            if (string.IsNullOrWhiteSpace(entity.Name))
            {
                var newEntity = new DxfHatch();
                newEntity.BoundaryPaths.AddRange(entity.BoundaryPaths);
                newEntity.Layer = entity.Layer;
                newEntity.Associative = entity.Associative;
                newEntity.Color = entity.Color;
                newEntity.DxfColor = entity.DxfColor;
                newEntity.ElevationPoint = entity.ElevationPoint;
                newEntity.ExtensionDictionary = entity.ExtensionDictionary;
                newEntity.FillColor = entity.FillColor;
                newEntity.HatchPatternAngle = entity.HatchPatternAngle;
                newEntity.HatchPatternType = entity.HatchPatternType;
                newEntity.HatchStyle = entity.HatchStyle;
                newEntity.IsDouble = entity.IsDouble;
                newEntity.LineType = entity.LineType;
                newEntity.LineTypeScale = entity.LineTypeScale;
                newEntity.LineWeight = entity.LineWeight;
                newEntity.PaperSpace = entity.PaperSpace;
                newEntity.PixelSize = entity.PixelSize;
                newEntity.Scale = entity.Scale;
                newEntity.Transparency = entity.Transparency;
                newEntity.Visible = entity.Visible;
                newEntity.ZAxis = entity.ZAxis;
                entity = newEntity;
            }
            // Returns either the original hatch or its replacement; SetEntity(DxfEntity) hands
            // this result back to its caller.
            return entity;
        }
        /// <summary>
        /// Scales the block scale factor and attribute heights by the size factor, then transforms
        /// the insertion point and each attribute's alignment points.
        /// </summary>
        DxfInsert SetEntity(DxfInsert entity)
        {
            if (_isProjToGeo)
            {
                // ScaleFactor is multiplied as a whole, so each of its components is scaled by the
                // same factor.
                entity.ScaleFactor *= projToGeoScale;
                foreach (DxfAttribute att in entity.Attributes)
                {
                    att.Height *= projToGeoScale;
                }

            }
            else if (_isGeoToProj)
            {
                entity.ScaleFactor *= geoToProjScale;
                foreach (DxfAttribute att in entity.Attributes)
                {
                    att.Height *= geoToProjScale;
                }
            }
            // The stored InsertionPoint is converted, because the translation column of the block
            // insertion matrix also carries the scaled block base-point offset.
            Point3D inserPoint = entity.InsertionPoint;
            // ConvertPoint returns the converted value, which has to be written back to
            // InsertionPoint.
            inserPoint = ConvertPoint(inserPoint);
            entity.InsertionPoint = inserPoint;
            foreach (DxfAttribute att in entity.Attributes)
            {
                att.AlignmentPoint1 = ConvertPoint(att.AlignmentPoint1);
                // AlignmentPoint2 is optional; it is converted only when present, and a missing
                // value stays null.
                if (att.AlignmentPoint2.HasValue)
                {
                    att.AlignmentPoint2 = new Point3D?(ConvertPoint(att.AlignmentPoint2.Value));
                }
            }
            return entity;
        }
        void SetEntity(DxfSolid entity)
        {
            // Each corner is replaced in the entity's own point list, so the entity keeps the
            // converted corners.
            IList<Point3D> points = entity.Points;
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = ConvertPoint(points[i]);
            }
        }
        void SetEntity(Dxf3DFace entity)
        {
            IList<Point3D> points = entity.Points;
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = ConvertPoint(points[i]);
            }
        }
        void SetEntity(DxfPolyline2D entity)
        {
            for (int i = 0; i < entity.Vertices.Count; i++)
            {
                // ConvertDxfVertex2D also scales each vertex's start and end widths, so per-vertex
                // and default widths change by the same factor.
                entity.Vertices[i] = ConvertDxfVertex2D(entity.Vertices[i]);
            }
            // Widths are scaled in both directions, like the other sizes.
            if (_isProjToGeo)
            {
                entity.DefaultStartWidth *= projToGeoScale;
                entity.DefaultEndWidth *= projToGeoScale;
            }
            else if (_isGeoToProj)
            {
                entity.DefaultStartWidth *= geoToProjScale;
                entity.DefaultEndWidth *= geoToProjScale;
            }
        }
        /// <summary>
        /// 3D polyline vertices carry only coordinates here, so no width or size is scaled.
        /// </summary>
        void SetEntity(DxfPolyline3D entity)
        {
            for (int i = 0; i < entity.Vertices.Count; i++)
            {
                entity.Vertices[i] = ConvertDxfVertex3D(entity.Vertices[i]);
            }
        }
        void SetEntity(DxfPolyfaceMesh entity)
        {
            for (int i = 0; i < entity.Vertices.Count; i++)
            {
                entity.Vertices[i] = ConvertDxfVertex3D(entity.Vertices[i]);
            }
        }
        void SetEntity(DxfPolygonMesh entity)
        {
            // The vertices form a two-dimensional grid; the bounds are read from the array instead
            // of assuming zero-based indexes.
            DxfVertex3D[,] points = (DxfVertex3D[,])entity.Vertices;
            // GetUpperBound gives the last valid index, not a count, which is why both loops use
            // <=.
            int rowCount = points.GetUpperBound(0);
            int colCount = points.GetUpperBound(1);
            for (int i = points.GetLowerBound(0); i <= rowCount; i++)
            {
                for (int j = points.GetLowerBound(1); j <= colCount; j++)
                {
                    // The grid is not reassigned; each converted X, Y and Z is copied onto the
                    // element read from it.
                    DxfVertex3D pt = points[i, j];
                    DxfVertex3D pt2 = ConvertDxfVertex3D(pt);
                    pt.X = pt2.X;
                    pt.Y = pt2.Y;
                    pt.Z = pt2.Z;
                }
            }
        }
        void SetEntity(DxfPolyline2DSpline entity)
        {
            // Control points and approximation points are converted separately, so both
            // representations describe the same converted curve.
            for (int i = 0; i < entity.ControlPoints.Count; i++)
            {
                entity.ControlPoints[i] = ConvertDxfVertex2D(entity.ControlPoints[i]);
            }
            for (int i = 0; i < entity.ApproximationPoints.Count; i++)
            {
                entity.ApproximationPoints[i] = ConvertDxfVertex2D(entity.ApproximationPoints[i]);
            }
            if (_isProjToGeo)
            {
                entity.DefaultStartWidth *= projToGeoScale;
                entity.DefaultEndWidth *= projToGeoScale;
            }
            else if (_isGeoToProj)
            {
                entity.DefaultStartWidth *= geoToProjScale;
                entity.DefaultEndWidth *= geoToProjScale;
            }
        }
        void SetEntity(DxfPolyline3DSpline entity)
        {
            for (int i = 0; i < entity.ControlPoints.Count; i++)
            {
                entity.ControlPoints[i] = ConvertDxfVertex3D(entity.ControlPoints[i]);
            }
            for (int i = 0; i < entity.ApproximationPoints.Count; i++)
            {
                entity.ApproximationPoints[i] = ConvertDxfVertex3D(entity.ApproximationPoints[i]);
            }
        }
        /// <summary>
        /// Fit points and control points are each converted only when their list is not null; knots
        /// and other spline data are left as they are.
        /// </summary>
        void SetEntity(DxfSpline entity)
        {
            if (entity.FitPoints != null)
            {
                for (int i = 0; i < entity.FitPoints.Count; i++)
                {
                    entity.FitPoints[i] = ConvertPoint(entity.FitPoints[i]);
                }
            }
            if (entity.ControlPoints != null)
            {
                for (int i = 0; i < entity.ControlPoints.Count; i++)
                {
                    entity.ControlPoints[i] = ConvertPoint(entity.ControlPoints[i]);
                }
            }
        }
        /// <summary>
        /// Alignment points are transformed, and the text height follows the same size scaling as
        /// radii and widths.
        /// </summary>
        public void SetEntity(DxfText entity)
        {
            entity.AlignmentPoint1 = ConvertPoint(entity.AlignmentPoint1);
            if (entity.AlignmentPoint2.HasValue)
            {
                entity.AlignmentPoint2 = new Point3D?(ConvertPoint(entity.AlignmentPoint2.Value));
            }
            if (_isProjToGeo)
                entity.Height *= projToGeoScale;
            else if (_isGeoToProj)
                entity.Height *= geoToProjScale;
        }
        /// <summary>
        /// The reference rectangle width and height scale together with the text height, so text
        /// wrapping keeps its size relative to the text.
        /// </summary>
        public void SetEntity(DxfMText entity)
        {
            entity.InsertionPoint = ConvertPoint(entity.InsertionPoint);
            if (_isProjToGeo)
            {
                entity.Height *= projToGeoScale;
                entity.ReferenceRectangleHeight *= projToGeoScale;
                entity.ReferenceRectangleWidth *= projToGeoScale;
            }
            else if (_isGeoToProj)
            {
                entity.Height *= geoToProjScale;
                entity.ReferenceRectangleHeight *= geoToProjScale;
                entity.ReferenceRectangleWidth *= geoToProjScale;
            }
        }
        public void SetEntity(DxfLine entity)
        {
            entity.Start = ConvertPoint(entity.Start);
            entity.End = ConvertPoint(entity.End);
        }
        /// <summary>
        /// Only the position of each segment is transformed; no other segment data is changed.
        /// </summary>
        public void SetEntity(DxfMLine entity)
        {
            foreach (DxfMLine.Segment segmt in entity.Segments)
            {
                segmt.Position = ConvertPoint(segmt.Position);
            }
        }
        public void SetEntity(DxfXLine entity)
        {
            // The original start is saved before StartPoint is overwritten, because the direction
            // point below is built from the unconverted start.
            Point3D start = entity.StartPoint;
            entity.StartPoint = ConvertPoint(start);
            // Direction is a vector, so it is taken from the converted point one step along it,
            // relative to the converted start point.
            entity.Direction = ConvertPoint(start + entity.Direction) - entity.StartPoint;
        }
        /// <summary>
        /// Handled the same way as XLine. The new direction is the difference between two converted
        /// points, so its length depends on the transform and is not rescaled to any fixed length.
        /// </summary>
        public void SetEntity(DxfRay entity)
        {
            Point3D start = entity.StartPoint;
            entity.StartPoint = ConvertPoint(start);
            entity.Direction = ConvertPoint(start + entity.Direction) - entity.StartPoint;
        }
        public void SetEntity(DxfLeader entity)
        {
            // A null leader is skipped without error.
            if (entity != null)
            {
                IList<Point3D> vertices = entity.Vertices;
                for (int i = 0; i < vertices.Count; i++)
                    vertices[i] = ConvertPoint(vertices[i]);
            }
        }
        public void SetEntity(DxfLwPolyline entity)
        {
            if (entity != null)
            {
                // Each vertex is converted through ConvertVertex, which also scales that vertex's
                // start and end widths.
                foreach (DxfLwPolyline.Vertex vertex in entity.Vertices)
                    ConvertVertex(vertex);
                // ConstantWidth is scaled in both directions, the same as the per-vertex widths
                // in ConvertVertex.
                if (_isProjToGeo)
                    entity.ConstantWidth *= projToGeoScale;
                else if (_isGeoToProj)
                    entity.ConstantWidth *= geoToProjScale;
            }
        }
        public void SetEntity(DxfPoint entity)
        {
            entity.Position = ConvertPoint(entity.Position);
        }
        /// <summary>
        /// Example for a projected-to-geographic conversion: the center is transformed and a radius
        /// of 250 becomes 250 × 0.00001 = 0.0025.
        /// </summary>
        void SetEntity(DxfCircle entity)
        {
            entity.Center = ConvertPoint(entity.Center);
            if (_isProjToGeo)
                entity.Radius *= projToGeoScale;
            else if (_isGeoToProj)
                entity.Radius *= geoToProjScale;
        }
        void SetEntity(DxfEllipse entity)
        {
            entity.Center = ConvertPoint(entity.Center);
            if (_isProjToGeo)
                entity.MajorAxisEndPoint *= projToGeoScale;
            else if (_isGeoToProj)
                entity.MajorAxisEndPoint *= geoToProjScale;
        }
        /// <summary>
        /// An arc gets the same center and radius treatment as a circle; its angles are not
        /// changed.
        /// </summary>
        void SetEntity(DxfArc entity)
        {
            entity.Center = ConvertPoint(entity.Center);
            if (_isProjToGeo)
                entity.Radius *= projToGeoScale;
            else if (_isGeoToProj)
                entity.Radius *= geoToProjScale;
        }
        /// <summary>
        /// Z is fed as 0 and the transformed z is dropped, because a 2D vertex keeps only X and Y.
        /// The vertex's widths are scaled here as well, so callers must not scale them again.
        /// </summary>
        DxfVertex2D ConvertDxfVertex2D(DxfVertex2D pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, 0, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
            if (_isProjToGeo)
            {
                pt.StartWidth *= projToGeoScale;
                pt.EndWidth *= projToGeoScale;
            }
            else if (_isGeoToProj)
            {
                pt.StartWidth *= geoToProjScale;
                pt.EndWidth *= geoToProjScale;
            }
            // Returns the converted vertex, which each caller stores back into the vertex list.
            return pt;
        }
        /// <summary>
        /// All three coordinates go through the transform; no size value is touched.
        /// </summary>
        DxfVertex3D ConvertDxfVertex3D(DxfVertex3D pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, pt.Z, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
            pt.Z = z;
            return pt;
        }
        /// <summary>
        /// Returns nothing, so the converted X and Y reach the hatch only through the vertex object
        /// passed in.
        /// </summary>
        void ConvertVertex(DxfHatch.BoundaryPath.Polyline.Vertex pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, 0.0, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
        }
        /// <summary>
        /// X and Y are read by TransCoord before they are overwritten below, so the order of these
        /// steps matters.
        /// </summary>
        void ConvertVertex(DxfLwPolyline.Vertex pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, 0, out x, out y, out z);
            if (_isProjToGeo)
            {
                pt.StartWidth *= projToGeoScale;
                pt.EndWidth *= projToGeoScale;
            }
            else if (_isGeoToProj)
            {
                pt.StartWidth *= geoToProjScale;
                pt.EndWidth *= geoToProjScale;
            }
            pt.X = x;
            pt.Y = y;
        }
        /// <summary>
        /// The vector components go through the same transform as a point.
        /// </summary>
        Vector3D ConvertVertex(Vector3D pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, pt.Z, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
            pt.Z = z;
            return pt;
        }
        /// <summary>
        /// Callers assign the return value back to the property or list element they read it from.
        /// </summary>
        Point3D ConvertPoint(Point3D pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, pt.Z, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
            pt.Z = z;
            return pt;
        }
        /// <summary>
        /// A 2D point is transformed with Z = 0 and keeps only the transformed X and Y.
        /// </summary>
        Point2D ConvertPoint(Point2D pt)
        {
            double x, y, z;
            _coordTrans.TransCoord(pt.X, pt.Y, 0.0, out x, out y, out z);
            pt.X = x;
            pt.Y = y;
            return pt;
        }
    }
}
