using System;
using System.Collections;
using UnityEngine;
using fortress;
using Boo.Lang;

/// <summary>
/// The order the march menu builds: its type and target, the general, the troops (Barracks.TroopInfo
/// with selectNum) and resources (ResourceVO with selectNum) chosen, what the troops may carry
/// and take, the travel time, and the start of the march with the server.
///
/// Troops: tactics troops (category 9) go first into the general's cadre (MaxCadreTroops); the
/// rest of them and the other troops count against the march's size (MaxTroops). A march takes
/// SECONDS_PER_TILE seconds per tile of straight-line distance, rounded up, and at least
/// MIN_MARCH_TIME, as the server counts it.
/// </summary>
[Serializable]
public class MarchMenuUIData
{
	public const int SECONDS_PER_TILE = 10;
	public const int MIN_MARCH_TIME = 30;

	// The march types that fight: they take the troop size boost.
	private static int[] PVP_TYPES = new int[] { 2, 4, 14, 15, 1001 };
	// The march types with no limit on their troops.
	private static int[] UNLIMITED_TYPES = new int[] { 14, 15, 1001 };

	public int march_type = -1;
	public int tx;
	public int ty;
	public long pve_levelId;
	public int pveDistance;
	public int campaignType;
	public int eventId;
	public int requestId;
	public Hashtable item_type_data;

	public UnityScript.Lang.Array generalList = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array troopList = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array resourceList = new UnityScript.Lang.Array();
	public GeneralInfoVO GeneralData;

	public long select_resources;
	public long max_resource;
	public long march_time;

	public long MaxTroops;
	public long MaxCadreTroops;
	public long SelectedTroops;
	public long SelectedBasicTroops;
	public long CadreTacticsTroops;
	public long ExceededTacticsTroops;

	/// <summary>
	/// Types 1 (transport) and 5 (reassign) go without a general.
	/// </summary>
	public virtual bool NeedSelectGeneral
	{
		get { return march_type != Constant.MarchType.MARCH_TYPE_TROOP && march_type != Constant.MarchType.MARCH_TYPE_COLLECTION; }
	}

	public virtual bool IsOverResourceLimit
	{
		get { return select_resources > max_resource; }
	}

	public virtual bool IsOverTroopLimit
	{
		get { return SelectedBasicTroops + ExceededTacticsTroops > TroopCapacity(); }
	}

	public virtual bool isPvPMarch()
	{
		return Array.IndexOf(PVP_TYPES, march_type) >= 0;
	}

	/// <summary>
	/// A new order from the menu's parameters: the target ("x", "y"), a campaign level ("levelId",
	/// "distance", "campaignType"), a world boss event ("eventId"), an alliance request to answer
	/// ("requestId", and "resArr", the resources asked: gold, resource 1..4, -, -, resource 7, as
	/// text joined with commas); the city's idle generals, troops and resources, none chosen.
	/// </summary>
	public virtual void InitWithData(Hashtable hash)
	{
		int cityId = GameMain.instance().getCurCityId();
		march_type = -1;
		item_type_data = null;
		tx = hash != null ? Global.INT32(hash["x"]) : 0;
		ty = hash != null ? Global.INT32(hash["y"]) : 0;
		pve_levelId = hash != null ? Global.INT64(hash["levelId"]) : 0;
		pveDistance = hash != null ? Global.INT32(hash["distance"]) : 0;
		campaignType = hash != null ? Global.INT32(hash["campaignType"]) : 0;
		eventId = hash != null ? Global.INT32(hash["eventId"]) : 0;
		requestId = hash != null ? Global.INT32(hash["requestId"]) : 0;

		GeneralData = null;
		generalList = General.instance().getMarchAbleKinghtList(0);
		troopList = Barracks.instance().GetTroopList();

		long[] asked = null;
		if (hash != null && hash["resArr"] != null)
		{
			string[] parts = Global.GetString(hash["resArr"]).Split(',');
			asked = new long[Math.Max(8, parts.Length)];
			for (int i = 0; i < parts.Length; i++)
			{
				asked[i] = Global.INT64(parts[i]);
			}
		}
		resourceList = Resource.instance().getTransPortResourceList(cityId, asked);

		CalcTroops();
		CalcResources();
	}

	private int KnightId()
	{
		return GeneralData == null ? 0 : GeneralData.knightId;
	}

	/// <summary>
	/// The march's size: the rally point's with the general's gear, the troop size boost on
	/// fighting marches; and the general's cadre for tactics troops.
	/// </summary>
	public virtual void UpdateMaxTroops()
	{
		int cityId = GameMain.instance().getCurCityId();
		int knightId = KnightId();
		Knight knight = knightId > 0 ? GearManager.Instance().GearKnights.GetKnight(knightId) : null;
		MaxTroops = March.instance().getTroopMax(cityId, knight, isPvPMarch(), true);
		MaxCadreTroops = NeedSelectGeneral && knightId > 0 ? General.instance().GetTacticalCapacity(knightId, isPvPMarch()) : 0;
	}

	/// <summary>
	/// The troops a march may take besides the cadre: a reassign takes its size times the seed's
	/// "reassign_time"; the alliance war's marches take any number.
	/// </summary>
	private long TroopCapacity()
	{
		if (Array.IndexOf(UNLIMITED_TYPES, march_type) >= 0)
		{
			return long.MaxValue;
		}
		if (march_type == Constant.MarchType.MARCH_TYPE_COLLECTION)
		{
			return MaxTroops * Global.INT32(GameMain.instance().getSeed()["reassign_time"]);
		}
		return MaxTroops;
	}

	/// <summary>
	/// Counts the troops chosen, what they carry (their load) and the travel time to the target.
	/// </summary>
	public virtual void CalcTroops()
	{
		UpdateMaxTroops();
		long tactics = 0;
		SelectedTroops = 0;
		SelectedBasicTroops = 0;
		max_resource = 0;
		foreach (Barracks.TroopInfo troop in troopList)
		{
			SelectedTroops += troop.selectNum;
			max_resource += (long)troop.selectNum * troop.load;
			if (troop.IsTacticsTroop)
			{
				tactics += troop.selectNum;
			}
			else
			{
				SelectedBasicTroops += troop.selectNum;
			}
		}
		CadreTacticsTroops = Math.Min(tactics, MaxCadreTroops);
		ExceededTacticsTroops = tactics - CadreTacticsTroops;
		march_time = CalcMarchTime();
	}

	private long CalcMarchTime()
	{
		double tiles;
		if (pveDistance > 0)
		{
			tiles = pveDistance;
		}
		else
		{
			HashObject city = GameMain.instance().GetCityInfo(GameMain.instance().getCurCityId());
			long dx = Global.INT32(city[Global.ap + 2]) - tx;
			long dy = Global.INT32(city[Global.ap + 3]) - ty;
			tiles = Math.Sqrt(dx * dx + dy * dy);
		}
		return Math.Max(MIN_MARCH_TIME, (long)Math.Ceiling(tiles * SECONDS_PER_TILE));
	}

	/// <summary>
	/// Counts the resources chosen against what the troops carry.
	/// </summary>
	public virtual void CalcResources()
	{
		select_resources = 0;
		foreach (ResourceVO resource in resourceList)
		{
			select_resources += resource.selectNum;
		}
		max_resource = 0;
		foreach (Barracks.TroopInfo troop in troopList)
		{
			max_resource += (long)troop.selectNum * troop.load;
		}
	}

	/// <summary>
	/// The most of each troop the sliders let the player choose: what is chosen plus the room left
	/// (tactics troops also the cadre's room), no more than the city has.
	/// </summary>
	public virtual void UpdateTroopLimit()
	{
		CalcTroops();
		long capacity = TroopCapacity();
		long room = capacity == long.MaxValue ? long.MaxValue : Math.Max(0, capacity - SelectedBasicTroops - ExceededTacticsTroops);
		long cadreRoom = Math.Max(0, MaxCadreTroops - CadreTacticsTroops);
		foreach (Barracks.TroopInfo troop in troopList)
		{
			long free = room == long.MaxValue ? long.MaxValue : room + (troop.IsTacticsTroop ? cadreRoom : 0);
			long limit = free == long.MaxValue ? troop.owned : Math.Min(troop.owned, troop.selectNum + free);
			troop.limit = (int)limit;
		}
	}

	/// <summary>
	/// Reads the idle generals again (their experience changed), keeping the one chosen.
	/// </summary>
	public virtual void UpdateGeneralExp()
	{
		int knightId = KnightId();
		generalList = General.instance().getMarchAbleKinghtList(knightId);
		GeneralData = null;
		foreach (GeneralInfoVO general in generalList)
		{
			if (knightId > 0 && general.knightId == knightId)
			{
				general.selected = true;
				GeneralData = general;
			}
		}
	}

	/// <summary>
	/// The march's form as the server reads it: city, type, general, target, troops (u&lt;unit&gt;),
	/// gold and resources (r&lt;id&gt;), and the campaign level, event or request it is for.
	/// </summary>
	public virtual Hashtable MarchForm()
	{
		Hashtable form = new Hash();
		form["cid"] = GameMain.instance().getCurCityId();
		form["type"] = march_type;
		form["kid"] = KnightId();
		form["xcoord"] = tx;
		form["ycoord"] = ty;
		foreach (Barracks.TroopInfo troop in troopList)
		{
			if (troop.selectNum > 0)
			{
				form["u" + troop.typeId] = troop.selectNum;
			}
		}
		foreach (ResourceVO resource in resourceList)
		{
			if (resource.selectNum > 0)
			{
				form[resource.id == 0 ? "gold" : "r" + resource.id] = resource.selectNum;
			}
		}
		if (pve_levelId > 0)
		{
			form["levelId"] = pve_levelId;
		}
		if (eventId > 0)
		{
			form["eventId"] = eventId;
		}
		if (requestId > 0)
		{
			form["requestId"] = requestId;
		}
		return form;
	}

	/// <summary>
	/// Sends the march by its type (campaign, alliance boss, world boss, reinforcement, alliance
	/// war, siege, or a march on the map). Once the server took it, the march, troops, resources
	/// and general are updated in the seed and callback gets true (the menu may close); a siege's
	/// request closes the menu itself, so its callback gets false.
	/// </summary>
	public virtual void startMarch(ICallable callback)
	{
		Hashtable form = MarchForm();
		int cityId = GameMain.instance().getCurCityId();
		ICallable onOk = new DelegateCallable(new Action<HashObject>(delegate(HashObject result)
		{
			MarchStarted(cityId, result);
			if (callback != null)
			{
				callback.Call(new object[] { true });
			}
		}));

		switch (march_type)
		{
			case 10:
			case 17:
				if (campaignType == 2)
					March.instance().executeTimePeriodMarch(form, onOk);
				else if (march_type == 17)
					March.instance().executeElitePVEMarch(form, onOk);
				else
					March.instance().executePVEMarch(form, onOk);
				break;
			case 11:
				March.instance().executeAllianceBossMarch(form, campaignType, onOk);
				break;
			case 16:
				March.instance().executeWorldBossMarch(form, onOk);
				break;
			case 2:
				March.instance().exeAllianceReinforce(form, onOk);
				break;
			case 14:
			case 15:
				March.instance().exeAlliPersonalAttack(form, onOk);
				break;
			case 1001:
			{
				System.Collections.Generic.List<int> troops = new System.Collections.Generic.List<int>();
				foreach (Barracks.TroopInfo troop in troopList)
				{
					if (troop.selectNum > 0)
					{
						troops.Add(troop.typeId);
						troops.Add(troop.selectNum);
					}
				}
				SingletonMonoBehaviour<fortress.Controllers.AllianceWar.AllianceWarController>.Instance._ReqAttendSiege(KnightId(), troops);
				if (callback != null)
				{
					callback.Call(new object[] { false });
				}
				break;
			}
			default:
				March.instance().executeMarch(form, onOk);
				break;
		}
	}

	/// <summary>
	/// What the client does once the server took the march: keeps the march in the seed and the
	/// march manager, takes the troops and resources out of the city, marks the general away;
	/// a campaign march's level is linked to it and its report shown at its end.
	/// </summary>
	protected virtual void MarchStarted(int cityId, HashObject result)
	{
		HashObject march = result["march"];
		if (march != null)
		{
			HashObject seed = GameMain.instance().getSeed();
			seed["outgoing_marches"]["c" + cityId]["m" + Global.INT32(march["marchId"])] = march;
			March.instance().addSeedMarchObj2Mgr(cityId, march);
		}
		foreach (Barracks.TroopInfo troop in troopList)
		{
			Barracks.instance().subtractUnitsToSeed(troop.typeId, troop.selectNum);
			troop.selectNum = 0;
		}
		foreach (ResourceVO resource in resourceList)
		{
			if (resource.selectNum > 0)
			{
				Resource.instance().addToSeed(resource.id, (int)-resource.selectNum, cityId);
			}
			resource.selectNum = 0;
		}
		if (KnightId() > 0)
		{
			General.instance().setGeneralStatus(cityId, KnightId(), 10);
		}
		if (pve_levelId > 0 && march != null)
		{
			PVEManager.instance().addMarchIdforLevel(pve_levelId, Global.INT32(march["marchId"]));
			March.instance().ReportPVE(result);
			MenuMgr.getInstance().InvokeFunc(1);
		}
	}
}
