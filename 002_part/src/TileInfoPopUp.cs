/*
 * Shows a popup for one selected world-map tile. DisplayOldData takes the tile's slot data and
 * builds detailInfo through getDetailInfo and allianceInfoProcess. One of the layout methods
 * (myCity, sameAllianceCity, strangerCity, wild, bog, barbarian, mine) then sets which widgets
 * show and which handler each bottom button calls. The widgets sit on pages of the
 * NavigatorController nc: Awake pushes comUIObj1 as the root, the next button pushes comUIObj2
 * with the description or mining details, and the bookmark button pushes comUIObj3 with the
 * bookmark editor. FixedUpdate keeps the mine progress labels current, and most action handlers
 * call Dismiss before opening another menu.
 */
using System;

[System.Serializable]
public class TileInfoPopUp : ITileInfoPopUp
{
    /// <summary>
    /// Returns the popup's own rect, the outer group that Draw begins and whose position
    /// SetDrawPosition moves.
    /// </summary>
    public override UnityEngine.Rect GetPopUpRect()
    {
        return rect;
    }

    /// <summary>
    /// Returns the background label's rect, which is relative to the popup group, unlike
    /// GetPopUpRect.
    /// </summary>
    public override UnityEngine.Rect GetPopUpDrawRect()
    {
        return bgLabel.rect;
    }

    /// <summary>
    /// Moves only the origin; the width and height set in the scene stay, and Awake copies the
    /// height into comUIObj1 and comUIObj2.
    /// </summary>
    public override void SetDrawPosition(float x, float y)
    {
        rect.x = x;
        rect.y = y;
    }

    /// <summary>
    /// Always draws without forcing, so the guide check in Draw(bool) applies, and the result is
    /// always 0.
    /// </summary>
    public override int Draw()
    {
        Draw(false);
        return 0;
    }

    /// <summary>
    /// Clears both visibility flags so Draw returns early and IsDisplaying reports false. It then
    /// tells the listener, if one is set. Any active on-screen keyboard is turned off, and
    /// InputBox.OutInputBox_OnPop is called, so a bookmark name being typed does not leave the
    /// keyboard open after the popup closes.
    /// </summary>
    public override void Dismiss()
    {
        visible = false;
        mIsDisplaying = false;
        if (listener != null)
        {
            listener.onTileInfoPopUpDismiss();
        }
        if (InputText.getKeyBoard() != null)
        {
            InputText.getKeyBoard().active = false;
        }
        InputBox.OutInputBox_OnPop();

    }

    public override void SetVisible(bool isVisiable)
    {
        base.SetVisible(isVisiable);
    }

    /// <summary>
    /// Back handling goes in priority order. While the bookmark editor is open, its own back action
    /// restores the buttons and title it saved. Otherwise, any page above the root is popped.
    /// Returning false only on the root page lets the caller close the popup itself.
    /// </summary>
    public override bool OnBackBtn()
    {
        if (bMarkBackBtn != null && bMarkBackBtn.visible)
        {
            onBMarkBackBtnClick();
            return true;
        }
        if (getmyNavigator() != null && getmyNavigator().GetStackSize() > 1)
        {
            getmyNavigator().pop();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up the TilePopUpManager on the parent transform once and caches it in
    /// tilePopUpManager. If none is found, it returns an empty string, and the lookup is tried
    /// again on the next call.
    /// </summary>
    public override string GetTileName()
    {
        if(tilePopUpManager == null)
        {
            tilePopUpManager = (TilePopUpManager)transform.parent.GetComponent(typeof(TilePopUpManager));
        }
        if(tilePopUpManager!=null)
        return tilePopUpManager.tileName;
        return string.Empty;
    }

    [NonSerialized]
    private static int TOP_RIGHT_MAIL_BTN = 1;

    [NonSerialized]
    private static int TOP_RIGHT_BUILDCITY_BTN = 2;

    [NonSerialized]
    public static int STYLE_MY_CITY = 0;

    [NonSerialized]
    public static int STYLE_OTHER_PLAYER_CITY = 1;

    [NonSerialized]
    public static int STYLE_WILD = 2;

    [NonSerialized]
    public static int STYLE_BARBARIAN_CAMP = 3;

    /// <summary>
    /// Cached by GetTileName. It may also be set from the scene, since the field is public.
    /// </summary>
    public TilePopUpManager tilePopUpManager;

    /// <summary>
    /// Wires every fixed button to its handler. It fills comUIObj1 with the tile summary widgets
    /// and comUIObj3 with the bookmark editor widgets. It then initialises nc with comUIObj1 as its
    /// first page, with sound off. The popup starts hidden until DisplayOldData runs. bottomBtn2's
    /// x is recorded here because wild() may centre that button, and DisplayOldData moves it back
    /// to this value before every new layout.
    /// </summary>
    public override void Awake()
    {
        useGUILayout = false;
        base.Awake();


        enabled = true;
        label1Btn.OnClick = (CompilerGenerated.ObjectCallable)onLabel1BtnClick;
        bookmarkBtn.OnClick = (CompilerGenerated.ObjectCallable)onBookmarkBtnClick;
        bMarkBackBtn.OnClick = (CompilerGenerated.VoidCallable)onBMarkBackBtnClick;
        nextBtn.OnClick = (CompilerGenerated.ObjectCallable)onNextBtnClick;
        preBtn.OnClick = (CompilerGenerated.ObjectCallable)onPreBtnClick;
        preBtnSave.OnClick = (CompilerGenerated.ObjectCallable)onPreBtnSaveClick;
        comUIObj1.rect.height = rect.height;
        comUIObj2.rect.height = rect.height;
        comUIObj1.component = new SimpleUIObj[]{labelRace, label1Btn, label1, label2, label3, label4, label5, bogDescLabel, nextBtn, mineEnergy, lblAddEnergyBg, btnAddEnergy, glory, allianceGlory};
        comUIObj3.component = new SimpleUIObj[]{preBtnSave, labelPlayName, inputTextBookmarkName, lblbgFavorite, lblbgFrendly, lblbgHostile, buttonFavorite, buttonFriendly, buttonHostile, lblTypeTips};
        nc.Init();
        nc.soundOn = false;
        nc.push(comUIObj1);
        visible = false;

        // Matches the 20-character limit also checked in inputDoneFunc and onBookmarkSaveBtnClick.
        inputTextBookmarkName.maxChar = 20;
        bottomBtn2OrgX = (int)bottomBtn2.rect.x;
        InitPercentBar();

    }

    /// <summary>
    /// Resolves the mine lazily from slotInfo's tileId through MineMgr. A null result is not
    /// cached, so the next call asks MineMgr again. slotInfo must already be set by DisplayOldData.
    /// </summary>
    public override MineData GetMineInfo()
    {
        if (mineData == null)
        {
            int mineId = fortress.Global.INT32(slotInfo["tileId"]);
            mineData = MineMgr.Instance().GetMineById(mineId);
        }
        return mineData;
    }


    /// <summary>
    /// Runs UpdateMineTime every fixed step, so mine progress and the remaining time change without
    /// a new DisplayOldData call; nc gets its own fixed update after that.
    /// </summary>
    public override void FixedUpdate()
    {
        UpdateMineTime();
        nc.u_FixedUpdate();
    }
    public override void Update()
    {

    }
    /// <summary>
    /// Draw order gives the layering: background and title first, then nc's current page in a
    /// nested group offset by (40, 20) inside the popup, then the lines, top-right, invite, badge
    /// and bottom buttons over it. Everything is inside the group at rect, so child rects are
    /// relative to the popup's origin.
    /// </summary>
    public override void Draw(bool _forceDraw)
    {
        if (!visible)
            return;

        if(!_forceDraw)
        {//如果允许强制刷新，那没事了
            if(ServiceLocator.GetNewFteMgr().IsDoingFte)
                return;//如果正在进行新手引导，不允许刷新
        }

        // GUI.depth 2 and the global GUI matrix are set before any group, so the popup's rect is
        // in the scaled GUI space.
        UnityEngine.GUI.depth = 2;
        fortress.Global.setGUIMatrix();

        UnityEngine.GUI.BeginGroup(rect);
        bgLabel.Draw();
        title.Draw();

        UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(40, 20, comUIObj1.rect.width, comUIObj1.rect.height));
        nc.DrawItems();
        UnityEngine.GUI.EndGroup();

        topLine.Draw();
        bootomLine.Draw();
        topRightBtn.Draw();
        inviteBtn.Draw();

        gloryBadge.Draw();
        gloryBadge2.Draw();
        gloryBadge3.Draw();

        bookmarkBtn.Draw();
        bMarkBackBtn.Draw();
        bottomBtn1.Draw();
        bottomBtn2.Draw();
        bottomBtn3.Draw();
        UnityEngine.GUI.EndGroup();
    }

    /// <summary>
    /// Entry point for showing a tile. It resets per-tile layout state, then chooses a layout from
    /// tileType. For type 51, a tile user id of 0 gives the barbarian layout, and otherwise
    /// ownership decides between own, same-alliance and stranger city. For any other type, a known
    /// mine gives the mine layout, and otherwise terrain text plus wild() is used. Type 0 returns
    /// early after bog(), so the bookmark tag handlers, glory labels and badges are not set up for
    /// it.
    /// </summary>
    public override void DisplayOldData(HashObject _slotInfo)
    {
        // slotInfo is kept for the button handlers, which read coordinates and tileId from it
        // after the popup is shown.
        slotInfo = _slotInfo;

        int mineId = fortress.Global.INT32(slotInfo["tileId"]);
        // mineData is fetched before getDetailInfo, because getDetailInfo takes owner, alliance
        // and might from the mine when one exists.
        mineData = MineMgr.Instance().GetMineById(mineId);

        // Undoes state that earlier layouts may have changed on these shared widgets: wild() can
        // centre bottomBtn2, mine() and strangerCity() change label1Btn's width, and the bookmark
        // editor shows bottomBtn3.
        bottomBtn2.rect.x = bottomBtn2OrgX;
        bottomBtn3.visible = false;
        nc.pop3Root();
        inviteBtn.visible = false;
        label1Btn.rect.width = 400;

        mIsDisplaying = true;

        int type = fortress.Global.INT32(slotInfo["tileType"]);
        int userId = fortress.Global.INT32(slotInfo["tileUserId"]);
        int cityId = fortress.Global.INT32(slotInfo["tileCityId"]);

        // A mine's uid replaces the slot's tileUserId. userId only affects the type 51 branch,
        // where 0 selects the barbarian layout.
        if (mineData != null)
        {
            userId = mineData.uid;
        }
        // Mine-only widgets start hidden; mine() turns them back on when the tile is a mine.
        mineEnergy.SetVisible(false);
        btnAddEnergy.SetVisible(false);
        lblAddEnergyBg.SetVisible(false);

        getDetailInfo(slotInfo);
        // Builds a level suffix from tileLevel. For example, level 7 gives "(" + the Common.Lv
        // text + "7)".
        string tileLevel = "(" + fortress.Data.getArString("Common.Lv") + detailInfo.tileLevel + ")";
        title.SetTextColor(new UnityEngine.Color(76f / 255, 45f / 255, 21f / 255));

        // Glory widgets start hidden. They are shown only further down, when detailInfo carries
        // non-empty glory text or an existing badge tile.
        gloryBadge3.SetVisible(false);
        gloryBadge2.SetVisible(false);
        gloryBadge.SetVisible(false);
        glory.SetVisible(false);
        allianceGlory.SetVisible(false);
        if (type == 51)
        {
            if (userId == 0)
            {
                originalBookMark = fortress.Data.getArString("Common.BarbarianCamp") + tileLevel;
                detailInfo.desc = fortress.Data.getArString("MapView.BarbarianCityDesc");
                labelRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", detailInfo.userRace);
                barbarian();
            }
            else
            {
                originalBookMark = (string)slotInfo["cityName"].Value;
                labelRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", detailInfo.userRace);
                if (detailInfo.owner == ITileInfoPopUp.DetailInfo.OWNER_OWN_CUR || detailInfo.owner == ITileInfoPopUp.DetailInfo.OWNER_OWN_OTHER)
                {
                    myCity();
                }
                else if (detailInfo.owner == ITileInfoPopUp.DetailInfo.OWNER_SAME_ALLIANCE)
                {
                    sameAllianceCity();
                }
                else
                {
                    strangerCity();
                }
            }
        }
        else
        {
            if (mineData != null)
            {
                mine();
            }
            else
            {

                // Bonus text is five times the tile level. For example, level 4 gives " 20%". It
                // is appended to the description for types 10, 11, 20, 30 and 40, but not for type
                // 50.
                string temp = " " + (fortress.Global.INT32(detailInfo.tileLevel) * 5) + "%";
                labelRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", detailInfo.userRace);
                if (0 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Bog") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.BogDesc");
                    bog();
                    title.txt = originalBookMark;
                    return;
                }
                else if (10 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Grassland") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.GrassDesc") + temp;
                }
                else if (11 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Lake") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.LakeDesc") + temp;
                }
                else if (20 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Woods") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.WoodsDesc") + temp;
                }
                else if (30 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Hills") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.HillsDesc") + temp;
                }
                else if (40 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Mountain") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.MountainDesc") + temp;
                }
                else if (50 == type)
                {
                    originalBookMark = fortress.Data.getArString("Common.Plain") + tileLevel;
                    detailInfo.desc = fortress.Data.getArString("MapView.PlainDesc");
                }
                // When the tile data gave no might, a default is read from game data
                // wildpowerlevels under "l" plus the level. For example, level 3 reads key "l3",
                // formatted with NumFormat.
                if (detailInfo.might.Length <= 0)
                    detailInfo.might = fortress.Global.NumFormat(fortress.Global.INT64(((fortress.Data)global::Datas.instance()).getGameData()["wildpowerlevels"]["l" + detailInfo.tileLevel]));
                wild(type);

            }
        }
        // The title is set after the layout method, because mine() sets originalBookMark only at
        // its end.
        title.txt = originalBookMark;
        // Tag handlers are bound on every display. bookMarkTypeButtomsSetting applies their
        // toggled state to the textures.
        buttonHostile.OnClick = (CompilerGenerated.VoidCallable)hostileTagClick;
        buttonFriendly.OnClick = (CompilerGenerated.VoidCallable)friendlyTagClick;
        buttonFavorite.OnClick = (CompilerGenerated.VoidCallable)favoriteTagClick;


        // Spaces are removed from the glory text before the empty check. For example, " 1 200 "
        // becomes "1200" and is shown, while "   " becomes empty and the label stays hidden.
        if (detailInfo.glory != null)
        {
            detailInfo.glory = detailInfo.glory.Replace(" ", string.Empty);
            if (detailInfo.glory != string.Empty)
            {
                glory.txt = fortress.Data.getArString("Glory.TabTitle") + " : " + detailInfo.glory;
                glory.SetVisible(true);
            }
        }

        if (detailInfo.allianceGlory != null)
        {
            detailInfo.allianceGlory = detailInfo.allianceGlory.Replace(" ", string.Empty);
            if (detailInfo.allianceGlory != string.Empty)
            {
                allianceGlory.txt = fortress.Data.getArString("Glory.AllianceGlory") + " : " + detailInfo.allianceGlory;
                allianceGlory.SetVisible(true);
            }
        }

        // Badge slots are crossed: detailInfo.gloryBadge fills the gloryBadge3 widget and
        // detailInfo.gloryBadge3 fills the gloryBadge widget. getDetailInfo fills those slots from
        // the end, so the widget order follows the badge list order. A badge is shown only when
        // TextureMgr has a tile by that name.
        if (TextureMgr.instance().IsTileExist(detailInfo.gloryBadge))
        {
            gloryBadge3.SetVisible(true);
            gloryBadge3.TileName = detailInfo.gloryBadge;
            gloryBadge3.tile.spt = TextureMgr.instance().FetchSpriteByImageName(detailInfo.gloryBadge);
            gloryBadge3.useTile = true;

        }
        else
            gloryBadge3.useTile = false;

        if (TextureMgr.instance().IsTileExist(detailInfo.gloryBadge2))
        {
            gloryBadge2.SetVisible(true);
            gloryBadge2.TileName = detailInfo.gloryBadge2;
            gloryBadge2.tile.spt = TextureMgr.instance().FetchSpriteByImageName(detailInfo.gloryBadge2);
            gloryBadge2.useTile = true;

        }
        else
            gloryBadge2.useTile = false;

        if (TextureMgr.instance().IsTileExist(detailInfo.gloryBadge3))
        {
            gloryBadge.SetVisible(true);
            gloryBadge.TileName = detailInfo.gloryBadge3;
            gloryBadge.tile.spt = TextureMgr.instance().FetchSpriteByImageName(detailInfo.gloryBadge3);
            gloryBadge.useTile = true;

        }
        else
            gloryBadge.useTile = false;

        // The new-player guide manager is given the same slot data after the popup is filled.
        ServiceLocator.GetNewFteMgr().OnClickWorldMap(_slotInfo);
    }

    //显示矿区的信息
    private void mine()
    {
        // Mine layout. It shows the energy label and a buy-energy button. When the mine's uid is 0
        // it uses the barbarian layout, and otherwise wild(60). The bookmark name comes from the
        // mine's tileCate: 2 picks the extraordinary cavern text, and any other value picks the
        // common one.
        int mineId = mineData.uid;

        labelRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", detailInfo.userRace);
        detailInfo.desc = fortress.Data.getArString("MapView.MineDesc");

        mineEnergy.SetVisible(true);
        btnAddEnergy.OnClick = (CompilerGenerated.VoidCallable)handleBuyEnergy;
        // Narrower name button to leave room for the energy widgets on the same page;
        // DisplayOldData puts it back to 400.
        label1Btn.rect.width = 200;

        // At or below the maximum the count is plain, and above it the count is wrapped in bold
        // tags. For example, 3/5 and 5/5 are plain and 6/5 is bold.
        if (MineMgr.Instance().GetEnergyCount() <= MineMgr.Instance().GetMaxEnergyCount())
            mineEnergy.txt = string.Format("{0}: {1}/{2}", fortress.Data.getArString("TileConquest.Picks"), MineMgr.Instance().GetEnergyCount(), MineMgr.Instance().GetMaxEnergyCount());
        else
            mineEnergy.txt = string.Format("{0}: <b>{1}</b>/{2}", fortress.Data.getArString("TileConquest.Picks"), MineMgr.Instance().GetEnergyCount(), MineMgr.Instance().GetMaxEnergyCount());

        // The buy button shows only while energy is strictly below the maximum. For example, 4 of
        // 5 shows it, while 5 of 5 and 6 of 5 hide it.
        if (MineMgr.Instance().GetEnergyCount() < MineMgr.Instance().GetMaxEnergyCount())
        {
            btnAddEnergy.SetVisible(true);
            lblAddEnergyBg.SetVisible(true);

        }
        else
        {
            btnAddEnergy.SetVisible(false);
            lblAddEnergyBg.SetVisible(false);

        }

        if (mineId == 0)
        {
            detailInfo.desc = fortress.Data.getArString("MapView.BarbarianCityDesc");
            labelRace.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", detailInfo.userRace);
            barbarian();
        }
        else
            wild(60);
        if (mineData != null && 2 == mineData.tileCate)
            originalBookMark = fortress.Data.getArString("TileConquest.ExtraordinaryGoblinsCavern");
        else
            originalBookMark = fortress.Data.getArString("TileConquest.CommonGoblinsCavern");

    }

    /// <summary>
    /// Passes two fill values to the painter: _first becomes Percent and _second becomes
    /// PrePercent.
    /// </summary>
    public override void UpdateMinePercent(float _first, float _second)
    {
        m_twoPercentPainter.Percent = _first;
        m_twoPercentPainter.PrePercent = _second;
    }

    TwoPercentPainter m_twoPercentPainter;
    /// <summary>
    /// Creates the two-colour painter from the inspector colours with both fills at 0 and the bar
    /// texture loaded from the decoration path. Awake calls it once, so UpdateMinePercent must not
    /// run before Awake.
    /// </summary>
    void InitPercentBar()
    {
        m_twoPercentPainter = new TwoPercentPainter(firstColor, secondColor);
        m_twoPercentPainter.Percent = 0;
        m_twoPercentPainter.PrePercent = 0;
        m_twoPercentPainter.Tex = TextureMgr.instance().LoadTexture(@"progress_bar2_rate", TexturePath.DECORATION);
    }

    /// <summary>
    /// Each tag handler flips one flag and redraws all three tag buttons; the flags are read when
    /// the bookmark is saved.
    /// </summary>
    private void hostileTagClick()
    {
        bookIsHostile = !bookIsHostile;
        bookMarkTypeButtomsSetting();
    }

    private void friendlyTagClick()
    {
        bookIsFriendly = !bookIsFriendly;
        bookMarkTypeButtomsSetting();
    }

    private void favoriteTagClick()
    {
        bookIsFavorite = !bookIsFavorite;
        bookMarkTypeButtomsSetting();
    }


    /// <summary>
    /// Each tag has an icon and a background label. A set flag swaps in the selected textures, and
    /// a clear flag uses the default ones.
    /// </summary>
    private void bookMarkTypeButtomsSetting()
    {
        buttonHostile.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsHostile) ? TextureMgr.instance().LoadTexture("Textures/UI/button/swords") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Hostility"));
        lblbgHostile.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsHostile) ? TextureMgr.instance().LoadTexture("Textures/UI/button/Type_selected") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_di"));

        buttonFriendly.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsFriendly) ? TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace2") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_Peace"));
        lblbgFrendly.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsFriendly) ? TextureMgr.instance().LoadTexture("Textures/UI/button/Type_selected") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_di"));

        buttonFavorite.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsFavorite) ? TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_quest_recommend") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_xingdi"));
        lblbgFavorite.mystyle.normal.background = (UnityEngine.Texture2D)((bookIsFavorite) ? TextureMgr.instance().LoadTexture("Textures/UI/button/Type_selected") : TextureMgr.instance().LoadTexture("Textures/UI/button/Type_di"));

    }

    /// <summary>
    /// Returns OWNER_OWN_CUR when the id matches the current city, and OWNER_OWN_OTHER when it
    /// matches the value under the key fortress.Global.ap + "0" in any city of the seed. Otherwise
    /// it returns -1, which allianceInfoProcess reads as "not mine".
    /// </summary>
    private int own(int tileCityId)
    {
        int own = -1;
        HashObject seed = GameMain.instance().getSeed();
        int curCityId = GameMain.instance().getCurCityId();
        if (tileCityId == curCityId)
        {
            own = ITileInfoPopUp.DetailInfo.OWNER_OWN_CUR;
        }
        else
        {
            UnityScript.Lang.Array cities = (object[])fortress.Global.GetObjectValues(seed["cities"]);
            // Stops at the first matching city. When the seed has no cities, the result stays -1.
            for(int i = 0; i < cities.length; i++)
            {
                int positionId = fortress.Global.INT32((cities[i] as HashObject)[fortress.Global.ap + "0"]);
                if (tileCityId == positionId)
                {
                    own = ITileInfoPopUp.DetailInfo.OWNER_OWN_OTHER;
                    break;
                }
            }
        }
        return own;
    }

    /// <summary>
    /// Own-city layout: no mail, bookmark or name button and no bookmark editor, and labels 1 to 4
    /// filled from detailInfo. The bottom buttons depend on ownership: the current city offers view
    /// city and view reinforcements, and another own city offers switch to it and march.
    /// </summary>
    private void myCity()
    {
        setTopRightBtn(TOP_RIGHT_MAIL_BTN, false);
        bookmarkBtn.visible = false;
        bMarkBackBtn.visible = false;
        nextBtn.visible = false;
        label1Btn.visible = false;
        bogDescLabel.visible = false;
        nextBtnDes.visible = false;
        bottomBtn1.visible = true;
        bottomBtn2.visible = true;
        nextBtnDes.visible = false;
        preBtnSave.visible = false;
        labelPlayName.visible = false;
        inputTextBookmarkName.visible = false;
        buttonHostile.visible = false;
        buttonFavorite.visible = false;
        buttonFriendly.visible = false;
        label1.visible = true;
        label2.visible = true;
        label3.visible = true;
        label4.visible = true;
        label5.visible = true;
        bottomBtn1.txt = fortress.Data.getArString("Common.ViewCity");
        if (detailInfo.owner == ITileInfoPopUp.DetailInfo.OWNER_OWN_CUR)
        {
            bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onViewCurCityBtnClick;
            bottomBtn2.txt = fortress.Data.getArString("Common.ViewReinforcements");
            bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onViewTroopBtnClick;
        }
        else
        {
            bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onViewOtherCityBtnClick;
            bottomBtn2.txt = fortress.Data.getArString("Common.March");
            bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onMyCityMarchBtnClick;
        }
        label1.txt = detailInfo.userName + "(" + fortress.Data.getArString("Common.Lv") + detailInfo.userLevel + ")";
        label2.txt = fortress.Data.getArString("Common.Might") + ": " + detailInfo.might;
        label3.txt = fortress.Data.getArString("Common.Alliance") + ": " + detailInfo.allianceName;
        label4.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
        label5.txt = string.Empty;
    }

    /// <summary>
    /// Dismisses first, then asks GameMain to move to the next view state.
    /// </summary>
    private void onViewCurCityBtnClick(object param)
    {
        Dismiss();
        GameMain.instance().NextViewState();
    }

    /// <summary>
    /// Switches the active city to the tile's city, then closes the popup.
    /// </summary>
    private void onViewOtherCityBtnClick(object param)
    {
        GameMain.instance().changeCity(detailInfo.tileCityId);
        Dismiss();
    }

    /// <summary>
    /// Same-alliance layout: mail and bookmark buttons, a name button that opens the player
    /// profile, and transport and reinforce as the bottom actions.
    /// </summary>
    private void sameAllianceCity()
    {
        setTopRightBtn(TOP_RIGHT_MAIL_BTN, true);
        bookmarkBtn.visible = true;
        bMarkBackBtn.visible = false;
        nextBtn.visible = false;
        bogDescLabel.visible = false;
        bottomBtn1.visible = true;
        bottomBtn2.visible = true;
        label1Btn.visible = true;
        label1.visible = true;
        label2.visible = true;
        label3.visible = true;
        label4.visible = true;
        label5.visible = true;
        nextBtnDes.visible = true;
        preBtnSave.visible = false;
        labelPlayName.visible = true;
        inputTextBookmarkName.visible = true;
        buttonHostile.visible = true;
        buttonFavorite.visible = true;
        buttonFriendly.visible = true;
        lblbgFrendly.visible = true;
        lblbgFrendly.visible = true;
        lblbgHostile.visible = true;
        lblTypeTips.visible = true;

        bottomBtn1.txt = fortress.Data.getArString("Common.Transport");
        bottomBtn2.txt = fortress.Data.getArString("Common.Reinforce");
        bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onTransportBtnClick;
        bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onReinforceBtnClick;

        label1Btn.txt = detailInfo.userName + "(" + fortress.Data.getArString("Common.Lv") + detailInfo.userLevel + ")";
        label1.txt = string.Empty;
        label2.txt = fortress.Data.getArString("Common.Might") + ": " + detailInfo.might;
        label3.txt = fortress.Data.getArString("Common.Alliance") + ": " + detailInfo.allianceName;
        label4.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
        label5.txt = string.Empty;
    }

    /// <summary>
    /// Stranger layout: mail, bookmark, scout and attack. The attack button carries
    /// showCastarProTime set to true. The invite button shows only when Alliance.CanInviteUser
    /// allows it for this user and alliance. In that case the name button widens to 300 and the
    /// name is set through SetTextClip with the level suffix as a separate part.
    /// </summary>
    private void strangerCity()
    {
        nextBtn.visible = false;
        bogDescLabel.visible = false;
        setTopRightBtn(TOP_RIGHT_MAIL_BTN, true);
        bookmarkBtn.visible = true;
        bMarkBackBtn.visible = false;
        label1Btn.visible = true;
        label1.visible = true;
        label2.visible = true;
        label3.visible = true;
        label4.visible = true;
        label5.visible = true;
        bottomBtn1.visible = true;
        bottomBtn2.visible = true;
        nextBtnDes.visible = false;
        preBtnSave.visible = false;
        labelPlayName.visible = true;
        inputTextBookmarkName.visible = true;
        buttonHostile.visible = true;
        buttonFavorite.visible = true;
        buttonFriendly.visible = true;

        bottomBtn1.txt = fortress.Data.getArString("Common.Scout");
        bottomBtn2.txt = fortress.Data.getArString("Common.Attack");
        bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onScoutBtnClick;
        bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onAttackBtnClick;
        Boo.Lang.Hash attackParam = new Boo.Lang.Hash();
        attackParam.Add("showCastarProTime", true);
        bottomBtn2.clickParam = attackParam;
        inviteBtn.visible = Alliance.getInstance().CanInviteUser(Util.ToInt32(detailInfo.tileUserId), detailInfo.allianceId);
        inviteBtn.OnClick = (CompilerGenerated.ObjectCallable)OnInviteBtn;
        if (inviteBtn.visible)
        {
            label1Btn.rect.width = 300;
            label1Btn.SetTextClip(detailInfo.userName, "(" + fortress.Data.getArString("Common.Lv") + detailInfo.userLevel + ")");
        }
        else
            label1Btn.txt = detailInfo.userName + "(" + fortress.Data.getArString("Common.Lv") + detailInfo.userLevel + ")";
        label1.txt = string.Empty;
        label2.txt = fortress.Data.getArString("Common.Might") + ": " + detailInfo.might;
        label3.txt = fortress.Data.getArString("Common.Alliance") + ": " + detailInfo.allianceName;
        label4.txt = fortress.Data.getArString("AllianceInfo.AllianceDiplomacy") + ": " + detailInfo.allianceDip;
        label5.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
    }

    /// <summary>
    /// Layout for wild tiles, mines and plains. Reinforce is offered when the player or the
    /// player's alliance holds the tile, or when the player owns the mine. Only the holder also
    /// gets view troops; an alliance member sees reinforce alone, centred. Anyone else gets scout
    /// and attack, without showCastarProTime. The type argument is not read here; tileType is read
    /// from slotInfo instead.
    /// </summary>
    private void wild(int type)
    {
        fortress.Data gpsData = global::Datas.instance();
        if (fortress.Global.INT32(detailInfo.tileUserId) == gpsData.tvuid()
             || detailInfo.owner == ITileInfoPopUp.DetailInfo.OWNER_SAME_ALLIANCE || (mineData != null && (gpsData.tvuid() == mineData.uid)))
        {
            bottomBtn2.visible = true;
            bottomBtn2.txt = fortress.Data.getArString("Common.Reinforce");
            bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onReinforceBtnClick;
            if (fortress.Global.INT32(slotInfo["tileUserId"]) == gpsData.tvuid() || (mineData != null && (gpsData.tvuid() == mineData.uid)))
            {
                bottomBtn1.visible = true;
                bottomBtn1.txt = fortress.Data.getArString("Common.ViewTroops");
                bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onViewTroopBtnClick;
            }
            else
            {
                // Centres the single button on the background. For example, a background 500 wide
                // and a button 200 wide give x = 150. DisplayOldData restores the original x on
                // the next display.
                bottomBtn2.rect.x = (bgLabel.rect.width - bottomBtn2.rect.width) / 2;
                bottomBtn1.visible = false;
            }
        }
        else
        {
            bottomBtn1.visible = true;
            bottomBtn2.visible = true;
            bottomBtn1.txt = fortress.Data.getArString("Common.Scout");
            bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onScoutBtnClick;
            bottomBtn2.txt = fortress.Data.getArString("Common.Attack");
            bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onAttackBtnClick;
            Boo.Lang.Hash attackParam = new Boo.Lang.Hash();
            attackParam.Add("showCastarProTime", false);
            bottomBtn2.clickParam = attackParam;
        }

        // An empty user name means the tile is unoccupied. The glory fields are cleared so
        // DisplayOldData keeps the glory labels hidden, and mail and the name button are hidden.
        if (detailInfo.userName == string.Empty)
        {
            detailInfo.glory = string.Empty;
            detailInfo.allianceGlory = string.Empty;
            detailInfo.gloryBadge = string.Empty;
            detailInfo.gloryBadge2 = string.Empty;
            detailInfo.gloryBadge3 = string.Empty;
            setTopRightBtn(TOP_RIGHT_MAIL_BTN, false);
            label1Btn.visible = false;
            label1.txt = fortress.Data.getArString("Common.Unoccupied");
        }
        else
        {
            // For someone else's tile the top-right button is mail. For the player's own plain
            // tile (type 50) it becomes the build-city button, but only if CityQueue reports a
            // city waiting to be built. Otherwise it is hidden.
            if (fortress.Global.INT32(detailInfo.tileUserId) != gpsData.tvuid())
                setTopRightBtn(TOP_RIGHT_MAIL_BTN, true);
            else if (fortress.Global.INT32(slotInfo["tileType"]) == 50 && cityWaitingBuild())
                setTopRightBtn(TOP_RIGHT_BUILDCITY_BTN, true);
            else
                setTopRightBtn(TOP_RIGHT_MAIL_BTN, false);
            label1Btn.visible = true;
            label1Btn.txt = detailInfo.userName;
            label1.txt = string.Empty;
        }
        bogDescLabel.visible = false;

        bookmarkBtn.visible = true;
        bMarkBackBtn.visible = false;
        nextBtn.visible = true;
        label1.visible = true;
        label2.visible = true;
        label3.visible = true;
        label4.visible = true;
        label5.visible = true;
        label2.txt = fortress.Data.getArString("Common.Might") + ": " + detailInfo.might;
        label3.txt = fortress.Data.getArString("Common.Alliance") + ": " + detailInfo.allianceName;
        label4.txt = fortress.Data.getArString("AllianceInfo.AllianceDiplomacy") + ": " + detailInfo.allianceDip;
        label5.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
        nextBtnDes.visible = true;
        nextBtn.visible = true;
        preBtnSave.visible = false;
        labelPlayName.visible = true;
        inputTextBookmarkName.visible = true;
        buttonHostile.visible = true;
        buttonFavorite.visible = true;
        buttonFriendly.visible = true;

    }

    /// <summary>
    /// Bog layout: only the coordinates and the bog description show, with no actions, bookmark or
    /// top-right button.
    /// </summary>
    private void bog()
    {
        bottomBtn1.visible = false;
        bottomBtn2.visible = false;
        label1Btn.visible = false;
        label2.visible = false;
        label3.visible = false;
        label4.visible = false;
        label5.visible = false;
        nextBtn.visible = false;
        setTopRightBtn(TOP_RIGHT_MAIL_BTN, false);

        bookmarkBtn.visible = false;
        bMarkBackBtn.visible = false;
        label1.visible = true;
        bogDescLabel.visible = true;
        label1.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
        bogDescLabel.txt = fortress.Data.getArString("MapView.BogDesc");
        nextBtnDes.visible = false;
        nextBtn.visible = false;
        preBtnSave.visible = false;
        labelPlayName.visible = false;
        inputTextBookmarkName.visible = false;
        buttonHostile.visible = false;
        buttonFavorite.visible = false;
        buttonFriendly.visible = false;
    }

    /// <summary>
    /// Barbarian layout: scout and attack without showCastarProTime, and a might value read from
    /// game data npcpowerlevels under "l" plus the tile level. For example, level 5 reads "l5".
    /// </summary>
    private void barbarian()
    {
        setTopRightBtn(TOP_RIGHT_MAIL_BTN, false);
        label1Btn.visible = false;
        bogDescLabel.visible = false;
        bookmarkBtn.visible = true;
        bMarkBackBtn.visible = false;
        nextBtn.visible = true;
        bottomBtn1.visible = true;
        bottomBtn2.visible = true;
        label1.visible = true;
        label2.visible = true;
        label3.visible = true;
        label4.visible = true;
        label5.visible = true;
        bottomBtn1.txt = fortress.Data.getArString("Common.Scout");
        bottomBtn1.OnClick = (CompilerGenerated.ObjectCallable)onScoutBtnClick;
        bottomBtn2.txt = fortress.Data.getArString("Common.Attack");
        bottomBtn2.OnClick = (CompilerGenerated.ObjectCallable)onAttackBtnClick;
        Boo.Lang.Hash attackParam = new Boo.Lang.Hash();
        attackParam.Add("showCastarProTime", false);
        bottomBtn2.clickParam = attackParam;
        HashObject gameData = ((fortress.Data)global::Datas.instance()).getGameData();
        label1.txt = string.Empty;
        label2.txt = fortress.Data.getArString("Common.TerroristControlled");
        label3.txt = fortress.Data.getArString("Common.Might") + ": " + fortress.Global.NumFormat(fortress.Global.INT64(gameData["npcpowerlevels"]["l" + detailInfo.tileLevel]));
        label4.txt = fortress.Data.getArString("Common.Coordinates") + ": " + detailInfo.x + "," + detailInfo.y + " -" + detailInfo.province;
        label5.txt = string.Empty;
        nextBtnDes.visible = true;
        nextBtn.visible = true;
        preBtnSave.visible = false;
        labelPlayName.visible = true;
        inputTextBookmarkName.visible = true;
        buttonHostile.visible = true;
        buttonFavorite.visible = true;
        buttonFriendly.visible = true;
    }

    /// <summary>
    /// Stores CityQueue's pending new city in waitingBuildCity, which onBuildCityBtnClick needs
    /// later. It reports whether one exists.
    /// </summary>
    private bool cityWaitingBuild()
    {
        waitingBuildCity = CityQueue.instance().CheckNewCtiyRequirement();
        return waitingBuildCity != null;
    }

    /// <summary>
    /// Hiding only changes visibility. When the button is visible and its kind already matches
    /// topRightBtnType, the handler and textures are not reloaded. topRightBtnType is not reset on
    /// hide, so showing the same kind again reuses its last setup.
    /// </summary>
    private void setTopRightBtn(int type, bool visible)
    {
        topRightBtn.visible = visible;
        if (!visible)
            return;
        if (type == topRightBtnType)
            return;
        topRightBtnType = type;
        if (type == TOP_RIGHT_MAIL_BTN)
        {
            topRightBtn.OnClick = (CompilerGenerated.ObjectCallable)onMailBtnClick;
            topRightBtn.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_mail_small_normal");
            topRightBtn.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_mail_small_down");
        }
        else if (type == TOP_RIGHT_BUILDCITY_BTN)
        {
            topRightBtn.OnClick = (CompilerGenerated.ObjectCallable)onBuildCityBtnClick;
            topRightBtn.mystyle.normal.background = (UnityEngine.Texture2D)TextureConfig.instance().LoadTextureByPath("Textures/UI/button/button_add_city_normal", TextureType.BUTTON);
            topRightBtn.mystyle.active.background = (UnityEngine.Texture2D)TextureConfig.instance().LoadTextureByPath("Textures/UI/button/button_add_city_down", TextureType.BUTTON);
        }
    }

    /// <summary>
    /// Fills the shared detailInfo from slotInfo. It resets the fields and sets defaults (neutral
    /// diplomacy, no alliance, stranger owner, empty glory), then layers cached user info over
    /// them. A known mine overrides owner, alliance, name, might, race, user id and glory.
    /// Ownership and diplomacy are settled in allianceInfoProcess. The user info cache key is "u"
    /// plus the tile user id.
    /// </summary>
    private ITileInfoPopUp.DetailInfo getDetailInfo(HashObject slotInfo)
    {
        MapMemCache mapMemCache = MapMemCache.instance();
        int tileAllianceId = fortress.Global.INT32(slotInfo["tileAllianceId"]);
        int tileCityId = fortress.Global.INT32(slotInfo["tileCityId"]);
        tileUserInfo = mapMemCache.getUserInfoData("u" + slotInfo["tileUserId"].Value);
        int allianceId;
        detailInfo.reset();
        detailInfo.tileUserId = (string)slotInfo["tileUserId"].Value;
        detailInfo.tileLevel = (string)slotInfo["tileLevel"].Value;
        detailInfo.x = (string)slotInfo["xCoord"].Value;
        detailInfo.y = (string)slotInfo["yCoord"].Value;
        string provinceId = (string)slotInfo["tileProvinceId"].Value;
        detailInfo.province = fortress.Data.getArString("provinceName.p" + provinceId);
        detailInfo.allianceDip = fortress.Data.getArString("Alliance.relationNeutral");
        detailInfo.allianceName = fortress.Data.getArString("Common.None");
        detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_STRANGER;
        detailInfo.tileCityId = tileCityId;
        detailInfo.allianceId = tileAllianceId;
        detailInfo.gloryBadge = string.Empty;
        detailInfo.gloryBadge2 = string.Empty;
        detailInfo.gloryBadge3 = string.Empty;
        detailInfo.glory = string.Empty;
        detailInfo.allianceGlory = string.Empty;

        if (tileUserInfo != null)
        {
            if(tileUserInfo["c"] != null)
            {
               // Badges are assigned from the back: count starts at the list length and drops by
               // one per item, and an item lands in the slot equal to the current count. With
               // three badges, item 0 goes to gloryBadge3, item 1 to gloryBadge2 and item 2 to
               // gloryBadge. With two badges, item 0 goes to gloryBadge2. With more than three,
               // leading items that match no case are dropped.
               UnityScript.Lang.Array badges = (object[])fortress.Global.GetObjectValues(tileUserInfo["c"]);
               int count = badges.length;
               for(int i = 0; i < badges.length; i++)
               {
                   switch(count)
                   {
                       case 1:
                           detailInfo.gloryBadge = (badges[i] as HashObject).Value + string.Empty;
                           break;
                       case 2:
                           detailInfo.gloryBadge2 = (badges[i] as HashObject).Value + string.Empty;
                           break;
                       case 3:
                           detailInfo.gloryBadge3 = (badges[i] as HashObject).Value + string.Empty;
                           break;
                   }
                   count--;
               } 
            }
            if (tileUserInfo["g"] != null)
                detailInfo.glory = tileUserInfo["g"].Value + string.Empty;
            if (tileUserInfo["ag"] != null)
                detailInfo.allianceGlory = tileUserInfo["ag"].Value + string.Empty;
        }
        // Mine data takes priority over cached user info. Its city and alliance ids also replace
        // the locals passed to allianceInfoProcess.
        if (mineData != null)
        {
            detailInfo.tileCityId = mineData.cityId;
            tileCityId = mineData.cityId;
            detailInfo.allianceId = mineData.allianceId;
            tileAllianceId = mineData.allianceId;
            // The "None" default stays when the mine has no alliance name.
            if (!string.IsNullOrEmpty(mineData.alName))
                detailInfo.allianceName = mineData.alName;
            detailInfo.userName = mineData.uName;
            detailInfo.might = fortress.Global.NumFormat(mineData.uMight);
            detailInfo.userRace = mineData.uRace;
            detailInfo.tileUserId = mineData.uid + string.Empty;
            detailInfo.glory = mineData.glory;
            allianceInfoProcess(tileAllianceId, tileCityId);
        }
        else
        {
            if (tileUserInfo != null)
            {
                detailInfo.userName = (string)tileUserInfo["n"].Value;
                detailInfo.might = fortress.Global.NumFormat(fortress.Global.INT64(tileUserInfo["m"]));
                detailInfo.userLevel = (string)tileUserInfo["t"].Value;
                detailInfo.userRace = fortress.Global.INT32(tileUserInfo["r"].Value);
                // The alliance name comes from a second cache lookup keyed "a" plus the id. An id
                // of 0 or a missing entry keeps the "None" default.
                if (tileUserInfo["a"] != null)
                {
                    allianceId = fortress.Global.INT32(tileUserInfo["a"]);
                    if (allianceId != 0)
                    {
                        HashObject allianceInfo = mapMemCache.getAllianceInfoData("a" + allianceId);
                        if (allianceInfo != null)
                            detailInfo.allianceName = (string)allianceInfo["allianceName"].Value;
                    }
                }
                allianceInfoProcess(tileAllianceId, tileCityId);
            }
            else//野外
                detailInfo.userRace = 3;
        }
        return detailInfo;
    }

    /// <summary>
    /// Sets detailInfo.owner in order of precedence: a city the player owns, then the player's own
    /// alliance from the seed's allianceDiplomacies, then a match in its friendly list. An alliance
    /// id of 0 skips the alliance checks, so owner keeps the stranger default.
    /// </summary>
    private void allianceInfoProcess(int allianceId, int cityId)
    {
        HashObject seed = GameMain.instance().getSeed();
        int own = this.own(cityId);
        if (own >= 0)
        {
            detailInfo.owner = own;
        }
        else if (allianceId != 0)// 不在野地
        {
            if (seed["allianceDiplomacies"] != null && seed["allianceDiplomacies"]["allianceId"] != null)
            {
                if (allianceId == fortress.Global.INT32(seed["allianceDiplomacies"]["allianceId"]))
                    detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_SAME_ALLIANCE;
                else
                {
                    UnityScript.Lang.Array friendlies = (object[])fortress.Global.GetObjectValues(seed["allianceDiplomacies"]["friendly"]);
                    for (int i = 0; i < friendlies.length; i++)
                    {
                        int allianceFriendId = fortress.Global.INT32((friendlies[i] as HashObject)["allianceId"]);
                        if (allianceId == allianceFriendId)
                        {
                            detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_FRIENDLY_ALLIANCE;
                            detailInfo.allianceDip = fortress.Data.getArString("Alliance.relationFriendly");
                            break;
                        }
                    }
                }
            }
        }
        // allianceDip is taken from AllianceVO for this city and alliance after the ownership
        // checks.
        detailInfo.allianceDip = AllianceVO.getAllianceDiplomacy(cityId, allianceId);
    }

    /// <summary>
    /// Closes the popup and opens the mail menu on its compose page, addressed to the tile's user
    /// name.
    /// </summary>
    private void onMailBtnClick(object @params)
    {
        Dismiss();
        Boo.Lang.Hash mailParam = new Boo.Lang.Hash();
        mailParam.Add("subMenu", "compose");
        mailParam.Add("name", detailInfo.userName);
        MenuMgr.instance.PushMenu("EmailMenu", mailParam);
    }

    /// <summary>
    /// Sends the alliance invite with the tile user's name and id and reports the click to
    /// UnityNet. The popup stays open.
    /// </summary>
    private void OnInviteBtn(object @params)
    {
        Alliance.getInstance().DoInviteUser(detailInfo.userName, fortress.Global.INT32(detailInfo.tileUserId));
        UnityNet.SendAllianceInvitationClickBI(100);
    }

    /// <summary>
    /// waitingBuildCity was set by cityWaitingBuild when the button was shown. When its bCreat is
    /// set, the create-city menu opens with this plain's tileId. Otherwise the player info menu
    /// opens and shows the city at that citySequence.
    /// </summary>
    private void onBuildCityBtnClick(object @params)
    {
        Dismiss();
        if (waitingBuildCity.bCreat)
        {
            Boo.Lang.Hash buildParam = new Boo.Lang.Hash();
            buildParam.Add("plainId", slotInfo["tileId"].Value);
            buildParam.Add("buildCity", waitingBuildCity);
            MenuMgr.instance.PushMenu("CreatNewCity", buildParam, "trans_pop");
        }
        else
        {
            MenuMgr.instance.PushMenu("PlayerInfo", null);
            PlayerInfo playerInfo = MenuMgr.instance.GetMenu("PlayerInfo") as PlayerInfo;
            playerInfo.ViewCity(waitingBuildCity.citySequence);
        }
    }

    /// <summary>
    /// Validates the typed name in stages. It rejects commas and quotes, then names over 20
    /// characters, then an empty name or a tile name over 20 characters. If all pass, it sends
    /// tileId, name, coordinates and the three tags to Bookmark.setLocation, whose callback shows
    /// the bookmark-added toast.
    /// </summary>
    private void onBookmarkSaveBtnClick(object @params)
    {
        Dismiss();
        if (inputTextBookmarkName.txt.Contains(",") || inputTextBookmarkName.txt.Contains("'") || inputTextBookmarkName.txt.Contains("\""))
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("bookmark.BookmarkName1"));
        }
        else if (inputTextBookmarkName.txt.Length > 20)
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("bookmark.BookmarkName2"));
        }
        else
        {
            Dismiss();
            Boo.Lang.ICallable cb = (CompilerGenerated.VoidCallable) (() => MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.Bookmark_AddOk")));
             string name = inputTextBookmarkName.txt;
        if (string.IsNullOrEmpty(name) || this.GetTileName().Length > 20)
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Error.NameNotAllowed"));
            return;
        }
        // Tags are stored by index: 0 is favourite, 1 is friendly and 2 is hostile. Each holds 1
        // when the tag was selected and 0 when not.
        UnityScript.Lang.Array tags = new UnityScript.Lang.Array();
        tags[0] = !bookIsFavorite?(0):(1);
        tags[1] = !bookIsFriendly? (0) : (1);
        tags[2] = !bookIsHostile?(0):(1);

        Bookmark.instance().setLocation(
            (string)slotInfo["tileId"].Value,
            name,
            (string)slotInfo["xCoord"].Value,
            (string)slotInfo["yCoord"].Value,
            tags,
            cb
            );
        }
    }

    /// <summary>
    /// Opens the description page. Badges are hidden while it shows, and onPreBtnClick shows them
    /// again. CheckMiningComp then chooses between the plain description and the mining panel.
    /// </summary>
    private void onNextBtnClick(object @params)
    {
        descLabel.txt = detailInfo.desc;
        gloryBadge3.SetVisible(false);
        gloryBadge2.SetVisible(false);
        gloryBadge.SetVisible(false);
        nc.push(comUIObj2);
        CheckMiningComp();
    }

    /// <summary>
    /// Refreshes the mining panel only when a tile is shown and it is a mine.
    /// </summary>
    public override void UpdateMineDisplay()
    {
        if (slotInfo == null)
            return;
        if (mineData != null)
            CheckMiningComp();
    }

    /// <summary>
    /// Re-reads mineData from MineMgr on every call, so FixedUpdate always reflects the latest mine
    /// state. A tile that is not a mine returns before any label is touched.
    /// </summary>
    private void UpdateMineTime()
    {
        if (slotInfo == null)
            return;
        int mineId = fortress.Global.INT32(slotInfo["tileId"]);
        mineData = MineMgr.Instance().GetMineById(mineId);
        if (mineData == null)
            return;

        mineRemaining.txt = fortress.Data.getArString("TileConquest.GemFragmentRemainNumber") + mineData.rRs;

        if (mineData != null && mineData.uid > 0)
        {
            // The bar's range is the mine's myTRs, with 0 turned into 1 so the range never
            // collapses. The current value is myMRs clamped to that total. For example, myMRs 30
            // with myTRs 20 shows 20 of 20.
            float total = fortress.Global.FLOAT(mineData.myTRs);
            successRateBar.Init(null, 0, (total != 0) ? total : 1);
            if (mineData.myMRs < total)
            {
                successRateBar.SetCurValue(fortress.Global.FLOAT(mineData.myMRs));
            }
            else
            {
                successRateBar.SetCurValue(total);
            }

            // The time label shows the seconds left until mET, formatted with timeFormatStr.
            if (mineData.mET - GameMain.unixtime() > 0)
            {
                mineTimeRemaining.txt = (mineData.mET <= GameMain.unixtime()) ? fortress.Global.timeFormatStr(0) : fortress.Global.timeFormatStr(mineData.mET - GameMain.unixtime());
                arrow2Down.SetVisible(true);
                gainedBg.SetVisible(true);
                mineTimeRemaining.SetVisible(true);
            }
            else
            {
                arrow2Down.SetVisible(false);
                gainedBg.SetVisible(false);
                mineTimeRemaining.SetVisible(false);
                mineTimeRemaining.txt = fortress.Data.getArString("Common.Finishing");
            }

            gainedLabel.txt = mineData.myMRs + string.Empty;
            loadLabel.txt = (total == 0) ? ("UnKnow") : ((string)(mineData.myTRs + string.Empty));
            arrow2Down.SetVisible(true);
            gainedBg.SetVisible(true);
            mineTimeRemaining.SetVisible(true);
            // The bar's rect is updated first so thumb.rect.xMax matches the new value. The arrow
            // and the gained badge are then centred on the thumb's right edge. For example, xMax
            // 240 and an arrow 40 wide give x = 220. The time label is also shifted left by
            // loadOffset.
            successRateBar.UpdateRectNow();
            float newOrigin = successRateBar.thumb.rect.xMax - arrow2Down.rect.width * 0.5f;
            arrow2Down.rect.x = newOrigin;
            gainedBg.rect.x = successRateBar.thumb.rect.xMax - gainedBg.rect.width * 0.5f;
            mineTimeRemaining.rect.x = successRateBar.thumb.rect.xMax - mineTimeRemaining.rect.width * 0.5f - loadOffset;

            noUserTip.SetVisible(false);
        }
        else
        {
            // No miner: an empty bar of range 1 with the markers hidden, and the no-miner tip only
            // when uid is exactly 0.
            successRateBar.Init(null, 0, 1);
            successRateBar.SetCurValue(0);
            gainedLabel.txt = string.Empty;
            arrow2Down.SetVisible(false);
            gainedBg.SetVisible(false);
            mineTimeRemaining.SetVisible(false);
            noUserTip.SetVisible(mineData.uid == 0);
            noUserTip.txt = fortress.Data.getArString("TileConquest.NoOneIsMining");
            loadLabel.txt = "0";
        }



    }

    /// <summary>
    /// Fills the three reward slots from mineData.rewardArr. Each entry's text after its first
    /// character is parsed as an item id and shown as an item tile. Slots beyond the entry count
    /// are hidden, and entries past the third are not shown. rewardLables must hold at least three
    /// labels when rewardArr is set. A mine shows the mining panel in place of descLabel, and a
    /// non-mine shows the opposite.
    /// </summary>
    private void CheckMiningComp()
    {
        if (mineData != null)
        {
            int itemCount;
            int i;
            Label tmp;
            string itemCompose;
            if (mineData.rewardArr != null)
            {
                itemCount = mineData.rewardArr.length;
                for (i = 0; i < 3; i++)
                {
                    tmp = rewardLables[i];
                    if (i < itemCount)
                    {
                        itemCompose = (string)mineData.rewardArr[i];

                        tmp.tile.spt = TextureMgr.instance().ItemSpt();
                        tmp.useTile = true;
                        // For example, an entry whose text after the first character is "1234"
                        // shows the tile of item 1234.
                        tmp.TileName = MyItems.GetItemTileName(fortress.Global.INT32(itemCompose.Substring(1)));

                        tmp.SetVisible(true);
                        tmp.txt = string.Empty;
                    }
                    else
                    {
                        tmp.SetVisible(false);
                    }
                }
            }
            else
            {
                foreach (Label tmp1 in rewardLables)
                {
                    tmp1.SetVisible(false);
                }


            }
            UpdateMineTime();
            comUIObjMining.SetVisible(true);
            descLabel.SetVisible(false);
        }
        else
        {
            comUIObjMining.SetVisible(false);
            descLabel.SetVisible(true);
        }
    }

    /// <summary>
    /// Opens the bookmark editor page. The name field is prefilled with originalBookMark, and the
    /// three tags are cleared. The current bottom button 1 visibility, invite visibility and title
    /// are saved so onBMarkBackBtnClick can restore them. The title is swapped for the tile's
    /// coordinates.
    /// </summary>
    private void onBookmarkBtnClick(object @params)
    {
        nc.push(comUIObj3);
        inputTextBookmarkName.LastStr = originalBookMark;
        inputTextBookmarkName.txt = originalBookMark;
        inputTextBookmarkName.inputDoneFunc = new CompilerGenerated.StringFunctionCallable(inputDoneFunc);
        inputTextBookmarkName.hidInput = false;
        labelPlayName.txt = fortress.Data.getArString("Common.PlayerInfo_Title") + ":" + detailInfo.userName;
        tempBottomBtn1Flag = bottomBtn1.visible;
        bottomBtn1.visible = false;
        bottomBtn2.visible = false;
        bottomBtn3.visible = true;
        bottomBtn3.txt = fortress.Data.getArString("Common.Save_Button");
        bottomBtn3.OnClick = (CompilerGenerated.ObjectCallable)onBookmarkSaveBtnClick;
        bookIsFavorite = false;
        bookIsFriendly = false;
        bookIsHostile = false;
        lblTypeTips.txt = fortress.Data.getArString("bookmark.SelectType");
        bookMarkTypeButtomsSetting();
        bookmarkBtn.visible = false;
        bMarkBackBtn.visible = true;
        tempInviteBtnFlag = inviteBtn.visible;
        inviteBtn.visible = false;
        titleBeforeBMark = title.txt;
        title.txt = "(" + slotInfo["xCoord"].Value + "," + slotInfo["yCoord"].Value + ")";
    }

    /// <summary>
    /// Pops the editor page and restores what onBookmarkBtnClick saved. bottomBtn2 is always shown
    /// again, even on layouts that had hidden it.
    /// </summary>
    private void onBMarkBackBtnClick()
    {
        nc.pop();
        bookmarkBtn.visible = true;
        bMarkBackBtn.visible = false;
        inviteBtn.visible = tempInviteBtnFlag;
        title.txt = titleBeforeBMark;
        bottomBtn1.visible = tempBottomBtn1Flag;
        bottomBtn2.visible = true;
        bottomBtn3.visible = false;
    }

    /// <summary>
    /// Runs when name input ends. A name with a comma, quote or double quote, or longer than 20
    /// characters, is replaced by originalBookMark and raises an error. Any other name is kept and
    /// returned unchanged.
    /// </summary>
    protected override string inputDoneFunc(string newStr)
    {
        if (newStr.Contains(",") || newStr.Contains("'") || newStr.Contains("\""))
        {
            inputTextBookmarkName.txt = originalBookMark;
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("bookmark.BookmarkName1"));
            return originalBookMark;
        }
        else if (newStr.Length > 20)
        {
            inputTextBookmarkName.txt = originalBookMark;
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("bookmark.BookmarkName2"));
            return originalBookMark;
        }


        else if (originalBookMark != newStr)
        {
            inputTextBookmarkName.txt = newStr;
            return newStr;
        }
        return newStr;
    }

    /// <summary>
    /// Hands buying or checking energy to MineMgr; the popup stays open.
    /// </summary>
    private void handleBuyEnergy()
    {
        MineMgr.Instance().CheckAddMineEnergy();
    }

    /// <summary>
    /// Both previous-page buttons pop nc. The one on the description page also shows the three
    /// badges that onNextBtnClick hid.
    /// </summary>
    private void onPreBtnSaveClick(object @params)
    {
        nc.pop();
    }

    private void onPreBtnClick(object @params)
    {
        gloryBadge3.SetVisible(true);
        gloryBadge2.SetVisible(true);
        gloryBadge.SetVisible(true);
        nc.pop();
    }

    /// <summary>
    /// Closes the popup and opens the player profile. The profile gets the user's id, name, level,
    /// might, alliance, diplomacy, race and glory from detailInfo, marked as viewed from this
    /// popup.
    /// </summary>
    private void onLabel1BtnClick(object @params)
    {
        //open player info popup
        Dismiss();
        UserDetailInfo userData = new UserDetailInfo();
        userData.userId = fortress.Global.INT32(detailInfo.tileUserId);
        userData.userName = detailInfo.userName;
        userData.userLevel = detailInfo.userLevel;
        userData.might = detailInfo.might;
        userData.allianceName = detailInfo.allianceName;
        userData.allianceDip = detailInfo.allianceDip;
        userData.desc = detailInfo.desc;
        userData.race = detailInfo.userRace;
        userData.allianceId = detailInfo.allianceId;
        userData.viewFrom = UserDetailInfo.ViewFromTilePopUp;
        userData.glory = detailInfo.glory;

        MenuMgr.instance.PushMenu("PlayerProfile", userData, "trans_pop");
    }

    private void onScoutBtnClick(object param)
    {
        Dismiss();
        // A maximum research level of 0 for type 6 blocks scouting with a dialog. Its confirm
        // action looks for a type 11 building: position -1 shows an error, and otherwise that
        // building opens with research shown. Tiles refused by couldBeScout give error err_208.
        // Otherwise the scout menu opens with the tile's coordinates.
        int maxlv = Research.instance().getMaxLevelForType(6);
        int testUniPos = 0;
        if (maxlv == 0)
        {
            ConfirmDialog confirmDialog = MenuMgr.instance.getConfirmDialog();
            confirmDialog.setLayout(600, 400);
            confirmDialog.setTitleY(60);
            confirmDialog.setContentRect(70, 140, 0, 260);
            confirmDialog.setButtonText(fortress.Data.getArString("Common.University"), fortress.Data.getArString("Common.Cancel_Button"));

            string headerString = fortress.Data.getArString("Common.Scout") + " (" + slotInfo["xCoord"].Value + ", " + slotInfo["yCoord"].Value + ")";
            string desc = fortress.Data.getArString("Scout.ResearchNeededDesc");
            Boo.Lang.ICallable continueFunc = (CompilerGenerated.VoidCallable) (() =>
            {
                MenuMgr.getInstance().PopMenu(string.Empty);
                testUniPos = Building.instance().getPositionForType(11);
                if (testUniPos == -1)
                {
                    ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Scout.NoUniversityDesc"));
                }
                else
                {
                    (MenuMgr.instance.GetMenu("AcademyBuilding") as AcademyBuilding).SetOpenReserch(true);
                    Building.instance().openStandardBuilding(11, testUniPos);
                }
            }
            );

            MenuMgr.instance.PushConfirmDialog(desc, headerString, continueFunc, null);
            
        }
        else if(!couldBeScout())
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Error.err_208"));
        }
        else
        {
            Boo.Lang.Hash scoutParam = new Boo.Lang.Hash();
            scoutParam.Add("x", slotInfo["xCoord"].Value);
            scoutParam.Add("y", slotInfo["yCoord"].Value);
            MenuMgr.instance.PushMenu("ScoutMenu", scoutParam
                    , "trans_pop");
        }
    }

    /// <summary>
    /// Carries a title and the troop list to the TileTroopMenu. onViewTroopBtnClick fills the list
    /// only when the wilderness view callback returns.
    /// </summary>
    [System.Serializable]
    public class TileTroopMenuParam
    {
        public string title;
        public UnityScript.Lang.Array troopList;
    }
    /// <summary>
    /// Builds the title from the user name and coordinates, for example "name(12,34)". The menu is
    /// pushed from the callback that Attack.wildernessView calls with the troop list, not right
    /// away.
    /// </summary>
    private void onViewTroopBtnClick(object param)
    {
        Dismiss();
        TileTroopMenuParam menuParam = new TileTroopMenuParam();
        menuParam.title = detailInfo.userName + "(" + detailInfo.x + "," + detailInfo.y + ")";
        Boo.Lang.ICallable wildernessTroopCb = (CompilerGenerated.ArrayCallable) ((UnityScript.Lang.Array troopList) =>
        {
            menuParam.troopList = troopList;

            MenuMgr.instance.PushMenu("TileTroopMenu", menuParam, "trans_pop");
        }
        );
        Attack.instance().wildernessView((string)slotInfo["tileId"].Value, wildernessTroopCb);
    }

    /// <summary>
    /// On a mine with no energy left, the energy check runs in place of the march. Otherwise, after
    /// checkMarch(2), the march menu opens at the tile with type 2.
    /// </summary>
    private void onReinforceBtnClick(object param)
    {
        Dismiss();
        if (mineData != null && MineMgr.Instance().GetEnergyCount() <= 0)
        {
            MineMgr.Instance().CheckAddMineEnergy();
        }
        else if (checkMarch(2))
        {
            Boo.Lang.Hash marchParam = new Boo.Lang.Hash();
            marchParam.Add("x", slotInfo["xCoord"].Value);
            marchParam.Add("y", slotInfo["yCoord"].Value);
            marchParam.Add("type", 2);
            MenuMgr.instance.PushMenu("MarchMenu", marchParam
                , "trans_pop");
        }
    }

    /// <summary>
    /// Same as reinforce but with type 1, and with no energy check.
    /// </summary>
    private void onTransportBtnClick(object param)
    {
        Dismiss();
        if (checkMarch(1))
        {
            Boo.Lang.Hash marchParam = new Boo.Lang.Hash();
            marchParam.Add("x", slotInfo["xCoord"].Value);
            marchParam.Add("y", slotInfo["yCoord"].Value);
            marchParam.Add("type", 1);
            MenuMgr.instance.PushMenu("MarchMenu", marchParam
                , "trans_pop");
        }
    }

    /// <summary>
    /// Reads showCastarProTime from the click parameter. strangerCity sets it to true, and wild and
    /// barbarian set it to false. A null parameter or a missing key leaves it false. The checks
    /// then run in order: mine energy, couldBeAttack, and checkMarch(4). The march menu opens with
    /// type 4 only if all pass.
    /// </summary>
    private void onAttackBtnClick(object param)
    {
        Dismiss();
        bool showCastarProTime = false;
        if (param != null)
        {
            System.Collections.Hashtable ht = param as System.Collections.Hashtable;
            if (ht["showCastarProTime"] != null)
                showCastarProTime = fortress.Global.ToBool(ht["showCastarProTime"]);
        }

        if (mineData != null && MineMgr.Instance().GetEnergyCount() <= 0)
            MineMgr.Instance().CheckAddMineEnergy();
        else if (!couldBeAttack())
        {
            ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Error.err_208"));
        }
        else if (checkMarch(4))
        {
            Boo.Lang.Hash marchParam = new Boo.Lang.Hash();
            marchParam.Add("x", slotInfo["xCoord"].Value);
            marchParam.Add("y", slotInfo["yCoord"].Value);
            marchParam.Add("type", 4);
            marchParam.Add("showCastarProTime", showCastarProTime);
            MenuMgr.instance.PushMenu("MarchMenu", marchParam
                , "trans_pop");
        }
    }

    /// <summary>
    /// Marching to another own city lets the march menu choose among types 1, 2 and 5, with 1
    /// selected first.
    /// </summary>
    private void onMyCityMarchBtnClick(object param)
    {
        Dismiss();
        if (checkMarch(1))
        {
            Boo.Lang.Hash marchParam = new Boo.Lang.Hash();
            marchParam.Add("x", slotInfo["xCoord"].Value);
            marchParam.Add("y", slotInfo["yCoord"].Value);
            marchParam.Add("types", new int[]{1, 2, 5});
            marchParam.Add("defaultSelectType", 1);
            MenuMgr.instance.PushMenu("MarchMenu", marchParam
                , "trans_pop");
        }
    }

    /// <summary>
    /// When Attack.checkOverMarch fails, the error text depends on whether the current city's type
    /// 12 building is at level 10. Both cases return false. Otherwise only type 4 has an extra
    /// requirement: a type 7 building above level 0 in the current city. Every other type passes.
    /// </summary>
    private bool checkMarch(int type)
    {
        if (!Attack.instance().checkOverMarch())
        {
            if (Building.instance().getMaxLevelForType(12, GameMain.instance().getCurCityId()) == 10)
            {
                ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("ModalAttack.MaxMarchLimit"));
                return false;
            }
            else
            {
                ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("ModalAttack.OverMarch"));
                return false;
            }
        }
        else
        {
            switch (type)
            {
                case 4:
                    if (Building.instance().getMaxLevelForType(7, GameMain.instance().getCurCityId()) <= 0)
                    {
                        ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("March.Need_GeneralsQuarters"));
                        return false;
                    }
                    break;
            }
            return true;
        }
    }

    /// <summary>
    /// Refuses tiles whose cached user info has w equal to 2 or 3. A tile with no user info is
    /// always allowed. couldBeScout applies the same rule.
    /// </summary>
    private bool couldBeAttack()
    {
        if (tileUserInfo != null)
        {
            int wildType = fortress.Global.INT32(tileUserInfo["w"]);
            if (wildType == 2 || wildType == 3)
                return false;
        }

        return true;
    }

    private bool couldBeScout()
    {
        if (tileUserInfo != null)
        {
            int wildType = fortress.Global.INT32(tileUserInfo["w"]);
            if (wildType == 2 || wildType == 3)
                return false;
        }

        return true;
    }


    /// <summary>
    /// True from DisplayOldData until Dismiss.
    /// </summary>
    public override bool IsDisplaying()
    {
        return mIsDisplaying;
    }


    /// <summary>
    /// Exposes nc so OnBackBtn and outside callers can check the page stack.
    /// </summary>
    public override INavigatorController getmyNavigator()
    {

        return nc;
    }

    /// <summary>
    /// Filled anew by getDetailInfo for each tile and read by every layout method and button
    /// handler.
    /// </summary>
    public DetailInfo detailInfo = new DetailInfo();
    public Button topRightBtn;
    public Button bookmarkBtn;
    public Button bMarkBackBtn;
    public Button bottomBtn1;
    public Button bottomBtn2;
    public Button bottomBtn3;
    /// <summary>
    /// bottomBtn2's x from the scene, recorded in Awake so each display can undo the centring done
    /// by wild().
    /// </summary>
    private int bottomBtn2OrgX;
    public ComposedUIObj comUIObj1;
    public ComposedUIObj comUIObj2;
    public ComposedUIObj comUIObj3;
    /// <summary>
    /// Default bookmark name and title for the current tile. inputDoneFunc falls back to it when a
    /// typed name is rejected.
    /// </summary>
    private string originalBookMark;
    public Label title;
    public Label topLine;
    public Label bootomLine;
    public Label bgLabel;
    public Label labelRace;
    public Button label1Btn;
    public Label label1;
    public Label label2;
    public Label label3;
    public Label label4;
    public Label label5;
    public Label glory;
    public Label allianceGlory;
    public Label gloryBadge;
    public Label gloryBadge2;
    public Label gloryBadge3;
    public Label bogDescLabel;
    public Button nextBtn;
    public Button preBtn;
    public Label descLabel;
    public Button nextBtnDes;
    public Label mineEnergy;
    public Button btnAddEnergy;
    public Label lblAddEnergyBg;
    public ComposedUIObj comUIObjMining;
    public Label progressBarBg;

    public UnityEngine.Rect PercentBarRect;
    public UnityEngine.Color firstColor;
    public UnityEngine.Color secondColor;
    public Label[] rewardLables;
    public ProgressBar successRateBar;
    public Label stoneIcon;
    public Label loadLabel;
    public Label arrow2Down;
    public Label gainedBg;
    public Label gainedLabel;
    public Label mineTimeRemaining;
    public Label mineRemaining;
    public float loadOffset;
    public float maxGainedX;
    public Label noUserTip;

    public Button preBtnSave;
    public Label labelPlayName;
    public InputText inputTextBookmarkName;
    public Button buttonFavorite;
    public Button buttonFriendly;
    public Button buttonHostile;
    public Label lblbgFavorite;
    public Label lblbgFrendly;
    public Label lblbgHostile;
    public Label lblTypeTips;
    public Button inviteBtn;
    /// <summary>
    /// Kind last configured by setTopRightBtn, used to skip reloading textures for the same kind.
    /// </summary>
    private int topRightBtnType;
    /// <summary>
    /// Slot data from the last DisplayOldData; null until then, which UpdateMineTime and
    /// UpdateMineDisplay check.
    /// </summary>
    private HashObject slotInfo;
    private MineData mineData;
    /// <summary>
    /// Cached user info for the tile owner. couldBeAttack and couldBeScout read its w field.
    /// </summary>
    private HashObject tileUserInfo;
    /// <summary>
    /// Page stack: comUIObj1 is the root, and comUIObj2 and comUIObj3 are pushed by the next and
    /// bookmark buttons.
    /// </summary>
    private NavigatorController nc = new NavigatorController();
    private bool bookIsFavorite;
    private bool bookIsFriendly;
    private bool bookIsHostile;
    private UnityScript.Lang.Array bookMarkTags;
    /// <summary>
    /// State saved by onBookmarkBtnClick and restored by onBMarkBackBtnClick.
    /// </summary>
    private bool tempInviteBtnFlag;
    private string titleBeforeBMark;
    private bool tempBottomBtn1Flag;

    /// <summary>
    /// Pending city found by cityWaitingBuild. onBuildCityBtnClick uses it, and it can only be
    /// reached when it was non-null.
    /// </summary>
    private City waitingBuildCity;

    public int UIDepth;
    private bool mIsDisplaying;
}
