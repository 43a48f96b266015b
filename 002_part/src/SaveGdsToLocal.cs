/*
 * Downloaded game data tables arrive as GdsInfo items, and a background writer thread hands each
 * one to the data store for its type. SaveGds enqueues under a lock on the queue and starts a
 * writer if none is running. The writer takes one item per 100 ms pass, saves it outside the lock,
 * and exits once the queue is empty and IsLoopWrite finds the tracked tables loaded, or once
 * QuitThread is called. Each save sets a static load flag and posts a SaveGdsVersion to
 * CallBackUiThread, which records the server version in Datas. Init resets most flags and must run
 * before a fresh load.
 */
using fortress;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

[System.Serializable]
public class SaveGdsToLocal :CallBackBase
{
	/// <summary>
	/// Created on the first GetInstance call; the constructor is private, so every caller shares
	/// this one queue.
	/// </summary>
	private static SaveGdsToLocal instance;
	
	private Hashtable gdsHashTable ;
	
	/// <summary>
	/// Set to true by QuitThread; while it is true
	/// the writer thread leaves its loop.
	/// </summary>
	private static bool isLoop = false;
	/// <summary>
	/// True while a writer thread is running, so later SaveGds calls only enqueue and
	/// never start a second writer.
	/// </summary>
	private static bool isWrite = false;

    /// <summary>
    /// Every access, from callers and from the writer thread alike, happens inside lock(gdsQueue).
    /// </summary>
    private Queue<GdsInfo> gdsQueue;  //保存GDS的队列
	
	/// <summary>
	/// Type codes carried in GdsInfo.GdsType, which SaveGdsFiles and SaveGdsVersion dispatch on. An
	/// unknown code stores nothing and sets no flag, but it still posts a version callback, and
	/// SaveGdsVersion throws on it.
	/// </summary>
	public static int STR_GDS = 1;
	public static int GDS_TEXT = 2;
	public static int PVE_GDS = 3;
	public static int TROOP_GDS = 4;
	public static int BUILDING_GDS = 5;
	public static int MYSTRY_GDS = 6;
	public static int GEAR_GDS = 7;
	public static int GEARSKILL_GDS = 8;
	public static int GEARSKILL_LEVELUP_GDS = 9;
	public static int GEARENHANCE_GDS = 10;
	public static int GEARSYS_GDS = 11;
	public static int ALLIANCEBOSS_GDS = 12;
	public static int OTHER_RACE_ONE = 13;
	public static int OTHER_RACE_TWO = 14;
	public static int JEWEL_GDS = 15;
	public static int KNIGHT_SKILL_GDS = 16;
	public static int MOUNT_GDS = 17;
	public static int ELITE_PVE_GDS = 18;
	
	/// <summary>
	/// Static and set on the writer thread when a table of that type has been stored, or has failed
	/// to store. IsLoopWrite reads them to decide when the writer may stop.
	/// </summary>
	public static bool loadCompleteStr = false;
	public static bool loadCompleteGds = false;
	public static bool loadCompletePve = false;
	public static bool loadCompleteElitePve = false;
	public static bool loadCompleteTroop = false;
	public static bool loadCompleteBuilding = false;
	public static bool loadCompleteMystry = false;
	public static bool loadCompleteGear = false;
	public static bool loadCompleteGearSkill = false;
	public static bool loadCompleteGearLevelUp = false;
	public static bool loadCompleteGearEnhance = false;
	public static bool loadCompleteGearSys = false;
	public static bool loadCompleteAllianceBoss = false;
	public static bool loadCompleteOtherRaceOne = false;
	public static bool loadCompleteOtherRaceTwo = false;
	public static bool loadCompleteJewel = false;
    public static bool loadCompleteKnightSkill = false;
    public static bool loadCompleteMountGDS = false;

    private SaveGdsToLocal()
    {
        gdsQueue = new Queue<GdsInfo>();
    }

    public static SaveGdsToLocal GetInstance()
    {
        if(instance == null)
        {
            instance = new SaveGdsToLocal();
        }
        return instance;
    }


    /// <summary>
    /// Clears the load flags and both thread flags so that a new load starts from nothing; the two
    /// other-race flags are left unchanged. Call it before queueing a new set of tables.
    /// </summary>
    public static void Init()
    {
        loadCompleteStr = false;
        loadCompleteGds = false;
        loadCompletePve = false;
        loadCompleteElitePve = false;
        loadCompleteTroop = false;
        loadCompleteBuilding = false;
        loadCompleteMystry = false;
        loadCompleteGear = false;
        loadCompleteGearSkill = false;
        loadCompleteGearLevelUp = false;
        loadCompleteGearEnhance = false;
        loadCompleteGearSys = false;
        loadCompleteAllianceBoss = false;
        loadCompleteJewel=false;
        loadCompleteKnightSkill = false;
        loadCompleteMountGDS = false;
        isLoop = false;
        isWrite = false;
    }

	/// <summary>
	/// The isWrite check and the writer start run under the same lock the writer holds when it
	/// clears isWrite. An enqueued item is therefore taken by the running writer or starts a new
	/// one, unless QuitThread has stopped the writer.
	/// </summary>
	public override void SaveGds(GdsInfo gdsInfo)
	{
		lock(gdsQueue)
		{
			gdsQueue.Enqueue(gdsInfo);
			if (!isWrite)
			{
				WriteGds();
			}
		}
	}

    //强制线程退出
    public override void QuitThread()
    {
        // The writer sees this at the top of its next pass and exits without clearing isWrite, so
        // later SaveGds calls only enqueue until Init resets both flags.
        isLoop = true;
    }

    /// <summary>
    /// 初始化一个线程，和构造函数一起检查队列是否为空，如果不为空，开始读取队列对文件进行写入
    /// </summary>
    void WriteGds()
	{
		// Set before the thread starts, while SaveGds still holds the queue lock.
		isWrite = true;
		
		
		Thread m_Thread = new Thread(delegate(){
			while(!isLoop)
			{
				// Ends only once every tracked table has loaded and the queue is empty; a later
				// SaveGds then starts a new writer.
				GdsInfo gdsInfo = null;
				lock(gdsQueue)
				{
					if(gdsQueue.Count > 0)
					{
						gdsInfo = gdsQueue.Dequeue();
					}
					else if(IsLoopWrite())
					{
						isWrite = false;
						break;
					}
				}
				// The save runs outside the lock, so SaveGds callers are not held up while a table
				// is stored.
				if(gdsInfo != null)
				{
					SaveGdsFiles(gdsInfo);
				}
				// Every pass sleeps 100 ms whether or not it found work, so while tables are
				// outstanding an empty queue is polled ten times a second.
				Thread.Sleep(100);
			}
		});
		m_Thread.Start();	
	}
	
	/// <summary>
	/// True only when all fifteen checked flags are set; the jewel and other-race flags are not
	/// among them.
	/// </summary>
	bool IsLoopWrite()
	{
		bool isLoopWrite = false;
		if(loadCompleteStr &&
        	loadCompleteGds &&
        	loadCompletePve &&
            loadCompleteElitePve &&
        	loadCompleteTroop &&
        	loadCompleteBuilding &&
        	loadCompleteMystry &&
	        loadCompleteGear &&
	        loadCompleteGearSkill&&
	        loadCompleteGearLevelUp&&
	        loadCompleteGearEnhance&&
	        loadCompleteGearSys &&
	        loadCompleteAllianceBoss &&
            loadCompleteKnightSkill &&
            loadCompleteMountGDS
        )
		{
			isLoopWrite = true;
		}
		return isLoopWrite;
	}
	
	/// <summary>
	/// 根据类型保存文件
	/// </summary>
	/// <param name="gdsInfo">Gds info.</param>
	void SaveGdsFiles(GdsInfo gdsInfo)
	{
		try
		{
			int gdsType = gdsInfo.GdsType;
			if (gdsType == STR_GDS)
			{
				Datas.instance().setStrings(gdsInfo.RaceId,gdsInfo.GdsContent);
				// Strings for any race are stored, but only the player's current race counts
				// toward completion.
				if(Datas.instance().getRaceId() == gdsInfo.RaceId)
				{
					loadCompleteStr = true;
				}
			}
			else if(gdsType == OTHER_RACE_ONE || gdsType == OTHER_RACE_TWO)
			{
			}
			else if(gdsType == GDS_TEXT)
			{
				Datas.instance().setData(gdsInfo.GdsContent, gdsInfo.LoadToRam);
				GodBuffData.getInstance().GetFormula();
				loadCompleteGds = true;
			}
			else if(gdsType == PVE_GDS)
			{
				Datas.instance().setPVEData(gdsInfo.GdsContent, gdsInfo.LoadToRam);
                // The normal campaign is set up right after its data is replaced, and the elite
                // branch does the same for the elite campaign.
                PVEManager.instance().InitByCampaignType(CampaignType.e_Normal_Campaign);
				loadCompletePve = true;
			}
			else if(gdsType == ELITE_PVE_GDS)
			{
				Datas.instance().SetElitePVEData(gdsInfo.GdsContent, gdsInfo.LoadToRam);
                PVEManager.instance().InitByCampaignType(CampaignType.e_Elite_Campaign);
				loadCompleteElitePve = true;
			}
			else if(gdsType == TROOP_GDS)
			{
				GDS_Troop.instance().SetTroopData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteTroop = true;
			}
			else if(gdsType == BUILDING_GDS)
			{
				GDS_Building.instance().SetBuildingData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteBuilding = true;
			}
			else if(gdsType == MYSTRY_GDS)
			{
				SELSAREN.DataTable.MystryChestControl.Instance.saveGds(gdsInfo.GdsContent);
				loadCompleteMystry = true;
			}
			else if(gdsType == GEAR_GDS)
			{
				GearGDS.instance().SetGearData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteGear = true;
			}
			else if(gdsType == GEARSKILL_GDS)
			{
				GearSkillGDS.instance().SetGearData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteGearSkill = true;
			}
			else if(gdsType == GEARSKILL_LEVELUP_GDS)
			{
				SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().SaveGearGds(gdsInfo.GdsContent);
				loadCompleteGearLevelUp = true;
			}
			else if(gdsType == GEARENHANCE_GDS)
			{
				GearItemChestListGDS.instance().SetGearData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteGearEnhance = true;
			}
			else if(gdsType == GEARSYS_GDS)
			{
				GearSysUnlockGDS.instance().SetGearData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteGearSys = true;
			}
			else if(gdsType == ALLIANCEBOSS_GDS)
			{
				AllianceBossGDS.instance().SetAllianceBossData(gdsInfo.GdsContent, gdsInfo.LoadToRam, gdsInfo.BReload);
				loadCompleteAllianceBoss = true;
			}
			else if(gdsType == JEWEL_GDS)
			{
                fortress.Models.Jewel.GDS.JewelGDS gds = fortress.Models.Jewel.GDS.JewelGDS.Instance();
                // Passes the table's own file name and false as the third argument instead of
                // LoadToRam, then reloads the table from local storage.
                gds.setData(gdsInfo.GdsContent,gds.GetFileName(),false,gdsInfo.BReload);
                fortress.Models.Jewel.GDS.JewelGDS.Instance().LoadFromLocal();
				loadCompleteJewel = true;
			}
			else if (gdsType == KNIGHT_SKILL_GDS)
			{
                // Knight skill and mount pass true where the other tables pass LoadToRam.
                KnightSkillGDS.Instance.SaveDataToLocal(gdsInfo.GdsContent, true, gdsInfo.BReload);
                loadCompleteKnightSkill = true;
			}
            else if(gdsType == MOUNT_GDS)
            {
                MountGDS.Instance.SaveDataToLocal(gdsInfo.GdsContent, true, gdsInfo.BReload);
                loadCompleteMountGDS = true;
            }


			// Only the type, server version and race id are copied into a fresh GdsInfo.
			SaveGdsVersion saveGdsVersion = new SaveGdsVersion();
			GdsInfo newGdsInfo = new GdsInfo();
			newGdsInfo.GdsType = gdsInfo.GdsType;
			newGdsInfo.RaceId = gdsInfo.RaceId;
			newGdsInfo.ServerGdsVersion = gdsInfo.ServerGdsVersion;
			saveGdsVersion.CallbackParams = newGdsInfo;
			CallBackUiThread.GetInstance().AddQueue(saveGdsVersion);
			gdsInfo =null;
		}catch(Exception e)
		{
			// A table that fails to save counts as loaded, as one that the server refuses does (memory
			// keeps what it had), so the start and this writer do not wait for it forever.
			Debug.Log("Save gds " + gdsInfo.GdsType + " failed: " + e.Message);
			int gdsType = gdsInfo.GdsType;
			// As on success, a string table counts only when its race is the current one, and an
			// unmatched type sets no flag.
			if(gdsType == STR_GDS && Datas.instance().getRaceId() == gdsInfo.RaceId) loadCompleteStr = true;
			else if(gdsType == GDS_TEXT) loadCompleteGds = true;
			else if(gdsType == PVE_GDS) loadCompletePve = true;
			else if(gdsType == ELITE_PVE_GDS) loadCompleteElitePve = true;
			else if(gdsType == TROOP_GDS) loadCompleteTroop = true;
			else if(gdsType == BUILDING_GDS) loadCompleteBuilding = true;
			else if(gdsType == MYSTRY_GDS) loadCompleteMystry = true;
			else if(gdsType == GEAR_GDS) loadCompleteGear = true;
			else if(gdsType == GEARSKILL_GDS) loadCompleteGearSkill = true;
			else if(gdsType == GEARSKILL_LEVELUP_GDS) loadCompleteGearLevelUp = true;
			else if(gdsType == GEARENHANCE_GDS) loadCompleteGearEnhance = true;
			else if(gdsType == GEARSYS_GDS) loadCompleteGearSys = true;
			else if(gdsType == ALLIANCEBOSS_GDS) loadCompleteAllianceBoss = true;
			else if(gdsType == JEWEL_GDS) loadCompleteJewel = true;
			else if(gdsType == KNIGHT_SKILL_GDS) loadCompleteKnightSkill = true;
			else if(gdsType == MOUNT_GDS) loadCompleteMountGDS = true;
			gdsInfo =null;
		}
		
	}
}

[System.Serializable]
public class SaveGdsVersion : CallBackBase
{
	public SaveGdsVersion ()
	{
	}

	//将版本号保存到Datas类中
	public override void CallBackMethodForQueue()
	{
		// Receives the trimmed GdsInfo copy built in SaveGdsFiles.
		GdsInfo gdsInfo = (GdsInfo)CallbackParams;
		// Every string table, whether for the current race or either other-race code, records its
		// version against its race id.
		if( gdsInfo.GdsType == SaveGdsToLocal.STR_GDS)
		{
			Datas.instance().setStrVer(gdsInfo.ServerGdsVersion, gdsInfo.RaceId);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.OTHER_RACE_ONE)
		{
			Datas.instance().setStrVer(gdsInfo.ServerGdsVersion, gdsInfo.RaceId);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.OTHER_RACE_TWO)
		{
			Datas.instance().setStrVer(gdsInfo.ServerGdsVersion, gdsInfo.RaceId);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GDS_TEXT)
		{
			Datas.instance().setGDSVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.PVE_GDS)
		{
			Datas.instance().setPVEVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.TROOP_GDS)
		{
			Datas.instance().setTroopVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.BUILDING_GDS)
		{
			Datas.instance().setBuildingVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.MYSTRY_GDS)
		{
			Datas.instance().setMystryVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GEAR_GDS)
		{
			Datas.instance().setGearVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GEARSKILL_GDS)
		{
			Datas.instance().setGearSkillVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GEARSKILL_LEVELUP_GDS)
		{
			Datas.instance().setSkillLevelUpVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GEARENHANCE_GDS)
		{
			Datas.instance().setSkillChestVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.GEARSYS_GDS)
		{
			Datas.instance().setGearSysVer(gdsInfo.ServerGdsVersion);
		}
		else if(gdsInfo.GdsType == SaveGdsToLocal.ALLIANCEBOSS_GDS)
		{
			Datas.instance().setAllianceBossVer(gdsInfo.ServerGdsVersion);
		}
		else if (gdsInfo.GdsType == SaveGdsToLocal.KNIGHT_SKILL_GDS)
		{
			Datas.instance ().setKnightSkillVer (gdsInfo.ServerGdsVersion);
		}
        else if(gdsInfo.GdsType == SaveGdsToLocal.MOUNT_GDS)
        {
            Datas.instance().setMountGDSVer(gdsInfo.ServerGdsVersion);
        }
		else if (gdsInfo.GdsType == SaveGdsToLocal.JEWEL_GDS)
        {
            Datas.instance().setJewelVer(gdsInfo.ServerGdsVersion);
        }
		else if (gdsInfo.GdsType == SaveGdsToLocal.ELITE_PVE_GDS)
		{
			Datas.instance().setElitePVEVer(gdsInfo.ServerGdsVersion);
		}
		else{
			// Any type code without a branch here throws, so a new table type needs a case both
			// here and in SaveGdsFiles.
			throw new NotImplementedException("You have to implement SaveGdsVersion for your gds type:" + gdsInfo.GdsType);
		}
		gdsInfo = null;

    }
}
