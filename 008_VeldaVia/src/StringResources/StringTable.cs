// Stand-in for the product's hidden-string table: the real table decodes the product's own strings,
// which are not decoded here. It decodes nothing and returns the empty string.
namespace StringResources
{
    internal static class StringTable
    {
        internal static string BNaRPkHTEZ(int index)
        {
            return string.Empty;
        }
    }
}
