/*
 * Renders one row of the buff list from a Hashtable and counts down its end time. SetRowData picks
 * the icon source, text, goto button and end time, then decides whether the row shows a countdown
 * or the alert text. Update ticks the countdown and asks the "BuffMenu" menu to reset its page
 * when time runs out. Type 7 rows can also show a pulsing light, which stays lit during a glory
 * event until a type 7 goto button has been clicked.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;
using Boo.Lang;

[Serializable]
public class BuffListItem : ListItem
{
    public Label itemIcon;
    public Label itemIconMask;
    public Label itemDescription;
    public Label divideline;
    public Label leftTime;
    public Label leftTimeIcon;
    public Button btnGoto;
    public Label labelGoto;
    public Label alert;
    /// <summary>
    /// Unix time at which the countdown ends. It is the later of the row's endTime and aliBuffTime.
    /// </summary>
    private long g_endTime;
    /// <summary>
    /// True while the countdown is shown. False shows the alert label instead.
    /// </summary>
    private bool g_isDisplayProBar;
    
    private int g_type;
    private int g_id;
    
    private Hashtable m_data;

    #region  光速计划 buf特殊效果光晕
    public Label gloryBufLight;
    float gloryLightDir;
    float gloryLightAlpha;
    /// <summary>
    /// Starts the pulse at its dimmest alpha, rising.
    /// </summary>
    public BuffListItem()
    {
        gloryLightDir = 1;
        gloryLightAlpha = 0.2f;
    }
    #endregion

    public override void Init()
    {
        itemIcon.Init();
        itemDescription.Init();
        leftTime.Init();
        leftTimeIcon.Init();
        divideline.Init();
        alert.Init();
        btnGoto.Init();
        btnGoto.OnClick = handleClick;
        labelGoto.Init();
    }
	
    private void handleClick()
    {
        object param = BuffAndAlert.instance().getSubMenuInfor(g_type, g_id);
        (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).pushSubMenu(param);
        // Marks the type 7 detail as seen, so later CheckGloryBuffEffect calls hide the light.
        if (g_type == 7)
        {
            BuffAndAlert.instance().checkedGloryBufDetail = true;
        }
    }

    private void CheckGloryBuffEffect(int buffType)
    {
        if (buffType == 7 
            && BuffAndAlert.instance().hasGloryEvent 
            && !(BuffAndAlert.instance().checkedGloryBufDetail))
        {
            this.gloryBufLight.SetVisible(true);
           
        }
        else
        {
            this.gloryBufLight.SetVisible(false);
            }
    }

    private void updateGloryLight()
    {
        if (this.gloryBufLight.isVisible())
        {
            // Alpha moves 1 per second between 0.2 and 1, so each half of the pulse lasts about
            // 0.8 seconds. The bound checks only reverse the direction, so alpha can pass a bound
            // by one frame's step.
            this.gloryLightAlpha += Time.deltaTime * this.gloryLightDir;
            if (this.gloryLightAlpha >= 1)
            {
                this.gloryLightDir = -1;
            }
            else if (this.gloryLightAlpha <= 0.2f)
            {
                this.gloryLightDir = 1;
            }
        }
    }
    public override int Draw()
    {
        GUI.BeginGroup(this.rect);

        itemIcon.Draw();
        itemDescription.Draw();
        
        if (g_isDisplayProBar)
        {
            leftTime.Draw();
            leftTimeIcon.Draw();
        }
        else
        {
            alert.Draw();
        }

        btnGoto.Draw();
        labelGoto.Draw();

        divideline.Draw();

        GUI.EndGroup();

        //光效
        this.gloryBufLight.alpha = this.gloryLightAlpha;
        // The light is drawn after EndGroup, so its rect is in the parent's coordinates. That is
        // why SetRowData offsets it from this.rect.
        this.gloryBufLight.Draw();

        return 0;
    }
    public override void Update()
    {
        if (g_isDisplayProBar)
        {
            // At exactly the end second the text still shows zero. Once that second has passed,
            // the row switches to the alert and the menu page is reset; this happens only once
            // because the flag is cleared first.
            if (g_endTime - GameMain.unixtime() >= 0)
            {
                leftTime.txt = fortress.Global.timeFormatStr(g_endTime - GameMain.unixtime());
            }
            else
            {
                g_isDisplayProBar = false;
                (MenuMgr.getInstance().GetMenu("BuffMenu") as BuffMenu).resetMenuPage();
            }
        }

        this.updateGloryLight();
    }

    public override void SetRowData(object data)
    {
        m_data = data as Hashtable;
        g_type = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(m_data["type"]);
        g_id = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(m_data["itemId"]);

        // Type 6 loads a texture named from itemId. Other types use the tile name in "path".
        if (g_type == 6)
        {
            itemIcon.useTile = false;
            itemIcon.mystyle.normal.background = TextureMgr.instance().LoadTexture(string.Format("Textures/UI/icon/buff_{0}", g_id)) as Texture2D;
        }
        else
        {
            itemIcon.useTile = true;
            itemIcon.tile.spt = TextureMgr.instance().ElseIconSpt();
            itemIcon.tile.name = (string)m_data["path"];
        }

        itemDescription.txt = m_data["description"] + "";

        g_endTime = Boo.Lang.Runtime.RuntimeServices.UnboxInt64(m_data["endTime"]);
        // Example: endTime 1000 and aliBuffTime 1500 give a countdown to 1500.
        if (fortress.Global.INT64(m_data["aliBuffTime"]) > fortress.Global.INT64(m_data["endTime"])) {
            g_endTime = Boo.Lang.Runtime.RuntimeServices.UnboxInt64(m_data["aliBuffTime"]);
        }

        if (Boo.Lang.Runtime.RuntimeServices.ToBool(m_data["canClick"]))
        {
            btnGoto.SetVisible(true);
            // The goto label shows only on iPhone, while the button shows on any platform whenever
            // canClick is true.
            labelGoto.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
        }
        else
        {
            btnGoto.SetVisible(false);
            labelGoto.SetVisible(false);
        }

        alert.txt = (string)m_data["alert"];

        // A countdown is shown only when some time remains. An end time at or before now shows the
        // alert text from the start.
        if (g_endTime - GameMain.unixtime() > 0)
        {
            leftTime.txt = fortress.Global.timeFormatStr(g_endTime - GameMain.unixtime());
            g_isDisplayProBar = true;
        }
        else
        {
            g_isDisplayProBar = false;
        }

        this.CheckGloryBuffEffect(g_type);
        // These coordinates are relative to the parent, not this row, because the light is drawn
        // outside this row's group.
        this.gloryBufLight.rect.x = this.rect.x + 8;
        this.gloryBufLight.rect.y = this.rect.y - 20;
    }
}
