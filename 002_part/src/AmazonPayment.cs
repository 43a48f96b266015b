/*
 * Drives Amazon purchases from the game server's package list through receipt verification and
 * recovery. SetProductPackages must run first: it stores the externalTrkid and the server's
 * product ids. ItunesCheckPackages sends those ids to the Amazon item data request, and
 * VerifyToServer posts externalTrkid with every verification. VerifyPayment turns a receipt into
 * an AmazonPaymentRecorderItem and saves it through AmazonPaymentRecorder before posting it.
 * VerifyOKFunction deletes the saved record when the server replies. recoverPayment compares the
 * saved records with the server's order list and posts each pending transaction again.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

using fortress;
using Models.Payments;

[Serializable]
public class AmazonPayment
{
	[NonSerialized]
	private static AmazonPayment instance;
	/// <summary>
	/// Tracking value from the package data that is sent with every verification request; it is
	/// null until SetProductPackages reaches it.
	/// </summary>
	private string externalTrkid;
	/// <summary>
	/// Product ids taken from each package's itunes_productid; they stay null until
	/// SetProductPackages completes.
	/// </summary>
	private string[] gameServerProductIds;

	public static AmazonPayment getInstance()
	{
		if (instance == null)
		{
			instance = new AmazonPayment();
		}
		return instance;
	}

	public virtual void SetProductPackages(string JSONPackages)
	{
		try
		{
			if (JSONPackages == null)
			{
				return;
			}
			HashObject responseObj = new JSONParse().Parse(JSONPackages);
			// Any reply whose ok value is not true leaves the earlier ids and externalTrkid
			// unchanged.
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(responseObj["ok"].Value, true))
			{
				return;
			}
			HashObject hashoaPackageData = responseObj["packageData"];
			if (hashoaPackageData == null)
			{
				return;
			}
			externalTrkid = hashoaPackageData["externalTrkid"].Value.ToString();
			HashObject packages = hashoaPackageData["packages"];
			if (packages == null)
			{
				return;
			}
			// Package values are walked in the order GetObjectValues returns them, and only the
			// itunes_productid of each is kept.
			Array payments = (Array)(object[])Global.GetObjectValues(packages);
			Array gameSkus = new Array();
			HashObject hashoaPackage;
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(payments);
			while (enumerator.MoveNext())
			{
				object coerceTemp = enumerator.Current;
				if (!(coerceTemp is HashObject))
				{
					coerceTemp = Boo.Lang.Runtime.RuntimeServices.Coerce(coerceTemp, typeof(HashObject));
				}
				hashoaPackage = ((HashObject)(coerceTemp));
				gameSkus.Add(hashoaPackage["itunes_productid"].Value);
			}
			this.gameServerProductIds = (string[])gameSkus.ToBuiltin(typeof(string));
		}
		catch (Exception exp)
		{
			UnityEngine.Debug.Log(exp.ToString());
		}
	}

	public virtual void ItunesCheckPackages()
	{
		// Subscribes the listener first so the item data reply reaches GameMain.valideProducts.
		AmazonIAPEventListener.getInstance().startListen();
		AmazonIAP.initiateItemDataRequest(gameServerProductIds);
	}

	public virtual void BuyAppProduct(string pid)
	{
		fortress.Global.Log("Buy product:" + pid);
		AmazonIAP.initiatePurchaseRequest(pid);
		// mock code
		UnityEngine.Debug.Log("=============>BuyAppProduct:" + pid);
		if (Application.isEditor)
		{
			Hashtable receipt = new Hashtable();
			receipt.Add("type", "consumable");
			receipt.Add("token", "345");
			receipt.Add("sku", "123");
			AmazonReceipt mockReceipt = new AmazonReceipt(receipt);
			GameMain.instance().AmazonVerifyPayment("1", mockReceipt);
		}
	}

	public virtual void VerifyPayment(string userId, AmazonReceipt receipt)
	{
		// Receipts whose sku has no payment item are dropped without a saved record or a server
		// call.
		PaymentElement item = Payment.instance().GetPaymentItem(receipt.sku);
		if (item == null)
		{
			Global.Log("-------- GetPaymentItem  ==  null");
			return;
		}
		AmazonPaymentRecorderItem amazonRecorder = new AmazonPaymentRecorderItem();
		amazonRecorder.payoutId = item.payoutId.ToString();
		amazonRecorder.cents = item.cents.ToString();
		amazonRecorder.currency = item.currencyCode;
		amazonRecorder.amazonUserId = userId.ToString();
		// With DEBUG_MODE equal to 1 the current tick count is appended, so repeating the same
		// receipt gives a new token and a new transactionId each time.
		amazonRecorder.token = fortress.BuildSetting.DEBUG_MODE != 1 ? receipt.token.ToString() : (receipt.token.ToString() + System.DateTime.Now.Ticks);
		amazonRecorder.sku = receipt.sku;
		// The MD5 of token, user id and sku becomes the key of the saved record, so the same
		// receipt maps to the same file and addRecord keeps only the first copy.
		amazonRecorder.transactionId = UnityNet.getMD5Hash(amazonRecorder.token + amazonRecorder.amazonUserId + amazonRecorder.sku);
		// The record stays on disk until VerifyOKFunction deletes it, so recoverPayment can post
		// it again if no reply arrives.
		AmazonPaymentRecorder.getInstance().addRecord(amazonRecorder);
		this.VerifyToServer(amazonRecorder);
	}

	private void VerifyToServer(AmazonPaymentRecorderItem recorder)
	{
		WWWForm form = new WWWForm();
		Global.Log("transactionid : " + recorder.transactionId);
		form.AddField("transactionid", recorder.transactionId);
		Global.Log("sku : " + recorder.sku);
		form.AddField("sku", recorder.sku);
		Global.Log("type : verifyamazon");
		form.AddField("type", "verifyamazon");
		Global.Log("payoutid : " + recorder.payoutId);
		form.AddField("payoutid", recorder.payoutId);
		Global.Log("cents : " + recorder.cents);
		form.AddField("cents", recorder.cents);
		Global.Log("currency : " + recorder.currency);
		form.AddField("currency", recorder.currency);
		Global.Log("amazonuserid : " + recorder.amazonUserId);
		form.AddField("amazonuserid", recorder.amazonUserId);
		Global.Log("purchasetoken set : " + !string.IsNullOrEmpty(recorder.token));
		form.AddField("purchasetoken", recorder.token);
		Global.Log("externalTrkid : " + this.externalTrkid);
		form.AddField("externalTrkid", externalTrkid);
		fortress.Data.DeviceInfo device = ((fortress.Data)Datas.instance()).getDeviceInfo();
		Global.Log("mobileid : " + device.mobileId);
		form.AddField("mobileid", device.mobileId);
		UnityNet.AmazonVerifyProduct(form, this.VerifyOKFunction, this.VerifyErrorFunction);
	}

	private void VerifyOKFunction(HashObject hash)
	{
		UnityEngine.Debug.Log("=============>VerifyOKFunction ");
		String productid = null;
		// The server echoes the transactionId, which names the saved record to remove.
		object transactionId = hash["receiptData"]["transactionId"].Value;
		if (!(transactionId is string))
		{
			transactionId = Boo.Lang.Runtime.RuntimeServices.Coerce(transactionId, typeof(string));
		}
		// The record is deleted for every reply that reaches this handler, whatever its success
		// code.
		AmazonPaymentRecorder.getInstance().delRecord((string)transactionId);
		int success = Global.INT32(hash["receiptData"]["success"]);
		// A code of 1 grants the product and its reward, 2 reports success with an empty product
		// id, and any other value shows the 012 error dialog.
		if (success == 1)
		{
			UnityEngine.Debug.Log("=============>success = 1 ");
			productid = hash["receiptData"]["productid"].Value.ToString();
			GameMain.instance().paymentOk(productid);
			GameMain.instance().paymentRewardByVerify(hash);
		}
		else if (success == 2)
		{
			UnityEngine.Debug.Log("=============>success = 2 ");
			GameMain.instance().paymentOk(string.Empty);
		}
		else
		{
			UnityEngine.Debug.Log("=============>success = 012 ");
			GameMain.instance().paymentErrorWithDlg("012");
		}
	}

	private void VerifyErrorFunction(string msg, string errorCode)
	{
		UnityEngine.Debug.Log("=============>VerifyErrorFunction ");
	}

	public virtual void recoverPayment()
	{
		// Asks the server for its order list, then refreshes product data. The list reply is
		// handled by amazonOrderListOk or amazonOrderListError.
		UnityNet.reqAmazonOrderList(null, this.amazonOrderListOk, this.amazonOrderListError);
		ItunesCheckPackages();
	}

	private void amazonOrderListOk(HashObject result)
	{
		HashObject datas = result["data"];
		Array obs = (Array)(object[])Global.GetObjectValues(datas);
		HashObject os = null;
		AmazonPaymentRecorderItem[] items = AmazonPaymentRecorder.getInstance().getRecords();
		AmazonPaymentRecorderItem item;
		if (items != null)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] == null)
				{
					continue;
				}
				// Walks backward so RemoveAt does not shift entries still to be visited; only the
				// first server entry with the same transactionId is removed.
				for (int j = obs.length - 1; j >= 0; j--)
				{
					os = obs[j] as HashObject;
					if (os == null)
					{
						continue;
					}
					if (items[i].transactionId == os["transactionId"].Value.ToString())
					{
						obs.RemoveAt(j);
						break;
					}
				}
				// Each local record is posted again whether or not a matching server entry was
				// found.
				this.VerifyToServer(items[i] as AmazonPaymentRecorderItem);
			}
		}
		// Server orders with no local record are posted with only transactionId set, and the other
		// fields stay empty strings. With local records A and B and server orders B and C, A and B
		// are posted from disk and C with just its id.
		for (int k = 0; k < obs.length; k++)
		{
			os = obs[k] as HashObject;
			if (os == null)
			{
				continue;
			}
			item = new AmazonPaymentRecorderItem();
			item.transactionId = os["transactionId"].Value.ToString();
			this.VerifyToServer(item);
		}
	}

	private void amazonOrderListError(string errorMsg, string errorCode)
	{
		// Without the server list, every readable local record is posted again.
		AmazonPaymentRecorderItem[] items = AmazonPaymentRecorder.getInstance().getRecords();
		if (items != null)
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] == null)
				{
					continue;
				}
				this.VerifyToServer(items[i] as AmazonPaymentRecorderItem);
			}
		}
	}
}
