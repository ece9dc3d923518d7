using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using VeldaVia.Controls;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.Controls
{
    public class MapControlTests
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        // MapControl's constructor ends by asking ClientCommon, whose licence check refuses here. Like
        // the constructor, this builds the control and sets what comes before that question, in a
        // shown window so that the map has a size.
        private static MapControl Behind(Form window)
        {
            var control = (MapControl)FormatterServices.GetUninitializedObject(typeof(MapControl));
            typeof(UserControl).GetConstructor(Type.EmptyTypes).Invoke(control, null);
            Set(control, "reader", new WKTReader());
            Set(control, "measureLengthFunctions", new List<MeasureLengthFunction>());
            typeof(MapControl).GetMethod("InitializeComponent", Members).Invoke(control, null);
            control.Dock = DockStyle.Fill;
            window.Width = 800;
            window.Height = 600;
            window.Controls.Add(control);
            window.Show();
            Application.DoEvents();
            return control;
        }

        private static object Get(MapControl control, string field)
        {
            return typeof(MapControl).GetField(field, Members).GetValue(control);
        }

        private static void Set(MapControl control, string field, object value)
        {
            typeof(MapControl).GetField(field, Members).SetValue(control, value);
        }

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Members).Invoke(target, args);
        }

        // The map's tools get the mouse through its protected handlers.
        private static void Mouse(Map map, string handler, MouseButtons button, System.Drawing.Point pixel)
        {
            typeof(Control).GetMethod(handler, Members).Invoke(map, new object[] { new MouseEventArgs(button, 1, pixel.X, pixel.Y, 0) });
        }

        private static FeatureSet Square(double minX, double minY, double size)
        {
            var featureSet = new FeatureSet { Name = "square" };
            featureSet.AddFeature(new WKTReader().Read(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "POLYGON (({0} {1}, {2} {1}, {2} {3}, {0} {3}, {0} {1}))", minX, minY, minX + size, minY + size)));
            return featureSet;
        }

        // The stored region outline is "x y" pairs joined by commas, first point repeated at the end.
        [Fact]
        public void ChinaMapRegion_TurnsRingTextIntoThePolygon()
        {
            Polygon polygon = ChinaMapRegion.GetRegionPolygon("北京市", "116 39.5,117 39.5,117 40.5,116 40.5,116 39.5");

            Assert.Equal(new[] { new Coordinate(116, 39.5), new Coordinate(117, 39.5), new Coordinate(117, 40.5), new Coordinate(116, 40.5), new Coordinate(116, 39.5) },
                polygon.ExteriorRing.Coordinates);
            Assert.Equal(1.0, polygon.Area, 9);
            Assert.Null(ChinaMapRegion.GetRegionPolygon("北京市", ""));
        }

        // Spherical web Mercator (EPSG:3857): 180° is half the equator, 20 037 508.34 m, which is
        // also the northing of 85.0511°, and 45°N lies at 5 621 521.49 m.
        [Fact]
        public void Mercator_ForwardAndInverseAgreeWithKnownValues()
        {
            MapControl.lonlat2mercator(180, 0, out double x, out double y);
            Assert.Equal(20037508.34, x, 6);
            Assert.Equal(0, y, 6);
            MapControl.lonlat2mercator(0, 85.0511287798, out x, out y);
            Assert.Equal(20037508.34, y, 1);
            MapControl.lonlat2mercator(-75, 45, out x, out y);
            Assert.Equal(-8348961.81, x, 2);
            Assert.Equal(5621521.49, y, 2);

            MapControl.mercator2lonlat(x, y, out double lon, out double lat);
            Assert.Equal(-75, lon, 9);
            Assert.Equal(45, lat, 9);
        }

        // The host hears of every change of the map's view (the designer wires the map to the
        // control's ViewExtentsChanged).
        [Fact]
        public void ViewExtentsChanged_ReachesTheHost()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                var senders = new List<object>();
                control.ViewExtentsChanged += sender => senders.Add(sender);

                control.ViewExtents = new Extent(100, 20, 120, 40);

                Assert.Equal(new object[] { control.map }, senders);
            }
        }

        // Every boundary-export item that the region menu shows is a caption GetExtension knows,
        // and its key leads to a format SaveFile writes (or to the host's database).
        [Fact]
        public void ExportMenu_EveryShownCaptionLeadsToAFormat()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                control.IsACEInstalled = () => true;
                var menu = (ContextMenuStrip)Get(control, "cmExport");
                var shown = menu.Items.OfType<ToolStripMenuItem>().Where(item => item.Available).ToList();

                Assert.Equal(9, shown.Count);
                foreach (ToolStripMenuItem item in shown)
                {
                    string key = (string)Call(control, "GetExtension", item.Text);
                    Assert.True(key == "Database" || key == "ExcelWKT" || key == "WKT" || FileFormatModel.GetFormat("." + key) != null, item.Text + " -> " + key);
                }
            }
        }

        // A right click on a region offers what its level allows: buildings and POIs for districts,
        // the other vector downloads from cities down (provinces only where the service allows it).
        [Fact]
        public void RegionMenu_OffersDownloadsByLevel()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                ((TabControl)Get(control, "tabControl1")).SelectedIndex = 1;
                var tree = (TreeView)Get(control, "advTreeChina");
                TreeNode province = tree.Nodes[0].Nodes.Add("北京市");
                TreeNode city = province.Nodes.Add("市辖区");
                TreeNode district = city.Nodes.Add("朝阳区");
                tree.ExpandAll();
                Application.DoEvents();
                var poi = (ToolStripMenuItem)Get(control, "保存POIToolStripMenuItem");
                var roads = (ToolStripMenuItem)Get(control, "下载道路路网ToolStripMenuItem");

                foreach (var (node, poiOffered, roadsOffered) in new[] { (district, true, true), (city, false, true), (province, false, false) })
                {
                    var bounds = node.Bounds;
                    Call(control, "advTreeChina_MouseDown", tree, new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 2, bounds.Y + bounds.Height / 2, 0));
                    Assert.Equal(poiOffered, poi.Available);
                    Assert.Equal(roadsOffered, roads.Available);
                    Assert.Same(Get(control, "contextMenuStrip1"), node.ContextMenuStrip);
                    Assert.Same(node, Get(control, "_currentAreaNode"));
                }
            }
        }

        // Left clicks add points; the first right click ends the measurement and gives the map its
        // menu back, the second clears the result.
        [Fact]
        public void MeasureDistance_ByClicks_RightClickEndsThenClears()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                Map map = control.map;
                map.ViewExtents = new Extent(110, 30, 112, 32);
                var start = map.ProjToPixel(new Coordinate(111, 30.5));
                var end = map.ProjToPixel(new Coordinate(111, 31.5));

                control.Distance();
                var measure = (MeasureLengthFunction)Get(control, "measureLengthFunction");
                Assert.Null(map.ContextMenuStrip);
                Mouse(map, "OnMouseUp", MouseButtons.Left, start);
                Mouse(map, "OnMouseUp", MouseButtons.Left, end);
                double degree = 6378137 * Math.PI / 180 * (map.PixelToProj(end).Y - map.PixelToProj(start).Y);
                Assert.Equal(degree, measure.Result, 3);
                Assert.InRange(measure.Result, 110000, 112000);

                Mouse(map, "OnMouseUp", MouseButtons.Right, end);
                Assert.True(measure.standBy);
                Assert.Same(Get(control, "ms"), map.ContextMenuStrip);
                Assert.Contains(measure, map.MapFunctions);

                Mouse(map, "OnMouseUp", MouseButtons.Right, end);
                Assert.DoesNotContain(measure, map.MapFunctions);
                Assert.Equal(0, measure.Result);
            }
        }

        // The extent tool keeps the bounds of the clicked points once a right click ends it.
        [Fact]
        public void DrawExtent_RightClickGivesTheBoundsOfTheClicks()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                Map map = control.map;
                map.ViewExtents = new Extent(110, 30, 112, 32);
                var pixels = new[] { new System.Drawing.Point(100, 300), new System.Drawing.Point(400, 100), new System.Drawing.Point(250, 350) };

                control.DrawExtent();
                foreach (var pixel in pixels)
                {
                    Mouse(map, "OnMouseUp", MouseButtons.Left, pixel);
                }
                Mouse(map, "OnMouseUp", MouseButtons.Right, pixels[2]);

                var points = pixels.Select(map.PixelToProj).ToList();
                Extent drawn = control.GetDrawExtent();
                Assert.Equal(points.Min(p => p.X), drawn.MinX, 9);
                Assert.Equal(points.Min(p => p.Y), drawn.MinY, 9);
                Assert.Equal(points.Max(p => p.X), drawn.MaxX, 9);
                Assert.Equal(points.Max(p => p.Y), drawn.MaxY, 9);
            }
        }

        // The map-type button loads one base map after the other, always under the data layers,
        // and the full extent covers the data, not the world-wide base map.
        [Fact]
        public void BaseMapButton_TogglesUnderTheData_FullExtentLeavesItOut()
        {
            using (var window = new Form())
            {
                MapControl control = Behind(window);
                control.AddFeatureLayer(Square(116, 39, 1));
                Set(control, "mapType", MapType.Satellite);
                var button = (Button)Get(control, "buttonMapType");

                Call(control, "buttonMapType_Click", button, EventArgs.Empty);
                Assert.Equal("Google地图", control.BaseMapLayer.LegendText);
                Call(control, "buttonMapType_Click", button, EventArgs.Empty);
                Assert.Equal(BaseMap.GoogleTerrain, control.BaseMapLayer.LegendText);
                Assert.Equal(2, control.LayerCount);
                Assert.Same(control.BaseMapLayer, control.map.Layers[0]);

                control.ViewExtents = new Extent(0, 0, 1, 1);
                control.FullExtent();
                Extent view = control.ViewExtents;
                Assert.Equal(new[] { 116.0, 39, 117, 40 }, new[] { view.MinX, view.MinY, view.MaxX, view.MaxY });
            }
        }
    }
}
