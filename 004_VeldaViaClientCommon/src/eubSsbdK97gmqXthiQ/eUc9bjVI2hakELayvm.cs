// Stand-in for the obfuscator's start-up call, which the first commit does not hold. It does nothing.
namespace eubSsbdK97gmqXthiQ
{
	internal static class eUc9bjVI2hakELayvm
	{
		internal static void sIPFopLzJJlbk()
		{
		}
	}
}
