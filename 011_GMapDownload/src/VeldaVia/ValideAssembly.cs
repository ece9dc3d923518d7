/*
 * Checks that the code calling into this library comes from an expected host before work goes on,
 * and throws if it does not. When the process has a managed entry assembly, the MD5 hashes of that
 * assembly's public key token and public key must match stored values. When there is none, the
 * call stack is walked for an assembly whose name starts with "GmapFile" that is called from one
 * of the listed host prefixes. That assembly must also pass the attribute and exported-type
 * checks. The helpers keep no state, so each call repeats the whole check.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Security;
using System.Runtime.CompilerServices;

namespace VeldaVia
{
    internal partial class ValideAssembly
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            // GetEntryAssembly returns null when the process was started by unmanaged code, so
            // that case falls back to walking the stack.
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                entryAssembly = GetGIS4CADAssembly();
                // The stack walk, the attribute check and the type check must all succeed, and
                // they stop at the first failure.
                if (entryAssembly == null || !HasAssemblyAttribute(entryAssembly) || !HasTypes(entryAssembly))
                {
                    throw new Exception(StringsResource.ClrGispadNotFound);
                }
            }
            else
            {
                // An entry assembly was found, so only its strong-name identity is compared.
                ValideCallingAssembly(entryAssembly);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValideCallingAssembly(Assembly entryAssembly)
        {
            var entryName = entryAssembly.GetName(true);
            var publicKeyToken = entryName.GetPublicKeyToken();
            var publicKey = entryName.GetPublicKey();
            string pktStr = ByteArrayTo16String(publicKeyToken);
            string pkStr = ByteArrayTo16String(publicKey);

            // Both hashed strings must equal the stored values; if either one differs, an
            // exception is thrown.
            if (!StrongNamePublicKeyToken.Equals(pktStr) || !StrongNamePublicKey.Equals(pkStr))
            {
                throw new Exception(StringsResource.ClrGispadFileNotFound);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            var strBuilder = new StringBuilder();
            foreach (byte b in bytes)
            {
                // Each byte becomes lowercase hex with no zero padding, so the bytes 0x0A and 0xFF
                // give "aff".
                string tmp = Convert.ToString(b, 16);
                strBuilder.Append(tmp);
            }
            // The joined hex text is hashed with MD5, so the comparison is made between hashes and
            // not between raw keys.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(strBuilder.ToString(), "MD5");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly GetGIS4CADAssembly()
        {
            var isGisaaspadClient = false;
            var isCallingGisaaspadApp = false;
            Assembly gis4cadAssembly = null;
            var trace = new StackTrace();
            // Frames are taken from the innermost call outward.
            StackFrame[] frames = trace.GetFrames();

            foreach (StackFrame sf in frames)
            {
                string fullName = sf.GetMethod().Module.Assembly.FullName;
                // This prefix test is case-sensitive and culture-sensitive, unlike the host prefix
                // tests below, which ignore case.
                if (fullName.StartsWith("GmapFile"))
                {
                    gis4cadAssembly = sf.GetMethod().Module.Assembly;
                    isGisaaspadClient = true;
                }
                else if (fullName.StartsWith("Autocad.", StringComparison.OrdinalIgnoreCase) ||
                    fullName.StartsWith("Acmgd", StringComparison.OrdinalIgnoreCase) ||
                    fullName.StartsWith("CAD.", StringComparison.OrdinalIgnoreCase))
                {
                    isCallingGisaaspadApp = true;
                }
                // The two flags carry over from earlier frames, so they may be set by different
                // frames in either order. The search stops at the first frame where both are set.
                if (isCallingGisaaspadApp && isGisaaspadClient && gis4cadAssembly != null)
                {
                    return gis4cadAssembly;
                }
            }
            // Without both a "GmapFile" frame and a host frame anywhere on the stack, the result
            // is null.
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasAssemblyAttribute(Assembly assembly)
        {
            // The result starts as true, so a missing title, company or product attribute still
            // passes; only an attribute whose value differs fails.
            bool isValidAssembly = true;
            foreach (var attribute in assembly.GetCustomAttributes(true))
            {
                if (attribute is AssemblyTitleAttribute)
                {
                    if ((attribute as AssemblyTitleAttribute).Title != StringsResource.ClrGispadComTitle)
                    {
                        isValidAssembly = false;
                    }
                }
                else if (attribute is AssemblyCompanyAttribute)
                {
                    if ((attribute as AssemblyCompanyAttribute).Company != StringsResource.ClrGispadComCompany)
                    {
                        isValidAssembly = false;
                    }
                }
                else if (attribute is AssemblyProductAttribute)
                {
                    if ((attribute as AssemblyProductAttribute).Product != StringsResource.ClrGispadComProduct)
                    {
                        isValidAssembly = false;
                    }
                }
            }
            return isValidAssembly;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasTypes(Assembly assembly)
        {
            bool isValidAssembly = false;
            Type[] types = assembly.GetExportedTypes();
            // The assembly may export at most three types, and at least one of them must have one
            // of the three expected names.
            if (types.Length <= 3 &&  types.Any(m => m.Name == StringsResource.ClrGispadTyName || m.Name == StringsResource.ClrGispadSrvName || m.Name == StringsResource.ClrGispadIOName))
            {
                isValidAssembly = true;
            }
            return isValidAssembly;
        }
    }
}
