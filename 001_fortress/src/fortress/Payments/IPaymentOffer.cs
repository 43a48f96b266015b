/*
 * Sends payment menu close and detail BI events, buys a PaymentElement, and shows blue light
 * details through a HashObject callback.
 */
using Models.Payments;

namespace fortress.Payments
{
    public interface IPaymentOffer
    {
        void SendClosePaymentMenuBI(int type);
        void BuyProduct(PaymentElement pe);
        void ShowBlueLightDetail(System.Action<HashObject> callback);
        void SendPaymentDetailBI(int pos, int offerId);
    }
}
