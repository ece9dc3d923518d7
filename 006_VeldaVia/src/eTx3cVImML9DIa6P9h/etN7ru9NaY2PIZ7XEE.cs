// Stand-in for the obfuscator's hidden-name table, which the first commit does not hold.
// It decodes nothing: every name is empty and bytes pass through unchanged, so no packed
// resource is ever found and the resolver returns null.
namespace eTx3cVImML9DIa6P9h
{
	internal static class etN7ru9NaY2PIZ7XEE
	{
		internal static string ejmAsiCMZ(int index)
		{
			return "";
		}

		internal static byte[] eOIhJZwaj(byte[] data)
		{
			return data;
		}
	}
}
