// The guard's other half, which the first commit does not hold: the key digests it compares with and the
// resource strings (messages, titles and type names). These are the maker's secrets: the digests are empty,
// so no assembly's digest equals them, and the strings decode nothing, so every message is empty and no
// type name matches. The guard stops every caller.
namespace VeldaVia
{
    partial class ValideAssembly
    {
        private static readonly string StrongNamePublicKeyToken = "";
        private static readonly string StrongNamePublicKey = "";
    }

    internal static class StringsResource
    {
        internal static readonly string ClrGispadNotFound = "";
        internal static readonly string ClrGispadFileNotFound = "";
        internal static readonly string ClrGispadComTitle = "";
        internal static readonly string ClrGispadComCompany = "";
        internal static readonly string ClrGispadComProduct = "";
        internal static readonly string ClrGispadTyName = "";
        internal static readonly string ClrGispadSrvName = "";
        internal static readonly string ClrGispadIOName = "";
    }
}
