// Stand-in for the obfuscator's hidden string table, which the first commit does not hold.
// It decodes nothing: every string is empty.
namespace Localization
{
    internal static class TextResources
    {
        internal static string GetString(int index)
        {
            return "";
        }
    }
}
