/*
 * Checks the code calling this library and throws when the check fails. If the process has a
 * managed entry assembly, that assembly's public key token and public key are each reduced to an
 * MD5 digest of their hex text and compared with fixed strings. If there is none, the call stack
 * is searched for an assembly whose name starts with "D3" running under an AutoCAD host. That
 * assembly must then carry the expected title, company and product attributes and export a small
 * set of types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.Reflection;

namespace VeldaVia
{
    /// <summary>
    /// 验证程序集
    /// </summary>
    class ValideAssembly
    {
        /// <summary>
        /// 验证调用程序
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            // GetEntryAssembly returns null when the process was started by unmanaged code, as
            // with a plug-in loaded into a native host, so that case falls to the stack search.
            var callingAssembly = Assembly.GetEntryAssembly();
            if (null == callingAssembly)
            {
                callingAssembly = GetGIS4CADAssembly();
                // All three conditions must hold; a null result from the stack search fails before
                // the attribute and type checks run.
                if (null == callingAssembly || false == HasAssemblyAttribute(callingAssembly) || false == HasTypes(callingAssembly))
                {
                    throw new Exception("暂不支持开源！请联系远景数据工作室！电话：010-55501000");
                }
            }
            else
            {
                ValideCallingAssembly(callingAssembly);
            }
        }

        /// <summary>
        /// 验证调用程序
        /// </summary>
        /// <param name="assembly"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValideCallingAssembly(Assembly assembly)
        {
            var assemblyName = assembly.GetName(true);

            // Both values are reduced through ByteArrayTo16String, so the comparison below is made
            // between digests, not raw key bytes.
            var token = assemblyName.GetPublicKeyToken();
            var publicKey = assemblyName.GetPublicKey();

            string strToken = ByteArrayTo16String(token);
            string strPublicKey = ByteArrayTo16String(publicKey);

            // Either mismatch throws; the token and the key must both equal their fixed strings.
            if (false == "1cd83d77de4cca9d".Equals(strToken) || false == "0024000004800000940000000602000000240000525341310004000001000100e7bae3c162f40d7ae9024f8cf5a6333e257958afbcbab7ed6af14e091e5e5bf98c5ce748004b6f8293ee11e9dd984acf821790cffd8b8d82b1202c5f72a0788da92b7cd9194c9f0d5710b808e9fe974ab0fc9ac25bac1dec057d8e14d48d9960b69a972b158e80cf5c8f6b7146c08879c19df8aa4d822670c5753cd08d23e0c3".Equals(strPublicKey))
            {
                throw new Exception("暂不支持开源！请联系远景数据工作室！电话：010-55501000");
            }
        }

        /// <summary>
        /// byte数组转hash码
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            // Same algorithm as Common.ByteArrayTo16String: unpadded lowercase hex per byte, then
            // MD5 of the joined text.
            var sb = new StringBuilder();
            foreach (byte value in bytes)
            {
                var temp = Convert.ToString(value, 16);
                sb.Append(temp);
            }
            string strMd5= System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), "md5");
            return strMd5;
        }

        /// <summary>
        /// 获取皮肤程序集
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly GetGIS4CADAssembly()
        {
            bool isSkinIn = false;
            bool isTopAssemblyOut = false;
            Assembly result = null;
            // Frames run from this method outward to the outermost caller, so a later "D3" frame
            // in the walk replaces the assembly recorded from an earlier one.
            StackTrace trace = new StackTrace();
            var frames = trace.GetFrames();
            foreach (var temp in frames)
            {
                // Matching is by prefix of the assembly's full display name; the "D3" test is
                // case-sensitive while the host-name tests ignore case.
                string asmFullName = temp.GetMethod().Module.Assembly.FullName;
                if (asmFullName.StartsWith("D3"))
                {
                    result = temp.GetMethod().Module.Assembly;
                    isSkinIn = true;
                }
                else if (asmFullName.StartsWith("AutoCAD", StringComparison.OrdinalIgnoreCase) || asmFullName.StartsWith("acdbmgd", StringComparison.OrdinalIgnoreCase)
                    || asmFullName.StartsWith("acdbmgdbrep", StringComparison.OrdinalIgnoreCase))
                {
                    isTopAssemblyOut = true;
                }

                // Returns once both a "D3" frame and a host frame have been seen; when "D3" frames
                // come first, this yields the last "D3" assembly met before the first host frame.
                if (isTopAssemblyOut && isSkinIn)
                {
                    if (null != result)
                        return result;
                }
            }
            // Reached when either kind of frame never appears on the stack.
            return null;
        }

        /// <summary>
        /// 验证程序集标题、版权信息等
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasAssemblyAttribute(Assembly assembly)
        {
            // Starts true and is cleared only by a mismatch, so an assembly lacking any of the
            // three attributes still passes on that attribute.
            bool isValide = true;
            var asmCustomAttributes = assembly.GetCustomAttributes(true);
            foreach (var cutomAttribute in asmCustomAttributes)
            {
                if (cutomAttribute is AssemblyTitleAttribute)
                {
                    AssemblyTitleAttribute ata = cutomAttribute as AssemblyTitleAttribute;
                    // The != operator on strings compares ordinally, so any difference in text or
                    // case fails.
                    if (ata.Title != "GIS4CAD")
                        isValide = false;
                    continue;
                }

                if (cutomAttribute is AssemblyCompanyAttribute)
                {
                    AssemblyCompanyAttribute aca = cutomAttribute as AssemblyCompanyAttribute;
                    if (aca.Company != "远景数据工作室")
                        isValide = false;
                    continue;
                }

                if (cutomAttribute is AssemblyProductAttribute)
                {
                    AssemblyProductAttribute apa = cutomAttribute as AssemblyProductAttribute;
                    if (apa.Product != "国土空间规划GIS与CAD平台")
                        isValide = false;
                    continue;
                }
            }
            return isValide;
        }

        /// <summary>
        /// 验证程序集导出的类型
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasTypes(Assembly assembly)
        {
            bool isValide = false;
            var classTypes = assembly.GetExportedTypes();
            // Passes only with at most three exported types, at least one of them named Common,
            // CommonFn or Util by simple name; an assembly exporting no types fails because Any
            // finds nothing.
            if (classTypes.Length <= 3)
            {
                if (classTypes.Any(m => m.Name == "Common" || m.Name == "CommonFn" || m.Name == "Util"))
                {
                    isValide = true;
                }
            }
            return isValide;
        }

    }
}
