// Stand-in for the obfuscator's hidden string table, which the first commit does not hold.
// It decodes nothing: every string is empty.
namespace adc1mrcdlTA3ZhXBpg5
{
	internal static class MessageResources
	{
		internal static string GetString(int index)
		{
			return "";
		}
	}
}
