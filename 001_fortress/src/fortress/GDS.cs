/*
 * Loads and saves game data tables kept as JSON text. Init must run first: it picks the cache
 * folder that every path is built from. A cached file is named from the table name, world id and
 * race id. Loading prefers that downloaded copy and falls back to the text shipped in the package,
 * read through TextureMgrCS. setData parses freshly received bytes, can keep them in memory, and
 * writes them to the cache for later loads. The Get methods read values from the loaded data by id
 * and field key path.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using JsonFx.Json;

namespace fortress {
/// <summary>
/// JSON envelope: "data" maps row ids to rows of T, "ok" flags a valid table, "ver" carries the
/// version.
/// </summary>
[System.Serializable]
public class GDSData<T> {
    [JsonName("data")]
    public Dictionary<string, T> dictionary;
    [JsonName("ok")]
    public bool ok;
    [JsonName("ver")]
    public int version;
}

[System.Serializable]
public class GDS {
    [System.NonSerialized]
    protected static string FILE_SUFFIX = ".txt";
    protected string m_LastLoadVersion = "0";
    protected string m_Version = "0";

    /// <summary>
    /// Empty until loadDataFromLocal or setData stores a name; both store it only while it is still
    /// empty, so the first name kept stays.
    /// </summary>
    protected string fileName = string.Empty;
    protected string applicationTxtDir;
    protected HashObject m_Data;

    protected string Population;
    protected string LV;
    protected string YourLv;

    public GDS() {
    }

    public virtual void Init() {
        // iOS and Android cache into temporaryCachePath; other platforms use a "txt" folder under
        // persistentDataPath.
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
            applicationTxtDir = Application.temporaryCachePath;
        }
        else if(UnityEngine.Application.platform == RuntimePlatform.Android){
            applicationTxtDir = Application.temporaryCachePath; 
        }
        else {
            applicationTxtDir = Application.persistentDataPath + "/txt";
        }
    }

    //获取当前世界ID
    public virtual int getWorldId() {
        return Datas.instance().worldid();
    }

    //获取当前版本
    public virtual string getVersion() {
        return m_Version;
    }

    //获取数据
    public virtual HashObject getData() {
        return m_Data;
    }

    // 从缓存载入
    protected string LoadFromCache() {
        string gdsString = null;
        // A missing file or a read error gives null, which LoadFromLocal<T> treats as "try the
        // package".
        string FileName = getFullFilePath();
        FileInfo finfo = new FileInfo(FileName);
        if (finfo.Exists) {
            try {
                gdsString = readFromFile(FileName, (int)finfo.Length);
            }
            catch (Exception er) {
                return null;
            }
        }
        return gdsString;
    }

    // 从包内载入
    protected string LoadFromPackage() {
        string gdsString = null;
        string FileName = GetFileName();
        try {
            // Any exception, including reading .text from a null asset, becomes null.
            gdsString = TextureMgrCS.instance().LoadText(FileName, TexturePath.DATA).text;
        }
        catch (Exception er) {
            return null;
        }
        return gdsString;
    }

    // 从Json载入GDS
    protected GDSData<T> ParseDataFromJson<T>(string content) {
        if (content != null) {
            GDSData<T> res = null;
            try {
                res = JsonFx.Json.JsonReader.Deserialize(content, typeof(GDSData<T>)) as GDSData<T>;
            }
            catch (Exception) {
                return null;
            }
            // A table with ok false, or with no rows, counts as absent, so the caller moves on to
            // the next source.
            if (res != null && res.ok && res.dictionary != null && res.dictionary.Count > 0) {
                return res;
            }
        }
        return null;
    }

    // 读取GDS
    protected GDSData<T> LoadFromLocal<T>() {
        // A cached copy that is unreadable, not ok, or empty falls back to the packaged copy; null
        // means neither source worked.
        GDSData<T> gdsData = ParseDataFromJson<T>(LoadFromCache());
        if (gdsData == null) {
            gdsData = ParseDataFromJson<T>(LoadFromPackage());
        }
        return gdsData;
    }

    /// <summary>
    /// Loads the table from the downloaded copy, else the bundled one; false when there is none.
    /// Tables of typed rows (JewelGDS) read them their own way.
    /// </summary>
    public virtual bool LoadFromLocal() {
        // Returns true only when the parsed JSON had a "data" entry.
        loadDataFromLocal(GetFileName());
        return m_Data != null;
    }

    public virtual void loadDataFromLocal(string fileName) {
        string gdsStr = null;
        string packageStr = null;
        bool fromDownload = false;
        HashObject gdsList = null;
        string FileName = null;


        if (string.IsNullOrEmpty(GetFileName())) {
            this.fileName = fileName;
        }

        // The cache path uses the stored name, while the package loads below use the fileName
        // argument.
        FileName = getFullFilePath();
        FileInfo finfo = new FileInfo(FileName);
        // With no downloaded copy, the packaged text is used.
        if (!finfo.Exists) {
            // 从包里载入
            packageStr = TextureMgrCS.instance().LoadText(fileName, TexturePath.DATA).text;
            fromDownload = false;
        }
        else {
            try {
                gdsStr = readFromFile(FileName, (int)finfo.Length);
                fromDownload = true;
            }
            catch (Exception er) {
                // A cached file that can't be read also falls back to the package.
                packageStr = TextureMgrCS.instance().LoadText(fileName, TexturePath.DATA).text;
                fromDownload = false;
            }
        }


        if (fromDownload) {
            try {
                gdsList = JSONParse.Instance().Parse(gdsStr);
            }
            catch (Exception ex) {
                // A downloaded file that fails to parse is deleted, and the bundled copy is read
                // instead.
                if (finfo.Exists) {
                    // Deleting the broken copy keeps the next load from trying it again.
                    File.Delete(FileName);
                }
                packageStr = TextureMgrCS.instance().LoadText(fileName, TexturePath.DATA).text;
                // A parse error in the packaged text is not caught here and goes to the caller.
                gdsList = JSONParse.Instance().Parse(packageStr);
            }
        }
        else {
            gdsList = JSONParse.Instance().Parse(packageStr);
        }

        // Unlike setData, this path does not check the "ok" flag.
        m_Data = gdsList["data"];
        m_LastLoadVersion = m_Version = Global.GetString(gdsList["ver"].Value);
        gdsList = null;
    }

    public virtual object setData(byte[] bytes, string fileName, bool load2RAM, bool bReload) {
        string str = Encoding.UTF8.GetString(bytes);
        HashObject gdsList = JSONParse.Instance().Parse(str);
        // A table with ok false is neither kept nor written to the cache.
        if (!Global.ToBool(gdsList["ok"].Value)) {
            return null;
        }
        // With load2RAM false the bytes are only cached, and the tables in memory are left as they
        // are.
        if (load2RAM) {
            m_Data = gdsList["data"];
            m_LastLoadVersion = m_Version = Global.GetString(gdsList["ver"].Value);
        }
        int restart = 0;
        if (gdsList["restart"] != null) {
            restart = Global.INT32(gdsList["restart"]);
        }
        if (string.IsNullOrEmpty(GetFileName())) {
            this.fileName = fileName;
        }
        // This name has no folder or suffix; writeToFile adds both, so the file lands at the same
        // path getFullFilePath gives the loaders.
        string fn = GetFullFileName();
        // The write result is not acted on, and setData returns null on every path.
        if (writeToFile(bytes, fn)) {
        }
        gdsList = null;
        return null;
    }

    public virtual string readFromFile(string fileName, int needLen) {
        string result = string.Empty;
        byte[] bts = new byte[needLen];
        FileStream fs = null;
        try {
            fs = new FileStream(fileName, FileMode.Open);
            // A single Read of up to needLen bytes; only the bytes actually read are decoded.
            int count = fs.Read(bts, 0, needLen);
            result = Encoding.UTF8.GetString(bts, 0, count);
        }
        catch (Exception er) {
            // Read errors go to the caller, which here means LoadFromCache or loadDataFromLocal.
            throw er;
        }
        finally {
            if (fs != null) {
                fs.Flush();
                fs.Close();
            }
        }
        return result;
    }

    public virtual bool writeToFile(byte[] result, string fileName) {
        string fullFileName = string.Empty;
        FileStream fs = null;
        bool ret = true;
        try {
            fullFileName = applicationTxtDir + "/" + fileName + FILE_SUFFIX;
            // FileMode.Create replaces any existing cached copy.
            fs = new FileStream(fullFileName, FileMode.Create);
            if (fs != null)
                fs.Write(result, 0, result.Length);
            ret = false;
        }
        catch (Exception er) {
            FileInfo fileInfo = new FileInfo(fullFileName);
            if ((fileInfo != null) && fileInfo.Exists) {
                // A partly written file is removed so a later load can't read truncated JSON.
                fileInfo.Delete();
            }
            ret = false;
        }
        finally {
            if (fs != null) {
                fs.Flush();
                fs.Close();
            }
        }
        return ret;
    }

    public virtual bool writeToFileCSV(byte[] result, string fileName) {
        string fullFileName = string.Empty;
        FileStream fs = null;
        bool ret = true;
        try {
            // Writes to the same full cache path that the loaders read.
            fullFileName = getFullFilePath();
            Global.Log("download gdsskill" + fullFileName);
            fs = new FileStream(fullFileName, FileMode.Create);
            if (fs != null) {
                fs.Write(result, 0, result.Length);
            }
            else {
                ret = false;
            }
        }
        catch (Exception er) {
            FileInfo fileInfo = new FileInfo(fullFileName);
            if ((fileInfo != null) && fileInfo.Exists) {
                fileInfo.Delete();
            }
            ret = false;
        }
        finally {
            if (fs != null) {
                fs.Flush();
                fs.Close();
            }
        }
        return ret;
    }

    public virtual string GetString(string id, string name) {
        // Passes the key path id, name to UtilityTools.Find over the current data.
        return Global.ToString(UtilityTools.Find(getData(), new System.Object[] { id.ToString(), name }));
    }

    public virtual double GetDouble(string id, string name1, System.Object name2) {
        HashObject tmp = UtilityTools.Find(getData(), new System.Object[] { id.ToString(), name1, name2 });
        // A missing entry or a null value gives 0 instead of throwing.
        if (tmp == null) { return 0; }
        if (tmp.Value == null) { return 0; }
        return Global.DOULBE64(tmp.Value.ToString());
    }

    public virtual int GetInt(string id, string name) {
        return Global.INT32(UtilityTools.Find(getData(), new System.Object[] { id.ToString(), name }));
    }

    public virtual int GetInt(string id, string name1, string name2) {
        HashObject tmp = UtilityTools.Find(getData(), new System.Object[] { id.ToString(), name1, name2 });
        if (tmp == null) { return 0; }
        if (tmp.Value == null) { return 0; }
        return Global.INT32(tmp.Value.ToString());
    }

    public virtual int GetInt(string id, string name1, string name2, string name3) {

        HashObject tmp = UtilityTools.Find(getData(), new System.Object[] { id.ToString(), name1, name2, name3 });
        if (tmp == null) { return 0; }
        if (tmp.Value == null) { return 0; }
        return Global.INT32(tmp.Value.ToString());
    }

    public virtual string getFullFilePath() {
        // With fileName "skill", world 3 and race 1, this gives "<dir>/skill_3_1.txt".
        return applicationTxtDir + "/" + GetFullFileName() + FILE_SUFFIX;
    }

    public virtual string GetFullFileName() {
        // Including the world and race ids gives each world and race its own cached copy of a
        // table.
        return GetFileName() + "_" + getWorldId() + "_" + Datas.instance().getRaceId();
    }

    public virtual string GetFileName() {
        return fileName;
    }

    /// <summary>
    /// Checks only the downloaded copy, not the one in the package.
    /// </summary>
    public virtual bool IsGDSFileExist(){
        String fullFilePath = getFullFilePath();
        if(File.Exists(fullFilePath)){
            return true;
        }
        return false;
    }
}

}
