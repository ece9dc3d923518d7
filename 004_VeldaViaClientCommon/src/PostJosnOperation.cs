namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Operation names ("?op=") of the JSON posts to the member service.
    /// </summary>
    internal static class PostJosnOperation
    {
        public const string GetMemberRechargeQRCode = "GetMemberRechargeQRCode";
    }
}
