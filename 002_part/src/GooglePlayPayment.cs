/*
 * Verifies Google Play purchases on Android and applies the server's verdict. VerifyPayment splits
 * the incoming string at the "@=>@" separator into a signature and a JSON purchase body. It takes
 * the developer payload out of that body and splits it again into a tracking value and a payout
 * id, then sends all of these with the matching item's price to the server. The reply arrives in
 * VerifyMultiOKFunction, which passes each entry of its "multi" table to VerifyOKFunction, where
 * Confirm decides whether that entry is acknowledged and granted. The order id saved during
 * parsing is static state that is read later when purchase status is reported.
 */
using Boo.Lang.Runtime;
using fortress;
using Models.Payments;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class GooglePlayPayment : System.Object
{
	/// <summary>
	/// Holds the order id of the most recent purchase body parsed by ParseData. SendPaymentStatus
	/// sends it as the transaction id, so every status sent for a server reply carries whichever
	/// order was parsed last.
	/// </summary>
	[System.NonSerialized]
	private static string currentOrderId = string.Empty;

	/// <summary>
	/// Handles the server reply to GooglePlayBuyProduct. A null reply, a missing "multi" table or
	/// an empty one does nothing. Entries are read by keys built from _Global.ap plus 0, 1, 2 and
	/// so on, up to the table's key count, so the loop expects consecutive indices starting at 0.
	/// </summary>
	private static void VerifyMultiOKFunction(HashObject hash)
	{
		_Global.Log("VerifyOKFunction in unity.hash ==  null is " + (hash == null));
		if (hash == null)
		{
			return;
		}
		_Global.Log("VerifyOKFunction in unity.hash[multi] ==  null is " + (hash["multi"] == null));
		if (hash["multi"] == null)
		{
			return;
		}
		Array objectKeys = _Global.GetObjectKeys(hash["multi"]);
		int length = objectKeys.length;
		_Global.Log("VerifyOKFunction in unity.n = " + length);
		if (length < 1)
		{
			return;
		}
		for (int i = 0; i < length; i++)
		{
			_Global.Log("VerifyOKFunction in unity.i = " + i);
			GooglePlayPayment.VerifyOKFunction(hash["multi"][_Global.ap + i]);
		}
	}

	/// <summary>
	/// Reports a purchase outcome: status 0 after a granted purchase and 1 after a failed
	/// confirmation. Price and currency come from the first payment item whose itunesProductId
	/// equals productId; with no match, both are sent as empty strings. Cents are sent as text, so
	/// 499 becomes "499".
	/// </summary>
	private static void SendPaymentStatus(string productId, int status)
	{
		string text = string.Empty;
		string text2 = string.Empty;
		List<PaymentElement> paymentItems = Payment.instance().getPaymentItems();
		foreach (System.Object obj in paymentItems)
		{
			PaymentElement paymentElement = (PaymentElement)obj;
			if (paymentElement.itunesProductId == productId)
			{
				text = paymentElement.cents + string.Empty;
				text2 = paymentElement.currencyCode;
				break;
			}
		}
		HashObject hashObject = new HashObject();
		hashObject["transactionId"] = new HashObject();
		hashObject["transactionId"].Value = GooglePlayPayment.currentOrderId;
		hashObject["currencyAmount"] = new HashObject();
		hashObject["currencyAmount"].Value = text;
		hashObject["currencyType"] = new HashObject();
		hashObject["currencyType"].Value = text2;
		hashObject["payChannel"] = new HashObject();
		hashObject["payChannel"].Value = "Google";
		hashObject["goodId"] = new HashObject();
		hashObject["goodId"].Value = productId;
		hashObject["status"] = new HashObject();
		hashObject["status"].Value = status + string.Empty;
		GameMain.instance().paymentOkForGATAHash(hashObject);
	}

	/// <summary>
	/// Grants the purchase only when Confirm returns true. It marks the product paid, applies the
	/// reward carried in the reply, then reports success. The tracking calls sit inside try, so a
	/// failure there is reported to the server instead of escaping, and finally unlocks the screen
	/// either way.
	/// </summary>
	private static void VerifyOKFunction(HashObject hash)
	{
		_Global.Log("VerifyOKFunction in unity.");
		if (GooglePlayPayment.Confirm(hash))
		{
			string text = hash["receiptData"]["productid"].Value.ToString();
			GameMain.instance().paymentOk(text);
			GameMain.instance().paymentRewardByVerify(hash);
			GooglePlayPayment.SendPaymentStatus(text, 0);
			try
			{
				double cents = NativeCaller.getInstance().GetCents(text);
				string names = NativeCaller.getInstance().GetNames(text);
				_Global.Log("VerifyOKFunction purchase product=" + text);
				_Global.Log("VerifyOKFunction purchase cents=" + cents);
				_Global.Log("VerifyOKFunction purchase names=" + names);
				NativeCaller.getInstance().AdwordsTrackPurchase(text, names, cents);
				NativeCaller.getInstance().TrackPurchaseForMAT();
			}
			catch (Exception ex)
			{
				global::UnityNet.reportErrorToServer("Adwords_Error", null, null, ex.Message, false);
				_Global.Log("Adwords_Error");
			}
			finally
			{
				GameMain.instance().LockScreen("false");
			}
		}
	}

	/// <summary>
	/// Returns true only when this receipt should be granted. The confirm key is "productid" when
	/// the receipt has no "notificationid", and "notificationid" otherwise; that test replaces the
	/// IsSupportV3 result. Both "success" and the key field must be present, and "success" must
	/// parse as an integer, or the result is false.
	/// </summary>
	private static bool Confirm(HashObject hash)
	{
		string a;
		if (hash["receiptData"]["productid"] == null)
		{
			return false;
		}
		bool flag = NativeCaller.getInstance().IsSupportV3();
		if (hash["receiptData"]["notificationid"] == null && hash["receiptData"]["productid"] != null)
		{
			flag = true;
		}
		else
		{
			flag = false;
		}
		_Global.Log("Confirm isRecevedV3=" + flag);
		if (flag)
		{
			a = "productid";
		}
		else
		{
			a = "notificationid";
		}
		if (hash["receiptData"] == null)
		{
			_Global.Log("VerifyOKFunction receiptData is null.");
		}
		if (hash["receiptData"] == null)
		{
			return false;
		}
		if (hash["receiptData"]["success"] == null)
		{
			_Global.Log("VerifyOKFunction success0 is null.");
		}
		else if (hash["receiptData"]["success"].Value == null)
		{
			_Global.Log("VerifyOKFunction hash[receiptData][success].Value is null.");
		}
		else
		{
			_Global.Log("VerifyOKFunction in unity. success=" + hash["receiptData"]["success"].Value.ToString());
		}
		if (hash["receiptData"]["success"] == null)
		{
			return false;
		}
		if (hash["receiptData"]["gems"] == null)
		{
			_Global.Log("gems is null.");
		}
		else if (hash["receiptData"]["gems"].Value == null)
		{
			_Global.Log("hash[receiptData][gems].Value is null.");
		}
		else
		{
			_Global.Log("VerifyOKFunction in unity. gems=" + hash["receiptData"]["gems"].Value.ToString());
		}
		if (hash["receiptData"][a] == null)
		{
			return false;
		}
		if (hash["receiptData"][a] == null)
		{
			_Global.Log("confirmKey is null.");
		}
		else if (hash["receiptData"][a].Value == null)
		{
			_Global.Log("hash[receiptData][confirmKey].Value is null.");
		}
		else
		{
			_Global.Log("VerifyOKFunction in unity. confirmKey=" + hash["receiptData"][a].Value.ToString());
		}
		if (hash["receiptData"][a] != null && hash["receiptData"]["success"] != null && hash["receiptData"][a].Value != null && hash["receiptData"]["success"].Value != null)
		{
			int num = 0;
			if (!int.TryParse(hash["receiptData"]["success"].Value.ToString(), out num))
			{
				return false;
			}
			object value = hash["receiptData"][a].Value;
			string text = value as string;
			if (text == null)
			{
				text = (RuntimeServices.Coerce(value, typeof(string)) as string);
			}
			string text2 = text;
			_Global.Log("VerifyOKFunction in unity. success=" + num);
			_Global.Log("VerifyOKFunction in unity. confirmKey=" + text2);
			// Only a success value of 1 or 2 with a key other than the literal text "null"
			// acknowledges the purchase to the native side. Any other combination shows error 012
			// and reports status 1 for the product.
			if (text2 != "null" && (num == 1 || num == 2))
			{
				NativeCaller.getInstance().Confirm(text2);
				GameMain.instance().LockScreen("false");
				_Global.Log("VerifyOKFunction in unity. hash[receiptData][gems]=" + (hash["receiptData"]["gems"] == null));
				// Without a "gems" field the receipt is still acknowledged, but control falls
				// through to false, so nothing is granted. A gems value that does not parse as a
				// long also gives false.
				if (hash["receiptData"]["gems"] != null)
				{
					long num2;
					if (!long.TryParse(hash["receiptData"]["gems"].Value.ToString(), out num2))
					{
						return false;
					}
					long gems = Payment.instance().Gems;
					_Global.Log("VerifyOKFunction in unity. serverGems=" + num2);
					_Global.Log("VerifyOKFunction in unity. originalGems=" + gems);
					_Global.Log("VerifyOKFunction in unity. hash[category] != null ? " + (hash["category"] != null));
					if (hash["receiptData"]["category"] != null)
					{
						_Global.Log("VerifyOKFunction in unity. _Global.INT32(hash[receiptData][category]) != = ? " + _Global.INT32(!RuntimeServices.EqualityOperator(hash["receiptData"]["category"], 0)));
					}
					// Category 1 or 2 grants the purchase without comparing gem totals.
					if (hash["receiptData"]["category"] != null && (_Global.INT32(hash["receiptData"]["category"]) == 1 || _Global.INT32(hash["receiptData"]["category"]) == 2))
					{
						return true;
					}
					// Otherwise the server's gem total must exceed the local one. Server 150
					// against local 100 grants; 100 against 100 does not and unlocks the screen.
					if (num2 <= gems)
					{
						GameMain.instance().LockScreen("false");
						return false;
					}
					_Global.Log("VerifyOKFunction in unity. serverGems=" + num2);
					return true;
				}
			}
			else
			{
				GameMain.instance().paymentErrorWithDlg("012: verify failed.");
				GooglePlayPayment.SendPaymentStatus(hash["receiptData"]["productid"].Value.ToString(), 1);
			}
		}
		return false;
	}

	/// <summary>
	/// Accepts a purchase string on Android only; on other platforms it returns at once. For
	/// "sig@=&gt;@{...}" the signature is "sig" and the body is "{...}". Nothing is sent when the
	/// separator is missing, when it sits at position 0 (an empty signature), or when the body is
	/// empty.
	/// </summary>
	public static void VerifyPayment(string information)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		string text = "@=>@";
		_Global.Log("VerifyPayment information" + information.ToString());
		int num = information.IndexOf(text);
		if (num == -1)
		{
			return;
		}
		string text2 = string.Empty;
		string text3 = string.Empty;
		string text4 = string.Empty;
		string text5 = string.Empty;
		_Global.Log("VerifyPayment index=" + num);
		if (num != 0)
		{
			text2 = information.Substring(0, num);
			text3 = information.Substring(num + text.Length);
			if (text3 != null)
			{
				_Global.Log("VerifyPayment in unity. data=" + text3);
			}
			else
			{
				_Global.Log("VerifyPayment in unity. data=null");
			}
			_Global.Log("VerifyPayment in unity. signature=" + text2);
			_Global.Log("VerifyPayment in unity. data=" + text3);
			if (text3 != null && text3 != string.Empty)
			{
				string text6 = GooglePlayPayment.ParseData(text3);
				_Global.Log("VerifyPayment in unity. infor=" + text6);
				text4 = GooglePlayPayment.GetTrk(text6);
				_Global.Log("VerifyPayment in unity. trk=" + text4);
				text5 = GooglePlayPayment.GetPayoutID(text6);
				_Global.Log("VerifyPayment in unity. payoutID=" + text5);
				int num2 = 0;
				string text7 = string.Empty;
				// Price and currency come from the first payment item whose payoutId, as a string,
				// equals the payout id. With no match, cents stay 0 and currency stays empty.
				List<PaymentElement> paymentItems = Payment.instance().getPaymentItems();
				foreach (System.Object obj in paymentItems)
				{
					PaymentElement paymentElement = (PaymentElement)obj;
					if (_Global.GetString(paymentElement.payoutId) == text5)
					{
						num2 = paymentElement.cents;
						text7 = paymentElement.currencyCode;
						break;
					}
				}
				_Global.Log("VerifyPayment in unity. cents=" + num2);
				_Global.Log("VerifyPayment in unity. currency=" + text7);
				UnityNet.GooglePlayBuyProduct(text3, text2, text4, text5, num2, text7, new CompilerGenerated.HashObjectCallable(GooglePlayPayment.VerifyMultiOKFunction), null);
			}
		}
	}

	/// <summary>
	/// Parses the purchase JSON, stores its orderId for later status reports and returns the
	/// developer payload. With V3 support the payload is read from the top level; otherwise it
	/// comes from the first element of "orders". A missing payload gives an empty string.
	/// </summary>
	private static string ParseData(string data)
	{
		HashObject hashObject = new JSONParse().Parse(data);
		string text = string.Empty;
		GooglePlayPayment.currentOrderId = _Global.GetString(hashObject["orderId"]);
		bool flag = NativeCaller.getInstance().IsSupportV3();
		_Global.Log("ParseData isRecevedV3=" + flag);
		string result;
		if (flag)
		{
			if (hashObject["developerPayload"] == null)
			{
				_Global.Log("hash[developerPayload] =" + (hashObject["developerPayload"] == null) + string.Empty);
			}
			if (hashObject["developerPayload"] != null)
			{
				object value = hashObject["developerPayload"].Value;
				string text2 = value as string;
				if (text2 == null)
				{
					text2 = (RuntimeServices.Coerce(value, typeof(string)) as string);
				}
				text = text2;
			}
			if (text == null)
			{
				text = string.Empty;
			}
			result = text;
		}
		else
		{
			if (hashObject["orders"] != null && hashObject["orders"][_Global.ap + "0"] != null && hashObject["orders"][_Global.ap + "0"]["developerPayload"] != null)
			{
				object value2 = hashObject["orders"][_Global.ap + "0"]["developerPayload"].Value;
				string text3 = value2 as string;
				if (text3 == null)
				{
					text3 = (RuntimeServices.Coerce(value2, typeof(string)) as string);
				}
				text = text3;
			}
			if (hashObject != null)
			{
				_Global.Log("hash[orders] =" + (hashObject["orders"] == null) + string.Empty);
				if (hashObject["orders"] != null)
				{
					_Global.Log("hash[orders][_Global.ap + 0] =" + (hashObject["orders"][_Global.ap + "0"] == null) + string.Empty);
					if (hashObject["orders"][_Global.ap + 0] != null)
					{
						_Global.Log("hash[orders][_Global.ap + 0][developerPayload] =" + (hashObject["orders"][_Global.ap + "0"]["developerPayload"] == null) + string.Empty);
					}
				}
			}
			if (text != null)
			{
				_Global.Log("information =" + text + string.Empty);
			}
			result = text;
		}
		return result;
	}

	private static string GetPayoutID(string data)
	{
		int num = data.IndexOf("@=>@");
		if (num == -1)
		{
			return string.Empty;
		}
		return data.Substring(num + "@=>@".Length);
	}

	private static string GetTrk(string data)
	{
		int num = data.IndexOf("@=>@");
		if (num == -1)
		{
			return string.Empty;
		}
		return data.Substring(0, num);
	}
}
