/*
 * Drives a small march indicator drawn over a PVE level. SetData binds a march and a level, and
 * shows the sword, the red backdrop and the composed object while the march status is 1 or 5. Init
 * must run first, because it loads the sword and sandglass frame textures that the per-frame
 * Update animates. Update keeps the sword animation going while the status stays 1 or 5 and hides
 * the parts otherwise. Draw renders the parts with the sword rotated about its own centre by
 * targetrotation. The time, curFrameIndex, direction and m_state fields are shared by the sword
 * loop and the sandglass flip sequence, so SetData resets all of them.
 */
using UnityEngine;

[System.Serializable]
public class LvlAddition : UIObject {
    /// <summary>
    /// Phases of the sandglass sequence: stay steps through the frames, and rotate spins the sword
    /// label before the next pass.
    /// </summary>
    public enum state {
        rotate,
        stay
    }
    
    public Label lName;
    public Button btnDefalut;
    public Label timeRemaining;
    public Label arrow;
    public Label sword;
    public Label redBG;
    public bool TxtRight = false;   
    private MarchVO mvo;
    private PVELevel curLInfo;
    /// <summary>
    /// Countdown in seconds to the next frame or to the end of a flip. Every animation here reads
    /// and writes it, so time left over from one carries into the next.
    /// </summary>
    private float time;
    private int imgCount = 8;
    private int glassimgCount = 7;
    private int curFrameIndex = 1;
    private float stayTime = 0.6f;
    private state m_state;
    /// <summary>
    /// Either +1 or -1, the way the sandglass frames step; it flips at each end of the range.
    /// </summary>
    private int direction;
    /// <summary>
    /// Degrees of rotation applied to the sword in Draw; the sandglass sequence moves it between 0
    /// and 180.
    /// </summary>
    private float targetrotation;
    private UnityScript.Lang.Array textures;
    private UnityScript.Lang.Array timeTexture;
    public ComposedUIObj com;
    public UnityScript.Lang.Array swordTexs;
    public UnityScript.Lang.Array glassTexs;
    
    public virtual void SetData(MarchVO mdata,PVELevel lInfo)
    {
        mvo = mdata;
        
        curLInfo = lInfo;
        // Status 1 and status 5 take the same visible branch; any other status, or no march, hides
        // the indicator.
        if(mvo != null && mvo.marchStatus == 1)
        {
            com.SetVisible(true);
            sword.SetVisible(true);
            redBG.SetVisible(true);
            setTimeVisible(false);
        }
        else if (mvo != null && mvo.marchStatus == 5)
        {
            com.SetVisible(true);
            setTimeVisible(false);
            sword.SetVisible(true);
            redBG.SetVisible(true);
        }
        else{
            redBG.SetVisible(false);
            com.SetVisible(false);
            sword.SetVisible(false);
        }
        time = 0;
        direction  = 1;
        curFrameIndex = 1;
        // The button is rebound on every call so that it acts on the march just set.
        btnDefalut.OnClick = speedUpmarch;
        m_state = state.stay;
        targetrotation = 0;
    }

    public override void Init()
    {
        redBG.SetVisible(false);
        com.SetVisible(false);
        sword.SetVisible(false);
        curFrameIndex = 1;
        // Frames load as fight_1 to fight_8 and Sandglass1 to Sandglass7; a missing resource is
        // stored as a null entry, not skipped.
        swordTexs = new UnityScript.Lang.Array();
        for(int i = 1;i <= imgCount;i++)
        {
            var tex  = Resources.Load("Textures/UI/PVE/fight_" + i) as Texture;
            swordTexs.Add(tex);
        }
        glassTexs = new UnityScript.Lang.Array();
        for(int i = 1;i <= glassimgCount;i++)
        {
            var tex  = Resources.Load("Textures/UI/PVE/Sandglass" + i) as Texture;
            glassTexs.Add(tex);
        }
    }
    

    public override int Draw()
    {
        if(!visible)
            return 0;
        GUI.BeginGroup(rect);
        float a = GUI.color.a;
        Matrix4x4 nowMatrix;
        // sword
        Vector2 swordHalf = new Vector2(sword.rect.x + sword.rect.width * 0.5f,sword.rect.y + sword.rect.height * 0.5f);
        // The pivot is the sword's centre. Its offset from the group origin is kept, while the
        // origin itself is mapped through the current GUI.matrix, so the pivot lands where the
        // transformed GUI draws the sword.
        Vector2 swordPoint = GUIUtility.GUIToScreenPoint(swordHalf);
        Vector2 guiPos = GUIUtility.GUIToScreenPoint(Vector2.zero);
        swordPoint -= guiPos;
        nowMatrix = GUI.matrix;
        guiPos =  nowMatrix * new Vector4(guiPos.x,guiPos.y,0.0f,1.0f);
        swordPoint += guiPos;
        // Translate to the pivot, rotate about z, then translate back; this is applied in front of
        // the existing GUI matrix, so the spin happens after the current transform.
        Matrix4x4 myMatrix = Matrix4x4.TRS(swordPoint,  Quaternion.Euler(0,0,targetrotation),Vector3.one)  * Matrix4x4.TRS(-swordPoint,Quaternion.identity,Vector3.one);
        float oldalpha = a;

        Color tmpCol = GUI.color;
        // The backdrop is drawn at a fixed alpha of 0.4, which replaces the current alpha rather
        // than scaling it; the old alpha is restored before the sword is drawn.
        float alpha = 0.4f;
        tmpCol.a = alpha;
        GUI.color = tmpCol;

        redBG.Draw();
        tmpCol = GUI.color;
        tmpCol.a = oldalpha;
        GUI.color = tmpCol;
        // Only the sword is drawn with the rotated matrix.
        GUI.matrix = myMatrix * nowMatrix;
        sword.Draw();
        // The matrix is restored so that com is drawn unrotated.
        GUI.matrix = nowMatrix;
        com.Draw();
        GUI.EndGroup();
        return 0;
    }
    
    public override void Update()
    {
        if (mvo != null)
        {
            int status = mvo.marchStatus;
            if (status == 1 || status == 5)
            {
                // If a sandglass frame is still set as the background, the plain swords texture is
                // put back before the fight frames resume.
                if(sword.mystyle.normal.background != null && sword.mystyle.normal.background.name.Contains("Sandglass"))
                    sword.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/swords") as Texture2D;
                if(timeRemaining.visible)
                    setTimeVisible(false);
                playAnimation();
            }
            else{
                redBG.SetVisible(false);
                com.SetVisible(false);
                sword.SetVisible(false);
            }
        } else  
        {
            // With no march, the sword label is left as it is; only the backdrop and com are
            // hidden.
            redBG.SetVisible(false);
            com.SetVisible(false);
        }
    }
    private void setTimeVisible(bool param)
    {
        timeRemaining.SetVisible(param);
        arrow.SetVisible(param);
    }
    public override void Clear()
    {
        // Empties both frame lists; the animations then find zero entries and stop assigning
        // textures until Init reloads them.
        glassTexs.Clear();
        swordTexs.Clear();
    }
    private void updateTimeGlass()
    {
        switch(m_state)
        {
            case state.stay:
                playTimeAnim();
                break;
            case state.rotate:
                rotate();
                break;
        }
        
    }

    private void rotate()
    {
        // Spins at 360 degrees per second against the 0.5 s budget set on entry, so each flip
        // turns about 180 degrees: for example, 0 to about 180 snaps to 180, then 180 to about 360
        // snaps to 0.
        targetrotation += 360 * Time.deltaTime;
        time -= Time.deltaTime;
        if(time < 0)
        {
            // The snap removes frame-time drift, so the sword rests exactly upright or upside
            // down.
            if(targetrotation > 160 && targetrotation < 200)
                targetrotation = 180;
            else if(targetrotation > 300)
                targetrotation = 0;
            m_state =  state.stay;
        }
        
    }

    private void playTimeAnim()
    {
        time -= Time.deltaTime;
        // The sandglass uses a 40x53 rect and the fight loop a 60x60 one, so each animation
        // rewrites the shared rect on every frame.
        sword.rect.x = 49.7f;
        sword.rect.y = 41.7f;
        sword.rect.width = 40;
        sword.rect.height = 53;
        if(time < 0)
        {
            // Every 1/8 s the frame moves one step in the current direction. Passing either end
            // pins the index, starts a 0.5 s rotation and reverses direction, giving 1 up to 7, a
            // flip, 7 down to 1, and another flip.
            curFrameIndex += 1 * direction;
            if(curFrameIndex > glassimgCount || curFrameIndex >= glassTexs.length)
            {
                curFrameIndex = glassimgCount;
                m_state = state.rotate;
                time = 0.5f;
                direction = -1;
            }
            else if(curFrameIndex < 1 || curFrameIndex <= 0)
            {
                curFrameIndex = 1;
                m_state = state.rotate;
                time = 0.5f;
                direction = 1;
            }
            else{
                // The period is added rather than reset, which keeps the average frame rate steady
                // when a frame overshoots.
                time += (1.0f / 8.0f);
                int n = 0;
                if(glassTexs != null)
                    n = glassTexs.length;
                else
                    return;
                if(curFrameIndex >= n || curFrameIndex < 0)
                    curFrameIndex = 0;
                // curFrameIndex is 1-based, hence the -1 when indexing the list.
                if(n > 0)
                    sword.mystyle.normal.background = glassTexs[curFrameIndex - 1] as Texture2D;
            }
        }
    }

    private void playAnimation()
    {
        time -= Time.deltaTime;
        sword.rect.x = 36.1f;
        sword.rect.y = 41.4f;
        sword.rect.width = 60;
        sword.rect.height = 60;
        targetrotation = 0;
        // Advances one frame every 1/12 s and wraps to 1. With eight loaded textures the length
        // test fires at 8, so the index cycles from 1 to 7.
        if(time  < 0)
        {
            curFrameIndex ++;
            if(curFrameIndex > imgCount || curFrameIndex >= swordTexs.length)
                curFrameIndex = 1;
           
            time += (1.0f / 12.0f);
            int n = 0;
            if(swordTexs != null)
                n = swordTexs.length;
            else
                return;
            if(curFrameIndex >= n || curFrameIndex < 0)
                curFrameIndex = 0;
            if(n > 0)
                sword.mystyle.normal.background = swordTexs[curFrameIndex - 1] as Texture2D;
        }
    }
    private void speedUpmarch()
    {
        // Only status 1 opens the speed-up menu, passing the march as its parameter; a status-5
        // march is shown, but a click does nothing.
        if(mvo != null && mvo.marchStatus == 1)
        {
            MenuMgr.instance.PushMenu("SpeedUpMenu",mvo,"trans_pop");
        }
    }
    private string timeFormat(long ut)
    {
        // The input is in seconds, and a TimeSpan tick is 100 ns, hence the factor of 10,000,000.
        // Parts are not zero-padded: 3725 gives 1:2, 125 gives 2:5, 45 gives 45s and 0 gives an
        // empty string.
        System.TimeSpan span = new System.TimeSpan(ut * 10000000);
        int hour = Mathf.FloorToInt((float)span.TotalHours);
        if(hour > 0)
            return hour + ":" + span.Minutes;
        else
        {
            if(span.Minutes < 1)
            {
                if(span.Seconds < 1)
                {
                    return string.Empty;
                }
                else
                    return span.Seconds + "s";
            }
            else{
                return span.Minutes + ":" + span.Seconds;
            }
        }
    }
}
