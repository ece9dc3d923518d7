// Stand-in for SharpKml's DOM geometries: point, line string, linear ring, polygon with its outer and
// inner boundaries, multi-geometry, and the gx:Track / gx:MultiTrack extension geometries.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public abstract class Geometry : Element
    {
    }

    /// <summary>The coordinates of a line or ring, in order.</summary>
    public class CoordinateCollection : Collection<Vector>
    {
    }

    public class Point : Geometry
    {
        public Vector Coordinate { get; set; }
    }

    public class LineString : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }
    }

    public class LinearRing : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }
    }

    public class OuterBoundary : Element
    {
        public LinearRing LinearRing { get; set; }
    }

    public class InnerBoundary : Element
    {
        public LinearRing LinearRing { get; set; }
    }

    public class Polygon : Geometry
    {
        internal readonly List<InnerBoundary> InnerBoundaries = new List<InnerBoundary>();

        public bool? Extrude { get; set; }

        public OuterBoundary OuterBoundary { get; set; }

        public IEnumerable<InnerBoundary> InnerBoundary
        {
            get { return InnerBoundaries; }
        }

        public void AddInnerBoundary(InnerBoundary innerBoundary)
        {
            InnerBoundaries.Add(innerBoundary);
        }
    }

    public class MultipleGeometry : Geometry
    {
        /// <summary>
        /// Filled only by the reader; SharpKml's MultipleGeometry also offers AddGeometry, which
        /// this stub lacks.
        /// </summary>
        internal readonly List<Geometry> Parts = new List<Geometry>();

        public IEnumerable<Geometry> Geometry
        {
            get { return Parts; }
        }
    }
}

namespace SharpKml.Dom.GX
{
    public class Track : Geometry
    {
        internal readonly List<Vector> Coords = new List<Vector>();

        public IEnumerable<Vector> Coordinates
        {
            get { return Coords; }
        }
    }

    public class MultipleTrack : Geometry
    {
        internal readonly List<Track> Parts = new List<Track>();

        public IEnumerable<Track> Tracks
        {
            get { return Parts; }
        }
    }
}
