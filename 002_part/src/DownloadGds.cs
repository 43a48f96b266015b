using fortress;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fetches game-data tables from the game server, one post per table to "downloadGds.php" at the
/// selected server's address, and hands each answer to SaveGdsToLocal, which writes and loads it
/// on its thread and then records the version. The post names the table by its key in the
/// signup answer's "check_all_gds" ("gds"), with the version ("ver"), the md5 from
/// "check_md5_gds" when there is one ("md5") and, for string tables, the race ("raceId"). A
/// failed download is only logged.
/// </summary>
[System.Serializable]
public class DownloadGds
{
	[System.NonSerialized]
	private static string GDS_URL = "downloadGds.php";

	public DownloadGds()
	{
	}

	private static void Download(string gdsName, int version, string md5, int raceId, Action<byte[]> onLoaded)
	{
		WWWForm form = new WWWForm();
		form.AddField("gds", gdsName);
		form.AddField("ver", version);
		if (!string.IsNullOrEmpty(md5))
			form.AddField("md5", md5);
		if (raceId > 0)
			form.AddField("raceId", raceId);
		WWW www = new WWW(SELSARENNet.getSelectedServer() + GDS_URL, form);
		CoHelper.Instance.StartCo(WaitForDownload(www, gdsName, onLoaded));
	}

	private static IEnumerator WaitForDownload(WWW www, string gdsName, Action<byte[]> onLoaded)
	{
		yield return www;
		if (www.error == null)
			onLoaded(www.bytes);
		else
			Debug.Log("Download gds " + gdsName + " failed: " + www.error);
	}

	/// <summary>
	/// Queues the table to be saved and loaded into memory, then its version recorded.
	/// </summary>
	private static void Save(int gdsType, int version, int raceId, byte[] bytes)
	{
		GdsInfo gdsInfo = new GdsInfo();
		gdsInfo.GdsType = gdsType;
		gdsInfo.GdsContent = bytes;
		gdsInfo.ServerGdsVersion = version;
		gdsInfo.RaceId = raceId;
		gdsInfo.LoadToRam = true;
		gdsInfo.BReload = false;
		SaveGdsToLocal.GetInstance().SaveGds(gdsInfo);
	}

	private static void DownloadAndSave(string gdsName, int gdsType, int version, string md5)
	{
		Download(gdsName, version, md5, 0, delegate(byte[] bytes) { Save(gdsType, version, 0, bytes); });
	}

	/// <summary>
	/// The player's race strings always; the other race's (race 1 or 2) and the third string file
	/// (slot 3) when the server gives them a version. The race's file, whose save lets the start go
	/// on (SaveGdsToLocal.loadCompleteStr), is asked for once the shared file 3 is queued to be saved.
	/// </summary>
	public static void DownloadStrGds(int strGdsVersion, int raceId, int otherStrVersion, int thirdStrVersion)
	{
		int otherRaceId = raceId == 1 ? 2 : 1;
		Action raceStrings = delegate() { Download("string", strGdsVersion, null, raceId, delegate(byte[] bytes) { Save(SaveGdsToLocal.STR_GDS, strGdsVersion, raceId, bytes); }); };
		if (otherStrVersion != CheckGds.UNUSED_DOWNLOAD)
			Download("otherString", otherStrVersion, null, otherRaceId, delegate(byte[] bytes) { Save(SaveGdsToLocal.STR_GDS, otherStrVersion, otherRaceId, bytes); });
		if (thirdStrVersion != CheckGds.UNUSED_DOWNLOAD)
			Download("thirdString", thirdStrVersion, null, 3, delegate(byte[] bytes) { Save(SaveGdsToLocal.STR_GDS, thirdStrVersion, 3, bytes); raceStrings(); });
		else
			raceStrings();
	}

	public static void DownloadGdsTxt(int gdsVersion)
	{
		DownloadAndSave("data", SaveGdsToLocal.GDS_TEXT, gdsVersion, null);
	}

	public static void DownloadPveGds(string pveGdsMd5, int pveGdsVersion)
	{
		DownloadAndSave("campaign", SaveGdsToLocal.PVE_GDS, pveGdsVersion, pveGdsMd5);
	}

	public static void DownloadElitePveGds(string elitePveGdsMd5, int elitePveGdsVersion)
	{
		DownloadAndSave("elitecampaign", SaveGdsToLocal.ELITE_PVE_GDS, elitePveGdsVersion, elitePveGdsMd5);
	}

	public static void DownloadTroopGds(int troopGdsVersion)
	{
		DownloadAndSave("troop", SaveGdsToLocal.TROOP_GDS, troopGdsVersion, null);
	}

	public static void DownloadBuildingGds(int buildingGdsVersion)
	{
		DownloadAndSave("building", SaveGdsToLocal.BUILDING_GDS, buildingGdsVersion, null);
	}

	public static void DownloadMystryGds(int mystryGdsVersion)
	{
		DownloadAndSave("mysteryChest", SaveGdsToLocal.MYSTRY_GDS, mystryGdsVersion, null);
	}

	public static void DownloadGearGds(string gearMd5, int gearGdsVersion)
	{
		DownloadAndSave("gear", SaveGdsToLocal.GEAR_GDS, gearGdsVersion, gearMd5);
	}

	public static void DownloadGearSkillGds(string gearSkillMd5, int gearSkillGdsVersion)
	{
		DownloadAndSave("gearSkill", SaveGdsToLocal.GEARSKILL_GDS, gearSkillGdsVersion, gearSkillMd5);
	}

	/// <summary>
	/// The gear level-up table, versioned as "gearEnhance".
	/// </summary>
	public static void DownloadGearSkillLevelGds(int gearSkillLevelGdsVersion)
	{
		DownloadAndSave("gearEnhance", SaveGdsToLocal.GEARSKILL_LEVELUP_GDS, gearSkillLevelGdsVersion, null);
	}

	/// <summary>
	/// The gear item chest table, versioned as "gearItemChest".
	/// </summary>
	public static void DownloadGearEnhanceGds(int gearEnhanceGdsVersion)
	{
		DownloadAndSave("gearItemChest", SaveGdsToLocal.GEARENHANCE_GDS, gearEnhanceGdsVersion, null);
	}

	public static void DownloadGearSysGds(int gearSysGdsVersion)
	{
		DownloadAndSave("sysConfig", SaveGdsToLocal.GEARSYS_GDS, gearSysGdsVersion, null);
	}

	public static void DownloadAllianceBossGds(int allianceBossGdsVersion, string allianceBossMd)
	{
		DownloadAndSave("allianceBoss", SaveGdsToLocal.ALLIANCEBOSS_GDS, allianceBossGdsVersion, allianceBossMd);
	}

	public static void DownloadJewelGDS(int jewelVersion)
	{
		DownloadAndSave("jewel", SaveGdsToLocal.JEWEL_GDS, jewelVersion, null);
	}

	public static void DownloadKnightSkillGds(int knightSkillGdsVersion, string knightSkillMd)
	{
		DownloadAndSave("knightSkill", SaveGdsToLocal.KNIGHT_SKILL_GDS, knightSkillGdsVersion, knightSkillMd);
	}

	public static void DownloadMountGds(int mountGdsVersion, string mountMd)
	{
		DownloadAndSave("mount", SaveGdsToLocal.MOUNT_GDS, mountGdsVersion, mountMd);
	}

	/// <summary>
	/// The map goes straight to MapData; its version is recorded once MapData takes the map as
	/// complete.
	/// </summary>
	public static void DownloadMapData(int mapdataVersion)
	{
		Download("3dmap", mapdataVersion, null, 0, delegate(byte[] bytes)
		{
			MapData.getInstance().GetMapData(bytes);
			if (MapData.getInstance().m_Loaded)
				Datas.instance().setMapVer(mapdataVersion);
		});
	}
}
