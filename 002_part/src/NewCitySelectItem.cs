/*
 * Draws one city slot in the city list and wires its clicks to match the slot's state. SetRowData
 * hands a City to InitData, which first hides every optional widget and clears the click handler
 * and grey materials, then re-enables only what the state needs. Living cities get hide-troops
 * controls, an attack flash and either a current-city marker or an enter action. Buildable, locked
 * and upcoming slots are greyed and routed to city creation or the requirements view. The hide
 * switch asks for confirmation in one direction and always ends in SwitchHideStatus, which reports
 * the change to CityQueue.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class NewCitySelectItem : FullClickItem
{
    public Label backFrame, number, cityName, cityIcon, cityFrame;
    public Label blackBar_small, blackBar_big, currentFrame;
    public Label curTxt, hiddenTroopsIcon;

    /// <summary>
    /// Shared text colors: normal for living cities, and grey as the default each row starts from.
    /// </summary>
    [System.NonSerialized]
    static Color normalTxt = fortress.Global.RGB(238, 215, 178);
    [System.NonSerialized]
    static Color greyTxt = fortress.Global.RGB(140, 140, 140);
    public Label shadowLine;
    public Label entryBtn, state_1, state_2, lockTxt, lockIcon;
    public SwitchButton btnOnAndOff;
    /// <summary>
    /// City bound by the last SetRowData call; every click handler acts on it.
    /// </summary>
    City cityInfo;
    public Material GreyMat;
    /// <summary>
    /// Loaded once in Init and swapped onto hiddenTroopsIcon to show whether the city hides its
    /// troops.
    /// </summary>
    private Texture2D hideIcon, unhideIcon;
    public Label redFrame;
    private TweenLabelAlpha tweenLabelAlpha;
    public Color redFrameColor = Color.red;

    /// <summary>
    /// Wraps a System.Action as an ICallable so it can be handed to PushConfirmDialog. Call ignores
    /// its arguments and returns null.
    /// </summary>
    private class CallableAction : ICallable
    {
        private readonly System.Action action;

        public CallableAction(System.Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }

    public override void Init()
    {
        // The red frame's alpha tween must exist on the same GameObject. InitData starts or stops
        // it for each row.
        tweenLabelAlpha = (TweenLabelAlpha)this.redFrame.gameObject.GetComponent(typeof(TweenLabelAlpha));
        btnOnAndOff.Init();
        tweenLabelAlpha.Init();


        hideIcon = TextureMgr.instance().LoadTexture("hide_troop_icon1", TextureType.THRONEROOM_SMALLICON);
        unhideIcon = TextureMgr.instance().LoadTexture("hide_troop_icon2", TextureType.THRONEROOM_SMALLICON);

        backFrame.Background = TextureMgr.instance().LoadTexture("square_black_4", TextureType.THRONEROOM_SMALLICON);
        number.Background = TextureMgr.instance().LoadTexture("number_frame_1", TextureType.THRONEROOM_SMALLICON);
        blackBar_small.Background = TextureMgr.instance().LoadTexture("dark_Gradients", TextureType.THRONEROOM_SMALLICON);
        blackBar_big.Background = TextureMgr.instance().LoadTexture("black_gradient1", TextureType.THRONEROOM_SMALLICON);
        currentFrame.Background = TextureMgr.instance().LoadTexture("square_black2", TextureType.THRONEROOM_SMALLICON);
        shadowLine.Background = TextureMgr.instance().LoadTexture("black_shadow_gradual", TexturePath.GEAR);
        entryBtn.Background = TextureMgr.instance().LoadTexture("button_moreinfo_small2_normal", TexturePath.BUTTON);
        lockIcon.Background = TextureMgr.instance().LoadTexture("pve_lvl_lock", TextureType.THRONEROOM_SMALLICON);
        
        state_1.useTile = true;
        state_1.drawTileByGraphics = true;
        state_1.Sprite = TextureMgr.instance().ElseIconSpt();
        // state_1 draws a tile from the shared icon sprite. The smaller state_2 region sits
        // centred inside it, 15 pixels in on each side (430+15, 80+15, 50-30).
        state_1.Region = new Rect(430, 80, 50, 50);
        state_2.Region = new Rect(445, 95, 20, 20);

        cityFrame.alphaEnable = true;
        blackBar_big.alphaEnable = true;
        // The big bar starts fully opaque and the small one at 0.6. InitData lowers the big bar to
        // 0.4 for living cities.
        blackBar_big.alpha = 1.0f;
        blackBar_small.alphaEnable = true;
        blackBar_small.alpha = 0.6f;

        curTxt.txt = fortress.Data.getArString("Mycity.Current");
        lockTxt.txt = fortress.Data.getArString("Mycity.Lack");
        btnOnAndOff.textOn = fortress.Data.getArString("Mycity.Hide");
        btnOnAndOff.textOff = fortress.Data.getArString("Mycity.Unhide");

        btnOnAndOff.OnClick = new System.Action(handleBtnHideTroop);
    }

    public override int Draw()
    {
        // Widgets draw in this order inside the row's group, so later ones sit on top: backgrounds
        // first, then text and state icons, the tinted red frame, the switch, the full-row button,
        // and the hidden-troops icon last.
        GUI.BeginGroup(rect);
        backFrame.Draw();
        cityFrame.Draw();
        blackBar_big.Draw();
        currentFrame.Draw();
        blackBar_small.Draw();
        cityIcon.Draw();
        number.Draw();
        cityName.Draw();
        curTxt.Draw();
        entryBtn.Draw();
        state_1.Draw();
        state_2.Draw();
        lockIcon.Draw();
        lockTxt.Draw();
        shadowLine.Draw();
        
        if(null != redFrame && redFrame.visible)
        {
            // The frame is tinted through GUI.color, which is then set to white rather than
            // restored to its earlier value.
            GUI.color = redFrameColor;
            redFrame.Draw();
            GUI.color = Color.white;
        }
        btnOnAndOff.Draw();
        btnDefault.Draw();
        hiddenTroopsIcon.Draw();
        GUI.EndGroup();
        return 0;
    }
    public override void SetRowData(object data)
    {
        cityInfo = data as City;
        InitData(cityInfo);
    }
    private void InitData(City cityInfo)
    {
        // Rows are reused for different cities. Every optional widget, the click handler and the
        // grey materials are reset before the state decides what to show.
        currentFrame.SetVisible(false);
        redFrame.SetVisible(false);
        curTxt.SetVisible(false);
        entryBtn.SetVisible(false);
        state_1.SetVisible(false);
        state_2.SetVisible(false);
        lockIcon.SetVisible(false);
        lockTxt.SetVisible(false);
        btnDefault.SetVisible(false);
        btnOnAndOff.SetVisible(false);
        hiddenTroopsIcon.SetVisible(false);
        btnDefault.OnClick = null;
        cityFrame.Mat = null;
        cityIcon.Mat = null;

        // The sequence is shown as the slot number. Sequence 99 is treated as the lake town, and
        // its number is replaced below with CityQueue's MaxCityCnt.
        this.number.txt = string.Empty + cityInfo.citySequence;
        this.number.mystyle.normal.textColor = greyTxt;
        // A named city shows its name with white coordinates via a rich-text color tag. Unnamed
        // slots show a create prompt, with a separate one for sequence 99.
        if (null != cityInfo.cityName)
            this.cityName.txt = string.Format("{0} <color=#ffffff>({1},{2})</color>", cityInfo.cityName, cityInfo.x, cityInfo.y);
        else if (cityInfo.citySequence == 99)
            this.cityName.txt = fortress.Data.getArString("Mycity.CreateLakeTown");
        else
            this.cityName.txt = fortress.Data.getArString("Mycity.CreateNew");

        this.cityName.mystyle.normal.textColor = greyTxt;
        this.btnOnAndOff.SetOn(cityInfo.isHiding);

        // Icon position follows the switch: the hide icon at x 104.2 when on, the unhide icon at x
        // 7.4 when off. SwitchHideStatus uses the same pairs.
        if (this.btnOnAndOff.on)
        {
            this.hiddenTroopsIcon.Background = hideIcon;
            this.hiddenTroopsIcon.rect.x = 104.2f;
        }
        else
        {
            this.hiddenTroopsIcon.Background = unhideIcon;
            this.hiddenTroopsIcon.rect.x = 7.4f;
        }

        if (cityInfo.citySequence == 99)
        {
            this.cityFrame.Background = TextureMgr.instance().LoadLocalTexture("bg_laketown_map1", TextureType.CITY_BG) as Texture2D;
            this.cityIcon.Background = TextureMgr.instance().LoadLocalTexture("pic_laketown_city", TextureType.CITY_BG) as Texture2D;
            this.number.txt = string.Empty + CityQueue.instance().MaxCityCnt;
        }
        else
        {
            this.cityFrame.Background = TextureConfig.instance().LoadLocalTextureByKey("bg_map1", TextureType.CITY_BG);
            this.cityIcon.Background = TextureMgr.instance().LoadLocalTexture("pic_city_" + Datas.instance().getRaceId(), TextureType.CITY_BG) as Texture2D;
        }


        switch (cityInfo.state)
        {
            case CityState.ALIVE:
                this.number.mystyle.normal.textColor = normalTxt;
                this.cityName.mystyle.normal.textColor = normalTxt;
                btnOnAndOff.SetVisible(true);
                this.hiddenTroopsIcon.SetVisible(true);

                // An attacked city pulses its red frame through the alpha tween. Otherwise the
                // tween is stopped, so a reused row does not keep flashing.
                if (cityInfo.bAttacked)
                {

                    tweenLabelAlpha.Play();
                    this.redFrame.SetVisible(true);
                }
                else
                {
                    tweenLabelAlpha.Stop();
                    this.redFrame.SetVisible(false);
                   
                }

                // The current city gets the marker and no click action. Any other living city gets
                // the enter action and a dimmer frame (0.5 versus 0.8).
                if (cityInfo.cityId == GameMain.instance().getCurCityId())
                {
                    this.currentFrame.SetVisible(true);
                    this.curTxt.SetVisible(true);
                    this.cityFrame.alpha = 0.8f;
                    this.blackBar_big.alpha = 0.4f;
                }
                else
                {
                    this.entryBtn.SetVisible(true);
                    this.btnDefault.SetVisible(true);
                    btnDefault.OnClick = new System.Action(this.EnterCity);
                    this.cityFrame.alpha = 0.5f;
                    this.blackBar_big.alpha = 0.4f;
                }
                break;
            case CityState.WAITINGBUILD:
                // bCreat separates slots that can be built now from slots still short of
                // requirements. Buildable slots open the creation popup and show a green icon with
                // an add badge; the others show the lack text and open the requirements view.
                if (cityInfo.bCreat)
                {
                    state_1.TileName = "Multi_city_icon_Green";
                    state_2.Background = TextureMgr.instance().LoadTexture("add", TextureType.THRONEROOM_SMALLICON);
                    btnDefault.OnClick = new System.Action<object>(CreatCity);
                }
                else
                {
                    state_1.TileName = "Multi_city_icon";
                    state_2.Background = TextureMgr.instance().LoadTexture("not-add", TextureType.THRONEROOM_SMALLICON);
                    btnDefault.OnClick = new System.Action(this.ViewCityRequirement);
                    lockTxt.SetVisible(true);

                }
                state_1.SetVisible(true);
                state_2.SetVisible(true);
                btnDefault.SetVisible(true);
                this.cityFrame.alpha = 0.35f;
                // Each of the three non-living states greys the frame and icon with GreyMat at
                // frame alpha 0.35.
                cityFrame.Mat = GreyMat;
                cityIcon.Mat = GreyMat;
                break;
            case CityState.LOCKED:
                state_1.TileName = "Multi_city_icon";
                state_2.Background = TextureMgr.instance().LoadTexture("not-add", TextureType.THRONEROOM_SMALLICON);
                state_1.SetVisible(true);
                state_2.SetVisible(true);
                this.lockTxt.SetVisible(true);
                btnDefault.SetVisible(true);
                btnDefault.OnClick = new System.Action(this.ViewCityRequirement);
                this.cityFrame.alpha = 0.35f;
                cityFrame.Mat = GreyMat;
                cityIcon.Mat = GreyMat;
                break;
            // Upcoming slots get a lock icon and "soon" text but no click action, since btnDefault
            // stays hidden and its handler was cleared above.
            case CityState.INCOMING:
                lockTxt.txt = fortress.Data.getArString("Mycity.Soon");
                lockIcon.SetVisible(true);
                lockTxt.SetVisible(true);
                this.cityFrame.alpha = 0.35f;
                cityFrame.Mat = GreyMat;
                cityIcon.Mat = GreyMat;
                break;
        }

    }

    void CreatCity(object param)
    {
        // A null plainId sends CreatNewCity's OnPush down the plain-picker branch for this slot's
        // city.
        MenuMgr.instance.PushMenu("CreatNewCity", new Hash() { 
            {"plainId",null}, 
            {"buildCity", cityInfo}
        }, "trans_pop");
        // Once the player acts on the slot, its flash flag is cleared and the queue's notice
        // stopped.
        this.cityInfo.flash = false;
        CityQueue.instance().StopNote();
    }

    void EnterCity()
    {

        // Switches the active city first, then closes the list.
        GameMain.instance().changeCity(this.cityInfo.cityId);
        MenuMgr.instance.PopMenu("", "trans_pop");
    }

    void ViewCityRequirement()
    {
        MenuMgr.instance.PushMenu("PlayerInfo", null);
        // The pushed PlayerInfo menu is looked up by name. If found, it is pointed at this slot's
        // requirements through its sequence.
        PlayerInfo playerInfo = (PlayerInfo)MenuMgr.instance.GetMenu("PlayerInfo");
        if (null != playerInfo)
            playerInfo.ViewCity(cityInfo.citySequence);
        this.cityInfo.flash = false;
        CityQueue.instance().StopNote();
    }
    
    void handleBtnHideTroop()
    {
        // When the switch reads off at click time, a confirmation dialog opens. Confirming runs
        // SwitchHideStatus, while cancelling runs CancelSwitchHide; the close button is rewired
        // after the push so it also resets the switch. In the other case the change is applied at
        // once.
        if (btnOnAndOff.on == false)
        {
            ConfirmDialog confirm = MenuMgr.getInstance().getConfirmDialog();
            confirm.setLayout(600, 380);
            confirm.setTitleY(60);
            confirm.SetCloseCancel(true);
            confirm.setContentRect(70, 140, 0, 100);
            MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Mycity.UnhideNotif").Replace("%1$s", cityInfo.cityName), string.Empty, new CallableAction(SwitchHideStatus), new CallableAction(CancelSwitchHide));
            confirm.btnClose.OnClick = new System.Action(CancelSwitchHide);
            return;
        }

        this.SwitchHideStatus();
    }
    
    void SwitchHideStatus()
    {
        // The icon is swapped to match the state being entered. When leaving the hidden state, the
        // top menu is popped first.
        if (cityInfo.isHiding == false)
        {
            this.hiddenTroopsIcon.Background = hideIcon;
            this.hiddenTroopsIcon.rect.x = 104.2f;
        }
        else
        {
            MenuMgr.instance.PopMenu("");
            this.hiddenTroopsIcon.Background = unhideIcon;
            this.hiddenTroopsIcon.rect.x = 7.4f;
        }

        // The flag sent to SanctuaryChange is the value before toggling: "1" if the city was
        // hiding, "0" otherwise. The local flag and the switch are flipped afterwards.
        string value = cityInfo.isHiding ? "1" : "0";
        CityQueue.instance().SanctuaryChange(cityInfo.cityId, value);
        cityInfo.isHiding = !cityInfo.isHiding;
        this.btnOnAndOff.SetOn(cityInfo.isHiding);
    }
    
    void CancelSwitchHide()
    {
        // Puts the switch back to the unchanged isHiding value and pops the dialog.
        this.btnOnAndOff.SetOn(cityInfo.isHiding);
        MenuMgr.instance.PopMenu("");
    }

    public override void Update()
    {

    }
}
