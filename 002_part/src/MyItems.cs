/*
 * Holds the player's item inventory on the client and carries out item use. A single shared
 * instance is created by instance(). init gives it the server seed HashObject, and InitItemList
 * sorts each owned seed item into per-category Arrays of InventoryInfo. Use and UseBulk route an
 * item id to a handler that calls a UnityNet endpoint. Most success callbacks patch the seed and
 * the game managers, then call subtractItem so the seed count and the cached InventoryInfo drop
 * together. AddItem, subtractItem and updateMyItemCount are the paths that keep the seed "items"
 * table and the category lists in step.
 */
using System;
using System.Collections;
using UnityEngine;
using SELSAREN.DataTable;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Inventory store and item-use dispatcher; every method that reads seed expects init to have run
/// first, because seed is null until then.
/// </summary>
[System.Serializable]
public class MyItems
{
	/// <summary>
	/// Numeric category codes compared against GetItemCategory results. They are public static
	/// fields, not constants, so a reassignment anywhere changes every comparison in this class;
	/// codes 6 and 7 have no field here.
	/// </summary>
	[System.Serializable]
	public class Category
	{
		[NonSerialized]
		public static int General = 1;
		[NonSerialized]
		public static int Speed = 2;
		[NonSerialized]
		public static int Attack = 3;
		[NonSerialized]
		public static int Product = 4;
		[NonSerialized]
		public static int Chest = 5;
		[NonSerialized]
		public static int Piece = 8;
		[NonSerialized]
		public static int MystryChest = 9;
		[NonSerialized]
		public static int LevelChest = 10;
		[NonSerialized]
		public static int SignRewordChest = 11;
		[NonSerialized]
		public static int BuildingLvlItem = 12;
		[NonSerialized]
		public static int EquipStrengthen = 13;
		[NonSerialized]
		public static int GearItem = 14;
		[NonSerialized]
		public static int TreasureChest = 15;
		[NonSerialized]
		public static int TreasureItem = 16;
		[NonSerialized]
		public static int Jewel = 17;
		[NonSerialized]
		public static int KnowledgeCrystal = 18;
		[NonSerialized]
		public static int SkillBook = 19;
		[NonSerialized]
		public static int DailySignup = 20;
		[NonSerialized]
		public static int DailySignup_SingleChest = 21;
	}
	
	
	/// <summary>
	/// Server seed passed to init. InitItemList, the count methods and many success callbacks read
	/// and write its "items", "items_order", "items_castar_sell" and "items_gold_sell" tables
	/// through it.
	/// </summary>
	private HashObject seed;
	
	/// <summary>
	/// Lazily created by instance() and cleared by the restart callback registered there, so a game
	/// restart yields a fresh, uninitialised object.
	/// </summary>
	[NonSerialized]
	private static MyItems singleton;

	#region Item categories lists
	/// <summary>
	/// Cached InventoryInfo lists built by InitItemList and kept in step by AddItem and the
	/// subtract methods; GetListReference decides which list a category uses, so several categories
	/// share generalList and chestList.
	/// </summary>
	private Array generalList = new Array();
	private Array speedList = new Array();
	private Array attackList = new Array();
	private Array productList = new Array();
	private Array chestList = new Array();
	private Array piecesList = new Array();
	private Array jewelList = new Array();
	private Array KnowledgeCrystalList = new Array();
	private Array skillBookList = new Array();
	/// <summary>
	/// Synced from seed["moon_runes"]["m2"] at the end of InitItemList when that entry exists.
	/// </summary>
	public MoonDataPhase2 moonItemData = new MoonDataPhase2();
	private Array equipStrengthenList = new Array();
	#endregion

	/// <summary>
	/// Status codes returned by CheckUserPearlItems: USEPEARL means use at once, USEPEARLFULL means
	/// the gain would pass the cap so the player is asked first, CANNOTUSEPEARL means the cap is
	/// already reached.
	/// </summary>
	[NonSerialized]
	private static int USEPEARL = 1;
	[NonSerialized]
	private static int USEPEARLFULL = 2;
	[NonSerialized]
	private static int CANNOTUSEPEARL = 3;

	/// <summary>
	/// Status codes returned by CheckCastarItem, with the same meaning as the pearl codes but
	/// checked against the castar cap.
	/// </summary>
	[NonSerialized]
	private static int USECASTAR = 1;
	[NonSerialized]
	private static int USECASTARFULL = 2;
	[NonSerialized]
	private static int CANNOTUSECASTAR = 3;

	/// <summary>
	/// Creates the shared instance on first call and registers a restart callback that sets
	/// singleton back to null; the callback returns null only to satisfy GeneralsCallable. The new
	/// object has no seed until init is called.
	/// </summary>
	public static MyItems instance()
	{
		if (singleton == null) {
			singleton = new MyItems();
			GameMain.instance().resgisterRestartFunc(new GeneralsCallable(delegate { singleton = null; return null; }));
		}
		
		return singleton;
	}
	
	/// <summary>
	/// Stores the seed and rebuilds every category list from it; call again after a new seed
	/// arrives, since the lists are not refreshed on their own.
	/// </summary>
	public virtual void  init(HashObject sd)
	{
		seed = sd;
		InitItemList();
	}

	/// <summary>
	/// Sort comparer used by GetList. Fixed pairs of id ranges force the left range before the
	/// right range; anything else falls back to id - r.id, ascending by id. Most pairs already
	/// agree with numeric order; the pair that reverses it is 50296–50298 before 50290–50295.
	/// Example: l = 50297, r = 50291 gives -1 at the third test, where plain subtraction would give
	/// 6 and put 50291 first.
	/// </summary>
	public static int CompareById(InventoryInfo l, InventoryInfo r) {
		if (l.id>=50000 && l.id<=50065 && r.id>=50100 && r.id<=50144) {
			return -1;
		}
		else if (r.id>=50000 && r.id<=50065 && l.id>=50100 && l.id<=50144) {
			return 1;
		}
		else if (l.id>=50296 && l.id<=50298 && r.id>=50290 && r.id<=50295) {
			return -1;
		}
		else if (r.id>=50296 && r.id<=50298 && l.id>=50290 && l.id<=50295) {
			return 1;
		}
		else if (l.id>=50401 && l.id<=50415 && r.id>=50421 && r.id<=50435) {
			return -1;
		}
		else if (r.id>=50401 && r.id<=50415 && l.id>=50421 && l.id<=50435) {
			return 1;
		}
		else if (l.id>=50421 && l.id<=50425 && r.id>=50431 && r.id<=50435) {
			return -1;
		}
		else if (r.id>=50421 && r.id<=50425 && l.id>=50431 && l.id<=50435) {
			return 1;
		}
		else if (l.id>=55001 && l.id<=55008 && r.id>=55009 && r.id<=55016) {
			return -1;
		}
		else if (r.id>=55001 && r.id<=55008 && l.id>=55009 && l.id<=55016) {
			return 1;
		}
		else if (l.id>=55017 && l.id<=55032 && r.id>=55033 && r.id<=55040) {
			return -1;
		}
		else if (r.id>=55017 && r.id<=55032 && l.id>=55033 && l.id<=55040) {
			return 1;
		}
		else if (l.id>=55001 && l.id<=55008 && r.id>=55033 && r.id<=55040) {
			return -1;
		}
		else if (r.id>=55001 && r.id<=55008 && l.id>=55033 && l.id<=55040) {
			return 1;
		}
		else {
			// No range pair matched, so plain ascending id order applies, e.g. 1001 vs 1005 gives
			// -4.
			return l.id - r.id;
		}
	}

	/// <summary>
	/// Rebuilds all category lists from seed["items"]. Each key such as "i1005" becomes an
	/// InventoryInfo carrying the count, a sale price, an order value, the useInList flag and a
	/// gear-drop flag. Only items with a positive category are pushed, and ids listed in
	/// useInListEx are left out.
	/// </summary>
	public virtual void InitItemList()
	{
		// Item ids 10018 and 10019 are read like any other item but never pushed into a list,
		// because the inList check below skips them.
		int[] useInListEx = new int[]{10018, 10019};
		// Cleared first so repeated calls (init, or a later reload) do not duplicate entries.
		speedList.Clear();
		generalList.Clear();
		attackList.Clear();
		productList.Clear();
		chestList.Clear();
		piecesList.Clear();
		jewelList.Clear();
		KnowledgeCrystalList.Clear();
		skillBookList.Clear();
		equipStrengthenList.Clear();

		// Collects the numeric ids of seed["gearItems"] so each inventory item can be flagged as
		// able to drop gear.
		Array giArray = new Array();
		if (null != seed["gearItems"])
		{
			foreach (DictionaryEntry de in seed["gearItems"].Table)
			{
				// Keys look like "i<number>"; splitting on 'i' gives ["", "<number>"], so element
				// 1 is the id, e.g. "i10020" becomes 10020.
				int key = fortress.Global.INT32((de.Key as string).Split(new char[]{"i"[0]})[1]);
				giArray.Push(key);
			}
		}

		foreach (DictionaryEntry entry in seed["items"].Table)
		{
			int itemId = fortress.Global.INT32((entry.Key as string).Split(new char[]{"i"[0]})[1]);
			int itemIdCategory = GetItemCategory(itemId);
			// Items with no positive category and no stock are dropped straight away.
			if ((itemIdCategory <= 0) && (instance().countForItem(itemId) <= 0)) {
				continue;
			}

			InventoryInfo info = new InventoryInfo();
			info.id = itemId;
			// A missing count entry reads as 0.
			info.quant = (null == seed["items"]["i"+itemId] ? 0 : fortress.Global.INT32(seed["items"]["i"+itemId]));
			// A castar sale price wins; the gold price is read only when there is no castar price,
			// so at most one of the two is set.
			if (seed["items_castar_sell"]!=null && seed["items_castar_sell"]["i"+itemId]!=null) {
				info.castarValue = fortress.Global.INT32(seed["items_castar_sell"]["i"+itemId]);
			}
			else if (seed["items_gold_sell"]!=null && seed["items_gold_sell"]["i"+itemId]!=null) {
				info.goldValue = fortress.Global.INT32(seed["items_gold_sell"]["i"+itemId]);
			}
			// Items with a positive count but no positive category are built and then discarded
			// here, so only categorised items reach a list.
			if (itemIdCategory <= 0) continue; 
			info.category = itemIdCategory;
			// items_order is read through INT64 and narrowed to int; chestList later sorts on this
			// value, newest first.
			if (seed["items_order"]!=null)
				info.order = (int)fortress.Global.INT64(seed["items_order"]["i"+itemId]);
			
			bool inList = false;

			for (int i = 0; i < useInListEx.GetLength(0); i++)
			{
				if (useInListEx[i] == itemId)
				{
					inList = true;
					break;
				}
			}

			// Usable items get a Use button in lists, except for the Speed and Piece categories.
			info.useInList = (ItemIds.IsUseable(itemId) && info.category != Category.Speed && info.category != Category.Piece);

			// giArray holds boxed ints, so object.Equals compares by value, e.g. 10020 matches the
			// boxed 10020 pushed above.
			for (int i = 0; i < giArray.length; i++) {
				if (object.Equals(giArray[i], itemId)) {
					info.mayDropGear = true;
					break;
				}
			}

			if (!inList)
				GetListReference(info.category).Push(info);
		}
		// Moon rune data comes from the same seed; it is only synced when both levels of the path
		// exist.
		if (null != seed["moon_runes"] && null != seed["moon_runes"]["m2"])
			moonItemData.SyncData(seed["moon_runes"]["m2"]);
	}

	/// <summary>
	/// Maps a category to its shared list without sorting. Chest, LevelChest and MystryChest share
	/// chestList. Any code not named here, e.g. KnowledgeCrystal (18) or EquipStrengthen (13),
	/// falls back to generalList. Callers get the live Array, so a Push or RemoveAt changes the
	/// inventory itself.
	/// </summary>
	public virtual Array GetListReference(int category)
	{
		if (category == Category.General)
			return generalList;
		else if (category == Category.Speed)
			return speedList;
		else if (category == Category.Attack)
			return attackList;
		else if (category == Category.Product)
			return productList;
		else if (category == Category.Chest || category == Category.LevelChest || category == Category.MystryChest)
			return chestList;
		else if (category == Category.Piece)
			return piecesList;
		else if (category == Category.Jewel)
			return jewelList;
		else if (category == Category.SkillBook)
			return skillBookList;
		else
			return generalList;
	}

	/// <summary>
	/// Re-reads sale prices for items already in the lists, using the same castar-over-gold rule as
	/// InitItemList.
	/// </summary>
	public virtual void UpdateItemCastarValue()
	{
		int category;
		int j;
		InventoryInfo tempInfo;

		// Categories 1 to 5 reach generalList, speedList, attackList, productList and chestList;
		// items in the pieces, jewel and skill book lists keep their old prices.
		for (category=1; category<=5; category++) {
			Array tempList = GetListReference(category);
			for (j=0; j<tempList.length; j++) {
				tempInfo = tempList[j] as InventoryInfo;
				if (seed["items_castar_sell"]!=null && seed["items_castar_sell"]["i"+tempInfo.id]!=null) {
					tempInfo.castarValue = fortress.Global.INT32(seed["items_castar_sell"]["i"+tempInfo.id]);
				}
				else if (seed["items_gold_sell"]!=null && seed["items_gold_sell"]["i"+tempInfo.id]!=null) {
					tempInfo.goldValue = fortress.Global.INT32(seed["items_gold_sell"]["i"+tempInfo.id]);
				}
			}
		}
	}

	/// <summary>
	/// Sorts the requested list in place and returns it, so every call reorders the shared Array
	/// that other code may hold. SkillBook comes back unsorted, and unknown codes get generalList
	/// as in GetListReference.
	/// </summary>
	public virtual Array GetList(int category)
	{
		if (category == Category.General)
		{
			generalList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return generalList;
		}
		else if (category == Category.Speed)
		{
			speedList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return speedList;
		}
		else if (category == Category.Attack)
		{
			attackList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return attackList;
		}
		else if (category == Category.Product)
		{
			productList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return productList;
		}
		else if (category == Category.Chest || category == Category.LevelChest || category == Category.MystryChest)
		{
			// Chests sort by order descending. With orders 500 and 300 the comparer returns 300 -
			// 500 = -200 for (500, 300), so 500 comes first.
			chestList.Sort(delegate(object lo, object ro) {
				InventoryInfo l = lo as InventoryInfo;
				InventoryInfo r = ro as InventoryInfo;
				if (l.order != r.order) {
					/* newest first */
					return r.order - l.order;
				} else {
					// Equal order values fall back to higher id first.
					return r.id - l.id;
				}
			});
			return chestList;
		}
		else if (category == Category.Piece)
		{
			piecesList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return piecesList;
		}
		else if (category == Category.Jewel)
		{
			jewelList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return jewelList;
		}
		else if (category == Category.SkillBook)
		{
			return skillBookList;
		}
		else
		{
			generalList.Sort(delegate(object l, object r) {
				return MyItems.CompareById(l as InventoryInfo, r as InventoryInfo);
			});
			return generalList;
		}
	}

	/// <summary>
	/// Bulk use: chest-category ids go to BulkUseItemChest, ids 1001–1077 go through the pearl cap
	/// check before UseResource, and ids 50000–59999 go to UseItemTroop. Other ids do nothing, and
	/// callback is only passed on the resource and troop paths.
	/// </summary>
	public virtual void UseBulk(int itemId, int amount, Action callback)
	{
		// The chest path ignores callback and never shows the floating message (floatMsg false).
		if (IsChestCategory(itemId))  
			BulkUseItemChest(itemId, false, amount);
		else if (itemId > 1000 && itemId < 1078) 
		{
			int status = CheckUserPearlItems (itemId, amount);
			if (status == USEPEARL) {
				UseResource (itemId, amount, callback);
			} else if (status == USEPEARLFULL || status == CANNOTUSEPEARL) {
				ShowTipsForUsePearItem (itemId, amount, callback, status);
			}
		}
		else if (itemId >= 50000 && itemId < 60000) 
			UseItemTroop (itemId, amount, callback);
	}

	/// <summary>
	/// Single use with the floating chest message turned on.
	/// </summary>
	public virtual void Use(int itemId)
	{
		Use(itemId, true);
	}

	/// <summary>
	/// Dispatches one item use by checking the id against boost predicates, fixed id sets and id
	/// ranges in order. The first branch that matches wins, so an id that fits two tests takes the
	/// earlier one. Each target handler makes its own server call and subtracts the item only on
	/// success.
	/// </summary>
	public virtual void Use(int itemId, bool floatMsg)
	{
		if (ItemIds.IsResourceBoost(itemId))
			UseBoostProduction(itemId);
		else if (ItemIds.IsGloryBoost(itemId))
			UseBoostGlory(itemId);
		else if (ItemIds.IsCombatBoost(itemId))
			UseBoostCombat(itemId, false);
		else if (ItemIds.IsReduceDefenseBoost(itemId))
			UseBoostCombatDebuff(itemId);
		else if (ItemIds.IsReduceAttackBoost(itemId))
			UseBoostCombatDebuff(itemId);
		else if (ItemIds.IsFertilizePeople(itemId))
			Fertilize(itemId);
		else if (ItemIds.IsTroopSizeBoost(itemId))
			UseBoostTroopSizeBuff(itemId);
		else if (_Global.IsValueInArray(new int[]{501,502,503}, itemId))  // RandomChest
			UseRandomChest(itemId);
		else if (_Global.IsValueInArray(new int[]{511,512,513,514}, itemId))
			GetGeneral(itemId);
		else if (_Global.IsValueInArray(new int[]{521,522,523,524}, itemId)) // Volunteer. Item can make General produce some troops. 
			Volunteer(itemId);
		else if (itemId > 700 && itemId < 900)
			UseCourt(itemId);
		else if (itemId > 950 && itemId < 955)
			UseCastarProtectItem(itemId);
		else if (itemId > 2120 && itemId < 2126)
			UseAddCastarItem(itemId);
		else if (itemId > 1000 && itemId < 1078)
			UseResource(itemId);
		else if (itemId >= 10000 && itemId < 20000 || MystryChestControl.Instance.IsMystryChest(itemId))
			UseItemChest(itemId,floatMsg);
		else if ((itemId > 30000 && itemId <= 30100) || MystryChestControl.Instance.IsLevelChest(itemId))
			UseItemLevelChest(itemId);
		else if (itemId >= 50000) // troops
			UseItemTroop(itemId);
		else if (itemId == 1202) 
		{
            MenuMgr.instance.PushMenu("Cities", null,"trans_pop");
		}
		else if (ItemIds.IsAddGem(itemId))
			UseAddGems(itemId);
		else if (ItemIds.IsAddWorldGem(itemId))
			UseItemAddWorldGems(itemId);
		else if (GetItemCategory(itemId) == Category.BuildingLvlItem)
			useBuildingLvlup(itemId);
		else if (GetItemCategory(itemId) == Category.KnowledgeCrystal)
			useKnowledgeCrystal(itemId, 1);
		else if (ItemIds.IsMountBuyItem(itemId))
			fortress.Controllers.Mount.MountManager.Instance.ReqUseMountItem(itemId);
		else {
			// Remaining single ids; an id matched by no case does nothing and consumes nothing.
			switch (itemId) {
			case 355:
				Hypnotize();
				break;
			case 381:
			case 382:
				this.UsePVEKey(false, itemId);
				break;
			case 383:
			case 384:
				this.UsePVEKey(true, itemId);
				break;
			case 599:
				MenuMgr.instance.PushMenu("GambleMenu", null);
				break;
			case 901: // peace dove
			case 903:
			case 904:
				UsePeaceDove(itemId);
				break;
			case 911:
				UseTeleportProvince(itemId);
				break;
			case 910:
			case 912:
				UseTeleport(itemId);
				break;
			case 922:   // change name
				ChangeName();
				break;
			case 923:   // rename city
				RenameCity();
				break;
			case 942: // fountain pack
				UnpackFountainPack();
				break;
			case 3201: // random SR map
			case 3202:
				UseSRMap(itemId); 
				break;
			case 2400:
			case 2401:
			case 2499:
				useGeneralUnlock(itemId);
				break;
			case 2417:
			case 2418:
			case 2419:
			case 2420:
			case 2421:
				useGeneralAdd(itemId);
				break;
			case 1501:
			case 1502:
				useGloryItem(itemId);
				break;
			}
		}
	}

	/// <summary>
	/// Sends a glory-item use and, when the server answers ok, removes one item and shows the
	/// generic use toast.
	/// </summary>
	private void useGloryItem(int itemId)
	{
		Array useItemLogParams = new Array();
		useItemLogParams.Add(itemId + string.Empty);
		Action<HashObject> onOK = delegate(HashObject result){
			if( ((Boolean)result["ok"]) == true )
			{
				this.subtractItem(itemId);
				MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.UseItem"));
			}
		};
		UnityNet.UseGloryItem(itemId,onOK);
	}

	/// <summary>
	/// Adds a general in the current city. On success the returned knight info is stored under seed
	/// knights for that city as "knt&lt;id&gt;". The seed is patched if an update is included, and
	/// the gear knight data is re-parsed from the whole seed so it sees the new knight.
	/// </summary>
	private void useGeneralAdd(int itemId)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if( ((Boolean)result["ok"]) == true)
			{
				int id = fortress.Global.INT32(result["id"].Value);
				// The city id is captured when the request is sent, so a city switch before the
				// reply does not move the knight.
				seed["knights"]["city"+city]["knt"+id] = result["info"];
				if (null != result["updateSeed"])
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				((IParser)GearManager.Instance().GearKnights).Parse(seed);
				this.subtractItem(itemId);
				MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.UseItem"));
			}
		};
		UnityNet.AddGeneral(itemId,city, onOK);
	}

	/// <summary>
	/// Unlocks a general with the item; the knight id comes back in "knightId" and is passed to
	/// General together with the city captured before the call.
	/// </summary>
	private void useGeneralUnlock(int itemId)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if( ((Boolean)result["ok"]) == true)
			{
				int id = fortress.Global.INT32(result["knightId"].Value);
				General.instance().UnlockGeneral(city, id);
				this.subtractItem(itemId);
				MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.UseItem"));
			}
		};
		UnityNet.UnlockGeneral(itemId,city, onOK);
	}

	/// <summary>
	/// Uses an instant building level-up item. On success the item is subtracted, a seed refresh
	/// may be scheduled, and the building at the returned position is set to its new level, with
	/// the level-up decoration added.
	/// </summary>
	private void useBuildingLvlup ( int itemId )
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true) {
				this.subtractItem(itemId);
				// The seed is re-fetched later only when the server sets the updateseed flag.
				if ( result["updateseed"] != null && (bool)result["updateseed"] == true) {
					GameMain.instance().invokeUpdateSeedInTime(1);
				}
				int buildingId  = fortress.Global.INT32(result["info"]["buildingId"]);
				int buildingPos = fortress.Global.INT32(result["info"]["buildingPosition"]);
				int buildingType= fortress.Global.INT32(result["info"]["buildingType"]);
				int buildingNewLv=fortress.Global.INT32(result["info"]["buildingLevel"]);
				int buildingOldLv=fortress.Global.INT32(result["info"]["origbuildingLevel"]);
				Building.instance().AddLevelUpDecoration(buildingPos);
				BuildingQueueMgr.QueueElement queueElement = BuildingQueueMgr.instance().first(city);
				// If the building is the one at the head of the city's build queue, the queue
				// entry is closed (endTime 0, new level) and the level is set directly.
				// onBuildingFinish is skipped on this path.
				if(queueElement != null && queueElement.slotId == buildingPos){
					queueElement.endTime = 0;
					queueElement.level = buildingNewLv; 
					Building.instance().changeBuildingLevel( buildingPos,buildingType, buildingNewLv, buildingId);
				}
				else{
					Building.instance().changeBuildingLevel( buildingPos,buildingType, buildingNewLv, buildingId);
					GameMain.instance().onBuildingFinish( buildingPos,  buildingType, buildingNewLv , buildingOldLv);
				}
				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		UnityNet.BuildLevelUp( itemId,  city,  onOK);
	}

	/// <summary>
	/// Uses useCnt knowledge crystals in one call and removes that many on success; the toast shows
	/// the point gain returned as data.incPoint through the "KSkill.CrystalToaster" format.
	/// </summary>
	private void useKnowledgeCrystal ( int itemId, int useCnt )
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true)
			{
				this.subtractItem(itemId, useCnt);

				int incPoint = fortress.Global.INT32(result["data"]["incPoint"]);
				string msg = string.Format(fortress.Data.getArString("KSkill.CrystalToaster"), incPoint);
				MenuMgr.instance.PushMessage(msg);
			}
		};
		UnityNet.useKnowledgeCrystal( itemId,  useCnt,  onOK);
	}

	/// <summary>
	/// Applies a PVE key item, elite or normal by isElitePVE. The success and error callbacks share
	/// errorMessage, which holds the toast text in both paths.
	/// </summary>
	private void UsePVEKey(bool isElitePVE, int itemId)
	{
		string errorMessage = null;
		Action<HashObject> onOK = delegate(HashObject result)
		{
			if( (bool)result["ok"] == true )
			{
				int collectedKeys = fortress.Global.INT32(result["collected_keys"]);
				int curMapId = fortress.Global.INT32(result["currentMaxMapId"]);
				
				// The PVE manager is updated with the server's key count and max map id before the
				// item count drops.
				PVEManager.instance().UpdateCurMapKey( collectedKeys, curMapId );

				this.subtractItem(itemId);
				// 382 and 384 show the master-key text and 381 and 383 the key-fragment text; both
				// elite and normal items share these messages.
				switch (itemId)
				{
	            case 382:
	            case 384:
					errorMessage = fortress.Data.getArString("ToastMsg.MasterKeyApplied");
					break;
	            case 381:
	            case 383:
					errorMessage = fortress.Data.getArString("ToastMsg.KeyFragApplied");
					break;
				default:
					break;
				}
				MenuMgr.instance.PushMessage(errorMessage);
			}
		};

		Action<string, string> onError = delegate(string errorMsg, string errorCode)
		{
			// Known error codes map to their own strings; any other code shows the err_4004 text.
			switch (errorCode)
			{
			case "13":
				errorMessage = fortress.Data.getArString("Error.err_13");
				break;
			case "4003":
				errorMessage = fortress.Data.getArString("Error.err_4003");
				break;
			case "4004":
				errorMessage = fortress.Data.getArString("Error.err_4004");
				break;
			case "4005":
				errorMessage = fortress.Data.getArString("Error.err_4005");
				break;
			case "4006":
				errorMessage = fortress.Data.getArString("Error.err_4006");
				break;
			default:
				errorMessage = fortress.Data.getArString("Error.err_4004");
				break;
			}
			MenuMgr.instance.PushMessage(errorMessage);
		};
		if (isElitePVE)
		{
			UnityNet.UseElitePVEKey(itemId, -1, -1, onOK, onError);
		}
		else
		{
			UnityNet.UsePVEKey(itemId, -1, -1, onOK, onError);
		}
	}

	/// <summary>
	/// Opens a level chest only when the chest's level is not above the player's "title" value in
	/// the seed; otherwise shows an error dialog with that level. Example: chest level 10 and title
	/// 8 shows the dialog, while title 10 opens it.
	/// </summary>
	private void UseItemLevelChest(int id)
	{
		if (MystryChestControl.Instance.GetLevelOfChest(id) > fortress.Global.INT32(seed["player"]["title"].Value) )
		{
			string message = fortress.Data.getArString("MessagesModal.LevelUpChests", new int[]{ MystryChestControl.Instance.GetLevelOfChest(id) } );
			Rect bounds = new Rect(200, 0, 330, 300);
			ErrorMgr.instance().PushError(string.Empty, message, false,"",null, bounds);
		}
		else
		{
			UseItemChest(id);
		}
	}

	/// <summary>
	/// Starts a resource production boost in the current city. On success the expiry time is
	/// written into the seed's bonus table for the matching resource, the item is removed, the seed
	/// is patched, and the buff display and "Boost_Resource" listeners are told.
	/// </summary>
	public virtual void UseBoostProduction(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true )
			{
				// Reads the seed returned by GameMain here rather than the seed field.
				HashObject seed = GameMain.instance().getSeed();
				long expireTime = fortress.Global.INT64(result["expire"]);
				// An empty playerEffects table is created when missing, though this handler writes
				// only to "bonus".
				if (null == seed["playerEffects"])
					seed["playerEffects"] = new HashObject();

				// Exactly one resource branch is written; an item matching none of them still gets
				// subtracted and toasted.
				if (ItemIds.IsGoldBoost(itemId))
					seed["bonus"]["bC1000"]["bT1001"].Value = expireTime;
				else if (ItemIds.IsFoodBoost(itemId))
					seed["bonus"]["bC1100"]["bT1101"].Value = expireTime;
				else if (ItemIds.IsLumberBoost(itemId))
					seed["bonus"]["bC1200"]["bT1201"].Value = expireTime;
				else if (ItemIds.IsStoneBoost(itemId))
					seed["bonus"]["bC1300"]["bT1301"].Value = expireTime;
				else if (ItemIds.IsIronBoost(itemId))
					seed["bonus"]["bC1400"]["bT1401"].Value = expireTime;

				this.subtractItem(itemId);
				string errorMessage = fortress.Data.getArString("ToastMsg.BoostSuccess");
				MenuMgr.instance.PushMessage(errorMessage);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				BuffAndAlert.instance().updateBuff(5, itemId);
				MenuMgr.instance.sendNotification("Boost_Resource");
			}
		};
		int city = GameMain.instance().getCurCityId();
		UnityNet.BoostProduction(itemId, city, onOK);
	}

	/// <summary>
	/// Starts a glory boost and stores its expiry as a string. Ids 1511–1515 write bT3201 and
	/// 1521–1525 write bT3202 under bC3200; other ids write nothing but still consume the item.
	/// usedOkFunc runs last, after the seed refresh.
	/// </summary>
	public virtual void UseBoostGlory(int itemId, Action<int> usedOkFunc)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				HashObject seed = GameMain.instance().getSeed();
				long expireTime = fortress.Global.INT64(result["expire"]);

				if (null == seed["playerEffects"])
					seed["playerEffects"] = new HashObject();

				switch (itemId)
				{
				case 1511:
				case 1512:
				case 1513:
				case 1514:
				case 1515:
					seed["bonus"]["bC3200"]["bT3201"].Value = "" + expireTime;
					break;
					
				case 1521:
				case 1522:
				case 1523:
				case 1524:
				case 1525:
					seed["bonus"]["bC3200"]["bT3202"].Value = "" + expireTime;
					break;
				default:
					break;
				}

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				GameMain.instance().seedUpdate(true);
				BuffAndAlert.instance().updateBuff(7, itemId);
				if (null != usedOkFunc)
				{
					usedOkFunc(itemId);
				}
			}
		};
		int city = GameMain.instance().getCurCityId();
		UnityNet.BoostCombat(itemId, city, onOK);
	}

	/// <summary>
	/// Wraps the callback form with a generic "item used" toast.
	/// </summary>
	public virtual void UseBoostGlory(int itemId)
	{
		Action<int> successFunc = delegate(int _) {
			string errorMessage = fortress.Data.getArString("ToastMsg.UseItem");
			MenuMgr.instance.PushMessage(errorMessage);
		};
		UseBoostGlory(itemId, successFunc);
	}

	/// <summary>
	/// Same as above for troop-size buffs.
	/// </summary>
	public virtual void UseBoostTroopSizeBuff(int itemId)
	{
		Action<int> successFunc = delegate(int _) {
			string errorMessage = fortress.Data.getArString("ToastMsg.UseItem");
			MenuMgr.instance.PushMessage(errorMessage);
		};
		UseBoostTroopSizeBuff(itemId, successFunc);
	}

	/// <summary>
	/// Starts a combat boost through UnityNet.BoostCombat and records the expiry under a key chosen
	/// by item id. The first group of ids writes to the bonus table and the rest to playerEffects
	/// as new string HashObjects. Ids not listed still consume the item.
	/// </summary>
	public virtual void UseBoostCombat(int itemId, Action<int> usedOkFunc)
	{
		Action<HashObject> onOK = delegate(HashObject result){
			if ((bool)result["ok"] == true) {
				HashObject seed = GameMain.instance().getSeed();
				// The expiry is converted with Convert.ToInt64 on the raw value, unlike the INT64
				// helper used in the other boost handlers.
				long expireTime = Convert.ToInt64(result["expire"].Value);

				if (null == seed["playerEffects"])
					seed["playerEffects"] = new HashObject();

				if (itemId == 261 || itemId == 262)
					seed["bonus"]["bC2600"]["bT2601"].Value = "" + expireTime;
				else if (itemId == 281)
					seed["playerEffects"]["atkStackUpExpire"] = new HashObject("" + expireTime);
				else if (itemId == 291)
					seed["playerEffects"]["atkStackUpPercent"] = new HashObject("" + expireTime);
				else if (itemId == 271 || itemId == 272)
					seed["bonus"]["bC2700"]["bT2701"].Value = "" + expireTime;
				else if (itemId == 301)
					seed["playerEffects"]["defStackUpExpire"] = new HashObject("" + expireTime);
				else if (itemId == 311)
					seed["playerEffects"]["defStackUpPercent"] = new HashObject("" + expireTime);
				//extra
				else if (itemId == 263 || itemId == 264)
					seed["playerEffects"]["atkExpirePer50"] = new HashObject("" + expireTime);
				else if (itemId == 268 || itemId == 269)
					seed["playerEffects"]["deatkExpirePer50"] = new HashObject("" + expireTime);
				else if (itemId == 273 || itemId == 274)
					seed["playerEffects"]["defExpirePer50"] = new HashObject("" + expireTime);
				else if (itemId == 278 || itemId == 279)
					seed["playerEffects"]["dedefExpirePer50"] = new HashObject("" + expireTime);
				else if (itemId == 282)
					seed["playerEffects"]["atkStackUpExpirePer200"] = new HashObject("" + expireTime);
				else if (itemId == 283)
					seed["playerEffects"]["deatkStackUpExpirePer100"] = new HashObject("" + expireTime);
				else if (itemId == 284)
					seed["playerEffects"]["deatkStackUpExpirePer200"] = new HashObject("" + expireTime);
				else if (itemId == 302)
					seed["playerEffects"]["defStackUpExpirePer200"] = new HashObject("" + expireTime);
				else if (itemId == 303)
					seed["playerEffects"]["dedefStackUpExpirePer100"] = new HashObject("" + expireTime);
				else if (itemId == 304)
					seed["playerEffects"]["dedefStackUpExpirePer200"] = new HashObject("" + expireTime);

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				GameMain.instance().seedUpdate(true);
				BuffAndAlert.instance().updateBuff(4, itemId);
				if (null != usedOkFunc)
				{
					usedOkFunc(itemId);
				}
			}
		};
		int city = GameMain.instance().getCurCityId();
		UnityNet.BoostCombat(itemId, city, onOK);
	}

	/// <summary>
	/// Starts a troop-size buff. Ids come in groups of three (2011–2013, 2014–2016, 2017–2019), and
	/// each group writes its expiry to one bT key under bC4000. It goes through the same
	/// BoostCombat endpoint as the combat boosts.
	/// </summary>
	public virtual void UseBoostTroopSizeBuff(int itemId, Action<int> usedOkFunc)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				HashObject seed = GameMain.instance().getSeed();
				long expireTime = fortress.Global.INT64(result["expire"]);

				if (null == seed["playerEffects"])
					seed["playerEffects"] = new HashObject();

				switch (itemId)
				{
				case 2011:
				case 2012:
				case 2013:
					seed["bonus"]["bC4000"]["bT4001"].Value = expireTime + string.Empty;
					break;
					
				case 2014:
				case 2015:
				case 2016:
					seed["bonus"]["bC4000"]["bT4002"].Value = expireTime + string.Empty;
					break;
					
				case 2017:
				case 2018:
				case 2019:
					seed["bonus"]["bC4000"]["bT4003"].Value = expireTime + string.Empty;
					break;
				default:
					break;
				}

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				GameMain.instance().seedUpdate(true);
				BuffAndAlert.instance().updateBuff(2, itemId);
				if (null != usedOkFunc)
				{
					usedOkFunc(itemId);
				}
			}
		};
		int city = GameMain.instance().getCurCityId();
		UnityNet.BoostCombat(itemId, city, onOK);
	}

	/// <summary>
	/// Applies a debuff item. Instead of computing expiries, this copies the server's playerEffects
	/// values into the seed: one stack-up percent field by item id, then each optional expiry field
	/// that the response carries.
	/// </summary>
	public virtual void UseBoostCombatDebuff(int itemId, Action<int> usedOkFunc)
	{
		Action<HashObject> onOK = delegate(HashObject result){
			if ((bool)result["ok"] == true) {
				HashObject seed = GameMain.instance().getSeed();

				if (null == seed["playerEffects"])
					seed["playerEffects"] = new HashObject();

				// 292 copies deatkStackUpPercent and 312 copies dedefStackUpPercent; other ids
				// copy none of these two.
				if (itemId == 292)
					seed["playerEffects"]["deatkStackUpPercent"] = result["playerEffects"]["deatkStackUpPercent"];
				else if (itemId == 312)
					seed["playerEffects"]["dedefStackUpPercent"] = result["playerEffects"]["dedefStackUpPercent"];

				// Each field is copied only when present, so expiries the server leaves out keep
				// their previous seed values.
				if (null != result["playerEffects"]["atkExpirePer50"])
					seed["playerEffects"]["atkExpirePer50"] = result["playerEffects"]["atkExpirePer50"];
				if (null != result["playerEffects"]["deatkExpirePer50"])
					seed["playerEffects"]["deatkExpirePer50"] = result["playerEffects"]["deatkExpirePer50"];
				if (null != result["playerEffects"]["defExpirePer50"])
					seed["playerEffects"]["defExpirePer50"] = result["playerEffects"]["defExpirePer50"];
				if (null != result["playerEffects"]["dedefExpirePer50"])
					seed["playerEffects"]["dedefExpirePer50"] = result["playerEffects"]["dedefExpirePer50"];
				if (null != result["playerEffects"]["atkStackUpExpirePer200"])
					seed["playerEffects"]["atkStackUpExpirePer200"] = result["playerEffects"]["atkStackUpExpirePer200"];
				if (null != result["playerEffects"]["deatkStackUpExpirePer100"])
					seed["playerEffects"]["deatkStackUpExpirePer100"] = result["playerEffects"]["deatkStackUpExpirePer100"];
				if (null != result["playerEffects"]["deatkStackUpExpirePer200"])
					seed["playerEffects"]["deatkStackUpExpirePer200"] = result["playerEffects"]["deatkStackUpExpirePer200"];
				if (null != result["playerEffects"]["defStackUpExpirePer200"])
					seed["playerEffects"]["defStackUpExpirePer200"] = result["playerEffects"]["defStackUpExpirePer200"];
				if (null != result["playerEffects"]["dedefStackUpExpirePer100"])
					seed["playerEffects"]["dedefStackUpExpirePer100"] = result["playerEffects"]["dedefStackUpExpirePer100"];
				if (null != result["playerEffects"]["dedefStackUpExpirePer200"])
					seed["playerEffects"]["dedefStackUpExpirePer200"] = result["playerEffects"]["dedefStackUpExpirePer200"];

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				GameMain.instance().seedUpdate(true);
				BuffAndAlert.instance().updateBuff(6, itemId);
				if (null != usedOkFunc)
				{
					usedOkFunc(itemId);
				}

			}
		};

		UnityNet.BoostCombatDebuff(itemId, onOK);
	}

	/// <summary>
	/// stayOpen is not read; this adds the generic toast and calls the callback form.
	/// </summary>
	public virtual void UseBoostCombat(int itemId, bool stayOpen)
	{
		Action<int> successFunc = delegate(int _) {
			string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
			MenuMgr.instance.PushMessage(useItemMsg);
		};
		UseBoostCombat(itemId, successFunc);
	}

	public virtual void UseBoostCombatDebuff(int itemId)
	{
		Action<int> successFunc = delegate(int _) {
			MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.UseItem"));
		};
		UseBoostCombatDebuff(itemId, successFunc);
	}

	/// <summary>
	/// Opens a random chest; the server's "medals" table is added to the inventory through
	/// useChestGain, which also shows the chest toast.
	/// </summary>
	public virtual void UseRandomChest(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true )
			{
				this.subtractItem(itemId);

				this.useChestGain(result["medals"], itemId);

				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		int city = GameMain.instance().getCurCityId();
		UnityNet.UseRandomChest(itemId, city, onOK);
	}

	public virtual void useChestGain(HashObject items, int itemId)
	{
		useChestGain(items, itemId, true);
	}
	
	/// <summary>
	/// Adds every item in a server gain table to the inventory and optionally shows the chest
	/// toast. Keys may be "i123" or "123": a key starting with 'i' is split, any other is parsed
	/// whole, so both give 123. Non-string keys are skipped, and each count goes to AddItem(id,
	/// count).
	/// </summary>
	public virtual void useChestGain(HashObject items, int itemId, bool floatMsg)
	{
		Array keys = _Global.GetObjectKeys(items);
		for(int i = 0; i < keys.length; i++)
		{
			string itemStr = keys[i] as string;
			if (null == itemStr)
			{
				continue;
			}
			int itemNum = itemStr.IndexOf("i") != 0 ? fortress.Global.INT32(itemStr) : fortress.Global.INT32(itemStr.Split(new char[]{"i"[0]})[1]);
			int itemCnt = fortress.Global.INT32(items[keys[i] as string]);
			AddItem(itemNum, itemCnt);
		}

		if (floatMsg) {
			string useItemMsg = fortress.Data.getArString("ToastMsg.UseChest");
			MenuMgr.instance.PushMessage(useItemMsg);
		}
	}

	public virtual void GetGeneral(int itemId)
	{
	}

	/// <summary>
	/// Uses a volunteer item in the current city; after the item is removed and the seed patched,
	/// the gained units are handed to volunteerGain.
	/// </summary>
	public virtual void Volunteer(int itemId)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true )
			{
				HashObject unitGained = result["unitsGained"];
				this.subtractItem(itemId);

				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				this.volunteerGain(result["unitsGained"], itemId);
			}
		};
		UnityNet.Volunteer(itemId, city, onOK);
	}

	public virtual void volunteerGain(object unitgain, object itemId)
	{
	}

	public virtual void UseCourt(int itemId)
	{
	}

	/// <summary>
	/// Uses one resource item. Pearl items past the cap go through a confirmation dialog first, and
	/// all other ids are used at once.
	/// </summary>
	public virtual void UseResource(int itemId)
	{
		int status = CheckUserPearlItems (itemId, 1);
		if (status == USEPEARL) {
			UseResource (itemId, 1, null);
		} else if (status == USEPEARLFULL || status == CANNOTUSEPEARL) {
			ShowTipsForUsePearItem (itemId, 1, null, status);
		}
	}

	/// <summary>
	/// Shows the pearl warning. On Yes, the dialog closes and the item is used only for
	/// USEPEARLFULL; for CANNOTUSEPEARL, Yes just closes it.
	/// </summary>
	private void ShowTipsForUsePearItem(int id, int amount, Action callback, int useStatus)
	{
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog ();
		dialog.setLayout (600, 380);
		dialog.setTitleY (60);
		dialog.setContentRect (70, 140, 0, 100);
		string msg = string.Empty;
		if(useStatus == USEPEARLFULL){
			msg =  fortress.Data.getArString("LakeTown.FullPearlItem");
		}
		else if(useStatus == CANNOTUSEPEARL){
			msg = fortress.Data.getArString("LakeTown.CanNotUsePearlItem");
		}
		Action onYesAct = delegate() {
			MenuMgr.instance.PopMenu(string.Empty);
			if(useStatus == USEPEARLFULL)
				UseResource(id, amount, callback);
		};
		MenuMgr.getInstance().PushConfirmDialog (msg, string.Empty, new CallableAction(onYesAct), null);
		dialog.setDefaultButtonText ();
	}

	/// <summary>
	/// Sends a resource or troop item use with the given amount. Ids outside CheckID's ranges are
	/// ignored without a call.
	/// </summary>
	public virtual void UseResource(int itemId, int amount, Action callback)
	{
		if (CheckID(itemId))
		{
			int city;
			city = GameMain.instance().getCurCityId();
			Action<HashObject> onOK = delegate(HashObject result) {
				if ((bool)result["ok"] == true) {
					// The granted resource type and amount come from the reply and are added to
					// the city captured before the request.
					Resource.instance().addToSeed(fortress.Global.INT32(result["rtype"]), fortress.Global.INT32(result["amt"]), city);
					this.subtractItem(itemId, amount);
					if (null != result["updateSeed"])
					{
						UpdateSeed.instance().update_seed(result["updateSeed"]);
					}
					string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
					MenuMgr.instance.PushMessage(useItemMsg);
					MenuMgr.instance.sendNotification("AddResource");

					if(null != callback)
						callback ();

				}
			};
			UnityNet.UseResourceItem(itemId, city, amount, onOK, null);
		}
	}

	/// <summary>
	/// True for ids 1001–1077 and 50000–59999, e.g. 1077 and 59999 pass while 1078 and 60000 do
	/// not.
	/// </summary>
	public virtual bool CheckID(int id)
	{
		return ((id > 1000 && id < 1078) || (id >= 50000 && id < 60000)) ? true : false;
	}
	
	/// <summary>
	/// Only Chest and MystryChest count here; LevelChest does not, so UseBulk routes level chests
	/// by id range instead.
	/// </summary>
	public virtual bool IsChestCategory(int itemId)
	{
		int itemCategory = MyItems.GetItemCategory(itemId);
		return (itemCategory == Category.Chest || itemCategory == Category.MystryChest) ? true : false;
	}

	/// <summary>
	/// Checks whether using count pearl items in ids 1071–1077 would pass the cap; every other id
	/// returns USEPEARL.
	/// </summary>
	private int CheckUserPearlItems(int id, int count)
	{
		int useStatus = USEPEARL;
		if (id >= 1071 && id <= 1077) {
			int cityId = GameMain.instance ().getCurCityId ();
			double foodAmount = Resource.instance ().getCountForType (7, cityId);

			HashObject seed = GameMain.instance ().getSeed ();

			// The per-item gain comes from seed["pearl_items"] keyed by the plain id; when missing
			// it stays 0, so the only possible block is being at the cap already.
			int foodPerItem = 0;
			if (null != seed ["pearl_items"] [id + string.Empty])
				foodPerItem = Convert.ToInt32(seed ["pearl_items"] [id + string.Empty].Value);

			// The cap is the city's rec7 entry at key fortress.Global.ap + 1, divided by 3600 with
			// integer truncation. Example: 36,000,000 gives foodMax 10,000. With foodAmount 9,000,
			// 500 per item and count 3, 9,000 + 1,500 = 10,500 > 10,000, so the result is
			// USEPEARLFULL; with foodAmount 10,000 it is CANNOTUSEPEARL.
			int foodMax = (int)(fortress.Global.INT64(seed ["resources"] ["city" + cityId] ["rec7"] [fortress.Global.ap + 1]) / 3600);
			if (foodAmount >= foodMax) {
				useStatus = CANNOTUSEPEARL;
			} else if (foodAmount + (foodPerItem * count) > foodMax) {
				useStatus = USEPEARLFULL;
			}
		}
		return useStatus;
	}
	
	/// <summary>
	/// Uses a gem-granting item: the returned gem amount is added to the payment balance, then one
	/// item is removed.
	/// </summary>
	public virtual void UseAddGems(int itemId)
	{
		if (ItemIds.IsAddGem(itemId))
		{
			Action<HashObject> onOK = delegate(HashObject result) {
				if ((bool)result["ok"] == true) {
					Payment.instance().AddGems(fortress.Global.INT32(result["gems"]));
					//must be after the Payment.instance().AddGems
					//because not the latest version client can't add real gem by this item.
					this.subtractItem(itemId);
					string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
					MenuMgr.instance.PushMessage(useItemMsg);
				}
			};
			UnityNet.UseItem2AddGems(itemId, onOK, null);
		}
	}

	/// <summary>
	/// Uses a world-gem item; the world gem total is set from the reply's "worldGems" value before
	/// the item is removed.
	/// </summary>
	public virtual void UseItemAddWorldGems(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true)
			{
				Resource.instance().updateWorldGems(fortress.Global.INT32(result["worldGems"]));
				//must be after the Resource.instance().updateWorldGems
				//because not the latest version client can't add World Gem by this item.
				this.subtractItem(itemId);
				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		UnityNet.UseItemAddWorldGems(itemId, onOK, null);
	}

	/// <summary>
	/// Uses a castar-granting item. On success the seed's castarValue is set to the server's total
	/// rather than increased. CheckCastarItem decides whether to call the server directly or ask
	/// first.
	/// </summary>
	public virtual void UseAddCastarItem(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				HashObject seed;
				seed = GameMain.instance().getSeed();
				seed["castar"]["castarValue"].Value = fortress.Global.INT64(result["castar"]["castarValue"]);

				//must be after all
				//because not the latest version client can't add castar by this item.
				this.subtractItem(itemId);
				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};

		// The same onOK is handed to the confirmation dialog, so a confirmed use updates the seed
		// in the same way.
		int status = CheckCastarItem (itemId);
		if (status == USECASTAR) {
			UnityNet.UseItemAddCastar (itemId, onOK, null);
		} else if (status == USECASTARFULL || status == CANNOTUSECASTAR) {
			ShowTipsForUseCastarItem (itemId, onOK, status);
		}
	}

	/// <summary>
	/// Castar warning dialog. Yes sends the request only for USECASTARFULL; for CANNOTUSECASTAR it
	/// just closes the dialog.
	/// </summary>
	private void ShowTipsForUseCastarItem(int id, Action<HashObject> callback, int useStatus)
	{
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog ();
		dialog.setLayout (600, 380);
		dialog.setTitleY (60);
		dialog.setContentRect (70, 140, 0, 100);
		string msg = string.Empty;
		if(useStatus == USECASTARFULL){
			msg =  fortress.Data.getArString("Steal.Logic_20");
		}
		else if(useStatus == CANNOTUSECASTAR){
			msg = fortress.Data.getArString("Steal.Logic_18");
		}
		Action onYesAct = delegate() {
			MenuMgr.instance.PopMenu(string.Empty);
			if(useStatus == USECASTARFULL)
				UnityNet.UseItemAddCastar (id, callback, null);
		};
		MenuMgr.getInstance().PushConfirmDialog (msg, string.Empty, new CallableAction(onYesAct), null);
		dialog.setDefaultButtonText ();
	}
				
	/// <summary>
	/// Compares the current castar value plus one item's gain with the cap. Example: cap 1000,
	/// value 950, item 100 gives 1050 &gt; 1000, so USECASTARFULL; value 1000 gives
	/// CANNOTUSECASTAR; value 800 gives USECASTAR.
	/// </summary>
	public virtual int CheckCastarItem (int itemId)
	{
		int useStatus = USECASTAR;
		HashObject seed = GameMain.instance().getSeed();

		int castarPerItem = 0;
		if(null != seed["castar_items"][itemId+string.Empty])
			castarPerItem = fortress.Global.INT32(seed["castar_items"][itemId+string.Empty]);

		// A per-item gain missing from seed["castar_items"] counts as 0.
		int castarCap = (int)fortress.Global.INT64(seed["castar"]["cap"]);
		long castarValue = fortress.Global.INT64(seed["castar"]["castarValue"]);
		if(castarValue >= castarCap){
			useStatus = CANNOTUSECASTAR;
		}
		else if(castarValue + castarPerItem > castarCap){
			useStatus = USECASTARFULL;
		}
		return useStatus;
	}

	/// <summary>
	/// Uses a castar protection item through BoostCombat and stores the returned expiry as a string
	/// in seed castar.protectTime.
	/// </summary>
	public virtual void UseCastarProtectItem(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				HashObject seed;
				seed = GameMain.instance().getSeed();
				long expireTime = fortress.Global.INT64(result["expire"]);
				seed["castar"]["protectTime"].Value = "" + expireTime;

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				GameMain.instance().seedUpdate(true);
				BuffAndAlert.instance().updateBuff(8, itemId);

				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		int cityId = GameMain.instance().getCurCityId();
		UnityNet.BoostCombat(itemId, cityId, onOK);
	}

	public virtual void UseItemTroop(int itemId)
	{
		UseItemTroop(itemId, 1, null);
	}

	/// <summary>
	/// Uses cnt troop items in the current city. On success the item count drops, might is copied
	/// into the seed and the current player, and the unit's owned count is set to the server's
	/// "amount". Units go through units/Barracks and fortifications through fortifications/Walls.
	/// callback runs after the toast.
	/// </summary>
	public virtual void UseItemTroop(int itemId, int cnt, Action callback)
	{
		// Ids outside CheckID's ranges return without a request, and callback is not called.
		if (!CheckID(itemId))
		{
			return;
		}

		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				this.subtractItem(itemId, cnt);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				// Might is only copied when the reply includes it.
				if(null != result["might"])
				{
					seed["player"]["might"].Value = fortress.Global.INT64(result["might"]);
					SELSARENPlayer.CurrentPlayer.Might = fortress.Global.INT64(seed["player"]["might"]);
				}


				string errorMessage = fortress.Data.getArString("ToastMsg.UseItem");
				// troopType decides where the count goes: below 50 or above 100 is a unit (e.g. 12
				// writes "unt12"), 50–100 is a fortification (e.g. 60 writes "fort60").
				int troopType = fortress.Global.INT32(result["troopType"].Value);
				int amount = fortress.Global.INT32(result["amount"].Value);

				Array arm = null;

				UpdateSeed.instance().followCheckQuest(2);
				//general
				if (troopType < 50 || troopType > 100) {
					// Only a unit key that already exists in the seed is updated; a new unit type
					// leaves both the seed and the barracks list untouched.
					if (null != seed["units"]["city" + city]["unt" + troopType]) {
						if (null != seed["units"]["city" + city]["unt" + troopType] && !object.Equals(seed["units"]["city" + city]["unt" + troopType], string.Empty))
							seed["units"]["city" + city]["unt" + troopType] = new HashObject(amount);
						// The Barracks list entry with the same typeId gets the absolute amount,
						// not an increment.
						arm = Barracks.instance().TroopList;
						for (int i=0; i<arm.length; i++) {
							if (((Barracks.TroopInfo)arm[i]).typeId == troopType) {
								((Barracks.TroopInfo)arm[i]).owned = amount;
								break;
							}
						}
						MenuMgr.instance.sendNotification("add_troop_item", null);
					}
				}
				else {// wall
					if (null != seed["fortifications"]["city" + city]["fort" + troopType]) {
						if (null != seed["fortifications"]["city" + city]["fort" + troopType] && !object.Equals(seed["fortifications"]["city" + city]["fort" + troopType], string.Empty))
							seed["fortifications"]["city" + city]["fort" + troopType] = new HashObject(amount);
						arm = Walls.instance().GetTroopList();
						for (int i=0; i<arm.length; i++) {
							if (((Walls.TroopInfo)arm[i]).typeId == troopType) {
								((Walls.TroopInfo)arm[i]).owned = amount;
								break;
							}
						}

						MenuMgr.instance.sendNotification("WallUnitsCntUp");
					}
				}
				MenuMgr.instance.PushMessage(errorMessage);

				if (null != callback) {
					callback();
				}
			}
		};

		UnityNet.UseTroopItem(itemId, city, cnt, onOK, null);
	}
	
	/// <summary>
	/// Decides whether a chest may be opened given gear storage. It returns true when the chest is
	/// not in chestList, cannot drop gear, or storage is enough. Otherwise it opens a dialog and
	/// returns false, except that a multi-open (openCnt &gt; 1) with the gear system unlocked
	/// returns true.
	/// </summary>
	private bool HasEnoughGearStorage(int itemId, int openCnt)
	{
		InventoryInfo itemInfo = null;
		// The gear-drop flag comes from the cached chestList entry, so a chest not listed there is
		// never blocked.
		for (int i=0; i<chestList.length; i++) {
			if ((chestList[i] as InventoryInfo).id == itemId) {
				itemInfo = chestList[i] as InventoryInfo;
				break;
			}
		}

		if (null != itemInfo && itemInfo.mayDropGear && !GearManager.Instance().HasEnoughGearStorage())
		{
			ConfirmDialog cd = MenuMgr.instance.getConfirmDialog();
			cd.setLayout(600, 380);
			cd.setTitleY(60);
			cd.setContentRect(70, 140, 0, 100);
			cd.SetCancelAble(false);
			cd.setDefaultButtonText();

			// Used for the locked-gear case: it gathers type-1 conditions from the given
			// SystemCfgCondition list and fills the "Gear.GearNotUnlock" text with them.
			Action<Array> inLockCallback = delegate(Array resultDatas) {
				if (null == resultDatas)
					return;

				// Each condition pushes level then building name, so two conditions give four
				// parameters [level1, name1, level2, name2], as the format expects.
				Array msgParams = new Array();
				foreach (object data in resultDatas)
				{
					SystemCfgCondition condition = (SystemCfgCondition)data;
					int conditionType = fortress.Global.INT32(condition.type);
					if (conditionType == 1)
					{
						int buildingType = fortress.Global.INT32(condition.key);
						int buildingLevel = fortress.Global.INT32(condition.val);
						string buildingName = fortress.Data.getArString("buildingName.b" + buildingType);
						msgParams.Push(buildingLevel);
						msgParams.Push(buildingName);
					}
				}
				if (msgParams.Count != 4)
					fortress.Global.Log("Not match the Gear.GearNotUnlock paramters!!!");
				string msg = fortress.Data.getArString("Gear.GearNotUnlock", new object[]{ msgParams[0], msgParams[1], msgParams[2], msgParams[3] });
				cd.setButtonText(fortress.Data.getArString("Gear.GearNotUnlockButton"), fortress.Data.getArString("Common.Cancel"));

				Action yesAct = delegate() {
					MenuMgr.instance.PopMenu(string.Empty);
					ShowChestDetailGearFull(itemId);
				};

				// Closing the dialog shows the chest detail after a 0.1-second coroutine delay
				// instead of at once.
				Func<Coroutine> closeAct = delegate() {
					return fortress.CoHelper.Instance.StartCo(DelayShowChestDetailGearFull(itemId));
				};

				MenuMgr.getInstance().PushConfirmDialog(msg, string.Empty, new CallableAction(yesAct), new CallableAction(yesAct), new DelegateCallable(closeAct));
			};

			if (ServiceLocator.GetGearSysController().CheckIsGearSysUnlocked(null, new DelegateCallable(inLockCallback)))
			{
				// A single open shows the "storage full" dialog, whose button opens building type
				// 15 or shows an error when the city has none.
				if (openCnt == 1)
				{
					cd.setButtonText(fortress.Data.getArString("Gear.StorageFullButton"), fortress.Data.getArString("Common.Cancel"));
					Action onOK = delegate() 
					{
						MenuMgr.instance.PopMenu(string.Empty);

						int position = Building.instance().getPositionForType(15);
						if (position == -1)
						{
							ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("MainChrome.researchWarning"));
							return;
						}
						Building.instance().openStandardBuilding(15, position);
					};

					MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Gear.StorageFull"), string.Empty, new CallableAction(onOK), null);
				}
				else if (openCnt > 1)
				{
					return true;
				}
			}
			// Reached after a dialog has been shown, or when openCnt is 0 or less.
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Opens the chest detail menu in its error state (Error 1) with empty sub-item and gear lists.
	/// </summary>
	private void ShowChestDetailGearFull(int itemId)
	{
		HashObject extra = new HashObject(new Hashtable{
			{"ID", itemId},
			{"Category", MyItems.Category.MystryChest},
			{"inShop", false},
			{"subItems", new HashObject()},
			{"gearDrop", new HashObject()},
			{"batchCount", 0},
			{"Error", 1}
			
		});	

		MenuMgr.instance.PushMenu("ChestDetail", extra, "trans_pop");
	}

	private IEnumerator DelayShowChestDetailGearFull(int itemId)
	{
		yield return new WaitForSeconds(0.1f);
		ShowChestDetailGearFull(itemId);
	}

	/// <summary>
	/// Returns false and shows the "skill scroll max" dialog when the owned count has reached the
	/// per-item upper limit from knightSkillInfo; returns true when there is no config or the count
	/// is below it.
	/// </summary>
	private bool HasEnoughSkillStorage(int itemId)
	{
		if (seed["knightSkillInfo"] != null && seed["knightSkillInfo"]["config"] != null && seed["knightSkillInfo"]["config"]["upper"] != null)
		{
			int itemCnt = (null == seed["items"]["i"+itemId] ? 0 : fortress.Global.INT32(seed["items"]["i"+itemId]));
			// The limit table is keyed by the plain id string; a missing key is read through INT32
			// like other seed values.
			int maxCnt = fortress.Global.INT32(seed["knightSkillInfo"]["config"]["upper"][itemId.ToString()]);
			
			if (itemCnt >= maxCnt)
			{
				ConfirmDialog cd = MenuMgr.instance.getConfirmDialog();
				cd.setLayout(600, 380);
				cd.setTitleY(60);
				cd.setContentRect(70, 140, 0, 100);
				cd.SetCancelAble(false);
				cd.setDefaultButtonText();
				MenuMgr.instance.PushConfirmDialog(fortress.Data.getArString("KSkill.SkillScrollMax"), string.Empty, null, null);
				
				return false;
			}
		}
		return true;
	}


	/// <summary>
	/// True when itemID is one of the keys of knightSkillInfo.config.upper in GameMain's current
	/// seed.
	/// </summary>
	private bool IsSkillUpgradeItem(int itemID)
	{
		HashObject seed = GameMain.instance().getSeed();
		if (seed["knightSkillInfo"] != null && seed["knightSkillInfo"]["config"] != null && seed["knightSkillInfo"]["config"]["upper"] != null)
		{
			HashObject upConfig = seed["knightSkillInfo"]["config"]["upper"];


			Array skillItemIDs = upConfig.Keys;
			for(int i = 0; i < skillItemIDs.Count; ++i)
			{
				if (itemID == fortress.Global.INT32(skillItemIDs[i]))
				{
					return true;
				}
			}
		}

		return false;
	}

	public virtual void UseItemChest(int itemId)
	{
		UseItemChest(itemId, true);
	}

	/// <summary>
	/// Opens one chest. After the gear-storage check it asks the server with a second argument of
	/// 0. On success it removes the chest, adds the gained items, patches the seed, adds any gear
	/// drop and notifies "item_use_chest". The chest detail menu is shown only when there is no FTE
	/// manager or its run has finished.
	/// </summary>
	public virtual void UseItemChest(int itemId, bool floatMsg)
	{
		if (!HasEnoughGearStorage(itemId, 1))
		{
			return;
		}

		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				this.subtractItem(itemId);

				this.useChestGain(result["items"], itemId, floatMsg);
				
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				if ( null != result["gearDrop"] )
				{
					this.priv_addGearItem(result["gearDrop"]);
				}

				int chestCategory = MyItems.GetItemCategory(itemId);
				MenuMgr.instance.sendNotification("item_use_chest",itemId);

				if (null == ServiceLocator.GetFteMgr() || ServiceLocator.GetFteMgr().isFinished)
				{
					
					HashObject extra = new HashObject(new Hashtable{
						{"ID", itemId},
						{"Category", MyItems.Category.MystryChest},
						{"inShop", (false)},
						{"subItems", result["items"]},
						{"showOpenedNum", true},
						{"gearDrop", result["gearDrop"]}
					});	
					MenuMgr.instance.PushMenu("ChestDetail", extra, "trans_pop");
				}
			}
		};
		
		// Error 4287 shows a confirmation; Yes repeats the call with 1 in place of 0 and no error
		// handler. Any other code shows its "Error.err_<code>" text.
		Action<string, string> onError = delegate(string msg, string errorCode)  {
			if ("4287" == errorCode)
			{
				ConfirmDialog cd = MenuMgr.getInstance().getConfirmDialog();
				cd.setLayout(600, 380);
				cd.setTitleY(60);
				cd.setContentRect(70, 140, 0, 100);
				cd.SetCancelAble(false);
				cd.setDefaultButtonText();

				Action onYesClick = delegate()
				{
					MenuMgr.getInstance().PopMenu(string.Empty);
					UnityNet.UseItemChest(itemId, 1, onOK, null);
				};
				MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("KSkill.SkillScrollMax"), string.Empty, new CallableAction(onYesClick), null);
			}
			else
			{
				string errorMessage = fortress.Data.getArString("Error.err_" + errorCode);
				ErrorMgr.instance().PushError(string.Empty, errorMessage);
			}
		};
		
		UnityNet.UseItemChest(itemId, 0, onOK, onError);
	}

	/// <summary>
	/// Opens several chests of one id. An amount of 1 uses the single-open path with the toast off.
	/// Otherwise the storage check runs with the full amount, and the reply's batchCount, not
	/// amount, is what gets subtracted.
	/// </summary>
	public virtual void BulkUseItemChest(int itemId, bool floatMsg, int amount)
	{
		if (amount == 1)
		{
			// open one chest currently
			UseItemChest(itemId, false);
		}
		else
		{
			if (!HasEnoughGearStorage(itemId, amount))
			{
				return;
			}

			// open multi
			Action<HashObject> onOK = delegate(HashObject result) {
				if ((bool)result["ok"] == true) {

					// get effective count
					int batchCount = fortress.Global.INT32(result["batchCount"]);
					
					int nMsg = 0;

					// The server may open fewer chests than asked. Example: amount 10 and
					// batchCount 7 removes 7 chests and passes msg_code to the detail menu as its
					// Error value; with all 10 opened, Error stays 0.
					if ( batchCount < amount )
					{
						 nMsg = fortress.Global.INT32(result["msg_code"]);
					}
					this.subtractItem(itemId, batchCount);
					this.useChestGain(result["items"], itemId, floatMsg);
					if ( null != result["gearDrop"] )
					{
						this.priv_addGearItem(result["gearDrop"]);
					}
					int chestCategory = MyItems.GetItemCategory(itemId);
					
					HashObject extra = new HashObject(new Hashtable{
						{"ID", itemId},
						{"Category", MyItems.Category.MystryChest},
						{"inShop", (false)},
						{"subItems", result["items"]},
						{"gearDrop", result["gearDrop"]},	// equip gear gains in single chest used
						{"batchCount", result["batchCount"]},	// count while batch use chests
						{"showOpenedNum", true},
						{"Error", nMsg}
					});	
					MenuMgr.instance.PushMenu("ChestDetail", extra, "trans_pop");
				}
			};

			UnityNet.BulkUseItemChest(itemId, amount, 0 , onOK, null);
		}

	}
	
	/// <summary>
	/// Turns each value of a gear-drop table into an Arm, marks it new and adds it to the gear
	/// weaponry. Non-HashObject values and entries that fail IsParseValid are skipped.
	/// </summary>
	private bool priv_addGearItem(
		HashObject			armsSeed
		)
	{
		if (null == armsSeed)
			return false;
		
		// Values are taken without their keys, so the order of the arms follows GetObjectValues.
		Array armEntries = (object[])fortress.Global.GetObjectValues(armsSeed);
		if (armEntries.length == 0)
			return false;
		
		HashObject armIt = null;
		
		GearManager gm = GearManager.Instance();
		Weaponry wp = gm.GearWeaponry;
		
		for (int i = 0; i < armEntries.length; ++i)
		{
			armIt = armEntries[i] as HashObject;
			if (null == armIt)
			{
				continue;
			}
			
			Arm arm = new Arm();
			((IParser)arm).Parse(armIt);
			arm.IsNew = true;
			if (!((IParser)arm).IsParseValid())
			{
				continue;
			}
			wp.AddArm(arm);
		}
		
		return false;
	}


	/// <summary>
	/// Uses a population item in the current city; the seed update is applied before the item is
	/// removed.
	/// </summary>
	public virtual void Fertilize(int itemId)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				this.subtractItem(itemId);

				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		UnityNet.FertilizePeople(itemId, city, onOK);
	}

	/// <summary>
	/// Item 355 only: sends the request for the current city and removes one 355 on success.
	/// </summary>
	public virtual void Hypnotize()
	{
		Hashtable parameters = new Hashtable(){
			{"cid", GameMain.instance().getCurCityId()}
		};
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				if (null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				this.subtractItem(355);

				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		UnityNet.Hypnotize(city, onOK);
	}

	/// <summary>
	/// Uses a peace dove. On success the truce expiry from the reply is stored and warStatus is set
	/// to 3 in the seed before the item is removed and the buff display is updated.
	/// </summary>
	public virtual void UsePeaceDove(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if((bool)result["ok"] == true )
			{
				seed["player"]["truceExpireUnixTime"].Value = fortress.Global.INT64(result["truceExpireUnixTime"].Value);
				seed["player"]["warStatus"].Value = 3;

				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}

				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
				BuffAndAlert.instance().updateBuff(1, itemId);
			}

		};
		UnityNet.UsePeaceDove(itemId,onOK);
	}

	/// <summary>
	/// Only opens the province selection menu; the actual move happens in useTeleportProvinceDo.
	/// </summary>
	public virtual void UseTeleportProvince(int itemId)
	{
		MenuMgr.instance.PushMenu("TeleportProvince", null , "trans_pop");
	}

	/// <summary>
	/// Moves the current city to a random spot in province pId. The seed city entry whose field
	/// fortress.Global.ap + 0 equals the city id gets x and y at ap + 2 and ap + 3 and pId at ap +
	/// 4. The City object and the map view follow, and MyCitiesController is re-initialised from
	/// the seed.
	/// </summary>
	public virtual void useTeleportProvinceDo(int itemId, int pId)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				this.subtractItem(itemId);
				
				Array cityKeys = _Global.GetObjectKeys(seed["cities"]);

				for (int i = 0; i < cityKeys.length; ++i)
				{
					string cityKey = cityKeys[i] as string;
					// Only the first matching city entry is changed, and the loop stops there.
					if (fortress.Global.INT32(seed["cities"][cityKey][fortress.Global.ap + 0]) == city)
					{
						seed["cities"][cityKey][fortress.Global.ap + 2].Value = result["x"].Value;
						seed["cities"][cityKey][fortress.Global.ap + 3].Value = result["y"].Value;
						seed["cities"][cityKey][fortress.Global.ap + 4].Value = pId + string.Empty;
						City mcCity;
						mcCity = CityQueue.instance().GetCity(city);
						mcCity.x = fortress.Global.INT32(result["x"]);
						mcCity.y = fortress.Global.INT32(result["y"]);
						
						string sMsg = fortress.Data.getArString("ToastMsg.TeleportSuccess") + " (" + result["x"].Value + "," + result["y"].Value + ")";
						MenuMgr.instance.PushMessage(sMsg);
						MenuMgr.instance.SwitchMenu("MainChrom");
						GameMain.instance().moveCityTo(fortress.Global.INT32(result["x"]), fortress.Global.INT32(result["y"]));
						break;
					}
				}
				
				MyCitiesController.Init(seed);
			}
		};
		UnityNet.RadomRelocate(itemId, city, pId, onOK);
	}

	/// <summary>
	/// Opens the coordinate picker only for items 910 and 912; any other id does nothing.
	/// </summary>
	public virtual void UseTeleport(int itemId)
	{
		if(itemId == 912 || itemId==910)
		{
			MenuMgr.instance.PushMenu("TeleportLocation",itemId,"trans_pop");	
		}
	}

	/// <summary>
	/// Moves the current city to the picked coordinates. The server's x and y, not the requested
	/// ones, are written to the seed city entry and the City object, then the view switches to the
	/// main chrome and centres on the new spot.
	/// </summary>
	public virtual void useTeleportDo(int itemId, int xcoord, int ycoord)
	{
		int city = GameMain.instance().getCurCityId();
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				this.subtractItem(itemId);
				Array cityKeys = _Global.GetObjectKeys(seed["cities"]);
				
				for(int i = 0; i < cityKeys.length; ++i)
				{
					string cityKey = cityKeys[i] as string;
					if (fortress.Global.INT32(seed["cities"][cityKey][fortress.Global.ap + 0]) == city)
					{
						seed["cities"][cityKey][fortress.Global.ap + 2].Value = result["x"].Value;
						seed["cities"][cityKey][fortress.Global.ap + 3].Value = result["y"].Value;
						City mcCity = CityQueue.instance().GetCity(city);
						mcCity.x = fortress.Global.INT32(result["x"]);
						mcCity.y = fortress.Global.INT32(result["y"]);
						MenuMgr.instance.SwitchMenu("MainChrom");
						string sMsg = fortress.Data.getArString("ToastMsg.TeleportSuccess") + " (" + result["x"].Value + "," + result["y"].Value + ")";
						MenuMgr.instance.PushMessage( sMsg );
						GameMain.instance().moveCityTo(fortress.Global.INT32(result["x"]), fortress.Global.INT32(result["y"]));
						break;
					}
				}
				
				MyCitiesController.Init(seed);
			}
		};
		Action<HashObject> onError = delegate(HashObject result) {
			string msg = null;
			if (result["msg"] != null) {
				msg = result["msg"].Value as string;
			} else if (result["feedback"] != null) {
				msg = result["feedback"].Value as string;
			}
			
			ErrorMgr.instance().PushError(null,msg);
		};

		UnityNet.Relocate(itemId, city, xcoord, ycoord, onOK, null);
	}

	/// <summary>
	/// Opens player info on tab 0; the rename itself is done later through changeNameDo.
	/// </summary>
	public virtual void ChangeName()
	{
		MenuMgr.instance.PushMenu("PlayerInfo");
		PlayerInfo menu = MenuMgr.instance.GetMenu("PlayerInfo") as PlayerInfo;
		menu.titleTab.SelectTab(0);
	}

	/// <summary>
	/// Opens player info on tab 1 for the city rename.
	/// </summary>
	public virtual void RenameCity()
	{
		MenuMgr.instance.PushMenu("PlayerInfo");
		PlayerInfo menu = MenuMgr.instance.GetMenu("PlayerInfo") as PlayerInfo;
		menu.titleTab.SelectTab(1);
	}

	/// <summary>
	/// Renames a city with item 923. The name must be non-empty and within the locale length
	/// limits, and it must differ from the city's current name. Otherwise an error is shown, or for
	/// an unchanged name the method just returns. On success the seed, the City object, the map
	/// cache and bookmarks take the new name.
	/// </summary>
	public virtual void setNewCityName(string newName, int cityId)
	{
		int itemId = 923;
		string name = newName;
		int city = cityId;

		// In the Unity editor the typed name is replaced by "City" plus the unix time.
		if(UnityEngine.Application.platform == RuntimePlatform.OSXEditor ||
			UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
		{
			name = "City" + GameMain.unixtime();
		}
		
		if(string.IsNullOrEmpty(name) || name.Length < LocaleHelper.GetMinNameLimit() || name.Length > LocaleHelper.GetMaxNameLimit()){
			ErrorMgr.instance().PushError("" , fortress.Data.getArString("Error.NameNotAllowed"));
			return;
		}
		
		HashObject city_info = GameMain.instance().GetCityInfo(city);
		string cityname = city_info[fortress.Global.ap + 1].Value as string;
		
		if (name == cityname)
		{
			return;
		}
		
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true)
			{
				this.subtractItem(itemId);
				
				Array cityKeys = _Global.GetObjectKeys(seed["cities"]);
				for ( int i = 0;i<cityKeys.length;i++){
					string cityKey = cityKeys[i] as string;
					if (fortress.Global.INT32(seed["cities"][cityKey][fortress.Global.ap + 0]) == city){
						seed["cities"][cityKey][fortress.Global.ap + 1].Value = name;
						City mcCity = CityQueue.instance().GetCity(city);
						mcCity.cityName = name;
						break;
					}
				}
				// The map cache is updated at the coordinates of the current city's seed entry.
				HashObject city_info1 = GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId());
				int px = fortress.Global.INT32(city_info1[fortress.Global.ap + 2]);
				int py = fortress.Global.INT32(city_info1[fortress.Global.ap + 3]);
				
				MapMemCache.instance().onCityNameChanged(px,py,name);
				Bookmark.instance().changeCityName();

				MenuMgr.instance.sendNotification("RenameCity");
			}
		};
		// Failure still sends "RenameCity" so listening menus refresh; a network error uses the
		// generic network text.
		Action<string, string> onError = delegate(string errorMsg, string errorCode) {
			Datas gd = Datas.instance();
			string err = errorCode == fortress.SELSARENNet.NET_ERROR ? fortress.Data.getArString ("Error.Network_error") : UnityNet.localError (errorCode, errorMsg);
			ErrorMgr.instance().PushError(string.Empty, err);
			MenuMgr.instance.sendNotification("RenameCity");
		};

		UnityNet.RnameCity(itemId, city, name, onOK, onError);
	}
	
	/// <summary>
	/// Empty body; nothing happens when it is called.
	/// </summary>
	public virtual void changeCityNameBuyAndDo(){
	}
	
	/// <summary>
	/// Uses item 942: on success one 942 is removed and the seed count of item 941 is set to its
	/// current count plus 5. Only the seed entry changes here, not the cached InventoryInfo.
	/// </summary>
	public virtual void UnpackFountainPack()
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true )
			{
				this.subtractItem(942);
				this.seed["items"]["i941"] = new HashObject((int)(countForItem(941)+5));
			}
		};
		UnityNet.UseItemChest(942, 0, onOK, null);
	}
	
	/// <summary>
	/// Uses a map item via UnityNet.UseSRMap and removes it on success.
	/// </summary>
	public virtual void UseSRMap(int itemId)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if ((bool)result["ok"] == true) {
				this.subtractItem(itemId);
				if ( null != result["updateSeed"] )
				{
					UpdateSeed.instance().update_seed(result["updateSeed"]);
				}
				string useItemMsg = fortress.Data.getArString("ToastMsg.UseItem");
				MenuMgr.instance.PushMessage(useItemMsg);
			}
		};
		UnityNet.UseSRMap(itemId, onOK);
	}

	/// <summary>
	/// Validates the new player name, then asks the shop to buy item 922 with changeNameDo as its
	/// follow-up. It returns false in every case, including the purchase path.
	/// </summary>
	public virtual bool changeNameBuyAndDo(string newName)
	{
		string name = newName;
		
		if(UnityEngine.Application.platform == RuntimePlatform.OSXEditor ||
			UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
		{
			name = "City" + GameMain.unixtime();
		}
		
		if(string.IsNullOrEmpty(name) || name.Length < LocaleHelper.GetMinNameLimit() || name.Length > LocaleHelper.GetMaxNameLimit()){
			ErrorMgr.instance().PushError("" , fortress.Data.getArString("Error.NameNotAllowed"));
			return false;
		}
		
		Func<bool> func = delegate() {
			return changeNameDo(name);
		};
		Shop.instance.swiftBuy(922, new DelegateCallable(func));
		
		return false;
	}
	
	/// <summary>
	/// Changes the player name with item 922 in the current city. An invalid length gives err_51,
	/// and a name equal to the stored one gives err_50 plus a "ChangeName" notification. On success
	/// the seed, the current player, quests and the map cache take the new name. Returns false in
	/// all cases.
	/// </summary>
	public virtual bool changeNameDo(string newName)
	{
		int itemId = 922;
		string name = newName;
		int city = GameMain.instance().getCurCityId();
		
		// In the editor the typed name is replaced by "User" plus the unix time.
		if(UnityEngine.Application.platform == RuntimePlatform.OSXEditor ||
			UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
		{
			name = "User" + GameMain.unixtime();
		}
		
		if(string.IsNullOrEmpty(name) || name.Length < LocaleHelper.GetMinNameLimit() || name.Length > LocaleHelper.GetMaxNameLimit()){
			ErrorMgr.instance().PushError("" , fortress.Data.getArString("Error.err_51"));
			return false;
		}

		if (object.Equals(name, seed["players"]["u"+Datas.instance().tvuid()]["n"].Value)) {
			ErrorMgr.instance().PushError("" , fortress.Data.getArString("Error.err_50"));	
			MenuMgr.instance.sendNotification("ChangeName");
			return false;
		}

		Action<HashObject> onOK = delegate(HashObject result) {
			bool isOpenChat = true;

			if( (bool)result["ok"] == true)
			{
				MyItems.instance().subtractItem(itemId);
				seed["players"]["u"+Datas.instance().tvuid()]["n"].Value = name;
				SELSARENPlayer.CurrentPlayer.Name = name;
				Quests.instance().checkForElse();
				MapMemCache.instance ().onUserNameChanged ((UInt32)Datas.instance ().tvuid (),name);

				MenuMgr.instance.sendNotification("ChangeName");
				MenuMgr.instance.PushMessage( fortress.Data.getArString("ToastMsg.ChangeNameSuccess") );

				// The chat socket is renamed only when chat sockets are enabled and the socket
				// reports m_bInitOK equal to true.
				if(fortress.Data.bChatSocket)
				{
					if(SocketConnect.getInstance() != null && SocketConnect.getInstance().m_bInitOK == isOpenChat)
					{
						GameMain.instance().InitUserInfo();
						SocketConnect.getInstance().RenameUser(name);
						SocketConnect.getInstance().SendRenameMessage();
					}
				}
			}
		};
		Action<string, string> onError = delegate(string errorMsg, string errorCode) {
			Datas gd = Datas.instance();
			string err = errorCode == fortress.SELSARENNet.NET_ERROR ? fortress.Data.getArString ("Error.Network_error") : UnityNet.localError (errorCode, errorMsg);
			ErrorMgr.instance().PushError(string.Empty, err);
			MenuMgr.instance.sendNotification("ChangeName");
		};
		UnityNet.ChangeName(itemId, city, name, onOK, onError);
		return false;
	}

	/// <summary>
	/// Removes one of an item and returns the new count. When the count is already 0 it returns 0
	/// and changes nothing. Otherwise the seed count and the cached InventoryInfo quant are set,
	/// and the entry is dropped from its list at 0. Example: count 1 becomes 0 and the entry is
	/// removed; count 0 returns 0 with no notification.
	/// </summary>
	public virtual int subtractItem(int itemId)
	{
		int itemCount = (int)(countForItem(itemId) - 1);
		if (itemCount < 0)
			return 0;

		int itemIdCategory = GetItemCategory(itemId);
		Array categoryItems = GetListReference(itemIdCategory);
		// The seed entry is written before the list search, so the seed is updated even when the
		// item has no cached entry.
		seed["items"]["i"+itemId].Value = itemCount;

		for(int i = 0; i < categoryItems.length; i++)
		{
			if((categoryItems[i] as InventoryInfo).id == itemId)
			{
				(categoryItems[i] as InventoryInfo).quant = itemCount;
				if (itemCount == 0)
					categoryItems.RemoveAt(i);
				break;
			}
		}

		MenuMgr.instance.sendNotification("UpdateItem");
		return itemCount;
	}

	/// <summary>
	/// Removes count of an item, clamped at 0, e.g. owning 3 and removing 5 leaves 0 and drops the
	/// list entry. Unlike the single form it returns nothing and always notifies "UpdateItem".
	/// </summary>
	public virtual void subtractItem(int itemId, int count)
	{
		int itemCount = (int)(countForItem(itemId) - count);
		if (itemCount < 0)
			itemCount = 0;

		int itemIdCategory = GetItemCategory(itemId);
		Array categoryItems = GetListReference(itemIdCategory);
		seed["items"]["i"+itemId].Value = itemCount;
		
		for(int i = 0; i < categoryItems.length; i++)
		{
			if((categoryItems[i] as InventoryInfo).id == itemId)
			{
				(categoryItems[i] as InventoryInfo).quant = itemCount;
				if (itemCount == 0)
					categoryItems.RemoveAt(i);
				break;
			}
		}

		MenuMgr.instance.sendNotification("UpdateItem");
	}

	/// <summary>
	/// Sets an absolute count, clamped at 0. The seed and the cached quant follow, and the list
	/// entry is removed at 0.
	/// </summary>
	public virtual void updateMyItemCount(int itemId, int newCount)
	{
		if (newCount < 0)
			newCount = 0;

		int itemIdCategory = GetItemCategory(itemId);
		Array categoryItems = GetListReference(itemIdCategory);
		seed["items"]["i"+itemId].Value = newCount;
		
		for(int i = 0; i < categoryItems.length; i++)
		{
			if((categoryItems[i] as InventoryInfo).id == itemId)
			{
				(categoryItems[i] as InventoryInfo).quant = newCount;
				if (newCount == 0)
					categoryItems.RemoveAt(i);
				break;
			}
		}
		
		MenuMgr.instance.sendNotification("UpdateItem");
	}

	/// <summary>
	/// Adds one of an item. The items_order timestamp is refreshed when that table exists. A
	/// positive count is incremented and mirrored into the cached entry. A missing or zero entry
	/// instead creates a seed count of 1 and a new InventoryInfo at the end of its category list.
	/// </summary>
	public virtual void AddItem(int itemId)
	{
		int itemCount = 0;
		int itemIdCategory = GetItemCategory(itemId);
		Array categoryItems = GetListReference(itemIdCategory);

		// The else pairs with the inner null check: an existing order entry is overwritten, a
		// missing one is created, and nothing happens without an items_order table.
		if (null != seed["items_order"])
			if (null != seed["items_order"]["i"+itemId])
				seed["items_order"]["i"+itemId].Value = "" + GameMain.unixtime();
			else
				seed["items_order"]["i"+itemId] = new HashObject("" + GameMain.unixtime());

		// ToBool makes a stored 0 count false, so an item at 0 is handled as new and gets a fresh
		// list entry.
		if (null != seed["items"]["i"+itemId] && Boo.Lang.Runtime.RuntimeServices.ToBool(seed["items"]["i"+itemId].Value)) {
			seed["items"]["i"+itemId].Value = fortress.Global.INT32(seed["items"]["i"+itemId]) + 1;
			itemCount = (int)seed["items"]["i"+itemId].Value;
		}
		else {
			seed["items"]["i"+itemId] = new HashObject(1);

			InventoryInfo info = new InventoryInfo();

			info.id = itemId;
			info.category = itemIdCategory;
			info.quant = 1;
			if (seed["items_castar_sell"]!=null && seed["items_castar_sell"]["i"+itemId]!=null) {
				info.castarValue = fortress.Global.INT32(seed["items_castar_sell"]["i"+itemId]);
			}
			else if (seed["items_gold_sell"]!=null && seed["items_gold_sell"]["i"+itemId]!=null) {
				info.goldValue = fortress.Global.INT32(seed["items_gold_sell"]["i"+itemId]);
			}
			info.order = (int)GameMain.unixtime();
			// Here only Speed items are kept out of useInList; InitItemList also excludes Piece
			// items.
			info.useInList = (ItemIds.IsUseable(itemId) && info.category != Category.Speed);

			// Only mystery chests get a gear-drop flag from their chest data; other new items keep
			// the default.
			if (MystryChestControl.Instance.IsMystryChest(itemId)) {
				InventoryItemData data = MystryChestControl.Instance.GetMystryChestData(itemId);
				if ((null != data) && (1 == data.dropGear)) {
					info.mayDropGear = true;
				} else {
					info.mayDropGear = false;
				}
			}

			categoryItems.Push(info);
			MenuMgr.instance.sendNotification("UpdateItem");
			return;
		}
		// The existing-item path only notifies when a matching list entry is found.
		for (int i = 0; i < categoryItems.length; i++)
		{
			if ((categoryItems[i] as InventoryInfo).id == itemId)
			{
				(categoryItems[i] as InventoryInfo).quant = itemCount;
				(categoryItems[i] as InventoryInfo).order = (int)GameMain.unixtime();
				MenuMgr.instance.sendNotification("UpdateItem");
				break;
			}
		}
	}

	/// <summary>
	/// Same as AddItem(int) but adds quant at once. Example: owning 2 and adding 3 writes 5 to both
	/// the seed and the cached quant; a new item starts at quant.
	/// </summary>
	public virtual void AddItem(int itemId, int quant)
	{
		int itemCount = 0;
		int itemIdCategory = GetItemCategory(itemId);
		Array categoryItems = GetListReference(itemIdCategory);

		if (null != seed["items_order"])
			if (null != seed["items_order"]["i"+itemId])
				seed["items_order"]["i"+itemId].Value = "" + GameMain.unixtime();
			else
				seed["items_order"]["i"+itemId] = new HashObject("" + GameMain.unixtime());
		
		if (null != seed["items"]["i"+itemId] && Boo.Lang.Runtime.RuntimeServices.ToBool(seed["items"]["i"+itemId].Value)) {
			seed["items"]["i"+itemId].Value = fortress.Global.INT32(seed["items"]["i"+itemId]) + quant;
			itemCount = (int)seed["items"]["i"+itemId].Value;
		}
		else {
			seed["items"]["i"+itemId] = new HashObject(quant);
			
			InventoryInfo info = new InventoryInfo();
			
			info.id = itemId;
			info.category = itemIdCategory;
			info.quant = quant;
			if (seed["items_castar_sell"]!=null && seed["items_castar_sell"]["i"+itemId]!=null) {
				info.castarValue = fortress.Global.INT32(seed["items_castar_sell"]["i"+itemId]);
			}
			else if (seed["items_gold_sell"]!=null && seed["items_gold_sell"]["i"+itemId]!=null) {
				info.goldValue = fortress.Global.INT32(seed["items_gold_sell"]["i"+itemId]);
			}
			info.order = (int)GameMain.unixtime();
			info.useInList = (ItemIds.IsUseable(itemId) && info.category != Category.Speed);

			if (MystryChestControl.Instance.IsMystryChest(itemId)) {
				InventoryItemData data = MystryChestControl.Instance.GetMystryChestData(itemId);
				if ((null != data) && (1 == data.dropGear)) {
					info.mayDropGear = true;
				} else {
					info.mayDropGear = false;
				}
			}
			
			categoryItems.Push(info);
			MenuMgr.instance.sendNotification("UpdateItem");
			return;
		}
		for (int i = 0; i < categoryItems.length; i++)
		{
			if ((categoryItems[i] as InventoryInfo).id == itemId)
			{
				(categoryItems[i] as InventoryInfo).quant = itemCount;
				(categoryItems[i] as InventoryInfo).order = (int)GameMain.unixtime();
				MenuMgr.instance.sendNotification("UpdateItem");
				break;
			}
		}
	}

	/// <summary>
	/// Reads the stored count as long, with a missing key giving 0; itemId is concatenated as
	/// "i"+itemId, so an int or a numeric string both work.
	/// </summary>
	public virtual long countForItem(object itemId)
	{
		return (null == seed["items"]["i"+itemId] ? 0 : fortress.Global.INT64(seed["items"]["i"+itemId]));
	}

	/// <summary>
	/// Fetches the inventory from the server, copies each returned key into seed["items"] and sets
	/// Shop.FocusTab. The category lists are not rebuilt by this method; InitItemList does that.
	/// callback runs only on an ok reply.
	/// </summary>
	public virtual void getInventoryData(Action callback)
	{
		Action<HashObject> onOK = delegate(HashObject result) {
			if( (bool)result["ok"] == true )
			{
				Shop.FocusTab = fortress.Global.INT32(result["data"]["focusTab"]);
				Array keys = _Global.GetObjectKeys(result["data"]["inventory"]);
				for (int i = 0; i < keys.length; i++ )
				{
					seed["items"][keys[i] as string] = result["data"]["inventory"][keys[i] as string];
				}
				if (null != callback)
					callback();
			}
		};
		UnityNet.GetInventoryList(onOK, null, false);
	}

	/// <summary>
	/// True for the three chest categories, the ones whose items have a detail view.
	/// </summary>
	public static bool IsCategoryHaveDetail( int Category )
	{
		return (Category == MyItems.Category.MystryChest) || (Category == MyItems.Category.LevelChest) || (Category == MyItems.Category.Chest);
	}

	/// <summary>
	/// A category of 0 or below means unknown and is looked up from the id first.
	/// </summary>
	public static bool IsItemHaveDetail( int Category, int ID )
	{
		if( Category <= 0 )
			Category = GetItemCategory( ID );
		
		return (Category == MyItems.Category.MystryChest) || (Category == MyItems.Category.LevelChest) || (Category == MyItems.Category.Chest);
	}

	public static bool IsItemHaveDetail( int ID )
	{
		return IsItemHaveDetail( -1, ID );
	}

	/// <summary>
	/// Category lookup is delegated to ShopData, so every category test in this class depends on
	/// its table.
	/// </summary>
	public static int GetItemCategory(int itemId)
	{
		return fortress.ShopData.GetItemCategory(itemId);
	}

	public static string GetItemTileName(int itemId)
	{
		return fortress.ShopData.GetItemTileName(itemId);
	}

	/// <summary>
	/// Mystery chests take their icon from chest data; every other item uses the configured tile
	/// for "i&lt;id&gt;".
	/// </summary>
	public static string LoadItemIconNameFromSetting(int itemId)
	{
		string tileName = string.Empty;
		if (MystryChestControl.Instance.IsMystryChest(itemId)) {
			tileName = MystryChestControl.Instance.GetChestImage(itemId);
		} else {
			tileName = TextureConfig.instance().LoadTileNameFromSetting("i" + itemId, TextureType.ITEM);
		}
		return tileName;
	}

	/// <summary>
	/// Linear search of the category's list; returns null for an empty list or an id not found.
	/// </summary>
	public virtual InventoryInfo GetInventoryInfo(int id, int category)
	{
		Array categoryItems = GetListReference(category);
		if(null == categoryItems || categoryItems.Count == 0)
			return null;
		
		for(int i = 0; i < categoryItems.Count; ++i)
		{
			InventoryInfo info = categoryItems[i] as InventoryInfo;
			if(info.id == id)
			{
				return info;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Adds count of an item and tags its cached entry with fteId. The category used for the lookup
	/// comes from the chest checks or the item list's "category" field, so the tag is only set when
	/// that matches the list AddItem used.
	/// </summary>
	public virtual void AddFteFakeItem(int itemId, int count, int fteId)
	{
		AddItem(itemId, count);
		HashObject itemObj = Datas.instance().itemlist()["i" + itemId];
		int itemCategory = 0;
		if (MystryChestControl.Instance.IsMystryChest(itemId)) {
			itemCategory = Category.MystryChest;
		} else if (MystryChestControl.Instance.IsLevelChest(itemId)) {
			itemCategory = Category.LevelChest;
		} else {
			itemCategory = fortress.Global.INT32(itemObj["category"]);
		}
		
		InventoryInfo info = GetInventoryInfo(itemId, itemCategory);
		if (null != info)
			info.belongFteId = fteId;
	}

	/// <summary>
	/// Adds one of an item, then overrides the gear-drop flag on its cached entry; the category is
	/// found the same way as in AddFteFakeItem.
	/// </summary>
	public virtual void AddItemDropGear(int itemId, bool mayDropGear)
	{
		AddItem(itemId);
		HashObject itemObj = Datas.instance().itemlist()["i" + itemId];
		int itemCategory = 0;
		if (MystryChestControl.Instance.IsMystryChest(itemId)) {
			itemCategory = Category.MystryChest;
		} else if (MystryChestControl.Instance.IsLevelChest(itemId)) {
			itemCategory = Category.LevelChest;
		} else {
			itemCategory = fortress.Global.INT32(itemObj["category"]);
		}
		
		InventoryInfo info = null;
		Array categoryItems = GetListReference(itemCategory);
		for(int i = 0; i < categoryItems.length; i++)
		{
			if((categoryItems[i] as InventoryInfo).id == itemId)
			{
				info = categoryItems[i] as InventoryInfo;
				info.mayDropGear = mayDropGear;
				break;
			}
		}
	}

	/// <summary>
	/// Builds the icon colours and texture names for a jewel. GetJewelIconValue gives the type and
	/// craft flag, which pick a scheme from the JewelIconSchemeList prefab loaded through Resources
	/// on every call.
	/// </summary>
	public static ColorStruct GetJewelColor(int itemId)
	{
		fortress.Models.Jewel.JewelData jewelData = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData(itemId);

		// get relative id
		int type = 0;
		int isCraft = 0;
		fortress.Views.Jewel.JewelCommonLogic.GetJewelIconValue(itemId, out type, out isCraft);

		// get scheme
		GameObject prefab = Resources.Load("Prefabs/NGUI/Jewel/JewelIconSchemeList") as GameObject;
		fortress.Views.Jewel.JewelIconSchemeList schemeList = prefab.GetComponent("JewelIconSchemeList") as fortress.Views.Jewel.JewelIconSchemeList;

		fortress.Views.Jewel.JewelIconScheme scheme = schemeList.GetSchema(type, isCraft);
		
		// set icon color
		ColorStruct jewelIconColor = new ColorStruct();
		jewelIconColor.frontColor  = scheme.frontColor;
		jewelIconColor.middleColor = scheme.middleColor;
		jewelIconColor.backColor   = scheme.backColor;
		jewelIconColor.frontTexName  = scheme.iconNameFront;
		jewelIconColor.middleTexName = scheme.iconNameMiddle;
		jewelIconColor.backTexName   = scheme.iconNameBack;
		jewelIconColor.texScale   = scheme.scale;
		jewelIconColor.backName   = "Gem_bg";
		jewelIconColor.spt = TextureMgr.instance().JewelSpt();
		
		return jewelIconColor;
	}

	/// <summary>
	/// Returns the chest data for mystery chests and null for any other id.
	/// </summary>
	public virtual SELSAREN.DataTable.InventoryItemData GetMystryChestData (int chestItemId)
	{
		InventoryItemData data = null;
		if (MystryChestControl.Instance.IsMystryChest(chestItemId))
			data = MystryChestControl.Instance.GetMystryChestData(chestItemId);
		return data;
	}

}
