/*
 * Keeps the client-side state for mine tiles and for the mining energy counter, through one lazily
 * created MineMgr that a game restart discards. Mine records live in MineDic keyed by tile id, and
 * two maps link each mine tile to its march in both directions. UpdateDatas rebuilds MineDic from
 * a map payload, while UpdateMining and UpdateMineDataByMarchId add or refresh mines reported per
 * march. syncEnergySeed loads the energy limits and counters from the seed, Update regenerates
 * energy over time, and openBuyEnergy with useEnergyitem sends energy requests and applies their
 * replies. syncEnergySeed must have run before openBuyEnergy, because only it sets energyConfig
 * and buyInfo, which that method reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;

//最上层矿管理类
[System.Serializable]
public class MineMgr
{
	/// <summary>
	/// The tileType value that UpdateDatas treats as a mine; tiles with any other type are left out
	/// of MineDic.
	/// </summary>
	private const int MINE_TILE_TYPE = 60;

	[System.NonSerialized]
	private static MineMgr instance;

	private ScanIxmeTo scanVO = new ScanIxmeTo();
	/// <summary>
	/// Mine records keyed by tile id; UpdateDatas clears and refills this map.
	/// </summary>
	public Dictionary<int, MineData> MineDic = new Dictionary<int, MineData>();
	/// <summary>
	/// Maps tile id to march id; MarchMineIdsDic holds the reverse, and AddMarchId and RmMarchId
	/// write both. Clear leaves these maps alone, so march links outlive a rebuild of MineDic.
	/// </summary>
	public Dictionary<int, int> MineMarchIdsDic = new Dictionary<int, int>();
	public Dictionary<int, int> MarchMineIdsDic = new Dictionary<int, int>();
	/// <summary>
	/// The fields from here to rDrain are written only by SyncSettings.
	/// </summary>
	private int levelToFreeScan;
	private bool sysLockState;
	private long pDrain;
	private long rDrain;

	public int MAX_Energy;
	public int _CurEnergy;
	public int _CurItemOrder;
	public long timeRemaining;
	/// <summary>
	/// Unix time at which the next energy point regenerates; Update compares it with the clock.
	/// </summary>
	public long _CurEnergyEndTime;
	/// <summary>
	/// Regeneration interval in seconds, taken from the seed's "interval" value.
	/// </summary>
	public long oneEnergyRecoverTime;

	public HashObject energyData;
	public HashObject energyConfig;
	public HashObject buyInfo;
	public int maxEnergyOrder;
	public int baseItemId;
	public int exchange;

	private HashObject seed;

	/// <summary>
	/// Wraps a C# delegate as a Boo ICallable, so that lambdas can be passed to the game APIs that
	/// take callbacks.
	/// </summary>
	private class CallableFunc : Boo.Lang.ICallable
	{
		private readonly System.Func<object[], object> func;

		public CallableFunc(System.Func<object[], object> func)
		{
			this.func = func;
		}

		public object Call(object[] args)
		{
			return func(args);
		}
	}

	/// <summary>
	/// Creates the manager on first use and registers a restart hook that nulls the field, so the
	/// next call after a restart builds a fresh manager with empty maps. The hook is registered
	/// only when a new instance is made.
	/// </summary>
	public static MineMgr Instance()
	{
		if (instance == null) {
			instance = new MineMgr();
			GameMain.instance().resgisterRestartFunc(new CallableFunc(args => { instance = null; return null; }));
		}

		return instance;
	}

	public virtual ScanIxmeTo ScanVO { get { return this.scanVO; } }
	public virtual long PoorDrain { get { return this.pDrain; } }
	public virtual long RichDrain { get { return this.rDrain; } }
	public virtual int LevelToFreeScan { get { return this.levelToFreeScan; } }
	public virtual bool SysLockState { get { return this.sysLockState; } }

	/// <summary>
	/// A null payload leaves every setting as it was.
	/// </summary>
	public virtual void SyncSettings(HashObject _data)
	{
		if (_data == null) return;

		int _v = Global.INT32(_data["scanUnlockOnTowerLevel"]);//city hall's level will limit scanning
		levelToFreeScan = _v;

		_v = Global.INT32(_data["scanEnabled"]);//working or not
		// Only the value 1 enables scanning; 0, a missing key or any other number leaves it
		// locked.
		sysLockState = (_v == 1) ? true : false;

		// The value is read as a 32-bit int and then widened to long.
		long _l = Global.INT32(_data["poor"]["almostDtrained"]);
		this.pDrain = _l;
		_l = Global.INT32(_data["rich"]["almostDtrained"]);
		this.rDrain = _l;
	}

	public virtual void Init()
	{//set up this mineMgr

	}

	/// <summary>
	/// Regenerates one energy point per call at most, and only while below MAX_Energy. The new
	/// deadline counts from now rather than from the old deadline. With an interval of 300, a
	/// deadline of 1000 and a clock of 1700, energy rises by 1 and the deadline becomes 2000. At
	/// the cap, timeRemaining is no longer updated and keeps its last value.
	/// </summary>
	public virtual void Update()
	{
		if (_CurEnergy < MAX_Energy)
		{
			timeRemaining = _CurEnergyEndTime - GameMain.unixtime();

			if (timeRemaining <= 0)
			{
				_CurEnergy++;
				_CurEnergyEndTime = GameMain.unixtime() + oneEnergyRecoverTime;
			}
		}
	}

	/// <summary>
	/// Overwrites the entry in each direction, but does not remove any reverse entry left over from
	/// a tile's or march's earlier partner.
	/// </summary>
	public virtual void AddMarchId(int _tileId, int _marchId)
	{
		this.MineMarchIdsDic[_tileId] = _marchId;
		this.MarchMineIdsDic[_marchId] = _tileId;
	}

	/// <summary>
	/// Takes any object that Convert.ToInt32 accepts. _tileId stays 0 unless the march is known,
	/// and the tile side is removed by that looked-up id.
	/// </summary>
	public virtual void RmMarchId(object _marchId)
	{
		int _tileId = 0;
		int _id = System.Convert.ToInt32(_marchId);
		if (MarchMineIdsDic.ContainsKey(_id)) {
			_tileId = MarchMineIdsDic[_id];
			MarchMineIdsDic.Remove(_id);
		}
		if (MineMarchIdsDic.ContainsKey(_tileId))
			MineMarchIdsDic.Remove(_tileId);
	}

	/// <summary>
	/// The tile id comes from the payload, not from the march. A known mine is refreshed in place
	/// and linked only if this march has no link yet. An unknown tile gets a new MineData with a
	/// uid from Datas, is stored, and is always linked to the march.
	/// </summary>
	public virtual void UpdateMineDataByMarchId(int _marchId, HashObject _data)
	{
		MineData _mineData = null;
		int _tileId = Global.INT32(_data["tileId"]);
		if (MineDic.ContainsKey(_tileId))
			_mineData = MineDic[_tileId] as MineData;

		if (!MarchMineIdsDic.ContainsKey(_marchId) && _mineData != null)
			AddMarchId(_tileId, _marchId);

		if (_mineData != null)
			_mineData.UpdateData(_data);
		else {
			_mineData = new MineData();
			_mineData.uid = ((Data)Datas.instance()).tvuid();
			_mineData.UpdateData(_data);
			MineDic[_tileId] = _mineData;
			AddMarchId(Global.INT32(_data["tileId"]), _marchId);
		}
	}

	/// <summary>
	/// Empties only MineDic; both march maps are kept.
	/// </summary>
	public virtual void Clear()
	{
		MineDic.Clear();
	}

	public virtual void UpdateDatas(HashObject _datas)
	{
		UpdateDatas(_datas, true);
	}

	/// <summary>
	/// Runs in three steps: it parses the post coordinates into rectangles, rebuilds MineDic from
	/// the payload's "data" entries, and then prunes the rebuilt mines against the map cache, the
	/// payload and the rectangles. The last step refreshes an open tile popup.
	/// </summary>
	public virtual void UpdateDatas(HashObject _datas, bool _updateall)
	{
		Clear();

		int _id = 0;
		int _tileType = 0;
		HashObject _d = _datas["data"];
		HashObject _obj = null;

		UnityScript.Lang.Array _arr = GameMain.instance().GetPostCoors();
		UnityScript.Lang.Array _rects = new UnityScript.Lang.Array();
		Vector4 _rect;
		if (_arr != null) {
			for (int i = 0; i < _arr.length; i++) {
				string _coor = _arr[i] as string;
				// The x value sits between the first and second underscore, and the y value
				// follows the third. For "a_12_b_34" this gives x=12 and y=34, which becomes the
				// inclusive rectangle from (13,13) to (17,17), stored as (minX, minY, maxX, maxY).
				// Strings with fewer than three underscores are skipped.
				int firstIndex = _coor.IndexOf('_');
				int secIndex = _coor.IndexOf('_', firstIndex + 1);
				int thirIndex = _coor.IndexOf('_', secIndex + 1);
				if (firstIndex < 0 || secIndex < 0 || thirIndex < 0) {
					continue;
				}
				int _x = Global.INT32(_coor.Substring(firstIndex + 1, secIndex - firstIndex - 1));
				int _y = Global.INT32(_coor.Substring(thirIndex + 1, _coor.Length - thirIndex - 1));
				_rect = new Vector4(_x + 1, _y + 1, _x + 5, _y + 5);
				_rects.Add(_rect);
			}
		}
		MineData _tileData = null;
		Hashtable _dataTempTable = new Hashtable();
		foreach (DictionaryEntry _o in _d.Table) {
			object _value = _o.Value;
			// Entries that are not already HashObject are coerced through the Boo runtime; any
			// that still fail the cast are skipped.
			if (!(_value is HashObject)) _value = Boo.Lang.Runtime.RuntimeServices.Coerce(_value, typeof(HashObject));
			_obj = _value as HashObject;
			if (_obj != null) {
				_tileType = Global.INT32(_obj["tileType"]);
				_id = Global.INT32(_obj["tileId"]);

				// Records every tile id and whether it is a mine. Hashtable.Add throws if the same
				// tileId appears twice in the payload.
				_dataTempTable.Add(_id, _tileType == MINE_TILE_TYPE);
				if (_tileType == MINE_TILE_TYPE)
					MineDic[_id] = new MineData(_obj);
			}
		}

		// The keys are copied first because removing entries from a Dictionary while enumerating
		// it would break the enumerator.
		UnityScript.Lang.Array _removingTileids = new UnityScript.Lang.Array();
		int _removingTileid = 0;
		foreach (KeyValuePair<int, MineData> _o in MineDic) {
			_removingTileids.Add(_o.Key);
		}
		MineData _mineData;
		int _xCoor;
		int _yCoor;

		for (int _i = 0; _i < _removingTileids.length; ++_i) {
			_removingTileid = (int)_removingTileids[_i];
			// A removed id is skipped; Dictionary.Remove does nothing for a missing key, so
			// repeated removals in one pass do not throw.
			if (!MineDic.ContainsKey(_removingTileid))
				continue;
			_mineData = MineDic[_removingTileid] as MineData;
			_xCoor = _mineData.xCoord;
			_yCoor = _mineData.yCoord;

			//the none-data tileInfo version will conflict with the existing version
			if (MapMemCache.instance().getTileInfoData(_xCoor, _yCoor) == null && !MineMarchIdsDic.ContainsKey(_removingTileid))
				MineDic.Remove(_mineData.tileId);

			//in base, there are no mines.
			if (_dataTempTable.ContainsKey(_removingTileid) && !(bool)_dataTempTable[_removingTileid])
				MineDic.Remove(_mineData.tileId);

			//Saved maps will store no data about mines
			for (int j = 0; j < _rects.length; j++) {
				Vector4 _vec = (Vector4)_rects[j];
				// The bounds are inclusive on all four sides, and a removal here also needs the
				// tile to be missing from this payload.
				if (_xCoor >= _vec.x && _yCoor >= _vec.y && _xCoor <= _vec.z && _yCoor <= _vec.w
				&& !_dataTempTable.ContainsKey(_removingTileid)) {
					MineDic.Remove(_mineData.tileId);
				}
			}
		}

		// FindGameObjectWithTag returns only an active object or null. The popup is refreshed only
		// while it and the popup manager are both shown.
		GameObject _tileUIObj = GameObject.FindGameObjectWithTag("TileInfoPopup");
		TilePopUpManager _popMgr = GameMain.instance().GetTilePopupManager();
		if (_tileUIObj != null && _tileUIObj.activeSelf == true && _popMgr.gameObject.activeSelf == true) {
			TileInfoPopUp _script = _tileUIObj.GetComponent("TileInfoPopUp") as TileInfoPopUp;
			// Returning here ends the method, since the popup refresh is its last step.
			if (_script == null) return;
			object _object = _script;
			// UpdateMineDisplay is looked up by reflection, including non-public methods, and
			// called with one null argument per declared parameter.
			System.Reflection.MethodInfo _m = _object.GetType().GetMethod("UpdateMineDisplay", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			if (_m != null) {
				System.Reflection.ParameterInfo[] _pParaInfo = _m.GetParameters();
				int _paraCount = _pParaInfo.Length;
				object[] _parameters = new object[_paraCount];
				_m.Invoke(_object, _parameters);
				Debug.LogWarning(" 523423423 tileUIObj invoke. methodInfo.name = " + _m.Name);
			}
		}
	}

	public virtual void UpdateMine(int _id, HashObject _data)
	{

	}

	public virtual MineData GetMineById(int _id)
	{
		// Returns null for an unknown tile id instead of throwing.
		return MineDic.ContainsKey(_id) ? MineDic[_id] as MineData : null;
	}

	/// <summary>
	/// Linear scan that returns the first match in dictionary enumeration order, or null if nothing
	/// matches.
	/// </summary>
	public virtual MineData GetMineByName(string _name)
	{
		MineData _mine = null;
		foreach (KeyValuePair<int, MineData> _m in MineDic) {
			_mine = _m.Value as MineData;
			if (_mine.tileName.Equals(_name)) {
				return _mine;
			}
		}
		return null;
	}

	public virtual MineData GetMineByCoor(int _xCoor, int _yCoor)
	{
		MineData _mine = null;
		foreach (KeyValuePair<int, MineData> _m in MineDic) {
			_mine = _m.Value as MineData;
			if (_mine.xCoord == _xCoor && _mine.yCoord == _yCoor) {
				return _mine;
			}
		}
		return null;
	}

	/// <summary>
	/// Only MineDic membership decides the result, so a tile counts as a mine only if it survived
	/// the last UpdateDatas or was added by a march update.
	/// </summary>
	public virtual bool IsMineTile(int _id)
	{
		string _idlist = "";
		foreach (int _k in MineDic.Keys) {
			_idlist += ("," + _k);
		}
		return MineDic.ContainsKey(_id);
	}

	/// <summary>
	/// A missing "mineEnergy" node changes nothing. Config fields and data fields are applied
	/// separately, and an empty "data" table keeps the previous counters.
	/// </summary>
	public virtual void syncEnergySeed()
	{
		seed = GameMain.instance().getSeed()["mineEnergy"];
		if (seed == null)
			return;

		if (seed["config"] != null)
		{
			energyConfig = seed["config"];
			MAX_Energy = Global.INT32(energyConfig["base"].Value);
			oneEnergyRecoverTime = Global.INT64(energyConfig["interval"].Value);
			baseItemId = Global.INT32(energyConfig["itemId"].Value);
			buyInfo = energyConfig["cost"];
			exchange = Global.INT32(energyConfig["exchange"].Value);
		}
		if (seed["data"] != null && seed["data"].Table.Count != 0)
		{
			energyData = seed["data"];
			_CurItemOrder = Global.INT32(energyData["used"].Value);
			_CurEnergy = Global.INT32(energyData["energy"].Value);
			_CurEnergyEndTime = Global.INT64(energyData["nextUT"].Value);

		}
	}

	public virtual int GetEnergyCount()
	{
		return this._CurEnergy;
	}

	public virtual int GetMaxEnergyCount()
	{
		return this.MAX_Energy;
	}

	/// <summary>
	/// Both this method and minusEnergy change the count by exactly one without clamping it to 0 or
	/// MAX_Energy, and both restart the regeneration deadline from now.
	/// </summary>
	public virtual void addEnergy()
	{
		this._CurEnergy = this._CurEnergy + 1;
		this._CurEnergyEndTime = GameMain.unixtime() + this.oneEnergyRecoverTime;
	}

	public virtual void minusEnergy()
	{
		this._CurEnergy = this._CurEnergy - 1;
		this._CurEnergyEndTime = GameMain.unixtime() + this.oneEnergyRecoverTime;
	}

	public virtual bool isEnergyLimited()
	{
		// Also true when the count has gone above the cap.
		return this._CurEnergy >= this.MAX_Energy;
	}

	public virtual long getEnergyTimeRemaining()
	{
		return this.timeRemaining;
	}


	/// <summary>
	/// A cost of -1 means use an owned item; any other cost means buy and use at that gem price.
	/// The request parameters go in the order action, item id, current energy, cost.
	/// </summary>
	public virtual void useEnergyitem(int cost, int iid, Boo.Lang.ICallable okCallback)
	{
		UnityScript.Lang.Array _params = new UnityScript.Lang.Array();
		if (cost == -1)
			_params.Add("use");
		else
			_params.Add("buyAndUse");
		_params.Add(iid);
		_params.Add(this._CurEnergy);
		_params.Add(cost);

		UnityNet.reqAddMineEnergy(_params, new CallableFunc(args => {
			HashObject result = args[0] as HashObject;

			// One item is subtracted locally only if any is held, so a buy-and-use with none in
			// stock subtracts nothing.
			if (MyItems.instance().countForItem(iid) > 0)
				MyItems.instance().subtractItem(iid);

			seed = GameMain.instance().getSeed();
			seed = seed["mineEnergy"];
			_CurItemOrder = Global.INT32(result["data"]["used"]);
			_CurEnergy = Global.INT32(result["data"]["energy"]);

			// Writes the new energy back into the seed, so a later syncEnergySeed reads the
			// updated value.
			seed["data"]["energy"].Value = this._CurEnergy;
			// Gems are deducted locally only on the buy path.
			if (cost != -1)
			{
				bool _isWorldGem = result["isWorldGem"] == null || object.Equals(result["isWorldGem"].Value, false);
				Payment.instance().SubtractGems(cost, _isWorldGem);
			}
			if (okCallback != null)
				okCallback.Call(new object[0]);

			return null;
		}), null);
	}

	/// <summary>
	/// Shows nothing once energy has reached the cap; otherwise pushes the dialog that
	/// openBuyEnergy builds.
	/// </summary>
	public virtual void CheckAddMineEnergy()
	{
		if (_CurEnergy >= MAX_Energy)
			return;

		MenuMgr.instance.PushEventDoneDialog(openBuyEnergy());
	}

	/// <summary>
	/// Sets up the shared event dialog and returns the option hash that PushEventDoneDialog
	/// consumes. The buy path shows a green button with the price, and the use path shows a blue
	/// one.
	/// </summary>
	public virtual object openBuyEnergy()
	{
		float _xOffset = 72;

		float _TimerY = 90;
		float _msg2x = 215;
		float _msg2w = 545;
		float _msg2h = 39;
		int _itemId = Global.INT32(energyConfig["itemId"]);
		object[] _arr = (object[])Global.GetObjectValues(buyInfo);
		int _length = _arr.Length;
		string _msg1Txt = null;
		Boo.Lang.ICallable _cb1 = null;
		Hashtable _hash = null;
		EventDoneDialog _eventDoneDialog = MenuMgr.instance.getEventDoneDialog();
		// Caps the price index at the last entry, so later purchases repeat the final price. With
		// 3 prices and 5 used, index 2 is chosen.
		int itemOrder = Mathf.Min(_CurItemOrder, _length - 1);

		int _item_price = Global.INT32(buyInfo[Global.ap + itemOrder]);

		// The buy path checks gems before closing the menu; if there are not enough, the dialog
		// stays open and no request is sent.
		Boo.Lang.ICallable addEngOkCB = new CallableFunc(param => {
			if (Payment.instance().CheckGems(_item_price)) {
				MenuMgr.instance.PopMenu("");
				useEnergyitem(_item_price, _itemId, new CallableFunc(args => {
					string _str = Data.getArString("ToastMsg.BuySuccess");
					MenuMgr.instance.PushMessage(_str);
					return null;
				}));
			}
			return null;
		});

		Boo.Lang.ICallable addEngCB = new CallableFunc(param => {
			MenuMgr.instance.PopMenu("");
			useEnergyitem(-1, _itemId, new CallableFunc(args => {
				string _str = Data.getArString("ToastMsg.BuySuccess");
				MenuMgr.instance.PushMessage(_str);
				return null;
			}));
			return null;
		});
		// At the cap, _cb1 and _msg1Txt stay null, so the hash carries no button handler or label.
		if (_CurEnergy < MAX_Energy)
		{
			if (MyItems.instance().countForItem(_itemId) <= 0)
			{
				_cb1 = addEngOkCB;
				_msg1Txt = Data.getArString("Common.BuyAndUse_button");
			}
			else
			{
				_cb1 = addEngCB;
				_msg1Txt = Data.getArString("Common.Use_button");
			}
		}
		(_eventDoneDialog.extraLabe3 as SimpleUIObj).mystyle.normal.textColor = Global.ARGB(256, 63 + 48, 25 + 70, 25 + 46);

		_eventDoneDialog.setMsgLayout((int)_xOffset, (int)_TimerY, 436, 300);

		long _timeRemaning = 0;

		_eventDoneDialog.extraLabe.SetVisible(true);
		_eventDoneDialog.extraLabe.txt = Data.getArString("TileConquest.Pick");
		_eventDoneDialog.extraLabe2.SetVisible(false);

		_eventDoneDialog.extraLabe3.SetVisible(false);
		_eventDoneDialog.extraLabe6.SetVisible(true);

		_eventDoneDialog.extraLabe4.SetVisible(false);
		_eventDoneDialog.extraLabe5.SetVisible(false);
		_eventDoneDialog.setLayout(560, 540);

		if (MyItems.instance().countForItem(_itemId) > 0)
		{
			_hash = new Boo.Lang.Hash {
						{"Msg", Data.getArString("TileConquest.UseAPick")},
						{"isShowCloseButton", true},
						{"btnHandler", _cb1},
						{"extraLabel", Data.getArString("TileConquest.Pick")},
						{"btnTxt", _msg1Txt},
						{"isLineShown", true},
						{"timeRemainingShown", true},
						{"timeRemaning", _timeRemaning},
						{"MainIcon", "i4100"},
			};
			_eventDoneDialog.extraLabe2.SetVisible(false);
			_eventDoneDialog.extraLabe6.SetVisible(false);
			_eventDoneDialog.btnConfirm.changeToBlue();
		}
		else
		{
			_hash = new Boo.Lang.Hash {
						{"Msg", Data.getArString("TileConquest.UseAPick")},
						{"isShowCloseButton", true},
						{"extraLabel", Data.getArString("TileConquest.Pick")},
						{"isLineShown", true},
						{"timeRemainingShown", true},
						{"timeRemaning", _timeRemaning},
						{"btnHandler", _cb1},
						{"btnTxt", _msg1Txt},
						{"MainIcon", "i4100"},
			};
			_eventDoneDialog.btnConfirm.changeToGreen();
			_eventDoneDialog.extraLabe2.txt = string.Empty + _item_price;
			_eventDoneDialog.extraLabe2.SetVisible(true);
			_eventDoneDialog.extraLabe6.SetVisible(true);
		}
		_eventDoneDialog.extraLabe3.txt = Data.getArString("itemName.i4100");
		(_eventDoneDialog.extraLabe3 as SimpleUIObj).mystyle.normal.background = null;
		_eventDoneDialog.extraLabe3.SetVisible(true);
		_eventDoneDialog.btnConfirm.rect = new Rect(140, 421.8f, 280, 80);
		_eventDoneDialog.extraLabe2.rect.y = 375;
		_eventDoneDialog.extraLabe6.rect.y = 385;
		_eventDoneDialog.setIconLayout(220, 263, 75, 127);
		_eventDoneDialog.setextraLabe3Layout(10, (int)_msg2x, (int)_msg2w, (int)_msg2h);

		return _hash;
	}

	/// <summary>
	/// Each outer key holds a march id after a 'c', and each inner key holds a tile id after an
	/// 'm'; only the segment after the first delimiter is parsed. For example, "c123" splits into
	/// "" and "123" and gives march 123. Each inner entry is then passed on with its march id.
	/// </summary>
	public virtual void UpdateMining(HashObject _data)
	{
		UnityScript.Lang.Array _arr = _Global.GetObjectKeys(_data);
		int _marchId = 0;
		for (int i = 0; i < _arr.length; ++i) {
			_marchId = Global.INT32((_arr[i] as string).Split('c')[1]);
			UnityScript.Lang.Array _arr2 = _Global.GetObjectKeys(_data[_arr[i] as string]);
			for (int j = 0; j < _arr2.length; ++j) {

				int _tileId = Global.INT32((_arr2[j] as string).Split('m')[1]);
				UpdateMineDataByMarchId(_marchId, _data[_arr[i] as string][_arr2[j] as string]);
			}
		}
	}
}

/// <summary>
/// A scan queue item; Init sets its classType to ScanTileQueue, and MineMgr holds one instance of
/// it, exposed through ScanVO.
/// </summary>
[System.Serializable]
public class ScanIxmeTo : QueueItem
{
	public int order;

	public virtual void Init() { this.classType = QueueType.ScanTileQueue; }
}
