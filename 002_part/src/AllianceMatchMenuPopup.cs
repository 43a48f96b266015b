/*
 * Edits the matchMight and matchLevel limits of an alliance, each turned on by a checkbox with a
 * numeric input. OnPush takes the AllianceVO and sets the title. For non-chairmen it disables the
 * checkboxes and inputs and hides Done. It also loads the current limits, where 0 or less means no
 * limit. btnDone_OnClick sends the checked limits to the server and, on success, writes them into
 * the same AllianceVO, closes the popup and shows a success message.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class AllianceMatchMenuPopup : PopMenu
{
    public ToggleButton cbMight;

    public ToggleButton cbLevel;

    public InputText input_Might;

    public InputText input_Level;

    public Label lbMight;

    public Label lbLevel;

    public Label lblTips;

    public Button btn_Done;

    public SimpleLabel lbDivideline1;

    public SimpleLabel lbDivideline2;

    /// <summary>
    /// Set by OnPush and changed in place by the success callback, so OnPush must run before Done
    /// is pressed.
    /// </summary>
    private AllianceVO alliance;

    /// <summary>
    /// Sets both inputs to number pads. The level input goes through handlerFilterInputFunc, which
    /// caps its value, while the might input uses the shared number filter. The filters are
    /// assigned before Init is called on each input.
    /// </summary>
    public override void Init()
    {
        base.Init();

        (lblTips as SimpleUIObj).txt = fortress.Data.getArString("Alliance.InfoReqDesc");
        (lbMight as SimpleUIObj).txt = fortress.Data.getArString("Common.Might");
        (lbLevel as SimpleUIObj).txt = fortress.Data.getArString("Common.Level");

        (input_Might as InputText).txt = string.Empty;
        (input_Level as InputText).txt = string.Empty;
        (input_Might as InputText).type = TouchScreenKeyboardType.NumberPad;
        (input_Level as InputText).type = TouchScreenKeyboardType.NumberPad;
        (input_Level as InputText).filterInputFunc = new Func<string, string, string>(this.handlerFilterInputFunc);
        (input_Might as InputText).filterInputFunc = new Func<string, string, string>(InputText.FilterInputForNumber);
        (input_Level as InputText).Init();
        (input_Might as InputText).Init();

        (btn_Done as SimpleUIObj).txt = fortress.Data.getArString("Common.Done");
        (btn_Done as Button).OnClick = new Action<object>(this.btnDone_OnClick);
    }

    /// <summary>
    /// An unchecked box sends 0 for its limit, which OnPush later reads back as no limit. For
    /// example, might checked with "3000" and level unchecked sends level 0 and might 3000.
    /// </summary>
    public virtual void btnDone_OnClick(object @params)
    {
        int inputedMatchLevel = 0;
        long inputedMatchMight = 0;
        if (cbMight.selected)
            inputedMatchMight = fortress.Global.INT64(input_Might.txt);
        if (cbLevel.selected)
            inputedMatchLevel = fortress.Global.INT32(input_Level.txt);
        Action<HashObject> successHandler = HandleSuccess;
        UnityNet.UpdateAllianceMatch(inputedMatchLevel, inputedMatchMight, successHandler);

        // Declared after its use, which C# allows for local functions. It captures the two values
        // that were sent, so the stored alliance matches what the server accepted. A reply without
        // a truthy "ok" leaves the popup open and the alliance unchanged.
        void HandleSuccess(HashObject result)
        {
            if ((RuntimeServices.ToBool((result["ok"].Value))))
            {
                alliance.matchLevel = inputedMatchLevel;
                alliance.matchMight = (int)inputedMatchMight;
                MenuMgr.getInstance().PopMenu(string.Empty);
                MenuMgr.instance.PushMessage(fortress.Data.getArString("Common.actionSucess"));
            }
        }
    }

    /// <summary>
    /// param must be an AllianceVO, and its name becomes the title.
    /// </summary>
    public override void OnPush(object param)
    {
        alliance = param as AllianceVO;
        (title as SimpleUIObj).txt = alliance.name;
        if (alliance.isChairman())
        {
            (cbMight as UIObject).SetDisabled(false);
            (cbLevel as UIObject).SetDisabled(false);
            (input_Might as UIObject).SetDisabled(false);
            (input_Level as UIObject).SetDisabled(false);
            (btn_Done as UIObject).SetVisible(true);
        }
        else
        {
            (cbMight as UIObject).SetDisabled(true);
            (cbLevel as UIObject).SetDisabled(true);
            (input_Might as UIObject).SetDisabled(true);
            (input_Level as UIObject).SetDisabled(true);
            (btn_Done as UIObject).SetVisible(false);
        }

        // A limit above 0 checks the box and puts the number in the input; 0 or less leaves the
        // box unchecked and the input empty.
        if (alliance.matchMight > 0)
        {
            (cbMight as ToggleButton).selected = true;
            (input_Might as InputText).txt = RuntimeServices.op_Addition(alliance.matchMight, string.Empty);
        }
        else
        {
            (cbMight as ToggleButton).selected = false;
            (input_Might as InputText).txt = string.Empty;
        }

        // The level limit follows the same rule.
        if (alliance.matchLevel > 0)
        {
            (cbLevel as ToggleButton).selected = true;
            (input_Level as InputText).txt = RuntimeServices.op_Addition(alliance.matchLevel, string.Empty);
        }
        else
        {
            (cbLevel as ToggleButton).selected = false;
            (input_Level as InputText).txt = string.Empty;
        }
    }

    public override void Start()
    {
    }

    public override void Update()
    {
    }

    public override void DrawItem()
    {
        (cbMight as UIObject).Draw();
        (cbLevel as UIObject).Draw();
        (input_Might as UIObject).Draw();
        (input_Level as UIObject).Draw();
        (lbMight as UIObject).Draw();
        (lbLevel as UIObject).Draw();
        (lblTips as UIObject).Draw();
        (btn_Done as UIObject).Draw();
        (lbDivideline1 as UIObject).Draw();
        (lbDivideline2 as UIObject).Draw();
    }

    /// <summary>
    /// Keeps the level input within 0 to 200: the new text is filtered to a numeric string, parsed,
    /// clamped, and 0 is shown as empty. For example, "250" gives "200", "0" gives "" and "45"
    /// stays "45". oldStr is not used.
    /// </summary>
    public virtual string handlerFilterInputFunc(string oldStr, string newStr)
    {
        string newStr2 = fortress.Global.FilterStringToNumberStr(newStr);
        int actualValue = 0;

        if (newStr2 == string.Empty)
            actualValue = 0;
        else
            actualValue = fortress.Global.INT32(newStr2);

        actualValue = (actualValue >= 0) ? actualValue : 0;
        actualValue = (actualValue < 200) ? actualValue : 200;

        return (actualValue != 0) ? RuntimeServices.op_Addition(string.Empty, actualValue) : string.Empty;
    }
}
