// Stand-in for DotSpatial.Controls' map layers: the IMap*Layer interfaces, feature layers made
// from feature sets (point, line or polygon by their geometries), image layers, groups, the map
// frame (the map's top group) and the layer collection of a group.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;

namespace DotSpatial.Controls
{
    public interface IMapLayer : ILayer
    {
    }

    public interface IMapFeatureLayer : IMapLayer, IFeatureLayer
    {
    }

    public interface IMapPointLayer : IMapFeatureLayer
    {
    }

    public interface IMapLineLayer : IMapFeatureLayer
    {
    }

    public interface IMapPolygonLayer : IMapFeatureLayer
    {
    }

    public interface IMapImageLayer : IMapLayer
    {
        ImageData DataSet { get; set; }
        ImageData Image { get; set; }
    }

    public interface IMapGroup : IMapLayer
    {
        MapLayerCollection Layers { get; }
        bool Remove(IMapLayer layer);
    }

    public interface IMapFrame : IMapGroup
    {
        /// <summary>
        /// Unselects the features of every layer in the map.
        /// </summary>
        void ClearSelection();
        void Invalidate();
    }

    public class MapFeatureLayer : FeatureLayer, IMapFeatureLayer
    {
        public MapFeatureLayer(IFeatureSet featureSet)
            : this(featureSet, new FeatureCategory())
        {
        }

        protected MapFeatureLayer(IFeatureSet featureSet, FeatureCategory category)
            : base(featureSet, category)
        {
            LegendText = featureSet.Name;
        }
    }

    public class MapPointLayer : MapFeatureLayer, IMapPointLayer
    {
        public MapPointLayer(IFeatureSet featureSet) : base(featureSet, new PointCategory()) { }
    }

    public class MapLineLayer : MapFeatureLayer, IMapLineLayer
    {
        public MapLineLayer(IFeatureSet featureSet) : base(featureSet, new LineCategory()) { }
    }

    public class MapPolygonLayer : MapFeatureLayer, IMapPolygonLayer
    {
        public MapPolygonLayer(IFeatureSet featureSet) : base(featureSet, new PolygonCategory()) { }
    }

    public class MapImageLayer : Layer, IMapImageLayer
    {
        public ImageData DataSet { get; set; }
        public ImageData Image { get; set; }

        public override Extent Extent => Image?.Extent;

        internal override void Draw(Graphics g, Map map)
        {
            if (Image?.Bitmap != null && Image.Extent != null)
            {
                g.DrawImage(Image.Bitmap, map.ProjToPixel(Image.Extent));
            }
        }
    }

    public class MapGroup : Layer, IMapGroup
    {
        public MapGroup()
        {
            Layers = new MapLayerCollection(this);
        }

        public MapLayerCollection Layers { get; }

        public bool Remove(IMapLayer layer)
        {
            return Layers.Remove(layer);
        }

        public override Extent Extent
        {
            get
            {
                Extent all = null;
                foreach (Extent e in Layers.Select(l => l.Extent).Where(e => e != null))
                {
                    if (all == null) all = (Extent)e.Clone();
                    else all.ExpandToInclude(e);
                }
                return all;
            }
        }

        internal override void Draw(Graphics g, Map map)
        {
            // Index 0 is drawn first, so it lies at the bottom.
            foreach (var layer in Layers.OfType<Layer>().ToList())
            {
                if (layer.IsVisible) layer.Draw(g, map);
            }
        }
    }

    public class MapFrame : MapGroup, IMapFrame
    {
        internal MapFrame(Map map)
        {
            Map = map;
        }

        internal Map Map { get; }

        public void ClearSelection()
        {
            foreach (var layer in Layers.AllLayers().OfType<FeatureLayer>())
            {
                layer.UnSelectAll();
            }
        }

        public void Invalidate()
        {
            Map.Invalidate();
        }
    }

    /// <summary>
    /// The layers of a group, in draw order (index 0 at the bottom).
    /// </summary>
    public class MapLayerCollection : Collection<IMapLayer>
    {
        private readonly IMapGroup _owner;

        internal MapLayerCollection(IMapGroup owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The layer picked in the legend, or null.
        /// </summary>
        public IMapLayer SelectedLayer { get; set; }

        /// <summary>
        /// Adds a feature layer for the set: a point, line or polygon layer after the kind of its
        /// first geometry, a plain feature layer when it has none.
        /// </summary>
        public IMapFeatureLayer Add(IFeatureSet featureSet)
        {
            Geometry first = featureSet.Features.Select(f => f?.Geometry).FirstOrDefault(g => g != null && !g.IsEmpty);
            MapFeatureLayer layer;
            if (first is IPuntal) layer = new MapPointLayer(featureSet);
            else if (first is ILineal) layer = new MapLineLayer(featureSet);
            else if (first is IPolygonal) layer = new MapPolygonLayer(featureSet);
            else layer = new MapFeatureLayer(featureSet);
            Add(layer);
            return layer;
        }

        public IMapImageLayer Add(ImageData imageData)
        {
            var layer = new MapImageLayer { DataSet = imageData, Image = imageData, LegendText = imageData.Name };
            Add(layer);
            return layer;
        }

        /// <summary>
        /// Adds a layer for a feature set or an image; other data sets give null.
        /// </summary>
        public IMapLayer Add(IDataSet dataSet)
        {
            if (dataSet is IFeatureSet featureSet) return Add(featureSet);
            if (dataSet is ImageData imageData) return Add(imageData);
            return null;
        }

        /// <summary>
        /// Moves the layer to <paramref name="index"/> in the draw order.
        /// </summary>
        public void Move(IMapLayer layer, int index)
        {
            if (Items.Remove(layer))
            {
                Items.Insert(System.Math.Min(index, Items.Count), layer);
                Changed();
            }
        }

        /// <summary>
        /// This collection's layers and, depth first, those of its groups.
        /// </summary>
        internal IEnumerable<IMapLayer> AllLayers()
        {
            foreach (var layer in Items.ToList())
            {
                yield return layer;
                if (layer is IMapGroup group)
                {
                    foreach (var inner in group.Layers.AllLayers()) yield return inner;
                }
            }
        }

        protected override void InsertItem(int index, IMapLayer item)
        {
            base.InsertItem(index, item);
            if (item is Layer layer) layer.Parent = _owner;
            Changed();
        }

        protected override void SetItem(int index, IMapLayer item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            if (item is Layer layer) layer.Parent = _owner;
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (var layer in Items) Detach(layer);
            base.ClearItems();
            Changed();
        }

        private void Detach(IMapLayer item)
        {
            if (item == SelectedLayer) SelectedLayer = null;
            MapLayerCollection top = (_owner as Layer)?.FindMap()?.Layers;
            if (top != null && item == top.SelectedLayer) top.SelectedLayer = null;
            if (item is Layer layer) layer.Parent = null;
        }

        private void Changed()
        {
            (_owner as Layer)?.FindMap()?.OnLayersChanged();
        }
    }
}
