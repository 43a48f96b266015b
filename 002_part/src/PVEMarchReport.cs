/*
 * Shows the result popup after a PVE battle. Init wires the two counter-rotating light layers, the
 * small-digit score and the OK button, and reads the seed's gloryFlag once to pick one of two
 * fixed vertical layouts. OnPush takes the PVELevel and fills in the win or lose visuals, resource
 * amounts, XP and key status. It also fills either the period reward pair or the single chance
 * reward, depending on whether the level's chapter is a period chapter. Draw repeats that chapter
 * lookup every frame to choose the reward container, so the pushed level must stay set while the
 * popup is shown.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class PVEMarchReport : PopMenu, IEventHandler {
    public Label flagIcon;
    public Label flagBG;
    public Label Title;
    public ImageNumber ImageTitle;
    public Label paper;
    public RotateUI lightBGtoRight;
    public RotateUI lightBGtoLeft;
    public Label yellowBG;
    public Label flower_decration;
    public Label l_lineTop;
    public Label scoreBg;
    public Label scoreDesc;
    public PVEScore HighScore;
    public Label keyIcon;
    public Label keyDesc;

    public ComposedUIObj ResourseReward_con;
    public Label food;
    public Label ore;
    public Label wood;
    public Label tie;
    public Label gold;
    public Label xp;
    public Label RR_decorateBG;

    public ComposedUIObj ChanceReward_con;
    public Label CR_BG;
    public ItemPic CR_Icon;
    public Label CR_IconBG;
    public Label CR_KeyBG;
    public Label CR_title;
    public Label CR_Icon_describle;
    public Label CR_describle;

    public ComposedUIObj PeriodReward_con;
    public ItemPic PR_Icon_Left;
    public ItemPic PR_Icon_Right;
    public Label PR_Name_Left;
    public Label PR_Name_Right;
    public Label PR_Count_Left;
    public Label PR_Count_Right;
    public Button OkBtn;

    public Label gloryBg;
    public Label gloryName;
    public Label gloryValue;
    public Label gloryIcon;
    public Label gloryTimesTips;
    public ComposedUIObj glory_con;

    private MarchVO mvo;

    private int _CurMarchId;
    private int _CurRewardId;
    private int _CurRewardCount;
    private PVELevel _CurLevelItem;
    private float targetrotation = 0.0f;
    /// <summary>
    /// Read from the game seed in Init; it chooses the layout, whether OnPush fills the glory texts
    /// and whether Draw shows glory_con.
    /// </summary>
    private bool gloryFlag = false;
    //runtime
    public override void Init() {
        base.Init();

        // Same speed with directions 1 and -1, so the two light layers turn against each other.
        lightBGtoRight.InitSpeed(32, 1);
        lightBGtoLeft.InitSpeed(32, -1);

        // Small image digits; the 21 here is the per-digit width that OnPush uses to centre the
        // score.
        HighScore.InitOffset(21, 26, PVEScore.Mode.imageNumSmall);
        HighScore.Init(PVEScore.Mode.imageNumSmall);
       
        OkBtn.OnClick = closeThis;

        HashObject seed = GameMain.instance().getSeed();

        // A missing key leaves the field false, so the non-glory layout is the default.
        if (seed["gloryFlag"] != null) gloryFlag = Global.ToBool(seed["gloryFlag"]);
        if (gloryFlag)
            SetGloryDisplay();
        else
            SetNonGloryDisplay();

        gloryName.txt = Data.getArString("Glory.TabTitle");
    }

    public override void OnPush(object param) {
        base.OnPush(param);
        // A param that is not a PVELevel gives null, and the check below then ends OnPush before
        // the reward setup.
        _CurLevelItem = param as PVELevel;
        if(gloryFlag) {
            string extraGlory = null;

            // An extraGlory of "0" shows only the base glory. Otherwise the bonus is appended in a
            // colored rich-text span with a localized suffix, so glory "10" and extra "5" show
            // "10", then "+5" and the suffix.
            if(_CurLevelItem.extraGlory == "0")
                extraGlory = _CurLevelItem.glory;
            else
                extraGlory = _CurLevelItem.glory + "<color=#038900>+" + _CurLevelItem.extraGlory + Data.getArString("Glory.BuffEffect") + "</color>";
            gloryValue.txt = extraGlory;
            // Battles left that still earn glory: a limit of 5 with 3 used gives 2, shown through
            // the BattleLMT3 format. Zero or less shows the BattleLMT4 text instead.
            int times = _CurLevelItem.gloryLimit - _CurLevelItem.gloryTimes;
            if(times > 0)
                gloryTimesTips.txt = "<color=#000000>" + string.Format(Data.getArString("Glory.BattleLMT3"), times + string.Empty) + "</color>";
            else
                gloryTimesTips.txt = "<color=#a20703>" + Data.getArString("Glory.BattleLMT4") + "</color>";
        }

        if(_CurLevelItem == null)
            return;
        
        int CampaignType = _CurLevelItem.CampaignType;
        // The map and chapter are looked up by id within the campaign type. The chapter's
        // isPeriodPVE flag sets XP visibility here and picks the reward section further down.
        PVEMap map = PVEManager.instance().GetMapByID(_CurLevelItem.curMapID,CampaignType);
        PVEChapter chapter = PVEManager.instance().GetPveChapter(map.curChapterId,CampaignType);
        if(chapter.isPeriodPVE)
            xp.SetVisible(true);
        else
            xp.SetVisible(false);

        ResourseReward_con.Init();

        // Boss levels show the key background, so both description labels narrow to make room for
        // it; other levels use the full 324 width for both.
        if(_CurLevelItem.type == "boss") {
            CR_KeyBG.SetVisible(true);
            CR_Icon_describle.rect.width = 300;
            CR_describle.rect.width = 270;
            keyDesc.SetVisible(true);
        } else {
            CR_KeyBG.SetVisible(false);
            CR_Icon_describle.rect.width = 324;
            CR_describle.rect.width = 324;
            keyDesc.SetVisible(false);
        }

        // In a non-period chapter these two are overwritten further down from index 0 of the prize
        // arrays.
        _CurRewardId = _CurLevelItem.PrizeResultId;
        _CurRewardCount = _CurLevelItem.PrizeCount;

        var itemKey = Datas.instance().itemlist()["i" + _CurRewardId];

        // Any nonzero key count shows the got-a-key text and icon; zero shows the no-key text.
        if(_CurLevelItem.gotKeyCount != 0) {
            keyDesc.txt = Data.getArString("Pve.YouGotAKey");
            keyIcon.SetVisible(true);
        } else {
            keyDesc.txt = Data.getArString("Pve.NoKey2");
            keyIcon.SetVisible(false);
        }

        lightBGtoRight.Begin();
        lightBGtoLeft.Begin();
        flagBG.SetVisible(true);
        if(_CurLevelItem.winABattle) {
            SoundMgr.instance().PlayEffect("Purchase5", false);
            ImageTitle.SetVisible(true);
            ImageTitle.Init("you  win");
            Title.SetVisible(false);

            lightBGtoRight.SetVisible(true);
            lightBGtoLeft.SetVisible(true);
            CR_Icon.SetVisible(true);
            HighScore.setValue((ulong)_CurLevelItem.ScoreDetail.st);//显示当前计算 分数  
            // Centres the score on x = 292 using 21 pixels per digit, so a 4-digit score starts at
            // 292 - 4 * 21 / 2 = 250.
            HighScore.rect.x = 292 - _CurLevelItem.ScoreDetail.st.ToString().Length * 21 / 2.0f;

            yellowBG.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/Pve_Orange");
            flagIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_victory");

            // The Res indexes run 0 gold, 1 food, 2 wood, 3 tie, 4 ore, and NumSimlify shortens
            // each amount for display.
            gold.txt = string.Empty + Global.NumSimlify(Global.INT64(_CurLevelItem.Res[0]));
            food.txt = string.Empty + Global.NumSimlify(Global.INT64(_CurLevelItem.Res[1]));
            wood.txt = string.Empty + Global.NumSimlify(Global.INT64(_CurLevelItem.Res[2]));
            tie.txt = string.Empty + Global.NumSimlify(Global.INT64(_CurLevelItem.Res[3]));
            ore.txt = string.Empty + Global.NumSimlify(Global.INT64(_CurLevelItem.Res[4]));
            scoreDesc.txt = Data.getArString("Pve.PveScore");
        } else {
            // A lost battle shows zero for every resource and a score of 0, hides the lights and
            // chance icon, and uses the brown and failure textures.
            SoundMgr.instance().PlayEffect("rare_drop", false);

            Title.SetVisible(false);

            ImageTitle.SetVisible(true);
            ImageTitle.Init("you  lose");

            lightBGtoRight.SetVisible(false);
            lightBGtoLeft.SetVisible(false);
            CR_Icon.SetVisible(false);

            yellowBG.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/Pve_Brown");
            flagIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/pve_failure");

            gold.txt = "0";
            food.txt = "0";
            wood.txt = "0";
            tie.txt = "0";
            ore.txt = "0";

            CR_Icon_describle.SetVisible(false);

            CR_describle.txt = Data.getArString("Pve.NoItemFound");

            HighScore.setValue(0);
            scoreDesc.txt = Data.getArString("Pve.NoScore");
        }

        // Set for both outcomes, but visible only in period chapters, as chosen above.
        xp.txt = string.Empty + _CurLevelItem.resultXp;

        CR_title.txt = Data.getArString("Pve.BattleReportRewards");
        // Index 0 holds the default reward and index 1 the key reward. The period layout shows
        // them left and right, and hides each side whose id is 0.
        var DefaultReward = _CurLevelItem.PrizeResultIdArray[0];
        var KeyReward = _CurLevelItem.PrizeResultIdArray[1];

        if(chapter.isPeriodPVE) {
            if(DefaultReward != 0) {
                PR_Icon_Left.SetVisible(true);
                PR_Name_Left.SetVisible(true);
                PR_Count_Left.SetVisible(true);
                PR_Icon_Left.SetId(DefaultReward);
                // The localized name key is "itemName.i" plus the id, so id 3001 reads
                // "itemName.i3001"; the count comes from the same index of PrizeResultCountArray.
                PR_Name_Left.txt = Data.getArString("itemName.i" + DefaultReward);
                PR_Count_Left.txt = "x" + _CurLevelItem.PrizeResultCountArray[0];
            } else {
                PR_Icon_Left.SetVisible(false);
                PR_Name_Left.SetVisible(false);
                PR_Count_Left.SetVisible(false);
            }

            if(KeyReward != 0) {
                PR_Icon_Right.SetVisible(true);
                PR_Name_Right.SetVisible(true);
                PR_Count_Right.SetVisible(true);

                PR_Icon_Right.SetId(KeyReward);
                PR_Name_Right.txt = Data.getArString("itemName.i" + KeyReward);
                PR_Count_Right.txt = "x" + _CurLevelItem.PrizeResultCountArray[1];
            } else {
                PR_Icon_Right.SetVisible(false);
                PR_Name_Right.SetVisible(false);
                PR_Count_Right.SetVisible(false);
            }
        } else {
            CR_title.txt = Data.getArString("Pve.BattleReportRewards");
            _CurRewardId = _CurLevelItem.PrizeResultIdArray[0];
            _CurRewardCount = _CurLevelItem.PrizeResultCountArray[0];
            // These base values, 242 and 210, match the CR_describle y set by SetGloryDisplay and
            // SetNonGloryDisplay.
            CR_describle.rect.y = gloryFlag ? 242 : 210;
            if(_CurRewardId != 0) {
                CR_Icon.SetVisible(true);
                CR_Icon_describle.SetVisible(true);
                CR_Icon.SetId(_CurRewardId);
                CR_Icon_describle.txt = Data.getArString("itemName.i" + _CurRewardId) + " x " + _CurRewardCount;
                CR_describle.txt = Data.getArString("itemDesc.i" + _CurRewardId);
                // If the name wraps past about 40 pixels, which is two lines, the description
                // moves down 26. The shift adds to the base y, which is restored above on each
                // push.
                if(CR_Icon_describle.mystyle.CalcHeight(new GUIContent(CR_Icon_describle.txt), CR_Icon_describle.rect.width) > 40)
                    CR_describle.rect.y = CR_describle.rect.y + 26;
            } else {
                CR_Icon.SetVisible(false);
                CR_Icon_describle.SetVisible(false);
                CR_describle.txt = Data.getArString("Pve.NoItemFound");
            }
        }
    }

    /// <summary>
    /// Bound to OkBtn in Init; it pops the current menu.
    /// </summary>
    public virtual void closeThis(object param) {
        MenuMgr.instance.PopMenu(string.Empty);
    }

    /// <summary>
    /// Glory layout, chosen once in Init. The reward containers start at 213.9 and the resource
    /// block at 316, lower than in the non-glory layout.
    /// </summary>
    public virtual void SetGloryDisplay() {
        PeriodReward_con.rect.y = 213.9f; //157 + 4 + 8 + 45;
        ChanceReward_con.rect.y = 213.9f; //157 + 4 + 8 + 45;
        ResourseReward_con.rect.y = 316;

        keyIcon.rect.y = 419;
        //#---------PeriodReward_condition
        PR_Name_Left.rect.y = 191;
        PR_Count_Left.rect.y = 219;
        PR_Icon_Left.rect.y = 198;
        //#---------PeriodReward_condition

        //#---------ChanceReward_condition
        CR_IconBG.rect.y = 193;
        CR_describle.rect.y = 242;
        CR_Icon_describle.rect.y = 205;
        CR_KeyBG.rect.y = 187;
        keyDesc.rect.y = 284;
        CR_Icon.rect.y = 201;
    }

    /// <summary>
    /// Layout without the glory row. The PeriodReward row positions equal the glory layout's, and
    /// only the containers and chance-reward parts move up.
    /// </summary>
    public virtual void SetNonGloryDisplay() {
        PeriodReward_con.rect.y = 102; //50 + 52;
        ChanceReward_con.rect.y = 184;//159 + 17 + 8;
        ResourseReward_con.rect.y = 200;

        keyIcon.rect.y = 348;
        //#---------PeriodReward_condition
        PR_Name_Left.rect.y = 191;
        PR_Count_Left.rect.y = 219;
        PR_Icon_Left.rect.y = 198;
        //#---------PeriodReward_condition

        //#---------ChanceReward_condition
        CR_IconBG.rect.y = 147.9f; //98 + 52 - 2;
        CR_describle.rect.y = 210;//158 + 52;
        CR_Icon_describle.rect.y = 151.98f;
        CR_KeyBG.rect.y = 144;
        keyDesc.rect.y = 260;
        CR_Icon.rect.y = 159;
    }

    /// <summary>
    /// Draws on a matrix scaled by m_scale in two GUI groups. The first holds the frame; the
    /// lights, flag, paper and titles are drawn between the groups, so they are not clipped to
    /// rect. The second group holds the score and rewards.
    /// </summary>
    public override int Draw() {
        if (!visible) return 0;

        // A disabled popup still paints on Repaint events but skips every other event type.
        if(disabled && Event.current.type != EventType.Repaint) return 0;

        DrawMask();

        Color old = GUI.color;
        var luaMatrix = GUI.matrix;
        Matrix4x4 pivote = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1));
        GUI.matrix = pivote * luaMatrix;

        GUI.BeginGroup(rect);
        this.DrawBackground();
        this.DrawTitle();
        DrawItem();
        frameLabel.Draw();
        btnClose.Draw();
        GUI.EndGroup();

        lightBGtoRight.Draw();
        lightBGtoLeft.Draw();

        flagBG.Draw();
        flagIcon.Draw();

        paper.Draw();
        Title.Draw();

        ImageTitle.Draw();

        GUI.BeginGroup(rect);
        scoreBg.Draw();
        scoreDesc.Draw();
        HighScore.Draw();
        RR_decorateBG.Draw();
        ResourseReward_con.AutoPositionDraw(false);

        // This lookup runs every frame and reads _CurLevelItem, so OnPush must have set it before
        // the first Draw.
        int CampaignType = _CurLevelItem.CampaignType;
        PVEMap map = PVEManager.instance().GetMapByID(_CurLevelItem.curMapID,CampaignType);
        PVEChapter chapter = PVEManager.instance().GetPveChapter(map.curChapterId,CampaignType);

        if (gloryFlag)
            glory_con.Draw();

        if(!chapter.isPeriodPVE)//ChanceReward
            ChanceReward_con.Draw();
        else
            PeriodReward_con.Draw();

        keyIcon.Draw();
        GUI.EndGroup();

        GUI.matrix = luaMatrix;
        return 0;
    }

    /// <summary>
    /// Only the two light layers animate, turning each frame once OnPush has called Begin on them.
    /// </summary>
    public override void Update() {

        lightBGtoRight.Update();
        lightBGtoLeft.Update();
    }

    /// <summary>
    /// Clears the score and title images, and asks the map menu, when one is found, to refresh its
    /// view later.
    /// </summary>
    public override void OnPopOver() {
        HighScore.Clear();
        PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
        if(menu != null)
            menu.refreshPVEMapViewLater();
        ImageTitle.Clear();
    }

    public override void DrawMask() {
        Color old = GUI.color;
        // Draws the mask in black at 0.64 alpha and then restores the previous GUI color.
        GUI.color = new Color(0, 0, 0, 0.64f);
        mask.Draw();
        GUI.color = old;
    }

    /// <summary>
    /// Item actions are ignored by this popup.
    /// </summary>
    public override void handleItemAction(string action, object param) {

    }
}
