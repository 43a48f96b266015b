/*
 * Displays one spend-and-get reward row in a list. SetRowData fills the title, spending
 * requirement, name, description, quantity and icon from a reward object, and colours the claim
 * button by the claim count. Clicking claim or preview sends the stored reward to the handler
 * delegate as a ClaimReward or PreviewReward action. Init binds these click handlers.
 */
using System;
using UnityEngine;

[Serializable]
//manage the ui of sbu page itme
public class SpendNGetRewardItemCtrl : ListItem {
    public Label titleBack;
    public Label quantity;
    public Label itemName;
    public Button btnPreview;
    public Label backgroundImage;
    public ItemPic itemPic;

    private fortress.eventCenter.SpendNGetReward reward;

    [NonSerialized]
    public static string ACTION_CLAIM_REWARD = "ClaimReward";

    [NonSerialized]
    public static string ACTION_PREVIEW_REWARD = "PreviewReward";

    public override void Init()
    {
        btnSelect.Init();
        btnSelect.txt = fortress.Data.getArString("EventCenter.ClaimBtn");
        btnSelect.OnClick = new Action(OnClickClaim);
        btnPreview.Init();
        btnPreview.OnClick = new Action(OnClickPreview);
    }

    public override int Draw()
    {
        // A hidden row draws nothing and returns 0; a drawn row returns -1.
        if (!visible)
        {
	  return 0;
        }

        // Children are drawn in order inside the row's rect, so later ones, such as the buttons,
        // sit on top.
        GUI.BeginGroup(rect);

        backgroundImage.Draw();
        titleBack.Draw();
        title.Draw();
        itemName.Draw();
        itemPic.Draw();
        description.Draw();
        btnSelect.Draw();
        quantity.Draw();
        btnPreview.Draw();


        GUI.EndGroup();

        return -1;
    }

    public override void SetRowData(object data)
    {
        reward = data as fortress.eventCenter.SpendNGetReward;

        string str = SpendNGetHelper.GetRewardTitle(reward);

        string require = null;
	
        // The requirement is worded either as a gem amount or as a percentage, depending on
        // showGems.
        if (reward.showGems)
	    require = string.Format(fortress.Data.getArString("EventCenter.SpendXMithril"), fortress.Global.NumSimlify(reward.requireGems));
        else
	    require = string.Format(fortress.Data.getArString("EventCenter.SpendXPercent"), SpendNGetHelper.FormatPercent(reward.requirePercent));

        // The requirement is added inside a rich-text color tag, so it shows in its own colour.
        str = str + " <color=#46301cff>" + require + "</color>";

        title.txt = str;

        itemName.txt = SpendNGetHelper.GetRewardName(reward);
	
        description.txt = SpendNGetHelper.GetRewardDesc(reward);

        UnityEngine.Debug.Log("Common.Quantity:" + fortress.Data.getArString("Common.Quantity"));

        quantity.txt = fortress.Data.getArString("Common.Quantity") + ": " + reward.claimCount;
 
        itemPic.SetId(reward.itemId);
        UpdateClaimButtonColor();
    }

    private void OnClickClaim()
    {
        if (handlerDelegate != null)
        {
            handlerDelegate.handleItemAction(ACTION_CLAIM_REWARD, reward);
        }
    }

    private void OnClickPreview()
    {
        if (handlerDelegate != null)
        {
            handlerDelegate.handleItemAction(ACTION_PREVIEW_REWARD, reward);
        }
    }

    private void UpdateClaimButtonColor()
    {
        // A positive claim count turns the button blue; zero or below turns it grey.
        if (reward.claimCount > 0)
        {
	    btnSelect.changeToBlue();
        }
        else
        {
	    btnSelect.changeToGrey();
        }
    }
}
