/*
 * Resolves assembly requests the runtime cannot satisfy by serving assemblies embedded as manifest
 * resources in this assembly. RegisterResolver attaches OnAssemblyResolve to the current
 * AppDomain. Each request is handled under a lock on the shared cache. It first tries an
 * already-loaded assembly with the same short name, then a resource whose name is derived from
 * that short name, loaded from bytes or through a temp file. Any failure yields null, so the
 * runtime goes on with its own failure.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Security.Cryptography;

namespace AssemblyResolution
{
	internal class EmbeddedAssemblyResolver
	{
		/// <summary>
		/// Maps the trimmed full requested name to the assembly loaded from a resource, and also
		/// serves as the lock object for every resolve call.
		/// </summary>
		private static Hashtable loadedAssemblies = new Hashtable();

		private static bool registered = false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterResolver()
		{
			// The flag is set before subscribing, so later calls do not attach the handler a
			// second time.
			if (!registered)
			{
				registered = true;
				AppDomain currentDomain = AppDomain.CurrentDomain;
				currentDomain.AssemblyResolve += OnAssemblyResolve;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			Hashtable lockObject = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = loadedAssemblies, ref lockTaken);
				string fullName = args.Name.Trim();
				// A cache hit skips both lookups below and is returned by the final cast.
				object cached = loadedAssemblies[fullName];
				if (cached == null)
				{
					try
					{
						string requestedName = GetShortName(fullName);
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							// Names are compared case-insensitively through ToUpper, and a match
							// found here is returned without being added to the cache.
							if (assembly.GetName().Name.ToUpper() == requestedName.ToUpper())
							{
								return assembly;
							}
						}
					}
					catch
					{
					}
				}
				if (cached == null)
				{
					try
					{
						RSACryptoServiceProvider.UseMachineKeyStore = true;
						string shortName = GetShortName(fullName);
						byte[] bytes = System.Text.Encoding.Unicode.GetBytes(shortName);
						string name = ResourceNameHelper.NameCodec.GetString(212) + Convert.ToBase64String(ResourceNameHelper.NameCodec.Encode(bytes));
						Stream manifestResourceStream = typeof(EmbeddedAssemblyResolver).Assembly.GetManifestResourceStream(name);
						if (manifestResourceStream != null)
						{
							try
							{
								BinaryReader binaryReader = new BinaryReader(manifestResourceStream);
								binaryReader.BaseStream.Position = 0L;
								// The whole resource is read with a single Read call into a buffer
								// sized to the stream length.
								byte[] rawAssembly = new byte[manifestResourceStream.Length];
								binaryReader.Read(rawAssembly, 0, rawAssembly.Length);
								binaryReader.Close();
								bool loadFailed = false;
								Assembly loadedAssembly = null;
								try
								{
									loadedAssembly = Assembly.Load(rawAssembly);
								}
								catch (FileLoadException)
								{
									loadFailed = true;
								}
								catch (BadImageFormatException)
								{
									loadFailed = true;
								}
								// When loading from bytes fails, the bytes are written once to a
								// per-resource folder under the temp path and loaded from that
								// file; an existing file there is loaded only when its bytes match
								// the resource.
								if (loadFailed)
								{
									string tempFolder = Path.Combine(Path.GetTempPath(), name);
									string path = Path.Combine(tempFolder, shortName + ResourceNameHelper.NameCodec.GetString(244));
									if (!File.Exists(path))
									{
										Directory.CreateDirectory(Path.GetDirectoryName(path));
										FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
										fileStream.Write(rawAssembly, 0, rawAssembly.Length);
										fileStream.Close();
									}
									using (FileStream checkStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
									{
										if (!SameContent(checkStream, rawAssembly))
										{
											return null;
										}
										loadedAssembly = Assembly.LoadFile(path);
									}
									loadedAssemblies.Add(fullName, loadedAssembly);
									return loadedAssembly;
								}
								loadedAssemblies.Add(fullName, loadedAssembly);
								return loadedAssembly;
							}
							catch
							{
								return null;
							}
						}
						return null;
					}
					catch
					{
						return null;
					}
				}
				return (Assembly)cached;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetShortName(string assemblyName)
		{
			string text = assemblyName.Trim();
			int commaIndex = text.IndexOf(',');
			if (commaIndex >= 0)
			{
				text = text.Substring(0, commaIndex);
			}
			return text;
		}

		/// <summary>
		/// Returns true only when the stream, read from its current position, holds exactly the
		/// bytes in data: the lengths must match, a read that ends early returns false, and then
		/// the bytes are compared one by one.
		/// </summary>
		private static bool SameContent(Stream stream, byte[] data)
		{
			if (stream.Length != data.Length)
			{
				return false;
			}
			byte[] buffer = new byte[data.Length];
			int read = 0;
			while (read < buffer.Length)
			{
				int count = stream.Read(buffer, read, buffer.Length - read);
				if (count <= 0)
				{
					return false;
				}
				read += count;
			}
			for (int i = 0; i < data.Length; i++)
			{
				if (buffer[i] != data[i])
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EmbeddedAssemblyResolver()
		{
		}
	}
}
