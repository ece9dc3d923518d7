using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DxfConversion;
using DxfFeatureConversion;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class CadTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        private readonly CADFormatModel dxf = (CADFormatModel)FileFormatModel.GetFormat(".dxf");

        private static LineString Line(params double[] xy)
        {
            return Factory.CreateLineString(Enumerable.Range(0, xy.Length / 2).Select(i => new Coordinate(xy[2 * i], xy[2 * i + 1])).ToArray());
        }

        private static Polygon Square(double x, double y, double size)
        {
            return Factory.CreatePolygon(new[] { new Coordinate(x, y), new Coordinate(x + size, y), new Coordinate(x + size, y + size), new Coordinate(x, y + size), new Coordinate(x, y) });
        }

        // Points become POINT entities and labelled points TEXT entities, lines and rings closed or
        // open LWPOLYLINEs, each attribute a piece of extended data named after it; reading gives one
        // layer per drawing layer with the extended data, the elevation of polylines and the layer name.
        [Theory]
        [InlineData(".dxf")]
        [InlineData(".dwg")]
        public void LayersWrittenAndReadBack_KeepGeometriesAndAttributes(string extension)
        {
            var collection = new FeatureLayerCollection();
            collection.FeatureLayers.Add(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(500100, 3300200)), "ID", 7, "DEPTH", 12.5, "NAME", "井")));
            collection.FeatureLayers.Add(NewLayer("roads/main", NewFeature(Line(0, 0, 10, 5, 20, 0), "NAME", "Ring 2", "LANES", 4L)));
            collection.FeatureLayers.Add(NewLayer("labels", NewFeature(Factory.CreatePoint(new Coordinate(5, 6)), "TextString", "村")));
            var lake = Factory.CreatePolygon(Factory.CreateLinearRing(Square(0, 0, 10).Coordinates), new[] { Factory.CreateLinearRing(Square(2, 2, 4).Coordinates) });
            collection.FeatureLayers.Add(NewLayer("lakes", NewFeature(lake, "AREA", 84.0)));
            string path = PathOf("out/drawing" + extension);

            FileFormatModel format = FileFormatModel.GetFormat(extension);
            Assert.True(format.Write(path, collection));
            FeatureLayerCollection read = format.Read(path);

            Assert.Equal("drawing", read.Name);
            // A "/" is not allowed in a CAD layer name.
            Assert.Equal(new[] { "wells", "roads_main", "labels", "lakes" }, LayerNames(read));
            var well = read.FeatureLayers[0].Features.Single();
            Assert.Equal(new[] { 500100.0, 3300200.0, 0.0 }, XYZ(well.Geometry.Coordinate));
            Assert.Equal(new object[] { 7, 12.5, "井", "wells" }, well.Attributes.GetValues());
            var road = read.FeatureLayers[1].Features.Single();
            Assert.Equal(OgcGeometryType.LineString, road.Geometry.OgcGeometryType);
            Assert.True(road.Geometry.EqualsTopologically(collection.FeatureLayers[1].Features[0].Geometry));
            // Only 16 and 32-bit integers and doubles keep their type; a long is written as text.
            Assert.Equal(new object[] { "Ring 2", "4", 0.0, "roads_main" }, road.Attributes.GetValues());
            var label = read.FeatureLayers[2].Features.Single();
            Assert.Equal(new[] { 5.0, 6.0, 0.0 }, XYZ(label.Geometry.Coordinate));
            Assert.Equal("村", label.Attributes["TextString"]);
            // The shell and the hole are separate closed polylines, so they come back as two polygons.
            Assert.Equal(new[] { 100.0, 16.0 }, read.FeatureLayers[3].Features.Select(f => f.Geometry.Area));
            Assert.All(read.FeatureLayers[3].Features, f => Assert.Equal(84.0, f.Attributes["AREA"]));
        }

        // The first drawing that reads becomes the target: an unreadable one before it is skipped, and
        // the later drawing's entities move onto the target's layers of the same name.
        [Fact]
        public void ReadToDxfModel_MergesDrawings_PastAnUnreadableOne()
        {
            string a = PathOf("a.dxf"), b = PathOf("b.dxf"), broken = PathOf("broken.dxf", "not a drawing");
            Assert.True(dxf.Write(a, NewLayer("roads", NewFeature(Line(0, 0, 1, 1), "ID", 1), NewFeature(Line(1, 1, 2, 0), "ID", 2))));
            var second = new FeatureLayerCollection();
            second.FeatureLayers.Add(NewLayer("ROADS", NewFeature(Line(5, 5, 6, 6), "ID", 3)));
            second.FeatureLayers.Add(NewLayer("rivers", NewFeature(Line(0, 9, 9, 9), "ID", 4)));
            Assert.True(dxf.Write(b, second));

            DxfModel merged = dxf.ReadToDxfModel(new[] { broken, a, b });

            Assert.Equal(new ulong[] { 1, 2, 3, 4 }, merged.Entities.Select(e => e.Handle));
            Assert.All(merged.Entities, e => Assert.Contains(e.Layer, merged.Layers));
            string mergedPath = PathOf("merged.dxf");
            Assert.True(dxf.WriteDxfModel(mergedPath, merged));
            FeatureLayerCollection read = dxf.Read(mergedPath);
            Assert.Equal(new[] { "roads", "rivers" }, LayerNames(read));
            Assert.Equal(new object[] { 1, 2, 3 }, read.FeatureLayers[0].Features.Select(f => f.Attributes["ID"]));
        }

        // The stand-in reader reads no lines, inserts or ellipses, so these drawings are built in memory.
        private static Geometry[] Converted(params DxfEntity[] entities)
        {
            return new DxfToFeatures().BuildFeatureLayers(ModelOf(entities)).FeatureLayers.SelectMany(l => l.Features).Select(f => f.Geometry).ToArray();
        }

        // A construction line or ray becomes a segment from its start point one direction vector along.
        [Fact]
        public void BuildFeatureLayers_EndsXLinesAndRaysAlongTheirDirection()
        {
            Geometry[] lines = Converted(
                new DxfXLine { StartPoint = new Point3D(5, 5, 0), Direction = new Vector3D(1, 0, 0) },
                new DxfRay { StartPoint = new Point3D(5, 5, 0), Direction = new Vector3D(0, 1, 0) });

            Assert.Equal(new[] { 6.0, 5.0, 0.0 }, XYZ(lines[0].Coordinates[1]));
            Assert.Equal(new[] { 5.0, 6.0, 0.0 }, XYZ(lines[1].Coordinates[1]));
        }

        // The block's base point lands on the insertion point, and the block turns about it.
        [Fact]
        public void BuildFeatureLayers_PlacesBlockBasePointAtInsertionPoint()
        {
            var block = new DxfBlock { BasePoint = new Point3D(10, 10, 0) };
            block.Entities.Add(new DxfPoint(11, 10) { Layer = new DxfLayer("0") });
            var insert = new DxfInsert { Block = block, InsertionPoint = new Point3D(100, 100, 0), Rotation = Math.PI / 2 };

            Coordinate point = Converted(insert).Single().Coordinate;

            Assert.Equal(100.0, point.X, 9);
            Assert.Equal(101.0, point.Y, 9);
        }

        // An elliptical arc from 270° to 90° runs through 0°, on the side of the major axis' end point.
        [Fact]
        public void BuildFeatureLayers_RunsEllipseArcThroughZero()
        {
            var ellipse = new DxfEllipse(new Point3D(0, 0, 0), new Vector3D(2, 0, 0), 0.5) { StartParameter = 1.5 * Math.PI, EndParameter = 0.5 * Math.PI };

            Envelope arc = Converted(ellipse).Single().EnvelopeInternal;

            Assert.InRange(arc.MinX, -0.1, 0.1);
            Assert.InRange(arc.MaxX, 1.9, 2.0);
        }

        // Every CoordTrans constructor starts with the licence check, which refuses here: like the
        // constructor, this sets what comes after the check (CGCS2000 degrees to the 3-degree zone at
        // 117°E, no zone number).
        private static CoordTrans GeographicToGaussZone117()
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000, null, null, true);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000Proj, 3, 117.0, false);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, false);
            return coordTrans;
        }

        // Positions are projected, and lengths (text heights) go from degrees to metres at 100000 m a degree.
        [Fact]
        public void WriteDxfModel_ReprojectsEachEntity()
        {
            var collection = new FeatureLayerCollection();
            collection.FeatureLayers.Add(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(117.0, 30.0)))));
            collection.FeatureLayers.Add(NewLayer("roads", NewFeature(Line(117.0, 30.0, 118.4, 30.5))));
            collection.FeatureLayers.Add(NewLayer("labels", NewFeature(Factory.CreatePoint(new Coordinate(118.4, 30.5)), "TextString", "A")));
            string geographic = PathOf("geographic.dxf"), projected = PathOf("projected.dxf");
            Assert.True(dxf.Write(geographic, collection));
            CoordTrans coordTrans = GeographicToGaussZone117();
            coordTrans.TransCoord(118.4, 30.5, 0, out double x, out double y, out double z);

            Assert.True(dxf.WriteDxfModel(projected, dxf.ReadToDxfModel(geographic), coordTrans));

            DxfModel model = dxf.ReadToDxfModel(projected);
            // On the central meridian: the 500 km false easting and the meridian arc to 30°N.
            var well = (DxfPoint)model.Entities[0];
            Assert.Equal(500000.0, well.Position.X, 3);
            Assert.Equal(3320113.398, well.Position.Y, 3);
            var road = (DxfLwPolyline)model.Entities[1];
            Assert.Equal(new[] { x, y }, new[] { road.Vertices[1].X, road.Vertices[1].Y });
            var label = (DxfText)model.Entities[2];
            Assert.Equal(new[] { x, y }, new[] { label.AlignmentPoint1.X, label.AlignmentPoint1.Y });
            Assert.Equal(1.0, label.Height, 9);
        }

        // A ray's direction is a vector: pointing east along 30°N, it still points east, within the grid
        // convergence, once projected.
        [Fact]
        public void WriteDxfModel_TurnsARayWithTheProjection()
        {
            var ray = new DxfRay { StartPoint = new Point3D(117.0, 30.0, 0), Direction = new Vector3D(1, 0, 0) };
            var model = new DxfModel();
            model.Entities.Add(ray);

            // The stand-in DXF writer writes no rays, so the converted entity itself is looked at.
            dxf.WriteDxfModel(PathOf("ray.dxf"), model, GeographicToGaussZone117());

            Assert.InRange(ray.Direction.X, 90000, 100000);
            Assert.InRange(ray.Direction.Y / ray.Direction.X, -0.02, 0.02);
        }

        private static DxfLwPolyline LwPolyline(bool closed, params double[] xy)
        {
            var polyline = new DxfLwPolyline { Closed = closed };
            for (int i = 0; i < xy.Length; i += 2)
                polyline.Vertices.Add(xy[i], xy[i + 1]);
            return polyline;
        }

        // A polyline that comes back to a point keeps the second visit; a closed one is closed once.
        [Fact]
        public void BuildFeatureLayers_KeepsAPolylineVertexVisitedTwice()
        {
            DxfLwPolyline[] polylines = { LwPolyline(false, 0, 0, 10, 0, 10, 10, 0, 0, 0, -10), LwPolyline(true, 0, 0, 10, 0, 10, 10) };
            // 009's reader, then 003's.
            foreach (Geometry[] lines in new[] { Converted(polylines), ReadBy003(polylines) })
            {
                Assert.Equal(new[] { 0.0, 0, 10, 0, 10, 10, 0, 0, 0, -10 }, XY(lines.Single(g => g is LineString)));
                Assert.Equal(new[] { 0.0, 0, 10, 0, 10, 10, 0, 0 }, XY(lines.Single(g => g is Polygon)));
            }
        }

        private static DxfHatch.BoundaryPath Loop(bool external, params double[] xy)
        {
            var path = new DxfHatch.BoundaryPath { IsExternal = external, IsOutermost = !external, IsPolyline = true, PolylineData = new DxfHatch.BoundaryPath.Polyline() };
            for (int i = 0; i < xy.Length; i += 2)
                path.PolylineData.Vertices.Add(new DxfHatch.BoundaryPath.Polyline.Vertex { X = xy[i], Y = xy[i + 1] });
            return path;
        }

        // With two shells, an island is a hole of the shell around it, not a third filled area.
        [Fact]
        public void BuildFeatureLayers_PutsHatchIslandsInTheirShell()
        {
            var hatch = new DxfHatch();
            hatch.BoundaryPaths.Add(Loop(true, 0, 0, 10, 0, 10, 10, 0, 10));
            hatch.BoundaryPaths.Add(Loop(true, 20, 0, 30, 0, 30, 10, 20, 10));
            hatch.BoundaryPaths.Add(Loop(false, 2, 2, 6, 2, 6, 6, 2, 6));

            Geometry area = Converted(hatch).Single();

            Assert.Equal(184.0, area.Area, 9);
            Assert.True(area.IsValid);
            Assert.Equal(184.0, ReadBy003(hatch).Single().Area, 9);
        }

        // Half an ellipse closed by its axis encloses half the ellipse, whichever way the edge runs: a
        // clockwise edge stores 360° less its angles.
        [Fact]
        public void BuildFeatureLayers_FollowsAnEllipseEdgeFromStartToEnd()
        {
            DxfHatch[] hatches = { HalfEllipse(true, 0, Math.PI), HalfEllipse(false, 2 * Math.PI, Math.PI) };
            // 009's reader, then 003's.
            Geometry[] halves = Converted(hatches).Concat(ReadBy003(hatches)).ToArray();

            Assert.All(halves, half => Assert.InRange(half.Area, 3.1, Math.PI));
            Assert.All(halves, half => Assert.True(half.IsValid));
            // The counter-clockwise edge runs over the top, the clockwise one under the bottom.
            Assert.Equal(new[] { true, false, true, false }, halves.Select(half => half.Centroid.Y > 0));
        }

        private static DxfHatch HalfEllipse(bool counterClockWise, double startAngle, double endAngle)
        {
            var path = new DxfHatch.BoundaryPath { IsExternal = true };
            path.Edges.Add(new DxfHatch.BoundaryPath.LineEdge { Start = new Point2D(-2, 0), End = new Point2D(2, 0) });
            path.Edges.Add(new DxfHatch.BoundaryPath.EllipseEdge { Center = new Point2D(0, 0), MajorAxisEndPoint = new Vector2D(2, 0), MinorToMajorRatio = 0.5, StartAngle = startAngle, EndAngle = endAngle, CounterClockWise = counterClockWise });
            var hatch = new DxfHatch();
            hatch.BoundaryPaths.Add(path);
            return hatch;
        }

        // A solid's corners are stored 1, 2, 4, 3 round its outline; a triangle repeats its third corner.
        [Fact]
        public void BuildFeatureLayers_RingsASolidRoundItsCorners()
        {
            var square = new DxfSolid();
            var triangle = new DxfSolid();
            foreach (Point3D corner in new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(0, 10, 0), new Point3D(10, 10, 0) })
                square.Points.Add(corner);
            foreach (Point3D corner in new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(0, 10, 0), new Point3D(0, 10, 0) })
                triangle.Points.Add(corner);

            Assert.Equal(new[] { 100.0, 50.0 }, Converted(square, triangle).Select(solid => solid.Area));
            Assert.Equal(new[] { 100.0, 50.0 }, ReadBy003(square, triangle).Select(solid => solid.Area));
            Assert.Equal(new[] { 100.0, 50.0 }, ConvertedBy003(square, triangle).Select(solid => solid.Area));
        }

        // A folder target names the file after the collection, with what a file name cannot hold made "_".
        [Fact]
        public void Write_ToAFolder_NamesTheFileAfterTheCollectionWithoutInvalidCharacters()
        {
            var collection = new FeatureLayerCollection { Name = "site/2024" };
            collection.FeatureLayers.Add(NewLayer("roads", NewFeature(Line(0, 0, 1, 1))));

            Assert.True(dxf.Write(Folder, collection));

            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Folder, "site_2024.dxf")));
        }

        private static DxfModel ModelOf(params DxfEntity[] entities)
        {
            var model = new DxfModel();
            foreach (DxfEntity entity in entities)
            {
                entity.Layer = model.Layers[0];
                model.Entities.Add(entity);
            }
            return model;
        }

        // The reader of 003, reached directly, as its format model is not built.
        private static Geometry[] ReadBy003(params DxfEntity[] entities)
        {
            return new CadReaderHelper().ReadDxfModel(ModelOf(entities)).FeatureLayers.SelectMany(l => l.Features).Select(f => f.Geometry).ToArray();
        }

        private static Geometry[] ConvertedBy003(params DxfEntity[] entities)
        {
            return new DxfFeatureConverter().ConvertLayers(ModelOf(entities)).SelectMany(l => l.Features).Select(f => f.Geometry).ToArray();
        }

        private static double[] XY(Geometry geometry)
        {
            return geometry.Coordinates.SelectMany(c => new[] { c.X, c.Y }).ToArray();
        }

        // With fit points the curve follows them alone, not them and the control points one after the other.
        [Fact]
        public void ReadDxfModel_DrawsASplineThroughItsFitPointsAlone()
        {
            var spline = new DxfSpline();
            spline.FitPoints.AddRange(new[] { new Point3D(0, 0, 0), new Point3D(5, 5, 0), new Point3D(10, 0, 0) });
            spline.ControlPoints.AddRange(new[] { new Point3D(0, 0, 0), new Point3D(5, 10, 0), new Point3D(10, 0, 0) });

            // 003's reader, then 009's.
            foreach (Envelope curve in new[] { ReadBy003(spline).Single(), Converted(spline).Single() }.Select(g => g.EnvelopeInternal))
            {
                Assert.Equal(new[] { 0.0, 10.0 }, new[] { curve.MinX, curve.MaxX });
                Assert.InRange(curve.MaxY, 2.4, 2.5);
            }
        }

        // An arc under a degree still gives a line from its start to its end point.
        [Fact]
        public void ConvertLayers_KeepsAnArcUnderADegree()
        {
            Geometry arc = ConvertedBy003(new DxfArc(new Point3D(0, 0, 0), 100, 0, 0.5 * Math.PI / 180)).Single();

            Assert.Equal(new[] { 100.0, 0.0 }, XY(arc).Take(2));
            Assert.Equal(100 * Math.Cos(0.5 * Math.PI / 180), arc.Coordinates.Last().X, 9);
            Assert.Equal(100 * Math.Sin(0.5 * Math.PI / 180), arc.Coordinates.Last().Y, 9);
        }

        // A spline with control points only is drawn from them.
        [Fact]
        public void ConvertLayers_DrawsASplineWithoutFitPointsFromItsControlPoints()
        {
            var spline = new DxfSpline();
            spline.ControlPoints.AddRange(new[] { new Point3D(0, 0, 0), new Point3D(5, 10, 0), new Point3D(10, 0, 0) });

            Geometry curve = ConvertedBy003(spline).Single();

            Assert.Equal(new[] { 0.0, 0.0 }, XY(curve).Take(2));
            Assert.Equal(10.0, curve.Coordinates.Last().X, 9);
            Assert.Equal(0.0, curve.Coordinates.Last().Y, 9);
            Assert.InRange(curve.EnvelopeInternal.MaxY, 4.9, 5.0);
        }

        // The lines of a hatch boundary are joined end to end, whichever way each one runs.
        [Fact]
        public void ConvertLayers_JoinsAHatchBoundaryInPathOrder()
        {
            var path = new DxfHatch.BoundaryPath();
            path.BoundaryObjects.Add(new DxfLine(new Point3D(0, 0, 0), new Point3D(10, 0, 0)));
            path.BoundaryObjects.Add(new DxfLine(new Point3D(10, 10, 0), new Point3D(10, 0, 0)));
            path.BoundaryObjects.Add(new DxfLine(new Point3D(10, 10, 0), new Point3D(0, 10, 0)));
            path.BoundaryObjects.Add(new DxfLine(new Point3D(0, 0, 0), new Point3D(0, 10, 0)));
            var hatch = new DxfHatch();
            hatch.BoundaryPaths.Add(path);

            Geometry square = ConvertedBy003(hatch).Single();

            Assert.True(square.IsValid);
            Assert.Equal(100.0, square.Area, 9);
        }
    }
}
