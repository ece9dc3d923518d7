/*
 * Loads a spreadsheet into a DataTable through ExcelHelper and turns each row into a point.
 * Columns are interpreted by their count: two columns are X and Y; three are read per row either
 * as number, X, Y or as X, Y, Z; four or more are number, X, Y, Z, and any further columns are
 * kept as attributes. The points then become point features, one line string or one polygon,
 * according to Settings.Default.CoordListConvertType. Rows that cannot be read are logged in
 * _logs, which every call clears first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using Point = NetTopologySuite.Geometries.Point;

namespace VeldaVia.IO
{
	public class ExcelReader : ReaderBase
	{
		/// <summary>
		/// Raised once per data row with the fraction of rows processed; the sender argument is the
		/// file path.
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
			ExcelHelper excelHelper = new ExcelHelper(filePath);
			DataTable dataTable = excelHelper.ExcelToDataTable(null, null);
			excelHelper.Dispose();
			float num = 0f;
			float num4 = 0f;
			num4 = (float)dataTable.Rows.Count;
			// A table with no rows returns null rather than an empty collection, so callers must
			// handle null. The count in this log message is always 0.
			if (num4 == 0f)
			{
				this._logs.AddLog(string.Format("文件中无点图层有效数据：{0}", num), LogLevel.Warning);
				return null;
			}
			FeatureLayer featureLayer = new FeatureLayer(Path.GetFileNameWithoutExtension(filePath));
			List<Point> list = new List<Point>();
			// The row each point was read from; skipped rows have no point.
			List<DataRow> rows = new List<DataRow>();
			foreach (object obj in dataTable.Rows)
			{
				DataRow dataRow = (DataRow)obj;
				num += 1f;
				if (this.Progress != null)
				{
					this.Progress(filePath, new ProgressEventArgs(num / num4, 0, 0, null));
				}
				// num2 holds Z and is reset to 0 for each row, so rows without a readable Z get 0.
				double num2 = 0.0;
				// Two columns mean X then Y with no Z. The point number is the 1-based row
				// position, so the fifth row gets "5".
				if (dataTable.Columns.Count == 2)
				{
					// A null cell skips the row without any log entry.
					if (dataRow[0] == null || dataRow[1] == null)
					{
						continue;
					}
					string cellValue = num.ToString();
					// Commas are stripped so that thousands separators parse, e.g. "3,500.12"
					// becomes 3500.12.
					string text = dataRow[0].ToString().Replace(",", "");
					string text2 = dataRow[1].ToString().Replace(",", "");
					double num3;
					double num5;
					if (double.TryParse(text, out num3) && double.TryParse(text2, out num5))
					{
						Point item = new Point(num3, num5, num2) { NO = cellValue };
						list.Add(item);
						continue;
					}
					// Degree notation is used only when both cells contain it; a conversion
					// exception is caught and the row is skipped.
					if (DegreesTransfer.IsContainDegrees(text) && DegreesTransfer.IsContainDegrees(text2))
					{
						try
						{
							num3 = DegreesTransfer.ConvertDegreesToDigital(text);
							num5 = DegreesTransfer.ConvertDegreesToDigital(text2);
							Point item2 = new Point(num3, num5, num2) { NO = cellValue };
							list.Add(item2);
							continue;
						}
						catch
						{
							// Failures on row 1 are never logged, here and in the other skip
							// paths.
							if (num > 1f)
							{
								this._logs.AddLog(string.Format("跳过当前行：第{0}行", num), LogLevel.Warning);
								continue;
							}
							continue;
						}
					}
					if (num > 1f)
					{
						this._logs.AddLog(string.Format("跳过当前行：第{0}行 (现在的excel导入只支持点)", num), LogLevel.Warning);
						continue;
					}
					continue;
				}
				else if (dataTable.Columns.Count != 3 && dataTable.Columns.Count < 4)
				{
					// Only tables with fewer than two columns reach this branch, because two
					// columns are handled above and three or more go to the else. All of their
					// rows are skipped.
					if (num > 1f)
					{
						this._logs.AddLog(string.Format("读取数据错误：第{0}行(列数超过4)", num), LogLevel.Warning);
						continue;
					}
					continue;
				}
				else
				{
					// The null check looks at cells 1 and 2 before the column layout for the row
					// has been decided.
					if (dataRow[1] == null || dataRow[2] == null)
					{
						continue;
					}
					string text3 = num.ToString();
					// Default layout: column 0 is the number, 1 is X, 2 is Y and 3 is Z. The
					// three-column case may shift these down by one for a row.
					int num6 = 0;
					int num7 = 1;
					int num8 = 2;
					int num9 = 3;
					double num10;
					double num12;
					if (dataTable.Columns.Count == 3)
					{
						int num11;
						bool flag;
						// Unless the first column is named exactly "No", a first cell that is
						// missing or not an integer makes this row X, Y, Z. For example, the row
						// 500.1, 300.2, 10 becomes X=500.1, Y=300.2, Z=10. The row 1, 500.1, 300.2
						// keeps the number "1" with X=500.1, Y=300.2 and Z=0.
						if (dataTable.Columns[0].ColumnName != "No" || !dataTable.Columns[0].ColumnName.Equals("No", StringComparison.OrdinalIgnoreCase))
						{
							flag = (dataRow[0] == null || !int.TryParse(dataRow[0].ToString(), out num11));
						}
						else
						{
							flag = false;
						}
						if (flag)
						{
							num7 = 0;
							num8 = 1;
							num9 = 2;
						}
						else if (dataRow[num6] != null)
						{
							text3 = dataRow[num6].ToString();
						}
					}
					else if (dataRow[num6] != null)
					{
						// With four or more columns, the number always comes from column 0.
						text3 = dataRow[num6].ToString();
					}
					string text4 = dataRow[num7].ToString().Replace(",", "");
					string text5 = dataRow[num8].ToString().Replace(",", "");
					// Each coordinate passes if it parses or holds degree notation. Degree text
					// overrides the parsed value, and any exception from the conversion skips the
					// row.
					if ((double.TryParse(text4, out num10) || DegreesTransfer.IsContainDegrees(text4)) && (double.TryParse(text5, out num12) || DegreesTransfer.IsContainDegrees(text5)))
					{
						try
						{
							if (DegreesTransfer.IsContainDegrees(text4))
							{
								num10 = DegreesTransfer.ConvertDegreesToDigital(text4);
							}
							if (DegreesTransfer.IsContainDegrees(text5))
							{
								num12 = DegreesTransfer.ConvertDegreesToDigital(text5);
							}
							// Z is read only when a Z column exists: the shifted three-column
							// layout, or four or more columns. An unparsable Z leaves 0.
							if ((dataTable.Columns.Count == 3 && num9 == 2) || dataTable.Columns.Count >= 4)
							{
								if (dataRow[num9] != null)
								{
									double.TryParse(dataRow[num9].ToString().Replace(",", ""), out num2);
								}
							}
							Point item3 = new Point(num10, num12, num2) { NO = text3 };
							list.Add(item3);
							// The row is stored alongside its point so that extra columns can be
							// copied later. Two-column rows are not stored, but only tables with
							// more than four columns ever read from rows.
							rows.Add(dataRow);
							continue;
						}
						catch
						{
							if (num > 1f)
							{
								this._logs.AddLog(string.Format("跳过当前行：第{0}行", num), LogLevel.Warning);
								continue;
							}
							continue;
						}
					}
					if (num > 1f)
					{
						this._logs.AddLog(string.Format("跳过当前行：第{0}行 (现在的excel导入只支持点)", num), LogLevel.Warning);
						continue;
					}
					continue;
				}
			}
			if (Settings.Default.CoordListConvertType.Equals("point", StringComparison.OrdinalIgnoreCase))
			{
				DbaseFieldDescriptor dbaseField = DbaseFieldDescriptor.GetDbaseField("No", Type.GetType("System.String"));
				featureLayer.AddField(dbaseField);
				// Columns after the fourth become extra fields, using their own names and
				// DataTable types.
				if (dataTable.Columns.Count > 4)
				{
					for (int i = 4; i < dataTable.Columns.Count; i++)
					{
						DbaseFieldDescriptor dbaseField2 = DbaseFieldDescriptor.GetDbaseField(dataTable.Columns[i].ColumnName, dataTable.Columns[i].DataType);
						featureLayer.AddField(dbaseField2);
					}
				}
				// Points are matched to their rows by position: equal points are not told apart by IndexOf.
				int index = -1;
				foreach (Point point in list)
				{
					index++;
					AttributesTable attributesTable = new AttributesTable();
					attributesTable.AddAttribute("No", point.NO);
					if (dataTable.Columns.Count > 4)
					{
						for (int j = 4; j < dataTable.Columns.Count; j++)
						{
							attributesTable.AddAttribute(dataTable.Columns[j].ColumnName, rows[index][j]);
						}
					}
					featureLayer.AddFeature(new Feature(point, attributesTable));
				}
			}
			else if (Settings.Default.CoordListConvertType.Equals("line", StringComparison.OrdinalIgnoreCase))
			{
				// A line string needs at least two points; with fewer, only a warning is logged.
				if (list.Count > 1)
				{
					List<Coordinate> coords = new List<Coordinate>();
					list.ForEach(delegate(Point p)
					{
						coords.Add(new CoordinateZ(p.X, p.Y, p.Z));
					});
					// All points form one feature in row order, with no attributes.
					LineString lineString = new LineString(coords.ToArray());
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
					List<Coordinate> coords2 = new List<Coordinate>();
					list.ForEach(delegate(Point p)
					{
						coords2.Add(new CoordinateZ(p.X, p.Y, p.Z));
					});
					// The ring is closed by repeating the first coordinate when the last one
					// differs. Three points A, B, C become A, B, C, A.
					if (!coords2[0].Equals(coords2[coords2.Count - 1]))
					{
						coords2.Add(coords2[0]);
					}
					Polygon geometry = new Polygon(new LinearRing(coords2.ToArray()));
					featureLayer.AddFeature(new Feature(geometry, new AttributesTable()));
				}
				else
				{
					this._logs.AddLog("DAT 格式中无议转换为【面】图层的数据", LogLevel.Warning);
				}
			}
			// One layer is returned even if no row produced a point, unlike the zero-row case
			// above, which returns null.
			return new FeatureLayerCollection
			{
				FeatureLayers = new List<FeatureLayer>
				{
					featureLayer
				}
			};
		}
	}
}
