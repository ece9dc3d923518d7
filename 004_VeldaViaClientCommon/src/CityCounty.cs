/*
 * Plain data classes that describe a nested region tree: a Country holds Provinces, each Province
 * holds Cities, and each City holds Piecearea entries. Their XML attributes control how
 * XmlSerializer writes them. Scalar fields marked XmlAttribute become attributes, while SHAPE and
 * WKT have no marker and so become child elements. Town stands apart from this tree and carries no
 * XML markers, so its public properties all serialize as elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VeldaVia.Client.Common
{
    public class Town
    {
        public Int32 OBJECTID { get; set; }
        public object SHAPE { get; set; }
        public string WKT { get; set; }
        public string gml_id { get; set; }
        public string Name { get; set; }
        public string layer { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Unlike the other numeric fields here, grade is nullable, so a Town can have no grade.
        /// </summary>
        public Nullable<Int32> grade { get; set; }
    }
    public class Piecearea
    {
        [XmlAttribute]
        public int Id { get; set; }
        [XmlAttribute]
        public string Code { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        public object SHAPE { get; set; }
        public string WKT { get; set; }
        [XmlAttribute]
        public string rings { get; set; }
        /// <summary>
        /// Name of the city the district belongs to; set by the caller, not by the service.
        /// </summary>
        public string ParentTown { get; set; }
    }
    public class City
    {
        [XmlAttribute]
        public int Id { get; set; }
        [XmlAttribute]
        public string Code { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        public object SHAPE { get; set; }
        public string WKT { get; set; }
        [XmlAttribute]
        public string rings { get; set; }
        /// <summary>
        /// With XmlElement on a list, each item is written as a repeated sibling element named
        /// after the property, with no wrapping list element.
        /// </summary>
        [XmlElement]
        public List<Piecearea> Piecearea { get; set; }
    }
    public class Province
    {
        [XmlAttribute]
        public string ID { get; set; }
        [XmlAttribute]
        public string Code { get; set; }
        public object SHAPE { get; set; }
        public string WKT { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string rings { get; set; }
        [XmlElement]
        public List<City> City { get; set; }
    }
    public class Country
    {
        [XmlAttribute]
        public string ID { get; set; }
        [XmlAttribute]
        public string Code { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlElement]
        public List<Province> Province { get; set; }
    }
}
