/*
 * Provides two pieces of immediate-mode GUI. WorldItem fills a world-list row from a WorldInfo in
 * SetRowData and draws it. Its button signs up to that world, after a confirmation for test
 * worlds, then stores the new world and restarts the game. PopMenu is a modal menu base: Init sets
 * up the close button, frame, mask and tiled background, resetLayout derives the background area
 * from that tile, and Draw renders everything scaled before restoring GUI color and matrix.
 */
using System;
using Boo.Lang;
using UnityEngine;
using fortress;

[Serializable]
public class WorldItem : ListItem {
    public Label playerName = null;
    public Label time = null;
    public WorldInfo worldInfo = null;
    public Label curWorld = null;
    /// <summary>
    /// True when this row is the player's current world; Draw then shows the current-world label
    /// instead of the button, and UpdateData refreshes the name.
    /// </summary>
    private bool bCurWorld = false;
    public ToggleButton toggle = null;
    public Label seperateLine = null;
    public Label population = null;
    public Label capactityPre = null;
    public SimpleLabel l_bg = null;
    public Label playerLevel = null;
    public override void SetRowData( object data ) {
        worldInfo = data as WorldInfo;
        title.txt = worldInfo.worldName;
        playerName.txt = worldInfo.playerName;
        time.txt = worldInfo.worldDate;
        bCurWorld = (worldInfo.worldId == Datas.instance().worldid());
        curWorld.txt = Data.getArString("Common.CurrentWorld");
        capactityPre.txt = Data.getArString("ChangWorld.Capacity") + ":";
        // A non-null playerName means the player already has a role there, so the button reads
        // Return and shows the level; otherwise it reads Create.
        if( worldInfo.playerName != null ) {
            btnSelect.txt = Data.getArString("Common.Return");
            playerLevel.txt = Data.getArString("Common.Level") + ": " + worldInfo.playerLevel;
            playerLevel.SetVisible(true);
        }
        else {
            btnSelect.txt = Data.getArString("Common.Create");
            playerLevel.SetVisible(false);
        }
        btnSelect.OnClick = ReturnWorld;
        // A positive race appends its number to the icon path, e.g. race 2 loads "w_51_3_1_2";
        // zero or less uses the base icon.
        if(worldInfo.playerRace > 0)
            icon.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/ui/map/w_51_3_1_" + worldInfo.playerRace,TextureType.ICON);
        else
            icon.mystyle.normal.background = TextureConfig.instance().LoadTextureByPath("Textures/ui/map/w_51_3_1",TextureType.ICON);
        // Levels 0, 1, 2 map to low, medium, high in green, yellow, red; any other value leaves
        // the label's text and color as they were.
        int pop = worldInfo.population;
        if(pop == 0) //LOW:绿色
        {
            population.txt = Data.getArString("ChangWorld.CapacityLow");
            population.mystyle.normal.textColor = new Color(0f,1f,0f,1f);
        }
        else if(pop == 1)//MEDIUM:黄色
        {
            population.txt = Data.getArString("ChangWorld.CapacityMedian");
            population.mystyle.normal.textColor = new Color(1f,1f,0f,1f);
        }
        else if(pop == 2)//HIGH:红色
        {
            population.txt = Data.getArString("ChangWorld.CapacityHigh");
            population.mystyle.normal.textColor = new Color(248f/255f,26f/255f,26f/255f,1f);
        }
        // Places the population label 5 px right of the capacity prefix, e.g. prefix at x 100 with
        // width 80 gives x 185.
        float x = capactityPre.rect.x + capactityPre.GetWidth() + 5 ;
        population.rect.x = x;
    }

    public override int Draw() {
        // The group makes every child rect relative to the row's rect.
        GUI.BeginGroup( rect );
        l_bg.Draw();
        icon.Draw();
        capactityPre.Draw();
        population.Draw();
        title.Draw();
        playerName.Draw();
        time.Draw();
        playerLevel.Draw();
        if( !bCurWorld )
            btnSelect.Draw();
        else
            curWorld.Draw();
        GUI.EndGroup();
        return -1;
    }
    
    public override void UpdateData() {
        if( bCurWorld ) {
            // Reads the name under key "u" plus the player id, e.g. id 42 reads
            // seed["players"]["u42"]["n"].
            HashObject seed = GameMain.instance().getSeed();
            playerName.txt = (string)seed["players"]["u" + Datas.instance().tvuid()]["n"].Value;
        }
    }
    
    private void ReturnWorld( object param ) {
        // Passed to signup so the server knows a new role is being created, which is the case when
        // the world has no player name.
        bool firstCreate = false;
        if (worldInfo.playerName == null)
            firstCreate = true;
        // Normal worlds sign up at once; test worlds sign up only if the confirmation dialog is
        // accepted.
        if(!worldInfo.isTest)
            UnityNet.signup( worldInfo.worldId, SwitchWorldOk, null, firstCreate );
        else
        {
            ConfirmDialog confirm = MenuMgr.instance.getConfirmDialog();
            confirm.setLayout(600, 460);
            confirm.setTitleY(40);
            confirm.setContentRect(70,140,0,460);
            confirm.setDefaultButtonText();
            string msg = Data.getArString("SpeciallWorld.Entrance_Desc");
            string title = Data.getArString("SpeciallWorld.Entrance_Title");
            MenuMgr.instance.PushConfirmDialog(msg,title,new CallableAction(()=>{
                UnityNet.signup( worldInfo.worldId, SwitchWorldOk ,null,firstCreate);
            }),null);
        }
    }

    private void SwitchWorldOk() {
        // Logs out with the current id before the world changes, then stores world, city scene
        // level and city order 1; the restart reloads the game into the new world.
        NativeCaller.getInstance().RoleLogout(Datas.instance().tvuid().ToString());
        Datas.instance().setWorldid( worldInfo.worldId );
        Datas.instance().setScenceLevel(GameMainCS.CITY_SCENCE_LEVEL);
        Datas.instance().saveCityOrder(1);                
        GameMain.instance().restartGame();
    }
}



[Serializable]
public class PopMenu : Menu
{
    public Label backLabel     = null;
    public SimpleLabel frameLabel    = null;
    public SimpleLabel mask          = null;
    public Rect backRect;
    
    /// <summary>
    /// When true, the close button covers the full 640x960 area and is drawn outside the menu
    /// group, so taps outside the menu close it.
    /// </summary>
    public bool OutRectClose   = false;
    
    protected virtual void InitCloseBtn()
    {
        int marginRight = 8;
        int marginTop   = 11;
        if(btnClose) {
            if(OutRectClose)
                btnClose.rect = new Rect(0,0,640,960);
            else {
                // Top-right 80x80 button with an 8 px right margin, e.g. menu width 600 gives x
                // 512.
                btnClose.rect             = new Rect(this.rect.width - 80 - marginRight, 0, 80, 80);
                if(btnClose.mystyle.normal.background != null) {
                    // Overflow lets a larger texture spill past the 80x80 hit area, e.g. a 120 px
                    // wide texture extends 20 px left; zero borders keep it from being sliced.
                    btnClose.mystyle.overflow.left   = ((Texture2D)btnClose.mystyle.normal.background).width  - 100;
                    btnClose.mystyle.overflow.bottom = ((Texture2D)btnClose.mystyle.normal.background).height - 100;
                    btnClose.mystyle.overflow.top    = -marginTop;
                    btnClose.mystyle.overflow.right  = -marginRight;
                    btnClose.mystyle.border.left     = 0;
                    btnClose.mystyle.border.bottom   = 0;
                    btnClose.mystyle.border.top      = 0;
                    btnClose.mystyle.border.right    = 0;
                }
            }
            // Re-enabled here because OnPop disables it.
            btnClose.SetDisabled(false);
            btnClose.OnClick          = delegate(){ 
                // In full-screen mode a touch inside the menu's rect is ignored, so only outside
                // taps pop the menu.
                if(OutRectClose && rect.Contains(InputUtil.GetSingleTouch()))
                    return;
                MenuMgr.instance.PopMenu(""); 
            };
        }
    }

    public override void Init()
    {
        InitCloseBtn();

        frameLabel.Sys_Constructor();
        // The frame is 2 px wider and 5 px taller than the menu; the 68 px border keeps its
        // corners unstretched.
        frameLabel.mystyle.border = new RectOffset(68, 68, 68, 68);
        frameLabel.rect.x = 0;
        frameLabel.rect.y = 0;
        frameLabel.rect.width = rect.width + 2;
        frameLabel.rect.height = rect.height + 5;
        // Default textures load only when none was assigned.
        if(frameLabel.mystyle.normal.background == null)
            frameLabel.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/popup1_transparent");
        
        mask.Sys_Constructor();
        if(mask.mystyle.normal.background == null)
            mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");

        bgStartY = 0;

        // The tile is stretched to menu width at a fixed 112 px height, which resetLayout divides
        // by, so this must precede it.
        bgMiddleBodyPic.name = "ui_paper_bottom";
        bgMiddleBodyPic.rect = bgMiddleBodyPic.spt.GetTileRect("ui_paper_bottom");
        Rect bgRect = bgMiddleBodyPic.rect;
        bgRect.width = (rect.width - 0);
        bgMiddleBodyPic.rect = bgRect;
        bgRect = bgMiddleBodyPic.rect;
        bgRect.height = 112;
        bgMiddleBodyPic.rect = bgRect;

        resetLayout();
    }

    public override void OnPop()
    {
        if(btnClose != null)
        {
            // Disabling the button on pop blocks repeated close clicks while the menu leaves.
            btnClose.SetDisabled(true);
        }
    }

    public virtual void resetLayout()
    {
        backRect = new Rect(15, 5, rect.width - 28,rect.height - 10);
        // E.g. menu height 500 gives backRect height 490, and 490/112 + 1 truncates to 5 tiles.
        repeatTimes = (int)((backRect.height) / bgMiddleBodyPic.rect.height + 1);
        frameLabel.rect.x = 0;
        frameLabel.rect.y = 0;
        frameLabel.rect.width = rect.width + 2;
        frameLabel.rect.height = rect.height + 5;
    }

    public override int Draw()
    {
        if(!visible)
            return -1;
        // A disabled menu still repaints but returns 0 on every other event, ignoring input.
        if(this.disabled && Event.current.type != EventType.Repaint) 
            return 0;
        DrawMask();
        Color old = GUI.color;        
        Matrix4x4 oldm = GUI.matrix;
        // The scale is applied on top of the current matrix, and the old matrix and color are
        // restored at the end.
        Matrix4x4 M = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1.0f));
        GUI.matrix = M * oldm;
        GUI.color = m_color;
        GUI.BeginGroup(this.rect);
        DrawBackground();
        DrawTitle();
        DrawItem();

        // The frame is drawn after the items so it overlays their edges; DrawCoverFrame is a hook
        // drawn after it.
        frameLabel.Draw();

        DrawCoverFrame();
        // Inside the group the button uses menu-relative coordinates; in full-screen mode it is
        // drawn after EndGroup so its rect is screen-relative.
        if(!OutRectClose)
            btnClose.Draw();
        GUI.EndGroup();
        if(OutRectClose)
            btnClose.Draw();

        GUI.color = old;
        GUI.matrix = oldm;
        return -1;
    }

    public virtual void DrawCoverFrame()
    {
    }

    public override void OnPush( object param ) {
        PlayModalOpen();
    }

    public override void DrawBackground()
    {
        // The background only paints, so non-repaint events are skipped.
        if(Event.current.type != EventType.Repaint)
            return;
        GUI.BeginGroup(backRect);
        DrawMiddleBg((int)backRect.width);
        GUI.EndGroup();
    }

    public override void DrawMask()
    {
        Color old = GUI.color;
        // The mask is tinted to 50% black behind the menu.
        GUI.color = new Color(0f,0f,0f,0.5f);
        mask.Draw();
        GUI.color = old;
    }

    public override void DrawTitle()
    {
        if(title)
            title.Draw();
    }
}
