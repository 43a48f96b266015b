/*
 * Implements the offer tool's network calls by packing arguments into UnityScript arrays for
 * UnityNet and passing each server reply to the caller's callback. It also adds a bought chest to
 * the player's items and either takes the main chrome offer from the reply or reloads the seed.
 * For a direct buy at a given price, it loads the payment list first if it is empty.
 */
using UnityEngine;
using fortress;
using Models.Payments;

[System.Serializable]
public class OfferToolNetJSImpl : fortress.OfferTool.IOfferToolNet
{
	public virtual void BuyMysteryOfferItem (string chestId, string offerId, System.Action<HashObject> callback)
	{
		UnityScript.Lang.Array param = new UnityScript.Lang.Array();
		param.Add(chestId);
		param.Add(offerId);
		UnityNet.BuyMysteryOfferItem(param, 
			(hashObject) => callback(hashObject),
			null);
	}
	
	public virtual void UpdateOfferData (HashObject obj, int chestId)
	{
		MyItems.instance().AddItem(chestId);
        // When the reply carries activity.t3, its offer, type, end time and offer id become
        // MainChrom.offer2; otherwise the seed is reloaded from the server.
        if (obj["activity"]["t3"] != null)
        {
            var t3 = obj["activity"]["t3"];
            var offerObj = t3["offer"];
            MainChrom mainChrom = MenuMgr.instance.MainChrom;
            mainChrom.offer2 = new Boo.Lang.Hash{
                {"offer", offerObj},
                {"offerType", t3["offerType"].Value},
                {"endTime", t3["endTime"].Value},
                {"offerId", offerObj["offerId"].Value}
            };
        }
        else {
            UpdateSeed.instance().update_seed_ajax(true, null);
        }
	}
	
	public virtual void CloseFreebieOffer (string offerId, System.Action<HashObject> callback)
	{
		UnityScript.Lang.Array obj = new UnityScript.Lang.Array();
		obj.Add(offerId);
		UnityNet.CloseFreebieOffer(obj, 
			(hashObject) => callback(hashObject),
			null);
	}

	public virtual void UpdateMainChromeOfferData ()
	{
		HashObject seed = GameMain.instance().getSeed();
		// The t3 activity is cleared in the local seed before the seed reload.
		seed["activity"]["t3"] = null;
		
		UpdateSeed.instance().update_seed_ajax(true, null);
	}

	[System.NonSerialized]
	private static int curPrice;
	public virtual void RewardOfferDirectBuy (int currentPrice)
	{
		curPrice = currentPrice;
		var paymentItems = Payment.instance().getPaymentItems();
		if (paymentItems.Count <= 0)
		{
			// When the payment list is empty, BuyItem runs only as the callback after the list has
			// loaded.
			Payment.instance().reqPaymentList(new CallableAction(BuyItem), null, true, true);
		}
		else
		{
			BuyItem();
		}
	}

	private void BuyItem()
	{
		PaymentElement pe = Payment.instance().getProductIdByCurrency(curPrice);
		// If no payment element matches the price, no purchase starts.
		if (pe != null)
		{
			PaymentMenu.BuyItem(pe);
		}
	}
}
