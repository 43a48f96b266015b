/*
 * Renders one row of the scrolling generals list inside an immediate-mode GUI group, with
 * portrait, status flag, level, experience bar, gear stats and action buttons. SetRowData reads a
 * HashObject row keyed by knightId, knightName, knightLevel and isLock, looks up the matching
 * Knight and its status through singletons, fills the labels and wires the button callbacks. Draw
 * then paints whatever the last SetRowData left. Init must run first so the bar and portrait are
 * set up and the four stat icons can be faded. SetScrollPos turns portrait tile drawing on only
 * while the row lies wholly inside the visible list area.
 */
using fortress;
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class GeneralItem : ListItem
{
    public Label experience;
    public PercentBar percentBar;
    public Label flag;
    public Label attackIcon;
    public Label attackContent;
    public Label healthIcon;
    public Label healthContent;
    public Label levelIcon;
    public Label troopCntIcon;
    public Label tacticalCntIcon;
    public GeneralIcon genIcon;
    public SimpleLabel line;
    public Button dressBtn;
    public Button skillBtn;

    /// <summary>
    /// Alpha is enabled on the four stat icons so that SetRowData can dim them to 0.4 when a stat
    /// is zero or below.
    /// </summary>
    public override void Init()
    {
        this.percentBar.Init();
        this.genIcon.Init();
        this.attackIcon.alphaEnable = true;
        this.healthIcon.alphaEnable = true;
        this.troopCntIcon.alphaEnable = true;
        this.tacticalCntIcon.alphaEnable = true;
    }

    /// <summary>
    /// Children are drawn in this order inside the row's rect, so their rects are relative to the
    /// row's top-left corner and later ones paint over earlier ones. The return value is always 0.
    /// </summary>
    public override int Draw()
    {
        GUI.BeginGroup(this.rect);
        this.genIcon.Draw();
        this.flag.Draw();
        this.title.Draw();
        this.btnSelect.Draw();
        this.percentBar.Draw();
        this.experience.Draw();
        this.levelIcon.Draw();
        this.attackIcon.Draw();
        this.attackContent.Draw();
        this.healthIcon.Draw();
        this.healthContent.Draw();
        this.troopCntIcon.Draw();
        this.tacticalCntIcon.Draw();
        this.description.Draw();
        this.btnSelect.Draw();
        this.dressBtn.Draw();
        this.skillBtn.Draw();
        this.line.Draw();
        GUI.EndGroup();
        return 0;
    }

    public override void SetRowData(object data)
    {
        // knightId is read as a string for the General lookups and as an int for the gear lookup
        // and the button callbacks.
        HashObject rowData = data as HashObject;
        General instance = General.instance();
        int position = instance.getPosition(_Global.GetString(rowData["knightId"]));
        // knightId is captured by the dress and skill button callbacks, so each row's buttons open
        // that row's own general.
        int knightId = _Global.INT32((data as HashObject)["knightId"]);
        int knightNameId = _Global.INT32((data as HashObject)["knightName"]);
        Knight knightByID = GearManager.Instance().GearKnights.GetKnight(_Global.INT32(rowData["knightId"]));
        // The sprite sheet is set on every call; only the tile name and useTile change with the
        // status below.
        this.flag.tile.spt = TextureMgr.instance().ElseIconSpt();
        // Status 1 shows the post flag when the general holds a post, status 10 shows the marching
        // flag; any other status clears the flag.
        int generalStatus = General.instance().getGeneralStatus(knightByID.CityID, knightByID.KnightID);
        if (generalStatus == 1)
        {
            if (position > 0)
            {
                // Example: position 12 gives the tile name "position2-1". The tile is used only
                // when the position is above zero.
                this.flag.tile.name = "position" + (position - 10) + "-1";
                this.flag.useTile = true;
            }
            else
            {
                // Both the image and useTile are reset, so no flag from an earlier SetRowData call
                // on this item stays visible.
                this.flag.image = null;
                this.flag.useTile = false;
            }
        }
        else if (generalStatus == 10)
        {
            this.flag.tile.name = "knight_marching";
            this.flag.useTile = true;
        }
        else
        {
            this.flag.image = null;
            this.flag.useTile = false;
        }
        // Element 0 of the returned array is shown as the current experience and element 2 as the
        // target. Element 1 is not read here.
        UnityScript.Lang.Array numArray = General.instance().calcExpLvl(_Global.GetString(rowData["knightId"]));
        int cityOrder = GameMain.instance().getCurCityOrder();
        genIcon.InitKnightData(knightByID);
        this.title.txt = GeneralHelper.getKnightShowName(_Global.GetString(rowData["knightName"]), cityOrder);
        this.description.txt = rowData["knightLevel"].Value.ToString();
        this.experience.txt = numArray[0] + "/" + numArray[2];
        // The bar gets the same two values as the text above, unboxed to floats, so both show the
        // same progress.
        this.percentBar.Init(RuntimeServices.UnboxSingle(numArray[0]), RuntimeServices.UnboxSingle(numArray[2]));
        // Only rows whose isLock is present and equal to 0 get the green button, the gear buttons
        // and the stats. A missing isLock or any other value takes the grey branch.
        if ((rowData["isLock"] != null) && (_Global.INT32(rowData["isLock"]) == 0))
        {
            this.btnSelect.changeToNoEdgeGreen();
            this.btnSelect.txt = Data.getArString("Common.PlusExp_button");
            // The plus-experience button opens the boost menu with this knight's id passed under
            // the key "kid".
            this.btnSelect.OnClick = new Action<object>(delegate (object param)
            {
                Hashtable info = new Hashtable();
                info.Add("kid", rowData["knightId"].Value);
                MenuMgr.instance.PushMenu("GenExpBoostMenu", info, "trans_pop");
            });
            bool isOpenGear = ServiceLocator.GetGearSysController().IsOpenGearSys();
            this.dressBtn.SetVisible(isOpenGear);
            // Each of the four stats below follows one pattern: the icon stays visible and shows
            // at full alpha with its number when the value is positive, and at 0.4 alpha with no
            // number when it is zero or below. Attack and life use separate content labels, while
            // troop and tactical counts are written into the icon's own text.
            int knightAttack = GearManager.Instance().GetKnightAttack(knightByID, null);
            attackIcon.SetVisible(true);
            if (knightAttack > 0)
            {
                attackContent.SetVisible(true);
                attackIcon.alpha = 1;
                this.attackContent.txt = knightAttack.ToString();
            }
            else
            {
                this.attackIcon.alpha = 0.4f;
                attackContent.SetVisible(false);
            }
            int knightLife = GearManager.Instance().GetKnightLife(knightByID, null);
            healthIcon.SetVisible(true);
            if (knightLife > 0)
            {
                healthIcon.alpha = 1;
                healthContent.SetVisible(true);
                this.healthContent.txt = knightLife.ToString();
            }
            else
            {
                this.healthIcon.alpha = 0.4f;
                healthContent.SetVisible(false);
            }
            int knightTroop = GearManager.Instance().GetKnightTroop(knightByID);
            this.troopCntIcon.SetVisible(true);
            if (knightTroop > 0)
            {
                this.troopCntIcon.alpha = 1;
                this.troopCntIcon.txt = knightTroop.ToString();
            }
            else
            {
                // The text is emptied so that a number from an earlier call on this item does not
                // remain.
                this.troopCntIcon.txt = string.Empty;
                this.troopCntIcon.alpha = 0.4f;
            }
            int knightTactical = General.instance().GetTacticalCapacity(knightByID.KnightID);
            this.tacticalCntIcon.SetVisible(true);
            if (knightTactical > 0)
            {
                this.tacticalCntIcon.alpha = 1;
                this.tacticalCntIcon.txt = knightTactical.ToString();
            }
            else
            {
                this.tacticalCntIcon.txt = string.Empty;
                this.tacticalCntIcon.alpha = 0.4f;
            }
            this.dressBtn.txt = Data.getArString("Gear.EquipBtn");
            // A click asks the gear controller whether the gear system is unlocked. If it is, func
            // opens GearMenu for this knight; if not, actionFailed explains which conditions are
            // still unmet.
            this.dressBtn.OnClick = new Action<object>(delegate (object param)
            {
                GeneralsCallable func = new GeneralsCallable(delegate (object[] args)
                {
                    MenuMgr.getInstance().PushMenu("GearMenu", knightId, string.Empty);
                    return null;
                });
                GeneralsCallable actionFailed = new GeneralsCallable(delegate (object[] args)
                {
                    UnityScript.Lang.Array resultDatas = new UnityScript.Lang.Array();
                    // args[0] is cast to an Array of SystemCfgCondition. Only type 1 conditions
                    // count, and each one pushes its required value and then a localized building
                    // name built from its key; for example, key 5 looks up "buildingName.b5".
                    foreach (SystemCfgCondition condition in (UnityScript.Lang.Array)args[0])
                    {
                        int conType = _Global.INT32(condition.type);
                        if (conType == 1)
                        {
                            int conKey = _Global.INT32(condition.key);
                            int conVal = _Global.INT32(condition.val);
                            string bdName = Data.getArString("buildingName." + "b" + conKey);
                            resultDatas.Push(conVal);
                            resultDatas.Push(bdName);
                        }
                    }
                    // A mismatch is logged; with fewer than four entries no dialog is shown, since
                    // the Format call below reads indices 0 to 3.
                    if (resultDatas.Count != 4)
                    {
                        _Global.Log("Not match the Gear.BlacksmithUnlockDesc paramters!!!");
                        if (resultDatas.Count < 4)
                        {
                            return null;
                        }
                    }
                    // With exactly two type 1 conditions, the format arguments are value, name,
                    // value, name in that order. Any entries past the fourth are ignored after the
                    // log line.
                    string contentStr = string.Format(Data.getArString("Gear.BlacksmithUnlockDesc"), resultDatas[0], resultDatas[1], resultDatas[2], resultDatas[3]);
                    GearSysHelpUtils.PopupDefaultDialog(string.Empty, contentStr, false, true);
                    return null;
                });
                ServiceLocator.GetGearSysController().CheckIsGearSysUnlocked(func, actionFailed);
            });
            this.skillBtn.SetVisible(GeneralSkillManager.SysOpen);
            this.skillBtn.txt = Data.getArString("Gear.SkillBtn");
            this.skillBtn.OnClick = new Func<GameObject>(delegate ()
            {
                return MenuMgr.instance.PushNGUIMenuPane(NGUIMenuPaneName.NGUI_MENU_GENERAL_SKILL, knightId);
            });
        }
        else
        {
            // Locked rows turn the select button grey and hide every gear-related control. The
            // flag, title, level and experience set above still show.
            this.btnSelect.changeToNoEdgeGrey();
            this.dressBtn.SetVisible(false);
            this.skillBtn.SetVisible(false);
            this.healthIcon.SetVisible(false);
            this.healthContent.SetVisible(false);
            this.attackIcon.SetVisible(false);
            this.attackContent.SetVisible(false);
            this.troopCntIcon.SetVisible(false);
            this.tacticalCntIcon.SetVisible(false);
        }
    }

    /// <summary>
    /// Example: with rect.y 300, height 100 and listHeight 400, scroll pos 250 puts the row between
    /// 50 and 150, so the tile is drawn. At pos 350 its top is at -50, so tile drawing is turned
    /// off, because a partly visible row counts as outside.
    /// </summary>
    public override void SetScrollPos(int pos, int listHeight)
    {
        base.SetScrollPos(pos, listHeight);
        if (((this.rect.y - pos) >= 0) && (this.rect.y + this.rect.height - pos) <= listHeight)
        {
            this.genIcon.DrawTileByGraphics = true;
        }
        else
        {
            this.genIcon.DrawTileByGraphics = false;
        }
    }
}
