/*
 * Lets the user outline an area on a map and turns it into a rectangular extent; the partial
 * MapControl also adds a test for visible overlay layers. Left clicks add vertices to the current
 * part, and a right click closes that part and sets StopStatus, which computes a bounding Extent
 * over every finished part. OnDraw shows either the vertices and a rubber-band line being drawn,
 * or the finished extent as a translucent red-outlined rectangle. SetDrawExtent shows a given
 * extent without any clicks, and Clear returns to drawing mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Data.Forms;
using DotSpatial.Plugins.WebMap;
using DotSpatial.Symbology;

using Coordinate = NetTopologySuite.Geometries.Coordinate;

using VeldaVia.Client.Common;


namespace VeldaVia.Controls
{
	public partial class MapControl : UserControl
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsVisibleOverlayLayer(IMapLayer m)
		{
			// True only for layers other than the web map plugin's base map that are both shown in
			// the legend and visible.
			return m != this.webMapPlugin.BaseMapLayer && m.LegendItemVisible && m.IsVisible;
		}
	}

	/// <summary>
	/// This is a custom function for drawing an extent rectangle with a mouse
	/// </summary>
	public class MapFunctionDrawExtent : MapFunction
	{
		/// <summary>
		/// Vertices of the part being clicked, in map coordinates; null until OnActivate or the
		/// first left click creates it.
		/// </summary>
		private List<Coordinate> _coordinates;

		private IFeatureSet _featureSet;
		private Point _mousePosition;
		/// <summary>
		/// Finished parts; a right click appends the current part only when it has more than one
		/// vertex.
		/// </summary>
		private List<List<Coordinate>> _previousParts;
		/// <summary>
		/// Set by OnDeactivate; while true, mouse input is ignored and the next OnActivate keeps
		/// the existing parts instead of clearing them.
		/// </summary>
		private bool _standBy;
		//需绘制的区域
		private Extent drawExtent;

		//止画标志
		private bool m_StopStatus;

		/// <summary>
		/// Setting true computes drawExtent from the finished parts; setting false leaves
		/// drawExtent untouched.
		/// </summary>
		private bool StopStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_StopStatus; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_StopStatus = value;
				if (m_StopStatus)
				{
					GetExtentFromList();
				}
			}
		}

		/// <summary>
		/// 设置要绘制的区域
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDrawExtent(Extent ext)
		{
			// Writes the backing field directly so GetExtentFromList does not replace the given
			// extent with one built from clicked parts.
			m_StopStatus = true;
			drawExtent = ext;
			this.Map.MapFrame.Invalidate();
			this.Map.Invalidate();
		}

		/// <summary>
		/// 得到所绘制的区域
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Extent GetDrawExtent()
		{
			return drawExtent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MapFunctionDrawExtent()
		{
			Configure();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MapFunctionDrawExtent(IMap map)
			: base(map)
		{
			Configure();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Configure()
		{
			StopStatus = false;
			_previousParts = new List<List<Coordinate>>();
			// Declares the left and right mouse buttons as the ones this function uses.
			YieldStyle = YieldStyles.LeftButton | YieldStyles.RightButton;
			Control control = Map as Control;
			if (control != null)
			{
				control.MouseLeave += map_MouseLeave;
			}
			Name = "MeasureExtent";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnActivate()
		{
			//Clear the internal listings
			if (!_standBy)
			{
				// Only a fresh activation clears; one that follows OnDeactivate resumes with the
				// same parts.
				_previousParts = new List<List<Coordinate>>();
				_coordinates = new List<Coordinate>();
			}
			_standBy = false;
			base.OnActivate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDeactivate()
		{
			if (_standBy)
			{
				return;
			}

			_standBy = true;

			Map.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void map_MouseLeave(object sender, EventArgs e)
		{
			Map.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			// drawExtent is not reset here, but OnDraw only paints it while StopStatus is true, so
			// it disappears from view.
			StopStatus = false;
			_previousParts.Clear();
			if (_coordinates != null)
			{
				_coordinates.Clear();
			}
			Map.MapFrame.Invalidate();
			Map.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetExtentFromList()
		{
			if (_previousParts != null && _previousParts.Count > 0 && _previousParts[0].Count > 0)
			{
				// Min and max are seeded from the first vertex; for vertices (2,5), (7,1) and
				// (4,9) the loop yields Extent(2, 1, 7, 9).
				var xl = _previousParts[0][0].X;
				var yb = _previousParts[0][0].Y;
				var xr = _previousParts[0][0].X;
				var yt = _previousParts[0][0].Y;

				foreach (var parts in _previousParts)
				{
					foreach (var part in parts)
					{
						xl = (part.X > xl) ? xl : part.X;
						yb = (part.Y > yb) ? yb : part.Y;
						xr = (part.X < xr) ? xr : part.X;
						yt = (part.Y < yt) ? yt : part.Y;
					}
				}
				drawExtent = new Extent(xl, yb, xr, yt);
			}
			else
			{
				// With no finished parts the extent becomes null and OnDraw draws no rectangle.
				drawExtent = null;
			}
		}

		/// <summary>
		/// Perform the actual drawing of this function or route
		/// </summary>
		/// <param name="e">the draw args</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDraw(MapDrawArgs e)
		{
			var mousePoint = Map.PointToClient(Control.MousePosition);
			var isPointInMap = Map.ClientRectangle.Contains(mousePoint);
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Finished mode: only the extent rectangle is painted, and the in-progress parts are
			// not drawn.
			if (StopStatus)
			{
				Pen p = new Pen(Color.Red, 1f);
				Brush bt = new SolidBrush(Color.FromArgb(30, Color.Gray));

				if (drawExtent != null)
				{
					var pts = new List<Point>();
					var path = new System.Drawing.Drawing2D.GraphicsPath();
					// The extent is converted into a pixel rectangle, whose corners form a closed
					// outline before it is filled with translucent gray.
					var pt = Map.ProjToPixel(drawExtent);
					pts.Add(new Point(pt.Left, pt.Top));
					pts.Add(new Point(pt.Right, pt.Top));
					pts.Add(new Point(pt.Right, pt.Bottom));
					pts.Add(new Point(pt.Left, pt.Bottom));
					pts.Add(new Point(pt.Left, pt.Top));
					path.AddLines(pts.ToArray());
					e.Graphics.DrawPath(p, path);
					e.Graphics.FillRectangle(bt, pt);
					p.Dispose();
					bt.Dispose();
				}

				base.OnDraw(e);
				return;
			}


			var pen = new Pen(Color.Blue, 2F);
			var pen2 = new Pen(Color.Red, 3F);
			var brush = new SolidBrush(Color.Red);
			var projectedArray = new List<Point>();
			var brush2 = new SolidBrush(Color.FromArgb(60, 0, 0, 255));

			//绘制已经选择的边界
			if (_previousParts != null && _previousParts.Count > 0)
			{
				var path = new System.Drawing.Drawing2D.GraphicsPath();
				path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;

				var pts = new List<Point>();
				foreach (var parts in _previousParts)
				{
					List<Point> sub = new List<Point>();
					foreach (var p in parts)
					{
						sub.Add(Map.ProjToPixel(p));
					}
					path.AddLines(sub.ToArray());
					pts.AddRange(sub);
				}

				// The outline needs at least two points; single vertices still get their 4-pixel
				// markers below.
				if (pts.Count > 1)
				{
					e.Graphics.DrawPath(pen, path);
				}
				foreach (var p in pts)
				{
					e.Graphics.FillRectangle(brush, new Rectangle(p.X - 2, p.Y - 2, 4, 4));
				}
			}

			//绘制当前选择的边界
			if (_coordinates != null)
			{
				foreach (var coord in _coordinates)
				{
					projectedArray.Add(Map.ProjToPixel(coord));
				}

				if (projectedArray.Count > 1)
				{
					e.Graphics.DrawLines(pen, projectedArray.ToArray());
					foreach (var p in projectedArray)
					{
						e.Graphics.FillRectangle(brush, new Rectangle(p.X - 2, p.Y - 2, 4, 4));
					}
				}

				// Rubber-band line from the last vertex to the cursor, drawn only while active and
				// while the cursor is inside the map.
				if (projectedArray.Count > 0 && !_standBy && isPointInMap)
				{
					e.Graphics.DrawLine(pen2, projectedArray[projectedArray.Count - 1], _mousePosition);
				}
			}
			pen.Dispose();
			pen2.Dispose();
			brush.Dispose();
			brush2.Dispose();
			base.OnDraw(e);

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseMove(GeoMouseArgs e)
		{
			if (_standBy)
			{
				return;
			}

			if (_coordinates == null || _coordinates.Count == 0)
			{
				return;
			}
			Coordinate c = e.GeographicLocation;

			if (_coordinates.Count > 0)
			{
				// Repaints only the area covering the old and new rubber-band lines. For example,
				// with the last vertex at (100,100), the mouse moving from (150,120) to (160,130)
				// invalidates the union (100,100)-(160,130), inflated by 20 pixels on each side.
				var list = _coordinates.Select(ProjectToPixel).ToList();
				var rectangle = SymbologyGlobal.GetRectangle(_mousePosition, list[list.Count - 1]);
				var rectangle2 = SymbologyGlobal.GetRectangle(e.Location, list[list.Count - 1]);
				var rectangle3 = Rectangle.Union(rectangle2, rectangle);
				rectangle3.Inflate(20, 20);
				Map.Invalidate(rectangle3);
			}
			// Stored after invalidating, so the old rectangle above uses the previous cursor
			// position.
			_mousePosition = e.Location;
			base.OnMouseMove(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(GeoMouseArgs e)
		{
			if (_standBy)
			{
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				// A part with one vertex is dropped. Later left clicks go into the fresh list, but
				// they are not shown while StopStatus remains true.
				if (_coordinates.Count > 1)
				{
					_previousParts.Add(_coordinates);
				}
				_coordinates = new List<Coordinate>();
				StopStatus = true;
				Map.Invalidate();
			}
			else
			{
				if (_coordinates == null)
				{
					_coordinates = new List<Coordinate>();
				}
				_coordinates.Add(e.GeographicLocation);
				Map.Invalidate();
			}

			base.OnMouseUp(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnUnload()
		{
			// Drops both lists only when the function is enabled; the map is repainted either way.
			if (Enabled)
			{
				_coordinates = null;
				_previousParts = null;
			}
			Map.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CoordinateDialogFormClosing(object sender, FormClosingEventArgs e1)
		{
			Enabled = false;
			Map.Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MeasureDialogMeasureModeChanged(object sender, EventArgs e)
		{
			// Discards finished parts and replaces the current list only if one exists, leaving
			// StopStatus and drawExtent as they are.
			_previousParts.Clear();
			if (_coordinates != null)
			{
				_coordinates = new List<Coordinate>();
			}
			Map.Invalidate();
		}

		/// <summary>
		/// 绘制的要素范围
		/// </summary>
		public IFeatureSet FeatureSet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _featureSet;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_featureSet = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Point ProjectToPixel(Coordinate coord)
		{
			// Used by OnMouseMove to turn stored vertices into screen points.
			return Map.ProjToPixel(coord);
		}
	}
}
