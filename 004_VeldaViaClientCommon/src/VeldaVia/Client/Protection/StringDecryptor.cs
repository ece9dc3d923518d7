// Stand-in for the obfuscator's hidden string table, which the first commit does not hold.
// It decodes nothing: every string is empty.
namespace VeldaVia.Client.Protection
{
	internal static class StringDecryptor
	{
		internal static string Decrypt(int index)
		{
			return "";
		}
	}
}
