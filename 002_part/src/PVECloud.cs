/*
 * Animated cloud that drifts across a chapter view and fades away, or puffs out when clicked.
 * Update runs a state machine on curState. In it, firstShow fades in and then becomes normal, and
 * normal moves the cloud by speed until it nears an edge. Fadeout, or rumble after a click, then
 * lowers alpha until the reset state asks the parent ChapterSub to reset its clouds. reset puts
 * the cloud back into normal at its starting size, and Draw paints the icon with curAlpha as its
 * GUI alpha.
 */
using UnityEngine;

[System.Serializable]
public class PVECloud : UIObject {
    public enum cloudState{
        normal,
        fadeout,
        invisible,
        rumble,
        firstShow,
        disapear,
        reset,
    };
    public Button icon;
    private cloudState curState;
    public float speed;
    public ChapterSub parentCS;
    private Vector2 curRect = Vector2.zero;
    /// <summary>
    /// Icon size captured in Init, so the growth during a rumble can be undone.
    /// </summary>
    private Vector2 initWH = Vector2.zero;
    private float rumbleRate;
    private int rumbleDir;
    private float curAlpha;
    private float scale;
    private Color originalColor;
    private float endPosX;
    
    public override void Init()
    {
        parentCS = null;
        icon.OnClick = clickCloud;
        curAlpha = 1.0f;
        scale = 1.0f;
        initWH.x = icon.rect.width;
        initWH.y = icon.rect.height;
        // The cloud stays hidden until a state is set from outside.
        visible = false;
        curState = cloudState.invisible;
    }
    public virtual void setAlpha(float param)
    {
        curAlpha = param;
    }
    public virtual void setState(cloudState param)
    {
        curState = param;
    }
    public virtual cloudState getState()
    {
        return curState;
    }
    void clickCloud(object param)
    {
        curState = cloudState.rumble;
        // Disabling the icon stops further clicks from restarting the rumble; reset enables it
        // again.
        icon.SetDisabled(true);
    }
    public override void Update()
    {
        switch (curState)
        {
        case cloudState.firstShow:
            visible = true;
                // Fades in at 0.7 alpha per second, so going from 0 to 1 takes about 1.4 s.
                curAlpha  += (0.7f * Time.deltaTime);
            if(curAlpha >= 1.0f)
            curState = cloudState.normal;
            curRect.x = rect.x;
            curRect.y = rect.y;
            updatePos();
            break;
        case cloudState.normal:
            visible = true;
            curRect.x = rect.x;
            curRect.y = rect.y;
            updatePos();
            break;
        case cloudState.rumble:
            updateRumble();
            break;
        case cloudState.fadeout:
            updateAlpha();
            break;
        case cloudState.invisible:
            visible = false;
            break;
        case cloudState.disapear:
            visible = true;
            // Fades at the same rate as firstShow, then ends in invisible instead of reset.
            curAlpha -= (0.7f * Time.deltaTime);
            if (curAlpha <= 0)
            curState = cloudState.invisible;
            curRect.x = rect.x;curRect.y = rect.y;
            updatePos();
            break;
        case cloudState.reset:
            // The reset state does nothing else and repeats every frame until the parent reports
            // that clouds can be reset.
            if (parentCS != null && parentCS.canResetClouds())
                parentCS.resetClouds();
            break;
        default:
            break;
        }
    }
    public virtual void UpdateEndX()
    {
        if (parentCS != null)
            endPosX = parentCS.baseCloudRectW;
    }
    public virtual void reset(Vector2 pos, float nsp)
    {
        rect.x = pos.x;
        rect.y = pos.y;
        speed = nsp;
        curAlpha = 1.0f;
        rumbleRate = 0.26f;
        scale = 1.0f;
        rect.height = 300;
        rect.width = 600;
        icon.rect.width = initWH.x;
        icon.rect.height = initWH.y;
        icon.SetDisabled(false);
        curState = cloudState.normal;
    }
    void updatePos()
    {
        UpdateEndX();
        // SmoothStep clamps t = Time.time to 1 once the first second of play has passed, so it
        // returns the end value and the cloud moves speed*deltaTime pixels per frame.
        rect.x = Mathf.SmoothStep(curRect.x,curRect.x + speed * Time.deltaTime,Time.time);
        // With positive speed the cloud fades 200 px before the parent's base cloud width; with
        // negative speed it fades once x passes -240.
        if((speed > 0 && rect.x > endPosX - 200) ||
            (speed < 0 && rect.x < -240))
        {
            curState = cloudState.fadeout;
        }
    }
    void updateRumble()
    {        
        rumbleRate -= Time.deltaTime;
        // Fades at 1.2 per second, so from full alpha the rumble lasts about 0.83 s while the
        // cloud drifts up and left and grows by 500x130 px per second.
        curAlpha  -= (1.2f * Time.deltaTime);
        
        rect.x -= (180 * Time.deltaTime);
        rect.y -= (50 * Time.deltaTime);
        rect.width += (500 * Time.deltaTime);
        rect.height += (130 * Time.deltaTime);
        
        icon.rect.width += (500 * Time.deltaTime);
        icon.rect.height += (130 * Time.deltaTime);
        if(curAlpha <= 0)
        {
           
            icon.rect.width = initWH.x;
            icon.rect.height = initWH.y;
            curState = cloudState.reset;
        }
        
    }
    void updateAlpha()
    {
        curAlpha  -= (0.5f * Time.deltaTime);
        // Fades at 0.5 per second, so about 2 s from full alpha to reset.
        if(curAlpha<= 0)
            curState = cloudState.reset;
    }
 
    public override int Draw()
    {
        
        if(!visible)
            return 0;
        GUI.BeginGroup(rect);
            // The GUI alpha is replaced by curAlpha for the icon and then restored, so later
            // drawing is unaffected.
            originalColor = GUI.color;
            float tAlpha = curAlpha;
            Color tCol = GUI.color;
            tCol.a = tAlpha;
            GUI.color = tCol;
            icon.Draw();
            GUI.color = originalColor;
        GUI.EndGroup();
        return 0;
    }
}
