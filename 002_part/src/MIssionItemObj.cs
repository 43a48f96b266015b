/*
 * A quest detail submenu that shows one mission's title, icon, description and reward grid, plus a
 * claim button once the mission is finished. Init positions the fixed children, and setData then
 * loads a quest: it stores the quest id and finished flag, rebuilds the reward grid through
 * getInfor, and picks the icon source from the quest's image setting. getInfor also resizes this
 * object's rect to fit the rewards. The back button and a successful claim both pop the "Mission"
 * menu's submenu, passing true and false respectively.
 */
using System;
using Boo.Lang;
using UnityEngine;
using fortress;

/**
 *  任务描述Menu
 */
[System.Serializable]
public class MIssionItemObj : UIObject
{
    public Label subMenuTitle;
    public Label itemIcon;
    public Label itemDecoration;
    public Label questDescription;
    public Label questReward;
    public Button btnBack;
    public Button btnGetReward;
    public Label divideline;
    public QuestRewardItem rewardItem;
    public ComposedUIObj componentObj;
    public ScrollView scrollSubView;
	
    /// <summary>
    /// Reward list from Quests for the current quest, replaced on every getInfor call.
    /// </summary>
    UnityScript.Lang.Array g_rewards;
    HashObject questlist = null;
    int g_curQuestID = 0;
    /// <summary>
    /// Set by setData; Draw shows btnGetReward and itemDecoration only while it is true.
    /// </summary>
    bool g_isFinished = false;
    Mission.MissionItem data;
    
    public override void Init()
    {
        subMenuTitle.Init();
        itemIcon.Init();
        questDescription.Init();
        questReward.Init();
        divideline.Init();
        itemDecoration.Init();
        
        componentObj.Init();
        
        btnBack.Init();
        btnBack.OnClick = new CompilerGenerated.ObjectCallable(handleBack);
        
        btnGetReward.Init();
        btnGetReward.OnClick = new CompilerGenerated.VoidCallable(this.handleGetReward);
        btnGetReward.rect.y = 400;
        divideline.rect.y = 490;
        questReward.rect.y = 510;
        // Fixed vertical layout; getInfor adds the reward grid height to this 550 offset to get
        // the total height.
        componentObj.rect.y = 550;
        
        questlist = Datas.instance().questlist();
    }
    
    public override int Draw()
    {
        GUI.BeginGroup(this.rect);
        {
            divideline.Draw();
            subMenuTitle.Draw();
            itemIcon.Draw();
            questDescription.Draw();
            questReward.Draw();
            btnBack.Draw();
            componentObj.Draw();
            if(g_isFinished)
            {
                btnGetReward.Draw();
                itemDecoration.Draw();
            }
        }
        GUI.EndGroup();
        return 0;
    }
    
    //获取奖励
    public virtual void handleGetReward()
    {
        // Claims the reward for the quest loaded by setData; on success the callback plays a sound
        // and closes the submenu.
        Quests.instance().getReward(g_curQuestID, new CompilerGenerated.HashObjectCallable(getRewardSuccess));
    }
    
    void getRewardSuccess(HashObject data)
    {
        SoundMgr.instance().PlayEffect("quest_complete", false);
        Mission m = MenuMgr.instance.getMenu("Mission") as Mission;
        if(m != null)
        {
            m.popSubMenu(false);
        }
    }
    
    void handleBack(object _data)
    {
        Mission m = MenuMgr.instance.getMenu("Mission") as Mission;
        if(m != null)
        {
            m.popSubMenu(true);
        }
    }
    
    void getInfor(int curQuestID)
    {
        g_rewards= Quests.instance().rewards(curQuestID);
        componentObj.clearUIObject();
        int index = 0;
        
        for (int i = 0; i < g_rewards.length; i++)
        {
            Quests.DataReward item = g_rewards[i] as Quests.DataReward;
            // Resource rewards with id above 4 are skipped without advancing index, so the grid
            // has no gaps.
            if(item.type == "resource" && item.id > 4)
            {
                continue;
            }
            
            QuestRewardItem questRewardItem = ((UnityEngine.Object) Instantiate(rewardItem) as QuestRewardItem);
            // Two columns of 140-pixel rows: index 0 goes to (40,0), 1 to (330,0), 2 to (40,140)
            // and 3 to (330,140).
            int rowY = 140 * (index / 2);
            
            if(index%2 == 0)
            {
                questRewardItem.rect.x = 40;
                questRewardItem.rect.y = rowY; 
            }
            else
            {
                questRewardItem.rect.x = 330;
                questRewardItem.rect.y = rowY;
            }
            
            index++;
            
            questRewardItem.setData(item);
            
            componentObj.addUIObject(questRewardItem);

        }

        if(index>0)
        {
            // Row count is index/2 rounded up: 3 rewards give (2/2+1)=2 rows, so a height of 280
            // and a rect height of 280+550=830.
            componentObj.rect.height = 140 * ((index - 1) / 2 + 1);
            rect.height = componentObj.rect.height + componentObj.rect.y;
        }
        else
        {
           // With no drawn rewards the grid collapses and this rect ends where the grid would
           // start.
           componentObj.rect.height = 0;
           rect.height = componentObj.rect.y;
        }
    }
    
    /// <summary>
    /// Maps the quest's image type code "a0" to a texture category and sprite sheet: 1 and 15 use
    /// buildings, 2 research, 3 and 4 unit cards, 5 and 6 other icons, and 8 items. Codes 7 and 999
    /// return null because setData loads them as plain textures. Other codes return a tile with no
    /// sprite and category 0.
    /// </summary>
    Tile getTexture(int _id)
    {
        HashObject setting = Datas.instance().questlist();
        HashObject pic = setting["q" + _id]["image"];

        TextureType idx = 0;
        SELSARENSprite spt=null;
        
        Tile myTile = new Tile();
        string picType = pic["a0"].Value as string;
        
        if(picType == "1")
        {
            idx = TextureType.BUILDING;
            spt = TextureMgr.instance().BuildingSpt();
        }
        else if(picType == "2")
        {
            idx = TextureType.TECH;
            spt = TextureMgr.instance().ResearchSpt();
        }
        else if(picType == "3")
        {
            idx = TextureType.CARD;
            spt = TextureMgr.instance().UnitSpt();
        }
        else if(picType == "4")
        {
            idx = TextureType.CARD;
            spt = TextureMgr.instance().UnitSpt();
        }
        else if(picType == "5")
        {
            idx = TextureType.ELSEICON;
            spt = TextureMgr.instance().ElseIconSpt();
        }
        else if(picType == "6")
        {
            idx = TextureType.ELSEICON;
            spt = TextureMgr.instance().ElseIconSpt();
        }
        else if(picType == "7")
        {
        }
        else if(picType == "8")
        {
            idx = TextureType.ITEM;
            spt = TextureMgr.instance().ItemSpt();
        }
        else if(picType == "15")
        {
            idx = TextureType.BUILDING;
            spt = TextureMgr.instance().BuildingSpt();
        }
        else if(picType == "999")
        {
        }

		if(!(picType == "999" || picType == "7"))
		{
	        myTile.spt = spt;
	        // The tile name comes from the image's "a1" value, resolved against the chosen
	        // category.
	        myTile.name = TextureConfig.instance().LoadTileNameFromSetting(pic["a1"].Value as string, idx);
	        return myTile;
		}
        else
        {
            return null;
        }
    }
    
    public virtual void setData(object _data)
    {
        // _data must be a Mission.MissionItem; any other object leaves data null and the next line
        // throws.
        data = _data as Mission.MissionItem;
        g_curQuestID = data.id;
        g_isFinished = data.isFinished;
        // Builds the reward grid first, so the height is set before the icon and texts are filled
        // in.
        getInfor(g_curQuestID);
        HashObject setting = Datas.instance().questlist();
        HashObject pic = setting["q" + g_curQuestID]["image"];
        Tile imgTile = getTexture(g_curQuestID);
        // Clears the previous quest's background and tile flag, so a reused menu does not show a
        // stale icon.
        itemIcon.mystyle.normal.background = null;
        itemIcon.useTile = false;
        string picType = pic["a0"].Value as string;
        if(picType != "999")
        {
            if(picType != "7")
            {
                itemIcon.useTile = true;
                if(imgTile != null)
                {
                    itemIcon.tile = imgTile;
                }
            }
            else
            {
                // Type 7 loads a texture named by "a1" from the map folder, while type 999 below
                // loads one from the button folder.
                itemIcon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/map/" + pic["a1"].Value) as Texture2D;
            }
        }
        else
        {
            itemIcon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/" + pic["a1"].Value) as Texture2D;
        }
		
        // Localized keys are built from the quest id; quest 12, for example, reads
        // "questObjectives.q12" and "questDesc.q12".
        subMenuTitle.txt = Data.getArString("questObjectives." + "q" + g_curQuestID);
        questDescription.txt = Data.getArString("questDesc." + "q" + g_curQuestID);
        questReward.txt = Data.getArString("QuestsModal." +"QuestRewards")+":";
        btnGetReward.txt = Data.getArString("QuestsModal." + "GetReward");
    }
}
