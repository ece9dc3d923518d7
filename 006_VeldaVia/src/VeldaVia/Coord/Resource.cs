using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal class Resource
{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Resource()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (resourceMan == null)
				{
					ResourceManager resourceManager = new ResourceManager("VeldaVia.Coord.Resource", typeof(Resource).Assembly);
					resourceMan = resourceManager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return resourceCulture;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				resourceCulture = value;
			}
		}

		internal static string Beijing_1954_GK
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("Beijing_1954_GK", resourceCulture);
			}
		}

		internal static string CGCS_2000_GK
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("CGCS_2000_GK", resourceCulture);
			}
		}

		internal static string GCS_Beijing_1954
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("GCS_Beijing_1954", resourceCulture);
			}
		}

		internal static string GCS_China_Geodetic_Coordinate_System_2000
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("GCS_China_Geodetic_Coordinate_System_2000", resourceCulture);
			}
		}

		internal static string GCS_WGS_1984
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("GCS_WGS_1984", resourceCulture);
			}
		}

		internal static string GCS_Xian_1980
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("GCS_Xian_1980", resourceCulture);
			}
		}

		internal static string WGS_1984_World_Mercator
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("WGS_1984_World_Mercator", resourceCulture);
			}
		}

		internal static string Xian_1980_GK
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ResourceManager.GetString("Xian_1980_GK", resourceCulture);
			}
		}
}
