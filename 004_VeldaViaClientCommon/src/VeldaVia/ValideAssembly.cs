/*
 * Checks whether the running process is an expected host and throws an Exception if not. With an
 * entry assembly, its public key and token are turned into hashed hex strings and compared with
 * stored values. Without one, the call stack is searched for an assembly whose name matches a
 * stored prefix. That assembly must then pass attribute and exported-type checks. Every expected
 * name and error message is stored encrypted and passed through DecryptString before use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Security;

namespace VeldaVia
{
    partial class ValideAssembly
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                // A null result also ends in the throw below, since the checks short-circuit on
                // null.
                entryAssembly = GetGIS4CADAssembly();
                if (entryAssembly != null && HasAssemblyAttribute(entryAssembly) && HasTypes(entryAssembly)) { }
                else
                {
                    throw new Exception(DecryptString(AppPassword));
                }
            }
            else
            {
                ValideCallingAssembly(entryAssembly);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValideCallingAssembly(Assembly assembly)
        {
            AssemblyName assemblyName = assembly.GetName(true);
            byte[] tokenBytes = assemblyName.GetPublicKeyToken();
            byte[] keyBytes = assemblyName.GetPublicKey();
            string tokenString = ByteArrayTo16String(tokenBytes);
            string keyString = ByteArrayTo16String(keyBytes);
            // String.Equals is ordinal, so the stored values must match the hash output exactly,
            // including case. A mismatch in either the token or the key throws.
            if (!ApplicationPublicKeyToken.Equals(tokenString) || !ApplicationPublicKey.Equals(keyString))
            {
                throw new Exception(DecryptString(AppStrongName));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in bytes)
            {
                // Bytes become unpadded lowercase hex, so 0x0A gives "a" and 0x1F gives "1f". The
                // stored constants must come from the same joined form.
                var hex = Convert.ToString(b, 16);
                sb.Append(hex);
            }
            // The decrypted MD5 field is passed as the hash format name. The result is returned as
            // a hex string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), DecryptString(MD5));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly GetGIS4CADAssembly()
        {
            bool isLibLoaded = false;
            bool visitOtherLib = false;
            Assembly libAssembly = null;
            var st = new StackTrace();
            var frames = st.GetFrames();
            // Frames run from this method outward to the outermost caller. A later matching frame
            // replaces libAssembly.
            foreach (var frame in frames)
            {
                var method = frame.GetMethod();
                var assemblyName = method.Module.Assembly.FullName;
                if (assemblyName.StartsWith(DecryptString(LibPackageName)))
                {
                    libAssembly = method.Module.Assembly;
                    isLibLoaded = true;
                }
                else if (assemblyName.StartsWith(DecryptString(NetPackageName), StringComparison.OrdinalIgnoreCase) || assemblyName.StartsWith(DecryptString(TfmPackageName), StringComparison.OrdinalIgnoreCase) || assemblyName.StartsWith(DecryptString(StartWith), StringComparison.OrdinalIgnoreCase))
                {
                    visitOtherLib = true;
                }
                // Returns once both a prefix-matching assembly and a frame from one of the three
                // other prefixes have been seen, in either order. If the stack ends first, the
                // result is null.
                if (visitOtherLib && isLibLoaded && libAssembly != null)
                    return libAssembly;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasAssemblyAttribute(Assembly assembly)
        {
            // Starts true, so an assembly lacking any of these attributes still passes. Only an
            // attribute that is present with a different value fails.
            bool hasAssemblyAttribute = true;
            foreach (var asmAttr in assembly.GetCustomAttributes(true))
            {
                if (asmAttr is AssemblyTitleAttribute)
                {
                    AssemblyTitleAttribute attribute = asmAttr as AssemblyTitleAttribute;
                    if (attribute.Title != DecryptString(DesktopPackageName))
                        hasAssemblyAttribute = false;
                }
                else if (asmAttr is AssemblyCompanyAttribute)
                {
                    AssemblyCompanyAttribute attribute = asmAttr as AssemblyCompanyAttribute;
                    if (attribute.Company != DecryptString(CompanyName))
                        hasAssemblyAttribute = false;
                }
                else if (asmAttr is AssemblyProductAttribute)
                {
                    AssemblyProductAttribute attribute = asmAttr as AssemblyProductAttribute;
                    if (attribute.Product != DecryptString(ProductName))
                        hasAssemblyAttribute = false;
                }
            }
            return hasAssemblyAttribute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasTypes(Assembly assembly)
        {
            bool hasTypeInfo = false;
            Type[] types = assembly.GetExportedTypes();
            // Passes only with at most three exported types, at least one of them named as stored.
            // Zero types, or four types including a match, both fail.
            if (types.Length <= 3)
            {
                var target = types.Any(m => m.Name == DecryptString(Type1) || m.Name == DecryptString(Type2) || m.Name == DecryptString(Type3));
                if (target)
                {
                    hasTypeInfo = true;
                }
            }
            return hasTypeInfo;
        }
    }
}
