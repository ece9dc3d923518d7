/*
 * Converts a collection of feature layers into a KML document or a KMZ archive written to disk.
 * Write first runs the base validation, settles the output path, reprojects the layers through
 * TransCoord, and then builds one Folder per layer under a single root Folder. Each feature's
 * attributes become a JSON description and, when the setting is on, ExtendedData. Its geometry
 * goes to a Write* helper that appends placemarks to the layer's folder, and multi-part geometries
 * are split into one placemark per part. Progress is raised once per feature, and a failing
 * feature is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GeoAPI.Geometries;
using VeldaVia.Coord;
using Newtonsoft.Json;
using NetTopologySuite.Features;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;

namespace VeldaVia.IO
{
	public class KmlWriter : MultiLayerWriter
	{
		#region Private Fields

		/// <summary>
		/// Set at construction; it changes both the output file extension and the save step to a
		/// zipped KMZ archive.
		/// </summary>
		private readonly bool _isKmz;

		#endregion Private Fields

		#region Public Constructors

		public KmlWriter(bool isKmz = false)
		{
			_isKmz = isKmz;
		}

		#endregion Public Constructors

		#region Public Events

		/// <summary>
		/// Raised once per feature, with the fraction of features handled so far as the progress
		/// value.
		/// </summary>
		public override event ProgressEventHandler Progress;

		#endregion Public Events

		#region Public Methods

		public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
		{
			// Must run first: it clears the log and throws for a blank path, a null collection or
			// layer list, or a directory path with a blank collection name, which the directory
			// case below relies on.
			base.Write(filePath, featureLayerCollection, coordTrans);

			#region 验证输入参数

			// A directory gets a file named after the collection, e.g. collection "roads" in
			// "C:\out" becomes "C:\out\roads.kml"; with the KMZ option the next line turns it into
			// "roads.kmz".
			if (Directory.Exists(filePath)) filePath = Path.Combine(filePath, featureLayerCollection.Name + ".kml");
			if (_isKmz) filePath = Path.ChangeExtension(filePath, ".kmz");
			featureLayerCollection.SavePath = filePath;

			#endregion

			float pointCount = 0;
			float totalCount = 0;

			// Used only as the progress denominator; features are counted one by one below.
			totalCount = GetTotalCount(featureLayerCollection);

			// Everything below, including the returned collection, uses the reprojected result
			// rather than the caller's input.
			featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);

			#region 写入要素

			var root = new Folder();

			foreach (var featureLayer in featureLayerCollection.FeatureLayers)
			{
				#region 验证要素类型

				// A layer without a geometry type is logged and left out, so it gets no folder in
				// the output.
				if (featureLayer.GeometryType == null)
				{
					_logs.AddLog("不支持的要素类型：" + featureLayer.LayerName + "。", LogLevel.Error);
					continue;
				}

				if (featureLayer.LayerName == null)
				{
					// A lone unnamed layer takes the output file's name, e.g. "C:\out\roads.kml"
					// gives "roads"; among several layers an unnamed one is logged and skipped.
					if (featureLayerCollection.FeatureLayers.Count == 1)
					{
						featureLayer.LayerName = Path.GetFileNameWithoutExtension(filePath);
					}
					else
					{
						_logs.AddLog("未设置图层名称，请检查文件完整性！", LogLevel.Error);
						continue;
					}
				}
				var layerName = featureLayer.LayerName;
				var folder = new Folder
				{
					Name = layerName
				};

				#endregion

				foreach (var feature in featureLayer.Features)
				{
					pointCount += 1;
					// For example, the 3rd of 10 features reports 0.3.
					if (Progress != null) Progress(filePath, new ProgressEventArgs(pointCount / totalCount, 0, 0, null));
					try
					{
						ExtendedData extendedData = null;
						// One ExtendedData instance is built per feature; each placemark that
						// feature's multi-part geometry produces gets its own copy of it.
						if (Settings.Default.IsWriteExtendedData) extendedData = new ExtendedData();
						string description = null;
						var dict = new Dictionary<string, object>();
						for (int i = 0; i < feature.Attributes.Count; i++)
						{
							var key = feature.Attributes.GetNames()[i];
							object value = ((object[])feature.Attributes.GetValues())[i];
							// "<br>" markers are removed from string values before they reach the
							// JSON description and the ExtendedData.
							if (value is string)
								value = value.ToString().Replace("<br>", "");
							dict.Add(key, value);

							if (extendedData != null)
							{
								var data = new Data()
								{
									Name = key,
									Value = Convert.ToString(value)
								};
								extendedData.AddData(data);
							}
						}
						// With no attributes the description stays null, and the placemarks get no
						// Description element.
						if (dict.Count > 0) description = JsonConvert.SerializeObject(dict);

						// Geometry types outside these six cases, such as a geometry collection,
						// produce no placemark and no log entry.
						switch (feature.Geometry.OgcGeometryType)
						{
							case OgcGeometryType.Point:
								string textString = null;
								var textStringFieldName = Settings.Default.TextStringFieldName;
								// Only single points get a label: the configured field's value,
								// with "<br>" removed, becomes the placemark name, while
								// multi-points are written unnamed.
								if (feature.Attributes.Exists(textStringFieldName) && feature.Attributes[textStringFieldName] != null)
								{
									textString = feature.Attributes[textStringFieldName].ToString();
									textString = textString.Replace("<br>", "");
								}
									
								WritePoint(folder, feature.Geometry as IPoint, textString, description, extendedData);
								break;
							case OgcGeometryType.MultiPoint:
								WriteMultiPoint(folder, feature, description, extendedData);
								break;
							case OgcGeometryType.LineString:
								WriteLineString(folder, feature.Geometry as ILineString, description, extendedData);
								break;
							case OgcGeometryType.MultiLineString:
								WriteMultiLineString(folder, feature, description, extendedData);
								break;
							case OgcGeometryType.Polygon:
								WritePolygon(folder, feature.Geometry as IPolygon, description, extendedData);
								break;
							case OgcGeometryType.MultiPolygon:
								WriteMultiPolygon(folder, feature, description, extendedData);
								break;
						}
					}
					catch (Exception ex)
					{
						// The feature is skipped and the loop goes on; placemarks already added
						// for its earlier parts stay in the folder.
						var fid = GetFeatureID(feature);
						_logs.AddLog(featureLayer.LayerName, fid, "无法转换坐标！", ex, LogLevel.Error);
					}
				}
				// The folder is added even when every feature failed, so such a layer still
				// appears as an empty folder.
				root.AddFeature(folder);
				featureLayer.SavePath = featureLayer.LayerName;
			}

			var kml = new Document();
			kml.AddFeature(root);
			// The whole output is held in memory until here; nothing is written to filePath before
			// the save below.
			var newKML = KmlFile.Create(kml, false);

			if (_isKmz)
			{
				var newKmz = KmzFile.Create(newKML);
				newKmz.Save(filePath);
			}
			else
			{
				using (var stream = File.Create(filePath))
				{
					newKML.Save(stream);
				}
			}

			#endregion


			return featureLayerCollection;
		}

		#endregion Public Methods

		#region Private Methods

		private void WritePoint(Folder root, IPoint point, string name = null, string description = null, ExtendedData extendedData = null)
		{
			if (point == null) return;
			// A missing height is set to 0 on the source point itself, so the caller's geometry is
			// changed.
			if (double.IsNaN(point.Z)) point.Z = 0;

			var geometry = new SharpKml.Dom.Point();
			// SharpKml's Vector takes latitude, longitude, altitude, so Y is passed first and X
			// second.
			geometry.Coordinate = new Vector(point.Y, point.X, point.Z);
			var placemark = new Placemark()
			{
				Geometry = geometry
			};
			if (name != null) placemark.Name = name;
			if (description != null)
			{
				placemark.Description = new Description();
				placemark.Description.Text = description;
			}
			if (extendedData != null) placemark.ExtendedData = extendedData;
			root.AddFeature(placemark);
		}

		private void WriteMultiPoint(Folder root, IFeature feature, string description = null, ExtendedData extendedData = null)
		{
			var multiPoint = feature.Geometry as IMultiPoint;
			if (multiPoint == null) return;
			foreach (IPoint point in multiPoint.Geometries)
			{
				// Parts carry no name, only the shared description and their own copy of the
				// attributes.
				WritePoint(root, point, null, description, extendedData == null ? null : extendedData.Clone());
			}
		}

		private void WriteLineString(Folder root, ILineString lineString, string description = null, ExtendedData extendedData = null)
		{
			if (lineString == null) return;
			var coordinates = new CoordinateCollection();
			foreach (var coord in lineString.Coordinates)
			{
				// As in WritePoint, NaN heights become 0 in the source coordinates and the axes
				// are passed in latitude, longitude order.
				if (double.IsNaN(coord.Z)) coord.Z = 0;
				coordinates.Add(new Vector(coord.Y, coord.X, coord.Z));
			}
			var geometry = new SharpKml.Dom.LineString();
			geometry.Coordinates = coordinates;
			var placemark = new Placemark()
			{
				Geometry = geometry
			};
			if (description != null)
			{
				placemark.Description = new Description();
				placemark.Description.Text = description;
			}
			if (extendedData != null) placemark.ExtendedData = extendedData;
			root.AddFeature(placemark);
		}

		private void WriteMultiLineString(Folder root, IFeature feature, string description = null, ExtendedData extendedData = null)
		{
			var multiLine = feature.Geometry as IMultiLineString;
			if (multiLine == null) return;
			foreach (ILineString line in multiLine.Geometries)
			{
				WriteLineString(root, line, description, extendedData == null ? null : extendedData.Clone());
			}
		}

		private void WritePolygon(Folder root, IPolygon polygon, string description = null, ExtendedData extendedData = null)
		{
			if (polygon == null) return;
			var coordinates = new CoordinateCollection();
			// The shell goes into the outer ring; each hole is written as its own inner boundary.
			foreach (var coord in polygon.ExteriorRing.Coordinates)
			{
				if (double.IsNaN(coord.Z)) coord.Z = 0;
				coordinates.Add(new Vector(coord.Y, coord.X, coord.Z));
			}

			var outerBoundary = new OuterBoundary();
			outerBoundary.LinearRing = new LinearRing();
			outerBoundary.LinearRing.Coordinates = coordinates;

			var polygon2 = new SharpKml.Dom.Polygon();
			polygon2.OuterBoundary = outerBoundary;
			foreach (var hole in polygon.InteriorRings)
			{
				var innerCoordinates = new CoordinateCollection();
				foreach (var coord in hole.Coordinates)
				{
					if (double.IsNaN(coord.Z)) coord.Z = 0;
					innerCoordinates.Add(new Vector(coord.Y, coord.X, coord.Z));
				}
				var innerBoundary = new InnerBoundary();
				innerBoundary.LinearRing = new LinearRing();
				innerBoundary.LinearRing.Coordinates = innerCoordinates;
				polygon2.AddInnerBoundary(innerBoundary);
			}
			// Extrude is set on every polygon whatever its heights.
			polygon2.Extrude = true;

			var placemark = new Placemark()
			{
				Geometry = polygon2
			};
			if (description != null)
			{
				placemark.Description = new Description();
				placemark.Description.Text = description;
			}
			if (extendedData != null) placemark.ExtendedData = extendedData;
			root.AddFeature(placemark);
		}

		private void WriteMultiPolygon(Folder root, IFeature feature, string description = null, ExtendedData extendedData = null)
		{
			var multiPolygon = feature.Geometry as IMultiPolygon;
			if (multiPolygon == null) return;
			foreach (IPolygon polygon in multiPolygon.Geometries)
			{
				WritePolygon(root, polygon, description, extendedData == null ? null : extendedData.Clone());
			}
		}

		#endregion Private Methods
	}
}
