/*
 * Shows an alliance's description and lets the chairman edit it. OnPush takes an AllianceVO and
 * picks a mode: chairmen start with the input field and a Done button, while other members see a
 * read-only label and a tip, with the button hidden. btnDone_Click switches between viewing and
 * editing. Leaving edit mode sends the text to the server. DrawItem draws every widget, and each
 * widget's visible flag decides whether it shows.
 */
using UnityEngine;
using UnitySNS;
using SELSAREN;
using SELSAREN.DataTable;


[System.Serializable]
public class AllianceDesPopup : PopMenu
{
    public Label lblDes;
    public InputText input_des;
    public Label lblTips;
    public SimpleLabel lineTop;
    public SimpleLabel lineBottom;
    public Button btnDone;

    int currentAllianceId;
    AllianceVO alliance;

    /// <summary>
    /// True while the input field is showing; btnDone_Click branches on it and then flips it.
    /// </summary>
    bool editing = false;

    public override void Init()
    {
        base.Init();
        title.txt = fortress.Data.getArString("Common.Description");
        btnDone.OnClick = new System.Action(btnDone_Click);
        btnDone.txt = fortress.Data.getArString("Common.Edit");
        lblTips.txt = fortress.Data.getArString("Alliance.CanNotChangeDescription");
        input_des.type = TouchScreenKeyboardType.Default;
    }


    public override void OnPush(object param)
    {
        // The push parameter is expected to be the AllianceVO; its description fills both the
        // label and the input field.
        alliance = param as AllianceVO;

        lblDes.txt = alliance.description;
        input_des.txt = alliance.description;

        lblDes.visible = true;
        lineBottom.SetVisible(true);

        // Chairmen open straight into edit mode, so their first click on the button saves.
        if (alliance.isChairman())
        {
            editing = true;
            lblDes.visible = false;
            input_des.visible = true;
            btnDone.SetVisible(true);
            lblTips.SetVisible(false);
            btnDone.txt = fortress.Data.getArString("Common.Done");
        }
        else
        {
            editing = false;
            lblDes.visible = true;
            input_des.visible = false;
            btnDone.SetVisible(false);
            lblTips.SetVisible(true);
            btnDone.txt = fortress.Data.getArString("Common.Edit");
        }

    }

    void btnDone_Click()
    {
        if (editing)
        {
            input_des.visible = false;
            lblDes.visible = true;
            lineBottom.SetVisible(true);
            btnDone.txt = fortress.Data.getArString("Common.Edit");
            // Runs when the server replies. The label and the cached alliance change only when
            // "ok" is true, so on failure the label keeps the previous description.
            UnitySNS.notifyHandler callback = delegate(HashObject result)
            {
                if (Boo.Lang.Runtime.RuntimeServices.ToBool(result["ok"].Value))
                {
                    lblDes.txt = input_des.txt;
                    alliance.description = input_des.txt;
					
					string message = fortress.Data.getArString("Common.actionSucess");
					MenuMgr.instance.PushMessage(message);
                }
            };
            // A null or empty field is sent as an empty string.
            string input = "";
            if (input_des.txt != null && input_des.txt != "")
            {
                input = input_des.txt;
            }

            UnityNet.UpdateAllianceDes(alliance.allianceId, input, callback);
        }
        else
        {
            input_des.visible = true;
            lblDes.visible = false;
            lineBottom.SetVisible(false);
            btnDone.txt = fortress.Data.getArString("Common.Done");
        }
        // Flipped after either branch, so the next click takes the other branch.
        editing = !editing;
    }

    public override void Start()
    { 
    }

    public override void Update()
    { 
    }

    public override void DrawItem()
    {
        lblDes.Draw();
        input_des.Draw();
        lineTop.Draw();
        lineBottom.Draw();
        btnDone.Draw();
        lblTips.Draw();
    }
}
