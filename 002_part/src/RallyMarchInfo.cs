/*
 * Shows the details of one march: a title, the general, type, status, tile and owner labels, a
 * troop list and a recall or speed-up button. showMarchInfo accepts either a MarchVO or an
 * Attack.TileTroopInfo and renders at once when that object already holds a cached c_marchInfo
 * result. Otherwise didShowed asks RallyPoint.viewMarch for the data, with updateData as the
 * callback. updateData stores the result back on the source object, so reopening the same march
 * skips the request. Init must run first, because it wires the buttons and the troop list
 * template.
 */
using UnityEngine;
using fortress;



[System.Serializable]
public class RallyMarchInfo : ComposedUIObj
{
    public Button btn_back;
    
    public Label l_title;
    
	public Label l_img;
	public GeneralIcon knightAvatar;
	public Label l_bg1;
	public Label l_name;
	public Label l_type;
	public Label l_status;
	public Label l_tileType;
	public Label l_owner;
	
	public ScrollList scroll_troop;
	public ListItem ins_troopItem;
	
	public Label seperateLine;
	public Button btn_recall;
	public Button btn_speedup;
	
	protected NavigatorController nc;
	
	protected MarchVO rmvo;
	protected Attack.TileTroopInfo wildTroop;
	protected bool data_loaded = false;
	
	protected int marchId;
	protected int marchType;
	protected int fromCityId;
	
	/// <summary>
	/// All three buttons share buttonHandler, which tells them apart only by the clickParam strings
	/// set below.
	/// </summary>
	public virtual void Init(NavigatorController nc)
	{
		this.nc = nc;
		btn_back.OnClick = buttonHandler;
		knightAvatar.SetVisible(false);
		l_img.SetVisible(false);
		scroll_troop.Init(ins_troopItem);
		btn_recall.OnClick = buttonHandler;
		btn_speedup.OnClick = buttonHandler;
		
		btn_back.clickParam = "BACK";
		btn_recall.clickParam = "RECALL";
		btn_speedup.clickParam = "SPEEDUP";
		
		btn_recall.txt = Data.getArString("Common.Recall");
		btn_speedup.txt = Data.getArString("Common.Speedup");
	}
	
	public virtual void resetNC(NavigatorController nc)
	{
		this.nc = nc;
	}
	
	public virtual void SetData(MarchVO march)
	{
		showMarchInfo(march);
	}

	/// <summary>
	/// Both casts use as, so the else branch treats any argument that is not a MarchVO as a tile
	/// troop.
	/// </summary>
	public virtual void showMarchInfo(object param)
	{
		rmvo = param as MarchVO;
		wildTroop = param as Attack.TileTroopInfo;
		data_loaded = false;
		
		if(rmvo != null)
		{
			// PVE campaign marches take their title from the level id; other marches show the type
			// text plus the target coordinates.
			if(rmvo.marchType == (int)March.MarchType.PVECampaign)
				l_title.txt = Data.getArString("pve_title.l_"+rmvo.levelId);
			else
				l_title.txt = rmvo.marchTypeStr + "("+rmvo.toXCoord+","+ rmvo.toYCoord+")";
			
			marchId = rmvo.marchId;
			marchType = rmvo.marchType;
			fromCityId = rmvo.fromCityId;
			
			if(rmvo.c_marchInfo != null)
				updateData(rmvo.c_marchInfo);
			
			// Status 2 or 10 shows only recall, and every other status shows only speed-up, so the
			// two buttons are never visible together.
			btn_recall.SetVisible(rmvo.marchStatus == 2 || rmvo.marchStatus == 10);
			btn_speedup.SetVisible(rmvo.marchStatus != 2 && rmvo.marchStatus != 10);
		}
		else //wild march
		{
			int cityOrder = Global.INT32(wildTroop.fromCitySequence);
			wildTroop = param as Attack.TileTroopInfo;
			wildTroop.c_willBeRemoved = false;
			marchId = Global.INT32(wildTroop.marchId);
			// Wild marches are fixed at type 2, and that value is what recall later sends to
			// RallyPoint.
			marchType = 2;
			fromCityId = Global.INT32(wildTroop.fromCityId);
			l_title.txt = March.getMarchTypeString(2) + "("+wildTroop.from+")";
			
			knightAvatar.Init();
			knightAvatar.InitKnightData(wildTroop.general,cityOrder,wildTroop.race,wildTroop.star);
			
			btn_recall.SetVisible(false);
			btn_speedup.SetVisible(false);
			
			if(wildTroop.c_marchInfo != null)
				updateData((HashObject)wildTroop.c_marchInfo);
		}
		
		// Both buttons are centred on the same x, since at most one of them is visible.
		btn_speedup.rect.x = (rect.width - btn_speedup.rect.width)/2;
		btn_recall.rect.x = (rect.width - btn_recall.rect.width)/2;
	}
	
	public virtual void didShowed()
	{
		if(rmvo != null)
		{
			// A request is made only when no result is cached; updateData runs later, when the
			// reply arrives.
			if(rmvo.c_marchInfo == null)
				RallyPoint.instance().viewMarch(rmvo.marchId,new DelegateCallable(updateData));
		}
		else
		{
			if(wildTroop.c_marchInfo == null)
				RallyPoint.instance().viewMarch(marchId,new DelegateCallable(updateData));
		}
	}
	
	/// <summary>
	/// cityOrder starts from fromCityId, but a wild troop's own city sequence replaces it.
	/// </summary>
	protected virtual void updateData(HashObject result)
	{
		HashObject march = result["march"];
		
		data_loaded = true;
		int cityOrder = GameMain.instance().getCityOrderWithCityId(fromCityId);
		
		if(rmvo != null)
			rmvo.c_marchInfo = result;
		
		if(wildTroop != null)
		{
			wildTroop.c_marchInfo = result;
			cityOrder = Global.INT32(wildTroop.fromCitySequence);
		}
		
		int mType = Global.INT32(march["marchType"]);
		// Types 1 and 5 show a transport icon and the player's own name instead of a knight
		// avatar.
		if(mType == 1 ||
			mType == 5)
		{
			l_img.useTile = true;
			l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
			l_img.tile.name = "icon_transport";
			l_name.txt = Data.getArString("Common.General")+": "+GameMain.instance().getSeed()["player"]["name"];
			knightAvatar.SetVisible(false);
			l_img.SetVisible(true);
		}
		else
		{
			Knight knight = GearManager.Instance().GearKnights.GetKnight(Global.INT32(march["knightId"].Value));
			knightAvatar.Init();
			knightAvatar.InitKnightData(knight);
			knightAvatar.SetVisible(true);
			l_img.SetVisible(false);
			
			l_name.txt = Data.getArString("Common.General")+": " + GeneralHelper.getKnightShowName((string)march["knightName"].Value, cityOrder);
		}
		
		l_type.txt = Data.getArString("Common.Type")+": "+March.getMarchTypeString(Global.INT32(result["march"]["marchType"]),Global.INT32(result["march"]["marchStatus"]));
		l_status.txt = Data.getArString("Common.Status")+": "+March.getMarchStatusString(Global.INT32(result["march"]["marchStatus"]));
		l_tileType.txt = Data.getArString("Common.TileType")+": "+March.getTileTypeString(Global.INT32(result["march"]["toTileType"]));
		l_owner.txt = Data.getArString("Common.Owner")+": "+GameMain.instance().getSeed()["player"]["name"].Value;
		
		UnityScript.Lang.Array troopInfoList = new UnityScript.Lang.Array();
		
		int troopCount = 0;
		Barracks.TroopInfo troop = null;
		string k_sub = "unit";
		string k_back = "Return";
		// Troop keys look like "unit3Return": "unit" sits at index 0 and "Return" at index 5, so
		// Substring(4, 1) yields level 3. Other keys, and counts of zero or less, are skipped.
		foreach(string key in _Global.GetObjectKeys(march))
		{
			int sub = key.IndexOf(k_sub);
			int back = key.IndexOf(k_back);
			if(sub == 0 && back > 0)
			{
				int level = int.Parse(key.Substring(k_sub.Length,back - k_sub.Length));
				troopCount = Global.INT32(march[key]);
				if(troopCount > 0)
				{
					troop = Barracks.instance().creatTroopInfo(level,troopCount);
					troopInfoList.push(troop);
				}
			}
		}
		
		troopInfoList.Sort(Barracks.TroopInfo.CompareByLevelAndType);
		scroll_troop.SetData(troopInfoList);
		
		// The buttons are recomputed from the server's status, which overrides the visibility set
		// in showMarchInfo.
		int status = Global.INT32(march["marchStatus"]);
		btn_recall.SetVisible(status == 2 || status == 10);
		btn_speedup.SetVisible(status != 2 && status != 10);
	}
	
	public virtual void buttonHandler(object clickParam)
	{
		object action = clickParam;
		if(object.Equals(action, "BACK"))
		{
			nc.pop();
		}
		else if(object.Equals(action, "SPEEDUP"))
		{
			// Speed-up opens only for MarchVO marches; wild troops hide this button anyway.
			if(rmvo != null)
			{
				MenuMgr.instance.PushMenu("SpeedUpMenu",rmvo,"trans_pop");
			}
		}
		else if(object.Equals(action, "RECALL"))
		{
			RallyPoint.instance().recall(marchId,marchType,fromCityId,new DelegateCallable(recall_back));
			// The cached results are cleared right away, so the next time the march is shown it is
			// fetched again.
			if(rmvo != null)
				rmvo.c_marchInfo = null;
			if(wildTroop != null)
				wildTroop.c_marchInfo = null;
		}
	}
	
	protected virtual void recall_back(object result)
	{
		// The flag is set only after recall succeeds and just before the panel is popped.
		if(wildTroop != null)
			wildTroop.c_willBeRemoved = true;
		
		nc.pop();
	}
	
	public virtual Attack.TileTroopInfo getTileTroopInfo()
	{
		return wildTroop;
	}
	
	/// <summary>
	/// Clear also clears the navigator controller, not only the troop list.
	/// </summary>
	public override void Clear()
	{
		scroll_troop.Clear();
		nc.clear();
	}
};
