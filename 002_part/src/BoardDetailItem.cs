/*
 * Renders one row of the PVE tier detail list from a RankConfig, comparing it with
 * PVELeaderBoard.curRank and curItem. SetRowData works out the row's flags, icon texture and
 * status text once per data assignment. Draw then copies those values onto the labels and applies
 * the current-row styling on every frame before drawing inside the item's rect. Init loads the
 * highlight texture and hides the three level labels, which only the current row can reveal, so it
 * must run before rows are drawn.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class BoardDetailItem : FullClickItem
{
	public Label lbIcon;
	public Label lblName;
	public Label lbScore;
	public Label lblBack;
	public Label lblLevel1;
	public Label lblLevel2;
	public Label lblLevel3;
	public Label lblCur;
	
	Texture2D backCur;
	public bool bCurrent = false;
	
	Texture2D iconTex;
	string nameStr;
	string nameScore;
	float iconScale = 1.5f;
	bool bHigh = false;
	bool bBegining = false;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Init()
	{
		backCur = TextureMgr.instance().LoadTexture("Textures/UI/PVE/Pve_Orange") as Texture2D;
		lblLevel1.SetVisible(false);
		lblLevel2.SetVisible(false);
		lblLevel3.SetVisible(false);
		bHigh = false;
		bBegining = false;
	}
	
	private void SetBackBack()
	{
		lbScore.mystyle.normal.textColor = new Color(0, 0, 0,1);
		if(bCurrent)
		{
			lblBack.mystyle.normal.background = backCur;
			lbScore.mystyle.normal.textColor = new Color(1, 1, 1,1);
			// The current row keeps the three level labels hidden when it is the level-1 tier or
			// the beginning tier (the last config entry).
			if(!bHigh && !bBegining)
			{
			lblLevel1.SetVisible(true);
			lblLevel2.SetVisible(true);
			lblLevel3.SetVisible(true);
			}
		}
	}
	public override void SetRowData(object data)
	{
		RankConfig t = data as RankConfig;
		if(t.name == PVELeaderBoard.curRank.name)
		{
			bCurrent = true;
			lblCur.SetVisible(true);
		}
		else
		{
			bCurrent = false;
			lblCur.SetVisible(false);
		}
		// Level 1 gets the enlarged icon; bHigh is set here but cleared only by Init.
		if(t.level == 1)
			bHigh = true;
    	UnityScript.Lang.Array rankConfig = PVELeaderBoard.GetPVEConfig();
		nameStr = fortress.Data.getArString(t.name);
		string tileName = PVELeaderBoard.GetRankIconName(t.name);
		iconTex = TextureMgr.instance().LoadTexture("Textures/UI/PVE/" + tileName) as Texture2D;
		if(t.level == rankConfig.length)
		{
			nameScore = fortress.Data.getArString("PVERank.BeginTier");
			bBegining = true;
		}
		else if(t.name == PVELeaderBoard.curRank.name)//current
		{
			nameScore = fortress.Data.getArString("PVERank.CurTier");
		}
		else if(t.level > PVELeaderBoard.curRank.level)
		{
			nameScore = fortress.Data.getArString("PVERank.PassedTier");
		}
		else if(t.level <= PVELeaderBoard.curRank.level -1)
		{
    		RankItem curItem = PVELeaderBoard.curItem;
			// Amount still needed for this tier. For example, a curItem.Rank of 500 and a scoreTo
			// of 300 gives 200.
			int needScore = curItem.Rank - t.scoreTo;
			nameScore = fortress.Data.getArString("PVERank.NextTier", (fortress.KArray)new int[] { needScore });
		}
		else
		{
			nameScore = string.Empty;
		}
	}
	
	private void SetLabelValue()
	{
		lbScore.txt = nameScore;
		lblName.txt = nameStr;
		lbIcon.mystyle.normal.background = iconTex;
		// Both boxes share a horizontal centre of 55 (15+80/2 and 25+60/2), so the larger icon
		// grows around the same point.
		if(bHigh)
			lbIcon.rect = new Rect(15, 15, 80, 80);
		else
			lbIcon.rect = new Rect(25, 27, 60, 60);
		lblLevel1.mystyle.normal.background = iconTex;
		lblLevel2.mystyle.normal.background = iconTex;
		lblLevel3.mystyle.normal.background = iconTex;
	}
	
	public override int Draw ()
	{
		SetLabelValue();
		SetBackBack();
		GUI.BeginGroup(rect);
		{
			lblBack.Draw();
			lbIcon.Draw();
			lblName.Draw();
			lbScore.Draw();
			lblLevel1.Draw();
			lblLevel2.Draw();
			lblLevel3.Draw();
			lblCur.Draw();
			line.Draw();
		}
		GUI.EndGroup();
		
		return 0;
	}
}
