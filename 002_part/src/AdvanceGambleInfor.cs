/*
 * Reads a server hash into the settings of the advanced gamble: a list of prize ids and, when an
 * event runs, its token cost, reward icons, an optional special item, and its theme and status
 * values. The constructor sets themeCategory and advancedStatus to 1. parser overwrites them only
 * in the event branch, so without an event they keep 1 or whatever an earlier parse stored.
 */
using System.Collections.Generic;
using UnityScript.Lang;
using fortress;

[System.Serializable]
public class AdvanceGambleInfor
{
    public int needToken;
    public Array rewardsArr;
    public List<int> prizeList;
    public string title;
    public string description;
    public bool hasActivity;
    public bool isSpecialEvent;
    public int itemId_specEvent;
    public int itemCount_specEvent;
    public int themeCategory;
    public int advancedStatus;

    public AdvanceGambleInfor() : base()
    {
        this.themeCategory = 1;
        this.advancedStatus = 1;
    }

    public virtual void parser(HashObject data)
    {
        var Data = data["prizeList"];
        Array Keys = _Global.GetObjectKeys(Data);
        prizeList = new List<int>();
        // Entries are read by Global.ap plus the loop index, with the key array giving only the
        // count, so prize keys must be numbered from zero without gaps.
        for (var i = 0; i < Keys.length; i++) 
        {
            var theKey = Data[Global.ap + i];
            int UnitPrizeId = Global.INT32(theKey);
            prizeList.Add(UnitPrizeId);            
        }

        // With hasEvent 0 only hasActivity is cleared, and title, token cost, rewards and
        // special-item fields keep their previous values.
        if (Global.INT32(data["hasEvent"].Value) == 0)
        {
            this.hasActivity = false;
        }
        else
        {
            this.hasActivity = true;
            this.title = string.Empty;
            this.description = fortress.Data.getArString("PremiumChance.EventDesc");
            this.needToken = Global.INT32(data["token"].Value);

            var _DataArray = data["icon"];
            Array _KeyArray = _Global.GetObjectKeys(_DataArray);
            GambleReward unitGambleReward = null;
            this.rewardsArr = new Array();
            for (int i = 0; i < _KeyArray.length; i++)
            {
                unitGambleReward = new GambleReward();
                // Icons whose parser returns false, such as an id of 0, are dropped, so rewardsArr
                // can be shorter than the icon list.
                if (unitGambleReward.parser(_DataArray[Global.ap + i]))
                {
                    this.rewardsArr.Push(unitGambleReward);
                }
            }

            // A special event is marked only when itemid and count are both present.
            if (null != data["itemid"] && null != data["count"])
            {
                this.isSpecialEvent = true;
                this.itemId_specEvent = Global.INT32(data["itemid"]);
                this.itemCount_specEvent = Global.INT32(data["count"]);
            }
            else
            {
                this.isSpecialEvent = false;
            }
            themeCategory = Global.INT32(data["holidayType"]);
            advancedStatus = Global.INT32(data["advancedStatus"]);
        }    
    }
}
