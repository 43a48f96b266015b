/*
 * Holds the sign-up calendar as static state filled from a server config response: which days are
 * signed, the milestone chests, the daily rewards and the server's calendar time. Init clears the
 * config flag and requests the config, and getConfigOk parses the reply, marks chests claimable
 * from the count of signed days, then sets Updated and the flag. Callers read the state through
 * the accessor methods, and CheckIn, SetChestClaimed and SetDailyRewardClaimed change it locally
 * after a claim. Update turns the stored server offset into a date and calls Init again once the
 * day of month differs from today.
 */
using UnityEngine;
using System;
using System.Collections;

using Boo.Lang;

[System.Serializable]
public class SignUpCalendar
{
    [System.NonSerialized]
    public static DateTime startTime = new DateTime(1970,1,1);
    [System.NonSerialized]
    static UnityScript.Lang.Array chests;
    [System.NonSerialized]
    static UnityScript.Lang.Array dailyReward;
    [System.NonSerialized]
    static int firstDayWeek;
    [System.NonSerialized]
    static int daysTotal;
    [System.NonSerialized]
    static bool[] signDays;
    [System.NonSerialized]
    static int today;
    [System.NonSerialized]
    static int month;
    [System.NonSerialized]
    static int year;

    [System.NonSerialized]
    static long calendarTime;
    /// <summary>
    /// Local unix time minus server calendar time, taken when the config is parsed. With local 1000
    /// and server 990 this is 10, so a later local 1500 gives CalendarTime 1490.
    /// </summary>
    [System.NonSerialized]
    static long timeDifference;
    [System.NonSerialized]
    static bool _enable = false;
    /// <summary>
    /// Replaced on parse by an array sized to the server's claimed list; SetChestClaimed writes
    /// into its first zero slot.
    /// </summary>
    [System.NonSerialized]
    static int[] claimedChests = new int[5];
    [System.NonSerialized]
    public static DateTime curTime;
    [System.NonSerialized]
    public static bool Updated;

    /// <summary>
    /// The flag stays false until a successful reply is parsed. The callback runs after getConfigOk
    /// whatever the reply held, and gets an empty argument array.
    /// </summary>
    public static void Init(ICallable callback){
        Flags.instance().SIGNUP_CHEST_CONFIG = false;
        fortress.Global.Log (" flags set Flags.SIGNUP_CHEST_CONFIG to false:" + Flags.instance().SIGNUP_CHEST_CONFIG);
        UnityNet.ReqSignupConfig(delegate(HashObject result) {
            getConfigOk(result);
            if (callback != null)
                callback.Call(new object[0]);
        }, null);
    }
    
    static void getConfigOk(HashObject result) {
        // The state is changed only when "ok" is true; otherwise Updated and the flag are left as
        // they were.
        if (result["ok"] != null && object.Equals(result["ok"].Value, true)) {
            _enable = (bool)result["status"].Value;
            // When status is false the calendar is not parsed, but Updated and the flag are still
            // set below.
            if (_enable == true) {
                HashObject data = result["signUpCalendar"];
                UnityScript.Lang.Array keys = null;
                chests = new UnityScript.Lang.Array();
                dailyReward = new UnityScript.Lang.Array();
                int i = 0;
                firstDayWeek = fortress.Global.INT32(data["firstDayWeek"]);
                daysTotal = fortress.Global.INT32(data["DaysTotal"]);
                // Day keys in daysDetail must lie between 1 and DaysTotal, since each one indexes
                // this array minus one.
                signDays = new bool[daysTotal];

                HashObject daysDetail = data["signData"]["daysDetail"];
                keys = _Global.GetObjectKeys(daysDetail);
                today = fortress.Global.INT32(data["day"]);
                month = fortress.Global.INT32(data["month"]);
                year = fortress.Global.INT32(data["year"]);
                for (i = 0; i < keys.length; i++){
                    HashObject day = daysDetail[(string)keys[i]];
                    int dayKey = fortress.Global.INT32(keys[i]);
                    // A day counts as signed when userSign is true or a positive number, so a
                    // userSign of 2 marks it signed.
                    if (dayKey == today) {
                        if(object.Equals(day["userSign"].Value, true) || fortress.Global.INT32(day["userSign"].Value) > 0)
                            signDays[dayKey - 1] = true;
                    } else if (object.Equals(day["userSign"].Value, true) || fortress.Global.INT32(day["userSign"].Value) > 0) {
                        signDays[dayKey - 1] = true;
                    } else {
                        signDays[dayKey - 1] = false;
                    }
                }
                
                Hashtable claimedData = data["signData"]["claimChestDetail"].Table;
                claimedChests = new int[claimedData.Count];
                // Entries are read by keys made of fortress.Global.ap followed by the index 0, 1,
                // 2 and so on.
                for(i = 0 ; i < claimedChests.Length ; i ++)
                    claimedChests[i] = (fortress.Global.INT32(claimedData[fortress.Global.ap +i]));
                
                int userSigned = SignedDaysCount();
                keys = _Global.GetObjectKeys(data["chestsList"]); 
                string keyStr;
                for(i = 0 ;i < keys.length ; i ++){
                    keyStr = (string)keys[i];
                    // Drops the key's first character and parses the rest as the chest's day
                    // number.
                    int keyDay = fortress.Global.INT32(keyStr.Substring(1));
                    SignUpChest s = new SignUpChest(keyDay,data["chestsList"][(string)keys[i]]);
                    // A chest can be claimed once the signed-day count reaches its id: with 5
                    // signed days, chests 3 and 5 qualify but chest 7 does not.
                    if(s.ChestId <= userSigned)
                        s.CanClaim = true;

                    foreach(int chestId in claimedChests){
                        if(chestId == s.ChestId){
                            s.Claimed = true;
                            break;
                        }
                    }
                    chests.Add(s);
                }
                // Sorts ascending by ChestId, so RewordChests and GetSignUpChest see chests in day
                // order.
                chests.Sort(delegate(SignUpChest comparea, SignUpChest compareb) {
                    return comparea.ChestId - compareb.ChestId;
                });

                keys = _Global.GetObjectKeys(data["dailyreward"]);
                for(i = 0 ;i < keys.length ; i ++){
                    keyStr = (string)keys[i];
                    int keyDay = fortress.Global.INT32(keyStr.Substring(1));
                    SignUpChest s = new SignUpChest(keyDay,data["dailyreward"][(string)keys[i]]);
                    // Only today's reward can be claimed. Claimed is true whenever that day's
                    // userSign is nonzero, and each reward day must also have an entry in
                    // daysDetail.
                    s.CanClaim = (today == keyDay);
                    object claimed = data["signData"]["daysDetail"][keyDay.ToString()]["userSign"].Value;
                    object autoSign = data["signData"]["daysDetail"][keyDay.ToString()]["autoSign"].Value;
                    s.Claimed = (fortress.Global.INT32(claimed) == 0) ? false : true;
                    dailyReward.Add(s);
                }
                // Stores the offset between local and server time, which CalendarTime and Update
                // use later.
                calendarTime = fortress.Global.INT64(result["signUpCalendar"]["calendarTime"]);
                timeDifference = GameMain.unixtime() - calendarTime;
            }
			Updated = true;
            Flags.instance().SIGNUP_CHEST_CONFIG = true;
        }
    }

    /// <summary>
    /// Checks the in and result success.
    /// </summary>
    public static void CheckIn(HashObject result, int rewardDays) {
        // Adds to the sign-up count, then marks that day's daily reward claimed and no longer
        // claimable.
        fortress.Data.AddSignUpCnt();

        SetDailyRewardClaimed(rewardDays);
    }

    /// <summary>
    /// Claims the daily reward and result success.
    /// </summary>
    public static void ClaimDailyReward(HashObject result, int rewardDays) {
        string rewardItems = "  ";

        // Each listed item id is added once, and the message lists the items with " ," between
        // them and "." after the last, e.g. "  A X 1 ,B X 1.".
        Hashtable dr = result["signUpInfo"]["dailyrewardDetail"][rewardDays.ToString()].Table;
        for (int i=0; i< dr.Count; i++) {
            int itemId = fortress.Global.INT32(dr[fortress.Global.ap + i]);
            MyItems.instance().AddItem(itemId);

            rewardItems += (fortress.Data.getArString("itemName.i" + itemId) + " X " + 1);
            if (i < dr.Count -1)
                rewardItems += " ,";
            else
                rewardItems += ".";
        }
        MenuMgr.instance.PushMessage(fortress.Data.getArString("MoonRune.Result") + ":" + "\r\n" + rewardItems);
    }

    /// <summary>
    /// Grants and reports the day's items the same way ClaimDailyReward does.
    /// </summary>
    public static void ClaimDailyReward_SingleChest(HashObject result, int rewardDays) {
        string rewardItems = "  ";
        Hashtable dr = result["signUpInfo"]["dailyrewardDetail"][rewardDays.ToString()].Table;
        for (int i=0; i< dr.Count; i++) {
            int itemId = fortress.Global.INT32(dr[fortress.Global.ap + i]);
            MyItems.instance().AddItem(itemId);
            rewardItems += (fortress.Data.getArString("itemName.i" + itemId) + " X " + 1);
            if (i < dr.Count -1)
                rewardItems += " ,";
            else
                rewardItems += ".";
        }
        MenuMgr.instance.PushMessage(fortress.Data.getArString("MoonRune.Result") + ":" + "\r\n" + rewardItems);
    }

    public static long CalendarTime()
    {
        // Estimates the current server time in seconds by removing the stored offset from local
        // time.
        return GameMain.unixtime() - timeDifference;
    }

    public static UnityScript.Lang.Array RewordChests()
    {
        // slice(0) returns a new array holding the same chest objects, while DailyReward returns
        // the stored array itself.
        return chests.slice(0);
    }
    public static UnityScript.Lang.Array DailyReward()
    {
        return dailyReward;
    }
    public static int FirstDayOfWeek()
    {
        return firstDayWeek;
    }
    public static int DaysTotal()
    {
        return daysTotal;
    }
    public static bool[] SignedDays()
    {
        return signDays;
    }
    /// <summary>
    /// Counts the true entries in signDays; the result decides which chests parsing marks
    /// claimable.
    /// </summary>
    public static int SignedDaysCount(){
        int signedDays = 0;
        foreach(bool day in signDays){
            if (day == true)
                signedDays += 1;
        }
        return signedDays;
    }
    public static int Today()
    {
        return today;
    }
    public static int Year()
    {
        return year;
    }
    public static int MonthInt()
    {
        return month;
    }
    public static string Month()
    {
        // Also refreshes curTime, and formats the full month name with "MMMM".
        curTime = startTime.AddSeconds(CalendarTime());
        return curTime.ToString("MMMM");
    }

    public static void Update(){
        if(_enable == true){
            curTime = startTime.AddSeconds(CalendarTime());
            // Compares only the day of month with the server's day; a mismatch fetches the config
            // again with no callback.
            if(curTime.Day != today){
                Init(null);
            }
        }
    }

    /// <summary>
    /// Linear search by ChestId; returns null when no chest matches.
    /// </summary>
    public static SignUpChest GetSignUpChest(int rewardDays)
    {
        foreach(SignUpChest chest in chests){
            if(rewardDays == chest.ChestId)
                return chest;
        }
        return null;
    }

    public static SignUpChest GetDailyRewardByDay(int day)
    {
        foreach(SignUpChest s in dailyReward)
        {
            if(s.ChestId == day)
                return s;
        }
        return null;
    }

    public static void SetChestClaimed(int rewardDays)
    {
        foreach(SignUpChest chest in chests){
            if(chest.ChestId == rewardDays){
                chest.Claimed = true;
                break;
            }
        }
        // Records the id in the first zero slot unless it is already listed: [3,0,0] claiming 5
        // becomes [3,5,0]. A full array records nothing.
        for(int i = 0; i < claimedChests.Length; ++i)
        {
            if(claimedChests[i] == rewardDays)
                return;
            if(claimedChests[i] == 0){
                claimedChests[i] = rewardDays;
                break;
            }
        }
    }

    public static void SetDailyRewardClaimed(int rewardDays)
    {
        UnityEngine.Debug.Log(string.Format("SetDailyRewardClaimed (day = {0}).", rewardDays));
        // Every entry with a matching day is marked claimed and not claimable.
        for(int i = 0; i < dailyReward.length; ++i)
        {
            SignUpChest s = dailyReward[i] as SignUpChest;
            if(s.ChestId == rewardDays)
            {
                s.Claimed = true;
                s.CanClaim = false;
                UnityEngine.Debug.Log(string.Format("Claim chest:{0}.", s.ChestId));
            }
        }
    }

    public static bool CheckIsVaildServerData()
    {
        // Valid only when the daily rewards were parsed and the list holds at least one entry.
        bool isVaildServerData = (dailyReward != null);
        if (isVaildServerData)
        {
            isVaildServerData = (dailyReward.length > 0);
        }
        return isVaildServerData;
    }

    /// <summary>
    /// Returns Claimed for today's entry, or false when there is no entry for today.
    /// </summary>
    public static bool CheckAlreadyClaimedToday() {
        bool alreadyClaimedToday = false;
        for (int i = 0; i < dailyReward.length; ++i)
        {
            SignUpChest s = dailyReward[i] as SignUpChest;
            if (s.ChestId == Today())
            {
                alreadyClaimedToday = s.Claimed;
                break;
            }
        }
        return alreadyClaimedToday;
    }

    /// <summary>
    /// Reflects the status from the last successful config reply.
    /// </summary>
    public static bool Enable(){
        return _enable;
    }
}
