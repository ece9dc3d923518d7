/*
 * Checks that the code is run by an accepted host and throws an Exception when it is not.
 * ValideCallingAssembly branches on the entry assembly. If there is one, its public key token and
 * public key are hex-encoded, hashed and compared with fixed strings. If there is none, the call
 * stack is searched for a client assembly alongside a host assembly, and that client assembly's
 * attributes and exported types are then checked. Every method is marked NoInlining, so each keeps
 * its own stack frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Web.Security;

namespace VeldaVia
{
    class ValideAssembly
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            Assembly entryAss = System.Reflection.Assembly.GetEntryAssembly();
            // GetEntryAssembly returns null when the process was not started from a managed
            // executable.
            if (entryAss == null) //如果不是通过可执行文件启动，检查是否通过CAD或者mapbrowser进程宿主程序启动
            {
                Assembly gis4cad = GetGIS4CADAssembly();
                // The assembly found on the stack must pass both the attribute check and the type
                // check; any failure throws.
                if (gis4cad == null || !HasAssemblyAttribute(gis4cad) || !HasTypes(gis4cad))
                {
                    throw new Exception("非法访问！");
                }
                else
                {
                    return;
                }
            }
            else
            {
                ValideCallingAssembly(entryAss);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ValideCallingAssembly(Assembly assembly)
        {
            //用 name.GetPublicKeyToken() 可以得到的公钥记号。
            //用 name.GetPublicKey() 可以完整公钥，
            //只有strong named的dll才有这两个东西。
            //strong named就是我们常说的要有strong name
            //strong name全称：强名(strong name)。
            //存储公钥标记。
            System.Reflection.AssemblyName task = assembly.GetName(true);
            byte[] t = task.GetPublicKeyToken(); //Public Key Token
            byte[] p = task.GetPublicKey();//Public Key
            //公钥标记的字符串表示
            string pt = ByteArrayTo16String(t);
            //公钥的字符串表示
            string pk = ByteArrayTo16String(p);
            // Both the token and the key must match; a mismatch in either one throws.
            if (!("883b83431062c316".Equals(pt) && "002400000480000094000000060200000024000052534131000400000100010089629d2c324811f0d235cf57b33eae82c5830b6e73c7b296ce48d552cd23bff6a99f75bdaa3569b34dfa9121aadeb07a3cf58ddf57011a2816b0d36f9e21406c2524ac995bc0c472e6b07613dedb45d49f788040b14e0c51b92e641ff289358263f8ed26174122b1119bb104b75657b3aeff207aae4758b8ef3d0cd6a19600".Equals(pk)))
            {
                throw new Exception("非法访问！");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte t in bytes)
            {
                // The hex text has no zero padding, so 0x0a becomes "a" while 0x1f becomes "1f".
                string oneHex = Convert.ToString(t, 16);
                hex.Append(oneHex);
            }

            // The concatenated hex text is then hashed with SHA1, and the digest comes back as a
            // hex string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(hex.ToString(), "SHA1");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly GetGIS4CADAssembly()
        {
            bool isValideStartProc = false;
            bool isValideMiddleProc = false;
            Assembly rtn = null;
            // The frames run from this method outward to the outermost caller.
            StackFrame[] stackframes = new StackTrace().GetFrames();
            foreach (StackFrame sf in stackframes)
            {
                string fullName = sf.GetMethod().Module.Assembly.FullName;
                // This prefix match is case-sensitive, unlike the host prefixes below.
                if (fullName.StartsWith("VeldaVia.MapDownloader.Client"))
                {
                    rtn = sf.GetMethod().Module.Assembly;
                    isValideStartProc = true;
                }
                else if (fullName.StartsWith("RaldeRix", StringComparison.OrdinalIgnoreCase)
                    || fullName.StartsWith("storageservice", StringComparison.OrdinalIgnoreCase)
                    || fullName.StartsWith("MapBrowser", StringComparison.OrdinalIgnoreCase))
                {
                    //mapDownload相关
                    isValideMiddleProc = true;
                }
                //只能是mapDownload代码直接调用，mapDownload代码直接调用RaldeRix/storageservice（进程外调用）启动时也能通过验证
                if (isValideMiddleProc && isValideStartProc && rtn != null)
                {
                    return rtn;
                }
            }
            // Null means one of the two kinds of frame never appeared.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasAssemblyAttribute(Assembly assembly)
        {
            // The result starts true, so an assembly without these attributes passes; only a
            // present attribute with a different value fails.
            bool rtn = true;
            object[] atts = assembly.GetCustomAttributes(true);
            foreach (object att in atts)
            {
                if (att is AssemblyTitleAttribute)
                {
                    if ((att as AssemblyTitleAttribute).Title != "EasyGISUnion")
                        rtn = false;
                }
                else if (att is AssemblyCompanyAttribute)
                {
                    if ((att as AssemblyCompanyAttribute).Company != "示例软件有限公司")
                        rtn = false;
                }
                else if (att is AssemblyProductAttribute)
                {
                    if ((att as AssemblyProductAttribute).Product != "EasyGISUnion")
                        rtn = false;
                }
            }
            return rtn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasTypes(Assembly assembly)
        {
            bool rtn = false;
            Type[] ts = assembly.GetExportedTypes();
            // More than three exported types fails whatever their names, and zero types fails
            // because Any is false.
            if (ts.Length <= 3)
            {
                if (ts.Any(m => m.Name == "NSEasyGISUnion" || m.Name == "EasyGISUnion" || m.Name == "NSEasyGISRegBase"))
                {
                    rtn = true;
                }
            }
            return rtn;
        }
    }
}
