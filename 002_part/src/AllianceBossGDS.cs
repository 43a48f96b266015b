/*
 * Provides one lazily created shared instance that loads alliance boss data into AllianceBossCSV.
 * It prefers a CSV for the current world on disk and falls back to bundled text. Bytes passed in
 * are written to that file, then reloaded and recorded in a flag.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.IO;
using UnityEngine;
using UnityScript.Lang;
using fortress;

[Serializable]
public class AllianceBossGDS : fortress.GDS
{
	private string mName;

	private string FILE_SUFFIX_CSV;

	[NonSerialized]
	private static AllianceBossGDS singleton;

	public bool bInitOK;

	private AllianceBossGDS()
	{
		mName = "allianceBoss";
		FILE_SUFFIX_CSV = ".csv";
	}

	public static AllianceBossGDS instance()
	{
		// The instance is created and initialised only on the first call. After free() clears it,
		// the next call builds and initialises a fresh one.
		if (RuntimeServices.EqualityOperator(singleton, null))
		{
			singleton = new AllianceBossGDS();
			if (!RuntimeServices.EqualityOperator(singleton, null))
			{
				singleton.Init();
			}
		}
		return singleton;
	}

	public static void free()
	{
		singleton = null;
	}

	public override string getFullFilePath()
	{
		// Example: with mName allianceBoss and world id 5, the path is
		// applicationTxtDir/allianceBoss_5.csv, so each world keeps its own file.
		return applicationTxtDir + "/" + mName + "_" + ((Data) Datas.instance()).worldid() + FILE_SUFFIX_CSV;
	}

	public override bool IsGDSFileExist()
	{
		string fullFilePath = getFullFilePath();
		return File.Exists(fullFilePath);
	}

	public virtual void LoadAllianceBossDataFromLocal()
	{
		LoadAllianceBossDatabyCSV();
	}

	public virtual void LoadAllianceBossDatabyCSV()
	{
		TextAsset textAsset = null;
		string csvText = null;
		string fullFilePath = getFullFilePath();
		FileInfo fileInfo = new FileInfo(fullFilePath);
		// With no file on disk for this world, the bundled text resource named by mName is parsed
		// instead; both branches set bInitOK.
		if (!fileInfo.Exists)
		{
			textAsset = TextureMgr.instance().LoadText(mName, TexturePath.DATA);
			csvText = textAsset.text;
			AllianceBossCSV.LoadStringToHash(csvText, "allianceboss");
			bInitOK = true;
		}
		else
		{
			AllianceBossCSV.LoadToHash(fullFilePath, "gear");
			bInitOK = true;
		}
	}

	public virtual void SetAllianceBossData(byte[] bytes, bool load2RAM, bool bReload)
	{
		setDataCSV(bytes, mName, load2RAM, bReload);
	}

	public virtual void setDataCSV(byte[] bytes, string fileName, bool load2RAM, bool bReload)
	{
		// Reloading and setting the flag happen only when the write succeeds. The flag key joins
		// the file name, world id and race id with underscores.
		if (writeToFileCSV(bytes, getFullFilePath()))
		{
			LoadAllianceBossDatabyCSV();
			Flags.instance().SetValue(fileName + "_" + getWorldId() + "_" + ((Data) Datas.instance()).getRaceId(), true);
		}
	}

	public virtual BossInfo getBossByID(int id)
	{
		BossInfo result = null;
		result = AllianceBossCSV.GetBossByID(id);
		return result;
	}
}
