// Stand-in for the obfuscator's hidden string table that 009's PdfWriter reads, which the first commit does
// not hold. It decodes nothing: every string is empty.
namespace StringTable
{
    internal static class StringTable
    {
        internal static string sKFWnlqMFu(int index)
        {
            return "";
        }
    }
}
