// Stand-in for DotSpatial.Data's data sets: IDataSet, IFeatureSet / FeatureSet and IFeature.
// A feature holds a NetTopologySuite geometry and its row in the set's DataTable of attributes.
using System.Collections.Generic;
using System.Data;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;

namespace DotSpatial.Data
{
    /// <summary>
    /// Any data that a map layer can show.
    /// </summary>
    public interface IDataSet
    {
        string Name { get; set; }
        Extent Extent { get; }
        ProjectionInfo Projection { get; set; }
    }

    /// <summary>
    /// Vector features with one attribute table.
    /// </summary>
    public interface IFeatureSet : IDataSet
    {
        IList<IFeature> Features { get; }
        DataTable DataTable { get; }
        IFeature AddFeature(Geometry geometry);
    }

    /// <summary>
    /// One geometry and its attribute row.
    /// </summary>
    public interface IFeature
    {
        Geometry Geometry { get; set; }
        DataRow DataRow { get; }
        /// <summary>
        /// Whatever the caller keeps beside the feature (the geometry before a transformation).
        /// </summary>
        object ExtAtt { get; set; }
    }

    public class FeatureSet : IFeatureSet
    {
        public FeatureSet()
        {
            DataTable = new DataTable();
            Features = new List<IFeature>();
        }

        public string Name { get; set; }
        public ProjectionInfo Projection { get; set; }
        public DataTable DataTable { get; }
        public IList<IFeature> Features { get; }

        /// <summary>
        /// The bounds of all feature geometries, or null when there are none.
        /// </summary>
        public Extent Extent
        {
            get
            {
                var envelope = new Envelope();
                foreach (var feature in Features)
                {
                    if (feature?.Geometry != null) envelope.ExpandToInclude(feature.Geometry.EnvelopeInternal);
                }
                return Extent.FromEnvelope(envelope);
            }
        }

        /// <summary>
        /// Adds a feature for the geometry, with a new empty row in DataTable.
        /// </summary>
        public IFeature AddFeature(Geometry geometry)
        {
            DataRow row = DataTable.NewRow();
            DataTable.Rows.Add(row);
            var feature = new Feature(geometry, row);
            Features.Add(feature);
            return feature;
        }

        private sealed class Feature : IFeature
        {
            public Feature(Geometry geometry, DataRow row)
            {
                Geometry = geometry;
                DataRow = row;
            }

            public Geometry Geometry { get; set; }
            public DataRow DataRow { get; }
            public object ExtAtt { get; set; }
        }
    }
}
