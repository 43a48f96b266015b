/*
 * Client side of the card flip game: each method posts one "action" to memoryGame.php through
 * UnityNet.reqWWW and turns the HashObject reply into a CardFlipGameDataClass result for the
 * caller's callback. Server maps of key to value are flattened into int lists as alternating
 * entries, key then value. Only ReqFlipCard passes an error handler; ReqGameInit, ReqBuyTurns and
 * ReqClaimSymbols invoke their callback only when the reply's "ok" is true, so a caller waiting on
 * them gets nothing on failure. A null callback is allowed in every method.
 */
using System;
using System.Collections.Generic;
using fortress;
using fortress.Controllers.CardFlipGame;
using fortress.DataClasses.CardFlipGame;

[System.Serializable]
public class CardFlipGameNetReqImpl : ICardFlipGameNetRequest
{
    private string url;
    public CardFlipGameNetReqImpl()
    {
        // Every request targets this one endpoint; the action name in the posted hash selects the
        // operation.
        url = "memoryGame.php";
    }

    public virtual void ReqGameInit(Action<CardFlipGameDataClass.CardGameInit> callback)
    {
        string _url = url;
        Boo.Lang.Hash _dic = new Boo.Lang.Hash();
        _dic.Add("action","getGameInfo");
        UnityNet.reqWWW( _url, _dic, 
            delegate(HashObject result) {
            if(Global.ToBool(result["ok"].Value)){
                CardFlipGameDataClass.CardGameInit tData = new CardFlipGameDataClass.CardGameInit();
                tData.leftTurnNum = Global.INT32(result["leftTurnNum"]);
                tData.leftFreeTurn = Global.INT32(result["leftFreeTurn"]);
                tData.turnResumeTime = Global.INT64(result["turnResumeTime"]);
                tData.isInGame = Global.ToBool(result["isInGame"]);
                // Each map entry becomes two list entries, e.g. {"3": 7} adds 3 then 7; the same
                // pattern fills matchedCards and totalMatchNum.
                UnityScript.Lang.Array symbols = _Global.GetObjectKeys(result["lastGameUnMatch"]);
                for (int i = 0; i < symbols.length; i++)
                {
                    tData.lastGameUnMatch.Add(Global.INT32(symbols[i]));
                    tData.lastGameUnMatch.Add(Global.INT32(result["lastGameUnMatch"][symbols[i] as string]));
                }
                symbols = _Global.GetObjectKeys(result["matchedSym"]);
                for (int i = 0; i < symbols.length; i++)
                {
                    tData.matchedCards.Add(Global.INT32(symbols[i]));
                    tData.matchedCards.Add(Global.INT32(result["matchedSym"][symbols[i] as string]));
                }
                tData.firstFlipPos = Global.INT32(result["firstFlipPos"]);
                tData.firstFlipSym = Global.INT32(result["firstSymbol"]);
                symbols = _Global.GetObjectKeys(result["totalSymNum"]);
                for (int i = 0; i < symbols.length; i++)
                {
                    tData.totalMatchNum.Add(Global.INT32(symbols[i]));
                    tData.totalMatchNum.Add(Global.INT32(result["totalSymNum"][symbols[i] as string]));
                }
                tData.gameId = Global.INT32(result["gameId"]);
                tData.sageTowerSwitch = Global.INT32(result["sageTowerSwitch"]);
                // Some server keys differ from the field names: maxTurnRecover fills maxFreeTurn,
                // buyTurnNumLimit fills buyTurnTimeLimit and hero fills heroType.
                tData.maxFreeTurn = Global.INT32(result["maxTurnRecover"]);
                tData.turnRefillInterval = Global.INT32(result["turnRefillInterval"]);
                tData.buyTurnTimeLimit = Global.INT32(result["buyTurnNumLimit"]);
                tData.turnNumBuyOnce = Global.INT32(result["turnNumBuyOnce"]);
                tData.buyTurnPrice = Global.INT32(result["buyTurnPrice"]);
                tData.heroType = Global.INT32(result["hero"]);
                tData.gameTitleKey = Global.ToString(result["titleKey"]);
                tData.gameDescKey = Global.ToString(result["descKey"]);
                // Only the values of itemIdList are kept, ordered by their numeric keys; sorting
                // ints rather than key strings puts 10 after 2, e.g. keys 1, 2, 10.
                tData.allSymbols.Clear();
                UnityScript.Lang.Array tmp = _Global.GetObjectKeys(result["itemIdList"]);
                List<int> theItemIds = new List<int>();
                for(int i = 0 ; i < tmp.length ; i++)
                    theItemIds.Add(Global.INT32(tmp[i]));
                theItemIds.Sort();
                
                for (int i = 0; i < theItemIds.Count; i++)
                    tData.allSymbols.Add(Global.INT32(result["itemIdList"][theItemIds[i].ToString()]));
                // The server reports purchases left, so purchases made is the limit minus that;
                // e.g. limit 5 with 2 left gives 3.
                tData.boughtTurnTime = tData.buyTurnTimeLimit - Global.INT32(result["leftBuyTurnTime"]);

                if (callback != null)
                    callback(tData);
                return;
            }
        },null);
    }

    public virtual void ReqFlipCard(int firstFlipPos, int secondFlipPos, Action<CardFlipGameDataClass.CardFlipRet> callback)
    {
        string _url = url;
        Boo.Lang.Hash _dic = new Boo.Lang.Hash();
        _dic.Add("action", "openCard");
        _dic.Add("firstIndex",firstFlipPos);
        _dic.Add("secondIndex", secondFlipPos);
        UnityNet.reqWWW(_url, _dic,
            delegate(HashObject result)
            {
                // A result object is built for every reply, so the callback runs whether or not
                // "ok" is true.
                CardFlipGameDataClass.CardFlipRet ret = new CardFlipGameDataClass.CardFlipRet();
                if (Global.ToBool(result["ok"].Value))
                {
                    ret.suc = true;

                    bool needSyncData = false;
                    // needSyncData is optional in the reply and counts as false when absent.
                    if (result["needSyncData"] != null) 
                        needSyncData = Global.ToBool(result["needSyncData"].Value);

                    // When a sync is requested, the symbol, match and time fields stay at their
                    // defaults and the caller has to reload game state instead.
                    if(!needSyncData)
                    {
                        ret.symbol = Global.INT32(result["symbol"]);
                        ret.isMatched = Global.ToBool(result["isMatched"]);
                        ret.turnResumeTime = Global.INT64(result["turnResumeTime"]);
                        // The first card's position and symbol appear only in some replies and are
                        // read only when firstIndex exists.
                        if (result["firstIndex"] != null)
                        {
                            ret.firstPos = Global.INT32(result["firstIndex"]);
                            ret.firstSym = Global.INT32(result["firstSymbol"]);
                        }
                    }

                    ret.needSyncData = needSyncData;
                }
                else
                {
                    ret.suc = false;
                }
                if (callback != null)
                    callback(ret);
            }, delegate(string errMsg, string errCode)
            {
                // The error text is looked up as "Error.err_" plus the code and pushed only when a
                // string is found; the callback still gets a failed result either way.
                string errorCode = Data.getArString("Error.err_" + errCode);
                if (errorCode != null)
                    ErrorMgr.instance().PushError("", errorCode);

                CardFlipGameDataClass.CardFlipRet retErr = new CardFlipGameDataClass.CardFlipRet();
                retErr.suc = false;
                if (callback != null)
                    callback(retErr);
            }, true);
    }

    public virtual void ReqOpenNewGame(Action<bool> callback)
    {
        string _url = url;
        Boo.Lang.Hash _dic = new Boo.Lang.Hash();
        _dic.Add("action", "buyOneGame");
        UnityNet.reqWWW(_url, _dic,
            delegate(HashObject result)
            {
                // Unlike the other success-only requests here, this one also reports failure to
                // its callback, with false.
                if (Global.ToBool(result["ok"].Value)){
                    if (callback != null)
                        callback(true);
                    return;
                }
                if (callback != null)
                        callback(false);
            }, null);
    }

    public virtual void ReqBuyTurns(Action<CardFlipGameDataClass.BuyTurnNumRet> callback)
    {
        string _url = url;
        Boo.Lang.Hash _dic = new Boo.Lang.Hash();
        _dic.Add("action", "buyOneTurn");
        UnityNet.reqWWW(_url, _dic,
            delegate(HashObject result)
            {
                if (Global.ToBool(result["ok"].Value))
                {
                    CardFlipGameDataClass.BuyTurnNumRet ret = new CardFlipGameDataClass.BuyTurnNumRet();
                    ret.curFreeTurn = Global.INT32(result["curFreeTurns"]);
                    // The server sends total turns, so paid turns are total minus free; e.g. 8
                    // total with 3 free gives 5 paid.
                    ret.curPayTurn = Global.INT32(result["curTurns"]) - ret.curFreeTurn;
                    ret.curMithril = Global.INT32(result["curMithril"]);

                    if (callback != null)
                        callback(ret);
                    return;
                }
            }, null);
    }

    public virtual void ReqClaimSymbols(Action<CardFlipGameDataClass.ClaimSymbolsRet> callback)
    {
        string _url = url;
        Boo.Lang.Hash _dic = new Boo.Lang.Hash();
        _dic.Add("action", "getReward");
        UnityNet.reqWWW(_url, _dic,
            delegate(HashObject result)
            {
                if (Global.ToBool(result["ok"].Value))
                {
                    CardFlipGameDataClass.ClaimSymbolsRet ret = new CardFlipGameDataClass.ClaimSymbolsRet();
                    // Each symbolNum entry is both recorded in matchSymbolNums as an id and count
                    // pair and applied to the inventory.
                    UnityScript.Lang.Array symbols = _Global.GetObjectKeys(result["symbolNum"]);
                    Int32 itemId = 0;
                    Int32 itemNum = 0;
                    for (int i = 0; i < symbols.length; i++)
                    {
                        itemId = Global.INT32(symbols[i]);
                        itemNum = Global.INT32(result["symbolNum"][symbols[i] as string]);
                        
                        ret.matchSymbolNums.Add(itemId);
                        ret.matchSymbolNums.Add(itemNum);

                        // Claimed symbols are added to the local inventory here, before the
                        // callback runs.
                        MyItems.instance().AddItem(itemId,itemNum);
                    }
                    symbols = _Global.GetObjectKeys(result["totalSymbolNum"]);
                    for (int i = 0; i < symbols.length; i++)
                    {
                        ret.totalMatchNums.Add(Global.INT32(symbols[i]));
                        ret.totalMatchNums.Add(Global.INT32(result["totalSymbolNum"][symbols[i] as string]));
                    }
                    symbols = _Global.GetObjectKeys(result["unflipCards"]);
                    List<int> unflipCards = new List<int>();
                    for (int i = 0; i < symbols.length; i++)
                        unflipCards.Add(Global.INT32(symbols[i]));
                    // Positions are sorted numerically so unflipCards pairs run in ascending
                    // position, e.g. keys "12" and "3" give 3, its symbol, 12, its symbol.
                    unflipCards.Sort();
                    for (int i = 0; i < unflipCards.Count; i++)
                    {
                        ret.unflipCards.Add(unflipCards[i]);
                        ret.unflipCards.Add(Global.INT32(result["unflipCards"][unflipCards[i].ToString()]));
                    }

                    if (callback != null)
                        callback(ret);
                    return;
                }
            }, null);
    }
}
