// Stand-in for the obfuscator's hidden string table, which the first commit does not hold.
// It decodes nothing: every string is empty.
namespace eTx3cVImML9DIa6P9h
{
	internal static class etN7ru9NaY2PIZ7XEE
	{
		internal static string ejmAsiCMZ(int index)
		{
			return "";
		}
	}
}
