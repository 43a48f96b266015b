/*
 * Builds the local push notifications for the device from the current seed and the game's queue
 * managers. Reading noticesStr rebuilds everything: generateArray collects NotificationEntity
 * objects, resetOrderByTime sorts them by delay, and changeToStr joins them into one string. Each
 * alertTime is a delay in seconds from now, not an absolute time. The class is a singleton that is
 * cleared on game restart.
 */
using System;
using UnityEngine;
using fortress;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PushNotification {
    long secondOfDay = 3600 * 24;
    UnityScript.Lang.Array noticeArray;
    string noticesString = string.Empty;
    int secondsOfHalfHours = 4*60;
    int secondsOfOneMonth = 30*60*60*24;

    public PushNotification() {
    }

    [NonSerialized]
    static PushNotification g_instance = null;
    [NonSerialized]
    static int NOTIFICATION_COUNT_FOR_NO_LOGIN = 6;
    [NonSerialized]
    static int TIMES_BUILDING;
    [NonSerialized]
    static int TIMES_RESEARCH = 1;
    [NonSerialized]
    static int TIMES_MARCH = 2;
    [NonSerialized]
    static int TIMES_FOOD = 3;
    // The number of pushNotification which can be send in one day for each type
    int[] g_pushTimes = new int[] {2,2,2,1};
    // The PN's send times for local storage
    UnityScript.Lang.Array pushTimes;
    // Record the number locally
    long present;
    Hashtable limitPushData = new Hashtable();

    private void PushNotificationString() {
    }

    public static PushNotification getInstance() {
        if(g_instance == null) {
            g_instance = new PushNotification();
            if(GameMain.instance())
                GameMain.instance().resgisterRestartFunc(new DelegateCallable(delegate() { g_instance = null; return null as PushNotification; }));
        }
        return g_instance;
    }
    
    public virtual string noticesStr {
        // Each read clears noticeArray and noticesString, so the result reflects only the seed at
        // that moment. The order of the three calls matters because changeToStr writes entries in
        // array order.
        get {
            var _this = this;
            noticeArray = new UnityScript.Lang.Array();
            noticesString = string.Empty;
            generateArray();
            _this.resetOrderByTime();
            _this.changeToStr();
            return noticesString;
        }
    }

    /// <summary>
    /// Raises the count stored as a string in pushTimes for a type, up to that index's cap in
    /// g_pushTimes; for example, index 3 stops at 1.
    /// </summary>
    void comparePushTimesByType(int _type) {
        int _times = Global.INT32(pushTimes[_type]);
        if(_times < g_pushTimes[_type]) {
            pushTimes[_type] = _times + 1 + string.Empty;
        }
    }

    [System.Serializable]
    public class NotificationEntity {
        public long alertTime;
        // NOTICE: Can NOT contain '%' , it will cause trouble on native parse
        // And this may apply to all push notification parameter
        public string alertBody;
        public string bi;
    }
    // construct notice string
    public virtual void generateArray() {
        HashObject seed = GameMain.instance().getSeed();
        long notTime = default(long);
        NotificationEntity notification = null;
        int j = default(int);
        string playerName = string.Empty;
        HashObject it = null;
        long now = GameMain.unixtime();
        HashObject citys = seed["cities"];
        foreach(System.Collections.DictionaryEntry cell in citys.Table) {
            it = cell.Value as HashObject;
            // The value at ap+0 is the city id used by every lookup below, and ap+1 is the name
            // inserted into messages.
            j = Global.INT32(it[Global.ap + 0]);
            if(it != null) {
                playerName = it[Global.ap + 1].Value as string;
            }
            BaseQueue queue;
            queue = March.instance().getQueue(j);
            // Marches are announced only when the seed's march setting is 1, and only those with
            // marchStatus 1 are kept.
            if(queue != null && Global.INT32(seed["push"]["march_set"]) == 1) {
                MarchVO mq = null;
                for(var i = 0; i < queue.itemList.length; i++) {
                    mq = queue.itemList[i] as MarchVO;
                    if (mq.marchStatus != 1) {
                        continue;
                    }
                    notTime = mq.endTime - now;
                    notification = new NotificationEntity();
                    // unit is seconds
                    notification.alertTime = notTime;
                    if(mq.marchType == (int)March.MarchType.Reassign) 
                        notification.alertBody = Data.getArString("NotificationMsg.LocalReassignCompleted", new string[] { playerName, GameMain.instance().getCityNameByXY(mq.toXCoord, mq.toYCoord) });
                    else {
                        string location = null;
                        if (mq.marchType == (int)March.MarchType.PVECampaign) {
                            location = PVEManager.instance().GetLevelName(mq.levelId, PVEManager.instance().GetCampaignTypeByMarch(mq.marchType));
                        } else {
                            location = mq.toXCoord+" , "+mq.toYCoord;
                        }
                        notification.alertBody = Data.getArString("NotificationMsg.LocalMarchCompleted", new string[] { location, playerName });
                    }
                    notification.bi = "2005";
                    noticeArray.push(notification);
                }
            }
            // building queue
            if (Global.INT32(seed["push"]["city_set"]) != 0 && BuildingQueueMgr.instance().first(j) != null) {
                QueueItem queueItem = BuildingQueueMgr.instance().first(j);
                notTime = queueItem.endTime - now;
                if (notTime >= 0) {
                    notification = new NotificationEntity();
                    notification.alertTime = notTime;
                    HashObject obj = GDS_Building.instance().getPrestigeDataFromRealLv(queueItem.itemType, queueItem.level);
                    int p = Global.INT32(obj["prestige"]);
                    int l = Global.INT32(obj["level"]);
                    string prestige = string.Empty;
                    // Prestige becomes a run of asterisks after the name, so prestige 3 gives
                    // "Name ***". The level shown comes from the prestige data, not from the queue
                    // item.
                    for (int pi = 0; pi < p; pi ++)
                        prestige += "*";

                    if (string.IsNullOrEmpty(prestige))
                        notification.alertBody = Data.getArString("NotificationMsg.LocalBuildCompleted", new string[]{ queueItem.itemName, l+string.Empty,  playerName});
                    else 
                        notification.alertBody = Data.getArString("NotificationMsg.LocalBuildCompleted", new string[]{ queueItem.itemName + " " + prestige, l+string.Empty,  playerName});
                    notification.bi = "1001";
                    noticeArray.push(notification);
                }
            }

            // research queue
            if (((BaseQueueMgr)Research.instance()).getItemAtQueue(0, j) != null) {
                QueueItem queueItem = ((BaseQueueMgr)Research.instance()).getItemAtQueue(0, j);
                notTime = queueItem.endTime - now;
                if (notTime >= 0) {
                    notification = new NotificationEntity();
                    notification.alertTime = notTime;
                    notification.alertBody = Data.getArString("NotificationMsg.LocalResearchCompleted", new object[]{ queueItem.itemName, queueItem.level, playerName });
                    notification.bi = "1002";
                    noticeArray.push(notification);
                }
            }
            
                // foodsupply
            long totalArea =  (long)Resource.instance().getCountForType(1, j);
            long foodProductivity =  Resource.instance().getFinalResourceProductivity(j, 1);
            if(foodProductivity < 0 && totalArea > 0) {
                foodProductivity =  - foodProductivity;
                notTime = (long)3600 * totalArea / foodProductivity - (long)3600;
                if((int)notTime == 0) notTime = 2;
                if(notTime > 0) {
                    notification = new NotificationEntity();
                    notification.alertTime = notTime;
                    notification.alertBody = Data.getArString("NotificationMsg.LocalFooddDepleted", new string[]{ playerName });
                    notification.bi = "1004";
                    noticeArray.push(notification);
                }
            }
            var queue1 = Walls.instance().Queue.FirstByCityId(j);
            if (queue1 != null) {
                notTime = queue1.endTime - now;
                if (notTime > 0) {
                    notification = new NotificationEntity();
                    notification.alertTime = notTime;
                    notification.alertBody = Data.getArString("NotificationMsg.LocalTrainCompleted", new string[]{queue1.itemName, playerName});
                    notification.bi = "1006";
                    noticeArray.push(notification);
                }
            }
            var queue2 = Barracks.instance().Queue.FirstByCityId(j);
            if (queue2 != null) {
                notTime = queue2.endTime - now;
                // A barracks delay of 2 or less, including one already past, is raised to 2, so
                // the first barracks item is always announced. The wall queue drops delays that
                // are not positive.
                if(notTime <= 2) notTime = 2;
                if (notTime > 0) {
                    notification = new NotificationEntity();
                    notification.alertTime = notTime;
                    notification.alertBody = Data.getArString("NotificationMsg.LocalTrainCompleted", new string[]{queue2.itemName, playerName});
                    notification.bi = "1003";
                    noticeArray.push(notification);
                }
            }

        }
        // This account-wide notice is added once after the city loop, and only while the expiry is
        // in the future.
        long bpTime = Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]);
        if(bpTime > now) {
            notification = new NotificationEntity();
            notification.alertTime =  bpTime - now;
            notification.alertBody = Data.getArString("NotificationMsg.BeginnerProtecteionExpire");
            notification.bi = "1005";
            noticeArray.push(notification);
        }
        // push notification for a long time player didn't play
        for(var i = 1; i <= NOTIFICATION_COUNT_FOR_NO_LOGIN; i++) {
            notTime = ((long)i) * 24 * 3600; 
            notification = new NotificationEntity();
            notification.alertTime =  notTime;
            notification.alertBody = Data.getArString("NotificationMsg.LocalLoginAlert_" + i);
            notification.bi = "4003";
            noticeArray.push(notification);
        }
    }

    void initData() {
    }

    object getData() {
        return null;
    }

    void saveData() {
    }

    bool isSameDay(string _lastPushTime) {
        // Both values are read as seconds and scaled to DateTime ticks. They count as the same day
        // when day, month and year all match.
        DateTime last = new DateTime((Global.INT64(_lastPushTime) * TimeSpan.TicksPerSecond));
        DateTime now = new DateTime(GameMain.unixtime() * TimeSpan.TicksPerSecond);
        return last.Day == now.Day && last.Year == now.Year && last.Month == now.Month ? true : false;
    }

    /// <summary>
    /// Sorts into ascending alertTime: for each i it scans from the end and swaps in any smaller
    /// later delay, so position i ends holding the minimum of the rest.
    /// </summary>
    void resetOrderByTime() {
        var dummy = new object();
        for(var i = 0; i < noticeArray.length; i ++) {
            for(var j = noticeArray.length - 1; j > i; j --) 
                if((noticeArray[i] as NotificationEntity).alertTime > (noticeArray[j] as NotificationEntity).alertTime) {
                    dummy = noticeArray[i];
                    noticeArray[i] = noticeArray[j];
                    noticeArray[j] = dummy;
                }
        }
    }

    void changeToStr () {
        NotificationEntity it = null;
        string s = null;
        for(var i = 0; i < noticeArray.length; i ++ ) {
            it = noticeArray[i] as NotificationEntity;
            // Strips every '%' from the body before writing, as the note on alertBody requires.
            it.alertBody = it.alertBody.Replace("%", string.Empty);
            // Fields are separated by quote, newline, quote, and entries by quote, carriage
            // return, quote, with none after the last; for example, 60, "Done" and 1001 become
            // 60'\n'Done'\n'1001.
            s = it.alertTime + "'\n'" + it.alertBody + "'\n'" + it.bi;
            if(i == noticeArray.length -1 )
                noticesString += s;
            else 
                noticesString += s + "'\r'";
        }
    }
}
