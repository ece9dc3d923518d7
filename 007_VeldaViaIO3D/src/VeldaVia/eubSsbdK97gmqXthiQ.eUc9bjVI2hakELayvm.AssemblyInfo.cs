using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Security;

namespace VeldaVia
{
    class ValideAssembly
    {
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValideCallingAssembly()
        {
            Assembly caller = Assembly.GetEntryAssembly();

            if (caller == null) //默认项目输出dll程序为GIS4CAD宿主调用，如没有借入项目的人工调用场景
            {
                caller = GetGIS4CADAssembly();
                if (caller == null || !HasAssemblyAttribute(caller) || !HasTypes(caller))
                {
                    throw new Exception("非法引用GIS4CAD，请联系系统管理员");
                }
            }
            else
            {
                ValideCallingAssembly(caller);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ValideCallingAssembly(Assembly assembly)
        {
            var callerName = assembly.GetName(true);
            var token = callerName.GetPublicKeyToken();
            var publicKey = callerName.GetPublicKey();
            var tag1 = ByteArrayTo16String(token);
            var tag2 = ByteArrayTo16String(publicKey);
            if (!GIS4xSECRET.Token.Equals(tag1) || !GIS4xSECRET.PublicKey.Equals(tag2))
            {
                throw new Exception("非法引用GIS4CAD，请联系系统管理员");
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static string ByteArrayTo16String(IEnumerable<byte> bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in bytes)
            {
                var str = Convert.ToString(b, 16);//以u2形式直接转存字符串，防止字符集问题
                sb.Append(str);
            }
            return FormsAuthentication.HashPasswordForStoringInConfigFile(sb.ToString(), "MD5");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Assembly GetGIS4CADAssembly()//To prevent to be inline ,we must set it as NoInling
        {
            bool gis4Tag = false;
            bool gis4Ref = false;
            Assembly callAssemlby = null;

            var trace = new StackTrace();
            var frames = trace.GetFrames();
            foreach (var frame in frames)
            {
                var assemblyName = frame.GetMethod().Module.Assembly.FullName;
                if (assemblyName.StartsWith("eubSsbdK97gmqXthiQ.eUc9bjVI2hakELayvm"))
                {
                    callAssemlby = frame.GetMethod().Module.Assembly;
                    gis4Tag = true;
                }
                else if (assemblyName.StartsWith("VeldaVia", StringComparison.OrdinalIgnoreCase)
                    || assemblyName.StartsWith("GARSABEXLib", StringComparison.OrdinalIgnoreCase)
                    || assemblyName.StartsWith("HKGKG", StringComparison.OrdinalIgnoreCase))
                {
                    gis4Ref = true;
                }

                if (gis4Ref && gis4Tag && callAssemlby != null)
                {
                    return callAssemlby;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool HasAssemblyAttribute(Assembly assembly)
        {
            var result = true;
            foreach (var attr in assembly.GetCustomAttributes(true))
            {
                if (attr is AssemblyTitleAttribute)
                {
                    if ((attr as AssemblyTitleAttribute).Title != GIS4xSECRET.Title)
                    {
                        result = false;
                    }
                }
                else if (attr is AssemblyCompanyAttribute)
                {
                    if ((attr as AssemblyCompanyAttribute).Company != GIS4xSECRET.Company)
                    {
                        result = false;
                    }
                }
                else if (attr is AssemblyProductAttribute)
                {
                    if ((attr as AssemblyProductAttribute).Product != GIS4xSECRET.Prouct)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool HasTypes(Assembly assembly)
        {
            bool result = false;
            var types = assembly.GetExportedTypes();
            if (types.Length <= 3)
            {
                if (types.Any(m => m.Name == "DbBase" || m.Name == "DbHelperSQLite" || m.Name == "KGDbHelperSQLite"))
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
