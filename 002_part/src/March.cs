/*
 * Tracks every city's outgoing marches as queue items and turns server results into game-state and
 * menu updates. init reads the seed's "outgoing_marches" table, builds a MarchVO for each entry
 * and puts it in its city's queue. The queue callbacks queueItemAdded and queueItemRemoved keep
 * marchHash in step, set knight status, return troops and notify menus. Lookup methods scan the
 * queues city by city, execute methods send march requests and run callbacks, and ReportPVE must
 * run before showReport because showReport reads the march that ReportPVE stores.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class March:BaseQueueMgr
{
	/// <summary>
	/// Lazily created shared instance; a restart callback sets it back to null.
	/// </summary>
	[NonSerialized]private static March singleton;
	/// <summary>
	/// Whole game seed given to init; every seed read and write in this class goes through it.
	/// </summary>
	private HashObject seed;
	/// <summary>
	/// Battle result stored by ReportPVE and read by showReport.
	/// </summary>
	private HashObject curMarch;
	private int curMarchId;
	/// <summary>
	/// Marches tracked by the queue callbacks, keyed Global.ap + "_" + cityId + "_" + marchId, so
	/// city 3, march 42 gives Global.ap + "_3_42".
	/// </summary>
	private Hashtable marchHash=new Hash();	
	/// <summary>
	/// Stays true until init finishes, so marches loaded from the seed don't open start-march menus
	/// or send "onMarchOK".
	/// </summary>
	private bool _eg=true;
	public March()
	{
	}
	/// <summary>
	/// Builds the instance on first call and registers a restart hook that drops it, so the next
	/// call after a restart builds a fresh one with _eg true again.
	/// </summary>
	public static March instance()
	{
		if(singleton == null)
		{
			singleton=new March();
			GameMain.instance().resgisterRestartFunc(new CallableFunc(delegate()
			{
				singleton=null;
				return null;
			}));
		}
		return singleton;
	}
	/// <summary>
	/// Sets "unit1Return" through "unitNReturn" to 0, where N is the number of troop types; the
	/// index is 1-based, so 5 types give unit1Return..unit5Return.
	/// </summary>
	public static void clearMarchReturnCount(HashObject march)
	{
		var troopList = GDS_Troop.instance().GetUnitsList();
		var list2len = troopList.length;
		for(var i=1;i<=list2len;i++)
		{
			march["unit"+i+"Return"]=new HashObject(0);	
		}
	}
	/// <summary>
	/// Must run before any method that reads the seed. It clears the queues, then adds every seed
	/// march to its city's queue.
	/// </summary>
	public virtual void init(HashObject sd)
	{
		seed=sd;
		var march_hash=seed["outgoing_marches"].Table;
		MarchVO march;
		int cityId=default(int);
		clearAll();
		foreach(DictionaryEntry k_v in march_hash)
		{
			string cityIdStr=k_v.Key as string;
			// City keys carry a one-letter prefix, so "c1231" becomes city id 1231.
			cityIdStr=cityIdStr.Substring(1);//"c1231"
			cityId=Global.INT32(cityIdStr);
			foreach(DictionaryEntry k_v2 in (k_v.Value as HashObject).Table)
			{
				HashObject smObj=k_v2.Value as HashObject;
				addSeedMarchObj2Mgr(cityId,smObj); 
			}
		}
		_eg=false;
	}
	/// <summary>
	/// Looks only in the current city's queue and returns null when that city has no queue or no
	/// march with this id.
	/// </summary>
	public virtual MarchVO getMarch(int mid)
	{
		BaseQueue bq=getQueue(GameMain.instance().getCurCityId());
		if(bq==null)
		return null;
		var data=bq.GetData();
		foreach(MarchVO mv in data)
		{
			if(mv.marchId==mid)
			{
				return mv;
			}
		}
		return null;
	}
	/// <summary>
	/// Each of the city-scanning lookups below reads city ids from seed["cities"], skips cities
	/// with no queue and returns the first match in city order.
	/// </summary>
	public virtual bool isPVEMarchExist()
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				// A status other than 0 counts as a PVE march still in progress.
				if(CheckIsPVECampaignByMarchType(march.marchType) && march.marchStatus !=0)
				{
					return true;
				}
			}
			
		}
		return false;
	}
	public virtual MarchVO getMarchInTotalCitites(int mid)
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(march.marchId==mid)
				{
					return march;
				}
			}
			
		}
		return null;
	}
	public virtual MarchVO getPVEMarchBylid(long lid)
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(CheckIsPVECampaignByMarchType(march.marchType) && lid == march.levelId)
				{
					return march;
				}
			}
			
		}
		return null;
	}
	public virtual MarchVO getPVEMarch(int marchId)
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(CheckIsPVECampaignByMarchType(march.marchType) && marchId==march.marchId)
				{
					return march;
				}
			}
			
		}
		return null;
	}
	public virtual long getPVELevelByMid(int marchId)
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(CheckIsPVECampaignByMarchType(march.marchType) && marchId==march.marchId)
				{
					return march.levelId;
				}
			}
			
		}
		// -1 means no PVE march with this id was found.
		return -1;
	}
	public virtual long getCurPVELevelId()
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(CheckIsPVECampaignByMarchType(march.marchType) && march.marchStatus !=0)
				{
					return march.levelId;
				}
			}
			
		}
		// Returns the level of the first PVE march whose status is not 0, or -1 when there is
		// none.
		return -1;
	}
	public virtual int getPVEMarchIdByLevel(long levelId)
	{
		var cities=seed["cities"];
		HashObject city=null;
		for(int i=0;i<GameMain.instance().getCitiesNumber();i++)
		{
			city=cities[Global.ap+i];
			var bq=getQueue(Global.INT32(city[Global.ap+"0"]));
			if(bq==null)
			continue;
			var data=bq.GetData();
			foreach(MarchVO march in data)
			{
				if(CheckIsPVECampaignByMarchType(march.marchType) && march.levelId==levelId)
				{
					return march.marchId;
				}
			}
			
		}
		// 0 means no PVE march targets this level.
		return 0;
	}
	/// <summary>
	/// Types 10 and 17 are the two campaign march types.
	/// </summary>
	public virtual bool CheckIsPVECampaignByMarchType(int marchType)
	{
		return marchType == (int)March.MarchType.PVECampaign || marchType == (int)March.MarchType.NewPVECampaign;
	}
	public virtual void UpdateMineState(HashObject _data)
	{
	}
	/// <summary>
	/// Builds a MarchVO from the seed object and adds it to the city's queue; a null object adds
	/// nothing, and the return value is null in both cases.
	/// </summary>
	public virtual MarchVO addSeedMarchObj2Mgr(int cityId,HashObject smObj)
	{
		MarchVO march=new MarchVO();
		if(smObj==null)
		{
		}
		else
		{
			march.cityId=cityId;
			march.mergeDataFrom(smObj);
			add2Queue(march,cityId);
		}
		return null;
	}
	/// <summary>
	/// A march already stored under the same key is the old copy of this march: it gets status -1
	/// so the removal callback ignores it, then the new item replaces it.
	/// </summary>
	public override void queueItemAdded(QueueItem qItem,int qId)
	{
		var marchFinish=marchHash[Global.ap+"_"+qId+"_"+qItem.id] as MarchVO;
		var smObj=qItem as MarchVO;
		var buildQueueAction=true;
		if(marchFinish!=null)
		{
			marchFinish.marchStatus=-1;
			marchFinish.calcRemainingTime();
			marchHash.Remove(Global.ap+"_"+qId+"_"+qItem.id);
		}
		else
		buildQueueAction=marchFinish==null;
		if(CheckIsPVECampaignByMarchType(smObj.marchType))
		{
			buildQueueAction=false;
		}
		marchHash[Global.ap+"_"+qId+"_"+qItem.id]=qItem;
		// Knight status 10 is set for every march added; the removal paths set it back to 1.
		General.instance().setGeneralStatus(qId,smObj.knightId,10);
		if(!this._eg)
		{
			// The start-march menu opens only for marches in the city being viewed.
			if(buildQueueAction && qId==GameMain.instance().getCurCityId())MenuMgr.instance.OnStartMarch(qItem);
			MenuMgr.getInstance().sendNotification("onMarchOK",null);
		}
	}
	/// <summary>
	/// Handles a march leaving a queue. What happens depends on its status: -1, 0, 1 or another
	/// value.
	/// </summary>
	public override void queueItemRemoved(QueueItem qItem,int qId)
	{
		var curMarch=qItem as MarchVO;
		var marchFinish=marchHash[Global.ap+"_"+qId+"_"+qItem.id] as MarchVO;
		// Status -1 marks the copy replaced in queueItemAdded, so nothing else is done.
		if(curMarch.marchStatus==-1)
		return;
		// Status 0 means the march has finished: the tracked entry gets status 0, the knight is
		// freed and the entry is dropped. When the tracked entry is this same object, the method
		// stops here.
		if(curMarch.marchStatus==0)
		{
			if(marchFinish!=null)
			{
				marchFinish.marchStatus=0;
				General.instance().setGeneralStatus(qId,curMarch.knightId,1);
				marchHash.Remove(Global.ap+"_"+qId+"_"+qItem.id);
				if(marchFinish==curMarch)
				return;
			}
		}
		else if(curMarch.marchStatus==1)
		{
			switch(curMarch.marchType)
			{
				case 1:
					curMarch.titleStr=Datas.getArString("March.WaitForReportTransport");
					break;
				case 2:
				case 15:
					curMarch.titleStr=Datas.getArString("March.WaitForReportReforince");
					break;
				case 5:
					curMarch.titleStr=Datas.getArString("March.WaitForReportReassign");
					break;
				default:
					curMarch.titleStr=Datas.getArString("March.WaitForReport");	
					break;	
			}			
			curMarch.marchStatus=5;
			curMarch.calcRemainingTime();
		}
		else
		{
			if(marchFinish==curMarch)marchHash.Remove(Global.ap+"_"+qId+"_"+qItem.id);
		}
		// Any status other than 0 asks for a seed refresh.
		if(curMarch.marchStatus!=0)GameMain.instance().seedUpdateAfterQueueInTime(true,2);
		
		// Troops come home when the march is returning (7 or 8), or when it finished while still
		// tracked. Each troop type's count in unitReturnHash is added back to the seed; missing or
		// non-positive counts are skipped.
		if(curMarch.marchStatus==8
		|| curMarch.marchStatus==7
		|| (marchFinish!=null && marchFinish.marchStatus==0 && curMarch.marchStatus==0))
		{
			int unitNum=default(int);
			var unitList=GDS_Troop.instance().GetUnitsList();
			var unitCount=unitList.length;
			for(int i=0;i<unitCount;i++)
			{
				int typeId=(unitList[i] as Barracks.TroopInfo).typeId;
				if(curMarch.unitReturnHash[Global.ap+typeId]==null)
				continue;
				unitNum=Convert.ToInt32(curMarch.unitReturnHash[Global.ap+typeId]);
				if(unitNum>0)Barracks.instance().addUnitsToSeed(typeId,unitNum);
			}
			General.instance().setGeneralStatus(qId,curMarch.knightId,1);
			Barracks.instance().UpadateAllTroop();
		}
		//PVE
		if(CheckIsPVECampaignByMarchType(curMarch.marchType))
		{
			General.instance().setGeneralStatus(qId,curMarch.knightId,1);
			Barracks.instance().UpadateAllTroop();
		}
		// An Attack march that is not in status 8 runs the march quest check.
		if(curMarch.marchType==(int)March.MarchType.Attack && curMarch.marchStatus!=8)UpdateSeed.instance().followCheckQuestForMarch(2);
		MenuMgr.getInstance().sendNotification("marchItemRemoved",curMarch);
	}
	public override BaseQueue creatQueueClass(int qId)
	{
		return base.creatQueueClass(qId);
	}
	public virtual void syncSeedMarch(int cityId,int marchId)
	{
		setMarchReturn(cityId,marchId);
	}
	/// <summary>
	/// Reads the seed object for city and march (for example "c12" then "m7") and adds it to the
	/// queue again as a new MarchVO.
	/// </summary>
	public virtual void setMarchReturn(int cityId,int marchId)
	{
		var smObj=seed["outgoing_marches"]["c"+cityId]["m"+marchId];
		addSeedMarchObj2Mgr(cityId,smObj);
	}
	/// <summary>
	/// Stores a returned-unit count on a tracked march; a march missing from marchHash is ignored.
	/// </summary>
	public virtual void updateMarchVOReturn(int cityId,int marchId,string unitIdStr,object num)
	{
		int i_num=Global.INT32(num);
		var march=marchHash[Global.ap+"_"+cityId+"_"+marchId] as MarchVO;
		if(march==null)
		return;
		march.setUnitReturn(unitIdStr,i_num);
	}
	/// <summary>
	/// Returns every tracked march for which the filter returns true; a null filter keeps them all.
	/// </summary>
	public virtual Array getMarchListByFilter(ICallable func)
	{
		var arr=new Array();
		foreach(DictionaryEntry data in marchHash)
		{
			if(func==null || RuntimeServices.ToBool(func.Call(new object[]{data.Value})))
			{
				arr.push(data.Value);
			}
		}
		return arr;
	}
	/// <summary>
	/// Same filter, but it appends to the given list and returns that list.
	/// </summary>
	public virtual Array getMarchListByFilter(Array list,ICallable func)
	{
		foreach(DictionaryEntry data in marchHash)
		{
			if(func==null || RuntimeServices.ToBool(func.Call(new object[]{data.Value})))
			{
				list.push(data.Value);
			}
		}
		return list;
	}
	/// <summary>
	/// Returns the id of the first seed march in the city that has status 0 or a PVE type, in the
	/// seed table's order. Entries missing status or id are skipped, and 0 comes back when nothing
	/// matches.
	/// </summary>
	public virtual int getMarchId(int cityId)
	{
		int march_id=default(int);
		Hashtable march_hash=null;
		march_hash=seed["outgoing_marches"]["c"+cityId].Table;
		foreach(DictionaryEntry k_v in march_hash)
		{
			if(k_v.Value==null || (k_v.Value as HashObject)["marchStatus"]==null || (k_v.Value as HashObject)["marchId"]==null)
			{
				continue;
			}
			if(Global.INT32((k_v.Value as HashObject)["marchStatus"])==0 || 
				CheckIsPVECampaignByMarchType(Global.INT32((k_v.Value as HashObject)["marchType"])))
			{
				march_id=Global.INT32((k_v.Value as HashObject)["marchId"]);
				break;
			}
		}
		return march_id;
	}
	/// <summary>
	/// After a successful request, copies any new mine energy into the seed and syncs it, plays the
	/// start sound, then calls okFunc with the server result.
	/// </summary>
	public virtual void executeMarch(object reqVAR,ICallable okFunc)
	{
		UnityNet.reqExecuteMarch(reqVAR,delegate(HashObject result)
		{	
			if(result["mineEnergy"]!=null)
			{
				seed["mineEnergy"]=result["mineEnergy"];
				MineMgr.Instance().syncEnergySeed();
			}
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});
		},null);
	}
	/// <summary>
	/// Calls okFunc without a null check, then opens the score menu, which needs the current NGUI
	/// menu to be the world boss pane.
	/// </summary>
	public virtual void executeWorldBossMarch(object reqVAR,ICallable okFunc)
	{
		UnityNet.RequestAttackWorldBoss(reqVAR,new Action<HashObject>(delegate(HashObject result)
		{
			okFunc.Call(new object[]{result});
			((fortress.WorldBoss.WorldBossMenuPane)MenuMgrCS.getInstance().GetCurNGUIMenu()).OpenScoreMenu(Global.INT64(result["score"]));
		}),null);
	}
	public virtual void executePVEMarch(object reqVAR,ICallable okFunc)
	{
		UnityNet.reqExecutePVEMarch(reqVAR,delegate(HashObject result)
		{
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});
		},null);
	}
	public virtual void executeElitePVEMarch(object reqVAR,ICallable okFunc)
	{
		UnityNet.reqExecuteElitePVEMarch(reqVAR,delegate(HashObject result)
		{
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});
		},null);
	}
	public virtual void executeTimePeriodMarch(object reqVAR,ICallable okFunc)
	{
		UnityNet.reqExecuteTimePeriodMarch(reqVAR,delegate(HashObject result)
		{
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});	
		},null);
	}
	/// <summary>
	/// Handles an alliance boss march result. An open CampaignMenu receives the "updateMarch" data
	/// as a message. Otherwise each march of type 11 that has "fght" data opens a battle mail with
	/// the player as attacker, and the seed is refreshed.
	/// </summary>
	protected virtual void excuteAllianceOK(HashObject result)
	{
		var updateMarchObj=result["updateMarch"];
		if(updateMarchObj!=null)
		{
			var menu=MenuMgr.instance.getMenu("CampaignMenu");
			if(menu!=null)
			menu.SendMenuMessage("OnAllianceBossMarch",updateMarchObj);
			else
			{
				var keys=_Global.GetObjectKeys(updateMarchObj);
				var cityId=0;
				for(int i=0;i<keys.length;i++)
				{
					// City keys look like "c12"; splitting on 'c' and taking the second part gives
					// 12.
					cityId=Global.INT32(((string)keys[i]).Split("c"[0])[1]);
					var marchKeys=_Global.GetObjectKeys(updateMarchObj[(string)keys[i]]);
					 
					for(int j=0;j<marchKeys.length;j++)
					{
						var march=updateMarchObj[(string)keys[i]][(string)marchKeys[j]];
						if(march["marchType"]!=null
						&& Global.INT32(march["marchType"])==11)
						{
							if(march["fght"] !=null)
							{
								var atkrName=seed["players"]["u"+Datas.instance().tvuid()]["n"].Value as string;
								var battleHeader=new Hash
								{
									{"atknm",atkrName},
									{"defnm",Datas.getArString("Common.Enemy")},
									{"battle",1}
								};
								var header=new HashObject(battleHeader);
								var battleData=updateMarchObj[(string)keys[i]][(string)marchKeys[j]];
								var data=new Hash
								{
									{"data",battleData},
									{"header",header}
								};
								MenuMgr.getInstance().PushMenu("SubEmailDetail",data,"trans_pop");
							}
						}
					}
				}
				UpdateSeed.instance().update_seed_ajax(true,null);
			}
		}
	}
	/// <summary>
	/// campaignType picks the elite or the normal endpoint. Errors show a localized "Error.err_" +
	/// code message and tell an open CampaignMenu to refresh the boss.
	/// </summary>
	public virtual void executeAllianceBossMarch(object reqVAR,int campaignType,ICallable okFunc)
	{
		Action<HashObject> onMarchOK=delegate(HashObject result)
		{
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});
			this.excuteAllianceOK(result);
		};
		Action<string,string> onMarchError=delegate(string errorMsg,string errorCode)
		{
			if(errorCode!=null)
			{
				string errMsg=Datas.getArString("Error.err_"+errorCode);
				ErrorMgr.instance().PushError("",errMsg);
			}
			var menu=MenuMgr.instance.getMenu("CampaignMenu");
			if(menu!=null)
			menu.SendMenuMessage("RefreshBoss",true);
		};
		//campaignType==0 common
		//campaignType==1 elite
		if(campaignType==(int)_CampaignType.ELITE)
		UnityNet.reqAllianceBossMarch_Elite(reqVAR,onMarchOK.Invoke,onMarchError.Invoke);
		else
		UnityNet.reqAllianceBossMarch(reqVAR,onMarchOK.Invoke,onMarchError.Invoke);
	}
	/// <summary>
	/// When the server reports an overloaded reinforcement, a confirm dialog opens. Confirming sets
	/// "force" to "1" on the request and sends it again through this method; reqVAR must be a
	/// Hashtable for that resend.
	/// </summary>
	public virtual void exeAllianceReinforce(object reqVAR ,ICallable marchOkFunc)// add for fix reinforce isrOverload error
	{
		UnityNet.reqAllianceReinforce(reqVAR,delegate(HashObject result)
		{
			if(result["isReinforcedOverload"]!=null)
			{
				ICallable cb1=new CallableFunc(delegate()
				{
					MenuMgr.instance.PopMenu("");
					var vars=reqVAR as Hashtable;
					vars["force"]=""+1;
					exeAllianceReinforce(vars,marchOkFunc);
					return null;
				});
				var cf=MenuMgr.getInstance().getConfirmDialog();
				cf.setButtonText(Datas.getArString("Common.Cancel"),Datas.getArString("Common.OK_Button"));
				cf.setLayout(576,334);
				cf.setTitleY(60);
				cf.setContentRect(50,64,500,260);
				cf.setContentAlignment(TextAnchor.UpperLeft);
				cf.SetTxtColor(new Color(15/255F, 12/255F,7/255F));
				cf.SetTxtFontType(FontType.DEFAULT_BOLD);
				cf.setContent2Rect(64,156,460,260);
				cf.setTxt2FontType(FontType.PAGE_INFO);
				cf.SetTxt2Color(new Color(15/255F, 12/255F,7/255F));
				cf.setContent2Txt( Datas.getArString( "Allw.Continue" ) );
				MenuMgr.instance.PushConfirmDialog(Datas.getArString("Error.err_4250"),"",null,cb1);
			}
			else
			{
				SoundMgr.instance().PlayEffect("start_march",false);
				if(marchOkFunc!=null)
				marchOkFunc.Call(new object[]{result});
			}
		},delegate(string errorMsg,string errorCode)
		{
			if(errorCode!=null)
			{
				string errMsg=Datas.getArString("Error.err_"+errorCode);
				ErrorMgr.instance().PushError("",errMsg);
			}
		});
	}
	/// <summary>
	/// Alliance attack: success plays the start sound and calls okFunc; an error code shows its
	/// localized message.
	/// </summary>
	public virtual void exeAlliPersonalAttack(object reqVAR,ICallable okFunc)
	{
		UnityNet.reqAlliancePersonalAttack(reqVAR,delegate(HashObject result)
		{
			SoundMgr.instance().PlayEffect("start_march",false);
			if(okFunc!=null)
			okFunc.Call(new object[]{result});
		},delegate(string errorMsg,string errorCode)
		{
			if(errorCode!=null)
			{
				string errMsg=Datas.getArString("Error.err_"+errorCode);
				ErrorMgr.instance().PushError("",errMsg);
			}
		});
	}
	/// <summary>
	/// Writes a new marching entry (status 1) into the current city's seed and returns it. Return
	/// time mirrors the outward trip: start 1000 and eta 1600 give return 2200.
	/// </summary>
	public virtual object addToSeed(string marchid,long start,long eta,string xcoord,string ycoord,string type,string kid,string tid,string ttype,string tlevel)
	{
		var cityId=GameMain.instance().getCurCityId();
		var march_hash_source=new Hash
		{
			{"marchId", marchid}, 
			{"destinationUnixTime", eta}, 
			{"marchUnixTime", start}, 
			{"returnUnixTime", eta+(eta-start)},
			{"toXCoord", xcoord}, 
			{"toYCoord", ycoord}, 
			{"marchType", type}, 
			{"knightId", kid},
			{"fromCityId",cityId},
			{"marchStatus",1}
		};
		var marchHashObj=new HashObject(march_hash_source);
		var type_int=Global.INT32(type);
		// Tile fields are stored only for non-PVE marches that have a tile id.
		if(!string.IsNullOrEmpty(tid) && !instance().CheckIsPVECampaignByMarchType(type_int))
		{
			marchHashObj["toTileId"]=new HashObject(tid);
			marchHashObj["toTileType"]=new HashObject(ttype);
			marchHashObj["toTileLevel"]=new HashObject(tlevel);
		}
		// For PVE marches, tid, xcoord and ycoord carry the level, chapter and map ids.
		if(instance().CheckIsPVECampaignByMarchType(type_int))
		{
			marchHashObj["levelId"]=new HashObject(tid);
			marchHashObj["chapterId"]=new HashObject(xcoord);
			marchHashObj["mapId"]=new HashObject(ycoord);
		}
		var kId=Global.INT32(kid);
		if(kId>0)General.instance().setGeneralStatus(cityId,kId,10);
		
		seed["outgoing_marches"]["c"+cityId]["m"+marchid]=marchHashObj;
		return marchHashObj;
	}
	/// <summary>
	/// Capacity is the type 12 building's effect "8" at the city's highest level of that building,
	/// plus the knight's gear troops when containGear is set and a knight is given. PvP adds the
	/// troop-size boost as a percent and rounds: 1000 with a 25 boost gives 1250.
	/// </summary>
	public virtual long getTroopMax(int cityId,Knight knight,bool isPvP ,bool containGear)
	{
		long troopMax=0;
		int gearTroop=0;
		if(knight!=null)
		{
			if(containGear)
			gearTroop=GearManager.Instance().GetKnightTroop(knight);
		}
		var level=Building.instance().getMaxLevelForType(12,cityId);
		troopMax=(long)(gearTroop+GDS_Building.instance().getBuildingEffect(12,level,"8"));
		if(isPvP)
		troopMax=(long)Mathf.Round(troopMax*(1+BuffAndAlert.instance().GetTroopSizeBoost()/100f));
		return troopMax;
	}
	/// <summary>
	/// Stores the PVE result for showReport and moves the matching march in the current city
	/// straight to its end; a result without "updateMarch" is ignored.
	/// </summary>
	public virtual void ReportPVE(HashObject result)
	{
		if(result==null || result["updateMarch"]==null)
		{
			return;
		}
		curMarch=result["updateMarch"] as HashObject;
		curMarchId=Global.INT32( result["marchId"]);
		var marchVo=getMarch(curMarchId);
		if(marchVo !=null)
		marchVo.speed2End();
	}
	/// <summary>
	/// Uses the result stored by ReportPVE and returns early unless the march is a PVE type. It
	/// updates the level and map from the result, then opens the new-record or march-report menu.
	/// </summary>
	public virtual  void showReport()
	{
		Debug.Log("显示report");
		int marchType=-1;
		if(curMarch["marchType"]!=null)
			marchType=Global.INT32( curMarch["marchType"]);
		if(!CheckIsPVECampaignByMarchType(marchType))
			return;
		var lId=Global.INT32 (curMarch["lid"]);
		var campaignType=PVEManager.instance().GetCampaignTypeByMarch(marchType);
		var chapter=PVEManager.instance().getChapterByLevelId(lId,campaignType);
		if(chapter!=null)
		{
			var menu=MenuMgr.instance.getMenu("CampaignMenu") as Menu;
			if(menu!=null)
			menu.SendMenuMessage("updateCurChapter",null);

			var map=chapter.getMapbyLId(lId);
			var level=map.getLevelByid(lId);
			if(curMarch["gloryResult"]!=null)
			{
				if(curMarch["gloryResult"]["exGlory"]!=null)
					level.extraGlory=curMarch["gloryResult"]["exGlory"].Value+"";
				// Base glory is total minus extra: glory 120 with exGlory 20 stores "100".
				level.glory=(Global.INT32( curMarch["gloryResult"]["glory"])-(Global.INT32( curMarch["gloryResult"]["exGlory"])))+"";
				level.gloryTimes=Global.INT32(curMarch["gloryResult"]["times"].Value);
				level.gloryLimit=Global.INT32(curMarch["gloryResult"]["limit"].Value);
			}
			if(curMarch["xp"]!=null)
				level.resultXp=Global.INT32(curMarch["xp"].Value);
			if((map!=null)&&(Global.INT32( curMarch["winner"])!=0)&&(level!=null))
			{
				level.setBattleResult(true);
				if(curMarch["finishResult"]!=null)
				{
					map.syncKeyNums(curMarch["finishResult"]);
					level.gotKeyCount=Global.INT32( curMarch["finishResult"]["key_dropped"].Value);
				}
				if(curMarch["item"]!=null)
				{
					var items=_Global.GetObjectKeys(curMarch["item"]);
					
					// The results have two prize slots; a non-zero item id also adds the item to
					// the player's items.
					level.PrizeResultIdArray=new int[2];
					level.PrizeResultCountArray=new int[2];
					for(int i=0;i<items.length;i++)
					{
						var data=items[i];
						level.PrizeResultIdArray[i]=Global.INT32(data);
						level.PrizeResultCountArray[i]=Global.INT32(curMarch["item"][""+data].Value);
						if(level.PrizeResultIdArray[i]!=0)
						MyItems.instance().AddItem(level.PrizeResultIdArray[i],level.PrizeResultCountArray[i]);
					}
				}
				// Read before activeNextLevel changes the map, so it tells whether the map was
				// already fully passed before this battle.
				var isPassedAll=map.passedAll;
				map.activeNextLevel(lId);
				map.campaignType=campaignType;
				if(curMarch["levelHistory"]!=null && curMarch["levelHistory"]["stt"]!=null)
				{
					var curScore=Global.INT64(curMarch["levelHistory"]["stt"]);
					// The old level score is read before updateHighScore, so the comparison below
					// checks against the previous record.
					var lyScore=map.score.getLSbyLid(lId);
					if(curMarch["levelHistory"]!=null)
					{
						level.ScoreDetail.mergeData(lId,curMarch["levelHistory"]);
					}
					map.updateHighScore(curMarch["levelHistory"] as HashObject,curMarch["mapHistory"] as HashObject);
					if(curMarch["levelHistory"]!=null)
					{
						level.ScoreDetail.mergeData(lId,curMarch["levelHistory"]);
						var report=	curMarch["levelHistory"] as HashObject;
						// The elses pair with the nearest ifs: with "npc_life" present, a missing
						// or 0 status restores full boss HP and any other status uses npc_life.
						// Without "npc_life", boss HP is left unchanged.
						if(report["npc_life"]!=null)
						if(report["status"]!=null)
						if(Global.INT32(report["status"])==0)
						{	
							level.curBossHP=level.BossHP;
						}
						else
						{
							level.curBossHP=Global.INT64(report["npc_life"]);
						}
						else
						{
							level.curBossHP=level.BossHP;
						}
					}
					
					if(curMarch["resource"]!=null)
						level.syncRes(curMarch["resource"]);
					// A new record with map history opens PVENewRecord in mode 2 when the map was
					// already passed, or mode 1 when this is the map's end level. Every other case
					// opens the plain report.
					if(curScore>lyScore && curMarch["mapHistory"]!=null && curMarch["mapHistory"].Table.Count!=0)
					{	
						if(isPassedAll)
						{
							var data=new HashObject(new Hash
							{
								{"mode",2},
								{"info",map.score}
							});
							
							MenuMgr.instance.PushMenu("PVENewRecord",data,"trans_pop");
						}
						else if(!isPassedAll && PVEManager.instance().GetLevelPos(level)== PVEManager.lItemPos.end)
						{
							var data1=new Hash
							{
								{"mode",1},
								{"info",map.score},
								{"campaignType",campaignType}
							};
							MenuMgr.instance.PushMenu("PVENewRecord",new HashObject(data1),"trans_pop");
						}
						else
						{
							MenuMgr.instance.PushMenu("PVEMarchReport",level,"trans_pop");
						}
					}
					else
					{
						MenuMgr.instance.PushMenu("PVEMarchReport",level,"trans_pop");	
					}
				}

			}
			else if(map!=null && Global.INT32(curMarch["winner"])==0)
			{
				level.PrizeResultId=0;
				level.PrizeCount=0;
				level.PrizeResultIdArray=new int[2];
				level.PrizeResultCountArray=new int[2];
				if(curMarch["finishResult"]!=null)
				{
					map.syncKeyNums( curMarch["finishResult"]);
					if(level!=null)
						level.gotKeyCount=0;
				}
				level.setBattleResult(false);

				if(curMarch["levelHistory"]!=null)
				{
					level.ScoreDetail.mergeData(lId,curMarch["levelHistory"]);
					var report =curMarch["levelHistory"] as HashObject;
					if(report["npc_life"]!=null)
					if(report["status"]!=null)
					if(Global.INT32(report["status"])==0)
					{	
						level.curBossHP=level.BossHP;
					}
					else
					{
						level.curBossHP=Global.INT64(report["npc_life"]);
					}
					else
					{
						level.curBossHP=level.BossHP;
					}

				}
				MenuMgr.instance.PushMenu("PVEMarchReport",level,"trans_pop");
			}
		}

		// Activates an alliance boss when the result names one, using its map, type, id and alive
		// time.
		if(curMarch["alliancePVE"]!=null
		&& curMarch["alliancePVE"]["activeBoss"]!=null )
		{
			var boss_mapid=Global.INT64(curMarch["alliancePVE"]["activeBoss"]["mapid"].Value);
			var boss_bosstype=Global.INT64(curMarch["alliancePVE"]["activeBoss"]["boss_type"].Value);
			var boss_warId=Global.INT32(curMarch["alliancePVE"]["activeBoss"]["bossId"].Value);
			PVEManager.instance().ActiveAllianceBoss(boss_mapid,boss_bosstype,boss_warId,Global.INT64(curMarch["alliancePVE"]["activeBoss"]["alive_time"].Value),campaignType);
		}
		
		PVEManager.instance().delMarchIdforLevel(lId);
		UpdateSeed.instance().update_seed_ajax(true,null);
		Menu msgMenu=MenuMgr.instance.getMenu("PVEMapMenu");
		if(msgMenu!=null)
		msgMenu.SendMenuMessage("UnLockMenu",null);
	}
	protected virtual void syncSeedLoaded()
	{
	}
	
	public static string getMarchTypeString(MarchVO march)
	{
		return getMarchTypeString(march.marchType,march.marchStatus);
	}
	/// <summary>
	/// Status 10 always gives the mining text, whatever the type.
	/// </summary>
	public static string getMarchTypeString(int type,int status)
	{
		Datas d=Datas.instance();
		if(status==10)
		{
			return Datas.getArString("TileConquest.Mine");	
		}
		return getMarchTypeString(type);
	}
	/// <summary>
	/// Types other than 1, 2, 3, 4, 5 and 15 return null.
	/// </summary>
	public static string getMarchTypeString(int type)
	{
		Datas d=Datas.instance();
		string marchTypeStr=null;
		switch(type)
		{
			case 1:
				marchTypeStr=Datas.getArString("Common.Transport");
				break;
			case 2:
			case 15:
				marchTypeStr=Datas.getArString("Common.Reinforce");
				break;
			case 3:
				marchTypeStr=Datas.getArString("Common.Scout");	
				break;
			case 4:
				marchTypeStr=Datas.getArString("Common.Attack");	
				break;
			case 5:
				marchTypeStr=Datas.getArString("Common.Reassign");	
				break;
		}
		return marchTypeStr;
	}
	
	

	/// <summary>
	/// The kinds of march by their server type (MarchVO's titles): 15 is the alliance war's
	/// reinforcement, 10 and 17 the campaign's marches.
	/// </summary>
	public enum MarchType
	{
		Transport = 1,
		Reinforce = 2,
		Attack = 4,
		Reassign = 5,
		PVECampaign = 10,
		bigReinforce = 15,
		NewPVECampaign = 17
	}

	/// <summary>
	/// The kind of a march type given as text ("4" is Attack); a type with no kind matches none.
	/// </summary>
	public virtual MarchType ConverToMarchType(string type)
	{
		return (MarchType)Global.INT32(type);
	}

	/// <summary>
	/// Statuses 7 and 8 both read as returning; any status not listed gives the undefined text.
	/// </summary>
	public static string getMarchStatusString(int status)
	{
		Datas d=Datas.instance();
		string marchStatusStr=null;
		switch(status)
		{
			case 1:
				marchStatusStr=Datas.getArString("Common.Marching");	
				break;
			case 2:
				marchStatusStr=Datas.getArString("Common.Defending");
				break;
			case 5:
				marchStatusStr=Datas.getArString("March.WaitForReport");
				break;
			case 8:
			case 7:
				marchStatusStr=Datas.getArString("Common.Returning");
				break;
			case 9:
				marchStatusStr=Datas.getArString("Common.Aborting");
				break;
			case 10:
				marchStatusStr=Datas.getArString("TileConquest.Mining");
				break;
			default:
				marchStatusStr=Datas.getArString("Common.Undefined");
				break;
		}
		return marchStatusStr;
	}
	public static string getTileTypeString(int type)
	{
		return Datas.getArString(Constant.tileTypeMap[type]);
	}
	/// <summary>
	/// Wraps a parameterless function as ICallable; Call ignores its arguments.
	/// </summary>
	private class CallableFunc : ICallable
	{
		private readonly Func<object> func;
		public CallableFunc(Func<object> func)
		{
			this.func=func;
		}
		public object Call(object[] args)
		{
			return func();
		}
	}
}
