/*
 * Shows a popup with one alliance's public details and, for a player who is not in an alliance, a
 * button to ask to join it. OnPush resets the text labels to their bare captions, shows the
 * loading indicator, stores the alliance id and asks the server for the details. The success
 * callback fills the labels, sets the popup title to the alliance name, and colours and enables
 * the join controls by comparing the alliance's might and level limits with the current player.
 * HandlerRequestToJoin sends the request for the id that OnPush stored, so OnPush must run before
 * the button can be clicked.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang.Runtime;

[Serializable]
public class AllianceInfoPopup : PopMenu
{
    public SimpleLabel labelAllianceName;

    public SimpleLabel labelAllianceFounder;

    public SimpleLabel labelAllianceMembersCount;

    public SimpleLabel labelAllianceLevel;

    public SimpleLabel labelAllianceRanking;

    public SimpleLabel labelAllianceMight;

    public SimpleLabel labelAllianceDesc;

    public Label labelJoinAllianceNotice;

    public Button buttonRequestJoin;

    public Label l_ToJoin;

    public Label l_ToJoin_Might;

    public Label l_ToJoin_Level;

    public SimpleLabel line;

    public LoadingLabel waitingLabel;

    /// <summary>
    /// Taken from the "allianceId" entry of the OnPush parameter and reused by
    /// HandlerRequestToJoin, so a join request goes to the alliance that was opened last.
    /// </summary>
    private int currentAllianceId;

    /// <summary>
    /// Places the loading indicator and gives six of the info labels one shared text colour;
    /// labelAllianceLevel is not recoloured here and keeps the style it already has.
    /// </summary>
    public override void Init()
    {
        base.Init();

        (waitingLabel as LoadingLabel).layout = new Rect(240f, 200f, 128f, 128f);
        (waitingLabel as LoadingLabel).Init();

        (labelAllianceDesc as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
        (labelAllianceFounder as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
        (labelAllianceMembersCount as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
        (labelAllianceMight as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
        (labelAllianceName as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
        (labelAllianceRanking as SimpleLabel).mystyle.normal.textColor = new Color(0.30980393f, 0.27058825f, 0.20392157f, 1f);
    }

    /// <summary>
    /// Runs each time the popup is shown. Each label first gets only its caption and ": ", so
    /// nothing from an alliance viewed earlier stays on screen while the request is pending. The
    /// success callback later rebuilds the same captions with the values appended.
    /// </summary>
    public override void OnPush(object param)
    {
        (labelAllianceDesc as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.Description"), ": \n");
        (labelAllianceFounder as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("allianceTitle.title1"), ": ");
        (labelAllianceMembersCount as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("Alliance.Members"), ": ");
        (labelAllianceMight as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.Might"), ": ");
        (labelAllianceName as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("ShowCreateAlliance.AllianceName"), ": ");
        (labelAllianceRanking as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.Ranking"), ": ");
        (labelAllianceLevel as SimpleLabel).txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.Level"), ": ");

        (l_ToJoin as SimpleUIObj).txt = fortress.Data.getArString("Alliance.InfoJoinReqs");

        (title as SimpleUIObj).txt = string.Empty;
        (labelJoinAllianceNotice as Label).SetVisible(false);
        (labelJoinAllianceNotice as SimpleUIObj).txt = fortress.Data.getArString("Alliance.BuildAnEmbassy");
        (buttonRequestJoin as SimpleUIObj).txt = fortress.Data.getArString("Alliance.RequestJoin_Button");

        (l_ToJoin_Might as SimpleUIObj).txt = string.Empty;
        (l_ToJoin_Level as SimpleUIObj).txt = string.Empty;

        (waitingLabel as LoadingLabel).SetVisible(true);
        // param must be a Hashtable that holds an "allianceId" entry; the value is converted with
        // fortress.Global.INT32.
        currentAllianceId = fortress.Global.INT32(((param as Hashtable)["allianceId"]));

        // A member of any alliance sees neither the notice nor the button. For anyone else the
        // notice shows when the highest level of building type 8 is 0, and the button with its
        // click handler shows when that level is 1 or more.
        if (Embassy.instance().isInAlliance())
        {
            (labelJoinAllianceNotice as Label).visible = false;
            (buttonRequestJoin as Button).visible = false;
        }
        else
        {
            int embassyLevel = Building.instance().getMaxLevelForType(8);
            if (embassyLevel == 0)
            {
                (labelJoinAllianceNotice as Label).visible = true;
                (buttonRequestJoin as Button).visible = false;
            }
            else
            {
                (labelJoinAllianceNotice as Label).visible = false;
                (buttonRequestJoin as Button).visible = true;
                (buttonRequestJoin as Button).OnClick = new Action(HandlerRequestToJoin);
            }
        }

        // Runs when the details arrive. Nothing happens unless result["ok"] is truthy, so after a
        // refused reply the loading indicator stays visible and the labels keep their bare
        // captions.
        Action<HashObject> successHandle = (result) =>
        {
            if (RuntimeServices.ToBool((result["ok"].Value)))
            {
                // Each text field is coerced to string when the server sends some other type, so
                // the concatenations below receive a string or null.
                object allianceNameValue = result["allianceInfo"]["allianceName"].Value;
                if ((!(allianceNameValue is string)))
                    allianceNameValue = RuntimeServices.Coerce(allianceNameValue, typeof(string));
                string txtAllianceName = (string)((allianceNameValue != null) ? allianceNameValue : null);

                object leaderNameValue = result["allianceInfo"]["leaderName"].Value;
                if ((!(leaderNameValue is string)))
                    leaderNameValue = RuntimeServices.Coerce(leaderNameValue, typeof(string));
                string txtFounderName = (string)((leaderNameValue != null) ? leaderNameValue : null);

                object memberCountValue = result["allianceInfo"]["number"].Value;
                if ((!(memberCountValue is string)))
                    memberCountValue = RuntimeServices.Coerce(memberCountValue, typeof(string));
                string txtMemberCount = (string)((memberCountValue != null) ? memberCountValue : null);

                object rankingValue = result["allianceInfo"]["ranking"].Value;
                if ((!(rankingValue is string)))
                    rankingValue = RuntimeServices.Coerce(rankingValue, typeof(string));
                string txtAllianceRanking = (string)((rankingValue != null) ? rankingValue : null);

                object mightValue = result["allianceInfo"]["might"].Value;
                if ((!(mightValue is string)))
                    mightValue = RuntimeServices.Coerce(mightValue, typeof(string));
                string txtAllianceMight = (string)((mightValue != null) ? mightValue : null);

                object descriptionValue = result["allianceInfo"]["descript"].Value;
                if ((!(descriptionValue is string)))
                    descriptionValue = RuntimeServices.Coerce(descriptionValue, typeof(string));
                string txtAllianceDesc = (string)((descriptionValue != null) ? descriptionValue : null);

                // The level is read with ToString instead of Coerce, and it becomes an empty
                // string when the "level" node is null.
                string txtAllianceLevel = (result["allianceInfo"]["level"] == null ? string.Empty : ((object)result["allianceInfo"]["level"].Value).ToString());

                // These are the join limits; below, mightLimit is compared with the player's Might
                // and lvlLimit with the player's Title.
                long mightLimit = fortress.Global.INT32(result["allianceInfo"]["mightLimit"]);
                int lvlLimit = fortress.Global.INT32(result["allianceInfo"]["levelLimit"]);

                (waitingLabel as LoadingLabel).SetVisible(false);

                (labelAllianceDesc as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Description"), ": \n"), txtAllianceDesc);
                (labelAllianceFounder as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("allianceTitle.title1"), ": "), txtFounderName);
                (labelAllianceMembersCount as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Alliance.Members"), ": "), txtMemberCount);
                (labelAllianceMight as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Might"), ": "), txtAllianceMight);
                (labelAllianceName as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("ShowCreateAlliance.AllianceName"), ": "), txtAllianceName);
                (labelAllianceRanking as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Ranking"), ": "), txtAllianceRanking);
                (labelAllianceLevel as SimpleLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Level"), ": "), txtAllianceLevel);
                (title as SimpleUIObj).txt = txtAllianceName;
                (labelJoinAllianceNotice as SimpleUIObj).txt = fortress.Data.getArString("Alliance.BuildAnEmbassy");
                (buttonRequestJoin as SimpleUIObj).txt = fortress.Data.getArString("Alliance.RequestJoin_Button");
                // Each requirement line takes the first colour when the player falls short of it
                // and the second when the player meets it. For example, with mightLimit 5000 and a
                // player Might of 4000, the might line gets RGB(255, 48, 48).
                if (SELSARENPlayer.CurrentPlayer.Might < mightLimit)
                    (l_ToJoin_Might as SimpleUIObj).mystyle.normal.textColor = fortress.Global.RGB(255, 48, 48);
                else
                    (l_ToJoin_Might as SimpleUIObj).mystyle.normal.textColor = fortress.Global.RGB(79, 69, 52);
                if (SELSARENPlayer.CurrentPlayer.Title < lvlLimit)
                    (l_ToJoin_Level as SimpleUIObj).mystyle.normal.textColor = fortress.Global.RGB(255, 48, 48);
                else
                    (l_ToJoin_Level as SimpleUIObj).mystyle.normal.textColor = fortress.Global.RGB(79, 69, 52);
                (l_ToJoin_Might as SimpleUIObj).txt = string.Format("{0} {1} {2}", fortress.Data.getArString("Common.Might"), fortress.Data.getArString("Alliance.InfoRequired"), mightLimit);
                (l_ToJoin_Level as SimpleUIObj).txt = string.Format("{0} {1} {2}", fortress.Data.getArString("Common.Level"), fortress.Data.getArString("Alliance.InfoRequired"), lvlLimit);

                // Greys out and disables the button when either limit is above the player's value;
                // it turns blue and enabled only when both are met. With lvlLimit 10 and Title 10
                // the level check passes, because only a strictly greater limit blocks. These
                // settings apply even when OnPush has hidden the button.
                if ((mightLimit > SELSARENPlayer.CurrentPlayer.Might) || (lvlLimit > SELSARENPlayer.CurrentPlayer.Title))
                {
                    (buttonRequestJoin as Button).changeToGrey();
                    (buttonRequestJoin as Button).SetDisabled(true);
                }
                else
                {
                    (buttonRequestJoin as Button).changeToBlue();
                    (buttonRequestJoin as Button).SetDisabled(false);
                }
            }
        };

        Action<string, string> errorHandle = (msg, errorCode) =>
        {
        };


        // Uses the id stored above; until the reply arrives, the loading indicator stays shown.
        UnityNet.GetAllianceInfo(currentAllianceId, successHandle, errorHandle, true);
    }

    /// <summary>
    /// Sends the join request for currentAllianceId with a localized subject and message. When the
    /// response comes back, the ToastMsg.Alliance_RequestJoin text is pushed as a message.
    /// </summary>
    private void HandlerRequestToJoin()
    {
        Action responseHandler = () =>
        {
            string msg = fortress.Data.getArString("ToastMsg.Alliance_RequestJoin");
            MenuMgr.instance.PushMessage(msg);                          // 通过PushMessage来显示提示,而不用PopMenu而再PushMenu
        };

        Alliance.getInstance().reqJoinAlliance(fortress.Data.getArString("HtmlAllianceRequest.SendRequest"), currentAllianceId, fortress.Data.getArString("HtmlAllianceRequest.InterestInJoining"), responseHandler);
    }

    public override void Start()
    {
    }

    /// <summary>
    /// Passes the frame update on to the loading indicator, the only child that is updated here.
    /// </summary>
    public override void Update()
    {
        (waitingLabel as LoadingLabel).Update();
    }

    /// <summary>
    /// Children are drawn in this order, so later ones paint over earlier ones. The loading
    /// indicator is drawn after the join button and before the requirement lines.
    /// </summary>
    public override void DrawItem()
    {
        (labelAllianceName as UIObject).Draw();
        (labelAllianceFounder as UIObject).Draw();
        (labelAllianceMembersCount as UIObject).Draw();
        (labelAllianceLevel as UIObject).Draw();
        (labelAllianceRanking as UIObject).Draw();
        (labelAllianceMight as UIObject).Draw();
        (labelAllianceDesc as UIObject).Draw();
        (line as UIObject).Draw();
        (labelJoinAllianceNotice as UIObject).Draw();
        (buttonRequestJoin as UIObject).Draw();
        (waitingLabel as UIObject).Draw();
        (l_ToJoin as UIObject).Draw();
        (l_ToJoin_Might as UIObject).Draw();
        (l_ToJoin_Level as UIObject).Draw();
    }
}
