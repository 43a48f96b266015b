/*
 * Turns server seed data into popups and shows them one at a time. checkPointOfSeed reads ban,
 * maintenance, upgrade and broadcast keys from the seed. Ban and forced update clear the queue,
 * close the current window and open at once; an optional update is queued. A new broadcast id
 * triggers getMessage, which queues the fetched message. update, called from outside, dequeues the
 * next entry only while no window is current. DoOpenWindow then waits until canPopWindow is set
 * before opening it.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using fortress;

[Serializable]
public class PopupMgr : SingletonMonoBehaviour<PopupMgr>
{
    /// <summary>
    /// Type keys shared by windowHash and parseDataFromServer.
    /// </summary>
    public static string BAN_USER = "banuser";
    public static string MAINTENCE = "maintenance";
    public static string NORMAL_UPDATE = "normalupdate";
    public static string HARD_UPDATE = "hardupdate";
    public static string MESSAGE = "1";

    /// <summary>
    /// parseDataFromServer gives ban, maintenance and hard update PRIORITY_1. While such a window
    /// is current, checkPointOfSeed ignores seeds.
    /// </summary>
    public static int PRIORITY_1 = 1;
    public static int PRIORITY_2 = 2;

    public static string REQUEST_GAME_VERSION = "requestGameVersion";
    public static string REQUEST_MESSAGE_ID = "requestMessageId";
    /// <summary>
    /// Compared against the seed's upgrade_flag; UPDATE_STATE_IGNORE is left at its default of 0.
    /// </summary>
    public static int UPDATE_STATE_FORCE = 2;
    public static int UPDATE_STATE_MAY = 1;
    public static int UPDATE_STATE_IGNORE;

    /// <summary>
    /// Used as a first-in, first-out queue: push appends and update takes entries with Shift.
    /// </summary>
    private UnityScript.Lang.Array popupStack;
    private PopupInfor curWindowInfor;
    private bool _isLockScreen;
    private int curWindowPriority;
    private int localMessageID;
    /// <summary>
    /// Gates DoOpenWindow. It is set from outside through SetCanPopWindow, and checkPointOfSeed
    /// forces it true on its urgent paths.
    /// </summary>
    private bool canPopWindow;

    private bool hasPriority1Mes;
    private bool hasPriority2Mes;

    private Hashtable windowHash;
    private Hashtable popupInforHash;

    /// <summary>
    /// Keys read from the server seed in checkPointOfSeed.
    /// </summary>
    private string POINT_BANUSER = "banned";
    private string POINT_MAINTENCE = "maintence";
    private string POINT_MESSAGE = "broadcast";
    private string POINT_UPGRADE_VERSION = "version";
    private string POINT_UPGRADE_URL = "url";
    private string POINT_UPGRADE_FLAG = "upgrade_flag";

    /// <summary>
    /// Measured in seconds, since DoOpenWindow sums Time.deltaTime; at 60 fps that is about 6000
    /// frames.
    /// </summary>
    public static float MAX_WAIT_OPEN_WINDOW = 100.0f;

    protected override void Init()
    {
        popupStack = new UnityScript.Lang.Array();
        hasPriority1Mes = false;
        hasPriority2Mes = false;
        curWindowPriority = 0;
        _isLockScreen = false;
        // Restored from PlayerPrefs so that a broadcast already fetched is not requested again
        // after a restart.
        localMessageID = loadMesId();

        // One window instance per type is reused for every popup of that type.
        windowHash = new Hashtable();
        windowHash.Add(BAN_USER, new BanUser());
        windowHash.Add(MAINTENCE, new Maintenance());
        windowHash.Add(HARD_UPDATE, new HardUpdate());
        windowHash.Add(NORMAL_UPDATE, new NormalUpdate());
        windowHash.Add(MESSAGE, new PopupMessage());
    }

    public virtual bool isLockScreen
    {
        get { return _isLockScreen; }
    }

    public virtual void SetisLockScreen(bool isLock)
    {
        _isLockScreen = isLock;
    }

    public virtual void SetCanPopWindow(bool val)
    {
        canPopWindow = val;
    }

    void openWindow(PopupInfor infor)
    {
        BaseTemplate window = windowHash[infor.type] as BaseTemplate;
        StartCoroutine(DoOpenWindow(window, infor));
    }

    IEnumerator DoOpenWindow(BaseTemplate window, PopupInfor infor) 
    {
        float wait = 0;
        // Polls once per frame; when the wait limit is reached the window is never opened.
        while (!canPopWindow)
        {
            wait += Time.deltaTime;
            if (wait >= MAX_WAIT_OPEN_WINDOW)
                yield break;
            yield return null;
        }

        window.openWindow(infor);

    }

    public virtual void forceCloseCurWindow()
    {
        if (curWindowInfor == null)
        {
            return;
        }
        // Clearing curWindowInfor lets update dequeue the next popup.
        BaseTemplate window = windowHash[curWindowInfor.type] as BaseTemplate;
        window.closeWindow();
        curWindowInfor = null;
    }

    PopupInfor parseDataFromServer(HashObject _data)
    {
        HashObject data = _data;
        PopupInfor t_infor = null;
        // Unknown types return null. The PRIORITY_1 branches also set _isLockScreen.
        if (object.Equals(data["type"].Value, PopupMgr.NORMAL_UPDATE))
        {
            t_infor = new PopupInfor();
            t_infor.type = PopupMgr.NORMAL_UPDATE;
            t_infor.URL = (string)data["url"].Value;
            t_infor.version = (string)data["version"].Value;
            t_infor.priority = PopupMgr.PRIORITY_2;
        }
        else if (object.Equals(data["type"].Value, PopupMgr.HARD_UPDATE))
        {
            _isLockScreen = true;
            t_infor = new PopupInfor();
            t_infor.type = PopupMgr.HARD_UPDATE;
            t_infor.URL = (string)data["url"].Value;
            t_infor.version = (string)data["version"].Value;
            t_infor.priority = PopupMgr.PRIORITY_1;
        }
        else if (object.Equals(data["type"].Value, PopupMgr.MESSAGE))
        {
            t_infor = new PopupInfor();
            t_infor.id = Global.INT32(data["messageId"]);
            t_infor.type = PopupMgr.MESSAGE;
            t_infor.message = (string)data["message"].Value;
            t_infor.priority = PopupMgr.PRIORITY_2;
        }
        else if (object.Equals(data["type"].Value, PopupMgr.BAN_USER))
        {
            _isLockScreen = true;
            t_infor = new PopupInfor();
            t_infor.type = PopupMgr.BAN_USER;
            t_infor.endTime = Global.INT64(data["endtime"]);
            t_infor.priority = PopupMgr.PRIORITY_1;
        }
        else if (object.Equals(data["type"].Value, PopupMgr.MAINTENCE))
        {
            _isLockScreen = true;
            t_infor = new PopupInfor();
            t_infor.type = PopupMgr.MAINTENCE;
            t_infor.endTime = Global.INT64(data["endtime"]);
            t_infor.priority = PopupMgr.PRIORITY_1;
        }
        return t_infor;
    }

    public virtual void update()
    {
        // Only one popup is active at a time. The next is taken only after curWindowInfor is
        // cleared by forceCloseCurWindow or clearCurPopInfor.
        if (popupStack.length > 0 && curWindowInfor == null)
        {
            this.curWindowInfor = (PopupInfor)popupStack.Shift();
            openWindow(curWindowInfor);
        }
    }

    public static int loadMesId()
    {
        string data = UnityEngine.PlayerPrefs.GetString(REQUEST_MESSAGE_ID);
        int result = 0;
        try
        {
            // A missing pref reads as empty and yields 0; a parse failure is swallowed and also
            // yields 0.
            if (data != string.Empty)
            {
                result = Global.INT32(data);
            }
        }
        catch (Exception)
        {
        }
        return result;

    }

    public static void saveMesId(int id)
    {
        PlayerPrefs.SetString(REQUEST_MESSAGE_ID, id + string.Empty);
    }

    //在走流程之前，设置单例中的此数据为null，走完设置为最高优先级的那个窗口数据，这样可以避免出现错误时，被一些未关闭的窗口覆盖，如banuser窗口
    public virtual void clearCurPopInfor()
    {
        curWindowInfor = null;
    }

    public virtual bool checkPointOfSeed(string url, HashObject seed)
    {
        // Returns false without queuing anything, so a higher-priority window cannot be replaced.
        if (curWindowInfor != null && curWindowInfor.priority == PopupMgr.PRIORITY_1)
        {
            return false;
        }

        HashObject t_hash = null;
        // Ban or maintenance discards queued popups and closes the current one. Ban opens its
        // window at once; maintenance only pushes the bad-network pane, and only if the screen is
        // not already locked. Both paths return true.
        if (seed[POINT_BANUSER] != null || seed[POINT_MAINTENCE] != null)
        {
            canPopWindow = true;
            popupStack.clear();
            forceCloseCurWindow();
            if (seed[POINT_BANUSER] != null)
            {
                Hash obj = new Hash();
                obj.Add("type", PopupMgr.BAN_USER);
                // The end time is passed as a string and converted back with Global.INT64 in
                // parseDataFromServer.
                obj.Add("endtime", seed[POINT_BANUSER].Value + string.Empty);
                t_hash = new HashObject(obj);
                curWindowInfor = parseDataFromServer(t_hash);
                openWindow(curWindowInfor);
            }
            else if (!_isLockScreen)
            {
                _isLockScreen = true;
                MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MENUPANE_NAME_BAD_NET, seed);
            }
            return true;
        }

        // A missing flag counts as 0, meaning ignore. For example, flag 2 opens the hard update at
        // once and flag 1 queues the normal update.
        int updateState = seed[POINT_UPGRADE_FLAG] == null ? 0 : Global.INT32(seed[POINT_UPGRADE_FLAG]);
        if (updateState >= PopupMgr.UPDATE_STATE_MAY)
        {
            string url_str = seed[POINT_UPGRADE_URL].Value as string;
            string version_str = seed[POINT_UPGRADE_VERSION].Value as string;
            if (updateState == UPDATE_STATE_FORCE)
            {
                canPopWindow = true;
                popupStack.clear();
                forceCloseCurWindow();

                Hash obj = new Hash();
                obj.Add("type", PopupMgr.HARD_UPDATE);
                obj.Add("version", version_str);
                obj.Add("url", url_str);
                t_hash = new HashObject(obj);
                curWindowInfor = parseDataFromServer(t_hash);
                openWindow(curWindowInfor);
                return true;
            }
            else if (updateState == UPDATE_STATE_MAY)
            {
                Hash obj = new Hash();
                obj.Add("type", PopupMgr.NORMAL_UPDATE);
                obj.Add("version", version_str);
                obj.Add("url", url_str);
                t_hash = new HashObject(obj);
                // Shown later by update, once no window is current and canPopWindow is true.
                popupStack.push(parseDataFromServer(t_hash));
            }
        }
         
        if (seed[POINT_MESSAGE] != null)
        {
            int mid = Global.INT32(seed[POINT_MESSAGE]);
            // An id of 0 means no broadcast. For example, with local id 5, a seed id of 6 fetches
            // the message and a seed id of 5 does nothing.
            if (localMessageID != mid && mid != 0)
            {
                getMessage();
            }
        }
        // Also returned when an optional update was queued; true is reserved for the paths that
        // replaced everything.
        return false;
    }

    void getMessage()
    {
        Action<HashObject> callBack = (result) =>
        {
            // The message table is keyed by the id as a string. The id is saved before queueing,
            // so a missing entry leaves the stored id unchanged and the next seed asks again.
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
            {
                int id = Global.INT32(result["messageId"]);
                HashObject data = result["message"][id + string.Empty];
                if (data != null)
                {
                    localMessageID = id;
                    saveMesId(localMessageID);
                    PopupInfor infor = parseDataFromServer(data);
                    popupStack.push(infor);
                }
            }
        };
        UnityNet.reqPopupMessage(null, callBack, null);
    }
}
