/*
 * Loads the gear table for the current world and answers per-gear queries in one of two formats,
 * chosen by fileType: a JSON document (kFromLocal) or a CSV table (kCSVVersion). Both formats
 * first look for a downloaded file under applicationTxtDir, named from mName and the world id. If
 * that file is missing, they fall back to the bundled text asset of the same name. Downloaded
 * bytes arrive through SetGearData, which writes the file, reloads it and sets a flag. Each getter
 * branches on fileType: JSON lookups use the base GetInt/GetString by id and key path, and CSV
 * lookups read a numbered column through GearGDSCS.GetItemValue.
 */
using UnityEngine;
using System;
using System.IO;
using JasonReflection;
using fortress;

[System.Serializable]
public class GearGDS : GearGDSCS {
    /// <summary>
    /// Used as the base of the downloaded file name, as the bundled asset name and as the prefix of
    /// the download flag key.
    /// </summary>
    string mName = "gear";
    string FILE_SUFFIX_CSV = ".csv";
    [System.NonSerialized]
    static GearGDS singleton;
    GearGDS(): base() {
    }

    /// <summary>
    /// Creates the object lazily and calls the parameterless Init, so fileType is not chosen here;
    /// it is set later by Init(int) or LoadGearDataFromLocal(int).
    /// </summary>
    public static GearGDS instance() {
        if (null == singleton) {
            singleton = new GearGDS();
            if (null != singleton) {
                singleton.Init();
            }
        }
        return singleton;
    }

    public static void free() {
        // Dropping the reference makes the next instance() call build and initialise a fresh
        // object.
        singleton = null;
    }
	
    /// <summary>
    /// Example: with world id 12 and the CSV format this yields applicationTxtDir/gear_12.csv; with
    /// any other fileType the result is null.
    /// </summary>
    override public string getFullFilePath() {
        if (fileType == Constant.GDSVersion.kFromLocal) {
			return applicationTxtDir + "/" + mName + "_" + Datas.instance().worldid() + fortress.GDS.FILE_SUFFIX;
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion) {
            return applicationTxtDir + "/" + mName + "_" + Datas.instance().worldid() + FILE_SUFFIX_CSV;
        }
        return null;
    }
	
    override public bool IsGDSFileExist() {
        // For a null path (unknown fileType) File.Exists returns false, so this reports no file.
        string path = getFullFilePath();
		return File.Exists(path);
    }
	
    virtual public void Init(int type) {
        // Base initialisation runs first, then this object is registered with GearGDSCS, and only
        // then is the format recorded.
        base.Init();
        GearGDSCS.SetGDSInstance(this);
        fileType = type;
    }
	
    virtual public void LoadGearDataFromLocal(int type) {
        // fileType is stored before loading because getFullFilePath, called inside both loaders,
        // picks the file extension from it; a type that matches neither format loads nothing.
        fileType = type;
        if (type == Constant.GDSVersion.kFromLocal) {
            LoadGearDataFromLocal();
        }
        else if (type == Constant.GDSVersion.kCSVVersion) {
            LoadGearDatabyCSV();
        }
    }

    /// <summary>
    /// Fills the GearCSV table "gear", which the column getters read through
    /// GearGDSCS.GetItemValue; only the file's existence is checked before it is read.
    /// </summary>
    virtual public void LoadGearDatabyCSV() {
        TextAsset text = null;
        string txt = null;

        string fullPath = getFullFilePath();
        FileInfo fi = new FileInfo(fullPath);
        if (!fi.Exists)
        {
            text = TextureMgr.instance().LoadText (mName, TexturePath.DATA);
            txt = text.text;
            GearCSV.LoadStringToHash(txt, "gear");
        }
        else
        {
            GearCSV.LoadToHash(fullPath, "gear");
        }
    }

    /// <summary>
    /// Fallback order: the decrypted downloaded file; if it is missing or cannot be read, the
    /// bundled asset; if the decrypted text fails to parse, the downloaded file is deleted and the
    /// bundled asset is parsed instead.
    /// </summary>
    virtual public void LoadGearDataFromLocal() {
        TextAsset text = null;
        string txt = null;
        bool isencrypted = false;
        HashObject jo = null;

        string fullPath = getFullFilePath();
        if (!File.Exists(fullPath))
        {
            text = TextureMgr.instance().LoadText (mName, TexturePath.DATA);
            txt = text.text;
            isencrypted = false;
        }
        else
        {
            try
            {
                txt = ReadFromEncryptedFile(fullPath);
                // Marks the text as coming from the downloaded file, so that a parse failure below
                // can discard that file.
                isencrypted = true;
            }
            catch (Exception)
            {
                text = TextureMgr.instance().LoadText (mName, TexturePath.DATA);
                txt = text.text;
                isencrypted = false;
            }
        }

        if (isencrypted)
        {
            try {
                jo = new JSONParse().Parse(txt);
            }
            catch (Exception) {
                // Deleting the file means the next load finds no download and goes straight to the
                // bundled asset.
                if (File.Exists(fullPath))
                    File.Delete(fullPath);
                text = TextureMgr.instance().LoadText (mName, TexturePath.DATA);
                jo = new JSONParse().Parse(text.text);
            }
        }
        else
            jo = new JSONParse().Parse(text.text);

        m_Data = jo["data"];
        // The version is stored as a string in both m_Version and m_LastLoadVersion; adding
        // string.Empty turns the value into text.
        m_LastLoadVersion = m_Version = jo["ver"].Value + string.Empty;
    }

    virtual public void SetGearData(byte[] bytes, bool load2RAM, bool bReload) {
        // Bytes are discarded when fileType matches neither format.
        if (fileType == Constant.GDSVersion.kFromLocal)
            setData(bytes, mName, load2RAM, bReload);
        else if(fileType == Constant.GDSVersion.kCSVVersion)
            setDataCSV(bytes, mName, load2RAM, bReload);
    }

    virtual public void setDataCSV (byte[] bytes, string fileName, bool load2RAM, bool bReload)
    {
        // load2RAM and bReload are not used on the CSV path. The flag is set only when the write
        // succeeds; for example, world 12 and race 3 give the key "gear_12_3".
        bool write2FileRes = writeToFileCSV(bytes, getFullFilePath());

        if (write2FileRes == true)
        {
            LoadGearDatabyCSV();
            Flags.instance().SetValue(fileName + "_" + getWorldId() + "_" + Datas.instance().getRaceId(), true);
        }
    }

    /// <summary>
    /// CSV column map used by the getters: 0 icon, 1 rare, 2 type, 3 requirement, 13 target. Values
    /// are converted with Global.INT32, and 0 is returned for an unknown fileType.
    /// </summary>
    virtual public int GetRare(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt (id.ToString (), "rare");
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString (),1);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetType(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "type");
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),2);
            return Global.INT32(tmp);
        }

        return 0; 
    }

    virtual public string GetReq(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            // JSON form: returns the value under the first key that GetObjectKeys yields, an empty
            // string when req has no keys, and null when the gear has no req entry.
            HashObject req = UtilityTools.Find(getData(), id.ToString(), "req");
            if (null != req)
            {
                UnityScript.Lang.Array list = _Global.GetObjectKeys(req);
                foreach (string i in list)
                {
                    return Global.ToString(req[i]);
                }
                return string.Empty;
            }
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            // In the CSV table the requirement is read from column 3.
            for (int idx = 3; idx < 7; ++idx)
            {
                string tmp = GearGDSCS.GetItemValue(id.ToString(),idx);
                return tmp;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the localized name from the key "gearName.g&lt;id&gt;", whatever the fileType.
    /// </summary>
    virtual public string GetGearName(int id) {
        return Data.getArString("gearName.g" + id);
    }

    virtual public string GetIcon(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString (id.ToString (), "icon");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),0);
            return tmp;
        }

        return null;
    }

    /// <summary>
    /// In the CSV table each level has a block of 7 columns starting at 15 + 7·level, in this
    /// order: attack, life, troop, load, speed, experience, might. For example, the experience of
    /// level 2 is at 20 + 14 = 34. In JSON it is gearConf.l2.e.
    /// </summary>
    virtual public int GetExperence(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "e");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),20 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetAttack(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(),"gearConf","l" + level.ToString (),"a");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),15 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetSpeed(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "s");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),19 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetLoad(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "l");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),18 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetMight(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "m");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),21 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetLife(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "h");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),16 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public int GetTroop(int id, int level) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "gearConf", "l" + level.ToString(), "t");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),17 + level * 7);
            return Global.INT32(tmp);
        }

        return 0;
    }
	
    /// <summary>
    /// The enhancement columns (65 life, 66 attack, 67 troop) and column 64 (hero gear info) are
    /// read from the CSV table without checking fileType.
    /// </summary>
    virtual public int GetEnhanciveAttack(int id)
	{
		string tmp = GearGDSCS.GetItemValue(id.ToString(),66);
        return Global.INT32(tmp);
	}
	
    virtual public int GetEnhanciveLife(int id)
	{
		string tmp = GearGDSCS.GetItemValue(id.ToString(),65);
        return Global.INT32(tmp);
	}
	
   virtual public int GetEnhanciveTroop(int id)
	{
		string tmp = GearGDSCS.GetItemValue(id.ToString(),67);
        return Global.INT32(tmp);
	}
    
    virtual public string GetHeroGearInfo(int id)
    {
        return GearGDSCS.GetItemValue(id.ToString(),64);
    }

    virtual public string GetTarget(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "baseTarget");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GearGDSCS.GetItemValue(id.ToString(),13);
            return tmp;
        }
        return null;
    }

    /// <summary>
    /// level is not used; this returns the whole JSON entry for the id from m_Data.
    /// </summary>
    virtual public HashObject GetArmHashObject(int id, int level) {
        HashObject ho = this.m_Data[id.ToString()];
        return ho;
    }
}
