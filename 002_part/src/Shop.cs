/// <summary>
/// Builds and holds the client's shop catalogue. Init creates the shared instance and marks it
/// stale. getShopData asks the server for the inventory list only while updateShop is set.
/// successGetShopData then rebuilds the per-category arrays, the shared shopItems lookup, the
/// energy-item map and the discount flags, clears updateShop and calls the stored callback. Price
/// and item lookups read shopItems, falling back to the static item list. BuyInventory and swiftBuy
/// check gems, send a buy request and add the item locally on reply. ResetOnRestart, registered
/// from Init, drops the instance on game restart.
/// </summary>
[System.Serializable]
public class Shop : fortress.ShopData
{
	/// <summary>
	/// Created by Init when null and set back to null by ResetOnRestart, so code reading it before
	/// Init sees null.
	/// </summary>
	[System.NonSerialized]
	public static Shop instance;
	
	/// <summary>
	/// Taken from data.focusTab on each successful fetch; reset to 0 on restart.
	/// </summary>
	[System.NonSerialized]
	public static int FocusTab = 0;
	
	/// <summary>
	/// Set by getShopData and called at the end of successGetShopData; each request overwrites it,
	/// so only the latest caller's callback is kept.
	/// </summary>
	private Boo.Lang.ICallable callBackFunc;
	
	/// <summary>
	/// Item id from the last BuyInventory request; BuySucess adds one unit of this id to MyItems.
	/// </summary>
	private int purchasedId = 0;
	
	public bool bHaveData = false;
	
	/// <summary>
	/// While true, getShopData fetches from the server; Init sets it and a successful fetch clears
	/// it.
	/// </summary>
	public bool updateShop = false;
	
	public UnityScript.Lang.Array dataSpeed;
	
	public UnityScript.Lang.Array dataGeneral;
	
	public UnityScript.Lang.Array dataAttack;
	
	public UnityScript.Lang.Array dataProduct;
	
	public UnityScript.Lang.Array dataChest;
	
	public UnityScript.Lang.Array dataPiece;
	
	public UnityScript.Lang.Array castarShopList;
	
	/// <summary>
	/// Maps slot numbers to item ids from the seed: 1-9 from energy_config and 11-19 from
	/// elite_energy_config. Shop items whose id appears among the values are marked invisible.
	/// </summary>
	private System.Collections.Hashtable pveEnergyItems = new System.Collections.Hashtable();
	
	/// <summary>
	/// Category numbers; the first five also serve as 1-based indexes into bDiscount, and PIECE has
	/// no slot there.
	/// </summary>
	[System.NonSerialized]
	public static int SPEEDUP = 2;
	
	[System.NonSerialized]
	public static int GENERAL = 1;
	
	[System.NonSerialized]
	public static int ATTACK = 3;
	
	[System.NonSerialized]
	public static int PRODUCT = 4;
	
	[System.NonSerialized]
	public static int CHEST = 5;
	
	[System.NonSerialized]
	public static int PIECE = 8;
	
	/// <summary>
	/// One flag per category 1-5 at index category minus 1, true when some item of that category is
	/// on sale now; rebuilt on each successful fetch.
	/// </summary>
	[System.NonSerialized]
	private static bool[] bDiscount = new bool[5];

	/// <summary>
	/// Creates the instance only if none exists, so an existing catalogue is kept but marked stale
	/// for the next getShopData.
	/// </summary>
	public static void Init()
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Shop.instance, null)) Shop.instance = new Shop();
		GameMain.instance().resgisterRestartFunc(new ActionCallable(Shop.ResetOnRestart));
		instance.updateShop = true;
	}

	/// <summary>
	/// Orders by ascending ID, except for fixed range pairs that are forced the other way:
	/// 50100-50144 before 50000-50065, 50296-50298 before 50290-50295, 50421-50435 before
	/// 50401-50415, 50431-50435 before 50421-50425, 55009-55016 before 55001-55008, 55033-55040
	/// before 55017-55032 and before 55001-55008. Each pair is tested in both argument orders.
	/// Example: l=50000, r=50100 returns 1, so 50100 sorts first; l=50010, r=50020 matches no pair
	/// and returns -1.
	/// </summary>
	public static int CompareById(SELSAREN.DataTable.InventoryItemData l, SELSAREN.DataTable.InventoryItemData r)
	{
		return (!((l.ID >= 50000) && (l.ID <= 50065) && (r.ID >= 50100) && (r.ID <= 50144)) ? (!((r.ID >= 50000) && (r.ID <= 50065) && (l.ID >= 50100) && (l.ID <= 50144)) ? (!((l.ID >= 50296) && (l.ID <= 50298) && (r.ID >= 50290) && (r.ID <= 50295)) ? (!((r.ID >= 50296) && (r.ID <= 50298) && (l.ID >= 50290) && (l.ID <= 50295)) ? (!((l.ID >= 50401) && (l.ID <= 50415) && (r.ID >= 50421) && (r.ID <= 50435)) ? (!((r.ID >= 50401) && (r.ID <= 50415) && (l.ID >= 50421) && (l.ID <= 50435)) ? (!((l.ID >= 50421) && (l.ID <= 50425) && (r.ID >= 50431) && (r.ID <= 50435)) ? (!((r.ID >= 50421) && (r.ID <= 50425) && (l.ID >= 50431) && (l.ID <= 50435)) ? (!((l.ID >= 55001) && (l.ID <= 55008) && (r.ID >= 55009) && (r.ID <= 55016)) ? (!((r.ID >= 55001) && (r.ID <= 55008) && (l.ID >= 55009) && (l.ID <= 55016)) ? (!((l.ID >= 55017) && (l.ID <= 55032) && (r.ID >= 55033) && (r.ID <= 55040)) ? (!((r.ID >= 55017) && (r.ID <= 55032) && (l.ID >= 55033) && (l.ID <= 55040)) ? (!((l.ID >= 55001) && (l.ID <= 55008) && (r.ID >= 55033) && (r.ID <= 55040)) ? (!((r.ID >= 55001) && (r.ID <= 55008) && (l.ID >= 55033) && (l.ID <= 55040)) ? ((l.ID >= r.ID) ? ((l.ID <= r.ID) ? 0 : 1) : -1) : -1) : 1) : -1) : 1) : -1) : 1) : -1) : 1) : -1) : 1) : 1) : -1) : -1) : 1);
	}

	/// <summary>
	/// Lets UnityScript Array.Sort use CompareById on untyped elements.
	/// </summary>
	private static int CompareItems(object l, object r)
	{
		return Shop.CompareById((SELSAREN.DataTable.InventoryItemData)Boo.Lang.Runtime.RuntimeServices.Coerce(l, typeof(SELSAREN.DataTable.InventoryItemData)), (SELSAREN.DataTable.InventoryItemData)Boo.Lang.Runtime.RuntimeServices.Coerce(r, typeof(SELSAREN.DataTable.InventoryItemData)));
	}

	/// <summary>
	/// Splits the list into on-sale items first, then the rest, each group keeping its input order.
	/// For example, [A, B(on sale), C] becomes [B, A, C]. Every item is tested against one
	/// timestamp taken on entry.
	/// </summary>
	private UnityScript.Lang.Array FloatOnSale(UnityScript.Lang.Array dataList)
	{
		long currentTime = GameMain.unixtime();
		UnityScript.Lang.Array onSales = new UnityScript.Lang.Array();
		UnityScript.Lang.Array normalItems = new UnityScript.Lang.Array();
		{
			System.Collections.IEnumerator data_type_76 = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(dataList);
			while (data_type_76.MoveNext())
			{
				SELSAREN.DataTable.InventoryItemData item = ((SELSAREN.DataTable.InventoryItemData)Boo.Lang.Runtime.RuntimeServices.Coerce(data_type_76.Current, typeof(SELSAREN.DataTable.InventoryItemData)));
				if (item.IsOnSaleNow(currentTime))
				{
					onSales.Push(item);
					UnityScript.Lang.UnityRuntimeServices.Update(data_type_76, item);
				}
				else
				{
					normalItems.Push(item);
					UnityScript.Lang.UnityRuntimeServices.Update(data_type_76, item);
				}
			}
		}
		return onSales.Concat(normalItems);
	}

	/// <summary>
	/// When the catalogue is current, the callback runs at once with no request. Otherwise it runs
	/// only after a reply with ok set; a failed reply never calls it and leaves updateShop set.
	/// </summary>
	public virtual void getShopData(Boo.Lang.ICallable _callBackFunc, bool forceNoConnectMenu)
	{
		if (this.updateShop)
		{
			this.callBackFunc = _callBackFunc;
			UnityNet.GetInventoryList(new ResultCallable(this.successGetShopData), null, forceNoConnectMenu);
		}
		else
		{
			if (_callBackFunc != null) _callBackFunc.Call(new object[0]);
		}
	}

	public virtual void getShopData(Boo.Lang.ICallable _callBackFunc)
	{
		this.getShopData(_callBackFunc, false);
	}

	/// <summary>
	/// type must be 1-5, since it indexes bDiscount directly.
	/// </summary>
	public virtual bool HasDiscountItem(int type)
	{
		return Shop.bDiscount[type - 1];
	}

	/// <summary>
	/// Checks the five flagged categories in turn and stops at the first true.
	/// </summary>
	public virtual bool HasAnyDiscountItem()
	{
		bool haveDiscount = this.HasDiscountItem(Shop.SPEEDUP);
		if (!haveDiscount)
		{
			haveDiscount = this.HasDiscountItem(Shop.GENERAL);
		}
		if (!haveDiscount)
		{
			haveDiscount = this.HasDiscountItem(Shop.ATTACK);
		}
		if (!haveDiscount)
		{
			haveDiscount = this.HasDiscountItem(Shop.PRODUCT);
		}
		if (!haveDiscount)
		{
			haveDiscount = this.HasDiscountItem(Shop.CHEST);
		}
		return haveDiscount;
	}

	/// <summary>
	/// _type is ignored; the price depends only on the item id.
	/// </summary>
	public virtual int getPriceOfItem(int _type, int _id, bool origin)
	{
		return this.getPriceOfItem(_id, origin);
	}

	/// <summary>
	/// Gives the current sale price, since origin is false.
	/// </summary>
	public virtual int getPriceOfItem(int _type, int _id)
	{
		return this.getPriceOfItem(_id, false);
	}

	private void successGetShopData(HashObject result)
	{
		// A reply without ok leaves all previous lists, flags and shopItems untouched.
		if (!Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value)) return;
		this.bHaveData = true;
		Shop.FocusTab = fortress.Global.INT32(result["data"]["focusTab"]);
		// Items with these ids are kept out of the category 1 and 5 lists below.
		int[] discountIds = new int[]{10018, 10019};
		Shop.bDiscount = new bool[5];
		HashObject shopOrder = result["data"]["shopOrder"];
		HashObject featuredIds = result["data"]["featuredOrder"];
		HashObject featuredInfo = result["data"]["featureInfo"];
		this.dataSpeed = new UnityScript.Lang.Array();
		this.dataGeneral = new UnityScript.Lang.Array();
		this.dataAttack = new UnityScript.Lang.Array();
		this.dataProduct = new UnityScript.Lang.Array();
		this.dataChest = new UnityScript.Lang.Array();
		this.dataPiece = new UnityScript.Lang.Array();
		this.castarShopList = new UnityScript.Lang.Array();
		// Rebuilt from scratch. Chests are added first, so a shopOrder entry with a chest's id is
		// skipped later by the ContainsKey check.
		fortress.ShopData.shopItems.Clear();
		this.pveEnergyItems.Clear();
		// castarShop is optional; without it castarShopList stays empty.
		if (result["data"]["castarShop"] != null) this.InitCastarShop(result["data"]["castarShop"]);
		HashObject seed = GameMain.instance().getSeed();
		UnityScript.Lang.Array list = (UnityScript.Lang.Array)(object[])fortress.Global.GetObjectValues(shopOrder);
		int count = list.length;
		UnityScript.Lang.Array chestList = (UnityScript.Lang.Array)SELSAREN.DataTable.MystryChestControl.Instance.GetAllMystryChest();
		int i = 1;
		// Reads item_time1, item_time2 and so on up to item_time9, stopping at the first missing
		// key. For example, with keys 1 and 2 present and 3 missing, only entries 1 and 2 are
		// added.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["energy_config"], null))
		{
			i = 1;
			for (; i < 10; i++)
			{
				if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["energy_config"][Boo.Lang.Runtime.RuntimeServices.op_Addition("item_time", i)], null))
				{
					this.pveEnergyItems.Add(i, fortress.Global.INT32(seed["energy_config"][Boo.Lang.Runtime.RuntimeServices.op_Addition("item_time", i)]));
				}
				else
				{
					break;
				}
			}
		}
		// Elite slots are stored at slot plus 10, so they don't collide with the normal slots in
		// the same Hashtable.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["elite_energy_config"], null))
		{
			i = 1;
			for (; i < 10; i++)
			{
				if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["elite_energy_config"][Boo.Lang.Runtime.RuntimeServices.op_Addition("elite_item_time", i)], null))
				{
					this.pveEnergyItems.Add(i + 10, fortress.Global.INT32(seed["elite_energy_config"][Boo.Lang.Runtime.RuntimeServices.op_Addition("elite_item_time", i)]));
				}
				else
				{
					break;
				}
			}
		}
		int index = 0;
		long now = GameMain.unixtime();
		int zone = ((fortress.Data)Datas.instance()).worldid();
		index = 0;
		// Chests come from the local chest table, not from shopOrder. A chest is listed when it is
		// marked for sale, is visible now, and its serverId list holds the current world id or 0,
		// which matches any world.
		while (index < chestList.Count)
		{
			SELSAREN.DataTable.InventoryItemData chest = ((SELSAREN.DataTable.InventoryItemData)Boo.Lang.Runtime.RuntimeServices.Coerce(chestList[index], typeof(SELSAREN.DataTable.InventoryItemData)));
			if ((chest.forSale != 0) && chest.IsVisible(now))
			{
				bool hasZone = false;
				for (int i2 = 0; i2 < chest.serverId.Length; i2++)
				{
					if ((fortress.Global.INT32(chest.serverId[i2]) == zone) || (fortress.Global.INT32(chest.serverId[i2]) == 0))
					{
						hasZone = true;
						break;
					}
				}
				if (hasZone)
				{
					if (chest.IsOnSaleNow(now)) Shop.bDiscount[MyItems.Category.Chest - 1] = true;
					this.dataChest.Push(chest);
					fortress.ShopData.shopItems.Add(chest.ID, chest);
				}
			}
			++index;
		}
		index = 0;
		// shopOrder is read by keys made of fortress.Global.ap followed by 0, 1, 2 and so on, with
		// count taken from the number of values.
		for (; index < count; ++index)
		{
			HashObject itemInfo = shopOrder[Boo.Lang.Runtime.RuntimeServices.op_Addition(fortress.Global.ap, index)];
			int iid = fortress.Global.INT32(itemInfo["itemId"]);
			HashObject itemDefine = ((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", iid)];
			// Entries with no item definition, category or price are dropped.
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine, null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine["category"], null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine["price"], null))
			{
				continue;
			}
			SELSAREN.DataTable.InventoryItemData inv = new SELSAREN.DataTable.InventoryItemData();
			inv.ID = iid;
			// Price holds the server's original price and SalePrice its current one.
			inv.Price = fortress.Global.INT32(itemInfo["origPrice"].Value);
			inv.SalePrice = fortress.Global.INT32(itemInfo["curPrice"]);
			inv.Count = fortress.Global.INT32(seed["items"][Boo.Lang.Runtime.RuntimeServices.op_Addition("i", iid)]);
			inv.Category = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(itemDefine["category"].Value);
			inv.SaleStartTime = fortress.Global.INT64(itemInfo["startTime"]);
			inv.SaleEndTime = fortress.Global.INT64(itemInfo["endTime"]);
			// qty keys and values are parsed as integers into LQSTable, then the remaining count
			// is computed for now.
			if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemInfo["qty"], null))
			{
				UnityScript.Lang.Array _keys = _Global.GetObjectKeys(itemInfo["qty"]);
				inv.InitLQSTable();
				for (int i1 = 0; i1 < _keys.length; ++i1)
				{
					inv.LQSTable.Add(fortress.Global.INT32(_keys[i1]), fortress.Global.INT32(itemInfo["qty"][(string)Boo.Lang.Runtime.RuntimeServices.Coerce(_keys[i1], typeof(string))]));
				}
				inv.UpdateLQSRemainingCount(now, 0);
			}
			// ContainsValue matches against the item ids gathered from the energy configs.
			if (pveEnergyItems.ContainsValue(iid))
			{
				inv.visible = false;
			}
			else
			{
				inv.visible = true;
			}
			bool discount = false;
			for (int _i = 0; _i < discountIds.Length; ++_i)
			{
				int iid_ = discountIds[_i];
				if (iid_ == iid)
				{
					discount = true;
					break;
				}
			}
			// Categories outside 1-5, such as 8, raise the flag at index 0, which HasDiscountItem
			// reports for GENERAL.
			if (inv.IsOnSaleNow(now))
			{
				if ((inv.Category >= 1) && (inv.Category <= 5))
				{
					Shop.bDiscount[inv.Category - 1] = true;
				}
				else
				{
					Shop.bDiscount[0] = true;
				}
			}
			// The first occurrence of an id wins and later duplicates are ignored, which also
			// keeps the Add calls below from meeting an existing key.
			if (!fortress.ShopData.shopItems.ContainsKey(inv.ID))
			{
				// Category 7, 6 and any unknown value go to dataGeneral; categories 1 and 5 drop
				// the discountIds items.
				switch (inv.Category)
				{
					case 1:
						if (!discount)
						{
							this.dataGeneral.Push(inv);
							fortress.ShopData.shopItems.Add(inv.ID, inv);
						}
						break;
					case 2:
						this.dataSpeed.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
					case 3:
						this.dataAttack.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
					case 4:
						this.dataProduct.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
					case 5:
						if (!discount)
						{
							this.dataChest.Push(inv);
							fortress.ShopData.shopItems.Add(inv.ID, inv);
						}
						break;
					case 7:
						this.dataGeneral.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
					case 8:
						this.dataPiece.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
					default:
						this.dataGeneral.Push(inv);
						fortress.ShopData.shopItems.Add(inv.ID, inv);
						break;
				}
			}
		}
		// The four main lists are ordered by CompareById and then have on-sale items moved to the
		// front; chests are only floated, and pieces keep server order.
		this.dataGeneral.Sort(Shop.CompareItems);
		this.dataGeneral = this.FloatOnSale(this.dataGeneral);
		this.dataSpeed.Sort(Shop.CompareItems);
		this.dataSpeed = this.FloatOnSale(this.dataSpeed);
		this.dataAttack.Sort(Shop.CompareItems);
		this.dataAttack = this.FloatOnSale(this.dataAttack);
		this.dataProduct.Sort(Shop.CompareItems);
		this.dataProduct = this.FloatOnSale(this.dataProduct);
		this.dataChest = this.FloatOnSale(this.dataChest);
		// Cleared only on success, so later getShopData calls skip the request until updateShop is
		// set again, as Init does.
		this.updateShop = false;
		if (this.callBackFunc != null) this.callBackFunc.Call(new object[0]);
	}

	/// <summary>
	/// Builds castarShopList from the castarShop section using the same key scheme and skip rule as
	/// the main order. Only entries with a positive amount are kept, and no sale fields are filled.
	/// </summary>
	public virtual void InitCastarShop(HashObject castarShopData)
	{
		((System.Collections.CollectionBase) (this.castarShopList)).Clear();
		HashObject seed = GameMain.instance().getSeed();
		UnityScript.Lang.Array list = (UnityScript.Lang.Array)(object[])fortress.Global.GetObjectValues(castarShopData);
		int count = list.length;
		for (int i = 0; i < count; ++i)
		{
			HashObject itemInfo = castarShopData[Boo.Lang.Runtime.RuntimeServices.op_Addition(fortress.Global.ap, i)];
			int iid = fortress.Global.INT32(itemInfo["itemId"]);
			HashObject itemDefine = ((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", iid)];
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine, null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine["category"], null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemDefine["price"], null))
			{
				continue;
			}
			SELSAREN.DataTable.InventoryItemData inv = new SELSAREN.DataTable.InventoryItemData();
			inv.ID = iid;
			inv.Price = fortress.Global.INT32(itemInfo["origPrice"].Value);
			inv.Count = fortress.Global.INT32(seed["items"][Boo.Lang.Runtime.RuntimeServices.op_Addition("i", iid)]);
			inv.Category = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(itemDefine["category"].Value);
			inv.avaliableCount = fortress.Global.INT32(itemInfo["amount"].Value);
			inv.castarItemIndex = fortress.Global.INT32(itemInfo["index"]);
			if (inv.avaliableCount > 0)
			{
				this.castarShopList.Push(inv);
			}
		}
	}

	public virtual void CannotGetList(object result, int errorCode)
	{

	}

	/// <summary>
	/// param is a Hashtable with iid and price; nothing is sent when CheckGems fails.
	/// </summary>
	public virtual void BuyInventory(object param)
	{
		System.Collections.Hashtable sdata = param as System.Collections.Hashtable;
		HashObject seed = GameMain.instance().getSeed();
		int iid = fortress.Global.INT32(sdata["iid"]);
		int price = fortress.Global.INT32(sdata["price"]);
		if (Payment.instance().CheckGems(price))
		{
			UnityNet.BuyInventory(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(sdata["iid"]), 1, new ResultCallable(this.BuySucess), null);
			// BuySucess reads this id when the reply arrives.
			this.purchasedId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(sdata["iid"]);
		}
	}

	/// <summary>
	/// Adds one item locally and shows a toast; the result contents are not read, and no gems are
	/// subtracted here.
	/// </summary>
	public virtual void BuySucess(HashObject result)
	{
		HashObject seed = GameMain.instance().getSeed();
		MyItems.instance().AddItem(this.purchasedId);
		MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.BuySuccess"));
	}

	public static void BuyFail(object result)
	{

	}

	/// <summary>
	/// shopItems is filled by successGetShopData, so this is false for every id until a fetch has
	/// succeeded.
	/// </summary>
	public virtual bool IsItemExistInShop(int itemId)
	{
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(fortress.ShopData.shopItems, null)) return false;
		return fortress.ShopData.shopItems.ContainsKey(itemId);
	}

	public virtual SELSAREN.DataTable.InventoryItemData getItemData(int itemId)
	{
		if (!this.IsItemExistInShop(itemId)) return null;
		return fortress.ShopData.shopItems[itemId];
	}

	/// <summary>
	/// Reads Price when origin is true, otherwise the sale price at the current time. A result of
	/// zero or less falls back to the static item list price when present. For example, an item
	/// missing from the shop with list price 50 returns 50; with no list price it returns 0.
	/// </summary>
	public virtual int getPriceOfItem(int itemId, bool origin)
	{
		int price = 0;
		if (this.IsItemExistInShop(itemId))
		{
			SELSAREN.DataTable.InventoryItemData itemData = fortress.ShopData.shopItems[itemId];
			if (origin) price = itemData.Price; else price = itemData.GetSalePrice(GameMain.unixtime());
		}
		if ((price <= 0) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)], null) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)]["price"], null)) price = fortress.Global.INT32(((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)]["price"]);
		return price;
	}

	/// <summary>
	/// Buys one unit. The price is resolved as in getPriceOfItem with origin false and gems are
	/// checked; on reply the client subtracts gems, adds the item and calls buyCallback.
	/// </summary>
	public virtual void swiftBuy(int itemId, Boo.Lang.ICallable buyCallback)
	{
		int price = 0;
		HashObject seed = GameMain.instance().getSeed();
		int existCount = 0;
		if (seed["items"][Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)] != null)
			existCount = fortress.Global.INT32(seed["items"][Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)]);
		// Requires an item-list entry for itemId; its category is passed but ignored by
		// getPriceOfItem.
		price = this.getPriceOfItem(fortress.Global.INT32(((fortress.Data)Datas.instance()).itemlist()[Boo.Lang.Runtime.RuntimeServices.op_Addition("i", itemId)]["category"]), itemId);
		if (!Payment.instance().CheckGems(price)) return;
		Boo.Lang.ICallable _fun = new ResultCallable(delegate(HashObject result)
		{
			fortress.Global.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("shop swiftBuy price:", price));
			// Gems count as non-world unless the reply carries isWorldGem with a value other than
			// false.
			bool notWorldGem = (result["isWorldGem"] == null) || Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result["isWorldGem"].Value, false);
			Payment.instance().SubtractGems(price, notWorldGem);
			MyItems.instance().AddItem(itemId);
			buyCallback.Call(new object[0]);
		});
		UnityNet.BuyInventory(itemId, 1, _fun, null);
	}

	public virtual void buyNotEnough()
	{
		return;
	}

	/// <summary>
	/// Registered from Init; the next Init creates a fresh instance.
	/// </summary>
	internal static void ResetOnRestart()
	{
		Shop.instance = null;
		Shop.FocusTab = 0;
	}

	/// <summary>
	/// Wraps a parameterless action as an ICallable so it can be registered as a restart callback.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable
	{
		private System.Action action;

		public ActionCallable(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			this.action();
			return null;
		}
	}

	/// <summary>
	/// Adapts a result handler to ICallable. The first argument is passed on as a HashObject, or as
	/// null when there are no arguments or it is not a HashObject.
	/// </summary>
	private class ResultCallable : Boo.Lang.ICallable
	{
		private System.Action<HashObject> action;

		public ResultCallable(System.Action<HashObject> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			HashObject result = ((args != null) && (args.Length > 0)) ? (args[0] as HashObject) : null;
			this.action(result);
			return null;
		}
	}
}
