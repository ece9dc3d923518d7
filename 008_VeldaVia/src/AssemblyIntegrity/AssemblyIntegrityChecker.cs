/*
 * Checks the assembly that started or is using this code and throws when it does not match values
 * returned by StringResources.StringTable.BNaRPkHTEZ. VerifyEntryAssembly is the entry point: with
 * a managed entry assembly it compares that assembly's hashed public key and token, and without
 * one it searches the call stack for a matching assembly and checks its title, company and product
 * attributes and its public types. The helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Security;

namespace AssemblyIntegrity
{
    internal class AssemblyIntegrityChecker
    {
        /// <summary>
        /// Throws on failure and returns quietly on success. The branches check different things:
        /// the entry-assembly branch checks only the strong-name key, the stack branch only
        /// attributes and exported types, and its conditions short-circuit so a null assembly is
        /// never passed on.
        /// </summary>
        internal static void VerifyEntryAssembly()
        {
            Assembly dllInstance = Assembly.GetEntryAssembly();
            if (dllInstance == null)
            {
                dllInstance = GetRequestingAssembly();
                if (dllInstance == null || !AssemblyPropertiesOk(dllInstance) || !DllStructureOk(dllInstance))
                    throw new Exception("是不是玩脱了?");
            }
            else
            {
                CheckEnterKey(dllInstance);
            }
        }

        /// <summary>
        /// The token and the full key are hashed separately, and both must equal the strings for
        /// indexes 14 and 82; a mismatch in either throws with the index-150 message.
        /// </summary>
        private static void CheckEnterKey(Assembly dllInstance)
        {
            AssemblyName name = dllInstance.GetName(true);
            byte[] publicKeyToken = name.GetPublicKeyToken();
            byte[] publicKey = name.GetPublicKey();

            string publicKeyTokenStr = GetFormatedKeyString(publicKeyToken);
            string publicKeyStr = GetFormatedKeyString(publicKey);

            //强命名校验
            if (!StringResources.StringTable.BNaRPkHTEZ(14).Equals(publicKeyTokenStr) || !StringResources.StringTable.BNaRPkHTEZ(82).Equals(publicKeyStr))
            {
                throw new Exception(StringResources.StringTable.BNaRPkHTEZ(150));
            }
        }

        /// <summary>
        /// Each byte is written as lowercase hex without zero padding, and the joined text is
        /// hashed with the format named by index 164, so bytes 0x0A, 0x1B become "a1b" before
        /// hashing; stored comparison values must be built the same way.
        /// </summary>
        private static string GetFormatedKeyString(IEnumerable<byte> bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                string bText = Convert.ToString(b, 16);
                sb.Append(bText);
            }

            return FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), StringResources.StringTable.BNaRPkHTEZ(164));
        }

        /// <summary>
        /// Walks frames from the innermost call outward. A frame whose assembly name starts with
        /// the index-174 string records that assembly; a frame matching any of the other three
        /// prefixes, ignoring case, sets a flag that stays set. Returns the most recently recorded
        /// assembly once both have been seen, in either order, or null if the stack runs out first.
        /// </summary>
        private static Assembly GetRequestingAssembly()
        {
            bool trustedStart = false;
            bool unauthorisedAccess = false;
            Assembly callingAssembly = null;
            foreach (StackFrame frame in new StackTrace().GetFrames())
            {
                string frameAssemblyName = frame.GetMethod().Module.Assembly.FullName;
                if (frameAssemblyName.StartsWith(StringResources.StringTable.BNaRPkHTEZ(174)))
                {
                    callingAssembly = frame.GetMethod().Module.Assembly;
                    trustedStart = true;
                }
                else if (frameAssemblyName.StartsWith(StringResources.StringTable.BNaRPkHTEZ(192), StringComparison.OrdinalIgnoreCase)
                    || frameAssemblyName.StartsWith(StringResources.StringTable.BNaRPkHTEZ(212), StringComparison.OrdinalIgnoreCase)
                    || frameAssemblyName.StartsWith(StringResources.StringTable.BNaRPkHTEZ(234), StringComparison.OrdinalIgnoreCase)) unauthorisedAccess = true;

                if (unauthorisedAccess && trustedStart && callingAssembly != null)
                    return callingAssembly;
            }

            return null;
        }

        /// <summary>
        /// Only title, company and product are compared, each by exact string equality; an absent
        /// attribute is not checked, so an assembly with none of them passes, and one mismatch
        /// makes the result false while the loop continues.
        /// </summary>
        private static bool AssemblyPropertiesOk(Assembly dllInstance)
        {
            bool ok = true;
            foreach (object attribute in dllInstance.GetCustomAttributes(true))
            {
                if (attribute is AssemblyTitleAttribute)
                {
                    AssemblyTitleAttribute assemblyTitle = attribute as AssemblyTitleAttribute;
                    if (assemblyTitle.Title != StringResources.StringTable.BNaRPkHTEZ(248))
                        ok = false;
                    continue;
                }

                if (attribute is AssemblyCompanyAttribute)
                {
                    AssemblyCompanyAttribute assemblyCompany = attribute as AssemblyCompanyAttribute;
                    if (assemblyCompany.Company != StringResources.StringTable.BNaRPkHTEZ(266))
                        ok = false;
                    continue;
                }

                if (!(attribute is AssemblyProductAttribute)) continue;
                AssemblyProductAttribute assemblyProduct = attribute as AssemblyProductAttribute;
                if (assemblyProduct.Product != StringResources.StringTable.BNaRPkHTEZ(284))
                    ok = false;
            }

            return ok;
        }

        /// <summary>
        /// Needs at most three public types, at least one named by index 21064, 21084 or 21142;
        /// four exported types fail whatever their names, and zero types fail because Any finds
        /// nothing.
        /// </summary>
        private static bool DllStructureOk(Assembly dllInstance)
        {
            bool classNamesOk = false;
            Type[] publicTypes = dllInstance.GetExportedTypes();
            if (publicTypes.Length <= 3 && publicTypes.Any(m => m.Name == StringResources.StringTable.BNaRPkHTEZ(21064) || m.Name == StringResources.StringTable.BNaRPkHTEZ(21084) || m.Name == StringResources.StringTable.BNaRPkHTEZ(21142)))
            {
                classNamesOk = true;
            }

            return classNamesOk;
        }
    }
}
