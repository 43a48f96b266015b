/*
 * Keeps the client-side knight skill learning state: per-knight skill slots, free or item learn
 * chances, a pending learned skill and forget refunds, all held in static fields shared by every
 * instance. Each request method posts an _ac action to knightSkill.php through UnityNet.reqWWW. On
 * an ok reply it updates that shared state and then raises the matching On... event from the base
 * model. Learning by free chance or by item takes two steps: RequestLearnSkill stores the rolled
 * skill in tempSkill, then confirm or cancel reads tempSkill.generalID, so either must follow a
 * successful learn. Getters read this state or the game seed directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using fortress;
using fortress.DataClasses.KnightSkillLib;
using fortress.Models.GeneralSkill.SkillLearning;
using GDS_KnightSkill_Protocol;

/// <summary>
/// Adapts an Action&lt;HashObject&gt; to the Boo ICallable that UnityNet takes, so C# delegates can
/// serve as network callbacks.
/// </summary>
internal class HashObjectCallable : Boo.Lang.ICallable
{
	private readonly System.Action<HashObject> m_handler;

	public HashObjectCallable(System.Action<HashObject> handler)
	{
		m_handler = handler;
	}

	public object Call(object[] args)
	{
		// Only the first argument is passed on; with no arguments, or a first argument that is not
		// a HashObject, the handler gets null.
		m_handler(args != null && args.Length > 0 ? args[0] as HashObject : null);
		return null;
	}
}

[System.Serializable]
public class SkillLearningMdelGame : SkillLearningModel
{
	
	/// <summary>
	/// Static, so the skill data outlives any single model instance and is allocated once by
	/// Initialize.
	/// </summary>
	static IList<GeneralSkillInfo> generalList ;
	static LearnChance learnChance ;
	static EnrollSkill tempSkill ;
	static IList<ForgetReturnItem> forgetReturnList;
	
	/// <summary>
	/// Stays -1 until InitWithData stores the knight the model was opened with.
	/// </summary>
	private int m_curKnightID = -1;
	private static bool m_initOK ;
	
	static SkillLearningMdelGame()
	{

	}
	public override void Initialize()
	{
		// The base flag stops a second call from reallocating the static lists and wiping data
		// that is already loaded.
		if(initialized)	return;
		
		base.Initialize();
		generalList = new List<GeneralSkillInfo>();
		forgetReturnList = new List<ForgetReturnItem>();
		learnChance = new LearnChance();
		tempSkill = new EnrollSkill();
	}
	
	public override void InitWithData(int curKnightID)
	{
		m_curKnightID = curKnightID;
		RequestGeneralSkill();
	}
	
	public override void RequestGeneralSkill()
	{
		System.String path = "knightSkill.php";	
		int cityID = ((fortress.Data)Datas.instance()).getCityId();
		string url = path;
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","skillInfo");
		sendDic.Add("cityId",cityID);

		UnityNet.reqWWW(url,sendDic, new HashObjectCallable(delegate (HashObject result){
			// On a failed reply, generalList and learnChance keep their previous contents and only
			// OnInitFailed is raised.
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject dataHash = result["data"]["skill"];
				if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(dataHash,null))
				{
					// Each top-level key of dataHash is a knight ID; the server keys slot1..slot5
					// and slot1Level..slot5Level map to skillList indexes 0..4.
					UnityScript.Lang.Array keyArray = UnityScript.Lang.Array.op_Implicit(dataHash.Keys);
					generalList.Clear();
					for(int i=0;i< keyArray.length ;i++)
					{
						GeneralSkillInfo gs = new GeneralSkillInfo();
						gs.general.knightId = Global.INT32(keyArray[i]);
						gs.skillList[0].skillID = (Constant.GeneralSkillState)Global.INT32(dataHash[keyArray[i].ToString()]["slot1"]);
						gs.skillList[0].skillLV = Global.INT32(dataHash[keyArray[i].ToString()]["slot1Level"]);
						gs.skillList[1].skillID = (Constant.GeneralSkillState)Global.INT32(dataHash[keyArray[i].ToString()]["slot2"]);
						gs.skillList[1].skillLV = Global.INT32(dataHash[keyArray[i].ToString()]["slot2Level"]);
						gs.skillList[2].skillID = (Constant.GeneralSkillState)Global.INT32(dataHash[keyArray[i].ToString()]["slot3"]);
						gs.skillList[2].skillLV = Global.INT32(dataHash[keyArray[i].ToString()]["slot3Level"]);
						gs.skillList[3].skillID = (Constant.GeneralSkillState)Global.INT32(dataHash[keyArray[i].ToString()]["slot4"]);
						gs.skillList[3].skillLV = Global.INT32(dataHash[keyArray[i].ToString()]["slot4Level"]);
						gs.skillList[4].skillID = (Constant.GeneralSkillState)Global.INT32(dataHash[keyArray[i].ToString()]["slot5"]);
						gs.skillList[4].skillLV = Global.INT32(dataHash[keyArray[i].ToString()]["slot5Level"]);
						// The list is cleared before the loop, so each successful request leaves
						// one entry per knight.
						generalList.Add(gs);
					}
				}
				HashObject chanceHash = result["data"]["freeLearn"];
				if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(chanceHash,null))
				{
					// Remaining free learns are total minus learned; for example, total 3 and
					// learned 1 give leftTime 2 and totalTime 3.
					learnChance.leftTime = Global.INT32(chanceHash["total"].Value) - Global.INT32(chanceHash["learned"].Value);
					learnChance.totalTime = Global.INT32(chanceHash["total"].Value);
					learnChance.itemID = Global.INT32(chanceHash["itemId"].Value);
					// The owned count and price of the learn item come from the seed and the shop,
					// not from the reply.
					learnChance.itemOwned = GetItemNum(learnChance.itemID);
					learnChance.itemCost = GetItemCost(learnChance.itemID);
				}
				m_initOK = true;
				OnInitOK();
			}else{
				OnInitFailed();
			}
		}), null);
	}
	
	public override void BuyItem(int itemID, int cost, int buyNum, int viewId)
	{
		// A zero quantity sends nothing and raises no event.
		if( buyNum == 0 ){
			return;
		}
		Boo.Lang.ICallable callback = new HashObjectCallable(delegate(HashObject result){

            if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
            {
				HashObject seed = GameMain.instance().getSeed();
                bool isWorldGem = false;
                if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result["isWorldGem"],null))
                    isWorldGem = Convert.ToBoolean(result["isWorldGem"].Value);
                // The charge is cost times quantity, so 50 per item for 3 items removes 150 gems;
                // isWorldGem from the reply is passed to SubtractGems and defaults to false when
                // the reply lacks it.
                Payment.instance().SubtractGems(cost * buyNum,isWorldGem);
                MyItems.instance().AddItem(itemID,buyNum);
				// Only view 0 refreshes the learn item count in learnChance, which is read back
				// from the seed.
				if ( viewId == 0 )
					learnChance.itemOwned = (seed["items"]["i"+itemID] == null) ? 0 : Global.INT32(seed["items"]["i"+itemID]);
				SELSARENPlayer.CurrentPlayer.Gems -= ( cost * buyNum );
				OnBuyItemOK();
            }
		});
		
		// The purchase request goes out only if Payment reports enough gems for the full amount;
		// otherwise nothing is sent.
		if( Payment.instance().CheckGems(cost * buyNum))
		UnityNet.BuyInventory(itemID,buyNum, callback, null);
	}
		
	
	
	
	/// <summary>
	/// Commits the skill stored by RequestLearnSkill: status 1 is sent, and on success the matching
	/// knight's slot takes the new skill at level 1.
	/// </summary>
	public override void RequesrConfirmEnrollSkill()
	{
		System.String path = "knightSkill.php";	
		
		
		Boo.Lang.ICallable callback = new HashObjectCallable(delegate(HashObject result){
			
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				for(int j=0; j< generalList.Count;j++)
				{
					GeneralSkillInfo gs = generalList[j];
					if(gs.general.knightId == tempSkill.generalID)
					{
						// slotID is 1-based, so slot 1 lands in skillList[0].
						gs.skillList[tempSkill.slotID - 1].skillID = tempSkill.newSkill.skillID;
						gs.skillList[tempSkill.slotID - 1].skillLV = 1;
						generalList[j] = gs;
						break;
					}
				}
				OnConfirmEnrollSkillOK();				
			}
		});
		
		string url = path;
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","confirmSkill");
		sendDic.Add("knightId",tempSkill.generalID);
		sendDic.Add("status",1);
		UnityNet.reqWWW(url,sendDic, callback, null);
	}
	
	/// <summary>
	/// Sends the same confirmSkill action with status 0 to discard the pending skill.
	/// </summary>
	public override void RequesrCancelEnrollSkill()
	{
		System.String path = "knightSkill.php";	
		
		
		Boo.Lang.ICallable callback = new HashObjectCallable(delegate(HashObject result){
			
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				// A fresh EnrollSkill drops the pending learn, so the discarded skill can no
				// longer be confirmed.
				tempSkill = new EnrollSkill();			
			}
			// Raised whether or not the server accepted the cancel.
			OnCancelEnrollOK();
		});
		
		string url = path;
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","confirmSkill");
		sendDic.Add("knightId",tempSkill.generalID);
		sendDic.Add("status",0);
		UnityNet.reqWWW(url,sendDic, callback, null);
	}
	
	public override void RequestLearnSkill(int generalID,int slotID,Constant.GeneralSkillState skillID,int skillLV,Constant.LearnFlag type)
	{
		System.String path = "knightSkill.php";
			
		// Nothing is stored until the reply is ok; the skill in data.skill becomes
		// tempSkill.newSkill at level 1, and the slot's current skill is kept as oldSkill.
		Boo.Lang.ICallable callback = new HashObjectCallable(delegate(HashObject result){			
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				tempSkill.generalID = generalID;
				tempSkill.slotID = slotID;
				tempSkill.oldSkill.skillID = skillID;
				tempSkill.oldSkill.skillLV = skillLV;
				tempSkill.newSkill.skillID = (Constant.GeneralSkillState)Global.INT32(result["data"]["skill"]);
				tempSkill.newSkill.skillLV = 1;
				
				
				// Only local counters change here: a free learn uses one chance, and an item learn
				// removes one learn item from learnChance and from MyItems.
				if(type == Constant.LearnFlag.FREE)
				{
					learnChance.leftTime -= 1;
				}
				else if(type == Constant.LearnFlag.ITEM)
				{
					learnChance.itemOwned -= 1;
					MyItems.instance().subtractItem(learnChance.itemID);
				}
				
				OnLearnSkillOK();
			}
			
		});
		
		// Any flag other than FREE or ITEM leaves typeStr empty.
		string typeStr = string.Empty;
		if( type == Constant.LearnFlag.FREE)
		{
			typeStr = "free";
		}
		else if( type == Constant.LearnFlag.ITEM) 
		{
			typeStr = "item";
		}
		string url = path;
		Hashtable sendDic1 = new Hashtable();
		sendDic1.Add("_ac","learnSkill");
		sendDic1.Add("knightId",generalID);
		sendDic1.Add("slot",slotID);
		sendDic1.Add("type",typeStr);
		UnityNet.reqWWW(url,sendDic1, callback, null);
	}
	
	
	/// <summary>
	/// Learning from a book has no confirm step: the reply's skill is written straight into the
	/// knight's slot at level 1, and one book is removed from inventory.
	/// </summary>
	public override void ReqLearnSkillByBook(int generalID, int slotID, Constant.GeneralSkillState skillID, int skillLV, int bookID)
	{
		System.String path = "knightSkill.php";
		
		Boo.Lang.ICallable  callback = new HashObjectCallable(delegate(HashObject result){
			
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				tempSkill.generalID = generalID;
				tempSkill.slotID = slotID;
				tempSkill.newSkill.skillID = (Constant.GeneralSkillState)Global.INT32(result["data"]["skill"]);
				tempSkill.newSkill.skillLV = 1;
				for(int i=0; i< generalList.Count;i++)
				{
					GeneralSkillInfo gs = generalList[i];
					if(gs.general.knightId == generalID)
					{
						gs.skillList[slotID - 1].skillID = (Constant.GeneralSkillState)Global.INT32(result["data"]["skill"]);
						gs.skillList[slotID - 1].skillLV = 1;
						generalList[i] = gs;
						break;
					}
				}
				MyItems.instance().subtractItem(bookID);		
				// Raises the confirm event, because for books learning and committing happen in a
				// single reply.
				OnConfirmEnrollSkillOK();				
			}
		});
		string url = path;
		Hashtable sendDic1 = new Hashtable();
		sendDic1.Add("_ac", "learnSkill");
		sendDic1.Add("knightId", generalID);
		sendDic1.Add("slot", slotID);
		sendDic1.Add("type", "book");
		sendDic1.Add("itemId", bookID);
		UnityNet.reqWWW(url, sendDic1, callback, null);
	}
	
	public override void ReqUpgradeSkill(int generalID, int slotID, int itemID,int itemCost)
	{
		// Captured by the callback; both stay 0 if the knight is not found in generalList.
		int retSkillID = 0;
		int retSkillLV = 0;
		
		Boo.Lang.ICallable  callback = new HashObjectCallable(delegate(HashObject result){
			
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				for(int i=0; i< generalList.Count;i++)
				{
					GeneralSkillInfo gs = generalList[i];
					if(gs.general.knightId == generalID)
					{
						// The level is raised locally by one, so a level 2 skill becomes 3 and
						// OnUpgradeOK receives the slot's skill ID and 3.
						gs.skillList[slotID - 1].skillLV += 1;
						generalList[i] = gs;
						retSkillID = Global.INT32(gs.skillList[slotID - 1].skillID);
						retSkillLV = gs.skillList[slotID - 1].skillLV;
						break;
					}
				}
				// Removes itemCost copies of itemID from the local inventory.
				MyItems.instance().subtractItem(itemID,itemCost);
				OnUpgradeOK(retSkillID, retSkillLV);				
			}
		});
		
		System.String path = "knightSkill.php";
		
		string url = path;
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","upgradeSkill");
		sendDic.Add("knightId",generalID);
		sendDic.Add("slot",slotID);
		UnityNet.reqWWW(url,sendDic, callback, null);
	}
	
	/// <summary>
	/// Returns a default GeneralInfo when GearKnights has no knight with this ID.
	/// </summary>
	private GeneralInfo GetGeneralInfo(int knightID)
	{
		GeneralInfo general = new GeneralInfo();
		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightID);
		int curCity = GameMain.instance().getCurCityOrder();	
		if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(knight, null))
		{
			UnityScript.Lang.Array knightHashValue = General.instance().calcExpLvl(knight.KnightID.ToString());
			general.knightId = knight.KnightID;
			general.knightLevel = knight.Level;
			general.kId = knight.Name;
			general.knightName = GeneralHelper.getKnightShowName(knight.Name, curCity);
			
			// The array from calcExpLvl holds current experience at index 0 and next-level
			// experience at index 2.
			general.curExp = Global.INT32(knightHashValue[0]);
			general.nextExp = Global.INT32(knightHashValue[2]);
			general.starLv = knight.Degree;
			int attackNum = GearManager.Instance().GetKnightAttack(knight, null);
			general.attackNum = attackNum;
			int lifeNum = GearManager.Instance().GetKnightLife(knight, null);
			general.lifeNum = lifeNum;
			int troopNum = GearManager.Instance().GetKnightTroop(knight);
			general.troopNum = troopNum;
			int speedNum = General.instance().GetTacticalCapacity(knight.KnightID);
			general.speedNum = speedNum;
		}
		return general;
	}
	
	public override int GetCurKnightID()
	{
		return m_curKnightID;
	}
	
	/// <summary>
	/// Builds the list in the order of the current city's generals, skipping locked ones and any
	/// knight missing from generalList.
	/// </summary>
	public override IList<GeneralSkillInfo> GetGeneralList()
	{
		IList<GeneralSkillInfo> ret = new List<GeneralSkillInfo>();
		UnityScript.Lang.Array curCityGeneral = General.instance().getGenerals();

		for(int i=0;i< curCityGeneral.length ;i++)
		{
			HashObject tHash = curCityGeneral[i] as HashObject;
			// A missing isLock counts as unlocked.
			if(( !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(tHash["isLock"], null) ) && Global.INT32(tHash["isLock"]) != 0)
			{
				continue;
			}
			
			for(int j=0; j< generalList.Count;j++)
				if(generalList[j].general.knightId == Global.INT32(tHash["knightId"].Value))
				{
					GeneralSkillInfo gs = generalList[j];
					// gs.general is replaced with freshly computed stats each time the list is
					// read.
					gs.general = GetGeneralInfo(gs.general.knightId);
					ret.Add(gs);
					break;
				}
		}	
		
		return ret;
	}
	
	public override LearnChance GetEnrollChance()
	{
		return learnChance;
	}
	
	public override EnrollSkill GetEnrollSkill()
	{
		return tempSkill;
	}
	
	public override IList<ItemInfo> GetBookList()
	{
		IList<ItemInfo> ret = new List<ItemInfo>();
        // Yields one ItemInfo per skill entry in the GDS table, so skills that share a book give
        // repeated item IDs.
        Dictionary<int, PB_GDS_KnightSkill>.Enumerator _enu = KnightSkillGDS.Instance.GetDataEnumerator();
        KnightSkillData _data = new KnightSkillData();
        while (_enu.MoveNext())
        {
            _data.gdsData = _enu.Current.Value;

            int itemID = _data.gdsData.skillBook;
            ItemInfo item = new ItemInfo();
            item.itemID = itemID;
            HashObject seed = GameMain.instance().getSeed();
            item.itemOwn = ( seed["items"]["i"+itemID] == null ) ? 0 : Global.INT32(seed["items"]["i"+itemID]);
            ret.Add(item);

            _data = new KnightSkillData();
        }
		
		return ret;
	}
	
	public override IList<ItemInfo> GetUpgradeScroll()
	{
		IList<ItemInfo> ret = new List<ItemInfo>();
		HashObject seed = GameMain.instance().getSeed();
		// If any level of knightSkillInfo.config.upper is missing, the list comes back empty.
		if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"],null)
			&& !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"]["config"],null)
			&& !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"]["config"]["upper"],null))
		{
			HashObject dataHash = seed["knightSkillInfo"]["config"]["upper"];
			UnityScript.Lang.Array keyArray = UnityScript.Lang.Array.op_Implicit(dataHash.Keys);
			for(int i=0;i< keyArray.length; i++)
			{
				ItemInfo item = new ItemInfo();
				// Keys of config.upper are item IDs, and their values are the limit for that item.
				item.itemID = Global.INT32(keyArray[i]);
				item.limit = Global.INT32(seed["knightSkillInfo"]["config"]["upper"][keyArray[i].ToString()]);
				item.itemOwn = GetItemNum(item.itemID);	
				ret.Add(item);
			}
		}
		
		return ret;
	}
	
	public override int GetItemNum(int itemID)
	{
		HashObject seed = GameMain.instance().getSeed();
		// Seed items are keyed by i plus the ID, so item 3001 is read from items.i3001; a missing
		// key counts as 0.
		return (seed["items"]["i"+itemID] == null) ? 0 : Global.INT32(seed["items"]["i"+itemID]);
	}
	
	public override int GetItemCost(int itemID)
	{
		return Shop.instance.getPriceOfItem(itemID,true);
	}
	
	/// <summary>
	/// Asks what forgetting a skill of this type and level gives back (answered in forgetReturnList).
	/// </summary>
	public override void RequestCheckForgetSkill(Constant.GeneralSkillState skillID, int skillLv)
	{
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","checkForget");
		sendDic.Add("skillType",(int)skillID);
		sendDic.Add("skillLv",skillLv);
		// Cleared before sending, so a failed reply leaves an empty list rather than the previous
		// skill's returns.
		forgetReturnList.Clear();
		UnityNet.reqWWW("knightSkill.php",sendDic, new HashObjectCallable(RequestCheckForgetSkillOK), null);
	}

	/// <summary>
	/// Empties the knight's skill slot (1-based) and takes in what the server gives back.
	/// </summary>
	public override void RequestForgetSkill(int generalID, int slotID)
	{
		Hashtable sendDic = new Hashtable();
		sendDic.Add("_ac","forgetSkill");
		sendDic.Add("knightId",generalID);
		sendDic.Add("slot",slotID);
		UnityNet.reqWWW("knightSkill.php",sendDic, new HashObjectCallable(delegate(HashObject result){
			if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
			{
				// Only the matching knight's 1-based slot is reset to Empty at level 0.
				foreach(GeneralSkillInfo gs in generalList)
				{
					if(gs.general.knightId == generalID)
					{
						gs.skillList[slotID - 1].skillID = Constant.GeneralSkillState.Empty;
						gs.skillList[slotID - 1].skillLV = 0;
					}
				}
				if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(result["data"],null))
				{
					// Each data key is an item ID, and its value is the count added back to
					// inventory.
					UnityScript.Lang.Array keyArray = _Global.GetObjectKeys(result["data"]);
					for(int i=0; i <keyArray.length ;i++ )
						MyItems.instance().AddItem(Global.INT32(keyArray[i]), Global.INT32(result["data"][Global.GetString(keyArray[i])]));
				}
				OnForgetSkillOK();
			}
		}), null);
	}

	/// <summary>
	/// Fills forgetReturnList from data, mapping item ID keys to counts; OnCheckForgetSkillOK is
	/// raised even when the reply is not ok, which leaves the list empty.
	/// </summary>
	void RequestCheckForgetSkillOK(HashObject result)
	{
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
		{
			UnityScript.Lang.Array keyArray = _Global.GetObjectKeys(result["data"]);
			for(int i=0; i <keyArray.length ;i++ )
			{
				ForgetReturnItem item = new ForgetReturnItem();
				item.itemID = Global.INT32(keyArray[i]);
				string keyString = Global.GetString(keyArray[i]);
				item.itemNum = Global.INT32(result["data"][keyString]);
				forgetReturnList.Add(item);
			}		
		}
		OnCheckForgetSkillOK();
	}
	
	public override HashObject BuildAcdemyInfo()
	{
		// Looks up building type 11; a position of -1 means the city has none, which pushes an
		// error and returns null.
		int academyIndex = Building.instance().getPositionForType(11);
		HashObject  retHash = null;
		if(academyIndex == -1)
		{
			ErrorMgr.instance().PushError("",Data.getArString("Scout.NoUniversityDesc"));
		}
		else
		{
			Building.BuildingInfo academyInfo = Building.instance().buildingInfo(academyIndex, 11);
			// The ShowSkillLib flag and the building info are packed into the returned hash.
			retHash = new HashObject(new Hashtable{ {"ShowSkillLib",true}, {"infor",academyInfo} });
		}	
		return retHash;
	}
	
	public override IList<ForgetReturnItem> GetForgetReturnList()
	{
		return forgetReturnList;
	}
	
	/// <summary>
	/// Reads a slot's unlock level from knightSkillInfo.config.skillSlot, keyed by Global.ap plus
	/// slotID, and returns 0 when that config is missing.
	/// </summary>
	public override int GetSlotUnlockLv( int slotID )
	{
		HashObject seed = GameMain.instance().getSeed();
		if(!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"],null)
			&& !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"]["config"],null)
			&& !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(seed["knightSkillInfo"]["config"]["skillSlot"],null))
		{
			HashObject slotHash = seed["knightSkillInfo"]["config"]["skillSlot"];
			return Global.INT32(slotHash[Global.ap + slotID]);
		}

		return 0;
	}
	
	/// <summary>
	/// Pushes the in-game help page keyed skillLearn with the trans_horiz transition.
	/// </summary>
	public override void PushInGameHelp()
	{
		InGameHelpSetting setting = new InGameHelpSetting();
		setting.type = "other";
		setting.key = "skillLearn";
		setting.name = Data.getArString("IngameHelp.SkillLearn_Title");

		MenuMgr.instance.PushMenu("InGameHelp", setting, "trans_horiz");		
	}
}
