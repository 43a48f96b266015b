/*
 * Implements the world boss model's server hooks. Each method sends one UnityNet request and, in
 * its callback, updates inherited state such as destnSectorIndex or local item counts and raises
 * the base class's Invoke events for listeners. The paid encourage and the chance purchase set
 * MenuMgr.netBlock before sending and clear it only in the failure callback or after the follow-up
 * seed refresh, so input stays blocked across both round trips. The other methods open menus or
 * read item counts from the seed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using Boo.Lang;

[Serializable]
public class WorldBossModelJ : fortress.WorldBoss.WorldBossModel
{
    public override void GetEncourageResultForPay(int eventId)
    {
        MenuMgr.instance.netBlock = true;
        UnityNet.RequestWorldBossEncourage_Paid(delegate(HashObject result)
        {
            int _slot_ = 1;
            _slot_ = Global.INT32(result["slot"]);
            // The server's slot is stored before the success event fires, so listeners already see
            // the new sector index.
            destnSectorIndex = _slot_;
            InvokeEncouragePaySuccess();
            // The success event fires at once, but InvokeUpdateSeed and the unblock wait until the
            // seed reload completes.
            UpdateSeed.instance().update_seed_ajax(true, new DelegateCallable(delegate()
            {
                InvokeUpdateSeed();
                MenuMgr.instance.netBlock = false;
            }));
        }, delegate(string msg, string errorCode)
        {
            InvokeEncouragePayFailed();
            MenuMgr.instance.netBlock = false;
        }, eventId);
    }
        
    public override void GetEncourageResultForFree(int eventId, int itemID, int itemCount)
    {
        // The free path leaves input unblocked and passes no failure callback, so a failed request
        // raises no event. On success the caller's itemCount is written into the local inventory.
        UnityNet.RequestWorldBossEncourage_Free(delegate(HashObject result) 
        {
            int _slot_ = 1;
            _slot_ = Global.INT32(result["slot"]);
            destnSectorIndex = _slot_;
            MyItems.instance().updateMyItemCount(itemID, itemCount);
            InvokeEncourageFreeSuccess();
        }, null, eventId);
    }

    public override void BuyFreeTimes(int eventId)
    {
        MenuMgr.instance.netBlock = true;
        UnityNet.RequestWorldBossBuyChance(delegate(HashObject result)
        {
            // The purchase success event is held back until the seed refresh finishes, so
            // listeners read updated seed data.
            UpdateSeed.instance().update_seed_ajax(true, new DelegateCallable(delegate()
            {
                InvokePayForChallengeSuccess();
                MenuMgr.instance.netBlock = false;
            }));
        }, delegate(string msg, string errorCode)
        {
            InvokePayForChallengeFailed();
            MenuMgr.instance.netBlock = false;
        }, eventId);
    }

    public override void GetBossMessage()
    {
    }

    public override void SendMessage_Attack(int eventId)
    {
        int sid = Datas.instance().worldid();
        int ctype = 1;
        string comment = "";
        // The chat text is a localized template filled with the current player's name, and it is
        // sent with ctype 1 and no callbacks.
        comment = Data.getArString("WorldBoss.SystemTip", new KArray(SELSARENPlayer.CurrentPlayer.Name));
        Hashtable ht = new Hash() { { "eventId", eventId }, { "sid", sid }, { "comment", comment }, { "ctype", ctype } };
        UnityNet.SendMessageOfWorldBoss(null, null, ht);
    }

    public override void ReceiveWorldBossMessages(int eventId)
    {
        int sid = Datas.instance().worldid();
        Hashtable ht = new Hash() { { "eventId", eventId }, { "sid", sid } };
        UnityNet.ReceiveWorldBossMessages(delegate(HashObject result) 
        {
            // Only the data.newChats node of the reply is forwarded to listeners.
            InvokeReceivedMessages(result["data"]["newChats"]);
        }, null, ht);
    }

    /// <summary>
    /// Coroutine that waits waitTime seconds, then calls func with no arguments.
    /// </summary>
    public override IEnumerator WaitAwhile(float waitTime, Boo.Lang.ICallable func)
    {
        yield return new WaitForSeconds(waitTime);
        func.Call(new object[0]);
        UnityEngine.Debug.Log("XXX");
    }

    public override void OpenMarchMenuForWorldBoss(int eventId)
    {
        Hashtable _ht = null;
        
        // The march menu gets the event id and type 16 in a hash.
        Hashtable _tag1 = new Hash(){{"eventId", eventId}, {"type", 16}};
        _ht = _tag1;

        MenuMgr.instance.PushMenu("MarchMenu", _ht, "trans_pop");
    }

    public override void OpenWorldBossRuleMenu(string message)
    {
        string body = message;
        MenuMgr.getInstance().PushMenu("EventRulesMenu", body, "trans_pop");
    }

    public override void RefreshWorldBossDataFromServer(int eventId, bool isCrossWorld)
    {
        UnityScript.Lang.Array _params_ = new UnityScript.Lang.Array();
        _params_.Add("detail");
        string currLanguage = Datas.instance().getGameLanguageAb();
        _params_.Add(currLanguage);
        _params_.Add(eventId);

        // The flag picks the cross-world or the regular event endpoint, both with the parameters
        // "detail", language code and event id. The event node is forwarded only when ok is true
        // and the node exists.
        if (isCrossWorld)
        {
            UnityNet.reqGetCrossWorldDetailInfo(_params_, delegate(HashObject result)
            {
                if (Convert.ToBoolean(result["ok"].Value) && result["event"] != null)
                    InvokeRefreshDataFromServer(result["event"]);
            }, null);
        }
        else 
        {
            UnityNet.reqGetEventDetailInfo(_params_, delegate(HashObject result)
            {
                if (Convert.ToBoolean(result["ok"].Value) && result["event"] != null)
                    InvokeRefreshDataFromServer(result["event"]);
            }, null);          
        }
    }

    public override void OpenRankAwardMenu(HashObject param)
    {
        HashObject info = param;
        MenuMgr.getInstance().PushMenu("EventRankAwardPreviewMenu", info, "trans_pop");
    }

    public override int GetItemNum(int itemID)
    {
        HashObject seedData = GameMain.instance().getSeed();
        // Counts sit in the seed under "i" plus the id, for example "i301" for item 301; a missing
        // key reads as 0.
        return seedData["items"]["i" + itemID] == null ? 0 : Global.INT32(seedData["items"]["i" + itemID]);
    }

    public override string GetItemSpriteName(int itemID)
    {
        return MyItems.GetItemTileName(itemID);
    }

    public override void GoToRankingPage(int page, int eventId)
    {
        UnityScript.Lang.Array _params_ = new UnityScript.Lang.Array();
        // The page request sends "ranking", the event id and the page number, in that order.
        _params_.Add("ranking");
        _params_.Add(eventId);
        _params_.Add(page);

        UnityNet.reqGetEventPageOfRanking(_params_, delegate(HashObject result)
        {
            if (Convert.ToBoolean(result["ok"].Value) && result["ranking"] != null)
            {
                InvokeRefreshRankingData(result["ranking"]);
            }
        }, null);
    }
}
