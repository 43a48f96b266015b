/*
 * Claims the phase-one moon reward by sending an array of the action name, the number 1 and
 * MoonDataPhase1's current tier, task and point ids to UnityNet.ClaimMoonReward, with one callback
 * for success and one for failure. On success each reward item is added to MyItems and listed in
 * one message, then phase data and a consumed item are synced from the response. On failure a
 * localized error is shown unless the code is "UNKNOWN".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

static public class MoonRuneDataProvider
{
    static public void ClaimPhaseOneReward(){
        Array _params = new Array();
        	_params.Add("timedReward");
			_params.Add(1);
			_params.Add(MoonDataPhase1.instance().TierId);
			_params.Add(MoonDataPhase1.instance().TaskId);
			_params.Add(MoonDataPhase1.instance().PtId);
        
        UnityNet.ClaimMoonReward( _params, OnPhaseOneOk,  OnPhaseOneError);

    }
    
    static private bool OnPhaseOneOk(HashObject result){
        Array rewards = (Array)((object[])global::fortress.Global.GetObjectValues(result["reward"]));
            HashObject getRewardItem = (HashObject)null;
            long rewardType = new long();
            int rewardAmount = new int();
            // An empty reward list returns here, so no message is shown and neither m1 nor
            // itemType from the response is applied.
            if (rewards.length == 0) {
                return false;
            }
            string getRewardDesc = "  ";
           
            for (int rewardsIndex = 0; rewardsIndex < rewards.length; rewardsIndex++) {
                getRewardItem = (HashObject)((rewards[rewardsIndex] as HashObject));
                if (getRewardItem == null) {
                    continue;
                }
                string rewardTypeStr = null;
                string rewardAmountStr = null;
                // Each reward item is a table scanned to its end, so with several entries only the
                // last key becomes the type, and the amount comes from the last entry whose value
                // is a HashObject.
                IEnumerator enumerator_6 = ((System.Collections.IEnumerable)(getRewardItem.Table)).GetEnumerator();
                while (enumerator_6.MoveNext()) {
                    System.Collections.DictionaryEntry kvp = (System.Collections.DictionaryEntry)enumerator_6.Current;
                    rewardTypeStr = kvp.Key.ToString();
                    HashObject rewardInfo = kvp.Value as HashObject;
                    if (rewardInfo != null) {
                        rewardAmountStr = rewardInfo.Value.ToString();
                    }
                }
                rewardType = global::fortress.Global.INT64(rewardTypeStr);
                rewardAmount = global::fortress.Global.INT32(rewardAmountStr);
                // Example: type 1234 with amount 5, first of two rewards, appends the localized
                // name for itemName.i1234 plus " X 5 ,"; the last reward ends with "." instead.
                getRewardDesc += global::fortress.Data.getArString("itemName." + "i" + rewardType) + " X " + rewardAmount;
                if (rewardsIndex < (rewards.length - 1)) {
                    getRewardDesc += " ,";
                }
                else {
                    getRewardDesc += ".";
                }
                MyItems.instance().AddItem((int)rewardType, rewardAmount);

            }
            MenuMgr.instance.PushMessage(global::fortress.Data.getArString("MoonRune.Result") + getRewardDesc);
            // m1 and itemType are optional, and each is applied only when the response holds it.
            if (result["m1"] != null) {
                MoonDataPhase1.instance().SyncData(result["m1"]);
            }
            if (result["itemType"] != null) {
                MyItems.instance().subtractItem(global::fortress.Global.INT32(result["itemType"]));
            }
            return false;
    }
    static private void OnPhaseOneError(string msg, string errorCode){
        global::fortress.Global.Log("ReqRewardError.errorCode:" + errorCode);
        // "UNKNOWN" is only logged, with no popup shown.
        if (errorCode.Equals("UNKNOWN"))
        {
            return;
        }
        // Any other code is looked up as a localized key, such as Error.err_ followed by the code.
        string getErrorStr = global::fortress.Data.getArString("Error.err_" + errorCode);
        ErrorMgr.instance().PushError(null, getErrorStr);
    }
}
