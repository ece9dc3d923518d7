/*
 * Plain property bag for an order: order_id, channel, fee_order, fee_pay, url, qr and expired, all
 * settable.
 */
namespace VeldaVia.Client.Common
{
    internal class QRCodeModel2
    {
        public string order_id { get; set; }
        public string channel { get; set; }
        public float fee_order { get; set; }
        public float fee_pay { get; set; }
        public string url { get; set; }
        public string qr { get; set; }
        public string expired { get; set; }
    }
}
