// Stand-in for SharpKml's DOM features: the kml root, documents and folders holding features, placemarks
// holding a geometry, and a feature's name, description and extended data (name/value pairs).
using System.Collections.Generic;

namespace SharpKml.Dom
{
    public abstract class Element
    {
        internal virtual Element CopyElement()
        {
            return (Element)MemberwiseClone();
        }
    }

    public class Kml : Element
    {
        public Feature Feature { get; set; }
    }

    public abstract class Feature : Element
    {
        public string Name { get; set; }

        public Description Description { get; set; }

        public ExtendedData ExtendedData { get; set; }
    }

    public abstract class Container : Feature
    {
        private readonly List<Feature> features = new List<Feature>();

        public IEnumerable<Feature> Features
        {
            get { return features; }
        }

        public void AddFeature(Feature feature)
        {
            // Records and checks no parent, unlike SharpKml, which throws when the feature already
            // belongs to one.
            features.Add(feature);
        }
    }

    public class Document : Container
    {
    }

    public class Folder : Container
    {
    }

    public class Placemark : Feature
    {
        public Geometry Geometry { get; set; }
    }

    public class Description : Element
    {
        public string Text { get; set; }
    }

    public class ExtendedData : Element
    {
        private readonly List<Data> data = new List<Data>();

        public IEnumerable<Data> Data
        {
            get { return data; }
        }

        public void AddData(Data value)
        {
            data.Add(value);
        }

        internal override Element CopyElement()
        {
            var copy = new ExtendedData();
            foreach (var d in data)
                copy.AddData((Data)d.CopyElement());
            return copy;
        }
    }

    public class Data : Element
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
