/*
 * Resolves assemblies the runtime cannot find by itself: once Register has hooked
 * AppDomain.AssemblyResolve, each failed lookup first tries an assembly already loaded in the
 * domain with the same simple name, then a manifest resource of this assembly whose name is
 * derived from that simple name. Resource bytes are loaded in memory, or, if that load throws
 * FileLoadException or BadImageFormatException, from a copy in a temp folder. Successful resource
 * loads are cached in a shared Hashtable under a lock.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace VeldaVia.Coord.Internal
{
    /// <summary>
    /// All members have empty bodies and are marked NoInlining, so each call stays a real call that
    /// does no work.
    /// </summary>
    class RuntimeInitializer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize() { }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RuntimeInitializer() { }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RuntimeInitializer() { }
    }

    class EmbeddedAssemblyResolver
    {
        /// <summary>
        /// Maps the trimmed full assembly name to the loaded Assembly; only resource-based loads
        /// are added.
        /// </summary>
        static Hashtable resolvedAssemblies = new Hashtable();
        /// <summary>
        /// Makes Register idempotent, so the handler is attached at most once per class load.
        /// </summary>
        static bool registered = false;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Register()
        {
            if (!registered)
            {
                registered = true;
                AppDomain currentDomain = AppDomain.CurrentDomain;
                currentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Every lookup and cache write happens under this lock, so concurrent resolve events
            // run one at a time.
            var cache = resolvedAssemblies;
            lock (cache)
            {
                string name = args.Name.Trim();
                // Hashtable returns null for a missing key, so null means not yet cached.
                object cacheAssembly = resolvedAssemblies[name];
                if (cacheAssembly == null)
                {
                    try
                    {
                        // Matching is by simple name and ignores case, so version and culture in
                        // the request are not compared; a match is returned without being cached.
                        string asmName = GetSimpleName(name);
                        Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                        foreach (Assembly asm in asms)
                            if (asm.GetName().Name.ToUpper() == asmName.ToUpper())
                                return asm;
                    }
                    catch { }
                }

                // cacheAssembly is not changed by the block above, so this branch runs whenever
                // the cache missed and no loaded assembly matched.
                if (cacheAssembly == null)
                {
                    try
                    {
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string asmName = GetSimpleName(name);
                        byte[] buff = Encoding.Unicode.GetBytes(asmName);
                        // The resource name is a prefix from ejmAsiCMZ followed by the Base64 of
                        // eOIhJZwaj applied to the UTF-16 bytes of the simple name.
                        string resName = eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(3334) + Convert.ToBase64String(eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.eOIhJZwaj(buff));
                        Stream manifestResourceStream = typeof(EmbeddedAssemblyResolver).Assembly.GetManifestResourceStream(resName);
                        // With no such resource the method falls through and returns null, letting
                        // other handlers or the runtime report the failure.
                        if (manifestResourceStream != null)
                        {
                            try
                            {
                                BinaryReader r = new BinaryReader(manifestResourceStream);
                                r.BaseStream.Position = 0L;
                                byte[] data = new byte[manifestResourceStream.Length];
                                r.Read(data, 0, data.Length);
                                r.Close();
                                bool isLoadBytesFail = false;
                                Assembly rtn = null;
                                try
                                {
                                    rtn = Assembly.Load(data);
                                }
                                catch (FileLoadException)
                                {
                                    isLoadBytesFail = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    isLoadBytesFail = true;
                                }

                                // The temp folder is named after the resource and the file after
                                // the simple name plus a suffix from ejmAsiCMZ.
                                if (isLoadBytesFail)
                                {
                                    string tmpPath = Path.Combine(Path.GetTempPath(), resName);
                                    string tempFile = Path.Combine(tmpPath, asmName + eTx3cVImML9DIa6P9h.etN7ru9NaY2PIZ7XEE.ejmAsiCMZ(3366));
                                    // An existing file at this path is never rewritten from the
                                    // resource; it is loaded only when its bytes match the resource.
                                    if (!File.Exists(tempFile))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
                                        FileStream fsTmp = new FileStream(tempFile, FileMode.Create, FileAccess.Write);
                                        fsTmp.Write(data, 0, data.Length);
                                        fsTmp.Close();
                                    }
                                    // The file is opened with FileShare.Read and kept open during
                                    // the check, so it cannot be rewritten between comparison and
                                    // load.
                                    using (FileStream fsCheck = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                                    {
                                        // A mismatched file yields null without caching, so the
                                        // next request repeats the whole attempt.
                                        if (!SameContent(fsCheck, data))
                                            return null;
                                        rtn = Assembly.LoadFile(tempFile);
                                    }
                                    resolvedAssemblies.Add(name, rtn);
                                }
                                else
                                    resolvedAssemblies.Add(name, rtn);

                                return rtn;
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                else
                    return cacheAssembly as Assembly;
            }

            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string GetSimpleName(string fullName)
        {
            string s1 = fullName.Trim();
            int idx = s1.IndexOf(',');
            if (idx >= 0)
                s1 = s1.Substring(0, idx);

            return s1;
        }
        /// <summary>
        /// Reads the whole stream from its current position and compares it byte by byte with data.
        /// </summary>
        static bool SameContent(Stream s, byte[] data)
        {
            // A length mismatch ends the check before any read.
            if (s.Length != data.Length)
                return false;
            byte[] buf = new byte[data.Length];
            int read = 0;
            while (read < buf.Length)
            {
                int n = s.Read(buf, read, buf.Length - read);
                // A stream that ends before data.Length bytes counts as different.
                if (n <= 0)
                    return false;
                read += n;
            }
            for (int i = 0; i < data.Length; i++)
                if (buf[i] != data[i])
                    return false;
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EmbeddedAssemblyResolver() { }
    }

}
