// Stand-in for the obfuscator's hidden-name table, which the first commit does not hold.
// It decodes nothing: every name is empty and bytes pass through unchanged, so no packed
// resource is ever found and the resolver returns null.
namespace AssemblyResolution
{
	internal static class ResourceNameHelper
	{
		internal static class NameCodec
		{
			internal static string GetString(int index)
			{
				return "";
			}

			internal static byte[] Encode(byte[] data)
			{
				return data;
			}
		}
	}
}
