/*
 * A row in the Mission menu's list that is either a section title drawn over a background tile or
 * a quest row with its name, an open button and, for finished quests, a claim-reward button.
 * SetRowData copies the title, finished and divider flags from a Mission.MissionItem, and Draw
 * reads them inside a GUI group to pick which controls to paint. Clicking the row asks the Mission
 * menu to push a sub-menu for the row's data. Claiming calls Quests.getReward, and on success a
 * sound plays one second later and the Mission menu refreshes that quest id.
 */
using System;
using Boo.Lang.Runtime;

[System.SerializableAttribute]
public class QuestListItem : FullClickItem
{
    public Label itemTitle;
    public Label itemName;
    public Label itemBtn;
    public Tile titleBg;
    public UnityEngine.Texture2D divideBg;
    public Button btnGetReward;
    public Label labelBG;

    private bool g_isRec;
    private bool g_isTitle;
    private int g_itemId;
    private bool g_isFinished;
    private bool g_needDivideLine;
    private Mission.MissionItem data;
    private int defaultX;
    object questlist;

    public QuestListItem()
	{
        defaultX = 80;
	}
    public override void Init()
    {
        base.Init();
        btnDefault.OnClick = new System.Action(this.handleBtn);
        itemTitle.Init();
        itemName.Init();
        labelBG.Init();
        itemBtn.Init();
        btnGetReward.Init();
        btnGetReward.OnClick = new System.Action(this.handleBtnReward);
        btnGetReward.txt = fortress.Data.getArString("fortuna_gamble.win_claimButton");

        titleBg.spt = TextureMgr.instance().BackgroundSpt();
        titleBg.name = "title bar";

        // The divider starts 8 pixels above the row's bottom and is 12 tall, so it overhangs by 4;
        // with a height of 80 it spans y 72 to 84.
        line.rect = new UnityEngine.Rect(0, rect.height - 8, rect.width, 12);
        btnDefault.rect = new UnityEngine.Rect(0, 0, rect.width, rect.height);
        // The itemBtn label is shown only when running as the iPhone player.
        itemBtn.SetVisible(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer);
    }

    private void handleBtnReward()
    {
        Quests.instance().getReward(g_itemId, new CallableAction(this.getRewardSuccess));
    }

    private void getRewardSuccess()
    {
        // Invoke looks the method up by name with a one-second delay, so renaming playMusic breaks
        // the call without a compile error.
        this.Invoke("playMusic", 1);
        var _ql = MenuMgr.instance.getMenu("Mission") as Mission;
        if(_ql != null)
            _ql.resetDisplayInfor(g_itemId);
    }

    private void playMusic()
    {
        SoundMgr.instance().PlayEffect("quest_complete", false);
    }

    private void handleBtn()
    {
        var _ql = MenuMgr.instance.getMenu("Mission") as Mission;
        if (_ql != null)
            _ql.pushSubMenu(data);
    }

    public override void SetRowData(object _data)
    {
        data = _data as Mission.MissionItem;
        g_isTitle = data.isTitle;
        if (data.needDivideLine)
            g_needDivideLine = true;
        else
            g_needDivideLine = false;
        if (g_isTitle)
        {
            itemTitle.txt = data.title;
        }
        else
        {
            g_itemId = data.id;
            itemName.txt = data.name;
            g_isFinished = data.isFinished;
            
        }
        // Finished rows move the name to Mission.buttonWidth to leave room for the claim button;
        // other rows use defaultX, 80.
        if (g_isFinished)
        {
            itemName.rect.x = Mission.buttonWidth;
            btnDefault.rect.x = 0;
        }
        else
        {
            itemName.rect.x = defaultX;
            btnDefault.rect.x = 0;
        }
    }

    public override int Draw()
    {
        UnityEngine.GUI.BeginGroup(rect);
        if (g_isTitle)
        {
            // The title background is a fixed 640 by 47 regardless of the row's rect.
            titleBg.rect = new UnityEngine.Rect(0, 0, 640, 47);
            titleBg.Draw();
            itemTitle.Draw();
        }
        else
        {
            if(g_isFinished){
                labelBG.Draw();
                btnGetReward.Draw();
            }
            btnDefault.Draw();
            itemName.Draw();
            itemBtn.Draw();
            if (g_needDivideLine)
                line.Draw();
        }
        UnityEngine.GUI.EndGroup();
        return 0;
    }
}
