/*
 * Reads a delimited text file of surveyed points into a single feature layer named after the file.
 * Read first counts lines with CountLines so it can report progress, then parses each line into a
 * point and logs the lines it cannot use. It then turns the collected points into point features,
 * one line string or one polygon, according to Settings.Default.CoordListConvertType. _logs is
 * cleared at the start of every call, so it only holds warnings from the latest read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using GeoAPI.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace VeldaVia.IO
{
	public class DatReader : ReaderBase
	{
		/// <summary>
		/// Raised once per input line with the fraction of lines visited so far; the sender
		/// argument is the file path.
		/// </summary>
		[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public override event ProgressEventHandler Progress;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override FeatureLayerCollection Read(string filePath)
		{
			if (!File.Exists(filePath))
			{
				throw new FileNotFoundException("文件不存在：", filePath);
			}
			this._logs.Clear();
			float num = 0f;
			float num4 = 0f;
			// The total comes from a separate full pass over the file. An empty file still counts
			// as 1, so the progress fraction never divides by zero.
			num4 = (float)this.CountLines(filePath);
			FeatureLayer featureLayer;
			FeatureLayerCollection result;
			using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
			{
				featureLayer = new FeatureLayer(Path.GetFileNameWithoutExtension(filePath));
				List<Point> list = new List<Point>();
				while (!streamReader.EndOfStream)
				{
					// num is the 1-based line number, used both for progress and in skip warnings.
					num += 1f;
					if (this.Progress != null)
					{
						this.Progress(filePath, new ProgressEventArgs(num / num4, 0, 0, null));
					}
					string text = streamReader.ReadLine();
					// Each separator splits on its own, so adjacent separators leave empty fields.
					// A line with two spaces between values therefore yields more than five fields
					// and is skipped.
					string[] array = text.Split(new char[]
					{
						',',
						' ',
						'，',
						'、',
						'\t'
					});
					// Exactly five fields are expected: name, an ignored second field, X, Y and Z.
					// For example "P1,,3500.12,4200.50,12.3" yields point P1 at (3500.12, 4200.50,
					// 12.3).
					if (array.Length == 5)
					{
						double num2;
						double num3;
						// X and Y each pass if they parse as numbers or contain degree notation;
						// the degree form is converted below and overrides any parsed value.
						if ((double.TryParse(array[2], out num2) || DegreesTransfer.IsContainDegrees(array[2])) && (double.TryParse(array[3], out num3) || DegreesTransfer.IsContainDegrees(array[3])))
						{
							string text2 = array[0];
							// A blank name falls back to the line number, e.g. "3" for the third
							// line.
							if (string.IsNullOrWhiteSpace(text2))
							{
								text2 = num.ToString();
							}
							if (DegreesTransfer.IsContainDegrees(array[2]))
							{
								num2 = DegreesTransfer.ConvertDegreesToDigital(array[2]);
							}
							if (DegreesTransfer.IsContainDegrees(array[3]))
							{
								num3 = DegreesTransfer.ConvertDegreesToDigital(array[3]);
							}
							double num5 = 0.0;
							// An unparsable or empty fifth field leaves Z at 0 instead of
							// rejecting the line.
							double.TryParse(array[4], out num5);
							Point item = new Point(text2, num2, num3, num5);
							list.Add(item);
						}
						else if (num > 1f)
						{
							this._logs.AddLog(string.Format("跳过当前行：第{0}行", num), LogLevel.Warning);
						}
					}
					else if (num > 1f)
					{
						this._logs.AddLog(string.Format("跳过当前行：第{0}行", num), LogLevel.Warning);
					}
				}
				// The setting chooses the geometry. A value other than point, line or polygon
				// leaves the layer without features, but the layer is still returned.
				if (Settings.Default.CoordListConvertType.Equals("point", StringComparison.OrdinalIgnoreCase))
				{
					// Only a string "No" field is defined, and each point's name is stored in it.
					DbaseFieldDescriptor dbaseField = DbaseFieldDescriptor.GetDbaseField("No", Type.GetType("System.String"));
					featureLayer.AddField(dbaseField);
					foreach (Point point in list)
					{
						AttributesTable attributesTable = new AttributesTable();
						attributesTable.AddAttribute("No", point.NO);
						featureLayer.AddFeature(new Feature(point, attributesTable));
					}
				}
				else if (Settings.Default.CoordListConvertType.Equals("line", StringComparison.OrdinalIgnoreCase))
				{
					// A line string needs at least two points; with fewer, only a warning is
					// logged.
					if (list.Count > 1)
					{
						List<Coordinate> coords = new List<Coordinate>();
						list.ForEach(delegate(Point p)
						{
							coords.Add(new Coordinate(p.X, p.Y, p.Z));
						});
						// All points form one feature in file order, with no attributes.
						ILineString lineString = new LineString(coords.ToArray());
						featureLayer.AddFeature(new Feature(lineString, new AttributesTable()));
					}
					else
					{
						this._logs.AddLog("DAT 格式中无议转换为【线】图层的数据", LogLevel.Warning);
					}
				}
				else if (Settings.Default.CoordListConvertType.Equals("polygon", StringComparison.OrdinalIgnoreCase))
				{
					if (list.Count > 2)
					{
						List<Coordinate> coords = new List<Coordinate>();
						list.ForEach(delegate(Point p)
						{
							coords.Add(new Coordinate(p.X, p.Y, p.Z));
						});
						// The ring is closed by repeating the first coordinate when the last one
						// differs. Three points A, B, C become A, B, C, A, the four coordinates a
						// linear ring needs.
						if (!coords[0].Equals(coords[coords.Count - 1]))
						{
							coords.Add(coords[0]);
						}
						Polygon geometry = new Polygon(new LinearRing(coords.ToArray()));
						featureLayer.AddFeature(new Feature(geometry, new AttributesTable()));
					}
					else
					{
						this._logs.AddLog("DAT 格式中无议转换为【面】图层的数据", LogLevel.Warning);
					}
				}
				// The result holds exactly one layer, which may have no features.
				result = new FeatureLayerCollection
				{
					FeatureLayers = new List<FeatureLayer>
					{
						featureLayer
					}
				};
			}
			return result;
		}

		/// <summary>
		/// Counts the '\n'-separated parts of the whole text, so a file ending in a newline counts
		/// one more than the lines Read visits. For example "a\nb\n" gives 3, and the last progress
		/// value is 2/3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int CountLines(string filePath)
		{
			int result;
			using (StreamReader streamReader = new StreamReader(filePath, Encoding.Default))
			{
				result = streamReader.ReadToEnd().Split(new char[]
				{
					'\n'
				}).Length;
			}
			return result;
		}
	}
}
