/*
 * Implements payment offer actions by passing them to UnityNet and GameMain: BI events, a product
 * purchase by its store product id, and a blue-light detail request whose reply is passed to the
 * callback.
 */
using UnityEngine;
using fortress.Payments;
using Models.Payments;

[System.Serializable]
public class PaymentOfferJsImpl : IPaymentOffer
{
    public virtual void SendClosePaymentMenuBI(int type)
    {
        UnityNet.SendPaymentBI(3);
    }
	
	public virtual void BuyProduct(PaymentElement pe)
	{
			UnityNet.SendPaymentBI(pe.BI);
			// The BI event is sent before the purchase is started.
			GameMain.instance().buyAppProduct(pe.itunesProductId);
	}
	
	public virtual void ShowBlueLightDetail (System.Action<HashObject> callback)
	{
		UnityNet.ShowBlueLightDetail(
			(hashObject) => callback(hashObject),
			null);
	}
	
	public virtual void SendPaymentDetailBI (int pos, int offerId)
	{
        UnityNet.SendPaymentDetailBI(pos, offerId);
	}

}
