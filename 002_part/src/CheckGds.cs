/*
 * At sign-up, decides for each game data table whether to download a newer copy or load the one
 * stored on the device. startCheckGds first zeroes the stored version of any table whose file is
 * missing. It then reads per-table versions and MD5 strings from the sign-up result and runs one
 * check per table. Each check compares versions through IsDownloadGds and either starts a
 * DownloadGds request or loads the local file and sets that table's SaveGdsToLocal load mark. Free
 * drops the singleton and frees the tables, so the next GetInstance builds and initialises a fresh
 * instance.
 */
using fortress;
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using fortress.Models.Jewel.GDS;

[System.Serializable]
public class CheckGds
{
    [System.NonSerialized]
    private static CheckGds _instance;

    public CheckGds()
    {
    }

    /// <summary>
    /// Server version sentinels: -2 forces a download whatever the local version is, and -1 skips
    /// the download so the local copy is loaded. Any other value is compared with the stored local
    /// version.
    /// </summary>
    [System.NonSerialized]
    public static int COMPULSIVE_DOWNLOAD = -2;
    [System.NonSerialized]
    public static int UNUSED_DOWNLOAD = -1;

    /// <summary>
    /// Creates the instance lazily and runs Init only on creation. After Free, the next call
    /// creates and initialises a new one.
    /// </summary>
    public static CheckGds GetInstance()
    {
        if (RuntimeServices.EqualityOperator(_instance, null))
        {
            _instance = new CheckGds();
            _instance.Init();
        }
        return _instance;
    }

    public static void Free()
    {
        // Clearing the reference makes GetInstance rebuild. The calls below release each table
        // singleton, and loadPreStr is called on Datas after the strings are freed.
        _instance = null;
        // The tables go, so do the marks that they were loaded: the next session waits for its own.
        SaveGdsToLocal.Init();
        fortress.Strings.free();
        Datas.instance().loadPreStr();
        AllianceBossGDS.free();
        GearGDS.free();
        GearSkillGDS.free();
        GDS_Building.free();
        GDS_Troop.free();
        GearItemChestListGDS.free();
        MapData.free();
        GearSysUnlockGDS.free();
    }

    /// <summary>
    /// Prepares the table singletons before a local load or a download fills them. It runs when the
    /// instance is created and again at the start of each startCheckGds. Gear and gear skill get
    /// argument 2, the same value their local loads use.
    /// </summary>
    public virtual void Init()
    {
        GearGDS.instance().Init(2);
        GearSkillGDS.instance().Init(2);
        GDS_Building.instance().Init();
        GDS_Troop.instance().Init();
        GearItemChestListGDS.instance().Init();
        MapData.getInstance().Init();
        fortress.Models.Jewel.GDS.JewelGDS.Instance().Init();
    }

    public virtual void startCheckGds(HashObject signupResult)
    {
        CheckGds cp = this;
        cp.Init();
        cp.RefreshLocalGDSVersions();
        // Every server version starts at -1. If the sign-up result has no check_all_gds entry, no
        // table is downloaded and every check falls back to its local file.
        int serverStrGdsVersion = -1;
        int serverGdsVersion = -1;
        int serverPveGdsVersion = -1;
        int serverElitePveGdsVersion = -1;
        int serverTroopGdsVersion = -1;
        int serverBuildingGdsVersion = -1;
        int serverMystryChestGdsVersion = -1;
        int serverGearGdsVersion = -1;
        int serverGearSkillGdsVersion = -1;
        int serverGearEnhanceGdsVersion = -1;
        int serverGearItemChestGdsVersion = -1;
        int serverGearSysGdsVersion = -1;
        int allianceBossGdsVersion = -1;
        int serverMapdataGdsVersion = -1;
        int serverJewelVersion = -1;
        int serverOtherStrVersion = -1;
        int serverThirdStrVersion = -1;
        int serverKnightSkillGdsVersion = -1;
        int serverMountGdsVersion = -1;
        // Each MD5 value is taken from check_md5_gds and coerced to a string when it is not one
        // already. These are passed to the downloads that take one.
        object gearValue = Global.getValue(signupResult["check_md5_gds"]["gear"]);
        if (!(gearValue is string)) gearValue = RuntimeServices.Coerce(gearValue, typeof(string));
        string gearMd5 = (string)gearValue;
        object gearSkillValue = Global.getValue(signupResult["check_md5_gds"]["gearSkill"]);
        if (!(gearSkillValue is string)) gearSkillValue = RuntimeServices.Coerce(gearSkillValue, typeof(string));
        string gearSkillMd5 = (string)gearSkillValue;
        object gearUpgradeValue = Global.getValue(signupResult["check_md5_gds"]["gearUpgrade"]);
        if (!(gearUpgradeValue is string)) gearUpgradeValue = RuntimeServices.Coerce(gearUpgradeValue, typeof(string));
        string gearEnhanceMd5 = (string)gearUpgradeValue;
        object gearItemChestValue = Global.getValue(signupResult["check_md5_gds"]["gearItemChest"]);
        if (!(gearItemChestValue is string)) gearItemChestValue = RuntimeServices.Coerce(gearItemChestValue, typeof(string));
        string gearItemChestMd5 = (string)gearItemChestValue;
        object campaignValue = Global.getValue(signupResult["check_md5_gds"]["campaign"]);
        if (!(campaignValue is string)) campaignValue = RuntimeServices.Coerce(campaignValue, typeof(string));
        string pveGdsMd5 = (string)campaignValue;
        object eliteCampaignValue = Global.getValue(signupResult["check_md5_gds"]["elitecampaign"]);
        if (!(eliteCampaignValue is string)) eliteCampaignValue = RuntimeServices.Coerce(eliteCampaignValue, typeof(string));
        string elitePveGdsMd5 = (string)eliteCampaignValue;
        object allianceBossValue = Global.getValue(signupResult["check_md5_gds"]["allianceBoss"]);
        if (!(allianceBossValue is string)) allianceBossValue = RuntimeServices.Coerce(allianceBossValue, typeof(string));
        string allianceBossMd = (string)allianceBossValue;
        object knightSkillValue = Global.getValue(signupResult["check_md5_gds"]["knightSkill"]);
        if (!(knightSkillValue is string)) knightSkillValue = RuntimeServices.Coerce(knightSkillValue, typeof(string));
        string knightSkillMd = (string)knightSkillValue;
        // Mount is the only entry checked for null first. A missing key gives an empty MD5 here
        // and version -1 below, so mount then loads from its local file.
        object mountValue = RuntimeServices.EqualityOperator(signupResult["check_md5_gds"]["mount"], null) ? string.Empty : (object)Global.getValue(signupResult["check_md5_gds"]["mount"]);
        if (!(mountValue is string)) mountValue = RuntimeServices.Coerce(mountValue, typeof(string));
        string mountMd = (string)mountValue;
        if (!(RuntimeServices.EqualityOperator(signupResult["check_all_gds"], null)))
        {
            // Versions are read as integers. The string, otherString and thirdString values go to
            // the three-slot string check at the end.
            serverStrGdsVersion = Global.INT32(signupResult["check_all_gds"]["string"].Value);
            serverGdsVersion = Global.INT32(signupResult["check_all_gds"]["data"].Value);
            serverPveGdsVersion = Global.INT32(signupResult["check_all_gds"]["campaign"].Value);
            serverElitePveGdsVersion = Global.INT32(signupResult["check_all_gds"]["elitecampaign"].Value);
            serverTroopGdsVersion = Global.INT32(signupResult["check_all_gds"]["troop"].Value);
            serverBuildingGdsVersion = Global.INT32(signupResult["check_all_gds"]["building"].Value);
            serverMystryChestGdsVersion = Global.INT32(signupResult["check_all_gds"]["mysteryChest"].Value);
            serverGearGdsVersion = Global.INT32(signupResult["check_all_gds"]["gear"].Value);
            serverGearSkillGdsVersion = Global.INT32(signupResult["check_all_gds"]["gearSkill"].Value);
            serverGearEnhanceGdsVersion = Global.INT32(signupResult["check_all_gds"]["gearEnhance"].Value);
            serverGearItemChestGdsVersion = Global.INT32(signupResult["check_all_gds"]["gearItemChest"].Value);
            serverGearSysGdsVersion = Global.INT32(signupResult["check_all_gds"]["sysConfig"].Value);
            allianceBossGdsVersion = Global.INT32(signupResult["check_all_gds"]["allianceBoss"].Value);
            serverMapdataGdsVersion = Global.INT32(signupResult["check_all_gds"]["3dmap"].Value);
            serverJewelVersion = Global.INT32(signupResult["check_all_gds"]["jewel"].Value);
            serverOtherStrVersion = Global.INT32(signupResult["check_all_gds"]["otherString"].Value);
            serverThirdStrVersion = Global.INT32(signupResult["check_all_gds"]["thirdString"].Value);
            serverKnightSkillGdsVersion = Global.INT32(signupResult["check_all_gds"]["knightSkill"].Value);
            serverMountGdsVersion = RuntimeServices.EqualityOperator(signupResult["check_all_gds"]["mount"], null) ? -1 : Global.INT32(signupResult["check_all_gds"]["mount"].Value);
        }
        // The gear table and its sub-tables have their versions and MD5s bundled into one GdsInfo
        // so that CheckGearGdsVersion can handle them in one call.
        fortress.GdsInfo allGearInfo = new fortress.GdsInfo();
        allGearInfo.ServerGearGdsVersion = serverGearGdsVersion;
        allGearInfo.ServerGearSkillGdsVersion = serverGearSkillGdsVersion;
        allGearInfo.ServerGearSkillLevelGdsVersion = serverGearEnhanceGdsVersion;
        allGearInfo.ServerGearEnhanceGdsVersion = serverGearItemChestGdsVersion;
        allGearInfo.ServerGearSysGdsVersion = serverGearSysGdsVersion;
        allGearInfo.ServerGearMd = gearMd5;
        allGearInfo.ServerGearSkillMd = gearSkillMd5;
        allGearInfo.ServerGearSkillLevelMd = gearEnhanceMd5;
        allGearInfo.ServerGearEnhanceMd = gearItemChestMd5;
        SaveGdsToLocal saveGdsToLocal = SaveGdsToLocal.GetInstance();
        // Resets the load marks before the checks run, because each check that loads locally sets
        // its own mark to true.
        SaveGdsToLocal.Init();
        // Tables are checked in this fixed order, with GC.Collect after the campaign tables and
        // again at the end to reclaim memory left by the large loads. Strings are checked last.
        cp.CheckMystryGdsVersion(serverMystryChestGdsVersion);
        cp.CheckGdsVersion(serverGdsVersion);
        cp.CheckPveGdsVersion(serverPveGdsVersion, pveGdsMd5);
        cp.CheckElitePveGdsVersion(serverElitePveGdsVersion, elitePveGdsMd5);
        GC.Collect();
        cp.CheckTroopGdsVersion(serverTroopGdsVersion);
        cp.CheckBuildGdsVersion(serverBuildingGdsVersion);
        cp.CheckGearGdsVersion(allGearInfo);
        cp.CheckAllianceBossGdsVersion(allianceBossGdsVersion, allianceBossMd);
        cp.ChaeckMapData(serverMapdataGdsVersion);
        cp.CheckGDS_Jewel(serverJewelVersion);
        cp.CheckGDS_KnightSkill(serverKnightSkillGdsVersion, knightSkillMd);
        cp.CheckGDS_Mount(serverMountGdsVersion, mountMd);
        cp.CheckStringGds(serverStrGdsVersion, serverOtherStrVersion, serverThirdStrVersion);
        GC.Collect();
    }

    /// <summary>
    /// Examples: local 5 with server 7 downloads. Server 5 or 3 keeps the local copy. Server -1
    /// keeps it even when local is 0. Server -2 downloads even when local is 9.
    /// </summary>
    private bool IsDownloadGds(int localGdsVersion, int serverGdsVersion)
    {
        bool isDownloadGds = false;
        if (serverGdsVersion == COMPULSIVE_DOWNLOAD || (serverGdsVersion != UNUSED_DOWNLOAD && serverGdsVersion > localGdsVersion))
        {
            isDownloadGds = true;
        }
        return isDownloadGds;
    }

    /// <summary>
    /// Checks three string slots at once: the player's race, the other race, and slot 3. The loop
    /// leaves otherRaceId at the last of 1 and 2 that differs from raceId, so race 1 pairs with 2,
    /// race 2 with 1, and any other race id with 2. If any slot needs an update, the method returns
    /// true, using the same sentinel rules as IsDownloadGds.
    /// </summary>
    private bool IsDownloadGdsForString(int serverGdsVersion, int otherGdsVersion, int thirdGdsVersion)
    {
        int raceId = Datas.instance().getRaceId();
        int otherRaceId = 0;
        for (int i = 1; i <= 2; ++i)
        {
            if (i != raceId)
            {
                otherRaceId = i;
            }
        }
        // Stored string versions are read as 64-bit values and narrowed to int for comparison.
        int localGdsVersion = (int)Global.INT64(Datas.instance().getStrVer(raceId));
        int otherLocalGdsVersion = (int)Global.INT64(Datas.instance().getStrVer(otherRaceId));
        int thirdLocalGdsVersion = (int)Global.INT64(Datas.instance().getStrVer(3));
        bool isDownloadGds = false;
        if (serverGdsVersion == COMPULSIVE_DOWNLOAD || (serverGdsVersion != UNUSED_DOWNLOAD && serverGdsVersion > localGdsVersion) || otherGdsVersion == COMPULSIVE_DOWNLOAD || (otherGdsVersion != UNUSED_DOWNLOAD && otherGdsVersion > otherLocalGdsVersion) || thirdGdsVersion == COMPULSIVE_DOWNLOAD || (thirdGdsVersion != UNUSED_DOWNLOAD && thirdGdsVersion > thirdLocalGdsVersion))
        {
            isDownloadGds = true;
        }
        return isDownloadGds;
    }

    /// <summary>
    /// On the download path no version is stored here. On the local path the jewel table loads and
    /// its mark is set.
    /// </summary>
    private void CheckGDS_Jewel(int ver)
    {
        CheckGds cp = this;
        int localJewelVersion = Datas.instance().getJewelVer();
        if (cp.IsDownloadGds(localJewelVersion, ver))
        {
            DownloadGds.DownloadJewelGDS(ver);
        }
        else
        {
            fortress.Models.Jewel.GDS.JewelGDS.Instance().LoadFromLocal();
            SaveGdsToLocal.loadCompleteJewel = true;
        }
    }

    private void CheckStringGds(int strGdsVersion, int otherStrVersion, int thirdStrVersion)
    {
        CheckGds cp = this;
        // Loads the current race's strings from the device whether or not a download follows.
        Datas.instance().LoadCurrentRaceStrings();
        int raceId = Datas.instance().getRaceId();
        if (cp.IsDownloadGdsForString(strGdsVersion, otherStrVersion, thirdStrVersion))
        {
            // The strings-loaded flag is cleared only on the download path. The local path sets
            // the string load mark instead.
            Flags.instance().GM_STR_LOADED = false;
            DownloadGds.DownloadStrGds(strGdsVersion, raceId, otherStrVersion, thirdStrVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteStr = true;
        }
    }

    /// <summary>
    /// Main game data. On the download path the new version is stored as soon as the request is
    /// made. On the local path the data is loaded first and GodBuffData.GetFormula runs after that.
    /// </summary>
    private void CheckGdsVersion(int gdsVersion)
    {
        CheckGds cp = this;
        int localGdsVersion = Datas.instance().getGdsVer();
        if (cp.IsDownloadGds(localGdsVersion, gdsVersion))
        {
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadGdsTxt(gdsVersion);
            Datas.instance().setGDSVer(gdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGds = true;
            Datas.instance().loadDataFromLocal();
            GodBuffData.getInstance().GetFormula();
        }
    }

    /// <summary>
    /// Campaign data uses campaign type 0. On the local path PVEManager is initialised for type 0.
    /// If the seed exists and holds activeApLevel, that value is then passed to UpdateAllianceBoss
    /// for type 0.
    /// </summary>
    private void CheckPveGdsVersion(int pveGdsVersion, string pveGdsMd5)
    {
        CheckGds cp = this;
        int localPveVersion = Datas.instance().getPveVer();
        if (cp.IsDownloadGds(localPveVersion, pveGdsVersion))
        {
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadPveGds(pveGdsMd5, pveGdsVersion);
            Datas.instance().setPVEVer(pveGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompletePve = true;
            Datas.instance().loadPVEDataFromLocal();
            PVEManager.instance().InitByCampaignType(0);
            HashObject seed = GameMain.instance().getSeed();
            if (!(RuntimeServices.EqualityOperator(seed, null)) && (object)seed["activeApLevel"] != null)
                PVEManager.instance().UpdateAllianceBoss(seed["activeApLevel"], 0);
        }
    }

    /// <summary>
    /// Same pattern as the campaign check, but for elite data with campaign type 1 and the
    /// activeApEliteLevel seed entry.
    /// </summary>
    private void CheckElitePveGdsVersion(int elitePveGdsVersion, string elitePveGdsMd5)
    {
        CheckGds cp = this;
        int localElitePveVersion = Datas.instance().getElitePveVer();
        if (cp.IsDownloadGds(localElitePveVersion, elitePveGdsVersion))
        {
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadElitePveGds(elitePveGdsMd5, elitePveGdsVersion);
            Datas.instance().setElitePVEVer(elitePveGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteElitePve = true;
            Datas.instance().loadElitePVEDataFromLocal();
            PVEManager.instance().InitByCampaignType(1);
            HashObject seed = GameMain.instance().getSeed();
            if (!(RuntimeServices.EqualityOperator(seed, null)) && (object)seed["activeApEliteLevel"] != null)
                PVEManager.instance().UpdateAllianceBoss(seed["activeApEliteLevel"], 1);
        }
    }

    /// <summary>
    /// Only the download path calls Init on the troop table again before the request, then stores
    /// the new version.
    /// </summary>
    private void CheckTroopGdsVersion(int troopGdsVersion)
    {
        CheckGds cp = this;
        int localTroopVersion = Datas.instance().getTroopVer();
        if (cp.IsDownloadGds(localTroopVersion, troopGdsVersion))
        {
            GDS_Troop.instance().Init();
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadTroopGds(troopGdsVersion);
            Datas.instance().setTroopVer(troopGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteTroop = true;
            GDS_Troop.instance().LoadTroopDataFromLocal();
        }
    }

    private void CheckBuildGdsVersion(int buildingGdsVersion)
    {
        CheckGds cp = this;
        int localBuildingVersion = Datas.instance().getBuildingVer();
        if (cp.IsDownloadGds(localBuildingVersion, buildingGdsVersion))
        {
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadBuildingGds(buildingGdsVersion);
            Datas.instance().setBuildingVer(buildingGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteBuilding = true;
            GDS_Building.instance().LoadBuildingDataFromLocal();
        }
    }

    private void CheckMystryGdsVersion(int mystryGdsVersion)
    {
        CheckGds cp = this;
        int localMystryVersion = Datas.instance().getMystryVer();
        if (cp.IsDownloadGds(localMystryVersion, mystryGdsVersion))
        {
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadMystryGds(mystryGdsVersion);
            Datas.instance().setMystryVer(mystryGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteMystry = true;
            SELSAREN.DataTable.MystryChestControl.Instance.loadDataFromLocal();
        }
    }

    /// <summary>
    /// Handles five gear sub-tables in turn, each with its own stored version and load mark: gear,
    /// gear skill, skill level-up, item chest (stored as SkillChestVer) and system unlock. Each
    /// decides on its own, so some can download while others load locally. Only the gear and gear
    /// skill downloads take an MD5.
    /// </summary>
    private void CheckGearGdsVersion(fortress.GdsInfo gearGdsInfo)
    {
        CheckGds cp = this;
        int localGearVersion = Datas.instance().getGearVer();
        bool needsDownload = cp.IsDownloadGds(localGearVersion, gearGdsInfo.ServerGearGdsVersion);
        DownloadGds client = new DownloadGds();
        if (needsDownload)
        {
            DownloadGds.DownloadGearGds(gearGdsInfo.ServerGearMd, gearGdsInfo.ServerGearGdsVersion);
            Datas.instance().setGearVer(gearGdsInfo.ServerGearGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGear = true;
            GearGDS.instance().LoadGearDataFromLocal(2);
        }
        int localGearSkillVersion = Datas.instance().getGearSkillVer();
        needsDownload = cp.IsDownloadGds(localGearSkillVersion, gearGdsInfo.ServerGearSkillGdsVersion);
        if (needsDownload)
        {
            DownloadGds.DownloadGearSkillGds(gearGdsInfo.ServerGearSkillMd, gearGdsInfo.ServerGearSkillGdsVersion);
            Datas.instance().setGearSkillVer(gearGdsInfo.ServerGearSkillGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGearSkill = true;
            GearSkillGDS.instance().LoadGearDataFromLocal(2);
        }
        int localSkillLevelUpVersion = Datas.instance().getSkillLevelUpVer();
        needsDownload = cp.IsDownloadGds(localSkillLevelUpVersion, gearGdsInfo.ServerGearSkillLevelGdsVersion);
        if (needsDownload)
        {
            DownloadGds.DownloadGearSkillLevelGds(gearGdsInfo.ServerGearSkillLevelGdsVersion);
            Datas.instance().setSkillLevelUpVer(gearGdsInfo.ServerGearSkillLevelGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGearLevelUp = true;
            SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().LoadGdsFromLocal();
        }
        int localSkillChestVersion = Datas.instance().getSkillChestVer();
        needsDownload = cp.IsDownloadGds(localSkillChestVersion, gearGdsInfo.ServerGearEnhanceGdsVersion);
        if (needsDownload)
        {
            DownloadGds.DownloadGearEnhanceGds(gearGdsInfo.ServerGearEnhanceGdsVersion);
            Datas.instance().setSkillChestVer(gearGdsInfo.ServerGearEnhanceGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGearEnhance = true;
            GearItemChestListGDS.instance().LoadGearDataFromLocal();
        }
        int localGearSysVersion = Datas.instance().getGearSysVer();
        needsDownload = cp.IsDownloadGds(localGearSysVersion, gearGdsInfo.ServerGearSysGdsVersion);
        if (needsDownload)
        {
            GearSysUnlockGDS.instance().Init();
            DownloadGds.DownloadGearSysGds(gearGdsInfo.ServerGearSysGdsVersion);
            Datas.instance().setGearSysVer(gearGdsInfo.ServerGearSysGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteGearSys = true;
            GearSysUnlockGDS.instance().LoadGearDataFromLocal();
        }
    }

    /// <summary>
    /// On the download path the alliance boss table is initialised again, the download is requested
    /// with the MD5, and the version is stored.
    /// </summary>
    private void CheckAllianceBossGdsVersion(int allianceBossGdsVersion, string allianceBossMd)
    {
        CheckGds cp = this;
        int localAllianceBossVersion = Datas.instance().getAlliacneBossVer();
        if (cp.IsDownloadGds(localAllianceBossVersion, allianceBossGdsVersion))
        {
            AllianceBossGDS.instance().Init();
            DownloadGds client = new DownloadGds();
            DownloadGds.DownloadAllianceBossGds(allianceBossGdsVersion, allianceBossMd);
            Datas.instance().setAllianceBossVer(allianceBossGdsVersion);
        }
        else
        {
            SaveGdsToLocal.loadCompleteAllianceBoss = true;
            AllianceBossGDS.instance().LoadAllianceBossDataFromLocal();
        }
    }

    /// <summary>
    /// On the download path the request carries the MD5 and no version is stored here. On the local
    /// path the mark is set and the table loads from file.
    /// </summary>
    private void CheckGDS_KnightSkill(int gdsVersion, string mdStr)
    {
        CheckGds cp = this;
        int stKnightSkillVersion = Datas.instance().getKnightSkillVer();
        if (cp.IsDownloadGds(stKnightSkillVersion, gdsVersion))
            DownloadGds.DownloadKnightSkillGds(gdsVersion, mdStr);
        else
        {
            SaveGdsToLocal.loadCompleteKnightSkill = true;
            KnightSkillGDS.Instance.LoadDataFromLocal();
        }
    }

    /// <summary>
    /// Same pattern as knight skill, using the mount version, which is -1 whenever the sign-up
    /// result has no mount entry.
    /// </summary>
    private void CheckGDS_Mount(int gdsVersion, string mdStr)
    {
        CheckGds cp = this;
        int mountVersion = Datas.instance().getMountGDSVer();
        if (cp.IsDownloadGds(mountVersion, gdsVersion))
            DownloadGds.DownloadMountGds(gdsVersion, mdStr);
        else
        {
            SaveGdsToLocal.loadCompleteMountGDS = true;
            MountGDS.Instance.LoadDataFromLocal();
        }
    }

    /// <summary>
    /// On the download path no version is stored here. On the local path the map loads from file
    /// without setting a SaveGdsToLocal mark.
    /// </summary>
    private void ChaeckMapData(int mapdataVer)
    {
        CheckGds cp = this;
        int localMapdataVer = Datas.instance().getMapVer();
        if (cp.IsDownloadGds(localMapdataVer, mapdataVer))
        {
            DownloadGds cli = new DownloadGds();
            DownloadGds.DownloadMapData(mapdataVer);
        }
        else
            MapData.getInstance().LoadDataFromFile();
    }

    /// <summary>
    /// Zeroes the stored version of any table whose file is absent, so a positive server version
    /// then triggers a download. For example, with the building file missing and server version 4,
    /// stored 0 &lt; 4, so it downloads. String slots 1 to 3 are checked one by one.
    /// </summary>
    private void RefreshLocalGDSVersions()
    {
        for (int i = 1; i <= 3; ++i)
        {
            if (!Datas.instance().IsStringFileExist(i))
            {
                Datas.instance().setStrVer(0, i);
            }
        }
        if (!Datas.instance().IsGameDataGDSFileExist())
        {
            Datas.instance().setGDSVer(0);
        }
        if (!Datas.instance().IsPVEDataGDSFileExist())
        {
            Datas.instance().setPVEVer(0);
        }
        if (!GDS_Troop.instance().IsGDSFileExist())
        {
            Datas.instance().setTroopVer(0);
        }
        if (!GDS_Building.instance().IsGDSFileExist())
        {
            Datas.instance().setBuildingVer(0);
        }
        if (!Datas.instance().IsMystryChestGDSFileExist())
        {
            Datas.instance().setMystryVer(0);
        }
        if (!GearGDS.instance().IsGDSFileExist())
        {
            Datas.instance().setGearVer(0);
        }
        if (!GearSkillGDS.instance().IsGDSFileExist())
        {
            Datas.instance().setGearSkillVer(0);
        }
        if (!GearSysUnlockGDS.instance().IsGDSFileExist())
        {
            Datas.instance().setGearSysVer(0);
        }
        if (!(fortress.Models.Jewel.GDS.JewelGDS.Instance()).IsGDSFileExist())
        {
            Datas.instance().setJewelVer(0);
        }
        if(!(SELSAREN.DataTable.GearLevelUpDataTable.GetInstance()).IsGDSFileExist())
        {
            Datas.instance().setSkillLevelUpVer(0);
        }
        if(!AllianceBossGDS.instance().IsGDSFileExist())
        {
            Datas.instance().setAllianceBossVer(0);
        }
        if(!KnightSkillGDS.Instance.IsGDSFileExist())
            Datas.instance().setKnightSkillVer(0);
        if(!MountGDS.Instance.IsGDSFileExist())
            Datas.instance().setMountGDSVer(0);
        if(!MapData.getInstance().IsMapFileExist())
        {
            Datas.instance().setMapVer(0);
        }
    }
}
