/*
 * Holds two small helpers: one swaps a point's X and Y in place. The other turns bytes into hex
 * text and hashes it with FormsAuthentication, using an algorithm name taken from a resource
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

using System.Web.Security;
using VeldaVia.Coord;
using Utilities;
using adc1mrcdlTA3ZhXBpg5;

namespace Utilities
{
	internal class CoordinateHelpers
	{
		// swap X and Y of the point.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SwapXY(Point c)
		{
			double f = c.X;
			c.X = c.Y;
			c.Y = f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ComputeHash(IEnumerable<byte> bytes)
		{
			StringBuilder c = new StringBuilder();
			foreach (byte i in bytes)
			{
				// Convert.ToString with base 16 does not pad, so 0x0A becomes "a" while 0xFF
				// becomes "ff".
				string m = Convert.ToString(i, 16);
				c.Append(m);
			}
			return FormsAuthentication.HashPasswordForStoringInConfigFile(c.ToString(), MessageResources.GetString(302));
		}
	}
}
