using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace fortress {
/// <summary>
/// The game's shared data object: the player's ids, settings and table versions (kept in
/// PlayerPrefs), the string table behind getArString, the game data and campaign tables, and the
/// session settings that the sign-in reply hands out (sockets, map mode, server time).
/// Tables are GDS-shaped JSON files, {"ok": true, "ver": n, "data": {...}}; a downloaded copy is
/// cached in the text folder, and the copy shipped under TexturePath.DATA is read when there is
/// none.
/// A string file's "data" holds one table per category, so "Common.OK_Button" reads
/// data["Common"]["OK_Button"]. String file 3 holds the strings shared by all races.
/// </summary>
public class Data : MonoBehaviour {
    public enum AppStore {
        IOS,
        GoogleAndroid,
        Amazon,
        GAMECENTER,
        Kongregate,
        amazon = Amazon,
    }

    /// <summary>
    /// What the game needs to know of the device: its mobile id (the one the server gave, else the
    /// device's own), its OS version and whether it is a low-end device.
    /// </summary>
    public class DeviceInfo {
        public string mobileId;
        public string osVersion;
        public int memorySize;

        /// <summary>
        /// Devices with 512 MB of memory or less skip stories, animations and gear sounds.
        /// </summary>
        public bool LowendDevices() {
            return memorySize <= 512;
        }

        /// <summary>
        /// Game Center's own views need iOS 6 or later.
        /// </summary>
        public bool IsSupportGameCenterV6() {
            if (Application.platform != RuntimePlatform.IPhonePlayer || string.IsNullOrEmpty(osVersion)) {
                return false;
            }
            int major = 0;
            int.TryParse(osVersion.Split('.')[0], out major);
            return major >= 6;
        }
    }

    private const int COMMON_STRING_FILE = 3;
    private const int CITY_SCENCE_LEVEL = 3;
    public static int RATER_NOW = 1;

    // Session settings handed out by the server; free clears the socket ones before a restart.
    public static double GameTime;
    public static string RaterUrl;
    public static int enablezip;
    public static bool b3D;
    public static bool bShowMapEffect;
    public static bool bChatSocket;
    public static bool bSpinnerSocket;
    public static bool bSysSocket;
    public static string chatServerIP;
    public static int chatServerPort;
    public static string sysServerIP;
    public static int sysServerPort;
    public static bool EnablePVE = true;
    public static int BeginnerProtectDays;
    public static int FreeTeleportLimitLv;
    public static int CurrentSenseLevel;
    public static bool ShowLoading;
    /// <summary>
    /// "local" shows times in the device's time zone, anything else in UTC.
    /// </summary>
    public static string TimeKind = "local";

    private static Data _instance;

    // The current race's strings, the shared strings (file 3), and other races' strings by race.
    private static HashObject strings;
    private static HashObject commonStrings;
    private static Dictionary<int, HashObject> raceStrings = new Dictionary<int, HashObject>();

    private static readonly string FILE_SUFFIX = ".txt";
    private static readonly string STRING_FILE = "strings";
    private static readonly string DATA_FILE = "gamedata";
    private static readonly string PVE_FILE = "campaign";
    private static readonly string ELITE_PVE_FILE = "elitecampaign";
    private static readonly string MYSTRY_CHEST_FILE = "mystryChest";
    private static readonly string POSITION_FILE = "cityPosition";

    // Game language ids are the engine's SystemLanguage values; the codes are the ones the server
    // and the per-language art use.
    private static readonly Dictionary<int, string> LANGUAGE_CODES = new Dictionary<int, string> {
        { (int)SystemLanguage.English, "en" },
        { (int)SystemLanguage.French, "fr" },
        { (int)SystemLanguage.German, "de" },
        { (int)SystemLanguage.Italian, "it" },
        { (int)SystemLanguage.Japanese, "ja" },
        { (int)SystemLanguage.Korean, "ko" },
        { (int)SystemLanguage.Portuguese, "pt" },
        { (int)SystemLanguage.Russian, "ru" },
        { (int)SystemLanguage.Spanish, "es" },
        { (int)SystemLanguage.Thai, "th" },
        { (int)SystemLanguage.ChineseSimplified, "zs" },
        { (int)SystemLanguage.ChineseTraditional, "zt" },
    };

    private HashObject gameData;
    private HashObject pveData;
    private HashObject elitePveData;
    private HashObject serverData;
    private HashObject allianceHospital;

    public int MaxKnightLevel;

    public virtual void Awake() {
        _instance = this;
    }

    /// <summary>
    /// The shared data object: the one whose Awake ran last, or, when there is none yet, a new
    /// "Data" object kept across level loads.
    /// </summary>
    public static Data Instance() {
        if (_instance == null) {
            GameObject go = new GameObject("Data");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<global::Data>();
        }
        return _instance;
    }

    public static Data instance() {
        return Instance();
    }

    #region files
    private static string TxtDir() {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
            return Application.temporaryCachePath;
        }
        return Application.persistentDataPath + "/txt";
    }

    /// <summary>
    /// Makes the folder that the downloaded tables are cached in.
    /// </summary>
    public virtual void init() {
        Directory.CreateDirectory(TxtDir());
    }

    private string WorldRaceFilePath(string name) {
        return TxtDir() + "/" + name + "_" + worldid() + "_" + getRaceId() + FILE_SUFFIX;
    }

    private static string StringFileName(int race) {
        return STRING_FILE + "_" + Instance().getGameLanguageAb() + "_" + race;
    }

    private static string StringFilePath(int race) {
        return TxtDir() + "/" + StringFileName(race) + FILE_SUFFIX;
    }

    // The "data" of a table file, or null when the text is missing, not JSON, or not ok.
    private static HashObject ParseTable(string text) {
        if (string.IsNullOrEmpty(text)) {
            return null;
        }
        HashObject table;
        try {
            table = JSONParse.Instance().Parse(text);
        }
        catch (Exception) {
            return null;
        }
        if (table == null || !Global.ToBool(table["ok"])) {
            return null;
        }
        return table["data"];
    }

    // The cached file when it is there and usable, else the shipped copy of the same name.
    private static HashObject LoadTable(string path, string packageName) {
        HashObject data = null;
        if (File.Exists(path)) {
            data = ParseTable(File.ReadAllText(path, Encoding.UTF8));
            if (data == null) {
                // A broken download is dropped, so the next check downloads it again.
                File.Delete(path);
            }
        }
        if (data == null) {
            data = LoadPackageTable(packageName);
        }
        return data;
    }

    private static HashObject LoadPackageTable(string packageName) {
        TextAsset text = Resources.Load(TexturePath.DATA + packageName, typeof(TextAsset)) as TextAsset;
        return text == null ? null : ParseTable(text.text);
    }

    // Writes a downloaded table to its cache file and answers its "data"; a reply that is not ok
    // leaves the file and memory as they were.
    private static HashObject SaveTable(byte[] content, string path) {
        HashObject data = ParseTable(Encoding.UTF8.GetString(content));
        if (data != null) {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }
        return data;
    }
    #endregion

    #region strings
    // "Category.Name" reads table[Category][Name]; a key without a dot reads table[key].
    private static HashObject FindString(HashObject table, string key) {
        if (table == null || key == null) {
            return null;
        }
        int dot = key.IndexOf('.');
        if (dot < 0) {
            return table[key];
        }
        HashObject category = table[key.Substring(0, dot)];
        return category == null ? null : category[key.Substring(dot + 1)];
    }

    private static HashObject FindString(HashObject raceTable, HashObject shared, string key) {
        HashObject node = FindString(raceTable, key);
        if (node == null || node.Value == null) {
            node = FindString(shared, key);
        }
        return node == null || node.Value == null ? null : node;
    }

    /// <summary>
    /// The text of key in the player's language and race, falling back to the shared strings; a
    /// key in neither reads as an empty string.
    /// </summary>
    public static string getArString(string key) {
        HashObject node = FindString(strings, commonStrings, key);
        return node == null ? string.Empty : node.Value.ToString();
    }

    /// <summary>
    /// The text of key with {0}, {1}... replaced by the values: given one by one, or as one array,
    /// int[] or KArray.
    /// </summary>
    public static string getArString(string key, params object[] args) {
        object[] values = args;
        if (args.Length == 1 && args[0] is IEnumerable && !(args[0] is string)) {
            List<object> list = new List<object>();
            foreach (object v in (IEnumerable)args[0]) {
                list.Add(v);
            }
            values = list.ToArray();
        }
        return string.Format(getArString(key), values);
    }

    /// <summary>
    /// The text of key with each token that format makes of an index ("D.{0}" gives "D.0", "D.1"...)
    /// replaced by the value of that index (int[] or float[]).
    /// </summary>
    public static string getArString(string key, string format, Array values) {
        string text = getArString(key);
        for (int i = 0; i < values.Length; i++) {
            text = text.Replace(string.Format(format, i), values.GetValue(i).ToString());
        }
        return text;
    }

    /// <summary>
    /// The text of key in the given race's strings (its cached or shipped file), falling back to
    /// the shared strings; race 0 or below reads the player's own strings.
    /// </summary>
    public static string getArString(int race, string key) {
        HashObject table;
        if (race <= 0 || race == Instance().getRaceId()) {
            table = strings;
        }
        else {
            // setStrings runs on the table writer's thread.
            lock (raceStrings) {
                if (!raceStrings.TryGetValue(race, out table)) {
                    table = LoadTable(StringFilePath(race), StringFileName(race));
                    raceStrings[race] = table;
                }
            }
        }
        HashObject node = FindString(table, commonStrings, key);
        return node == null ? string.Empty : node.Value.ToString();
    }

    public static bool IsExistString(string key) {
        return FindString(strings, commonStrings, key) != null;
    }

    /// <summary>
    /// The strings shown before sign-in: those of the race kept from the last session.
    /// </summary>
    public virtual void loadPreStr() {
        lock (raceStrings) {
            raceStrings.Clear();
        }
        LoadCurrentRaceStrings();
    }

    /// <summary>
    /// Loads the current race's strings and the shared strings, downloaded copies first.
    /// </summary>
    public virtual void LoadCurrentRaceStrings() {
        int race = getRaceId();
        strings = race > 0 ? LoadTable(StringFilePath(race), StringFileName(race)) : null;
        commonStrings = LoadTable(StringFilePath(COMMON_STRING_FILE), StringFileName(COMMON_STRING_FILE));
    }

    /// <summary>
    /// Loads the shipped strings of the current race, for when the download failed.
    /// </summary>
    public virtual void LoadCurrentRaceDefaultString() {
        int race = getRaceId();
        strings = race > 0 ? LoadPackageTable(StringFileName(race)) : null;
        commonStrings = LoadPackageTable(StringFileName(COMMON_STRING_FILE));
    }

    /// <summary>
    /// Saves a downloaded string file of one race (or the shared file 3) and puts it in use.
    /// </summary>
    public virtual void setStrings(int raceId, byte[] content) {
        HashObject data = SaveTable(content, StringFilePath(raceId));
        if (data == null) {
            return;
        }
        lock (raceStrings) {
            raceStrings[raceId] = data;
        }
        if (raceId == getRaceId()) {
            strings = data;
        }
        if (raceId == COMMON_STRING_FILE) {
            commonStrings = data;
        }
    }

    public virtual bool IsStringFileExist(int raceId) {
        return File.Exists(StringFilePath(raceId));
    }

    public virtual bool IsStrGDSFileExist() {
        return IsStringFileExist(getRaceId());
    }

    public virtual string getFullStrFilePath() {
        return StringFilePath(getRaceId());
    }

    /// <summary>
    /// A time in milliseconds since 1970 as date and time, in the zone TimeKind names.
    /// </summary>
    public static string timeMsg(long ms) {
        DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ms);
        if (TimeKind == "local") {
            time = time.ToLocalTime();
        }
        return time.ToString("yyyy-MM-dd HH:mm");
    }
    #endregion

    #region game data
    public virtual string getFullDataFilePath() {
        return WorldRaceFilePath(DATA_FILE);
    }

    public virtual bool IsGameDataGDSFileExist() {
        return File.Exists(getFullDataFilePath());
    }

    /// <summary>
    /// Saves the downloaded game data; with loadToRam false memory keeps the old data until the
    /// next load.
    /// </summary>
    public virtual void setData(byte[] content, bool loadToRam) {
        HashObject data = SaveTable(content, getFullDataFilePath());
        if (data != null && loadToRam) {
            gameData = data;
        }
    }

    public virtual void loadDataFromLocal() {
        gameData = LoadTable(getFullDataFilePath(), DATA_FILE);
    }

    public virtual HashObject getGameData() {
        return gameData;
    }

    private HashObject GameDataPart(string name) {
        return gameData == null ? null : gameData[name];
    }

    public virtual HashObject itemlist() {
        return GameDataPart("itemlist");
    }

    public virtual HashObject questlist() {
        return GameDataPart("questlist");
    }

    public virtual HashObject chestlist() {
        return GameDataPart("chestlist");
    }

    public virtual HashObject researchData() {
        return GameDataPart("research");
    }

    public virtual HashObject cityBufferData() {
        return GameDataPart("cityBuffer");
    }

    public virtual HashObject provinceNames() {
        return GameDataPart("provinceNames");
    }

    public virtual HashObject imageResourceData() {
        return GameDataPart("imageResource");
    }

    /// <summary>
    /// The image an item names in the item list, or an empty string.
    /// </summary>
    public virtual string getImageName(int itemId) {
        HashObject items = itemlist();
        HashObject item = items == null ? null : items["i" + itemId];
        if (item == null || item["image"] == null || item["image"].Value == null) {
            return string.Empty;
        }
        return item["image"].Value.ToString();
    }

    /// <summary>
    /// The tile that the image resource setting puts in place of key, or key itself.
    /// </summary>
    public virtual string LoadTileNameFromSetting(string key, TextureType type) {
        HashObject images = imageResourceData();
        if (images != null && images[key] != null && images[key][Global.ap + 1] != null) {
            return images[key][Global.ap + 1].Value.ToString();
        }
        return key;
    }

    /// <summary>
    /// An event's icon name after the image resource setting.
    /// </summary>
    public virtual string FixIconImageName(string image) {
        if (string.IsNullOrEmpty(image)) {
            return image;
        }
        return LoadTileNameFromSetting(image, TextureType.ICON_ITEM);
    }

    /// <summary>
    /// The achievement a quest unlocks, or an empty string.
    /// </summary>
    public virtual string GetArchiveMentId(int questId) {
        HashObject quests = questlist();
        HashObject quest = quests == null ? null : quests["q" + questId];
        if (quest == null || quest["achievement"] == null || quest["achievement"].Value == null) {
            return string.Empty;
        }
        return quest["achievement"].Value.ToString();
    }

    /// <summary>
    /// Reads the city layout of the player's race (lines "key:x,y,z" shipped under Data/).
    /// </summary>
    public virtual void InitPositionConfig() {
        string name = TexturePath.DATA + POSITION_FILE + "_" + getRaceId();
        TextAsset text = Resources.Load(name, typeof(TextAsset)) as TextAsset;
        PositionData.InitCityPositions(text.bytes);
    }

    public virtual void updateAllianceHospital(HashObject data) {
        allianceHospital = data;
    }

    private static HashObject FindPath(HashObject root, string path) {
        HashObject node = root;
        foreach (string part in path.Split('.')) {
            if (node == null) {
                return null;
            }
            node = node[part];
        }
        return node;
    }

    /// <summary>
    /// The node at a dotted path ("map.xCoord"), or null.
    /// </summary>
    public static object getValue(HashObject root, string path) {
        return FindPath(root, path);
    }

    /// <summary>
    /// The value at a dotted path ("config.allianceHelp"), or null.
    /// </summary>
    public static object getHashObjectValue(HashObject root, string path) {
        HashObject node = FindPath(root, path);
        return node == null ? null : node.Value;
    }
    #endregion

    #region campaign data
    private string PveFilePath() {
        return WorldRaceFilePath(PVE_FILE);
    }

    private string ElitePveFilePath() {
        return WorldRaceFilePath(ELITE_PVE_FILE);
    }

    public virtual bool IsPVEDataGDSFileExist() {
        return File.Exists(PveFilePath());
    }

    public virtual void setPVEData(byte[] content, bool loadToRam) {
        HashObject data = SaveTable(content, PveFilePath());
        if (data != null && loadToRam) {
            pveData = data;
        }
    }

    public virtual void SetElitePVEData(byte[] content, bool loadToRam) {
        HashObject data = SaveTable(content, ElitePveFilePath());
        if (data != null && loadToRam) {
            elitePveData = data;
        }
    }

    public virtual void loadPVEDataFromLocal() {
        pveData = LoadTable(PveFilePath(), PVE_FILE);
    }

    public virtual void loadElitePVEDataFromLocal() {
        elitePveData = LoadTable(ElitePveFilePath(), ELITE_PVE_FILE);
    }

    public virtual HashObject GamePveData() {
        return pveData;
    }

    public virtual HashObject GetElitePveData() {
        return elitePveData;
    }

    /// <summary>The chest table is a CSV table, cached where MystryChestControl (a GDS_CSV) writes it.</summary>
    public virtual bool IsMystryChestGDSFileExist() {
        return File.Exists(TxtDir() + "/" + MYSTRY_CHEST_FILE + ".csv");
    }
    #endregion

    #region player
    private static void SetPref(string key, int value) {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    private static void SetPref(string key, string value) {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    private static void SetPref(string key, long value) {
        SetPref(key, value.ToString());
    }

    private static long GetLongPref(string key) {
        long value = 0;
        long.TryParse(PlayerPrefs.GetString(key, "0"), out value);
        return value;
    }

    public virtual int tvuid() { return PlayerPrefs.GetInt("tvuid", 0); }
    public virtual void setTvuid(int value) { SetPref("tvuid", value); }
    public virtual int worldid() { return PlayerPrefs.GetInt("worldid", 0); }
    public virtual void setWorldid(int value) { SetPref("worldid", value); }
    public virtual int getRaceId() { return PlayerPrefs.GetInt("raceId", 0); }
    public virtual void setRaceId(int value) { SetPref("raceId", value); }
    public virtual long getPrivetorId() { return GetLongPref("privetorId"); }
    public virtual void setPrivetorId(long value) { SetPref("privetorId", value); }
    public virtual string getEmail() { return PlayerPrefs.GetString("email", string.Empty); }
    public virtual void setEmail(string value) { SetPref("email", value); }
    public virtual string getNaid() { return PlayerPrefs.GetString("naid", string.Empty); }
    public virtual void setNaid(string value) { SetPref("naid", value); }

    public virtual string getHashedNaid() {
        return Util.getMD5Hash(getNaid());
    }

    public virtual string getAccessToken() { return PlayerPrefs.GetString("accessToken", string.Empty); }
    public virtual void setAccessToken(string value) { SetPref("accessToken", value); }
    public virtual void SetBecomeUserId(string value) { SetPref("becomeUserId", value); }
    public virtual void SetBecomeUserPassword(string value) { SetPref("becomeUserPassword", value); }

    public virtual bool IsBecomeUser() {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("becomeUserId", string.Empty));
    }

    public virtual void SetServerMobileId(string value) { SetPref("serverMobileId", value); }
    public virtual string GetGameCenterPlayerId() { return PlayerPrefs.GetString("gcPlayerId", string.Empty); }
    public virtual void SetGameCenterPlayerId(string value) { SetPref("gcPlayerId", value); }
    public virtual string GetGameCenterAlias() { return PlayerPrefs.GetString("gcAlias", string.Empty); }
    public virtual void SetGameCenterAlias(string value) { SetPref("gcAlias", value); }
    public virtual string GetGameCenterPlayerId_Binded() { return PlayerPrefs.GetString("gcPlayerIdBinded", string.Empty); }
    public virtual void SetGameCenterPlayerId_Binded(string value) { SetPref("gcPlayerIdBinded", value); }
    public virtual string GetGameCenterAlias_Binded() { return PlayerPrefs.GetString("gcAliasBinded", string.Empty); }
    public virtual void SetGameCenterAlias_Binded(string value) { SetPref("gcAliasBinded", value); }

    public virtual int getCityId() { return PlayerPrefs.GetInt("cityId", 0); }
    public virtual void saveCityId(int value) { SetPref("cityId", value); }
    public virtual int getCityOrder() { return PlayerPrefs.GetInt("cityOrder", 1); }
    public virtual void saveCityOrder(int value) { SetPref("cityOrder", value); }

    public virtual float getCityScale() {
        return PlayerPrefs.GetFloat("cityScale", LakeTownConstant.DEFAULT_SCALE_FACTOR);
    }

    public virtual void setCityScale(float value) {
        PlayerPrefs.SetFloat("cityScale", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The level the player left; the city (GameMainCS.CITY_SCENCE_LEVEL) at first.
    /// </summary>
    public virtual int scencelevel() { return PlayerPrefs.GetInt("scenceLevel", CITY_SCENCE_LEVEL); }
    public virtual void setScenceLevel(int value) { SetPref("scenceLevel", value); }
    public virtual int getLoginCnt() { return PlayerPrefs.GetInt("loginCnt", 0); }
    public virtual void setLoginCnt(int value) { SetPref("loginCnt", value); }
    public virtual long getLoginTime() { return GetLongPref("loginTime"); }
    public virtual void setLoginTime(long value) { SetPref("loginTime", value); }
    public virtual void setFteEndTime(long value) { SetPref("fteEndTime", value); }
    public virtual long getBeginnerOfferPopTime() { return GetLongPref("beginnerOfferPopTime"); }
    public virtual void setBeginnerOfferPopTime(long value) { SetPref("beginnerOfferPopTime", value); }
    public virtual long getLastPrivetorIdTime() { return GetLongPref("lastPrivetorIdTime"); }
    public virtual void setLastPrivetorIdTime(long value) { SetPref("lastPrivetorIdTime", value); }
    public virtual int getMobileLoadBI() { return PlayerPrefs.GetInt("mobileLoadBI", 0); }
    public virtual void setMobileLoadBI(int value) { SetPref("mobileLoadBI", value); }
    public virtual int getUserLoadBI() { return PlayerPrefs.GetInt("userLoadBI", 0); }
    public virtual void setUserLoadBI(int value) { SetPref("userLoadBI", value); }
    public virtual int getSessionCnt() { return PlayerPrefs.GetInt("sessionCnt", 0); }
    public virtual void setSessionCnt(int value) { SetPref("sessionCnt", value); }
    public virtual int getLastPopupShareSession() { return PlayerPrefs.GetInt("lastPopupShareSession", 0); }
    public virtual void setLastPopupShareSession(int value) { SetPref("lastPopupShareSession", value); }
    public virtual int getPopupShareMenuInterval() { return PlayerPrefs.GetInt("popupShareMenuInterval", 0); }
    public virtual void setPopupShareMenuInterval(int value) { SetPref("popupShareMenuInterval", value); }
    public virtual void setPushNotification(bool value) { SetPref("pushNotification", value ? 1 : 0); }

    /// <summary>
    /// The player's language id; the device's language when the game has it, else the default.
    /// </summary>
    public virtual int getGameLanguage() {
        int system = (int)Application.systemLanguage;
        return PlayerPrefs.GetInt("gameLanguage", LANGUAGE_CODES.ContainsKey(system) ? system : LocaleUtil.defaultID);
    }

    public virtual void setGameLanguage(int value) { SetPref("gameLanguage", value); }

    /// <summary>
    /// The two-letter code of the game language ("en", "ko", "zs", "zt"...); "en" for an unknown id.
    /// </summary>
    public virtual string getGameLanguageAb() {
        string code;
        return LANGUAGE_CODES.TryGetValue(getGameLanguage(), out code) ? code : "en";
    }

    /// <summary>
    /// The culture name that dates are written in ("en", "ko", "zh"...).
    /// </summary>
    public virtual string getGameCultureName() {
        string code = getGameLanguageAb();
        return code == "zs" || code == "zt" ? "zh" : code;
    }

    public virtual string getErrorLog() { return PlayerPrefs.GetString("errorLog", string.Empty); }

    /// <summary>
    /// Keeps the "clientData" of a sign-in or login reply (share settings and counts, alert).
    /// </summary>
    public virtual void SaveServerDataForClient(HashObject result) {
        if (result != null && result["clientData"] != null) {
            serverData = result["clientData"];
        }
    }

    private int ServerDataInt(string key) {
        return serverData == null ? 0 : Global.INT32(serverData[key]);
    }

    public virtual HashObject sharePopSetting() {
        return serverData == null ? null : serverData["sharePopSetting"];
    }

    public virtual int getShareCnt() { return ServerDataInt("shareCount"); }
    public virtual int getLast3ShareSessions() { return ServerDataInt("last3ShareSessions"); }
    public virtual int getAlert() { return ServerDataInt("alert"); }

    public virtual DeviceInfo getDeviceInfo() {
        DeviceInfo info = new DeviceInfo();
        string serverMobileId = PlayerPrefs.GetString("serverMobileId", string.Empty);
        info.mobileId = string.IsNullOrEmpty(serverMobileId) ? SystemInfo.deviceUniqueIdentifier : serverMobileId;
        Match version = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"\d+(\.\d+)*");
        info.osVersion = version.Success ? version.Value : string.Empty;
        info.memorySize = SystemInfo.systemMemorySize;
        return info;
    }

    /// <summary>
    /// 1 (24 frames and low render quality allowed) on a low-end device, else 0.
    /// </summary>
    public static int getISALLOW24FPS() {
        return Instance().getDeviceInfo().LowendDevices() ? 1 : 0;
    }

    public static AppStore GetPlatform() {
        if (Application.platform == RuntimePlatform.Android) {
            return BuildSetting.ANDROID_PUBLISH_VERSION == "Amazon" ? AppStore.Amazon : AppStore.GoogleAndroid;
        }
        return AppStore.IOS;
    }

    // What logs a player out: ids, account, Game Center links and the server's mobile id.
    private static readonly string[] USER_KEYS = {
        "tvuid", "worldid", "raceId", "privetorId", "email", "naid", "accessToken", "serverMobileId",
        "gcPlayerId", "gcAlias", "gcPlayerIdBinded", "gcAliasBinded", "cityId", "cityOrder",
    };

    public virtual void clearClientUserData() {
        foreach (string key in USER_KEYS) {
            PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.Save();
        serverData = null;
    }

    public virtual void clearPrefs() {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clears the prefs and the downloaded tables.
    /// </summary>
    public virtual void clear() {
        clearPrefs();
        string dir = TxtDir();
        if (Directory.Exists(dir)) {
            foreach (string file in Directory.GetFiles(dir, "*" + FILE_SUFFIX)) {
                File.Delete(file);
            }
        }
        gameData = null;
        pveData = null;
        elitePveData = null;
        lock (raceStrings) {
            raceStrings.Clear();
        }
    }

    /// <summary>
    /// Ends the session's settings before a restart; the tables stay loaded.
    /// </summary>
    public static void free() {
        bChatSocket = false;
        bSpinnerSocket = false;
        bSysSocket = false;
        chatServerIP = null;
        chatServerPort = 0;
        sysServerIP = null;
        sysServerPort = 0;
        CurrentSenseLevel = 0;
    }
    #endregion

    #region versions
    public virtual int getStrVer(int raceId) { return PlayerPrefs.GetInt("strVer_" + raceId, 0); }
    public virtual void setStrVer(int version, int raceId) { SetPref("strVer_" + raceId, version); }
    public virtual int getGdsVer() { return PlayerPrefs.GetInt("gdsVer", 0); }
    public virtual void setGDSVer(int version) { SetPref("gdsVer", version); }
    public virtual int getPveVer() { return PlayerPrefs.GetInt("pveVer", 0); }
    public virtual void setPVEVer(int version) { SetPref("pveVer", version); }
    public virtual int getElitePveVer() { return PlayerPrefs.GetInt("elitePveVer", 0); }
    public virtual void setElitePVEVer(int version) { SetPref("elitePveVer", version); }
    public virtual int getTroopVer() { return PlayerPrefs.GetInt("troopVer", 0); }
    public virtual void setTroopVer(int version) { SetPref("troopVer", version); }
    public virtual int getBuildingVer() { return PlayerPrefs.GetInt("buildingVer", 0); }
    public virtual void setBuildingVer(int version) { SetPref("buildingVer", version); }
    public virtual int getMystryVer() { return PlayerPrefs.GetInt("mystryVer", 0); }
    public virtual void setMystryVer(int version) { SetPref("mystryVer", version); }
    public virtual int getGearVer() { return PlayerPrefs.GetInt("gearVer", 0); }
    public virtual void setGearVer(int version) { SetPref("gearVer", version); }
    public virtual int getGearSkillVer() { return PlayerPrefs.GetInt("gearSkillVer", 0); }
    public virtual void setGearSkillVer(int version) { SetPref("gearSkillVer", version); }
    public virtual int getSkillLevelUpVer() { return PlayerPrefs.GetInt("skillLevelUpVer", 0); }
    public virtual void setSkillLevelUpVer(int version) { SetPref("skillLevelUpVer", version); }
    public virtual int getSkillChestVer() { return PlayerPrefs.GetInt("skillChestVer", 0); }
    public virtual void setSkillChestVer(int version) { SetPref("skillChestVer", version); }
    public virtual int getGearSysVer() { return PlayerPrefs.GetInt("gearSysVer", 0); }
    public virtual void setGearSysVer(int version) { SetPref("gearSysVer", version); }
    public virtual int getAlliacneBossVer() { return PlayerPrefs.GetInt("allianceBossVer", 0); }
    public virtual void setAllianceBossVer(int version) { SetPref("allianceBossVer", version); }
    public virtual int getJewelVer() { return PlayerPrefs.GetInt("jewelVer", 0); }
    public virtual void setJewelVer(int version) { SetPref("jewelVer", version); }
    public virtual int getKnightSkillVer() { return PlayerPrefs.GetInt("knightSkillVer", 0); }
    public virtual void setKnightSkillVer(int version) { SetPref("knightSkillVer", version); }
    public virtual int getMountGDSVer() { return PlayerPrefs.GetInt("mountVer", 0); }
    public virtual void setMountGDSVer(int version) { SetPref("mountVer", version); }
    public virtual int getMapVer() { return PlayerPrefs.GetInt("mapVer", 0); }
    public virtual void setMapVer(int version) { SetPref("mapVer", version); }
    #endregion

    #region flags
    public static int GetClientMapSetting() { return PlayerPrefs.GetInt("clientMapSetting", 0); }
    public static void SetClientMapSetting(int value) { SetPref("clientMapSetting", value); }
    public static int GetOpenClientMapSetting() { return PlayerPrefs.GetInt("openClientMapSetting", 0); }
    public static void SetOpenClientMapSetting(int value) { SetPref("openClientMapSetting", value); }

    /// <summary>
    /// A new chapter shows until the player opens one (SetNewPVEChapter(1)).
    /// </summary>
    public static bool HasNewPVEChapter() { return PlayerPrefs.GetInt("newPVEChapter", 0) != 1; }
    public static void SetNewPVEChapter(int value) { SetPref("newPVEChapter", value); }
    public static int CurPVEChapterOrder() { return PlayerPrefs.GetInt("curPVEChapterOrder", 0); }
    public static void SetCurPVEChapterOrder(int order) { SetPref("curPVEChapterOrder", order); }

    /// <summary>
    /// 0 until the intro story of the chapter has been shown.
    /// </summary>
    public static int getPVEChapterOrder(int chapterIndex) { return PlayerPrefs.GetInt("pveChapterOrder_" + chapterIndex, 0); }
    public static void SetPVEChapterOrder(int chapterIndex) { SetPref("pveChapterOrder_" + chapterIndex, 1); }

    /// <summary>
    /// The guardian item shakes until the player first uses it.
    /// </summary>
    public static int GuardianItemShake() { return PlayerPrefs.GetInt("guardianItemShake", 1); }
    public static void SetGuardianItemShake(int value) { SetPref("guardianItemShake", value); }

    /// <summary>
    /// The gear button's "new" mark shows until the gear menu is first opened.
    /// </summary>
    public static int NewGear() { return PlayerPrefs.GetInt("newGear", 1); }
    public static void SetNewGear(int value) { SetPref("newGear", value); }
    public static int NewAllianceBoss() { return PlayerPrefs.GetInt("newAllianceBoss", 0); }
    public static void SetNewAllianceBoss(int value) { SetPref("newAllianceBoss", value); }
    public static int GetSignUpCnt() { return PlayerPrefs.GetInt("signUpCnt", 0); }
    public static void AddSignUpCnt() { SetPref("signUpCnt", GetSignUpCnt() + 1); }
    #endregion
}
}
