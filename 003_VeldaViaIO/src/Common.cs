/*
 * Renames layers and files to avoid clashes, turns polyline bulge segments into arcs, draws random
 * colours within a brightness band, derives dBase field schemas from feature attributes, patches
 * WKT text, finds coordinate column pairs and maps type names. Schema building runs from
 * CreateFeatureLayer or the collection-level ParseField into the per-feature ParseField. That
 * method creates or widens fields through CreateField, IsInt, IsDouble and
 * GetNumberOfDecimalPlaces, and may rename attributes in place. A final pass then adds string
 * fields for attribute names that still have none. The only shared state is the cached assembly
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NetTopologySuite.Geometries;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using WW.Cad.Model.Entities;
using WW.Math;

namespace VeldaVia.IO
{
	/// <summary>
	/// Every member is static except GetUniqueFieldName and GetFieldName, which are instance
	/// methods; the one field is the _assemblyPath cache.
	/// </summary>
	internal class Common
	{
		/// <summary>
		/// Reports whether a fixed subdirectory exists below the application's base directory; the
		/// path is joined by plain string concatenation, not Path.Combine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GDAL_DLL_IsExist() => Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13502));

		/// <summary>
		/// Folder of the assembly that first reads this property, computed once and kept in
		/// _assemblyPath; later reads return the cached text whichever assembly calls.
		/// </summary>
		internal static string AssemblyPath
		{
			// NoInlining keeps the getter as its own frame, which GetCallingAssembly needs in
			// order to report the getter's caller rather than a caller further up.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty cache means the folder has not been computed yet.
				if (string.IsNullOrEmpty(Common._assemblyPath))
				{
					Assembly assembly = Assembly.GetCallingAssembly();
					Common._assemblyPath = Directory.GetParent(assembly.Location).FullName;
				}
				return Common._assemblyPath;
			}
		}

		/// <summary>
		/// Works in two passes over the same collection: first it trims each non-blank name and
		/// replaces every character of chs with '_', then it appends a counter to names that
		/// repeat, ignoring case. Blank names are skipped by both passes and take no part in the
		/// duplicate check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DealSpecialChar(FeatureLayerCollection featureLayerCollection, char[] chs)
		{
			foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
			{
				if (!string.IsNullOrWhiteSpace(featureLayer.LayerName))
				{
					// Trimming happens before any SourceLayerName is recorded, so a name that only
					// needed trimming gets no SourceLayerName from this pass.
					featureLayer.LayerName = featureLayer.LayerName.Trim();
					foreach (char value in chs)
					{
						if (featureLayer.LayerName.Contains(value))
						{
							// SourceLayerName is overwritten at each replaced character, so after
							// several replacements it holds the name as it stood before the last
							// one.
							featureLayer.SourceLayerName = featureLayer.LayerName;
							featureLayer.LayerName = featureLayer.LayerName.Replace(value, '_');
						}
					}
				}
			}
			// Names accepted so far in this pass; the check ignores case, so "Roads" and "ROADS"
			// clash.
			List<string> list = new List<string>();
			foreach (FeatureLayer featureLayer2 in featureLayerCollection.FeatureLayers)
			{
				if (!string.IsNullOrWhiteSpace(featureLayer2.LayerName))
				{
					string layerName = featureLayer2.LayerName;
					// The counter restarts at 1 for each layer, and the suffix is appended to the
					// name the layer had on entry, so candidates run base+text+1, base+text+2 and
					// so on until no accepted name matches.
					int num = 1;
					while (list.Any((string m) => m.Equals(featureLayer2.LayerName, StringComparison.OrdinalIgnoreCase)))
					{
						// SourceLayerName takes the candidate just rejected, which from the second
						// try on is already a suffixed name.
						featureLayer2.SourceLayerName = featureLayer2.LayerName;
						featureLayer2.LayerName = layerName + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13514) + num;
						num++;
					}
					list.Add(featureLayer2.LayerName);
				}
			}
		}

		/// <summary>
		/// Returns filePath unchanged when no file exists there. Otherwise it builds candidates in
		/// the same folder from the original file name, a fixed text, a counter starting at 1 and
		/// the original extension. Every candidate is built from the original path in text, so
		/// suffixes never stack: data.csv gives data+text+1.csv, then data+text+2.csv. File.Exists
		/// is false for directories, so a folder with a candidate's name does not block it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetUniqueFilePath(string filePath)
		{
			string text = filePath;
			int num = 1;
			while (File.Exists(filePath))
			{
				filePath = Path.Combine(Path.GetDirectoryName(text), string.Concat(new object[]
				{
					Path.GetFileNameWithoutExtension(text),
					eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13520),
					num,
					Path.GetExtension(text)
				}));
				num++;
			}
			return filePath;
		}

		/// <summary>
		/// Places the arc centre on the chord's perpendicular bisector, at signed distance c(1 −
		/// b²)/(4b) from the midpoint, where c is the chord length and b the bulge. The centre lies
		/// left of the start-to-end direction when 0 &lt; b &lt; 1 or b &lt; −1. Start and end
		/// angles are measured from +x, in radians.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DxfArc BulgeToArc(DxfVertex2D startPoint, DxfVertex2D endPoint, double bulge)
		{
			// Chord length c, the straight distance between the two vertices.
			double num = Math.Sqrt(Math.Pow(startPoint.X - endPoint.X, 2.0) + Math.Pow(startPoint.Y - endPoint.Y, 2.0));
			double num2 = 0.25 * num * (1.0 + Math.Pow(bulge, 2.0)) / bulge;
			// Signed distance from the midpoint to the centre. Example: start (0,0), end (2,0) and
			// bulge 0.5 give 0.25·2·0.75/0.5 = 0.75. A zero bulge divides by zero in floating
			// point, which yields infinite or NaN values rather than an exception.
			double num3 = 0.25 * num * (1.0 - Math.Pow(bulge, 2.0)) / bulge;
			DxfVertex2D dxfVertex2D = new DxfVertex2D();
			// (sy − ey, ex − sx) is the chord direction turned a quarter turn counter-clockwise
			// and has length c, so dividing by c scales it to the signed distance; the example
			// gives centre (1, 0.75).
			dxfVertex2D.X = (startPoint.X + endPoint.X) / 2.0 + num3 / num * (startPoint.Y - endPoint.Y);
			dxfVertex2D.Y = (startPoint.Y + endPoint.Y) / 2.0 + num3 / num * (endPoint.X - startPoint.X);
			// The radius is the distance from the start point to the centre: 1.25 in the example,
			// which matches (c/2)/sin(2·atan 0.5).
			double num4 = new Coordinate(startPoint.X, startPoint.Y).Distance(new Coordinate(dxfVertex2D.X, dxfVertex2D.Y));
			double num5 = (startPoint.X - dxfVertex2D.X) / num4;
			// Clamps the cosine to [−1, 1] so that rounding cannot push Acos out of its domain and
			// return NaN.
			if (num5 > 1.0)
			{
				num5 = 1.0;
			}
			if (num5 < -1.0)
			{
				num5 = -1.0;
			}
			// Acos only covers 0..π, so a start point below the centre is mapped to 2π − angle.
			// Example: cos = −0.8 gives 2.498, and the start lies below the centre, so the start
			// angle is 3.785.
			double num6 = Math.Acos(num5);
			double num7 = startPoint.Y - dxfVertex2D.Y;
			if (num7 < 0.0)
			{
				num6 = 6.283185307179586 - num6;
			}
			// The end angle is found the same way: in the example cos = 0.8 gives 0.644.
			double num8 = (endPoint.X - dxfVertex2D.X) / num4;
			if (num8 > 1.0)
			{
				num8 = 1.0;
			}
			if (num8 < -1.0)
			{
				num8 = -1.0;
			}
			double num9 = Math.Acos(num8);
			double num10 = endPoint.Y - dxfVertex2D.Y;
			// Below the centre, a non-negative bulge maps the end angle to 2π − angle (5.640 in
			// the example), while a negative bulge negates it, so the end angle can come out
			// negative.
			if (num10 < 0.0)
			{
				if (bulge >= 0.0)
				{
					num9 = 6.283185307179586 - num9;
				}
				else
				{
					num9 = -num9;
				}
			}
			return new DxfArc(new Point3D(dxfVertex2D.X, dxfVertex2D.Y, 0.0), num4, num6, num9);
		}

		/// <summary>
		/// Builds the same kind of arc by another route. It finds both circle centres that pass
		/// through the two points, using the radius given by the included angle, and picks one from
		/// the chord direction and from the sign and size of the bulge. The sweep direction is
		/// returned in isCCW. A zero bulge returns null and leaves isCCW untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DxfArc BulgeToArc(DxfVertex2D startPoint, DxfVertex2D endPoint, double bulge, ref bool isCCW)
		{
			double num = 0.0;
			num = bulge;
			DxfArc result;
			if (0.0 != num)
			{
				// Included angle θ = 4·atan|b|: b = 0.5 gives 1.855 rad, and b = 1 gives π, a half
				// circle.
				double num2 = 4.0 * Math.Atan(Math.Abs(num));
				double num3 = startPoint.X;
				double num4 = startPoint.Y;
				double num5 = endPoint.X;
				double num6 = endPoint.Y;
				double num7 = Math.Sqrt(Math.Pow(num3 - num5, 2.0) + Math.Pow(num4 - num6, 2.0));
				// Radius r = (c/2)/sin(θ/2); for the chord (0,0)–(2,0) with b = 0.5 this is 1/0.8
				// = 1.25.
				double num8 = Math.Abs(0.5 * num7 / Math.Sin(0.5 * num2));
				double num9 = 0.0;
				double num10 = 0.0;
				double num11 = 0.0;
				double num12 = 0.0;
				// Chord slope k. A vertical chord gives ±infinity here, and −1/±infinity is ±0 in
				// the next branch, so that case is still solved with a horizontal bisector. Two
				// coincident points make the slope NaN.
				double num13 = (num6 - num4) / (num5 - num3);
				if (num13 == 0.0)
				{
					// Horizontal chord: both centres sit at the midpoint's x, ±sqrt(r² − c²/4)
					// away from the chord line; the example gives (1, 0.75) and (1, −0.75).
					num9 = (num3 + num5) / 2.0;
					num11 = (num3 + num5) / 2.0;
					num10 = num4 + Math.Sqrt(num8 * num8 - (num3 - num5) * (num3 - num5) / 4.0);
					num12 = num6 - Math.Sqrt(num8 * num8 - (num3 - num5) * (num3 - num5) / 4.0);
				}
				else
				{
					// Centres lie on y = k'(x − mx) + my with k' = −1/k. Putting this into the
					// condition that the centre is r from both points gives (1 + k'²)(x − mx)² =
					// r² − (c/2)², which is solved below as a quadratic.
					double num14 = -1.0 / num13;
					double num15 = (num3 + num5) / 2.0;
					double num16 = (num4 + num6) / 2.0;
					double num17 = 1.0 + num14 * num14;
					double num18 = -2.0 * num15 - num14 * num14 * (num3 + num5);
					double num19 = num15 * num15 + num14 * num14 * (num3 + num5) * (num3 + num5) / 4.0 - (num8 * num8 - ((num15 - num3) * (num15 - num3) + (num16 - num4) * (num16 - num4)));
					// The +sqrt root gives the centre with the larger x (num9, num10); the −sqrt
					// root gives the one with the smaller x (num11, num12).
					num9 = (-1.0 * num18 + Math.Sqrt(num18 * num18 - 4.0 * num17 * num19)) / (2.0 * num17);
					num11 = (-1.0 * num18 - Math.Sqrt(num18 * num18 - 4.0 * num17 * num19)) / (2.0 * num17);
					num10 = num14 * num9 - num14 * num15 + num16;
					num12 = num14 * num11 - num14 * num15 + num16;
				}
				bool flag;
				// True when the included angle is at most π, that is, when the arc is no longer
				// than a half circle.
				if (Math.Abs(num) <= 1.0)
				{
					flag = true;
				}
				else
				{
					flag = false;
				}
				int num20;
				// 2 marks a negative bulge and 3 a positive one; a zero bulge never reaches this
				// point.
				if (0.0 > num)
				{
					num20 = 2;
				}
				else
				{
					num20 = 3;
				}
				// Chord direction in degrees, negated when the chord points downward, so it lies
				// between −180 and 180; a chord pointing straight along −x gives exactly 180.
				double num21 = Math.Acos((1.0 * (num5 - num3) + 0.0 * (num6 - num4)) / num7) * 180.0 / 3.141592653589793;
				double num22 = 0.0;
				double num23 = 0.0;
				if (num6 - num4 < 0.0)
				{
					num21 *= -1.0;
				}
				// The centre choice flips between these two direction halves and again between
				// minor and major arcs. Checked case by case, it puts the centre left of start→end
				// when 0 < b ≤ 1 or b < −1, and right otherwise. Example: the chord (0,0)→(2,0)
				// has direction 0, so the else branch runs, and a positive minor bulge picks (1,
				// 0.75).
				if (0.0 < num21 && num21 < 180.0 || num21 == 180.0)
				{
					if (num20 == 2)
					{
						if (flag)
						{
							num22 = num9;
							num23 = num10;
						}
						else
						{
							num22 = num11;
							num23 = num12;
						}
					}
					else if (num20 == 3)
					{
						if (flag)
						{
							num22 = num11;
							num23 = num12;
						}
						else
						{
							num22 = num9;
							num23 = num10;
						}
					}
				}
				else if (num20 == 2)
				{
					if (flag)
					{
						num22 = num11;
						num23 = num12;
					}
					else
					{
						num22 = num9;
						num23 = num10;
					}
				}
				else if (num20 == 3)
				{
					if (flag)
					{
						num22 = num9;
						num23 = num10;
					}
					else
					{
						num22 = num11;
						num23 = num12;
					}
				}
				// Angles are computed as in the other overload, except that an end point below the
				// centre always maps to 2π − angle, so both angles stay within [0, 2π].
				double num24 = (num3 - num22) / num8;
				if (num24 > 1.0)
				{
					num24 = 1.0;
				}
				if (num24 < -1.0)
				{
					num24 = -1.0;
				}
				double num25 = Math.Acos(num24);
				double num26 = num4 - num23;
				if (num26 < 0.0)
				{
					num25 = 6.283185307179586 - num25;
				}
				double num27 = (num5 - num22) / num8;
				if (num27 > 1.0)
				{
					num27 = 1.0;
				}
				if (num27 < -1.0)
				{
					num27 = -1.0;
				}
				double num28 = Math.Acos(num27);
				double num29 = num6 - num23;
				if (num29 < 0.0)
				{
					num28 = 6.283185307179586 - num28;
				}
				DxfArc result2 = new DxfArc(new Point3D(num22, num23, 0.0), num8, num25, num28);
				// A positive bulge is reported as counter-clockwise and a negative one as
				// clockwise.
				if (0.0 > num)
				{
					isCCW = false;
				}
				else
				{
					isCCW = true;
				}
				result = result2;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Draws random RGB colours until the luma 0.299R + 0.587G + 0.114B falls within [start,
		/// end]. Both bounds must lie in 0..255 with start ≤ end, or an exception is thrown before
		/// any draw. A narrow band can take many draws: 255..255 is met only by white, which comes
		/// up about once in 16.7 million draws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color MarkColor(int start, int end)
		{
			if (start < 0 || start > 255)
			{
				throw new Exception(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13526));
			}
			if (end < 0 || end > 255)
			{
				throw new Exception(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13564));
			}
			if (start > end)
			{
				throw new Exception(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13602));
			}
			// Each call seeds its own generator from the hash of a new GUID, so calls made in
			// quick succession get differing seeds.
			Random random = new Random(Guid.NewGuid().GetHashCode());
			int num;
			int num2;
			int num3;
			double num4;
			bool flag;
			do
			{
				// The upper bound of Next is exclusive, so each channel is 0..255. Example:
				// (100,150,200) gives luma 29.9 + 88.05 + 22.8 = 140.75.
				num = random.Next(0, 256);
				num2 = random.Next(0, 256);
				num3 = random.Next(0, 256);
				num4 = (299 * num + 587 * num2 + 114 * num3) / 1000.0;
				flag = (num4 >= start && num4 <= end);
			}
			while (!flag);
			return Color.FromArgb(num, num2, num3);
		}

		/// <summary>
		/// Builds a layer named layerName from the features that have a geometry and derives its
		/// dBase fields from their attributes. If AddFeature throws for a feature, the error is
		/// logged, but that feature's attributes are still parsed, so its fields can exist without
		/// the feature. Failures are logged only when logs is not null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FeatureLayer CreateFeatureLayer(string layerName, IEnumerable<IFeature> features, LogCollection logs)
		{
			List<string> list = new List<string>();
			FeatureLayer featureLayer = new FeatureLayer(layerName);
			foreach (IFeature feature in features)
			{
				// A feature without geometry is dropped entirely, attributes included.
				if (feature.Geometry == null)
				{
					continue;
				}
				try
				{
					featureLayer.AddFeature(feature);
				}
				catch (Exception exception)
				{
					if (logs != null)
					{
						logs.AddLog(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13630), exception, LogLevel.Warning);
					}
				}
				try
				{
					// ParseField can rename attributes in the table, so names are collected after
					// it has run, which picks up the renamed ones.
					Common.ParseField(featureLayer, feature.Attributes);
					for (int i = 0; i < feature.Attributes.Count; i++)
					{
						string text = feature.Attributes.GetNames()[i];
						// Keeps first-seen order without duplicates; List.Contains makes each
						// check linear in the number of names.
						if (!list.Contains(text))
						{
							list.Add(text);
						}
					}
				}
				catch (Exception exception2)
				{
					if (logs != null)
					{
						logs.AddLog(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13650), exception2, LogLevel.Warning);
					}
				}
			}
			// Attribute names that still have no field, for example because every value was null
			// or field creation failed, get a string field. This check ignores case, while
			// ParseField matches field names case-sensitively.
			foreach (string attributeName in list)
			{
				if (!featureLayer.Fields.Any((DbaseFieldDescriptor m) => m.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase)))
				{
					try
					{
						DbaseFieldDescriptor field = Common.CreateField(attributeName, null, typeof(string));
						featureLayer.AddField(field);
					}
					catch
					{
					}
				}
			}
			return featureLayer;
		}

		/// <summary>
		/// Applies the per-feature field inference to layers that are already filled, then adds
		/// string fields for attribute names that still have none. Features are not filtered by
		/// geometry here, and an exception from the per-feature step is not caught, so it ends the
		/// whole pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ParseField(FeatureLayerCollection featureLayerCollection)
		{
			foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
			{
				// Names are gathered per layer, so a field is added only to the layers whose
				// features carry that attribute.
				List<string> list = new List<string>();
				foreach (IFeature feature in featureLayer.Features)
				{
					Common.ParseField(featureLayer, feature.Attributes);
					for (int i = 0; i < feature.Attributes.Count; i++)
					{
						string text = feature.Attributes.GetNames()[i];
						if (!list.Contains(text))
						{
							list.Add(text);
						}
					}
				}
				foreach (string attributeName in list)
				{
					if (!featureLayer.Fields.Any((DbaseFieldDescriptor m) => m.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase)))
					{
						try
						{
							DbaseFieldDescriptor field = Common.CreateField(attributeName, null, typeof(string));
							featureLayer.AddField(field);
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Infers or adjusts one field for each attribute of a single feature. A null layer or
		/// table returns at once. Null values are skipped, so an attribute seen only with nulls
		/// gets no field here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ParseField(FeatureLayer featureLayer, IAttributesTable attributesTable)
		{
			if (featureLayer == null || attributesTable == null)
			{
				return;
			}
			for (int i = 0; i < attributesTable.Count; i++)
			{
				// The name and the value are read at the same index, which relies on GetNames and
				// GetValues listing attributes in one order.
				string name = attributesTable.GetNames()[i];
				object obj = ((object[])attributesTable.GetValues())[i];
				if (obj != null)
				{
					Type type = obj.GetType();
					// The lookup is case-sensitive, and the first non-null value seen for a name
					// fixes the field's type.
					DbaseFieldDescriptor dbaseFieldDescriptor = featureLayer.Fields.FirstOrDefault((DbaseFieldDescriptor m) => m.Name.Equals(name));
					if (dbaseFieldDescriptor == null)
					{
						try
						{
							// A new field is typed from this value; any failure is swallowed, and
							// the attribute then stays without a field.
							dbaseFieldDescriptor = Common.CreateField(name, obj, type);
							featureLayer.AddField(dbaseFieldDescriptor);
						}
						catch
						{
						}
					}
					else if (!dbaseFieldDescriptor.Type.Equals(type))
					{
						// Conflict rules: integer meeting integer and floating meeting floating
						// keep the field as it is; an integer field meeting a floating value is
						// widened to the double dBase type; a floating field meeting an integer
						// value is kept; any other mix moves the value to a new attribute.
						if (Common.IsInt(dbaseFieldDescriptor.Type) && Common.IsInt(type))
						{
						}
						else if (Common.IsDouble(dbaseFieldDescriptor.Type) && Common.IsDouble(type))
						{
						}
						else if (Common.IsInt(dbaseFieldDescriptor.Type) && Common.IsDouble(type))
						{
							dbaseFieldDescriptor.DbaseType = DbaseFieldDescriptor.GetDbaseType(typeof(double));
						}
						else if (!Common.IsDouble(dbaseFieldDescriptor.Type) || !Common.IsInt(type))
						{
							// The new name is the old one, a fixed text and the first three
							// characters of the value's type name, or of a fixed text for
							// integers; a String value gives a suffix ending in "Str".
							string text = type.Name;
							if (Common.IsInt(type))
							{
								text = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13666);
							}
							// The table itself is changed: the value leaves the old name, so the
							// original field keeps only values of its first type.
							attributesTable.DeleteAttribute(name);
							name = name + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13676) + text.Substring(0, 3);
							attributesTable.AddAttribute(name, obj);
							if (!featureLayer.Fields.Any((DbaseFieldDescriptor m) => m.Name.Equals(name)))
							{
								try
								{
									dbaseFieldDescriptor = Common.CreateField(name, obj, type);
									featureLayer.AddField(dbaseFieldDescriptor);
								}
								catch
								{
								}
							}
							else
							{
								// An existing field with the new name is reused whatever its type;
								// only its decimal count may grow to fit this value.
								dbaseFieldDescriptor = featureLayer.Fields.First((DbaseFieldDescriptor m) => m.Name.Equals(name));
								string fullName;
								if ((fullName = type.ToString()) != null && (fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13682) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13714) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13744)))
								{
									// DecimalCount only ever grows, so it ends at the largest
									// count seen among the values.
									int numberOfDecimalPlaces = Common.GetNumberOfDecimalPlaces(obj.ToString());
									if (numberOfDecimalPlaces > dbaseFieldDescriptor.DecimalCount)
									{
										dbaseFieldDescriptor.DecimalCount = numberOfDecimalPlaces;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Signed and unsigned 16-, 32- and 64-bit integers count here; byte and sbyte do not, so
		/// in ParseField they fall to the rename rule.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInt(Type type) => type.Equals(typeof(short)) || type.Equals(typeof(int)) || type.Equals(typeof(long)) || type.Equals(typeof(ushort)) || type.Equals(typeof(uint)) || type.Equals(typeof(ulong));

		/// <summary>
		/// float, double and decimal make up the floating group used by ParseField's widening
		/// rules.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDouble(Type type) => type.Equals(typeof(float)) || type.Equals(typeof(double)) || type.Equals(typeof(decimal));

		/// <summary>
		/// Counts the significant fraction digits in a number's text, ignoring trailing zeros. A
		/// text with exactly one '.' whose fraction lacks a checked text (compared in upper case)
		/// takes the direct path; anything else takes the '-' path below. Examples: "12.3400" gives
		/// 2, "1.000" gives 0 and "12" gives 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetNumberOfDecimalPlaces(string decimalV)
		{
			int num = 0;
			string[] array = decimalV.Split(new char[]
			{
				'.'
			}, StringSplitOptions.RemoveEmptyEntries);
			if (array.Length == 2 && array[1].Length > 0 && !array[1].ToUpper().Contains(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13774)))
			{
				// Walks back over trailing zeros: for "3400" it stops at i = 1, giving 2 digits;
				// for "000" i ends at −1, giving 0.
				int i = array[1].Length - 1;
				while (array[1][i] == '0' && i-- > 0)
				{
				}
				num = i + 1;
			}
			else
			{
				// The integer after '-' is added to the significant fraction digits of the part
				// before it, with that part's last character dropped. A text made of 1.25, one
				// more character and -05 gives 5 + 2 = 7. A leading minus is removed by
				// RemoveEmptyEntries, and the text must not be empty, since array[0] is read.
				array = decimalV.Split(new char[]
				{
					'-'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length == 2 && array[1].Length > 0)
				{
					num = int.Parse(array[1]);
				}
				decimalV = array[0].Substring(0, array[0].Length - 1);
				array = decimalV.Split(new char[]
				{
					'.'
				});
				if (array.Length == 2 && array[1].Length > 0)
				{
					int j = array[1].Length - 1;
					while (array[1][j] == '0' && j-- > 0)
					{
					}
					num = num + j + 1;
				}
			}
			return num;
		}

		/// <summary>
		/// Takes a name ending in '_' and a number and raises the number to get a name for the
		/// given type, returning an existing candidate if it already has the same type. Names
		/// without such a numeric tail go to GetFieldName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetUniqueFieldName(FeatureLayer featureLayer, string name, Type type)
		{
			// A '_' at index 0, or none at all, counts as having no numeric tail.
			int num = name.LastIndexOf('_');
			if (num <= 0)
			{
				name = this.GetFieldName(featureLayer, name, type);
			}
			else
			{
				string s = name.Substring(0, num);
				string s2 = name.Substring(num + 1);
				num = 1;
				int num2;
				if (!int.TryParse(s2, out num2))
				{
					name = this.GetFieldName(featureLayer, name, type);
				}
				else
				{
					// Example: "road_2" starts from the prefix "road", a fixed text and 3.
					name = s + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13780) + (num2 + num);
					// While the candidate exists with another type, the name is rebuilt before the
					// counter moves on, so the first pass produces the same candidate again and
					// later passes try n + 2, n + 3 and so on. A match with the same type ends the
					// loop and is returned.
					while (featureLayer.Fields.Any((DbaseFieldDescriptor m) => m.Name.Equals(name)))
					{
						if (featureLayer.Fields.First((DbaseFieldDescriptor m) => m.Name.Equals(name)).Type.Equals(type))
						{
							break;
						}
						name = s + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13786) + (num2 + num);
						num++;
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Counts up from 1 while a field built from name, an appended text and the counter exists
		/// with a type other than type. It stops at the first free counter or at a field with the
		/// same type, then returns name, an appended text and that counter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldName(FeatureLayer featureLayer, string name, Type type)
		{
			int index = 1;
			while (featureLayer.Fields.Any((DbaseFieldDescriptor m) => m.Name.Equals(name + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27210) + index)))
			{
				if (featureLayer.Fields.First((DbaseFieldDescriptor m) => m.Name.Equals(name + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27204) + index)).Type.Equals(type))
				{
					break;
				}
				index++;
			}
			name = name + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13792) + index;
			return name;
		}

		/// <summary>
		/// Gets the field from the library's type mapping. For three listed type names, the decimal
		/// count comes from value's text through GetNumberOfDecimalPlaces, so value must not be
		/// null for those types; a value printing as 3.25 gives 2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DbaseFieldDescriptor CreateField(string name, object value, Type type)
		{
			DbaseFieldDescriptor dbaseField = DbaseFieldDescriptor.GetDbaseField(name, type);
			string fullName;
			if ((fullName = type.ToString()) != null && (fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13798) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13830) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13860)))
			{
				dbaseField.DecimalCount = Common.GetNumberOfDecimalPlaces(value.ToString());
			}
			return dbaseField;
		}

		/// <summary>
		/// Builds the descriptor directly from the name and the mapped dBase type, with no sample
		/// value, and fixes the decimal count at 3 for three listed type names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DbaseFieldDescriptor CreateField(string fieldName, Type fieldType)
		{
			DbaseFieldDescriptor dbaseFieldDescriptor = new DbaseFieldDescriptor
			{
				Name = fieldName,
				DbaseType = DbaseFieldDescriptor.GetDbaseType(fieldType)
			};
			string fullName;
			if ((fullName = fieldType.ToString()) != null && (fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13890) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13922) || fullName == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13952)))
			{
				dbaseFieldDescriptor.DecimalCount = 3;
			}
			return dbaseFieldDescriptor;
		}

		/// <summary>
		/// Returns null for blank text or for one fixed text. Otherwise it removes every occurrence
		/// of one text, then adds text around the last occurrence of a marker (matched ignoring
		/// case), or just before the final character when the marker is absent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string DealWKT(string wkt)
		{
			string result;
			if (string.IsNullOrWhiteSpace(wkt))
			{
				result = null;
			}
			else if (wkt == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(13982))
			{
				result = null;
			}
			else
			{
				wkt = wkt.Replace(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14062), "");
				int num = wkt.LastIndexOf(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14068), StringComparison.OrdinalIgnoreCase);
				if (num == -1)
				{
					wkt = wkt.Insert(wkt.Length - 1, eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14080));
				}
				else
				{
					// Positions are counted from the marker's start: the character 7 places on is
					// tested for a quote, and text is inserted 6 places on; this needs a character
					// to exist at marker + 7.
					if (wkt.Length > num + 7)
					{
						if (wkt[num + 7] != '"')
						{
							wkt = wkt.Insert(num + 6, eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14132));
						}
						// The search starts at the marker, which the earlier insertion, made after
						// it, leaves in place; text is added before the match unless a quote
						// already precedes it.
						int num2 = wkt.IndexOf(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14138), num);
						if (num2 > -1 && wkt[num2 - 1] != '"')
						{
							wkt = wkt.Insert(num2, eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14144));
						}
					}
				}
				result = wkt;
			}
			return result;
		}

		/// <summary>
		/// Tries fixed pairs of lowercase column names in order; the first pair with both names
		/// present sets xColName and yColName, keeping the columns' own spelling. The result is
		/// true only if both columns' lowercased type names are in an accepted list. On false, the
		/// out names may still hold the pair found, or stay empty when no pair matched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsGeometryLayer(List<Column> columns, out string xColName, out string yColName)
		{
			xColName = string.Empty;
			yColName = string.Empty;
			if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26872)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26878)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26884)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26890)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26896)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26906)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26916)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26926)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26936)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26946)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26956)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26966)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26976)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(26998)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27018)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27040)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27060)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27068)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27076)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27084)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27092)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27106)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27120)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27134)).ColumnName;
			}
			else if (columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27148)) && columns.Any((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27162)))
			{
				xColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27176)).ColumnName;
				yColName = columns.First((Column m) => m.ColumnName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(27190)).ColumnName;
			}
			if (!string.IsNullOrWhiteSpace(xColName) && !string.IsNullOrWhiteSpace(yColName))
			{
				string xColName1 = xColName.ToLower();
				string yColName1 = yColName.ToLower();
				// Columns are looked up again by lowercase name; if two names differ only in case,
				// the first one decides the type check.
				Column column = columns.FirstOrDefault((Column m) => m.ColumnName.ToLower() == xColName1);
				Column column2 = columns.FirstOrDefault((Column m) => m.ColumnName.ToLower() == yColName1);
				if (column != null && column2 != null && ((column.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14150) || column.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14164) || column.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14176) || column.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14194) || column.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14212)) && (column2.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14228) || column2.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14242) || column2.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14254) || column2.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14272) || column2.TypeName.ToLower() == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14290))))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares the lowercased type name against a chain of fixed texts, and the first matching
		/// branch gives the result text; if nothing matches, one default text is returned. A null
		/// type throws at ToLower.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ChangeToCSharpType(string type)
		{
			string result = string.Empty;
			string text = type.ToLower();
			if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14306))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15140);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14318))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15168);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14328))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15196);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14340))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15224);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14352))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15252);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14368))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15280);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14378))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15308);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14388))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15336);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14398))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15364);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14410))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15394);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14426))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15424);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14436))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15456);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14452))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15488);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14464))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15520);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14482))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15552);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14494))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15582);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14514))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15616);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14526))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15650);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14548))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15684);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14574))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15718);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14594))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15752);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14606))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15786);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14624))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15818);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14640))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15848);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14656))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15878);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14670))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15908);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14686))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15938);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14700))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15968);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14714))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16000);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14728))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16030);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14742))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16060);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14760))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16092);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14778))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16122);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14798))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16152);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14810))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16182);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14840))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16216);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14860))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16244);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14884))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16276);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14902))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16302);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14938))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16328);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14950))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16354);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14972))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16384);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(14990))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16414);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15002))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16444);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15026))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16474);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15046))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16504);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15060))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16534);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15076))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16564);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15092))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16594);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15104))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16624);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15118))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16654);
			}
			else if (text == eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(15128))
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16684);
			}
			else
			{
				result = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(16714);
			}
			return result;
		}

		/// <summary>
		/// Cache behind AssemblyPath, shared by all callers for the life of the application domain.
		/// </summary>
		private static string _assemblyPath;
	}
}
