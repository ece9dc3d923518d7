using System.Resources;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Globalization;
using VeldaVia.Client.Protection;

namespace VeldaVia.Client.Common
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
    internal class Resource
    {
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
                    ResourceManager manager = new ResourceManager("VeldaVia.Client.Common.Resource", typeof(Resource).Assembly);
                    resourceMan = manager;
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
                return Resource.resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Resource.resourceCulture = value;
            }
        }

        internal static string CsvFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ResourceManager.GetString(StringDecryptor.Decrypt(14754), resourceCulture);
            }
        }

        internal static byte[] DatFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object value = ResourceManager.GetObject(StringDecryptor.Decrypt(14772), resourceCulture);
                return (byte[])value;
            }
        }

        internal static byte[] ExcelFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                object value = ResourceManager.GetObject(StringDecryptor.Decrypt(14790), resourceCulture);
                return (byte[])value;
            }
        }

        internal static string TxtFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ResourceManager.GetString(StringDecryptor.Decrypt(14812), resourceCulture);
            }
        }

        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;
    }
}
