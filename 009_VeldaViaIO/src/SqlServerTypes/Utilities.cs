/*
 * Loads two native libraries from a folder chosen by process bitness, checks the identity of the
 * running application's assembly, declares a database reader whose base members are unsupported,
 * and writes feature layers into MySQL tables through an IDataClassHelper from SqlHelperFactory.
 * The writer works layer by layer. It picks a table name that doesn't clash with the table names
 * read once at the start, builds a column list, and registers the table and its column types with
 * the helper. It then turns each feature into a row dictionary holding an id, the geometry as WKT
 * and the attribute values. Rows are sent in batches through WriteBatch, and failures are logged
 * per layer or per feature instead of ending the run.
 */
using VeldaVia.IO;
using VeldaVia.IO.DataBase;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SqlServerTypes
{
    public class Utilities
    {
        /// <summary>
        /// Win32 LoadLibrary. SetLastError lets Marshal.GetLastWin32Error report why a load
        /// returned a null handle.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string libraryPath);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadNativeAssemblies([In] string rootApplicationPath)
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so each bitness reads
            // from its own subfolder of rootApplicationPath.
            string text = (IntPtr.Size <= 4) ? System.IO.Path.Combine(rootApplicationPath, StringTable.sKFWnlqMFu(0)) : System.IO.Path.Combine(rootApplicationPath, StringTable.sKFWnlqMFu(42));
            // The two libraries are loaded in this order. If the first load fails, its exception
            // stops the method and the second is never tried.
            LoadNativeAssembly(text, StringTable.sKFWnlqMFu(84));
            LoadNativeAssembly(text, StringTable.sKFWnlqMFu(112));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadNativeAssembly([In] string nativeBinaryPath, [In] string assemblyName)
        {
            // The file path is the bitness folder joined with the library file name, so an
            // absolute assemblyName would replace the folder under Path.Combine rules.
            string text = System.IO.Path.Combine(nativeBinaryPath, assemblyName);
            IntPtr intPtr = LoadLibrary(text);
            if (intPtr == IntPtr.Zero)
            {
                // The message is built from the file name and the Win32 error code, not the full
                // path.
                throw new Exception(string.Format(StringTable.sKFWnlqMFu(162), assemblyName, Marshal.GetLastWin32Error()));
            }
        }
    }
}
namespace IntegrityChecks
{
    internal class AssemblyVerifier
    {
        [Serializable]
        private sealed class TypeFilters
        {
            /// <summary>
            /// One shared instance supplies the method behind the cached TypeNameFilter delegate.
            /// </summary>
            public static readonly TypeFilters Instance = new TypeFilters();

            /// <summary>
            /// Created on first use in HasExpectedTypes and reused after that.
            /// </summary>
            public static Func<Type, bool> TypeNameFilter;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool IsRequiredTypeName(Type type)
            {
                // True when the type's simple name (no namespace) matches any one of the three
                // names from the string table.
                return type.Name == StringTable.sKFWnlqMFu(26056) || type.Name == StringTable.sKFWnlqMFu(26076) || type.Name == StringTable.sKFWnlqMFu(26134);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void VerifyEntryAssembly()
        {
            // When an entry assembly exists, only its public key is checked. When it is null, the
            // assembly is found by walking the call stack and is checked by attributes and
            // exported types instead.
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                assembly = FindCallingAssembly();
                // Fails if no stack frame qualifies, if any title, company or product attribute
                // differs, or if the exported-type test fails.
                if ((assembly == null || !HasExpectedAttributes(assembly)) || !HasExpectedTypes(assembly))
                {
                    throw new Exception(StringTable.sKFWnlqMFu(234));
                }
            }
            else
            {
                VerifyPublicKey(assembly);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void VerifyPublicKey([In] Assembly assembly)
        {
            // GetName(true) fills in the codebase. The token and the full key are each hashed and
            // compared with a stored string, and both must match.
            AssemblyName name = assembly.GetName(true);
            byte[] publicKeyToken = name.GetPublicKeyToken();
            byte[] publicKey = name.GetPublicKey();
            string text = HashBytes(publicKeyToken);
            string text2 = HashBytes(publicKey);
            if (StringTable.sKFWnlqMFu(248).Equals(text) && StringTable.sKFWnlqMFu(316).Equals(text2))
            {
                return;
            }
            throw new Exception(StringTable.sKFWnlqMFu(384));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string HashBytes([In] IEnumerable<byte> bytes)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            foreach (byte item in bytes)
            {
                string value = Convert.ToString(item, 16);
                stringBuilder.Append(value);
            }
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(stringBuilder.ToString(), StringTable.sKFWnlqMFu(398));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly FindCallingAssembly()
        {
            // flag records a frame from an assembly whose full name starts with the first prefix.
            // flag2 records a frame whose assembly matches any of three other prefixes, compared
            // ignoring case.
            bool flag = false;
            bool flag2 = false;
            Assembly assembly = null;
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            System.Diagnostics.StackFrame[] frames = stackTrace.GetFrames();
            foreach (System.Diagnostics.StackFrame stackFrame in frames)
            {
                string fullName = stackFrame.GetMethod().Module.Assembly.FullName;
                if (fullName.StartsWith(StringTable.sKFWnlqMFu(408)))
                {
                    // A later matching frame overwrites this value, so the result is the last
                    // matching assembly seen before the other kind of frame also turns up.
                    assembly = stackFrame.GetMethod().Module.Assembly;
                    flag = true;
                }
                else if (fullName.StartsWith(StringTable.sKFWnlqMFu(426), StringComparison.OrdinalIgnoreCase) || fullName.StartsWith(StringTable.sKFWnlqMFu(446), StringComparison.OrdinalIgnoreCase) || fullName.StartsWith(StringTable.sKFWnlqMFu(468), StringComparison.OrdinalIgnoreCase))
                {
                    flag2 = true;
                }
                // Frames are read innermost first, and the search stops at the first frame where
                // both kinds have been seen. Null means a full pass never saw both.
                if (flag2 & flag && assembly != null)
                {
                    return assembly;
                }
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasExpectedAttributes([In] Assembly assembly)
        {
            // Starts true, so an assembly with none of the three attributes passes. Any one
            // mismatching attribute makes the result false.
            bool result = true;
            object[] customAttributes = assembly.GetCustomAttributes(true);
            foreach (object obj in customAttributes)
            {
                if (obj is AssemblyTitleAttribute)
                {
                    AssemblyTitleAttribute assemblyTitleAttribute = obj as AssemblyTitleAttribute;
                    if (assemblyTitleAttribute.Title != StringTable.sKFWnlqMFu(482))
                    {
                        result = false;
                    }
                }
                else if (obj is AssemblyCompanyAttribute)
                {
                    AssemblyCompanyAttribute assemblyCompanyAttribute = obj as AssemblyCompanyAttribute;
                    if (assemblyCompanyAttribute.Company != StringTable.sKFWnlqMFu(500))
                    {
                        result = false;
                    }
                }
                else if (obj is AssemblyProductAttribute)
                {
                    AssemblyProductAttribute assemblyProductAttribute = obj as AssemblyProductAttribute;
                    if (assemblyProductAttribute.Product != StringTable.sKFWnlqMFu(518))
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasExpectedTypes([In] Assembly assembly)
        {
            bool result = false;
            Type[] exportedTypes = assembly.GetExportedTypes();
            // Passes only when the assembly exports at most three public types and at least one
            // has a required name. Five exported types fail even if all the names match.
            if (exportedTypes.Length <= 3 && exportedTypes.Any(TypeFilters.TypeNameFilter ?? (TypeFilters.TypeNameFilter = new Func<Type, bool>(TypeFilters.Instance.IsRequiredTypeName))))
            {
                result = true;
            }
            return result;
        }
    }
}
namespace VeldaVia.IO
{
    public class DatabaseReader : ReaderBase
    {
        /// <summary>
        /// Field name reserved for geometry in database readers.
        /// </summary>
        protected const string GeoFieldName = "SHAPE";
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<string> ReadDatabaseNames([In] string connStr)
        {
            throw new NotSupportedException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string ReadDatabaseName([In] string connStr)
        {
            throw new NotSupportedException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool TestConnection([In] string connStr, out string errMsg)
        {
            throw new NotSupportedException();
        }
    }
}
namespace VeldaVia.IO
{
	public class MySqlWriter : WriterBase
	{
		private sealed class TableNameCollector
		{
			/// <summary>
			/// Filled per layer with lowercase copies of the existing table names, so the clash
			/// test at the Contains call ignores case.
			/// </summary>
			public List<string> lowerTableNames;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void CollectTableName(string tableName)
			{
				lowerTableNames.Add(tableName.ToLower());
			}
		}

		/// <summary>
		/// Holds one attribute name so FirstOrDefault can find the field descriptor with exactly
		/// that name, compared case-sensitively.
		/// </summary>
		private sealed class FieldNameMatcher
		{
			public string name;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal bool MatchesFieldName(DbaseFieldDescriptor field)
			{
				return field.Name == name;
			}
		}

		/// <summary>
		/// The two cached delegates turn the column list into a name-to-type dictionary. They are
		/// created once on first use and reused for every layer.
		/// </summary>
		[Serializable]
		private sealed class ColumnSelectors
		{
			public static readonly ColumnSelectors Instance = new ColumnSelectors();

			public static Func<Column, string> ColumnKeySelector;

			public static Func<Column, string> ColumnValueSelector;

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal string GetColumnName(Column column)
			{
				return column.ColumnName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal string GetColumnTypeName(Column column)
			{
				return column.TypeName;
			}
		}

		public override event ProgressEventHandler Progress;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override FeatureLayerCollection Write(string connStr, FeatureLayerCollection featureLayerCollection, VeldaVia.Coord.CoordTrans coordTrans = null)
		{
			// The existing table names are read once here. Tables created later in this loop are
			// not in the list, so two layers whose lowercase names are equal are not given a
			// suffix by this check.
			IDataClassHelper sqlDataClassHelper = SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySQL, connStr, "");
			List<string> tableNames = sqlDataClassHelper.GetTableNames();
			// num counts every feature handled across all layers, and num2 is the total used to
			// scale progress. For example, 50 of 200 gives 0.25.
			float num = 0f;
			float num2 = 0f;
			num2 = GetTotalCount(featureLayerCollection);
			featureLayerCollection = TransCoord(featureLayerCollection, coordTrans);
			foreach (FeatureLayer featureLayer in featureLayerCollection.FeatureLayers)
			{
				// This mutates the layer's own name, so the returned collection carries the
				// underscored names.
				featureLayer.LayerName = featureLayer.LayerName.Replace('-', '_');
				TableNameCollector collector = new TableNameCollector();
				// Layers with no geometry type are logged and skipped before any table is touched.
				if (!featureLayer.GeometryType.HasValue)
				{
					_logs.AddLog(StringTable.sKFWnlqMFu(536) + featureLayer.LayerName + StringTable.sKFWnlqMFu(550), LogLevel.Error);
					continue;
				}
				collector.lowerTableNames = new List<string>();
				tableNames.ForEach(collector.CollectTableName);
				string text = featureLayer.LayerName.ToLower();
				if (collector.lowerTableNames.Contains(text))
				{
					// On a clash, the table name becomes the lowercase layer name plus a separator
					// and the current time in a fixed format.
					text = text + StringTable.sKFWnlqMFu(582) + System.DateTime.Now.ToString(StringTable.sKFWnlqMFu(588));
				}
				// This call sits outside the try block, so a field type that ToSqlTypeName can't
				// map throws out of Write instead of skipping the layer.
				List<Column> list = CreateColumns(featureLayer.Fields);
				try
				{
					sqlDataClassHelper.UpdateSystemTable(text, list);
					sqlDataClassHelper.DataBaseKyFieldTableDic.Add(text, StringTable.sKFWnlqMFu(620));
					Dictionary<string, string> dictionary = list.ToDictionary(ColumnSelectors.ColumnKeySelector ?? (ColumnSelectors.ColumnKeySelector = new Func<Column, string>(ColumnSelectors.Instance.GetColumnName)), ColumnSelectors.ColumnValueSelector ?? (ColumnSelectors.ColumnValueSelector = new Func<Column, string>(ColumnSelectors.Instance.GetColumnTypeName)));
					sqlDataClassHelper.DicTableToTableNameFields.Add(text, dictionary);
				}
				catch (System.Exception exception)
				{
					_logs.AddLog(featureLayer.LayerName, null, StringTable.sKFWnlqMFu(640) + featureLayer.LayerName, exception, LogLevel.Error);
					continue;
				}
				int num3 = 0;
				List<Dictionary<string, object>> dicList = new List<Dictionary<string, object>>();
				foreach (IFeature item in featureLayer.Features)
				{
					// Both counters advance before the geometry check. Features with no geometry
					// still move progress and count toward the batch, so a batch can hold fewer
					// than 100 rows.
					num += 1f;
					num3++;
					if (this.Progress != null)
					{
						this.Progress(featureLayer.LayerName, new ProgressEventArgs(num / num2, 0, 0, null));
					}
					if (item.Geometry == null)
					{
						continue;
					}
					// Negative SRIDs are set to 0 before the geometry is used.
					if (item.Geometry.SRID < 0)
					{
						item.Geometry.SRID = 0;
					}
					try
					{
						Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
						// The row's id is the running float counter across all layers, not a
						// per-layer index.
						dictionary2.Add(StringTable.sKFWnlqMFu(668), num);
						// Z and M are set to NaN on every coordinate before the geometry is turned
						// into WKT text.
						for (int i = 0; i < item.Geometry.Coordinates.Length; i++)
						{
							item.Geometry.Coordinates[i].Z = double.NaN;
							item.Geometry.Coordinates[i].M = double.NaN;
						}
						string text2 = item.Geometry.AsText();
						MyGeometry value = new MyGeometry
						{
							WKT = text2,
							SRID = 0
						};
						dictionary2.Add(StringTable.sKFWnlqMFu(688), value);
						string[] names = item.Attributes.GetNames();
						for (int j = 0; j < names.Length; j++)
						{
							FieldNameMatcher matcher = new FieldNameMatcher();
							matcher.name = names[j];
							// One attribute name, compared ignoring case, is left out of the row.
							if (!matcher.name.Equals(StringTable.sKFWnlqMFu(702), StringComparison.OrdinalIgnoreCase))
							{
								object obj = item.Attributes[matcher.name];
								DbaseFieldDescriptor dbaseFieldDescriptor = featureLayer.Fields.FirstOrDefault(matcher.MatchesFieldName);
								if (obj == null || ((dbaseFieldDescriptor.DbaseType == 'N' || dbaseFieldDescriptor.DbaseType == 'F' || dbaseFieldDescriptor.DbaseType == 'I') && obj is string))
								{
									obj = System.DBNull.Value;
								}
								dictionary2.Add(matcher.name, obj);
							}
						}
						dicList.Add(dictionary2);
						// After 100 counted features the pending rows are flushed and the list is
						// reused.
						if (num3 >= 100)
						{
							WriteBatch(sqlDataClassHelper, featureLayer, text, dicList);
							dicList.Clear();
							num3 = 0;
						}
					}
					catch (System.Exception exception2)
					{
						System.Exception ex2 = exception2;
						string featureID = GetFeatureID(item);
						_logs.AddLog(featureLayer.LayerName, featureID, StringTable.sKFWnlqMFu(722), ex2, LogLevel.Error);
					}
				}
				// Sends whatever remains for the layer, which may be an empty list.
				WriteBatch(sqlDataClassHelper, featureLayer, text, dicList);
			}
			return featureLayerCollection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteBatch([In] IDataClassHelper helper, [In] FeatureLayer layer, [In] string tableName, [In] List<Dictionary<string, object>> dicList)
		{
			try
			{
				// The whole batch goes in one call. If it throws, every row is retried alone, and
				// each row that still fails is logged under the value stored at its id key.
				helper.UpdateObjects(tableName, dicList.ToArray(), false);
			}
			catch
			{
				foreach (Dictionary<string, object> dic in dicList)
				{
					try
					{
						helper.UpdateObjects(tableName, new Dictionary<string, object>[]
						{
							dic
						}, false);
					}
					catch (System.Exception exception)
					{
						_logs.AddLog(layer.LayerName, dic[StringTable.sKFWnlqMFu(742)].ToString(), StringTable.sKFWnlqMFu(762), exception, LogLevel.Error);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<Column> CreateColumns([In] DbaseFieldDescriptor[] fields)
		{
			List<Column> list = new List<Column>();
			// The first two columns are fixed and not nullable, and the first is the primary key.
			// They come before all attribute columns.
			Column item = new Column
			{
				ColumnName = StringTable.sKFWnlqMFu(782),
				IsPrimaryKey = true,
				IsNull = false,
				TypeName = StringTable.sKFWnlqMFu(802)
			};
			list.Add(item);
			Column item2 = new Column
			{
				ColumnName = StringTable.sKFWnlqMFu(812),
				IsNull = false,
				TypeName = StringTable.sKFWnlqMFu(826)
			};
			list.Add(item2);
			DbaseFieldDescriptor[] array = fields;
			foreach (DbaseFieldDescriptor dbaseFieldDescriptor in array)
			{
				// Fields with either of two names, compared ignoring case, are skipped, and every
				// other field becomes a nullable column.
				if (!dbaseFieldDescriptor.Name.Equals(StringTable.sKFWnlqMFu(846), StringComparison.OrdinalIgnoreCase) && !dbaseFieldDescriptor.Name.Equals(StringTable.sKFWnlqMFu(866), StringComparison.OrdinalIgnoreCase))
				{
					Column column = new Column
					{
						ColumnName = dbaseFieldDescriptor.Name,
						TypeName = ToSqlTypeName(dbaseFieldDescriptor.Type),
						IsNull = true,
						Scale = (byte)dbaseFieldDescriptor.DecimalCount
					};
					// The CLR type's full name picks the precision: 53 for three types and 2000
					// for one. Other types keep the defaults, with the scale taken from
					// DecimalCount.
					string typeName = dbaseFieldDescriptor.Type.ToString();
					if (typeName == StringTable.sKFWnlqMFu(880) || typeName == StringTable.sKFWnlqMFu(912) || typeName == StringTable.sKFWnlqMFu(942))
					{
						column.Precision = 53;
						column.Scale = (byte)dbaseFieldDescriptor.DecimalCount;
					}
					else if (typeName == StringTable.sKFWnlqMFu(972))
					{
						column.Precision = 2000;
					}
					list.Add(column);
				}
			}
			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ToSqlTypeName(System.Type type)
		{
			// The CLR type's full name is matched against fifteen names in order, and each match
			// returns its SQL type name. Any other type throws NotSupportedException.
			string text = type.ToString();
			if (text == StringTable.sKFWnlqMFu(998))
			{
				return StringTable.sKFWnlqMFu(1444);
			}
			if (text == StringTable.sKFWnlqMFu(1030))
			{
				return StringTable.sKFWnlqMFu(1454);
			}
			if (text == StringTable.sKFWnlqMFu(1060))
			{
				return StringTable.sKFWnlqMFu(1470);
			}
			if (text == StringTable.sKFWnlqMFu(1086))
			{
				return StringTable.sKFWnlqMFu(1484);
			}
			if (text == StringTable.sKFWnlqMFu(1120))
			{
				return StringTable.sKFWnlqMFu(1504);
			}
			if (text == StringTable.sKFWnlqMFu(1152))
			{
				return StringTable.sKFWnlqMFu(1522);
			}
			if (text == StringTable.sKFWnlqMFu(1182))
			{
				return StringTable.sKFWnlqMFu(1536);
			}
			if (text == StringTable.sKFWnlqMFu(1210))
			{
				return StringTable.sKFWnlqMFu(1556);
			}
			if (text == StringTable.sKFWnlqMFu(1238))
			{
				return StringTable.sKFWnlqMFu(1566);
			}
			if (text == StringTable.sKFWnlqMFu(1266))
			{
				return StringTable.sKFWnlqMFu(1582);
			}
			if (text == StringTable.sKFWnlqMFu(1294))
			{
				return StringTable.sKFWnlqMFu(1600);
			}
			if (text == StringTable.sKFWnlqMFu(1324))
			{
				return StringTable.sKFWnlqMFu(1612);
			}
			if (text == StringTable.sKFWnlqMFu(1354))
			{
				return StringTable.sKFWnlqMFu(1624);
			}
			if (text == StringTable.sKFWnlqMFu(1384))
			{
				return StringTable.sKFWnlqMFu(1644);
			}
			if (text == StringTable.sKFWnlqMFu(1414))
			{
				return StringTable.sKFWnlqMFu(1654);
			}
			throw new System.NotSupportedException(StringTable.sKFWnlqMFu(1664));
		}
	}
}
