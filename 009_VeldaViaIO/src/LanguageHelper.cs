// Stand-in for the localized-text table that the IO licence check reads its message from, which the first
// commit does not hold. It looks up nothing: every text is empty.
namespace VeldaVia.IO
{
    internal static class LanguageHelper
    {
        internal static string GetLocalizedText(string key)
        {
            return "";
        }
    }
}
