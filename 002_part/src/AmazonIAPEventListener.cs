/*
 * Relays callbacks from AmazonIAPManager's static events to GameMain through one shared listener
 * object. getInstance creates that object on the first call. startListen attaches its handler
 * methods and stopListen removes them, with the listening flag making repeated calls do nothing.
 * Item data results become a JSON product list for GameMain.valideProducts, and purchase results
 * become paymentError or AmazonVerifyPayment calls. The SDK test mode and the user id responses
 * are kept as state, so the user id must arrive before a successful purchase for a non-null id to
 * go out with the receipt.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class AmazonIAPEventListener
{
	[NonSerialized]
	private static AmazonIAPEventListener instance;
	/// <summary>
	/// Holds AMAZON_SANDBOX or AMAZON_PRODUCT once onSdkAvailableEvent has run, and AMAZON_INVALID
	/// (0) before that.
	/// </summary>
	private int env;
	/// <summary>
	/// Last id from onGetUserIdResponseEvent; it stays null until that response arrives, and
	/// purchaseSuccessfulEvent forwards whatever value it holds at that moment.
	/// </summary>
	private string userId;
	/// <summary>
	/// True while the handlers are attached; without this guard a second startListen would add each
	/// handler again and every event would run it twice.
	/// </summary>
	private bool listening;

	public AmazonIAPEventListener()
	{
		this.env = AMAZON_INVALID;
	}
	[NonSerialized]
	public static int AMAZON_SANDBOX = 1;

	[NonSerialized]
	public static int AMAZON_PRODUCT = 2;

	[NonSerialized]
	public static int AMAZON_INVALID;

	public static AmazonIAPEventListener getInstance()
	{
		if (instance == null)
		{
			instance = new AmazonIAPEventListener();
			instance.listening = false;
		}
		return instance;
	}

	public virtual void startListen()
	{
		if (listening)
		{
			// Already subscribed; returning here keeps each handler attached only once.
			return;
		}
		this.listening = true;
		fortress.Global.Log("Amazon Event Listener start listen");
		AmazonIAPManager.itemDataRequestFailedEvent += this.itemDataRequestFailedEvent;
		AmazonIAPManager.itemDataRequestFinishedEvent += this.itemDataRequestFinishedEvent;
		AmazonIAPManager.purchaseFailedEvent += this.purchaseFailedEvent;
		AmazonIAPManager.purchaseSuccessfulEvent += this.purchaseSuccessfulEvent;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent += this.purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += this.purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent += this.onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent += this.onGetUserIdResponseEvent;
	}

	public virtual void stopListen()
	{
		if (!listening)
		{
			return;
		}
		AmazonIAPManager.itemDataRequestFailedEvent -= this.itemDataRequestFailedEvent;
		AmazonIAPManager.itemDataRequestFinishedEvent -= this.itemDataRequestFinishedEvent;
		AmazonIAPManager.purchaseFailedEvent -= this.purchaseFailedEvent;
		AmazonIAPManager.purchaseSuccessfulEvent -= this.purchaseSuccessfulEvent;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= this.purchaseUpdatesRequestFailedEvent;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= this.purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPManager.onSdkAvailableEvent -= this.onSdkAvailableEvent;
		AmazonIAPManager.onGetUserIdResponseEvent -= this.onGetUserIdResponseEvent;
		// Cleared only after every handler is removed, so a later startListen can attach them all
		// again.
		this.listening = false;
	}

	public virtual void itemDataRequestFailedEvent()
	{
		fortress.Global.Log("itemDataRequestFailedEvent");
		// A failed request still answers GameMain, with an empty product list.
		GameMain.instance().valideProducts("{\"Products\":[]}");
	}

	public virtual void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		fortress.Global.Log(("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count));
		// Builds an object keyed a0, a1, ... in list order; for skus x and y the result is
		// {"Products":{"a0":"x","a1":"y"}}.
		System.Text.StringBuilder text = new System.Text.StringBuilder("{\"Products\":{");
		int count = 0;
		if (availableItems.Count > 0)
		{
			IEnumerator enumerator = availableItems.GetEnumerator();
			AmazonItem item = null;
			while (enumerator.MoveNext())
			{
				object coerceTemp = enumerator.Current;
				if (!(coerceTemp is AmazonItem))
				{
					coerceTemp = Boo.Lang.Runtime.RuntimeServices.Coerce(coerceTemp, typeof(AmazonItem));
				}
				item = ((AmazonItem)(coerceTemp));
				text.Append("\"a");
				text.Append(count++);
				text.Append("\":\"");
				text.Append(item.sku);
				text.Append("\",");
			}
			// Drops the comma after the last entry; this runs only when at least one item was
			// appended, so the removed character is always that comma.
			text.Remove(text.Length - 1, 1);
		}
		text.Append("}}");
		fortress.Global.Log("valideProducts:" + text.ToString());
		GameMain.instance().valideProducts(text.ToString());
	}

	public virtual void purchaseFailedEvent(string reason)
	{
		fortress.Global.Log("purchaseFailedEvent: " + reason);
		GameMain.instance().paymentError(reason);
	}

	public virtual void purchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		fortress.Global.Log("purchaseSuccessfulEvent: " + receipt);
		GameMain.instance().AmazonVerifyPayment(userId, receipt);
	}

	public virtual void purchaseUpdatesRequestFailedEvent()
	{
		fortress.Global.Log("purchaseUpdatesRequestFailedEvent");
	}

	public virtual void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		fortress.Global.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);
		
		// Receipts are only logged here, and the revoked skus appear only as a count in the log.
		IEnumerator<AmazonReceipt> enumerator = receipts.GetEnumerator();
		while (enumerator.MoveNext())
		{
			AmazonReceipt receipt = enumerator.Current;
			UnityEngine.Debug.Log(receipt);
		}
	}

	public virtual void onSdkAvailableEvent(bool isTestMode)
	{
		// Test mode maps to AMAZON_SANDBOX, otherwise AMAZON_PRODUCT.
		this.env = !isTestMode ? AMAZON_PRODUCT : AMAZON_SANDBOX;
		fortress.Global.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
	}

	public virtual void onGetUserIdResponseEvent(string userId)
	{
		fortress.Global.Log("onGetUserIdResponseEvent: " + userId);
		this.userId = userId;
	}
}
