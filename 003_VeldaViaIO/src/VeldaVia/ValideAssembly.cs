using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;
using VeldaVia.IO;

namespace VeldaVia
{
    /// <summary>
    /// Checks that the code calling this library comes from an expected assembly. On any mismatch
    /// it throws instead of returning false.
    /// </summary>
    internal class ValideAssembly
    {
        /// <summary>
        /// Main entry point of valide assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            // Get the calling assembly.
            Assembly assembly = Assembly.GetEntryAssembly();

            // There is no entry assembly when the host is unmanaged. In that case the call stack
            // and the attributes and exported types of the found assembly stand in for the key
            // check.
            if (assembly == null)
            {
                // Get the VALRALIX assembly.
                assembly = GetVALRALIXAssembly();

                // Has assembly attributes and has types.
                if (assembly != null && HasAssemblyAttribute(assembly) && HasTypes(assembly))
                    return;
                throw new Exception(LanguageHelper.GetLocalizedText("ValideAssembly.ValideCode"));
            }

            // Valide the calling assembly.
            ValideCallingAssembly(assembly);
        }

        /// <summary>
        /// Valide the calling assembly.
        /// </summary>
        /// <param name="assembly"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValideCallingAssembly(Assembly assembly)
        {
            // GetName(true) returns the name with its public key, so GetPublicKey has data for an
            // assembly that carries one.
            var assemblyName = assembly.GetName(true);

            // Get the public key token.
            byte[] bPublicKeyToken = assemblyName.GetPublicKeyToken();
            // Get the public key.
            byte[] bPublicKey = assemblyName.GetPublicKey();

            // Convert to string.
            var strPublicKeyToken = ByteArrayTo16String(bPublicKeyToken);
            var strPublicKey = ByteArrayTo16String(bPublicKey);

            // Both the token and the key must match. A mismatch in either one throws.
            if (!"cd527d36312dbbfd".Equals(strPublicKeyToken) || !"0024000004800000940000000602000000240000525341310004000001000100fd071e88fd5689f3967c3d50f8640eb7216386ecb1847c2a32575778933aaf991a0b73a2856a6566ebd6a892ea45bb0ee73c72a2450511143394756efdeaaaa4dac20ba95148202659fc1dfdbbf619f0eee08f82a24c180e200a9b2fb9bc252fd64f6969e7cea0fb313862f473369c760f8b582c2dd50dc09bcf53c56466b2ac".Equals(strPublicKey))
                throw new Exception("Verification signature failure.");
        }

        /// <summary>
        /// Convert byte array to string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            StringBuilder sb = new StringBuilder();
            // Each byte is written in hex with no zero padding, so 0x0A becomes "a" and 0xFF
            // becomes "ff". The string length depends on the byte values.
            foreach (byte bit in bytes)
            {
                string s = Convert.ToString(bit, 16);
                sb.Append(s);
            }
            // The result is the MD5 of the joined hex text, not the hex text itself.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), "MD5");
        }

        /// <summary>
        /// Get the VALRALIX assembly.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        // 调用程序集(危险)
        // 原理：由于每次调用VALRALIX的程序集的类或方法等都会有VALRALIX的堆栈
        private static Assembly GetVALRALIXAssembly()
        {
            var hasVALRALIX = false;
            var hasInto = false;
            Assembly assembly = null;
            StackTrace st = new StackTrace();
            // Walks the current stack from the innermost frame outward. It returns as soon as a
            // VeldaVia frame and one of the listed companion assemblies have both been seen, in
            // either order.
            foreach (StackFrame f in st.GetFrames())
            {
                string fullName = f.GetMethod().Module.Assembly.FullName;
                // The trailing comma matches only the assembly named exactly VeldaVia, not names
                // such as VeldaVia.IO.
                if (fullName.StartsWith("VeldaVia,"))
                {
                    assembly = f.GetMethod().Module.Assembly;
                    hasVALRALIX = true;
                }
                else if (fullName.StartsWith("VeldaVia.Assembly", StringComparison.OrdinalIgnoreCase)
                    || fullName.StartsWith("Mapsui.Rendering.Skia.Extensions,",
                        StringComparison.OrdinalIgnoreCase)
                    || fullName.StartsWith("VALRALIX.Spatial,", StringComparison.OrdinalIgnoreCase)
                )
                {
                    hasInto = true;
                }
                if (hasInto && hasVALRALIX && assembly != null)
                    return assembly;
            }
            return null;
        }


        /// <summary>
        /// Determine whether it has attribute assembly.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasAssemblyAttribute(Assembly assembly)
        {
            // The result starts as true, so an assembly without title, company or product
            // attributes passes. Only an attribute that is present with a different value fails.
            var hasAttribute = true;
            // Get custom attributes.
            var customAttributes = assembly.GetCustomAttributes(true);
            foreach (System.Attribute att in customAttributes)
            {
                if (att is AssemblyTitleAttribute)
                {
                    var title = att as AssemblyTitleAttribute;
                    if (title.Title != "VALRALIX.Assembly")
                        hasAttribute = false;
                }
                else if (att is AssemblyCompanyAttribute)
                {
                    var company = att as AssemblyCompanyAttribute;
                    if (company.Company != "MELLENOR")
                        hasAttribute = false;
                }
                else if (att is AssemblyProductAttribute)
                {
                    var product = att as AssemblyProductAttribute;
                    if (product.Product != "VALRALIX")
                        hasAttribute = false;
                }
            }
            return hasAttribute;
        }

        /// <summary>
        /// Determine whether it has VALRALIX types.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasTypes(Assembly assembly)
        {
            var hasVALRALIXTypes = false;
            // Get VALRALIX assembly exported types.
            var gis4camdTypes = assembly.GetExportedTypes();
            // Passes only when the assembly exports three or fewer public types and at least one
            // of them has one of the listed names.
            if (gis4camdTypes.Length <= 3 && gis4camdTypes.Any(m => m.Name == "ClsQuery" || m.Name == "ComUpdateSymbol" || m.Name == "PNGExport"))
            {
                hasVALRALIXTypes = true;
            }
            return hasVALRALIXTypes;
        }

    }
}
