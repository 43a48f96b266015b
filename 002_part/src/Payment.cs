/*
 * Keeps the singleton store state: the purchasable package list, the current sale or offer notice,
 * direct-purchase requests and the player's gem balance. reqPaymentList asks the server for
 * packages and turns each known one into a PaymentElement. The list is then either handed to the
 * caller's callback at once or first checked against the platform store, with setValideProducts
 * filtering it and calling the saved callback. Notices come from the seed's activity and blueLight
 * entries, and updateQueue drops one once its time runs out. Gem helpers read and update the
 * seed's player fields, preferring test-world gems whenever the world is a test world holding any.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using fortress;
using Models.Payments;
using Hash = Boo.Lang.Hash;


[System.Serializable]
public class Payment
{
	/// <summary>
	/// Snapshot of one sale or offer notice built from a seed entry; its type decides how calcTime
	/// fills timeRemaining.
	/// </summary>
	[System.Serializable]
	public class Notice : BaseVO
	{
		public int NID;
		public string img;
		public string des;
		public long startTime;
		public long endTime;
		/// <summary>
		/// Set only by calcTime; a negative value makes updateQueue discard the notice.
		/// </summary>
		public long timeRemaining;
		public int type;
		public int isRunning;
		
		public Notice()
		{
		}
		
		/// <summary>
		/// Runs the base merge first, then reads the time and type fields explicitly. For type 8,
		/// isRunning becomes 1 whatever the incoming value was.
		/// </summary>
		public override void mergeDataFrom(object src)
		{
			base.mergeDataFrom(src);
			startTime = getLong("startTime");
			endTime = getLong("endTime");
			type = getInt("type");
			isRunning = getInt("isRunning");
			switch(type)
			{
			case 8:
				isRunning = 1;
				break;
			}
		}
		
		/// <summary>
		/// Types 1 to 3 count down to endTime, e.g. endTime 1000 and unixtime 940 give 60, while
		/// unixtime 1005 gives -5, which updateQueue treats as expired. Type 8 is pinned to 1 and
		/// never expires. Any other type leaves the field unchanged, which is 0 on a fresh Notice.
		/// </summary>
		public virtual void calcTime()
		{
			switch(type)
			{
			case 1:
			case 2:
			case 3:
				timeRemaining = endTime - GameMain.unixtime();
				break;
			case 8:
				timeRemaining = 1;
				break;
			}
		}
	}

	/// <summary>
	/// Wraps a C# delegate so it can go where a Boo ICallable is expected: the restart hook, server
	/// callbacks and okCallbacks.
	/// </summary>
	private class CallableAdapter : Boo.Lang.ICallable
	{
		private readonly Func<object[], object> body;

		public CallableAdapter(Func<object[], object> body)
		{
			this.body = body;
		}

		public object Call(object[] args)
		{
			return body(args);
		}
	}
	
	/// <summary>
	/// Reset to null by the restart hook registered in instance(), so the next instance() call
	/// starts with an empty list and no notice.
	/// </summary>
	private static   Payment singleton = null;
	
	private List<PaymentElement> itemList = new List<PaymentElement>();
	
	/// <summary>
	/// Replaced on each successful list response; holds "basicPayment" (itemList) and "buyEvent"
	/// and is what okCallbacks receive.
	/// </summary>
	private HashObject resultTable = new HashObject();
	
	/// <summary>
	/// Stored only when reqPaymentList runs with itunesCheck; setValideProducts calls it after the
	/// store answers. It is not cleared afterwards.
	/// </summary>
	private Boo.Lang.ICallable getListOkCallback = null;
	
	/// <summary>
	/// Store-confirmed products, kept across requests. Once set, a later itunesCheck request off
	/// Android and Amazon filters against them immediately instead of asking the store again.
	/// </summary>
	private UnityScript.Lang.Array itunesValideProducts = null;
	
	/// <summary>
	/// True only when the server's "blocked" value equals boolean true.
	/// </summary>
	private bool _blocked = false;
	
	public BlueLightData blueLightData = new BlueLightData();
	
	public Notice notice = null;
	
	/// <summary>
	/// The value 3 makes reqNotice read activity t3. updateNotice overwrites it with each new
	/// notice's type.
	/// </summary>
	public static int currentNoticeType = 8;
	
	/// <summary>
	/// Read from the server's packageData. The itemData keys in reqPaymentList are built from it,
	/// so it must be set before that table is built.
	/// </summary>
	private static string prefix = string.Empty;

	/// <summary>
	/// Pending direct purchases. Pop takes the most recently pushed entry, so the queue is served
	/// last-in first-out.
	/// </summary>
	private UnityScript.Lang.Array _DirectPurchaseQueue = null;
	/// <summary>
	/// Non-null while a direct purchase is in progress; this makes DirectPurchaseItem queue new
	/// requests.
	/// </summary>
	private HashObject _NowPurchaseItem = null;
	
	/// <summary>
	/// Lazily creates the instance. The restart hook is registered only at creation, so each new
	/// singleton registers exactly one hook.
	/// </summary>
	public static Payment instance()
	{
		if (singleton == null)
		{
			singleton = new Payment();
			GameMain.instance().resgisterRestartFunc(new CallableAdapter(delegate(object[] args)
			{
				singleton = null;
				return null;
			}));
		}
		return singleton;
	}
	
	/// <summary>
	/// A null argument leaves the previous prefix in place.
	/// </summary>
	public static void initPayment(HashObject data)
	{
		if (data != null)
		{
			prefix = (string)data["prefix"].Value;
			Global.Log("prefix of payment:" + prefix);
		}
	}
	
	public static void setCurNoticeType(int type)
	{
		currentNoticeType = type;
	}
	
	/// <summary>
	/// With type 3 it uses activity.t3, which may be null, and updateNotice then ignores it.
	/// Otherwise it takes the first of t1 and t2 whose isRunning equals a boxed int 1, so a long or
	/// string value would not match. If neither matches, it falls back to blueLight.
	/// </summary>
	public virtual void reqNotice()
	{
		HashObject seed = GameMain.instance().getSeed();

		if (currentNoticeType == 3)
		{
			HashObject speedlottery = seed["activity"];
			if (speedlottery != null)
			{
				speedlottery = speedlottery["t3"];
			}
			updateNotice(speedlottery);
		}
		else
		{
			int runningSaleType = 0;
			int i;
			for (i = 1; i <= 2; i++)
			{
				HashObject sale = seed["activity"]["t" + i];
				if (sale != null && object.Equals(sale["isRunning"].Value, 1))
				{
					runningSaleType = i;
					break;
				}
			}
			if (runningSaleType != 0)
			{
				HashObject sale = seed["activity"]["t" + runningSaleType];
				updateNotice(sale);
			}
			else
			{
				updateNotice(seed["blueLight"]);				
			}
		}
	}
	
	/// <summary>
	/// Null data keeps the existing notice. Otherwise the notice is rebuilt and timed, and its type
	/// becomes currentNoticeType, which steers the next reqNotice.
	/// </summary>
	public virtual void updateNotice(HashObject data)
	{
		if (data != null)
		{
			notice = new Notice();
			notice.mergeDataFrom(data);
			notice.calcTime();
			setCurNoticeType(notice.type);
		}
	}
	
	/// <summary>
	/// A remaining time of exactly 0 still keeps the notice; only a negative one removes it and
	/// broadcasts "payment_notice_end".
	/// </summary>
	public virtual void updateQueue()
	{
		if (notice != null)
		{
			notice.calcTime();
			if (notice.timeRemaining < 0)
			{
				notice = null;
				MenuMgr.getInstance().sendNotification("payment_notice_end", null);
			}
		}
	}
	
	public virtual bool isBlocked()
	{
		return _blocked;
	}
	
	public virtual List<PaymentElement> getPaymentItems()
	{
		return itemList;
	}
	
	/// <summary>
	/// Null products skip filtering, but the saved callback still runs. The callback is skipped in
	/// the macOS and Windows editors. netBlock is cleared in every case.
	/// </summary>
	public virtual void setValideProducts(HashObject products)
	{
		if (products != null)
		{
			Global.Log("-------------->products != null");
			HashObject valideProducts = products["Products"];
			itunesValideProducts = Global.GetObjectValues(valideProducts);
			filterProducts();
		}
		if (getListOkCallback != null && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
		{
			getListOkCallback.Call(new object[] { resultTable });
		}
		MenuMgr.instance.netBlock = false;
	}
	
	/// <summary>
	/// Walks the list backwards so that RemoveAt does not shift the next unchecked element into an
	/// index already passed. On Android, entries are matched by raw value; elsewhere, by
	/// itunes_productid, with the store price copied in.
	/// </summary>
	private void filterProducts()
	{
		HashObject ObjItemTable = ((fortress.Data)Datas.instance()).itemlist();
		for (int i = itemList.Count - 1; i >= 0; i--)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				if (!findProductInValideAndroid(itemList[i], itunesValideProducts))
				{
					itemList.RemoveAt(i);
				}
			}		
			else
			{
				if (!findProductInValide(itemList[i], itunesValideProducts))
				{
					itemList.RemoveAt(i);
				}		
			}
		}
	}
	
	/// <summary>
	/// For example, itemId 5 looks up "i5", and the result is true only if that entry exists and
	/// has a category.
	/// </summary>
	private bool hasItemData(HashObject itemDataList, int itemId)
	{
		HashObject data = itemDataList["i" + itemId];
		return data != null && data["category"] != null;
	}
	
	/// <summary>
	/// The first match wins and overwrites e.price with the store's price string.
	/// </summary>
	private bool findProductInValide(PaymentElement e, UnityScript.Lang.Array valideProducts)
	{
		for (int i = 0; i < valideProducts.length; i++)
		{
			if (object.Equals(e.itunesProductId, (valideProducts[i] as HashObject)["itunes_productid"].Value))
			{
				string price = (string)(valideProducts[i] as HashObject)["price"].Value;
				e.price = price;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each store entry is a plain value compared directly to the product id, and the price is left
	/// as setAndroidPrice set it.
	/// </summary>
	private bool findProductInValideAndroid(PaymentElement e, UnityScript.Lang.Array valideProducts)
	{
		for (int i = 0; i < valideProducts.length; i++)
		{            
			if (object.Equals(e.itunesProductId, (valideProducts[i] as HashObject).Value))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first element with that currency, skipping category -2; returns null when none
	/// is found.
	/// </summary>
	public virtual PaymentElement getProductIdByCurrency(int currency)
	{
		foreach (PaymentElement payItem in itemList)
		{
			if (payItem.currency == currency && payItem.category != -2)
			{
				return payItem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// netBlock is set before the request. It is cleared later by the immediate store-filter path
	/// or by setValideProducts, not on the non-itunesCheck path.
	/// </summary>
	public virtual void reqPaymentList(Boo.Lang.ICallable okCallback, Boo.Lang.ICallable errorCallback, bool netBlock, bool itunesCheck)
	{
		MenuMgr.instance.netBlock = netBlock;
		Boo.Lang.ICallable callback = new CallableAdapter(delegate(object[] args)
		{
			// The shared itemList is cleared and refilled in place, while resultTable is replaced
			// by a new table.
			HashObject result = args[0] as HashObject;
			UnityEngine.Debug.Log("Get Payment OK");
			itemList.Clear();
			resultTable = new HashObject();
			HashObject payments = result["packageData"]["packages"];
			HashObject buyEvent = null;
			if (result["buyEvent"] != null)
			{
				buyEvent = result["buyEvent"];
			}
			int count = Global.GetObjectValues(payments).Length;
			PaymentElement payElement = null;
			HashObject e = null;
			_blocked = object.Equals(result["blocked"].Value, true);
			// These keys are built with the prefix of the list's product ids.
			initPayment(result["packageData"]);
			// Maps each known product id to an icon and a bi code. For example, with prefix "p",
			// "p.tier10" gives icon "100g" and bi 12. Products absent here are dropped unless
			// their category is 2.
			Hash itemData = new Hash
			{
				{prefix + ".tier5", new Hash{{"icon","50g"},{"bi",11}}},
				{prefix + ".tier10", new Hash{{"icon","100g"},{"bi",12}}},
				{prefix + ".tier20", new Hash{{"icon","240g"},{"bi",13}}},
				{prefix + ".tier30", new Hash{{"icon","375g"},{"bi",14}}},
				{prefix + ".tier50", new Hash{{"icon","665g"},{"bi",15}}},
				{prefix + ".tier60", new Hash{{"icon","1600g"},{"bi",16}}},
				{prefix + ".tier75", new Hash{{"icon","4500g"},{"bi",17}}},
				{prefix + ".tier5s", new Hash{{"icon","50g"},{"bi",21}}},
				{prefix + ".tier10s", new Hash{{"icon","100g"},{"bi",22}}},
				{prefix + ".tier20s", new Hash{{"icon","220g"},{"bi",23}}},
				{prefix + ".tier30s", new Hash{{"icon","345g"},{"bi",24}}},
				{prefix + ".tier50s", new Hash{{"icon","600g"},{"bi",25}}},
				{prefix + ".tier60s", new Hash{{"icon","1400g"},{"bi",26}}},

				{prefix + ".tier1t", new Hash{{"icon","buff_0"},{"bi",41}}},
				{prefix + ".tier2t", new Hash{{"icon","buff_0"},{"bi",51}}},
				{prefix + ".tier3t", new Hash{{"icon","buff_0"},{"bi",61}}},
				{prefix + ".protectionExtensionT1", new Hash{{"icon","buff_0"},{"bi",41}}},
				{prefix + ".protectionExtensionT2", new Hash{{"icon","buff_0"},{"bi",51}}},
				{prefix + ".protectionExtensionT3", new Hash{{"icon","buff_0"},{"bi",61}}}
			};
			HashObject dataList = new HashObject(itemData);
			// Packages are read by the keys Global.ap + 0, 1, and so on, so the response must
			// number them consecutively; count is the number of values.
			for (int i = 0; i < count; i++)
			{
				e = payments[Global.ap + i];
				string productId = (string)e["itunes_productid"].Value;
				int category = 0;
				payElement = new PaymentElement();
				if (e["category"] != null)
				{
					category = Global.INT32(e["category"]);
					payElement.category = category;
				}
				
				// category stays 0 when the package has none, so such a package needs an itemData
				// entry to be kept.
				if (dataList[productId] == null && category != 2)
				{
					continue;
				}
				
				payElement.payoutId = Global.INT32(e["payoutid"]);
				payElement.currency = Global.INT32(e["currency"]);
				if (e["currency_code"] != null)
				{
					payElement.currencyCode = e["currency_code"].Value.ToString();
				}
				if (e["cents"] != null)
				{
					payElement.cents = Global.INT32(e["cents"]);
				}
				payElement.description = (string)e["description"].Value;
				payElement.itunesProductId = productId;
				// Category 2 packages get bi 71 and no icon; all others take bi and icon from
				// itemData.
				if (category != 2)
				{
					payElement.bi = Global.INT32(dataList[payElement.itunesProductId]["bi"].Value);
					payElement.icon = (string)dataList[payElement.itunesProductId]["icon"].Value;
				}
				else
				{
					payElement.bi = 71;
				}
				
				payElement.bonusDescription = (e["bonus_description"] == null) ? string.Empty : (string)e["bonus_description"].Value;
				// saleType is bonus_name passed through Global.FilterStringToNumberStr and then
				// parsed, or 0 when bonus_name is absent.
				payElement.saleType = (e["bonus_name"] != null) ? Global.INT32(Global.FilterStringToNumberStr((string)e["bonus_name"].Value)) : 0;
				
				// On Android this may set the price from cents; on other platforms store filtering
				// may overwrite the price later.
				this.setAndroidPrice(payElement,e);
				itemList.Add(payElement);
			}

			resultTable.Add("basicPayment", itemList);
			resultTable.Add("buyEvent", buyEvent);
			// With cached store products off Android and Amazon, it filters and answers at once.
			// Otherwise it starts a store check, and the list reaches okCallback only when
			// setValideProducts runs.
			if (itunesCheck)
			{
				UnityEngine.Debug.Log("-------------->itunesCheck = true");
				getListOkCallback = okCallback;
				if (itunesValideProducts != null && Application.platform != RuntimePlatform.Android && Data.GetPlatform() != Data.AppStore.amazon)
				{
					UnityEngine.Debug.Log("-------------->AmazonPayment.getInstance().ItunesCheckPackages() : if");
					filterProducts();
					if(getListOkCallback != null)
						getListOkCallback.Call(new object[] { resultTable });
					MenuMgr.instance.netBlock = false;
				}
				else
				{
					if (Data.GetPlatform() == Data.AppStore.amazon)
					{
						UnityEngine.Debug.Log("-------------->AmazonPayment.getInstance().ItunesCheckPackages()");
						AmazonPayment.getInstance().ItunesCheckPackages();
					}
					else if (BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
					{
						UnityEngine.Debug.Log("-------------->AmazonPayment.getInstance().ItunesCheckPackages():else if");
						AmazonPayment.getInstance().ItunesCheckPackages();
					}
					else
					{
						UnityEngine.Debug.Log("-------------->AmazonPayment.getInstance().ItunesCheckPackages():else");
						NativeCaller.getInstance().ItunesCheckPackages();
					}
				}
			}
			else
			{
				// Without itunesCheck, the unfiltered list goes straight to okCallback.
				UnityEngine.Debug.Log("-------------->itunesCheck = true");
				if (okCallback != null)
				{
					UnityEngine.Debug.Log("-------------->okCallback(result);");
					okCallback.Call(new object[] { resultTable });
				}
			}
			return null;
		});
		// Amazon builds pass "amazon" to the server request; other builds pass an empty string.
		if(BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon")
		{
			UnityNet.reqPaymentList("amazon",callback,errorCallback);
		}
		else
		{
			UnityNet.reqPaymentList(string.Empty,callback,errorCallback);
		}
	}
	//return PaymentItem That has same ProductID
	public virtual PaymentElement GetPaymentItem(string ProductID)
	{
		// Exact string match over the current list. The result is null if filtering removed the
		// product or the list is empty.
		Global.Log("-----------------GetPaymentItem ProductID = "+ProductID);
		foreach (PaymentElement payItem in itemList)
		{
			Global.Log("------------------In GetPaymentItem payItem.itunesProductId = "+payItem.itunesProductId);
			if (payItem.itunesProductId == ProductID)
			{
				return payItem;
			}
		}
		return null;
	}

	// If Now Paying Something, then put into queue
	public virtual void DirectPurchaseItem(HashObject Obj)
	{
		// While a purchase is in progress, a non-null request is queued and a null one is ignored.
		if(_NowPurchaseItem != null)
		{
			if(Obj == null)
				return;
			if(_DirectPurchaseQueue == null)
				_DirectPurchaseQueue = new UnityScript.Lang.Array();
			_DirectPurchaseQueue.Push(Obj);
		}
		else
		{
			// When idle, a null argument resumes the most recently queued request; it returns if
			// the queue is empty.
			if (Obj == null)
			{
				if (_DirectPurchaseQueue == null || _DirectPurchaseQueue.Count == 0)
					return;
				Obj = _DirectPurchaseQueue.Pop() as HashObject;
			}
			
			// A request lacking description or productid is dropped without marking a purchase in
			// progress.
			if(Obj["description"] == null || Obj["productid"] == null)
				return;
			// Marked busy before the list request, so calls made while the request is pending are
			// queued.
			_NowPurchaseItem = Obj;
			Boo.Lang.ICallable tempcallback = new CallableAdapter(delegate(object[] args)
			{
				DirectPurchaseGetListOK(Obj);	
				return null;
			});
			this.reqPaymentList(tempcallback,null,true,true);
		}
	}
	/// <summary>
	/// If the product is not in the refreshed list, the purchase is released. Category 1 opens
	/// DirectPurchaseDlg; category 2 closes ChestDetail first and opens DirectPurchaseItemDlg. Any
	/// other category releases the purchase. Releasing does not start a queued request; only a
	/// later DirectPurchaseItem(null) does.
	/// </summary>
	protected virtual void DirectPurchaseGetListOK(HashObject Obj)
	{
		if(this.GetPaymentItem(Obj["productid"].Value as string) == null)
		{
			_NowPurchaseItem = null;
			return;
		}

		int category = Global.INT32(Obj["category"]);
		if(category == 1)
			MenuMgr.instance.PushMenu("DirectPurchaseDlg", Obj,"trans_pop");
		else if(category == 2)
		{
			MenuMgr.instance.PopMenu("ChestDetail");
			MenuMgr.instance.PushMenu("DirectPurchaseItemDlg", Obj,"trans_pop");
		}
		else
			_NowPurchaseItem = null;
	}
	public virtual void FinishDirectPurchase()
	{
		_NowPurchaseItem = null;
	}

	/// <summary>
	/// Runs only on Android when cents and currency_code are present. For example, cents 499 gives
	/// 4.99; on Amazon the price is the currency sign plus that number, otherwise the native Google
	/// lookup result. An unparsable cents value leaves c at 0.
	/// </summary>
	private void setAndroidPrice(PaymentElement e,HashObject p)
	{
		if(Application.platform == RuntimePlatform.Android && p["cents"] != null && p["currency_code"] != null)
		{
			double  c = 0f;
			double.TryParse(p["cents"].Value.ToString(),out c);
			c = c/100;
			string currency = p["currency_code"].Value.ToString();
			if(Data.GetPlatform() == Data.AppStore.amazon)
			{
				string sign = NativeCaller.getInstance().GetCurrencySign(currency);
				e.price = sign + c;
			}
			else
			{
				string product_id = (string)p["itunes_productid"].Value;
				currency = p["currency_code"].Value.ToString();				
				string price = NativeCaller.getInstance().GetAndroidPriceFromGoogle(product_id,c.ToString(),currency);
				e.price = price;
			}
			
		}
	}	
	
	/// <summary>
	/// msg is matched against product ids. Only a matching category 1 item schedules a seed update,
	/// and the search stops at the first match.
	/// </summary>
	public virtual void responseToObjectC(string msg)
	{
		if(string.IsNullOrEmpty(msg))
		{
			return;
		}
		for (int i = 0; i < itemList.Count; ++i)
		{
			PaymentElement payItem = itemList[i] as PaymentElement;
			if (msg == payItem.itunesProductId)
			{
				//is gem pack
				if (payItem.category == 1)
				{
					GameMain.instance().invokeUpdateSeedInTime(1);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Parses the JSON string and then applies the same steps as the HashObject overload, in the
	/// same order: rewards, notice type 8, blue light, buy events.
	/// </summary>
	public virtual void addBeginnerOfferReward(string msg)
	{
		Global.Log("Payment Beginnger:"+msg);
		JSONParse JSP = new JSONParse();
		HashObject result = JSP.Parse(msg);
		//check rewards
		checkBegginerReward(result);
		setCurNoticeType(8);
		checkBlueLight(result);
		checkBuyEvent(result);
	}

	public virtual void addBeginnerOfferReward(HashObject result)
	{
		//check rewards
		checkBegginerReward(result);
		setCurNoticeType(8);
		checkBlueLight(result);
		checkBuyEvent(result);
	}

	/// <summary>
	/// Returns false both when there are no rewards and at the end, since isopened is never set.
	/// </summary>
	private bool checkBegginerReward(HashObject result)
	{
		UnityScript.Lang.Array rewards = Global.GetObjectValues(result["rewards"]);
		HashObject itemobj = null;
		long itemId =0;
		int count = 0;
		int offerId = 0;
		int isOnce =0;
		if(rewards.length ==0)
		{
			return false;
		}
		HashObject seed = GameMain.instance().getSeed();
		
		// Unless payingStatus is already 2, a running t3 or t1 is stopped and payingStatus is set
		// to 2.
		if(Global.INT32(seed["activity"]["payingStatus"]) != 2)
		{
			if(seed["activity"]["t3"] != null && Global.INT32(seed["activity"]["t3"]["isRunning"].Value) == 1)
			{
				seed["activity"]["t3"]["isRunning"].Value = 0;
				seed["activity"]["payingStatus"].Value = 2;
			}
			if(seed["activity"]["t1"] != null &&  Global.INT32(seed["activity"]["t1"]["isRunning"].Value) == 1)
			{
				seed["activity"]["t1"]["isRunning"].Value = 0;
				seed["activity"]["payingStatus"].Value = 2;
			}
			
		}
		         
		for(int i = 0;i < rewards.length; i++)
		{
			itemobj = rewards[i] as HashObject;
			if (itemobj == null)
			{
				continue;
			}
			// Entries lacking itemId or count are skipped. When offerId is not -1 and isOnce is 1,
			// a running t2 or t3 whose offer has that offerId is stopped.
			if (itemobj["itemId"] != null && itemobj["count"] != null)
			{
				itemId = Global.INT64(itemobj["itemId"]);
				count = Global.INT32(itemobj["count"]);
				offerId = Global.INT32(itemobj["offerId"]);
				isOnce = Global.INT32(itemobj["isOnce"]);
				
				MyItems.instance().AddItem((int)itemId, count);
				
				//set offer to close
				if(offerId != -1 && isOnce == 1)
				{
					if(seed["activity"]["t2"] != null && Global.INT32(seed["activity"]["t2"]["isRunning"].Value) == 1)
					{
						if(seed["activity"]["t2"]["offer"] != null && 
						   Global.INT32(seed["activity"]["t2"]["offer"]["offerId"]) == offerId)
						{
							seed["activity"]["t2"]["isRunning"].Value = 0;
						}
					}

					if(seed["activity"]["t3"] != null && Global.INT32(seed["activity"]["t3"]["isRunning"].Value) == 1)
					{
						if(seed["activity"]["t3"]["offer"] != null && 
						   Global.INT32(seed["activity"]["t3"]["offer"]["offerId"]) == offerId)
						{
							seed["activity"]["t3"]["isRunning"].Value = 0;
						}
					}

				}
			}
		}
		
		
		bool isopened = false;


		// If the entry for the current top offer type exists but has stopped, this switches to the
		// first running t1 to t3: once nowtype points to a running entry, later iterations no
		// longer match. A type with no entry, such as 8 (no "t8"), is left as is.
		int nowtype = MenuMgr.instance.MainChrom.topOfferType;
		for(int i = 1 ;i< 4; i++)
		{
			if(seed["activity"]["t"+i] != null 
			   && seed["activity"]["t"+nowtype] != null
			   && Global.INT32(seed["activity"]["t"+nowtype]["isRunning"]) == 0 
			   && Global.INT32(seed["activity"]["t" + i]["isRunning"]) == 1)
			{
				nowtype = i;
			}
		}

		// If the chosen offer is still stopped, the top offer falls back to type 8.
		if(seed["activity"] != null && seed["activity"]["t"+nowtype] != null && Global.INT32(seed["activity"]["t"+nowtype]["isRunning"]) == 0)
		{
			MenuMgr.instance.MainChrom.topOfferType = 8;
		}
		
		return isopened;
	}

	/// <summary>
	/// Copies the level, cur and max values that are present into the seed. It shows
	/// BlueLightReward when reward is non-empty, and it always returns false.
	/// </summary>
	private bool checkBlueLight(HashObject result)
	{
		HashObject seed = GameMain.instance().getSeed();
		
		if (result["blueLight"]["level"]!= null)
		{
			seed["blueLight"]["level"] = result["blueLight"]["level"];
		}
		
		if (result["blueLight"]["cur"]!= null)
		{
			seed["blueLight"]["cur"] = result["blueLight"]["cur"];
		}
		if (result["blueLight"]["max"]!= null)
		{
			seed["blueLight"]["max"] = result["blueLight"]["max"];
		}

		HashObject rewardItems = result["blueLight"]["reward"];
		bool isopened = false;
		if (!rewardItems.IsEmpty)
		{
			HashObject temparam = result["blueLight"];
			MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.BlueLightReward, temparam);
		}
		
		return isopened;
	}
	
	/// <summary>
	/// Entries are read by the keys Global.ap + i for i below the table size, and each adds count
	/// of its chestId.
	/// </summary>
	private void checkBuyEvent(HashObject result)
	{
		if (result["buyEvent"] != null)
		{
			HashObject buyEvent = result["buyEvent"];
			
			if(!buyEvent.IsEmpty)
			{
				Hashtable buyEventHashtable = buyEvent.Table;
				for(int i = 0; i < buyEventHashtable.Count; i ++)
				{
					HashObject temp = buyEvent[Global.ap + i];
					
					int itemId = Global.INT32(temp["chestId"]);
					int count = Global.INT32(temp["count"]);
					
					MyItems.instance().AddItem(itemId, count);
				}
			}
		}
	}
	/// <summary>
	/// In a test world with free gems, this shows an information dialog with real and free gem
	/// counts instead of the shop. Otherwise it sends the BI code, cancels the recover-buy observer
	/// and opens ShopNew with the store-checked result table.
	/// </summary>
	public virtual void PushPaymentMenu(int biType)
	{
		if (World.instance().IsTestWorld() && TestGems > 0)
		{
			ConfirmDialog confirmDialog = MenuMgr.instance.getConfirmDialog();
			confirmDialog.setLayout(600, 460);
			confirmDialog.setTitleY(40);
			confirmDialog.setContentRect(70,140,0,360);
			confirmDialog.setDefaultButtonText();
			string text = Data.getArString("SpeciallWorld.FreeGem_Desc") + "\n\n" +
				Data.getArString("SpeciallWorld.FreeGem_RealGems") + ":" + Gems + "\n" +
					Data.getArString("SpeciallWorld.FreeGem_FreeGem") + ":" + TestGems + "\n";
			string title = Data.getArString("SpeciallWorld.FreeGem_Title");
			MenuMgr.instance.PushConfirmDialog(text, title, null, null);
			confirmDialog.SetCancelAble(false);
		}
		else
		{
			UnityNet.SendPaymentBI(biType);
    
			GameMain.instance().cancelrecoverBuyObserver();		
			Boo.Lang.ICallable callback = new CallableAdapter(delegate(object[] args)
			{
				return MenuMgrCS.getInstance().PushNGUIMenuPane(fortress.NGUIMenuPaneName.ShopNew, args[0]);
			});
			instance().reqPaymentList(callback, null, true, true);
		}
	}
	
	/// <summary>
	/// In a test world with free gems, only those gems are checked. Any shortfall opens the payment
	/// menu and returns false.
	/// </summary>
	public virtual bool CheckGems(int reqire)
	{
		if (World.instance().IsTestWorld() && TestGems > 0)
		{
			if (TestGems >= reqire)
			{
				return true;
			}
			else
			{
				MenuMgr.instance.PushPaymentMenu();
				return false;
			}
		}
		
		if (Gems >= reqire)
		{
			return true;
		}
		else
		{
			MenuMgr.instance.PushPaymentMenu();
			return  false;
		}
	}
	
	public virtual long Gems
	{
		get
		{
			HashObject seed = GameMain.instance().getSeed();
			return Global.INT64(seed["player"]["totalGems"]);
		}
	}
	
	public virtual long TestGems
	{
		get
		{
			HashObject seed = GameMain.instance().getSeed();
			return Global.INT64(seed["player"]["worldGems"]);
		}
	}
	
	public virtual long DisplayGems
	{
		get { return (World.instance().IsTestWorld() && TestGems > 0)?TestGems:Gems; }
	}

	/// <summary>
	/// In a test world with free gems, the test currency is set to TestGems minus cost; otherwise
	/// CalGems deducts real and world gems.
	/// </summary>
	public virtual void SubtractGems(int cost)
	{
		if (World.instance().IsTestWorld() && TestGems > 0)
		{
			Resource.instance().updateTestCurrency((int)(TestGems - cost));
		}
		else
		{
			CalGems(cost);
		}
	}
	
	/// <summary>
	/// isReal always takes the CalGems path. Otherwise the test rule applies, and once free gems
	/// reach 0 the money button switches style.
	/// </summary>
	public virtual void SubtractGems(int cost, bool isReal)
	{
		if(isReal)
		{
			CalGems(cost);
		}
		else 
		{
			SubtractGems(cost);
			if(TestGems <= 0)
			{
				MenuMgr.instance.MainChrom.SetBtnMoneyStyle(true);
			}
		}
	}

	/// <summary>
	/// Spends worldGems first, then gems. For example, with worldGems 30 and gems 100, cost 50
	/// gives worldGems "0" and gems 80, while cost 20 gives worldGems "10" and gems 100. It reads
	/// "gems", whereas Gems reads "totalGems".
	/// </summary>
	private void CalGems(int cost)
	{
		HashObject seed = GameMain.instance().getSeed();

		int gemsWorld = 0;
		if (seed["player"]["worldGems"] != null)
		{
			gemsWorld = Global.INT32(seed["player"]["worldGems"]);
		}

		int gems = Global.INT32(seed["player"]["gems"]);

		if (cost > gemsWorld)
		{
			seed["player"]["worldGems"].Value = "0";
			gems = gems - (cost-gemsWorld);
		}
		else
		{
			gemsWorld = gemsWorld - cost;
			seed["player"]["worldGems"].Value = gemsWorld + "";
		}

		Resource.instance().updateHardCurrency(gems);
	}

	/// <summary>
	/// Adds the amount to the seed's "gems" value through updateHardCurrency.
	/// </summary>
	public virtual void AddGems(int cost)
	{
		HashObject seed = GameMain.instance().getSeed();
		int gems = Global.INT32(seed["player"]["gems"]);
		Resource.instance().updateHardCurrency(gems + cost);
	}

	/// <summary>
	/// False exactly when DisplayGems shows test gems.
	/// </summary>
	public virtual bool IsDisplayRealGems()
	{
		return (World.instance().IsTestWorld() && TestGems > 0)?false:true;
	}
}
