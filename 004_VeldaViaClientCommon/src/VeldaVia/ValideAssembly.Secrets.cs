// The guard's other half, which the first commit does not hold: the key digests, the encrypted names
// and titles it compares with, and their decryption. These are the maker's secrets: the digests are
// empty, so no assembly's digest equals them, and DecryptString decodes nothing, so every name and
// message is empty. The guard stops every caller.
namespace VeldaVia
{
    partial class ValideAssembly
    {
        private static readonly string ApplicationPublicKeyToken = "";
        private static readonly string ApplicationPublicKey = "";
        private static readonly string MD5 = "";
        private static readonly string AppPassword = "";
        private static readonly string AppStrongName = "";
        private static readonly string LibPackageName = "";
        private static readonly string NetPackageName = "";
        private static readonly string TfmPackageName = "";
        private static readonly string StartWith = "";
        private static readonly string DesktopPackageName = "";
        private static readonly string CompanyName = "";
        private static readonly string ProductName = "";
        private static readonly string Type1 = "";
        private static readonly string Type2 = "";
        private static readonly string Type3 = "";

        private static string DecryptString(string encrypted)
        {
            return "";
        }
    }
}
