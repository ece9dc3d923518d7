/*
 * Declares an empty initialization entry point, an instance constructor and a static constructor,
 * none of which does any work.
 */
using System.Runtime.CompilerServices;
using System.Resources;

namespace Bootstrap
{
	internal class StartupHost
	{
		private static bool initialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StartupHost()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StartupHost()
		{
		}
	}
}
