/*
 * Builds and runs the detail page for one buff from a Hashtable. setData clears both views and
 * fills the page top to bottom: a summary of icon, description, clock and timer, then an event
 * buff group, a personal buff group and an alliance buff group. A description line follows, then
 * one clone of the item template for each entry in data["items"]. The first key present among
 * CombatBoost, GloryBuffBoost and troopSizeBoost chooses how the personal entries are built; with
 * none of them, the plain endTime fields are used. Update counts the summary timer down to
 * endTimer. resetSubmenuPage rebuilds the page from the stored type and id, and handleBack asks
 * the owning BuffMenu to pop it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress;

[System.Serializable]
public class BuffSubMenu : UIObject
{
    public Button btnBack;
    public Label icon;
    public Label description;
    public BuffSubMenuItem item;
    public Label clockIcon;//when it is buff, there is clockIcon.
    public Label timer;
    public BuffGroup buffGroup;

    /// <summary>
    /// Groups the summary labels so they scroll with the rest of the page as one block.
    /// </summary>
    public ComposedUIObj summaryCom;

    public Label description2;
    public Label line2;

    public ScrollView scrollView;
    public Label blankErea;

    /// <summary>
    /// The Hashtable from the last setData call, kept so resetSubmenuPage can look up the same buff
    /// again by its type and id.
    /// </summary>
    Hashtable data = null;
    bool updateTimer = false;
    /// <summary>
    /// The later of endTime and aliBuffTime, as a unix time, which Update counts down to.
    /// </summary>
    long endTimer = 0;

    bool _Combat = false;
    CombatBoostCalculator _CombatBoost = null;

    bool _Glory = false;
    GloryBoostCalculator _GloryBoost = null;

    TroopSizeCalculator _TroopSizeBoost = null;
    int buffType = 0;

    /// <summary>
    /// The personal buff entries collected by the branch that setData chooses; a fresh list is made
    /// on each call.
    /// </summary>
    List<BuffInfo> buffs = null;

    int buyItemId = 0;
    bool isClickBtn1 = false;

    public override void Init()
    {

        GameObject buffSubmenuItem = TextureMgr.instance().LoadPrefab("menu/BuffMenu/BuffSubmenuItem") as GameObject;
        item = buffSubmenuItem.GetComponent("BuffSubMenuItem") as BuffSubMenuItem;

        btnBack.Init();
        btnBack.OnClick = new System.Action(handleBack);

        icon.Init();
        description.Init();
        item.Init();

        scrollView.Init();

        description2.Init();
    }



    public virtual void setData(object _para)
    {
        // setData also runs on every refresh, so both views are emptied first; without this each
        // refresh would append a second copy of every row.
        summaryCom.clearUIObject();

        scrollView.clearUIObject();

        // If _para is not a Hashtable, data is null and the first index below throws.
        data = _para as Hashtable;
        Debug.Log(data);


        buffs = new List<BuffInfo>();

        //init endTimer.
        endTimer = (long)data["endTime"];
        // The direct (long) unboxing above needs endTime to be stored as a long. The comparison
        // keeps the later time: with endTime 1000 and aliBuffTime 1500, endTimer becomes 1500.
        if (Global.INT64(data["aliBuffTime"]) > Global.INT64(data["endTime"]))
            endTimer = (long)data["aliBuffTime"];

        if (endTimer > GameMain.unixtime())
        {
            updateTimer = true;
        }
        else
        {
            updateTimer = false;
        }

        // Type 6 loads a separate texture named by the buff id, for example buff_12 for id 12.
        // Every other type takes a tile named by data["icon"] from a sprite sheet.
        if (Global.INT32(data["type"]) == 6)
        {
            //是bufficon的贴图
            icon.useTile = false;
            icon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/buff_" + Global.INT32(data["id"])) as Texture2D;
        }
        else
        {
            //是buildingbretainer_master.unity3d里面的贴图
            icon.useTile = true;
            icon.tile.spt = TextureMgr.instance().ElseIconSpt();
            icon.tile.name = data["icon"] as string;
        }

        description.txt = data["des"] as string;
        // Only the presence of these keys matters. If both are set, the Combat branch wins and the
        // Glory data is ignored.
        _Combat = data["CombatBoost"] != null;
        _Glory = data["GloryBuffBoost"] != null;

        buffType = Global.INT32(data["type"]);

        //----------
        // Summary
        //----------
        summaryCom.component = new Label[4] { icon, description, timer, clockIcon };

        // The time is read once, so every expiry check below is measured against the same instant.
        long current = GameMain.unixtime();
        int eventAdd = 0;
        string percentStr = string.Empty;
        string timeStr = string.Empty;
        long boosttime = 0;
        long ibuffTime = 0;
        long aliBuffTime = 0;
        long eventBuffTime = 0;
        int eventBuffValue = 0;
        string eventIconImage = string.Empty;
        string alliIconImage = string.Empty;

        //----------
        // Buff various efficiently
        //----------
        if (_Combat)
        {
            // An as-cast: if the key holds another type, _CombatBoost is null and the next access
            // throws.
            _CombatBoost = data["CombatBoost"] as CombatBoostCalculator;

            // Only type 4 shows the extra combo description and its divider line.
            if (Global.INT32(data["type"]) == 4)
            {
                description2.txt = Data.getArString("BuffDescription.ComboDesc");
                description2.AutoHeight(5);
                description2.SetVisible(true);
                line2.SetVisible(true);
            }
            else
            {
                description2.SetVisible(false);
                line2.SetVisible(false);
            }

            // A positive AddBoost shows as a permanent entry using icon id 291 for attack or 311
            // for defense. If the buff id is neither kind, no entry is added.
            if (Global.INT32(_CombatBoost.AddBoost) > 0)
            {
                if (ItemIds.IsAttackBoost(Global.INT32(data["id"])))
                {
                    timeStr = Data.getArString("AllianceBuff.Permanent");
                    boosttime = 0;
                    percentStr = "+" + _CombatBoost.AddBoost.ToString() + "%";
                    buffs.Add(new BuffInfo(timeStr, percentStr, 291));
                }
                else if (ItemIds.IsDefenseBoost(Global.INT32(data["id"])))
                {
                    timeStr = Data.getArString("AllianceBuff.Permanent");
                    boosttime = 0;
                    percentStr = "+" + _CombatBoost.AddBoost.ToString() + "%";
                    buffs.Add(new BuffInfo(timeStr, percentStr, 311));
                }
            }

            // Each timed tier is added only while its expiry is in the future, as a countdown
            // entry (the constructor form that starts with true). The checks run in the order 20,
            // 100, 50, 200, and the list keeps that order. For example, Boost50 = current + 3600
            // adds a "+50%" entry that ends in one hour.
            if (_CombatBoost.Boost20 > current)
            {
                boosttime = _CombatBoost.Boost20;
                eventAdd = 20;
                timeStr = Global.timeFormatStr(_CombatBoost.Boost20 - current);
                percentStr = "+" + "20" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon20"])));
                updateTimer = true;
            }

            if (_CombatBoost.Boost100 > current)
            {
                boosttime = _CombatBoost.Boost100;
                eventAdd = 100;
                timeStr = Global.timeFormatStr(_CombatBoost.Boost100 - current);
                percentStr = "+" + "100" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon100"])));
                updateTimer = true;
            }

            if (_CombatBoost.Boost50 > current)
            {
                boosttime = _CombatBoost.Boost50;
                eventAdd = 50;
                timeStr = Global.timeFormatStr(_CombatBoost.Boost50 - current);
                percentStr = "+" + "50" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon50"])));
                updateTimer = true;
            }

            if (_CombatBoost.Boost200 > current)
            {
                boosttime = _CombatBoost.Boost200;
                eventAdd = 200;
                timeStr = Global.timeFormatStr(_CombatBoost.Boost200 - current);
                percentStr = "+" + "200" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon200"])));
                updateTimer = true;
            }

            // Permanent debuffs use the fixed-text constructor with the "Permanent" label and set
            // an explicit texture path instead of an icon lookup.
            if (_CombatBoost.attackDebuff > 0)
            {
                timeStr = Data.getArString("AllianceBuff.Permanent");
                boosttime = 0;
                percentStr = "+" + _CombatBoost.attackDebuff.ToString() + "%";
                BuffInfo newBdeBuffInfo = new BuffInfo(timeStr, percentStr, 292);
                newBdeBuffInfo.TexturePath = "Textures/UI/icon/i292";
                buffs.Add(newBdeBuffInfo);
                updateTimer = false;
            }

            if (_CombatBoost.defenseDebuff > 0)
            {
                timeStr = Data.getArString("AllianceBuff.Permanent");
                boosttime = 0;
                percentStr = "+" + _CombatBoost.defenseDebuff.ToString() + "%";
                BuffInfo newBdeBuffInfo = new BuffInfo(timeStr, percentStr, 312);
                newBdeBuffInfo.TexturePath = "Textures/UI/icon/i312";
                buffs.Add(newBdeBuffInfo);
                updateTimer = false;
            }

            // The defense and attack debuff tiers reuse the same icon50, icon100 and icon200 keys
            // as the boost tiers.
            if (_CombatBoost.DefDebuff50 > current)
            {
                boosttime = _CombatBoost.DefDebuff50;
                eventAdd = 50;
                timeStr = Global.timeFormatStr(_CombatBoost.DefDebuff50 - current);
                percentStr = "+" + "50" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon50"])));
                updateTimer = true;
            }

            if (_CombatBoost.DefDebuff100 > current)
            {
                boosttime = _CombatBoost.DefDebuff100;
                eventAdd = 100;
                timeStr = Global.timeFormatStr(_CombatBoost.DefDebuff100 - current);
                percentStr = "+" + "100" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon100"])));
                updateTimer = true;
            }

            if (_CombatBoost.DefDebuff200 > current)
            {
                boosttime = _CombatBoost.DefDebuff200;
                eventAdd = 200;
                timeStr = Global.timeFormatStr(_CombatBoost.DefDebuff200 - current);
                percentStr = "+" + "200" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon200"])));
                updateTimer = true;
            }

            if (_CombatBoost.AtkDebuff50 > current)
            {
                boosttime = _CombatBoost.AtkDebuff50;
                eventAdd = 50;
                timeStr = Global.timeFormatStr(_CombatBoost.AtkDebuff50 - current);
                percentStr = "+" + "50" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon50"])));
                updateTimer = true;
            }

            if (_CombatBoost.AtkDebuff100 > current)
            {
                boosttime = _CombatBoost.AtkDebuff100;
                eventAdd = 100;
                timeStr = Global.timeFormatStr(_CombatBoost.AtkDebuff100 - current);
                percentStr = "+" + "100" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon100"])));
                updateTimer = true;
            }

            if (_CombatBoost.AtkDebuff200 > current)
            {
                boosttime = _CombatBoost.AtkDebuff200;
                eventAdd = 200;
                timeStr = Global.timeFormatStr(_CombatBoost.AtkDebuff200 - current);
                percentStr = "+" + "200" + "%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, Global.INT32(data["icon200"])));
                updateTimer = true;
            }
            //Morale up
            if (_CombatBoost.moraleUpExpire > current)
            {
                boosttime = _CombatBoost.moraleUpExpire;
                eventAdd = 14;
                timeStr = Global.timeFormatStr(_CombatBoost.moraleUpExpire - current);
                percentStr = "+" + _CombatBoost.moraleUpPercent.ToString() + "%";
                BuffInfo boostBuff = new BuffInfo(true, boosttime, percentStr, eventAdd);
                boostBuff.TexturePath = "Textures/UI/icon/MoraleUpBuffBorder";
                buffs.Add(boostBuff);
                updateTimer = true;
            }
        }
        else if (_Glory)
        {
            // Glory tiers use the fixed ids 1511 and 1521. This branch hides the extra
            // description.
            _GloryBoost = data["GloryBuffBoost"] as GloryBoostCalculator;
            if (_GloryBoost.time_50 > current)
            {
                boosttime = _GloryBoost.time_50;
                timeStr = Global.timeFormatStr(_GloryBoost.time_50 - current);
                percentStr = "+50%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, 1511));
                updateTimer = true;
            }

            if (_GloryBoost.time_100 > current)
            {
                boosttime = _GloryBoost.time_100;
                timeStr = Global.timeFormatStr(_GloryBoost.time_100 - current);
                percentStr = "+100%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, 1521));
                updateTimer = true;
            }

            description2.SetVisible(false);
            line2.SetVisible(false);
        }
        else if (data["troopSizeBoost"] != null)
        {
            // Troop size tiers map 50, 100 and 200 percent to ids 2011, 2014 and 2017. Only tiers
            // that have not expired are added.
            _TroopSizeBoost = data["troopSizeBoost"] as TroopSizeCalculator;
            if (_TroopSizeBoost.time_50 > current)
            {
                boosttime = _TroopSizeBoost.time_50;
                timeStr = Global.timeFormatStr(_TroopSizeBoost.time_50 - current);
                percentStr = "+" + "50%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, 2011));
                updateTimer = true;
            }

            if (_TroopSizeBoost.time_100 > current)
            {
                boosttime = _TroopSizeBoost.time_100;
                timeStr = Global.timeFormatStr(_TroopSizeBoost.time_100 - current);
                percentStr = "+" + "100%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, 2014));
                updateTimer = true;
            }

            if (_TroopSizeBoost.time_200 > current)
            {
                boosttime = _TroopSizeBoost.time_200;
                timeStr = Global.timeFormatStr(_TroopSizeBoost.time_200 - current);
                percentStr = "+" + "200%";
                buffs.Add(new BuffInfo(true, boosttime, percentStr, 2017));
                updateTimer = true;
            }

            description2.SetVisible(false);
            line2.SetVisible(false);
        }
        else
        {
            // Plain buffs are read only while endTimer is still ahead. aliBuffTime is set only
            // here, so the alliance group further down can appear only on this path.
            if (endTimer - current > 0)
            {
                boosttime = (long)data["endTime"];
                // A direct unboxing, so ibuffTime must be stored as a long, while aliBuffTime goes
                // through Global.INT64.
                ibuffTime = (long)data["ibuffTime"];
                aliBuffTime = Global.INT64(data["aliBuffTime"]);
                eventAdd = 0;
                timeStr = Global.timeFormatStr(endTimer - current);

                // Types 0, 1 and 8 show no percent, and type 0 also sets its own icon image. Any
                // other type shows "+100%" for id 101 and "+25%" for all other ids.
                if (buffType == 1)
                {
                    percentStr = string.Empty;
                }
                else if (buffType == 0)
                {
                    percentStr = string.Empty;
                    eventIconImage = "buff_0_icon";
                }
                else if (buffType == 8)
                {
                    percentStr = string.Empty;
                }
                else
                {
                    if (Global.INT32(data["id"]) == 101) {
                        percentStr = "+" + "100" + "%";
                    }
                    else {
                        percentStr = "+" + "25" + "%";
                    }
                }

                // The personal entry is added only when ibuffTime is still ahead. An alliance-only
                // buff therefore fills the alliance group but not this one.
                if (ibuffTime > current)
                {
                    BuffInfo boostBuff = new BuffInfo(true, ibuffTime, percentStr, Global.INT32(data["id"]));
                    boostBuff.IconImage = eventIconImage;
                    buffs.Add(boostBuff);
                }
            }
            description2.SetVisible(false);
            line2.SetVisible(false);
        }
        // Read after every branch, so Glory entries join the personal list whichever source was
        // used.
        List<GloryBuffItem> gloryBuffList = data["GloryBoost"] as List<GloryBuffItem>;
        //非永久Glory buff
        if (gloryBuffList != null)
        {
            foreach (GloryBuffItem gloryBuffItem in gloryBuffList)
            {
                if (gloryBuffItem.endTime > current)
                {
                    percentStr = "+" + gloryBuffItem.boostPercent + "%";
                    BuffInfo newBuffInfo = null;
                    // If an entry ends further away than MaxGloryBuffShowTime, it shows the fixed
                    // "Temporary" label instead of a countdown.
                    if (gloryBuffItem.endTime - GameMainCS.unixtime() > GloryBuff.MaxGloryBuffShowTime)
                    {
                        timeStr = Data.getArString("AllianceBuff.Temporary");
                        newBuffInfo = new BuffInfo(timeStr, percentStr, gloryBuffItem.buffId);
                    }
                    else
                    {
                        newBuffInfo = new BuffInfo(true, gloryBuffItem.endTime, percentStr, gloryBuffItem.buffId);
                    }

                    // The icon comes from the menu's buff id, not from each entry's buffId, so
                    // every Glory row shows the same icon.
                    newBuffInfo.IconImage = GloryBuff.GetIconName(Global.INT32(data["id"]));
                    buffs.Add(newBuffInfo);
                }
                else if (gloryBuffItem.endTime == 0 && gloryBuffItem.isTemp == 1)
                {
                    timeStr = Data.getArString("AllianceBuff.Temporary");
                    percentStr = "+" + gloryBuffItem.boostPercent + "%";
                    BuffInfo newBuffInfo = new BuffInfo(timeStr, percentStr, gloryBuffItem.buffId);
                    newBuffInfo.IconImage = GloryBuff.GetIconName(Global.INT32(data["id"]));
                    buffs.Add(newBuffInfo);
                }
            }
        }
        // Added first so the summary stays at the top of the scroll view.
        scrollView.addUIObject(summaryCom);

        IList<BuffInfo> buffInfos = null;
        BuffGroup itemBuffGroup = null;

        //----------
        // Event buff
        //----------
        eventBuffTime = Global.INT64(data["eventBuffTime"]);
        eventBuffValue = Global.INT32(data["eventBuffValue"]);
        // The event group appears only while eventBuffTime is ahead. Its single entry always uses
        // id 1511 and the glory icon.
        if (eventBuffTime > current)
        {
            buffInfos = new List<BuffInfo>();

            percentStr = "+" + eventBuffValue + "%";
            BuffInfo boostBuff = new BuffInfo(true, eventBuffTime, percentStr, 1511);
            boostBuff.IconImage = "buff_icon_glory";
            buffInfos.Add(boostBuff);

            // Each group is a new clone of the buffGroup template, so the template itself never
            // goes into the view.
            itemBuffGroup = Instantiate(buffGroup) as BuffGroup;
            itemBuffGroup.Init();
            itemBuffGroup.SetTitle(Data.getArString("BuffOverview.EventBuff"));
            itemBuffGroup.SetData(buffInfos);
            scrollView.addUIObject(itemBuffGroup);
        }

        //----------
        // User personal buff
        //----------
        if (buffs != null && buffs.Count > 0)
        {
            // The personal group gets its own copy of the collected entries.
            itemBuffGroup = Instantiate(buffGroup) as BuffGroup;
            itemBuffGroup.Init();

            buffInfos = new List<BuffInfo>();
            foreach (BuffInfo buff in buffs)
            {
                buffInfos.Add(buff);
            }
            itemBuffGroup.SetData(buffInfos);
            itemBuffGroup.SetTitle(Data.getArString("BuffOverview.PersonalBuff"));
            scrollView.addUIObject(itemBuffGroup);
        }

        //----------
        // Alliance buff
        //----------
        if (aliBuffTime > current)
        {
            // The alliance entry uses id 565 with no percent text. Its start time comes from the
            // alliance protection start, so the group can show a period and not just an end.
            buffInfos = new List<BuffInfo>();

            BuffInfo boostBuff = new BuffInfo(true, aliBuffTime, string.Empty, 565);
            boostBuff.IconImage = "alliancebuff_t7";
            boostBuff.StartTime = AllianceExtInfo.ProtectionStartTime();
            buffInfos.Add(boostBuff);

            itemBuffGroup = Instantiate(buffGroup) as BuffGroup;
            itemBuffGroup.Init();
            itemBuffGroup.SetTitle(Data.getArString("Alliance.AllianceBuff"));
            itemBuffGroup.SetData(buffInfos);
            scrollView.addUIObject(itemBuffGroup);
        }

        // line2 and description2 are added whenever the field is set. The visibility chosen in the
        // branches above decides whether they show.
        if (description2 != null)
        {
            scrollView.addUIObject(line2);
            scrollView.addUIObject(description2);
        }

        // data["items"] must be present; a missing key leaves items null and the loop throws. The
        // same blankErea label goes between rows but not after the last one, so three items give
        // item, blank, item, blank, item.
        UnityScript.Lang.Array items = data["items"] as UnityScript.Lang.Array;
        BuffSubMenuItem subMenuItem = null;
        for (int i=0;i<items.length;i++)
        {
            subMenuItem = Instantiate(item) as BuffSubMenuItem;
            subMenuItem.setData(items[i] as BuffItem);
            scrollView.addUIObject(subMenuItem);

            if (i != items.length - 1)
                scrollView.addUIObject(blankErea);
        }

        // Layout runs after every row is added. The view then scrolls back to the top, so a
        // refresh does not keep the old scroll offset.
        scrollView.AutoLayout();
        scrollView.MoveToTop();
    }

    public override int Draw()
    {
        // The back button and the scroll view are drawn inside rect, so their own rects are
        // relative to this page's position.
        GUI.BeginGroup(rect);
        btnBack.Draw();
        scrollView.Draw();
        GUI.EndGroup();
        return 0;
    }

    /// <summary>
    /// Draws only the back button, inside the same group as Draw.
    /// </summary>
    public virtual void DrawBtnBack()
    {
        GUI.BeginGroup(rect);
        btnBack.Draw();
        GUI.EndGroup();
    }

    public override void Update()
    {
        // Runs every frame. Once endTimer has passed, the timer text is cleared and both the timer
        // and the clock are hidden.
        if (endTimer > GameMain.unixtime())
        {
            timer.txt = Global.timeFormatStr(endTimer - GameMain.unixtime());
            timer.SetVisible(true);
            clockIcon.SetVisible(true);
        }
        else
        {
            timer.txt = string.Empty;
            timer.SetVisible(false);
            clockIcon.SetVisible(false);
        }

        scrollView.Update();
    }


    public virtual void resetSubmenuPage()
    {
        // The direct (int) unboxing needs type and id stored as ints, unlike the Global.INT32
        // reads in setData. The fresh Hashtable goes through the full setData rebuild.
        object data = BuffAndAlert.instance().getSubMenuInfor((int)this.data["type"], (int)this.data["id"]);
        setData(data);
    }



    /// <summary>
    /// Assumes BuffMenu is registered under that name. popSubMenu(true) also refreshes the list
    /// below before this page's views are cleared.
    /// </summary>
    public virtual void handleBack()
    {
        (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).popSubMenu(true);
        OnPopOver();
    }



    /// <summary>
    /// Only clears the views; BuffMenu.OnPopOver calls this before it destroys the page object.
    /// </summary>
    public override void OnPopOver()
    {
        OnDestroy();
    }

    public override void OnDestroy()
    {
        // Empties the summary composite and the scroll view so the cloned groups and rows are
        // released from the view.
        summaryCom.clearUIObject();

        scrollView.clearUIObject();
    }
}
