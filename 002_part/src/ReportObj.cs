/*
 * Builds and draws the scrollable detail view of one march report. setData stores the header hash
 * and fills the gear comparison through GearReport. It then asks Message.viewMarchReport for the
 * report body, and the callback successFunc stores that body in g_data and runs initDisplayData.
 * initDisplayData empties scrollDisplay, adds the header and scene components, and then switches
 * on the march type. Each branch fills titles, loot, glory, scout, mining, alliance-war or castar
 * sections and appends them to the scroll view in display order. The render helpers read both
 * g_header and g_data, so they can only run after the callback. The title and location buttons are
 * reused from report to report, so each render path sets their visibility, text, handler and click
 * parameters again.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Hashtable = Boo.Lang.Hash;
using Array = UnityScript.Lang.Array;

/// <summary>
/// One report page hosted as a UIObject. Init must run once before setData, because it wires the
/// button handlers and caches the game seed. Draw shows nothing until the asynchronous body request
/// in setData has answered.
/// </summary>
[Serializable]
public class ReportObj : UIObject
{
    public Label labelTitle;
    public Label labelPic;
    public Label labelDescription;
    public Label labelExplanaton;
    public Button btmDetail;
    public Label castarInfo;
    public Button btnDetailArrow;
    public Label picFrame;
    public Label labelScoutReport;
    public Button titleLocationBtn;
    public Button titleLocationBtn1;
    public Button attackerLocationBtn;
    public Label titleConquer;
    public Label reportWin;
    public Label numGold;
    public Label numFood;
    public Label numWood;
    public Label numStone;
    public Label numSteel;
    public Label numPearl;
    public Label flag;
    public Label lightBG;
    public ImageNumber WoL;
    public Label picGold;
    public Label picFood;
    public Label picWood;
    public Label picStone;
    public Label picSteel;
    public Label picPearl;
    public Label dropItemDes;
    public Label dropItemName;
    public ItemPic dropItemPic;
    public Label dropItemBg;
    public Label allianceWarGain;
    public Label allianceWarGainBg;
    public Label picDivideLine1;
    public Label picDivideLine2;
    public Label gloryTitle;
    public Label gloryBg;
    public Label gloryIcon;
    public Label gloryScore;
    public Label gloryTimes;
    public Label bgLoot;
    public Label picItem1;
    public Label picItem2;
    public Label picItem3;
    public Label picItem4;
    public Label picItem5;
    public Label paperLine1;
    public Label paperLine2;
    public Label reportBG;
    /// <summary>
    /// Report body returned by viewMarchReport. It stays null until successFunc runs, and nearly
    /// every render helper indexes it directly.
    /// </summary>
    private HashObject g_data = null;
    /// <summary>
    /// Report header passed to setData. It supplies march type, side, coordinates, names, ids and
    /// tile data, and it is read before the body arrives.
    /// </summary>
    private HashObject g_header = null;
    private object arStrings;
    private HashObject seed;
    /// <summary>
    /// Header "marchtype" converted with INT32. It picks the initDisplayData branch, the loot
    /// layout, the scene overlay and several title variants.
    /// </summary>
    private int g_marchType = 0;
    /// <summary>
    /// Header "reportType" as an int. Values above 100 turn on the returned/changed variants, such
    /// as hidden defender counts, notes and the forced win picture. The 201–299 and 301–349 ranges
    /// each select a message key that has the value appended.
    /// </summary>
    private int g_marchStatus = 0;
    /// <summary>
    /// Gate for Draw. It is cleared in setData and set in successFunc, so a page waiting for its
    /// body draws nothing.
    /// </summary>
    private bool g_isDraw = false;
    /// <summary>
    /// Set by renderBattleReport when either side has fight data. It stays false when both fight
    /// tables are empty.
    /// </summary>
    private bool g_isDisplayDetail = false;
    private MapView g_mapObject = null;
    /// <summary>
    /// Whether the viewing side is shown as the winner. It must be set before setLootData, because
    /// changeColorAndFormat turns looted amounts red and negative when it is false.
    /// </summary>
    private bool mysideWin;
    /// <summary>
    /// Tile name for the scene picture, built for example as "attack_win_" plus the race number. It
    /// is reset to empty at the start of initDisplayData.
    /// </summary>
    private string texturePath = null;
    /// <summary>
    /// Attack strings filled by attackReport and then copied into labelTitle and labelDescription
    /// by the caller. g_attackScene is the report-type key, which is tested for "win" or "victory".
    /// </summary>
    private string g_attackResult = null;
    private string g_attackTitle = null;
    private string g_attackScene = null;
    private string g_attackDescription = null;
    /// <summary>
    /// Transport and reassign strings set by transportReport or reassignReport just before
    /// initDisplayData reads them.
    /// </summary>
    private string g_transportHeader = null;
    private string g_transportTitle = null;
    private string g_transportScene = null;
    /// <summary>
    /// Scout strings filled by scoutReport. g_scoutReport and g_scoutReportTitle are assigned only
    /// inside its score &gt; 0 branch.
    /// </summary>
    private string g_scoutHeader = null;
    private string g_scoutResult = null;
    private string g_scoutTitle = null;
    private string g_scoutConquer = null;
    private string g_scoutScene = null;
    private string g_scoutReport = null;
    private string g_scoutResource = null;
    private string g_scoutExplanation = null;
    private string g_scoutDescription = null;
    private string g_scoutReportTitle = null;
    /// <summary>
    /// Composed sections that the render paths append to scrollDisplay. Each one is added only when
    /// its branch needs it, so the set and order of sections differ by march type.
    /// </summary>
    public ComposedUIObj componentLoot = null;
    public ComposedUIObj componentScene = null;
    public ComposedUIObj componentItem = null;
    public ComposedUIObj componentReport = null;
    public ComposedUIObj componentDetail = null;
    public ComposedUIObj componentHeader = null;
    public ComposedUIObj componentDescript = null;
    public ComposedUIObj componentSeprator = null;
    public ComposedUIObj componentGlory = null;
    /// <summary>
    /// World boss score caption and value. They are filled by initWorldBossData and shown inside
    /// componentWorldBoss.
    /// </summary>
    public Label lbScoreTitle = null;
    public Label lbScore = null;
    public ComposedUIObj componentWorldBoss = null;
    public ComposedUIObj componentAlWarGain = null;
    /// <summary>
    /// Mining section. mineReport rebuilds its child list on each call and adds one cloned
    /// miningScrollItem row per reward entry.
    /// </summary>
    public ComposedUIObj componentMining = null;
    public Label miningScrollBG = null;
    public Label miningScrollFrame = null;
    public Label miningTitle = null;
    public Label miningCount = null;
    public Label miningCountLoot = null;
    public Label miningCountLost = null;
    public Label miningCountBg = null;
    /// <summary>
    /// Template row that mineReport clones with Object.Instantiate for each reward. The template
    /// itself is never added to the view.
    /// </summary>
    public MiningRewardItem miningScrollItem = null;
    [NonSerialized]
    public static string RESOURCES_PATH_SCENE = "Textures/UI/scenes/";
    /// <summary>
    /// Prefixes for the win and defeat scene pictures. An underscore and the race number are
    /// appended, so race 3 gives "attack_win_3" or "attack_defeat_3".
    /// </summary>
    [NonSerialized]
    private static string ATTACK_WIN = "attack_win";
    [NonSerialized]
    private static string ATTACK_DEFEAT = "attack_defeat";
    public Label desBack = null;
    public Label des = null;
    public Label seprator = null;
    public Label headerTitle = null;
    public Label headerDate = null;
    public Label headerNo = null;
    public Label reportAttacker = null;
    public Label attackerRace = null;
    public Label reportDefender = null;
    public Label defenderRace = null;
    public Label reportAttackerDes = null;
    public Label reportDefenderDes = null;
    public Label reprotAttackerFought = null;
    public Label reprotAttackerSurvive = null;
    public Label reprotDefenderFought = null;
    public Label reprotDefenderSurvive = null;
    /// <summary>
    /// Scroll container that holds every visible section. Draw, Update and AutoLayout all go
    /// through it.
    /// </summary>
    public ScrollView scrollDisplay = null;
    /// <summary>
    /// Scout sections. scoutReport hands each one a HashObject that wraps only its own keys, and
    /// setObjColor recolours all six of them.
    /// </summary>
    public ScoutReportObj scoutUnit = null;
    public ScoutReportObj scoutFrt = null;
    public ScoutReportObj scoutView = null;
    public ScoutReportObj scoutRes = null;
    public ScoutReportObj scoutTec = null;
    public ScoutReportObj scoutBuild = null;
    private object g_detailObject = null;

    /// <summary>
    /// Initialises the child controls and wires the button handlers. It also caches the seed, which
    /// renderImproveEagleEyes reads, so it must run before the first setData.
    /// </summary>
    public override void Init()
    {
        this.labelTitle.Init();
        // Switches the scene picture label to tile drawing. initDisplayData later sets its sprite
        // and tile name from texturePath.
        this.labelPic.useTile = true;
        this.labelPic.Init();
        this.labelDescription.Init();
        this.labelExplanaton.Init();
        this.btmDetail.Init();
        // The gear button opens the knight comparison through handleGear, and the arrow button
        // opens the detail menu through handleDetail.
        this.btmDetail.OnClick = new Action(this.handleGear);
        this.btmDetail.txt = fortress.Data.getArString("Gear.BattleReportCheckGeneral");
        this.btnDetailArrow.Init();
        this.btnDetailArrow.OnClick = new Action(this.handleDetail);
        this.labelScoutReport.Init();
        this.lightBG.txt = string.Empty;
        this.numGold.Init();
        this.numFood.Init();
        this.numWood.Init();
        this.numStone.Init();
        this.numSteel.Init();
        this.numPearl.Init();
        this.picGold.Init();
        this.picFood.Init();
        this.picWood.Init();
        this.picStone.Init();
        this.picSteel.Init();
        this.picPearl.Init();
        this.picDivideLine1.Init();
        this.picDivideLine2.Init();
        this.bgLoot.Init();
        this.titleLocationBtn.Init();
        // All three location buttons start on locatePos, which reads "x" and "y" from clickParam.
        // initPveCampaignData may rebind titleLocationBtn to locatePve, and renderReportTitle and
        // renderTitleForReassign bind it back.
        this.titleLocationBtn.OnClick = new Action<object>(this.locatePos);
        this.titleLocationBtn1.Init();
        this.titleLocationBtn1.OnClick = new Action<object>(this.locatePos);
        this.attackerLocationBtn.Init();
        this.attackerLocationBtn.OnClick = new Action<object>(this.locatePos);
        this.titleConquer.Init();
        this.reportWin.Init();
        this.picItem1.Init();
        this.picItem2.Init();
        this.picItem3.Init();
        this.picItem4.Init();
        this.picItem5.Init();
        this.picFrame.Init();
        this.headerTitle.Init();
        this.headerDate.Init();
        this.headerNo.Init();
        this.reportAttacker.Init();
        this.reportDefender.Init();
        this.reportAttackerDes.Init();
        this.reportDefenderDes.Init();
        this.reprotAttackerFought.Init();
        this.reprotDefenderFought.Init();
        this.scrollDisplay.Init();
        this.btmDetail.image = TextureMgr.instance().LoadTexture("DressPrompt_icon", TexturePath.GEAR);
        this.btnDetailArrow.mystyle.normal.background = TextureMgr.instance().LoadTexture("button_flip_right_normal", TexturePath.BUTTON);
        // Seed cached once for the life of the page. renderImproveEagleEyes reads its "tech"
        // branch, while other helpers fetch the seed again when they need it.
        this.seed = GameMain.instance().getSeed();
        // Starts as a win so that loot amounts stay white until a render path marks the report as
        // lost.
        this.mysideWin = true;
        this.dropItemPic.Init();
        this.g_marchStatus = 0;
    }

    /// <summary>
    /// Click handler for PVE level links. It turns the stored level id into a chapter, checks PVE
    /// data and then opens the chapter map menu.
    /// </summary>
    private void locatePve(object clickParam)
    {
        Debug.Log("### clicked " + this.g_marchType);
        // March type 11 never navigates. For other types the click does anything only when
        // clickParam is a Hashtable with a non-null "lid".
        if (11 == this.g_marchType) return;

        if (!RuntimeServices.EqualityOperator(clickParam as System.Collections.Hashtable, null) && !RuntimeServices.EqualityOperator((clickParam as System.Collections.Hashtable)["lid"], null))
        {   // convert lid to pve level instance, then to campaign instance
            // Chapter comes from two integer divisions by 1000. For example, lid 5003007 gives
            // index 5003 and then chapter 5.
            long lid = fortress.Global.INT64((clickParam as System.Collections.Hashtable)["lid"]);
            int index = (int)(lid / 1000);
            int chapter = index / 1000;
            int campaignType = PVEManager.instance().GetCampaignTypeByMarch(this.g_marchType);
            PVEChapter pveChapter = PVEManager.instance().GetPveChapter(chapter, campaignType);
            // Continuation that opens the chapter map. It is only invoked through postHandler, or
            // through CheckPastPveData, after the data check.
            Boo.Lang.ICallable gotoNextAction = new CallableAction(args =>
            {
                MenuMgr.instance.PushMenu("PVEMapMenu", pveChapter, "trans_horiz");
            });
            // When no chapter is found the click does nothing, and the current menu stays open.
            if (!RuntimeServices.EqualityOperator(pveChapter, null))
            {
                // The report menu is popped before the asynchronous data check, so the map menu is
                // pushed onto whatever menu lies beneath it.
                MenuMgr.getInstance().PopMenu(string.Empty);
                Boo.Lang.ICallable postHandler = new CallableAction(args =>
                {
                    // A chapter whose history has not been synced loads its past data first and
                    // hands gotoNextAction on as the callback. An already synced chapter opens at
                    // once.
                    if (!pveChapter.hasSyncHistory)
                        pveChapter.CheckPastPveData(pveChapter.Id, campaignType, gotoNextAction);
                    else
                        gotoNextAction.Call(new object[0]);
                });
                PVEManager.instance().CheckPveData(postHandler);
            }
        }
    }

    /// <summary>
    /// Pops the report menu and centres the world map on the clicked coordinates. clickParam must
    /// be a Hashtable with "x" and "y", which the title and battle render methods set.
    /// </summary>
    private void locatePos(object clickParam)
    {
        MenuMgr.getInstance().PopMenu(string.Empty);
        GameMain.instance().gotoMap(fortress.Global.INT32((clickParam as System.Collections.Hashtable)["x"]), fortress.Global.INT32((clickParam as System.Collections.Hashtable)["y"]));
    }

    /// <summary>
    /// True only when GearReport holds both knights and both have valid ids. setData uses it to
    /// decide whether the gear button is shown.
    /// </summary>
    private bool canShowKnight()
    {
        Knight self = GearReport.Instance().Self;
        Knight enmey = GearReport.Instance().Enemy;
        return !RuntimeServices.EqualityOperator(self , null) &&
                !RuntimeServices.EqualityOperator(enmey, null) &&
                enmey.IsIDValid() &&
                self.IsIDValid();
    }

    /// <summary>
    /// Loads both knights from "boxContent". The header's own side goes to ParseSelf and the other
    /// side, 1 − side, goes to ParseEnemy: side 1 gives enemy side 0, and side 0 gives enemy side
    /// 1. Nothing happens if the hash, "boxContent" or "side" is null.
    /// </summary>
    private void Parse(HashObject hash)
    {
        if (!RuntimeServices.EqualityOperator(hash, null) && 
            !RuntimeServices.EqualityOperator(hash["boxContent"], null) &&
            !RuntimeServices.EqualityOperator(hash["side"], null))
        {
            GearReport.Instance().ParseSelf(hash["boxContent"] ,fortress.Global.INT32(hash["side"]));
            GearReport.Instance().ParseEnemy(hash["boxContent"], 1 - fortress.Global.INT32(hash["side"]));
        }
    }

    /// <summary>
    /// Runs the same four checks as canShowKnight and returns silently if any fails. Otherwise it
    /// opens the gear comparison popup with the same data and header pair that handleDetail sends.
    /// </summary>
    private void handleGear()
    {
        Knight self = GearReport.Instance().Self;
        Knight enmey = GearReport.Instance().Enemy;
        if (RuntimeServices.EqualityOperator(self, null)) return;
        if (RuntimeServices.EqualityOperator(enmey, null)) return;
        if (!enmey.IsIDValid()) return;
        if (!self.IsIDValid()) return;
        Hashtable msgHash = new Hashtable
        {
            { "data", this.g_data },
            { "header", this.g_header }
        };
        MenuMgr.getInstance().PushMenu("GearReportPopMenu", msgHash, "");        
    }

    /// <summary>
    /// Opens the detailed report menu with the current body and header. The body is still null if
    /// the click comes before successFunc has run.
    /// </summary>
    private void handleDetail()
    {
        Hashtable msgHash = new Hashtable();
        msgHash.Add("data", this.g_data);
        msgHash.Add("header", this.g_header);
        MenuMgr.getInstance().PushMenu("SubEmailDetail", msgHash, "trans_pop");
    }

    /// <summary>
    /// Entry point for a new report. It resets the draw state, sets up the gear button and requests
    /// the body. The page content is built later in successFunc once the reply arrives.
    /// </summary>
    public virtual void setData(object param)
    {
        this.g_header = (param as HashObject);
        this.g_marchType = fortress.Global.INT32(this.g_header["marchtype"]);
        // When the header has no "reportType", INT32 gives 0.
        this.g_marchStatus = fortress.Global.INT32(this.g_header["reportType"]);
        // Clearing g_isDraw keeps Draw blank while the new body is being fetched.
        this.g_isDraw = false;
        this.g_isDisplayDetail = false;
        // Map view kept for the TileTypeNames lookup in renderReportTitle.
        this.g_mapObject = MapView.instance();
        this.scrollDisplay.MoveToTop();
        // Parse must come before the visibility check, because canShowKnight reads the knights
        // that Parse stores.
        Parse(this.g_header);
        this.btmDetail.SetVisible(ServiceLocator.GetGearSysController().IsOpenGearSys() && ServiceLocator.GetGearSysController().IsOpenReport() && this.canShowKnight());
        // The report section is made taller when the gear button is shown. initCastarValue also
        // branches on the same visibility when it places the castar line.
        if (this.btmDetail.visible == true) this.componentReport.rect.height = 180; else this.componentReport.rect.height = 150;
        int rid = fortress.Global.INT32(this.g_header["rid"]);
        int side = fortress.Global.INT32(this.g_header["side"]);
        // Requests the body by report id and side. The callback takes the first argument as a
        // HashObject and passes it to successFunc.
        Message.getInstance().viewMarchReport(rid, side, new CallableAction(args => this.successFunc(args[0] as HashObject)));
    }

    /// <summary>
    /// Applies one text colour to the title, header, battle-report labels and all six scout
    /// sections. The loot amounts keep the colours chosen by setLootData and changeColorAndFormat.
    /// </summary>
    public virtual void setObjColor(Color color)
    {
        this.labelTitle.mystyle.normal.textColor = color;
        this.labelDescription.mystyle.normal.textColor = color;
        this.labelExplanaton.mystyle.normal.textColor = color;
        this.labelScoutReport.mystyle.normal.textColor = color;
        this.headerTitle.mystyle.normal.textColor = color;
        this.headerDate.mystyle.normal.textColor = color;
        this.headerNo.mystyle.normal.textColor = color;
        this.reportAttacker.mystyle.normal.textColor = color;
        this.reportDefender.mystyle.normal.textColor = color;
        this.reportAttackerDes.mystyle.normal.textColor = color;
        this.reportDefenderDes.mystyle.normal.textColor = color;
        this.reprotAttackerFought.mystyle.normal.textColor = color;
        this.reprotDefenderFought.mystyle.normal.textColor = color;
        this.scoutUnit.setColor(color);
        this.scoutFrt.setColor(color);
        this.scoutView.setColor(color);
        this.scoutRes.setColor(color);
        this.scoutTec.setColor(color);
        this.scoutBuild.setColor(color);
    }
    
	/// <summary>
	/// Draws nothing and returns 0 until the body has arrived, or while the object is hidden.
	/// Otherwise all content is drawn through scrollDisplay.
	/// </summary>
	public override int Draw()
    {
        if (!this.g_isDraw || !base.visible)
        {
            return 0;
        }
        this.scrollDisplay.Draw();
        return 0;
    }

    /// <summary>
    /// Rebuilds the whole scroll content from g_header and g_data. The order of the addUIObject
    /// calls is the order in which sections are handed to scrollDisplay before AutoLayout.
    /// </summary>
    private void initDisplayData()
    {
        int sideRace = -1;
        this.texturePath = string.Empty;
        // The view is emptied first so that no section of an earlier report remains. The header
        // and scene sections always come first.
        this.scrollDisplay.clearUIObject();
        this.scrollDisplay.scrollAble = true;
        this.scrollDisplay.addUIObject(this.componentHeader);
        this.scrollDisplay.addUIObject(this.componentScene);
        // March types not listed in the switch get only the header and scene, plus the scene
        // picture handling below.
        switch (this.g_marchType)
        {
            case 1:
                {
                    // transportReport sets g_transportTitle and g_transportScene, so the title and
                    // texture lines below depend on it running first.
                    this.transportReport();
                    this.texturePath = this.g_transportScene;                    
                    setLootData(1);
                    this.scrollDisplay.addUIObject(componentLoot);
                    // A status above 100 appends the transport-cancelled note, after a separator.
                    if (g_marchStatus > 100)
                    {
                        des.txt = fortress.Data.getArString("ModalMessagesViewReports.TileStatusChanged_TransportCanceled");
                        this.scrollDisplay.addUIObject(this.componentSeprator);
                        this.scrollDisplay.addUIObject(this.componentDescript);
                    }
                    this.labelTitle.txt = this.g_transportTitle.ToUpper();
                    break;
                }
            case 5:
                {
                    this.reassignReport();
                    this.texturePath = this.g_transportScene;
                    setLootData(1);
                    this.scrollDisplay.addUIObject(componentLoot);
                    // initGloryValue adds nothing for march type 5 when the glory flag is on. When
                    // the flag is off it appends labelDescription and a divide line.
                    initGloryValue();
                    // The unit section is added only when "unts" exists and is not an empty
                    // string. In this case scoutUnit receives the whole body.
                    if (this.g_data["unts"] != null && !RuntimeServices.EqualityOperator(this.g_data["unts"], string.Empty))
                    {
                        scoutUnit.setData(g_data);
                        this.scrollDisplay.addUIObject(this.scoutUnit);
                    }
                    this.labelTitle.txt = this.g_transportTitle.ToUpper();
                    break;
                }
            case 3:
                {
                    // The divide line goes in before scoutReport so that it sits above the
                    // sections scoutReport appends.
                    if (this.g_marchStatus <= 100)
                        this.scrollDisplay.addUIObject(this.picDivideLine2);
                    // scoutReport fills the scout header, scene and report strings that the next
                    // lines copy, so it must run first.
                    scoutReport();
                    this.texturePath = this.g_scoutScene;
                    this.labelTitle.txt = this.g_scoutHeader.ToUpper();
                    this.labelScoutReport.txt = this.g_scoutReportTitle;
                    this.labelDescription.txt = this.g_scoutReport;
                    break;
                }
            case 10:
            case 17:
            case 11:
                {
                    // Types 10, 17 and 11 share the PVE path, which handles its own title link,
                    // loot and scene.
                    initPveCampaignData();
                    break;
                }
            case 16:
                {//世界BOSS
                    initWorldBossData();
                    break;
                }
            case 4:
            case 13:
            case 14:
                {
                    // Within these types, a body with "minerals" goes to mineReport and leaves the
                    // case. The glory, castar and alliance-war sections are then skipped.
                    if (this.g_data["minerals"] != null)
                    {
                        mineReport();
                        break;
                    }
                    // attackReport fills g_attackResult, g_attackDescription and g_attackScene,
                    // which the following lines read.
                    attackReport();
                    int winner = RuntimeServices.UnboxInt32(this.g_header["side"].Value);
                    int reportType = fortress.Global.INT32(this.g_data["reportType"]);
                    // The race key is built from the header side, so side 1 reads "s1Race". Race 2
                    // would then give "attack_win_2" or "attack_defeat_2".
                    sideRace = fortress.Global.INT32(this.g_header["s" + this.g_header["side"].Value + "Race"]);
                    // A status above 100 forces the win picture and mysideWin = true even when the
                    // scene key has no "win" or "victory".
                    if (g_attackScene.Contains("win") || g_attackScene.Contains("victory") || g_marchStatus > 100)
                    {
                        texturePath = ATTACK_WIN + "_" + sideRace;
                        mysideWin = true;
                    }
                    else
                    {
                        mysideWin = false;
                        texturePath = ATTACK_DEFEAT + "_" + sideRace;
                    }

                    this.labelTitle.txt = g_attackResult.ToUpper();
                    this.labelDescription.txt = g_attackDescription;

                    // Loot, glory and the dropped item appear only for statuses up to 100. The
                    // loot section is also left out when "awar" is present, since the alliance-war
                    // section is shown instead.
                    if (this.g_marchStatus <= 100)
                    {
                        setLootData(4);
                        if (RuntimeServices.EqualityOperator(g_data["awar"], null)) scrollDisplay.addUIObject(componentLoot);
                        initGloryValue();
                        if (this.isDropItem())
                            this.scrollDisplay.addUIObject(this.componentDetail);
                    }

                    if (this.g_marchStatus > 100)
                        this.scrollDisplay.addUIObject(this.componentSeprator);

                    this.scrollDisplay.addUIObject(this.componentReport);

                    // Only the open ranges add a note. 101–199 gives the army-returned text,
                    // 201–299 gives a key with the status appended (205 gives
                    // "MineStatusChanged_205"), and 301–349 gives "Error_" plus the status. The
                    // values 100, 200 and 300, and anything from 350 up, add no note.
                    if (this.g_marchStatus > 100 && this.g_marchStatus < 200)
                    {
                        des.txt = string.Format(fortress.Data.getArString("ModalMessagesViewReports.TileStatusChanged_ArmyReturned"), this.g_header["xcoord"].Value, this.g_header["ycoord"].Value);
                        this.scrollDisplay.addUIObject(this.componentDescript);
                    }
                    else if (this.g_marchStatus > 200 && this.g_marchStatus < 300)
                    {
                        des.txt = string.Format(fortress.Data.getArString("ModalMessagesViewReports.MineStatusChanged_" + this.g_marchStatus), this.g_header["xcoord"].Value, this.g_header["ycoord"].Value);
                        this.scrollDisplay.addUIObject(this.componentDescript);
                    }
                    else if (this.g_marchStatus > 300 && this.g_marchStatus < 350)
                    {
                        des.txt = string.Format(fortress.Data.getArString("ModalMessagesViewReports.Error_" + this.g_marchStatus), this.g_header["xcoord"].Value, this.g_header["ycoord"].Value);
                        this.scrollDisplay.addUIObject(this.componentDescript);
                    }

                    if (!RuntimeServices.EqualityOperator(this.g_data["awar"], null))
                    {
                        allianceWarReport();
                        this.scrollDisplay.addUIObject(this.componentAlWarGain);
                    }
                    HashObject seed = GameMain.instance().getSeed();
                    // The castar line is considered only when the seed's castar switch is on.
                    // initCastarValue also requires march type 4.
                    if (fortress.Global.ToBool(seed["castar"]["castarSwitch"]))
                    {
                        initCastarValue();
                    }
                    break;
                }
            case 8:
                {
                    // March type 8 decides win or loss from the scene key alone, with no status
                    // override, and it always adds the loot section.
                    attackReport();
                    sideRace = fortress.Global.INT32(this.g_header["s" + this.g_header["side"].Value + "Race"]);
                    if (g_attackScene.Contains("win") || g_attackScene.Contains("victory"))
                    {
                        texturePath = ATTACK_WIN + "_" + sideRace;
                        mysideWin = true;
                    }
                    else
                    {
                        texturePath = ATTACK_DEFEAT + "_" + sideRace;
                        mysideWin = false;
                    }
                    setLootData(8);
                    this.scrollDisplay.addUIObject(this.componentLoot);

                    initGloryValue();
                    if (this.isDropItem())
                        this.scrollDisplay.addUIObject(this.componentDetail);
                    this.scrollDisplay.addUIObject(this.componentReport);
                    this.labelTitle.txt = g_attackResult.ToUpper();
                    this.labelDescription.txt = g_attackDescription;
                    break;
                }
        }

        // The scene tile changes only when a branch set texturePath. Otherwise labelPic keeps its
        // current tile.
        if (!string.IsNullOrEmpty(this.texturePath))
        {
            this.labelPic.tile.spt = TextureMgr.instance().ReportSpt();
            this.labelPic.tile.name = this.texturePath;
        }
        // renderScene runs after the switch so that it sees this report's mysideWin. AutoLayout
        // runs last so that it covers every section added above.
        renderScene(mysideWin);
        this.scrollDisplay.AutoLayout();
    }

    /// <summary>
    /// Builds the world boss page. It is always drawn as a win, so setLootData(10) shows plain
    /// white amounts. The score comes from the body's "might" value.
    /// </summary>
    private void initWorldBossData()
    {
        attackReport();
        int sideRace = fortress.Global.INT32(this.g_header["s" + this.g_header["side"].Value + "Race"]);
        texturePath = ATTACK_WIN + "_" + sideRace;
        mysideWin = true;
        setLootData(10);

        if (this.g_marchType == (int)March.MarchType.PVECampaign || this.g_marchType == (int)March.MarchType.NewPVECampaign)
            this.scrollDisplay.addUIObject(this.componentLoot);

        this.lbScoreTitle.txt = fortress.Data.getArString("Common.Score");
        this.scrollDisplay.addUIObject(this.componentWorldBoss);
        if (this.isDropItem())
            this.scrollDisplay.addUIObject(this.componentDetail);
        this.scrollDisplay.addUIObject(this.componentReport);
        this.labelTitle.txt = g_attackResult.ToUpper();
        this.labelDescription.txt = g_attackDescription;
        // The score is the raw INT64 value turned into text, without NumSimlify shortening.
        this.lbScore.txt = fortress.Global.INT64(g_data["might"]) + "";

        // Must run last, because it overwrites the defender counts and header title that
        // attackReport and renderBattleReport wrote.
        ReRenderComponentForWorldBoss();
    }

    /// <summary>
    /// Masks the defender figures with "???". It re-measures the fought text to put the survive
    /// label 30 px after it, uses the world boss header title at a fixed width of 300, and hides
    /// the title location button.
    /// </summary>
    private void ReRenderComponentForWorldBoss()
    {
        this.reprotDefenderFought.txt = fortress.Data.getArString("Common.Fought") + ":" + "???";
        this.reprotDefenderSurvive.txt = " / " + "???";
        Vector2 attd = this.reprotDefenderFought.mystyle.CalcSize(new GUIContent(this.reprotDefenderFought.txt));
        this.reprotDefenderSurvive.rect.x = this.reprotDefenderFought.rect.x + attd.x + 30f;
        this.headerTitle.txt = fortress.Data.getArString("WorldBoss.BattleReportTitle");
        this.headerTitle.rect.width = 300;
        this.titleLocationBtn.SetVisible(false);
        this.reportDefenderDes.txt = fortress.Data.getArString("WorldBoss.PageTitle");
    }

    /// <summary>
    /// PVE and alliance-boss report. It first runs attackReport for the common title and battle
    /// sections, then turns the title location button into a level link when the body has "lid".
    /// </summary>
    private void initPveCampaignData()
    {
        this.attackReport();
        // Without "lid", the button keeps the coordinate text and locatePos handler that
        // renderReportTitle gave it inside attackReport.
        if (!RuntimeServices.EqualityOperator(this.g_data["lid"], null))
        {
            if (this.g_marchType == (int)March.MarchType.PVECampaign || g_marchType==(int)March.MarchType.NewPVECampaign)
            {
                int campaignType = PVEManager.instance().GetCampaignTypeByMarch(this.g_marchType);
                string levelName = PVEManager.instance().GetLevelName(fortress.Global.INT64(this.g_data["lid"].Value), campaignType);
                // The level name is looked up from the lid and the campaign type of this march,
                // and shown in parentheses.
                this.titleLocationBtn.txt = "(" + levelName + ")";
            }
            else if (this.g_marchType == 11)
                this.titleLocationBtn.txt = "(" + fortress.Data.getArString("ModalTitle.AllianceBoss") + ")";
            
            // The button's handler is set to locatePve here; the report-title code sets it back
            // to locatePos for other reports.
            this.titleLocationBtn.OnClick = new Action<object>(this.locatePve);
            // The lid is stored as an INT64 under "lid", which is exactly the key locatePve reads
            // back.
            this.titleLocationBtn.clickParam = new Hashtable { 
                { "lid", fortress.Global.INT64(this.g_data["lid"].Value) }
            };
            // The header text becomes the "BattleAt" string, and the button is placed right after
            // its measured width. With the header at x 10 and a text width of 120, the button goes
            // to x 130.
            this.headerTitle.txt = fortress.Data.getArString("ModalMessagesViewReports.BattleAt");
            Vector2 textSize = this.headerTitle.mystyle.CalcSize(new GUIContent(this.headerTitle.txt));
            float titleWidth = textSize.x;
            textSize = this.titleLocationBtn.mystyle.CalcSize(new GUIContent(this.titleLocationBtn.txt));
            this.titleLocationBtn.rect.width = textSize.x;
            this.titleLocationBtn.rect.x = this.headerTitle.rect.x + titleWidth;
        }
        // Same picture rule as type 8: "win" or "victory" in the scene key picks the win tile and
        // sets mysideWin.
        int sideRace = fortress.Global.INT32(this.g_header["s" + this.g_header["side"].Value + "Race"]);
        if (g_attackScene.Contains("win") || g_attackScene.Contains("victory"))
        {
            texturePath = ATTACK_WIN + "_" + sideRace;
            mysideWin = true;
        }
        else
        {
            mysideWin = false;
            texturePath = ATTACK_DEFEAT + "_" + sideRace;
        }
        // setLootData receives the march type itself. Types 10 and 17 match its loot case, while
        // 11 matches nothing and leaves all six amounts at "0".
        setLootData(this.g_marchType);
        if (this.g_marchType == (int)March.MarchType.PVECampaign || g_marchType==(int)March.MarchType.NewPVECampaign)
            this.scrollDisplay.addUIObject(this.componentLoot);
        this.initGloryValue();
        if (this.isDropItem())
            this.scrollDisplay.addUIObject(this.componentDetail);
        this.scrollDisplay.addUIObject(this.componentReport);
        this.labelTitle.txt = g_attackResult.ToUpper();
        this.labelDescription.txt = g_attackDescription;
    }

    /// <summary>
    /// Adds one castar result line for march type 4 when the body has "castarResult". Other types,
    /// or a missing result, add nothing.
    /// </summary>
    private void initCastarValue()
    {
        int marchtype = 0;
        // The march type defaults to 0 when the header lacks it, so no line is added.
        if (this.g_header["marchtype"] != null) marchtype = fortress.Global.INT32(this.g_header["marchtype"]);
        if (this.g_data["castarResult"] != null)
        {
            int attId = fortress.Global.INT32(this.g_header["attackid"]);
            int defId = fortress.Global.INT32(this.g_header["defid"]);
            if (marchtype == 4)
            {
                int castar = 0;
                // The viewer is taken to be the attacking side when the header's attackid equals
                // the current player's id. In that case "attCastar" is read, and otherwise
                // "defCastar".
                if (attId == SELSARENPlayer.CurrentPlayer.Tvuid)
                {
                    castar = fortress.Global.INT32(this.g_data["castarResult"]["attCastar"]);
                }
                else
                {
                    castar = fortress.Global.INT32(this.g_data["castarResult"]["defCastar"]);
                }
                bool isCastarPro = fortress.Global.ToBool(g_data["castarResult"]["isCastarPro"]);
                string castarText = string.Empty;
                // When the value is not negative and not a pro result, the attacking viewer sees a
                // green "+n" and the other side a red "-n": castar 12 shows "-12" to the defender.
                // Otherwise the plain number is followed by the red Logic_3 text.
                if (castar >= 0 && !isCastarPro)
                {
                    if (attId == SELSARENPlayer.CurrentPlayer.Tvuid)
                    {
                        castarText = fortress.Data.getArString("Steal.Logic_4") + " <color=\"#01bf51\">+" + castar + "</color>";
                    }
                    else
                    {
                        castarText = fortress.Data.getArString("Steal.Logic_4") + " <color=\"#ff0000\">-" + castar + "</color>";
                    }
                }
                else
                {
                    castarText = fortress.Data.getArString("Steal.Logic_4") + " " + castar + " <color=\"#ff0000\">" + fortress.Data.getArString("Steal.Logic_3") + "</color>";
                }

                this.castarInfo.txt = castarText;
                // The line goes lower on the page (y 1441) when the gear button is shown and the
                // report section is taller, and to y 1389 otherwise.
                if (this.btmDetail.visible) this.castarInfo.rect.y = 1441;
                else this.castarInfo.rect.y = 1389;
                this.scrollDisplay.addUIObject(this.castarInfo);
            }
        }

    }

    /// <summary>
    /// Adds the glory section when the seed's glory flag is set. Otherwise it appends the
    /// description label and a divide line in its place.
    /// </summary>
    private void initGloryValue()
    {
        HashObject seed = GameMain.instance().getSeed();
        if (!RuntimeServices.EqualityOperator(seed["gloryFlag"], null) && RuntimeServices.ToBool(seed["gloryFlag"].Value))
        {
            int marchtype = 0;
            if (this.g_header["marchtype"] != null) marchtype = fortress.Global.INT32(this.g_header["marchtype"]);
            // March types 1, 2, 3 and 5 add nothing at all while the glory flag is on.
            switch (marchtype)
            {
                case 1:
                case 2:
                case 3:
                case 5:
                    {
                        break;
                    }
                default:
                    {
                        // The viewer's role comes from comparing attackid with the current
                        // player's id. A match uses the attacking figures, and anything else uses
                        // the defending ones.
                        int attId = fortress.Global.INT32(this.g_header["attackid"]);
                        int defId = fortress.Global.INT32(this.g_header["defid"]);
                        // Both values start as "0". This lets the later check omit the bonus
                        // suffix when no extra glory was reported.
                        string glory = "0";
                        string exGlory = "0";
                        string sentence = string.Empty;
                        if (this.g_data["gloryResult"] != null)
                        {
                            if (attId == SELSARENPlayer.CurrentPlayer.Tvuid)//是进攻方
                            {
                                // The shown base is total minus extra when "exGlory" exists. With
                                // glory 150 and exGlory 30 it shows "120" followed by the green
                                // "+30" suffix.
                                glory = this.g_data["gloryResult"]["glory"].Value + string.Empty;
                                if (!RuntimeServices.EqualityOperator(this.g_data["gloryResult"]["exGlory"], null))
                                {
                                    exGlory = this.g_data["gloryResult"]["exGlory"].Value + string.Empty;
                                    glory = fortress.Global.ToString(fortress.Global.INT32(glory) - fortress.Global.INT32(exGlory));
                                }
                                int times = fortress.Global.INT32(this.g_data["gloryResult"]["times"]);
                                int limit = fortress.Global.INT32(this.g_data["gloryResult"]["limit"]);
                                // Remaining attempts are limit − times, so limit 5 with 3 used
                                // gives 2. Zero still counts as having attempts, and only a
                                // negative value goes to the red message with red glory.
                                int lestTimes = limit - times;
                                if (lestTimes >= 0)//有每日抢夺部落文明的次数
                                {
                                    // A positive defid picks the texts that name the defender,
                                    // using "defnm". Otherwise the texts without a name are used.
                                    if (defId > 0)//攻击玩家
                                    {
                                        sentence = "<color=#000000>" + string.Format(fortress.Data.getArString("Glory.BattleLMT1"), lestTimes + string.Empty, this.g_header["defnm"].Value) + "</color>";
                                    }
                                    else
                                    {
                                        sentence = "<color=#000000>" + string.Format(fortress.Data.getArString("Glory.BattleLMT3"), lestTimes + string.Empty) + "</color>";
                                    }
                                    this.gloryTimes.txt = sentence;
                                }
                                else//没有抢夺部落文明的次数
                                {
                                    if (defId > 0)
                                    {
                                        sentence = "<color=#a20703>" + string.Format(fortress.Data.getArString("Glory.BattleLMT2"), this.g_header["defnm"].Value) + "</color>";
                                    }
                                    else
                                    {
                                        sentence = "<color=#a20703>" + fortress.Data.getArString("Glory.BattleLMT4") + "</color>";
                                    }
                                    glory = "<color=#E80000>" + glory + "</color>";
                                }
                            }
                            else
                            {
                                // The defending side uses "defenseGlory" and "defenseExGlory" with
                                // the same subtraction.
                                glory = this.g_data["gloryResult"]["defenseGlory"].Value + string.Empty;
                                if (!RuntimeServices.EqualityOperator(this.g_data["gloryResult"]["defenseExGlory"], null))
                                {
                                    exGlory = this.g_data["gloryResult"]["defenseExGlory"].Value + string.Empty;
                                    glory = fortress.Global.ToString(fortress.Global.INT32(glory) - fortress.Global.INT32(exGlory));
                                }
                                int defenseGlobyTotal = fortress.Global.INT32(this.g_data["gloryResult"]["defenseGloryTotal"]);
                                int defenseLimit = fortress.Global.INT32(this.g_data["gloryResult"]["defenseLimit"]);
                                // Below the limit, the sentence shows the total and the limit. At
                                // or above it, both the glory and the total turn red.
                                if (defenseGlobyTotal < defenseLimit)
                                {
                                    sentence = "<color=#000000>" + string.Format(fortress.Data.getArString("Glory.BattleLMT6"), defenseGlobyTotal, defenseLimit) + "</color>";
                                }
                                else
                                {
                                    glory = "<color=#E80000>" + glory + "</color>";
                                    sentence = "<color=#000000>" + string.Format(fortress.Data.getArString("Glory.BattleLMT7"), "<color=#E80000>" + defenseGlobyTotal + "</color>", defenseLimit) + "</color>";
                                }
                            }
                        }
                        else
                        {
                            // With no "gloryResult" at all, the LMT5 sentence is shown and the
                            // glory stays "0", coloured red.
                            sentence = "<color=#000000>" + fortress.Data.getArString("Glory.BattleLMT5") + "</color>";
                            glory = "<color=#E80000>" + glory + "</color>";
                        }
                        this.gloryTimes.txt = sentence;
                        this.gloryTitle.txt = fortress.Data.getArString("Glory.TabTitle");
                        // The comparison is on the string. An extra value that arrived as "0" also
                        // leaves out the green bonus suffix.
                        if (exGlory == "0") this.gloryScore.txt = glory;
                        else this.gloryScore.txt = glory + "<color=#038900>+" + exGlory + fortress.Data.getArString("Glory.BuffEffect") + "</color>";
                        this.scrollDisplay.addUIObject(this.componentGlory);
                        break;
                    }
            }
        }
        else
        {
            this.scrollDisplay.addUIObject(this.labelDescription);
            this.scrollDisplay.addUIObject(this.picDivideLine2);
        }
    }

    /// <summary>
    /// Decides whether the dropped-item section is shown, and fills its labels as a side effect.
    /// The older "loot" format is tried first and "dropItems" second.
    /// </summary>
    bool isDropItem()
    {
        if (this.g_data["loot"] != null)//	老版本
        {
            // The old format only counts when "loot" has exactly 6 or 10 keys. The item entry sits
            // at the last index, so 10 keys reads key ap + 9.
            Array items = _Global.GetObjectKeys(this.g_data["loot"]);
            if (items.length == 6 || items.length == 10)
            {
                HashObject maxIndexItem = this.g_data["loot"][fortress.Global.ap + (items.length - 1)];
                if (maxIndexItem != null)
                {
                    Array itemKeys = _Global.GetObjectKeys(maxIndexItem);
                    if (itemKeys.length > 0)
                    {
                        int itemid = 0;
                        // For a city target (non-zero defCityId) the item id is the entry's
                        // element 0. Otherwise the entry's first key is used as the id.
                        if (fortress.Global.INT32(this.g_header["defCityId"]) != 0)
                        {
                            // attack city
                            itemid = fortress.Global.INT32(maxIndexItem[fortress.Global.ap + 0]);
                        }
                        else
                        {
                            itemid = fortress.Global.INT32(itemKeys[0]);
                        }
                        // An item missing from the museum hides the section, except for march
                        // types 10 and 11, which still show it.
                        if (!ServiceLocator.GetMuseum().isItemExist(itemid))
                        {
                            if (g_marchType != 10 && g_marchType != 11) return false;
                        }
                        // init display
                        this.dropItemName.txt = fortress.Data.getArString("Common.ArtifactsGained") + " " + fortress.Data.getArString("itemName.i" + itemid);
                        this.dropItemPic.SetId(itemid);
                        return true;
                    }
                }
            }
        }
        if (this.g_data["dropItems"] != null)
        {	// new version
            // In the newer format GearReport parses the chest from the whole body. Only an item id
            // above 0 shows the name, the description and the picture.
            GearReport.Instance().ParseChest(this.g_data); 
            int itemid = GearReport.Instance().ItemId;
            
            if (itemid > 0)
            {
                // init display
                this.dropItemName.txt = fortress.Data.getArString("itemName.i" + itemid);
                this.dropItemDes.txt = fortress.Data.getArString("itemDesc.i" + itemid);
                this.dropItemPic.SetId(itemid);
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Callback for viewMarchReport. g_data must be stored before initDisplayData because every
    /// render helper reads it. After that, Draw is allowed to show the page.
    /// </summary>
    private void successFunc(HashObject result)
    {
        this.g_data = result;
        this.g_isDraw = true;
        this.initDisplayData();
    }

    /// <summary>
    /// Forwards per-frame updates to the scroll view, which owns all report sections.
    /// </summary>
    public override void Update()
    {
        this.scrollDisplay.Update();
    }

    /// <summary>
    /// Sets the transport title strings and scene name. The header line, with its coordinate link,
    /// is built by renderReportTitle.
    /// </summary>
    private void transportReport()
    {
        this.g_transportTitle = fortress.Data.getArString("ModalMessagesViewReports.TransportSuccessfull");
        this.g_transportHeader = fortress.Data.getArString("ModalMessagesViewReports.TransportTo");
        this.renderReportTitle(this.g_transportHeader);
        this.g_transportScene = "transport_scene";
    }

    /// <summary>
    /// Same as transportReport, except the header is built by renderTitleForReassign, which shows
    /// both cities as links.
    /// </summary>
    private void reassignReport()
    {
        this.g_transportTitle = fortress.Data.getArString("ModalMessagesViewReports.ReassignSuccessfull");
        this.g_transportHeader = fortress.Data.getArString("ModalMessagesViewReports.ReassignFrom");
        this.renderTitleForReassign(this.g_transportHeader);
        this.g_transportScene = "transport_scene";
    }

    /// <summary>
    /// Lays the header out as a chain: text, from-city button, "to" label, to-city button, each
    /// placed at the previous x plus its width. With the header at x 20 and width 100 the first
    /// button goes to 120, and a button width of 80 puts the label at 200.
    /// </summary>
    private void renderTitleForReassign(string subString)
    {
        this.titleLocationBtn.SetVisible(true);
        // The handler is bound again because initPveCampaignData may have switched this shared
        // button to locatePve for an earlier report.
        this.titleLocationBtn.OnClick = new Action<object>(this.locatePos);
        this.titleLocationBtn1.SetVisible(true);
        this.titleConquer.SetVisible(true);

        // City names get a leading space so they do not touch the text before them.
        string atkcitynm = " " + GameMain.instance().getCityNameById(fortress.Global.INT32(g_header["atkCityId"]));
        string defcitynm = " " + GameMain.instance().getCityNameById(fortress.Global.INT32(g_header["defCityId"]));
        string sentence = subString;
        Vector2 titleSize = this.headerTitle.mystyle.CalcSize(new GUIContent(sentence));
        this.headerTitle.txt = sentence;
        this.headerTitle.rect.width = titleSize.x;

        this.titleLocationBtn.txt = atkcitynm;
        // The first button jumps to the header's atkxcoord/atkycoord. The second, set below, jumps
        // to xcoord/ycoord.
        this.titleLocationBtn.clickParam = new Hashtable { 
						{ "x", this.g_header["atkxcoord"].Value },
						{ "y", this.g_header["atkycoord"].Value }
					};
        this.titleLocationBtn.rect.x = this.headerTitle.rect.x + this.headerTitle.rect.width;
        titleSize = this.titleLocationBtn.mystyle.CalcSize(new GUIContent(this.titleLocationBtn.txt));
        this.titleLocationBtn.rect.width = titleSize.x;

        this.titleConquer.txt = " " + fortress.Data.getArString("Common.To");
        this.titleConquer.rect.x = this.titleLocationBtn.rect.x + this.titleLocationBtn.rect.width;
        titleSize = this.titleConquer.mystyle.CalcSize(new GUIContent(this.titleConquer.txt));
        this.titleConquer.rect.width = titleSize.x;

        this.titleLocationBtn1.txt = defcitynm;
        this.titleLocationBtn1.clickParam = new Hashtable { 
						{ "x", this.g_header["xcoord"].Value },
						{ "y", this.g_header["ycoord"].Value }
					};
        this.titleLocationBtn1.rect.x = this.titleConquer.rect.x + this.titleConquer.rect.width;
        titleSize = this.titleLocationBtn1.mystyle.CalcSize(new GUIContent(this.titleLocationBtn1.txt));
        this.titleLocationBtn1.rect.width = titleSize.x;

        this.headerDate.txt = this.g_header["date"].Value + string.Empty;
        this.headerNo.txt = fortress.Data.getArString("ModalMessagesViewReports.ReportNo") + ": " + this.g_header["rid"].Value;
    }

    /// <summary>
    /// Fills the six loot amounts. Every label is first reset to "0" in white, so missing keys show
    /// zero and no red from a lost report carries over.
    /// </summary>
    private void setLootData(int _type)
    {
        this.numGold.txt = "0";
        this.numFood.txt = "0";
        this.numWood.txt = "0";
        this.numStone.txt = "0";
        this.numSteel.txt = "0";
        this.numPearl.txt = "0";

        this.numGold.mystyle.normal.textColor = Color.white;
        this.numFood.mystyle.normal.textColor = Color.white;
        this.numWood.mystyle.normal.textColor = Color.white;
        this.numStone.mystyle.normal.textColor = Color.white;
        this.numSteel.mystyle.normal.textColor = Color.white;
        this.numPearl.mystyle.normal.textColor = Color.white;

        switch (_type)
        {
            case 1:
                {
                    // Type 1 reads the flat keys gold, resource1–4 and resource7, shortened with
                    // NumSimlify and never coloured or negated.
                    if (this.g_data["gold"] != null) this.numGold.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["gold"]));
                    if (this.g_data["resource1"] != null) this.numFood.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["resource1"]));
                    if (this.g_data["resource2"] != null) this.numWood.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["resource2"]));
                    if (this.g_data["resource3"] != null) this.numStone.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["resource3"]));
                    if (this.g_data["resource4"] != null) this.numSteel.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["resource4"]));
                    if (this.g_data["resource7"] != null) this.numPearl.txt = fortress.Global.NumSimlify(fortress.Global.INT64(this.g_data["resource7"]));
                    break;
                }
            case 4:
            case 8:
            case 10://worldboss
            case 17:
                {
                    // Types 4, 8, 10 and 17 read the "loot" table by position key: 0 gold, 1 to 4
                    // the next four resources, 7 pearl. Positions 5 and 6 are not read, and any
                    // other type leaves all zeros.
                    if (this.g_data["loot"] != null)
                    {
                        HashObject loot = this.g_data["loot"];
                        if (loot[fortress.Global.ap + 0] != null)
                            changeColorAndFormat(this.numGold, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 0].Value));
                        if (loot[fortress.Global.ap + 1] != null)
                            changeColorAndFormat(this.numFood, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 1].Value));
                        if (loot[fortress.Global.ap + 2] != null)
                            changeColorAndFormat(this.numWood, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 2].Value));
                        if (loot[fortress.Global.ap + 3] != null)
                            changeColorAndFormat(this.numStone, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 3].Value));
                        if (loot[fortress.Global.ap + 4] != null)
                            changeColorAndFormat(this.numSteel, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 4].Value));
                        if (loot[fortress.Global.ap + 7] != null)
                            changeColorAndFormat(this.numPearl, RuntimeServices.UnboxInt64(loot[fortress.Global.ap + 7].Value));
                    }
                    
                    break;
                }
        }
    }

    /// <summary>
    /// On a lost report a positive amount turns red and gets a "-" prefix, so 1500 shows as "-"
    /// plus NumSimlify(1500). A zero amount, or any amount on a won report, is written as is and
    /// keeps the colour set by setLootData.
    /// </summary>
    private void changeColorAndFormat(Label label, long amount)
    {
        string sentence = string.Empty;
        if (!mysideWin && amount > 0)
        {
            label.mystyle.normal.textColor = Color.red;
            sentence += "-";
        }
        
        sentence += fortress.Global.NumSimlify(amount);
        label.txt = sentence;
    }
	
	/// <summary>
	/// Clears the win/lose number and removes the reward rows that mineReport added to the mining
	/// section.
	/// </summary>
	public override void Clear()
    {
        this.WoL.Clear();
        this.componentMining.clearUIObject();
    }
    
    #region scoutReport
	
    /// <summary>
    /// Builds the scout page. It sets the title and scene strings, adds a status note when one
    /// applies, and, when the body has a positive score, appends one section per scout key found.
    /// </summary>
    private void scoutReport()
    {
        int side = fortress.Global.INT32(this.g_header["side"]);

        // The title defaults to the anti-scouting text and is replaced with the scouting text when
        // the viewer is side 1.
        this.g_scoutTitle = fortress.Data.getArString("ModalMessagesViewReports.AntiScoutingAt") + " ";
        int reportType = fortress.Global.INT32(this.g_data["reportType"]);

        if (side == 1)
            this.g_scoutTitle = fortress.Data.getArString("ModalMessagesViewReports.ScoutingAt") + " ";

        if (side == 1)
        {
            // Side 1 uses the Scouter strings and the other side the Scoutee strings. Both choose
            // "scout_win_city" on success and "scout_lose_barbarian" otherwise.
            this.g_scoutHeader = (RuntimeServices.ToBool(this.g_data["success"].Value) == false) ? fortress.Data.getArString("ModalMessagesViewReports.ScouterFail") : fortress.Data.getArString("ModalMessagesViewReports.ScouterSuccess");
            if (RuntimeServices.ToBool(this.g_data["success"].Value)) this.g_scoutScene = "scout_win_city";
            else
                this.g_scoutScene = "scout_lose_barbarian";
        }
        else
        {
            this.g_scoutHeader = (RuntimeServices.ToBool(this.g_data["success"].Value) == false) ? fortress.Data.getArString("ModalMessagesViewReports.ScouteeFail") : fortress.Data.getArString("ModalMessagesViewReports.ScouteeSuccess");
            if (RuntimeServices.ToBool(this.g_data["success"].Value)) this.g_scoutScene = "scout_win_city";
            else
                this.g_scoutScene = "scout_lose_barbarian";
        }

        this.renderReportTitle(this.g_scoutTitle);
        // Status 101–199, or body reportType 11 or 12, shows only the scout-failed note. All
        // detail sections are then skipped.
        if ((this.g_marchStatus > 100 && this.g_marchStatus < 200) || reportType == 11 || reportType == 12)
        {
            des.txt = fortress.Data.getArString("ModalMessagesViewReports.TileStatusChanged_ScoutFailed");
            this.scrollDisplay.addUIObject(this.componentSeprator);
            this.scrollDisplay.addUIObject(this.componentDescript);
        }
        else
        {
            // The 201–299 and 301–349 notes use the same key patterns as the attack case. Here the
            // detail sections may still follow them.
            if (this.g_marchStatus > 200 && this.g_marchStatus < 300)
            {
                des.txt = string.Format(fortress.Data.getArString("ModalMessagesViewReports.MineStatusChanged_" + this.g_marchStatus), this.g_header["xcoord"].Value, this.g_header["ycoord"].Value);
                this.scrollDisplay.addUIObject(this.componentSeprator);
                this.scrollDisplay.addUIObject(this.componentDescript);
            }
            else if (this.g_marchStatus > 300 && this.g_marchStatus < 350)
            {

                des.txt = string.Format(fortress.Data.getArString("ModalMessagesViewReports.Error_" + this.g_marchStatus), this.g_header["xcoord"].Value, this.g_header["ycoord"].Value);
                this.scrollDisplay.addUIObject(this.componentSeprator);
                this.scrollDisplay.addUIObject(this.componentDescript);
            }

            // Detail sections appear only when "score" is present and above 0. Each section is
            // then added only if its own key exists.
            if (RuntimeServices.EqualityOperator(this.g_data["score"], null) == false && fortress.Global.INT32(this.g_data["score"]) > 0)
            {
                this.g_scoutReportTitle = fortress.Data.getArString("ModalMessagesViewReports.ScoutingReport") + '\n';

                bool isInstantScout = false;
                // Any non-zero "instant" value counts as an instant scout, which suppresses the
                // research hint below.
                if (this.g_data["instant"] != null) isInstantScout = (fortress.Global.INT32(this.g_data["instant"]) == 0) ? false : true;

                this.scrollDisplay.addUIObject(this.labelScoutReport);

                // The description label is added only when a hint exists. initDisplayData copies
                // g_scoutReport into that label afterwards.
                string scoutInfor = this.renderImproveEagleEyes(isInstantScout);
                if (scoutInfor != string.Empty)
                {
                    this.g_scoutReport = scoutInfor + '\n';
                    this.scrollDisplay.addUIObject(this.labelDescription);
                }

                HashObject param = null;
                if (RuntimeServices.EqualityOperator(this.g_data["unts"], null) == false)
                {
                    // Each scout section receives a new HashObject wrapping only the key or keys
                    // it displays.
                    param = new HashObject(new Hashtable { 
					{ "unts", this.g_data["unts"] }});
                    this.scoutUnit.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutUnit);
                }

                if (RuntimeServices.EqualityOperator(this.g_data["frt"], null) == false)
                {
                    param = new HashObject(new Hashtable { 
					{ "frt", this.g_data["frt"] }});
                    this.scoutFrt.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutFrt);
                }

                // The view section is added when any of "pop", "gld" or "hap" exists. All three
                // keys are passed, and absent ones arrive as null.
                if (RuntimeServices.EqualityOperator(this.g_data["pop"], null) == false || 
					RuntimeServices.EqualityOperator(this.g_data["gld"], null) == false ||
					RuntimeServices.EqualityOperator(this.g_data["hap"], null) == false)
                {
                    param = new HashObject(new Hashtable { 
					{ "pop", this.g_data["pop"] },
					{ "gld", this.g_data["gld"]},
					{"hap",this.g_data["hap"] }});
                    this.scoutView.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutView);
                }

                if (RuntimeServices.EqualityOperator(this.g_data["blds"], null) == false)
                {
                    param = new HashObject(new Hashtable { 
					{ "blds", this.g_data["blds"] }});
                    this.scoutBuild.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutBuild);
                }

                if (RuntimeServices.EqualityOperator(this.g_data["rsc"], null) == false)
                {
                    int castar = 0;
                    int maxCastar = 0;
                    bool isCastarPro = false;
                    // Castar values default to 0, 0 and false when "castarResult" or a sub-key is
                    // missing. They are nested under "resources" together with the raw "rsc"
                    // table.
                    if (this.g_data["castarResult"] != null && this.g_data["castarResult"]["scoutCastar"] != null)
                        castar = fortress.Global.INT32(this.g_data["castarResult"]["scoutCastar"]);
                    if (this.g_data["castarResult"] != null && this.g_data["castarResult"]["scoutMaxCastar"] != null)
                        maxCastar = fortress.Global.INT32(this.g_data["castarResult"]["scoutMaxCastar"]);
                    if (this.g_data["castarResult"] != null && this.g_data["castarResult"]["isCastarPro"] != null)
                        isCastarPro = fortress.Global.ToBool(this.g_data["castarResult"]["isCastarPro"]);
                    param = new HashObject(new Hashtable { 
					           { "resources",new Hashtable{
                                    { "scoutCastar", castar },
                                    { "scoutMaxCastar", maxCastar },
                                    { "isCastarPro", isCastarPro},
                                    { "rsc",this.g_data["rsc"] }
                                }}
                            });

                    this.scoutRes.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutRes);
                }

                if (RuntimeServices.EqualityOperator(this.g_data["tch"], null) == false)
                {
                    param = new HashObject(new Hashtable { 
					{ "tch", this.g_data["tch"] }});
                    this.scoutTec.setData(param);
                    this.scrollDisplay.addUIObject(this.scoutTec);
                }
            }
        }
    }
	
    /// <summary>
    /// Returns the research hint when the seed's tech "tch6" is below 10, the score is positive and
    /// the scout was not instant. Level 9 on a normal scout gets the hint, while level 10 or an
    /// instant scout gets an empty string.
    /// </summary>
    private string renderImproveEagleEyes(bool isInstantScout)
    {
        if (fortress.Global.INT32(this.seed["tech"]["tch6"]) < 10 && fortress.Global.INT32(this.g_data["score"]) > 0 && isInstantScout != true)
        {
            return fortress.Data.getArString("ModalMessagesViewReports.HigherResearchLevelNeeded");
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds the standard header line: words joined by single spaces, then the coordinate button,
    /// then an optional suffix label, placed left to right. It always returns null, so callers use
    /// it only for its effects.
    /// </summary>
    private string renderReportTitle(string _subString)
    {
        Array arStrings = new Array();
        // An empty subtitle is skipped so the joined text does not start with a space.
        if (!string.IsNullOrEmpty(_subString))
            arStrings.push(_subString);

        // With a tile type other than 51, march types 13 and 14 add the alliance name when
        // present. Tile type 60 adds only the tile name, 53 adds nothing, and any other type adds
        // the tile name and level. Because the level part already starts with a space, the join
        // puts two spaces before it.
        if (this.g_header["tiletype"] != null && fortress.Global.INT32(this.g_header["tiletype"]) != 51)
        {	// Last Army is alliance warfare
            if (this.g_marchType == 13 || g_marchType == 14)
            {
                if (!RuntimeServices.EqualityOperator(this.g_data["awar"], null) && !RuntimeServices.EqualityOperator(this.g_data["awar"]["side0_acname"], null))
                    arStrings.push(this.g_data["awar"]["side0_acname"].Value);
            }
            else if (fortress.Global.INT32(this.g_header["tiletype"]) == 60)//资源点
                arStrings.push(this.g_mapObject.TileTypeNames[fortress.Global.INT32(this.g_header["tiletype"]) + string.Empty]);
            else if (fortress.Global.INT32(this.g_header["tiletype"]) != 53)
            {
                arStrings.push(this.g_mapObject.TileTypeNames[fortress.Global.INT32(this.g_header["tiletype"]) + string.Empty]);
                arStrings.push(" " + fortress.Data.getArString("Common.Lv") + this.g_header["tilelv"].Value);
            }
        }
        else if (this.g_header["defid"] != null && fortress.Global.INT32(this.g_header["defid"]) == 0)
        {
            arStrings.push(fortress.Data.getArString("Common.BarbarianCamp"));
            arStrings.push(" " + fortress.Data.getArString("Common.Lv") + this.g_header["tilelv"].Value);
        }

        // The second city button is hidden. The first shows " (x,y)" and is bound again to
        // locatePos in case a PVE report rebound it.
        this.titleLocationBtn1.SetVisible(false);
        this.titleLocationBtn.SetVisible(true);
        this.titleLocationBtn.OnClick = new Action<object>(this.locatePos);
        this.titleLocationBtn.txt = " (" + this.g_header["xcoord"].Value + string.Empty + "," + this.g_header["ycoord"].Value + string.Empty + ")";
        Vector2 titleSize = this.titleLocationBtn.mystyle.CalcSize(new GUIContent(this.titleLocationBtn.txt));
        this.titleLocationBtn.rect.width = titleSize.x;
        titleLocationBtn.clickParam = new Hashtable { 
						{ "x", this.g_header["xcoord"].Value },
						{ "y", this.g_header["ycoord"].Value }
					};

        this.titleConquer.SetVisible(false);
        // The suffix appears only when marchtype is present and not 1: 13 and 14 get the two siege
        // texts, and otherwise "Conquered" is shown when the body has conquered == 1. The suffix
        // width is fixed at 300.
        if (this.g_header["marchtype"] != null && fortress.Global.INT32(this.g_header["marchtype"]) != 1)
            if (fortress.Global.INT32(this.g_header["marchtype"]) == 13)
            {//盟战
                this.titleConquer.SetVisible(true);
                this.titleConquer.rect.width = 300f;
                this.titleConquer.txt = " - " + fortress.Data.getArString("Battlerecord.Alliancesiege");
            }
            else if (fortress.Global.INT32(this.g_header["marchtype"]) == 14)
            {//盟战
                this.titleConquer.SetVisible(true);
                this.titleConquer.rect.width = 300f;
                this.titleConquer.txt = " - " + fortress.Data.getArString("Battlerecord.siege");
            }
            else if (this.g_data["conquered"] != null && fortress.Global.INT32(this.g_data["conquered"]) == 1)
            {
                this.titleConquer.SetVisible(true);
                this.titleConquer.rect.width = 300f;
                this.titleConquer.txt = " - " + fortress.Data.getArString("Common.Conquered");
            }


        this.headerTitle.txt = arStrings.join(" ");
        titleSize = this.headerTitle.mystyle.CalcSize(new GUIContent(this.headerTitle.txt));
        this.headerTitle.rect.width = titleSize.x;

        // Positions chain from measured widths: the button starts at the header's right edge, and
        // the suffix at the button's right edge.
        this.titleLocationBtn.rect.x = this.headerTitle.rect.x + this.headerTitle.rect.width;
        this.titleConquer.rect.x = this.titleLocationBtn.rect.x + this.titleLocationBtn.rect.width;

        this.headerDate.txt = this.g_header["date"].Value + string.Empty;
        this.headerNo.txt = fortress.Data.getArString("ModalMessagesViewReports.ReportNo") + ": " + this.g_header["rid"].Value;
        return null;
    }
    #endregion
	
    #region allianceWarReport
	
    /// <summary>
    /// Shows the three alliance-war gains from "awar": p_point_dc, p_point_km and a_point, each
    /// NumFormat-ed as "label:value", with blank lines (CRLF pairs) between them.
    /// </summary>
    private void allianceWarReport()
    {
        string pointdc = fortress.Global.NumFormat(fortress.Global.INT32(g_data["awar"]["p_point_dc"]));
        string pointkm = fortress.Global.NumFormat(fortress.Global.INT32(g_data["awar"]["p_point_km"]));
        string apoint = fortress.Global.NumFormat(fortress.Global.INT32(g_data["awar"]["a_point"]));
        string valueAdd = "";
        valueAdd = string.Format("{0}:{1} \r\n\r\n{2}:{3}\r\n\r\n{4}:{5}",
                                     fortress.Data.getArString("Battlereport.honorfromcitywall"), pointdc,
                                     fortress.Data.getArString("Battlereport.honorfromkillmight"), pointkm,
                                     fortress.Data.getArString("Battlepop.alliancehonor"), apoint);

        this.allianceWarGain.txt = valueAdd;
        this.allianceWarGain.SetVisible(true);
        this.allianceWarGainBg.SetVisible(true);
    }
    #endregion
	
    #region mineReport

    private void mineReport()
    {
        // Passing the GainsFrom title keeps attackReport from choosing BattleAt or ReturnFrom for
        // mining reports.
        attackReport(fortress.Data.getArString("TileConquest.GainsFrom"));//add loot and attack title

        int winner = RuntimeServices.UnboxInt32(this.g_header["side"].Value);
        int reportType = fortress.Global.INT32(g_data["reportType"]);
        int sideRace = fortress.Global.INT32(this.g_header["s" + this.g_header["side"].Value + "Race"]);
        // Same picture rule as march type 4, including the forced win for statuses above 100.
        if (g_attackScene.Contains("win") || g_attackScene.Contains("victory") || g_marchStatus > 100)
        {
            texturePath = ATTACK_WIN + "_" + sideRace;
            mysideWin = true;
        }
        else
        {
            mysideWin = false;
            texturePath = ATTACK_DEFEAT + "_" + sideRace;
        }

        this.labelTitle.txt = g_attackResult.ToUpper();
        this.labelDescription.txt = g_attackDescription;

        // Defaults are the "no items" title, a section height of 145 and zero counts. The child
        // list is reset to the fixed label set, so rows from an earlier report are dropped.
        this.miningTitle.txt = string.Format("<color=#ffffffff>{0}</color>", fortress.Data.getArString("TileConquest.NoItemsFound"));
        this.componentMining.rect.height = 145;
        this.componentMining.clearUIObject();
        this.componentMining.component = new Label[] { miningScrollBG, miningScrollFrame, miningTitle, miningCountBg, miningCount, miningCountLost, miningCountLoot };
        this.miningCount.txt = string.Format(" {0} {1}", fortress.Data.getArString("TileConquest.Mined"), 0);
        this.miningCountLost.txt = string.Format(" {0} {1}", fortress.Data.getArString("TileConquest.Lost"), 0);
        this.miningCountLoot.txt = string.Format("{0} {1}", fortress.Data.getArString("TileConquest.Looted"), 0);

        HashObject minerals = this.g_data["minerals"];
        if (!RuntimeServices.EqualityOperator(minerals, null))
        {
            HashObject rewards = minerals["r"];
            if (!RuntimeServices.EqualityOperator(minerals["c"], null))
            {
                // Only the first key of "c" is used. Its entry in "cDetail", with the key coerced
                // to string, supplies mined, losted and looted.
                Array mineralKeys = _Global.GetObjectKeys(minerals["c"]);
                if (!RuntimeServices.EqualityOperator(mineralKeys, null) && mineralKeys.length > 0 && !RuntimeServices.EqualityOperator(minerals["cDetail"], null))
                {
                    HashObject cDetail = minerals["cDetail"];
                    object key = mineralKeys[0];
                    if (!(key is string))
                        key = RuntimeServices.Coerce(key, typeof(string));

                    HashObject detail = cDetail[(string)key];
                    long mined = fortress.Global.INT64(detail["mined"]);

                    this.miningCount.txt = this.miningCount.txt = string.Format(" {0} {1}", fortress.Data.getArString("TileConquest.Mined"), fortress.Global.NumSimlify(mined));
                    long losted = fortress.Global.INT64(detail["losted"]);
                    // Losses are shown red with a "-" only when above 0. Otherwise the zero
                    // default stays.
                    if (losted > 0)
                        this.miningCountLost.txt = string.Format(" {0} <color=#ff0000>-{1}</color>", fortress.Data.getArString("TileConquest.Lost"), fortress.Global.NumSimlify(losted));
                    this.miningCountLoot.txt = string.Format(" {0} {1}", fortress.Data.getArString("TileConquest.Looted"), fortress.Global.NumSimlify(fortress.Global.INT64(detail["looted"])));
                }
            }

            int i = 0;
            MiningRewardItem item;
            // Each entry in "r" becomes a cloned row. Because i is incremented first, the first
            // row sits at 40 + height, and odd rows get the alternate background. With row height
            // 50, two rows land at y 90 and 140 and the section grows to 140 + 50 + 40 = 230.
            foreach (DictionaryEntry rewardEntry in minerals["r"].Table)
            {
                item = (MiningRewardItem)UnityEngine.Object.Instantiate(this.miningScrollItem);
                item.SetRowData(rewardEntry);
                i++;
                item.UpdateBg(i % 2 == 1);
                item.rect.y = 40 + i * item.rect.height;
                this.componentMining.addUIObject(item);
                this.componentMining.rect.height = item.rect.y + item.rect.height + 40;
            }
            if (i > 0) this.miningTitle.txt = fortress.Data.getArString("TileConquest.ItemsFound");
        }
        // The frame is the section height minus 75 and the background is the frame minus 18. A
        // height of 230 gives 155 and 137, and the empty default of 145 gives 70 and 52.
        this.miningScrollFrame.rect.height = this.componentMining.rect.height - 75;
        this.miningScrollBG.rect.height = this.miningScrollFrame.rect.height - 18;
        this.scrollDisplay.addUIObject(this.componentMining);
    }
    #endregion
	
    #region attackReport
    /// <summary>
    /// Order matters: result text, header line, description, scene key, then the battle rows.
    /// Callers read the three stored strings only after this returns. An empty title becomes
    /// BattleAt, or ReturnFrom when the status is above 100.
    /// </summary>
    private void attackReport(string title)
    {
        this.g_attackResult = renderAttackResult();
        if (string.IsNullOrEmpty(title))
        {
            title = fortress.Data.getArString("ModalMessagesViewReports.BattleAt");
            if (this.g_marchStatus > 100)
                title = fortress.Data.getArString("ModalMessagesViewReports.ReturnFrom");
        }
        this.renderReportTitle(title);
        this.g_attackDescription = renderNoBreachResult();
        this.g_attackScene = renderAttackScenery();
        this.renderBattleReport();
    }

    /// <summary>
    /// Uses the default title rule by passing an empty string.
    /// </summary>
    private void attackReport()
    {
        this.attackReport(string.Empty);
    }

    /// <summary>
    /// The scene key is the report-type string, which callers test for "win" or "victory". For
    /// march type 8 each call rolls its own variant number, but the win/lose part of the key stays
    /// the same.
    /// </summary>
    private string renderAttackScenery()
    {
        return this.getAttackReportType();
    }

    private void renderBattleReport()
    {
        // March types 13 and 14 show vehicle tiles ("aVehicle" for 14, "pVehicle" otherwise) and
        // the alliance castle. Other types show the race icons from s1Race and s0Race.
        if (this.g_marchType == 13 || this.g_marchType == 14)
        {
            this.attackerRace.tile.spt = TextureMgr.instance().ItemSpt();
            this.attackerRace.useTile = true;
            this.attackerRace.TileName = "pVehicle";
            if (this.g_marchType == 14) this.attackerRace.TileName = "aVehicle";
            this.defenderRace.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/al_castle");
        }
        else
        {
            int attackerRace = fortress.Global.INT32(this.g_header["s1Race"]);
            int defenderRace = fortress.Global.INT32(this.g_header["s0Race"]);
            this.attackerRace.useTile = false;
            this.attackerRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", attackerRace);
            this.defenderRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", defenderRace);
        }

        Vector2 size;
        int i = 0;
        Array keys0 = _Global.GetObjectKeys(this.g_data["fght"][("s0")]);
        Array keys1 = _Global.GetObjectKeys(this.g_data["fght"][("s1")]);
        // When both fight tables are empty, g_isDisplayDetail stays false and the return leaves
        // all the battle labels below untouched.
        if (keys0.length != 0 || keys1.length != 0) this.g_isDisplayDetail = true;
        else return;
        this.reportAttacker.txt = fortress.Data.getArString("Common.Attackers") + string.Empty;
        Array parts = new Array();
        int[] kParts = new int[2];
        this.attackerLocationBtn.SetVisible(false);
        // A named s1 side shows "(name)". When coordinates exist and the march type is not 13, it
        // also gets " -" and a coordinate button; an unnamed side shows "(Enemy)".
        if (!RuntimeServices.EqualityOperator(this.g_header["atknm"], null) &&
            !RuntimeServices.EqualityOperator(this.g_header["atknm"].Value, string.Empty))
        {
            kParts[0] = 1;
            parts.push("(");
            parts.push(this.g_header["atknm"].Value);
            parts.push(")");
            if (!RuntimeServices.EqualityOperator(this.g_header["atkxcoord"].Value, null) && this.g_marchType != 13)
            {
                parts.push(" -");
                this.attackerLocationBtn.SetVisible(true);
                this.attackerLocationBtn.txt = " (" + this.g_header["atkxcoord"].Value + "," + this.g_header["atkycoord"].Value + ")";
                this.attackerLocationBtn.clickParam = new Hashtable { 
						{ "x", this.g_header["atkxcoord"].Value },
						{ "y", this.g_header["atkycoord"].Value }
					};
            }
        }
        else
        {
            kParts[0] = 0;
            parts.push("(");
            parts.push(fortress.Data.getArString("Common.Enemy"));
            parts.push(")");
        }

        this.reportAttackerDes.txt = parts.join(string.Empty);

        // Winner 1 or 2 adds the winner tag to the s1 row. Winner 0 puts it on the s0 row instead,
        // further below.
        if (fortress.Global.INT32(this.g_data["winner"]) == 1 || fortress.Global.INT32(this.g_data["winner"]) == 2)
        {
            this.reportWin.txt = " - " + fortress.Data.getArString("Common.Winner");
            kParts[1] = 1;
        }
        else
        {
            this.reportWin.txt = string.Empty;
            kParts[1] = 0;
        }

        size = this.reportAttackerDes.mystyle.CalcSize(new GUIContent(this.reportAttackerDes.txt));
        this.reportAttackerDes.rect.width = size.x;
        // The winner tag follows the coordinate button when that button is visible, and otherwise
        // follows the description text.
        if (this.attackerLocationBtn.isVisible())
        {
            this.attackerLocationBtn.rect.x = this.reportAttackerDes.rect.x + this.reportAttackerDes.rect.width;
            size = this.attackerLocationBtn.mystyle.CalcSize(new GUIContent(this.attackerLocationBtn.txt));
            this.attackerLocationBtn.rect.width = size.x;
            this.reportWin.rect.x = this.attackerLocationBtn.rect.x + this.attackerLocationBtn.rect.width;
        }
        else
            this.reportWin.rect.x = this.reportAttackerDes.rect.x + this.reportAttackerDes.rect.width;
        long total = 0;
        long survive = 0;
        Array ids = null;
        int j = 0;
        int dieCount;

        // Totals are summed over group → id entries: position "0" counts as fought and position
        // "1" as survived. s1 entries with 0 fought are skipped, so (100, 40) and (0, 5) give 100
        // and 40.
        for (i = 0; i < keys1.length; i++)
        {
            ids = _Global.GetObjectKeys(this.g_data["fght"]["s1"][RuntimeServices.UnboxString(keys1[i])]);
            for (j = 0; j < ids.length; j++)
            {
                dieCount = fortress.Global.INT32(this.g_data["fght"]["s1"][RuntimeServices.UnboxString(keys1[i])][RuntimeServices.UnboxString(ids[j])][fortress.Global.ap + "0"]);
                if (dieCount == 0)
                {
                    continue;
                }
                total += dieCount;
                dieCount = fortress.Global.INT32(this.g_data["fght"]["s1"][RuntimeServices.UnboxString(keys1[i])][RuntimeServices.UnboxString(ids[j])][fortress.Global.ap + "1"]);
                survive += dieCount;
            }
        }

        this.reprotAttackerFought.txt = fortress.Data.getArString("Common.Fought") + ":" + fortress.Global.NumSimlify(total);
        size = this.reprotAttackerFought.mystyle.CalcSize(new GUIContent(this.reprotAttackerFought.txt));
        this.reprotAttackerSurvive.rect.x = this.reprotAttackerFought.rect.x + size.x + 30f;
        this.reprotAttackerSurvive.txt = " / " + fortress.Global.NumSimlify(survive);

        this.reportDefender.txt = fortress.Data.getArString("Common.Defenders") + string.Empty;
        if (this.g_data["winner"] != null && fortress.Global.INT32(this.g_data["winner"]) == 0)
            this.reportDefenderDes.txt = this.g_header["defnm"].Value + " - " + fortress.Data.getArString("Common.Winner");
        else
            this.reportDefenderDes.txt = this.g_header["defnm"].Value + string.Empty;

        total = 0;
        survive = 0;
        // The s0 loop has no zero check, so every entry's survivors are counted.
        for (i = 0; i < keys0.length; i++)
        {
            ids = _Global.GetObjectKeys(this.g_data["fght"]["s0"][RuntimeServices.UnboxString(keys0[i])]);
            for (j = 0; j < ids.length; j++)
            {
                dieCount = fortress.Global.INT32(this.g_data["fght"]["s0"][RuntimeServices.UnboxString(keys0[i])][RuntimeServices.UnboxString(ids[j])][fortress.Global.ap + "0"]);
                total += dieCount;
                dieCount = fortress.Global.INT32(this.g_data["fght"]["s0"][RuntimeServices.UnboxString(keys0[i])][RuntimeServices.UnboxString(ids[j])][fortress.Global.ap + "1"]);
                survive += dieCount;
            }
        }

        // Above status 100 the defender figures are masked with "???". The survive label is still
        // placed 30 px after the measured fought text.
        if (this.g_marchStatus <= 100)
            this.reprotDefenderFought.txt = fortress.Data.getArString("Common.Fought") + ":" + fortress.Global.NumSimlify(total);
        else
            this.reprotDefenderFought.txt = fortress.Data.getArString("Common.Fought") + ":" + "???";
        size = this.reprotDefenderFought.mystyle.CalcSize(new GUIContent(this.reprotDefenderFought.txt));
        this.reprotDefenderSurvive.rect.x = this.reprotDefenderFought.rect.x + size.x + 30f;

        if (this.g_marchStatus <= 100)
            this.reprotDefenderSurvive.txt = " / " + fortress.Global.NumSimlify(survive);
        else
            this.reprotDefenderSurvive.txt = " / " + "???";
    }
    #endregion
	
    #region boss report
    /// <summary>
    /// Sets the banner over the scene picture. Mining reports hide it entirely, types 4, 10 and 17
    /// show win or lose, and 13 and 14 show the wall result.
    /// </summary>
    private void renderScene(bool isWin)
    {
        if (this.g_data["minerals"] != null)
        {
            this.flag.SetVisible(false);
            this.lightBG.SetVisible(false);
            this.WoL.SetVisible(false);
            this.picFrame.SetVisible(false);
            return;
        }
        this.picFrame.txt = string.Empty;
        switch (this.g_marchType)
        {
            case 4:
            case 10://worldboss
            case 17:
                {
                    this.flag.SetVisible(true);
                    this.WoL.SetVisible(true);
                    this.picFrame.SetVisible(true);

                    // A win shows "you win", the victory flag and the light background. A loss
                    // shows "you lose", the failure flag and no light.
                    if (isWin)
                    {
                        this.WoL.Init("you win");
                        this.flag.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_victory");
                        this.lightBG.SetVisible(true);
                    }
                    else
                    {
                        this.WoL.Init("you lose");
                        this.flag.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_failure");
                        this.lightBG.SetVisible(false);
                    }

                    break;
                }
            case 14:
            case 13:
                {
                    this.flag.SetVisible(true);
                    this.WoL.Init(string.Empty);
                    this.picFrame.SetVisible(true);
                    int defWallHP = 0;
                    int maxWallHP = 0;
                    if (!RuntimeServices.EqualityOperator(this.g_data["awar"], null))
                    {
                        // Wall values are read from "awar" wall_hp: position 1 as defWallHP and
                        // position 0 as maxWallHP. Without "awar" both stay 0.
                        defWallHP = fortress.Global.INT32(this.g_data["awar"]["wall_hp"][fortress.Global.ap + 1]);
                        maxWallHP = fortress.Global.INT32(this.g_data["awar"]["wall_hp"][fortress.Global.ap + 0]);
                    }
                    // "City destroyed" needs a positive maximum and a remaining value of 0: max
                    // 5000 with 0 left shows it, while max 0 with 0 left gives the battle-end text
                    // and hides the flag.
                    if (maxWallHP > defWallHP && defWallHP == 0)
                    {
                        this.picFrame.txt = fortress.Data.getArString("Battlereport.Citydestroyed");
                        this.picFrame.mystyle.alignment = TextAnchor.MiddleLeft;
                        this.picFrame.mystyle.padding.left = 295;
                        this.picFrame.mystyle.padding.top = 0;
                        this.flag.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_victory");
                        this.lightBG.SetVisible(true);
                    }
                    else
                    {
                        this.picFrame.txt = fortress.Data.getArString("Battlereport.battleend");
                        this.picFrame.mystyle.alignment = TextAnchor.MiddleCenter;
                        this.picFrame.mystyle.padding.left = 0;
                        this.picFrame.mystyle.padding.top = 0;

                        this.flag.SetVisible(false);
                        this.lightBG.SetVisible(false);
                    }
                    break;
                }
            default:
                {
                    this.flag.SetVisible(false);
                    this.lightBG.SetVisible(false);
                    this.WoL.SetVisible(false);
                    this.picFrame.SetVisible(false);
                    break;
                }
        }

        // Above status 100 all banner parts are hidden, whichever branch ran.
        if (this.g_marchStatus > 100)
        {
            this.flag.SetVisible(false);
            this.lightBG.SetVisible(false);
            this.WoL.SetVisible(false);
            this.picFrame.SetVisible(false);
        }
    }
    #endregion
    
    #region renderAttackResult
    /// <summary>
    /// Maps the report-type key to the headline text. The wilderness and barbarian keys share the
    /// same two texts, and an empty or unmatched key, or empty fight data, gives an empty string.
    /// </summary>
    private string renderAttackResult()
    {
        Array reports = new Array();
        Array keys0 = _Global.GetObjectKeys(this.g_data["fght"][("s0")]);
        Array keys1 = _Global.GetObjectKeys(this.g_data["fght"][("s1")]);
        if (keys0.length == 0 && keys1.length == 0) return reports.join(string.Empty);
        string rtype = this.getAttackReportType();
        if (rtype == "wilderness_win")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.WildBarbarianWin"));
        else if (rtype == "wilderness_lose")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.WildBarbarianLose"));
        else if (rtype == "barbarian_win")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.WildBarbarianWin"));
        else if (rtype == "barbarian_lose")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.WildBarbarianLose"));
        else if (rtype == "attack_win")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.EnemyWin"));
        else if (rtype == "defend_victory")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.ByEnemyWin"));
        else if (rtype == "defend_defeat")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.ByEnemyLose"));
        else if (rtype == "attack_defeat")
            reports.push(fortress.Data.getArString("ModalMessagesViewReportsAtkRslt.EnemyLose"));
        else if (rtype == "barbarianraid_win1" || rtype == "barbarianraid_win2")
            reports.push(fortress.Data.getArString("ModalMessagesViewReports.BarbariansWin"));
        else if (rtype == "barbarianraid_lose1" || rtype == "barbarianraid_lose2")
            reports.push(fortress.Data.getArString("ModalMessagesViewReports.BarbariansLose"));
        return reports.join(string.Empty);
    }

    /// <summary>
    /// Derives the report key from march type, tile type, defid, the viewer's side and the body's
    /// winner. Combinations not listed, such as winner 3, return an empty string.
    /// </summary>
    private string getAttackReportType()
    {
        string type = string.Empty;
        if (fortress.Global.INT32(this.g_header["marchtype"]) == 8)
        {
            // floor(Random.value × 2) turns random values below 1 into 0 or 1, so the variant is 1
            // or 2. Winner 0 picks the lose key.
            int variant = (int)(1 + Mathf.Floor(UnityEngine.Random.value * 2));
            if (fortress.Global.INT32(this.g_data["winner"]) == 0)
                type = "barbarianraid_lose" + variant;
            else
                type = "barbarianraid_win" + variant;
        }
        else if (fortress.Global.INT32(this.g_header["tiletype"]) != 51)
        {// Not at city
            // Away from tile type 51, side 1 wins with winner 1 or 2 and side 0 wins with winner
            // 0. The reverse pairs give the lose key.
            if (fortress.Global.INT32(this.g_data["winner"]) == 1 && fortress.Global.INT32(this.g_header["side"]) == 1 ||
                fortress.Global.INT32(this.g_data["winner"]) == 2 && fortress.Global.INT32(this.g_header["side"]) == 1
                )
                type = "wilderness_win";
            else if (fortress.Global.INT32(this.g_data["winner"]) == 0 && fortress.Global.INT32(this.g_header["side"]) == 0)
                type = "wilderness_win";
            else if (fortress.Global.INT32(this.g_header["side"]) == 1 && fortress.Global.INT32(this.g_data["winner"]) == 0 ||
                  fortress.Global.INT32(this.g_header["side"]) == 0 && fortress.Global.INT32(this.g_data["winner"]) == 1)
                type = "wilderness_lose";
        }
        else
        {
            // With defid 0 at tile type 51, only side 1 gets a key. Side 0 views return empty.
            if (fortress.Global.INT32(this.g_header["defid"]) == 0)
            {// Barbarian
                if (fortress.Global.INT32(this.g_data["winner"]) == 1 && fortress.Global.INT32(this.g_header["side"]) == 1 ||
                    fortress.Global.INT32(this.g_data["winner"]) == 2 && fortress.Global.INT32(this.g_header["side"]) == 1)
                    type = "barbarian_win";
                else if (fortress.Global.INT32(this.g_header["side"]) == 1 && fortress.Global.INT32(this.g_data["winner"]) == 0)
                    type = "barbarian_lose";
            }
            else
            {
                // Against a player, side 1 with winner 1 or 2 is attack_win and side 0 with winner
                // 0 is defend_victory. Side 0 with winner 1 or 2 is defend_defeat, and side 1 with
                // winner 0 is attack_defeat.
                if (fortress.Global.INT32(this.g_data["winner"]) == 1 && fortress.Global.INT32(this.g_header["side"]) == 1 ||
                    fortress.Global.INT32(this.g_data["winner"]) == 2 && fortress.Global.INT32(this.g_header["side"]) == 1)
                    type = "attack_win";
                else if (fortress.Global.INT32(this.g_data["winner"]) == 0 && fortress.Global.INT32(this.g_header["side"]) == 0)
                    type = "defend_victory";
                else
                {
                    if (fortress.Global.INT32(this.g_header["side"]) == 0 && (fortress.Global.INT32(this.g_data["winner"]) == 1 || fortress.Global.INT32(this.g_data["winner"]) == 2))
                        type = "defend_defeat";
                    else if (fortress.Global.INT32(this.g_header["side"]) == 1 && fortress.Global.INT32(this.g_data["winner"]) == 0)
                        type = "attack_defeat";
                }
            }
        }

        return type;
    }

    /// <summary>
    /// Builds the wall or wilderness sentence from winner, tile type and "wall". It returns empty
    /// when both fight tables are empty.
    /// </summary>
    private string renderNoBreachResult()
    {
        Array reports = new Array();
        
        Array keys0 = _Global.GetObjectKeys(this.g_data["fght"][("s0")]);
        Array keys1 = _Global.GetObjectKeys(this.g_data["fght"][("s1")]);
        if (keys0.length == 0 && keys1.length == 0)
        {
            return reports.join(string.Empty);
        }

        // Winner 1 with a "wall" value gives WallBreach at tile type 51 and SecuredWilderness
        // elsewhere.
        if (fortress.Global.INT32(this.g_data["winner"]) == 1 && !RuntimeServices.EqualityOperator(this.g_data["wall"], null))
            if (fortress.Global.INT32(this.g_header["tiletype"]) == 51)
                reports.push(fortress.Data.getArString("ModalMessagesViewReports.WallBreach") + " ");
            else
                reports.push(fortress.Data.getArString("ModalMessagesViewReports.SecuredWilderness") + " ");

        if (fortress.Global.INT32(this.g_data["winner"]) == 2)
            if (fortress.Global.INT32(this.g_header["tiletype"]) == 51)
                reports.push(fortress.Data.getArString("ModalMessagesViewReports.NoWallBreach") + " ");
            else
            {
                reports.push(fortress.Data.getArString("ModalMessagesViewReports.NoSecuredWilderness") + " ");
                if (!RuntimeServices.EqualityOperator(this.g_data["wall"], null))
                {
                    reports.push(this.g_data["wall"]);
                    reports.push(fortress.Data.getArString("ModalMessagesViewReports.WildernessPercSecured"));
                }
            }


        // A side 0 view at tile type 51 with winner 1 and a wall value of exactly 100 also appends
        // the PendingCancelled text.
        if (fortress.Global.INT32(this.g_data["winner"]) == 1 && fortress.Global.INT32(this.g_header["side"]) == 0 && fortress.Global.INT32(this.g_header["tiletype"]) == 51)
        {
            if (this.g_data["wall"] != null && fortress.Global.INT32(this.g_data["wall"]) == 100)
                reports.push(" " + fortress.Data.getArString("ModalMessagesViewReports.PendingCancelled"));
        }

        return reports.join(string.Empty);
    }
    #endregion

    /// <summary>
    /// Wraps an Action&lt;object[]&gt; as a Boo ICallable so that lambdas can be handed to
    /// Message.viewMarchReport and the PVE manager. Call passes the arguments straight through and
    /// always returns null.
    /// </summary>
    private sealed class CallableAction : Boo.Lang.ICallable
    {
        private readonly Action<object[]> action;

        public CallableAction(Action<object[]> action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            this.action(args);
            return null;
        }
    }
}
