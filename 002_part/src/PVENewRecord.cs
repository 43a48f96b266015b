/*
 * Shows the popup for a map cleared for the first time or a new map high score. OnPush reads a
 * HashObject holding a mode, a MapScore and an optional campaign type, then fills the title, the
 * per-level score list and the starting map score. After two seconds the score starts rolling up
 * to the new total. Draw pulses the alpha of the light layers, while Update advances the
 * rotations, the score animation and the list. When the popup pops, a pending roll-up is cancelled
 * and the report for the highlighted level is opened.
 */
using fortress;
using UnityEngine;

[System.Serializable]
public class PVENewRecord : PopMenu, IEventHandler {
    public Label BG;
    public Label trophy;
    public Label titleBg;
    public ImageNumber mtitle;
    public RotateUI lightBGtoRight;
    private int alphaLR;

    public RotateUI lightBGtoLeft;
    private int alphaLL;

    public RotateUI shineRight;
    /// <summary>
    /// Phase for the pulsing light alpha in Draw; it cycles within 0.6 up to 1.4.
    /// </summary>
    private float shineRightAlpha;

    public RotateUI shineLeft;
    private int shineLeftAlpha;

    public ScrollList detailList;
    public PVELevelScoreItem levelScoreItem;

    public Label lineInMiddle;
    public Label title2Detail;
    public Label scoreTxtLabel;
    public Label congratuLabel;

    public PVEScore Score;
    /// <summary>
    /// initScore is shown at once, and newMScore is the total that addScore counts up to.
    /// </summary>
    private long initScore;
    private long newMScore;
    /// <summary>
    /// Set false on each push and true two seconds later by EnableClose.
    /// </summary>
    private bool canClose;
    public Button defaultBtn;

    private int mode;
    private MapScore m_data;
    /// <summary>
    /// Stays 0 unless the pushed data has a campaignType key; it is passed to OpenReport when the
    /// popup pops.
    /// </summary>
    private int m_campaignType = 0;
    //runtime
    public override void Init() {
        int a = 0;
        // Loads the black square only when the mask has no texture yet.
        if(mask.mystyle.normal.background == null)
            mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
        shineRightAlpha = 1.0f;
        shineLeftAlpha = a;
        shineRight.InitSpeed(60, 1);
        shineLeft.InitSpeed(60, -1);

        lightBGtoRight.InitSpeed(32, 1);
        lightBGtoLeft.InitSpeed(32, -1);

        // List rows are built with levelScoreItem as the template.
        detailList.Init((ListItem)levelScoreItem);
        Score.InitBigNumber(23, 34, 52, PVEScore.Mode.imageNumBig);
        Score.Init(PVEScore.Mode.imageNumBig);
        defaultBtn.OnClick = closeMenu;

        m_scale = 1f;
        m_data = null;
        m_campaignType = 0;
    }

    private void closeMenu() {
        MenuMgr.instance.PopMenu(string.Empty);
    }

    public override void OnPush(object param) {
        float a = 0.6f;
        var obj = param as HashObject;
        if(obj == null)
            return;
        SoundMgr.instance().PlayEffect("quest_complete", false);
        // A mode of 1 means the map was cleared for the first time; any other value shows the
        // new-record title and text.
        mode = Global.INT32(obj["mode"].Value);
        m_data = obj["info"].Value as MapScore;
        if (obj.Contains("campaignType"))
            m_campaignType = (int)obj["campaignType"].Value;

        // Without MapScore data the title, list and timers below are not set up.
        if(m_data == null)
            return;
        if(mode == 1)
            mtitle.Init("map clear");
        else
            mtitle.Init("new record");

        title2Detail.txt = Data.getArString("Pve.LevelScores");
        congratuLabel.txt = (mode == 1) ? Data.getArString("Pve.MapClearedFirstTime") : Data.getArString("Pve.NewMapHighScore");

        detailList.Clear();

        initScore = (long)m_data.lMapScore;
        newMScore = (long)m_data.newMapScore;

        // Both timers fire after two seconds: addScore starts the roll-up from initScore to
        // newMScore, and EnableClose sets canClose.
        this.Invoke("addScore", 2f);
        this.Invoke("EnableClose", 2);
        Score.setValue((ulong)initScore);
        detailList.SetData(m_data.lScores);
        shineRightAlpha = a;
        alphaLR = (int)a;
        alphaLL = (int)a;
        (defaultBtn as UIObject).SetDisabled(false);
        canClose = false;
        lightBGtoRight.Begin();
        lightBGtoLeft.Begin();
        shineRight.Begin();
        shineLeft.Begin();
    }

    private void EnableClose() {
        canClose = true;
    }

    private void addScore() {
        // Animates only while this popup is still the current menu, so a popup closed or covered
        // before the timer fires does nothing.
        var cur = MenuMgr.instance.GetCurMenu() as PVENewRecord;
        if(cur != null) {
            long addscore = Global.INT64(newMScore);
            Score.setScore((ulong)addscore);
            Score.Begin();
        }
    }

    public override int Draw() {
        if(!visible) return 0;

        if(disabled && Event.current.type != EventType.Repaint) return 0;

        DrawMask();

        Color old = GUI.color;
        var luaMatrix = GUI.matrix;
        Matrix4x4 pivote = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1));
        GUI.matrix = pivote * luaMatrix;

        GUI.BeginGroup(rect);
        BG.Draw();

        float oldAlpha = GUI.color.a;
        float calculatedAlpha;
        // Advances 0.6 per second and wraps from 1.4 back to 0.6. Values above 1 fold back as 2 -
        // x, so alpha rises from 0.6 to 1 and falls back to 0.6 about every 1.33 seconds.
        shineRightAlpha += 1.2f * 0.5f * Time.deltaTime;
        if(shineRightAlpha >= 2 - 0.6f)
            shineRightAlpha = (0.6f);

        if(shineRightAlpha > 1)
            calculatedAlpha = 2 - shineRightAlpha;
        else if(shineRightAlpha >= 1.2f * 0.5f)
            calculatedAlpha = shineRightAlpha;
        else
            calculatedAlpha = 0;    //for calculatedAlpha may be used without initializing

        Color shineColor = GUI.color;
        shineColor.a = calculatedAlpha;
        GUI.color = shineColor;
        lightBGtoRight.Draw();
        lightBGtoLeft.Draw();

        // Only the two light layers use the pulsed alpha; everything after them draws with the
        // original alpha.
        Color restoredColor = GUI.color;
        restoredColor.a = oldAlpha;
        GUI.color = restoredColor;
        trophy.Draw();
        titleBg.Draw();
        mtitle.Draw();

        shineRight.Draw();
        shineLeft.Draw();

        scoreTxtLabel.Draw();
        congratuLabel.Draw();
        Score.Draw();

        lineInMiddle.Draw();
        title2Detail.Draw();
        detailList.Draw();

        defaultBtn.Draw();
        GUI.EndGroup();

        GUI.matrix = luaMatrix;
        return 0;
    }

    public override void Update() {
        shineRight.Update();
        shineLeft.Update();
        lightBGtoRight.Update();
        lightBGtoLeft.Update();

        Score.Update();
        detailList.Update();
    }

    private void OpenClick2Close() {
        (defaultBtn as UIObject).SetDisabled(false);
    }

    public override void DrawMask() {
        Color old = GUI.color;

        GUI.color = new Color(0, 0, 0, 0.64f);
        mask.Draw();

        GUI.color = old;
    }

    private bool isClickUIObject(Vector2 mousePos) {

        if(BG.isVisible()) {
            int left = (int)(BG.rect.x * Screen.width / 640f);
            int top = (int)(BG.rect.y * Screen.height / 960f);
            int width = (int)(BG.rect.width * Screen.height / 640f);
            int height = (int)(BG.rect.height * Screen.height / 960f);

            if((mousePos.x > left) && (mousePos.x <= left + width) && (mousePos.y > top) && (mousePos.y <= top + height)) {
                return true;
            }
        }

        return false;
    }

    public override void OnPopOver() {
        detailList.Clear();
        Score.Clear();
        // Stops a pending roll-up from firing after close, then opens the highlighted level's
        // report in the stored campaign type.
        CancelInvoke("addScore");
        (defaultBtn as UIObject).SetDisabled(false);
        if(m_data != null) {
            long id = m_data.getHilightItem().lId;
            m_data.OpenReport(id,m_campaignType);
        }

        mtitle.Clear();
    }

    public override void handleItemAction(string action, object param) {

    }
}
