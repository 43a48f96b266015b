/*
 * Loads the gear skill table for the current world and answers per-skill queries in JSON
 * (kFromLocal) or CSV (kCSVVersion) form, switching on fileType as the gear table does. Init first
 * loads the bundled baseGearSkill CSV into its own GearCSV table, then records the format. CSV
 * data goes into the GearCSV table "gearskill": from the downloaded file when one exists,
 * otherwise from the bundled asset. JSON data goes through the base loadDataFromLocal and setData.
 * Each getter reads either a key in the skill's JSON entry or a fixed column, routed through
 * GetItemValue.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections.Generic;
using fortress;

[Serializable]
public class GearSkillGDS : GDS {
    string mName = "gearSkill";
    string FILE_SUFFIX_CSV = ".csv";
    int fileType;
    [NonSerialized]
    static GearSkillGDS singleton;
    public GearSkillGDS()
    {
        mName = "gearSkill";
        FILE_SUFFIX_CSV = ".csv";
        // Until Init(int) or LoadGearDataFromLocal(int) runs, the path and every getter use the
        // JSON format.
        fileType = Constant.GDSVersion.kFromLocal;
    }

    public static GearSkillGDS instance() {
        if (null == singleton) {
            singleton = new GearSkillGDS();
        }
        return singleton;
    }

    public static void free() {
        singleton = null;
    }
	
    public virtual void Init(int type)
    {
        // The base skills are loaded whatever type is passed, before fileType changes.
        base.Init();
        //先加载Base战法
        LoadBaseSkill();
        fileType = type;
    }
	
    void LoadBaseSkill()
    {
        TextAsset text = null;
        string txt = null;
        text = TextureMgr.instance().LoadText ("baseGearSkill", TexturePath.DATA);
        txt = text.text;
        // Goes into a separate GearCSV table named "baseGearSkill", apart from the downloaded
        // "gearskill" table.
        GearCSV.LoadStringToHash(txt, "baseGearSkill");
    }
	
    override public string getFullFilePath()  {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return applicationTxtDir + "/" + mName + "_" + Datas.instance().worldid() + fortress.GDS.FILE_SUFFIX;
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            return applicationTxtDir + "/" + mName + "_" + Datas.instance().worldid() + FILE_SUFFIX_CSV;
        }
        return null;
    }
	
    override public bool IsGDSFileExist() {
        string path = getFullFilePath();
		return File.Exists(path);
    }
	
    public virtual void LoadGearDataFromLocal(int type) {
        // fileType is set first so that getFullFilePath, used by the CSV loader, returns the .csv
        // path.
        fileType = type;
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            loadDataFromLocal(mName);
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            LoadGearDataFromCSV();
        }
    }

    public virtual void LoadGearDataFromLocal()
    {
        loadDataFromLocal(mName);
    }
    virtual public void LoadGearDataFromCSV()
    {
        TextAsset text = null;
        string txt = null;
        string fullPath = getFullFilePath();
        //兼容已经下载好的数据，有本地下载文件，直接加载
        FileInfo fi = new FileInfo(fullPath);
        if (!fi.Exists) {
            text = TextureMgr.instance().LoadText (mName, TexturePath.DATA);
            txt = text.text;
            // The table name is the lowercase "gearskill", while the file and asset name in mName
            // is "gearSkill".
            GearCSV.LoadStringToHash(txt, "gearskill");
        }
        else {
            GearCSV.LoadToHash(fullPath, "gearskill");
        }
    }

    virtual public void SetGearData(byte[] bytes, bool load2RAM, bool bReload) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            setData(bytes,mName,load2RAM,bReload);
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            setDataCSV(bytes, mName, load2RAM, bReload);
            Global.Log ("download gdsskill");
        }
    }

    virtual public void setDataCSV (byte[] bytes, string fileName, bool load2RAM, bool bReload)
    {
        // The flag is set only after a successful write and reload; for example, world 12 and race
        // 3 give the key "gearSkill_12_3".
        bool write2FileRes = writeToFileCSV(bytes, getFullFilePath());

        if (write2FileRes == true)
        {
            LoadGearDataFromCSV();
            Flags.instance().SetValue(fileName + "_" + getWorldId() + "_" + Datas.instance().getRaceId(), true);
        }
    }

    virtual public string GetItemValue(string idValue, int columnNum)
    {
        // CSV column map used by the getters: 0 type, 1 subType, 2 color, 3 rare, 4 iconSkill, 5
        // iconLevel, 6 iconTarget, 7 isPercent, 8 onward the levels.
        return GearCSV.GetItemValue(idValue,columnNum,"gearskill");
    }

    virtual public int GetType(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "type");
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),0);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public string GetTarget(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "subType");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),1);
            return tmp;
        }

        return null;
    }

    virtual public string GetColor(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "color");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),2);
            return tmp;
        }

        return null;
    }

    virtual public int GetRare(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetInt(id.ToString(), "rare");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),3);
            return Global.INT32(tmp);
        }

        return 0;
    }

    virtual public string GetIconSkill(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "iconSkill");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),4);
            return tmp;
        }

        return null;
    }

    virtual public string GetIconLevel(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "iconLevel");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),5);
            return tmp;
        }

        return null;
    }

    virtual public string GetIconTarget(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            return GetString(id.ToString(), "iconTarget");
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),6);
            return tmp;
        }

        return null;
    }

    virtual public int GetLevelData(int id, int level) {
        const int NULL_Value = 0;
        // A negative level returns 0 in both formats. JSON reads level.lv<level>. CSV reads column
        // 8 + (level − 1), so level 1 is column 8 and level 3 is column 10.
        if (level < 0)  return (int)NULL_Value;
        if (fileType == Constant.GDSVersion.kFromLocal) {
            return GetInt (id.ToString (), "level", "lv" + level);
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),8 + (level - 1));
            return Global.INT32(tmp);
        }

        return (int)NULL_Value;
    }

    virtual public int GetStoneData(int id, int stoneid) {
        if (fileType == Constant.GDSVersion.kFromLocal) {
            return GetInt (id.ToString (), "stone", stoneid.ToString ());
        }
        else if(fileType == Constant.GDSVersion.kCSVVersion)
        {
            // In the CSV format every stone value comes back as -1; an unknown fileType gives 0.
            return -1;
        }

        return 0;
    }

    virtual public bool GetIsPercent(int id) {
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            // Any nonzero stored value counts as true.
            return GetInt(id.ToString(), "isPercent") == 0 ? false : true;
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            string tmp = GetItemValue(id.ToString(),7);
            return Global.INT32(tmp) == 0 ? false : true;
        }

        return false;
    }

    public virtual HashObject GetSkillObject(int id, int level)
    {
        // level is not used; this returns the whole JSON entry for the id.
        HashObject obj = m_Data[id.ToString()];

        return obj;
    }

    /// <summary>
    /// 获取所有内置基础战法ID
    /// </summary>
    /// <returns>The base skills.</returns>
    public virtual List<int> GetBaseSkills()
    {
        List<int> returnVal = new List<int>();

        // JSON form: every key that converts to an id below Constant.Gear.NullSkillID is counted
        // as a base skill. The CSV form takes the ids from GearCSV.GetBaseID on the "gearskill"
        // table.
        if (fileType == Constant.GDSVersion.kFromLocal)
        {
            HashObject data = getData();
            UnityScript.Lang.Array keys = _Global.GetObjectKeys(data);
            foreach (string key in keys)
            {
                int skid = Global.INT32(key);
                if (skid < Constant.Gear.NullSkillID)
                {
                    returnVal.Add(skid);
                }
            }
        }
        else if (fileType == Constant.GDSVersion.kCSVVersion)
        {
            returnVal = GearCSV.GetBaseID("gearskill");
        }
        return returnVal;
    }

}
