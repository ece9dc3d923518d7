/*
 * Loads the native msvcr120 and SqlServerSpatial140 libraries from a SqlServerTypes subfolder of
 * the given root, choosing x64 or x86 by process bitness, through kernel32 LoadLibrary. Any load
 * failure throws with the Win32 error code.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SqlServerTypes
{
    public class Utilities
    {        
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string libname);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadNativeAssemblies(string rootApplicationPath)
        {
            // IntPtr.Size is 8 in a 64-bit process, which selects x64, and 4 otherwise, which
            // selects x86.
            var nativeBinaryPath = IntPtr.Size > 4 ? Path.Combine(rootApplicationPath, "SqlServerTypes\\x64\\") : Path.Combine(rootApplicationPath, "SqlServerTypes\\x86\\");

            // The C runtime library is loaded before the spatial library.
            LoadNativeAssembly(nativeBinaryPath, "msvcr120.dll");
            LoadNativeAssembly(nativeBinaryPath, "SqlServerSpatial140.dll");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadNativeAssembly(string nativeBinaryPath, string assemblyName)
        {
            var path = Path.Combine(nativeBinaryPath, assemblyName);
            var ptr = LoadLibrary(path);
            // A zero handle means LoadLibrary failed. Because of SetLastError = true on the
            // import, GetLastWin32Error then returns its error code.
            if (ptr == IntPtr.Zero)
            {
                throw new Exception(string.Format("Error loading {0} (ErrorCode: {1})", assemblyName, Marshal.GetLastWin32Error()));
            }
        }
    }
}
