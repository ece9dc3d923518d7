// Stand-in for the hidden resource table behind GDBWriter's blank personal-geodatabase (.mdb) template, which
// the first commit does not hold. It holds nothing: the template is empty.
namespace Localization
{
    internal static class ResourceStrings
    {
        internal static byte[] GetBinaryResource()
        {
            return new byte[0];
        }
    }
}
