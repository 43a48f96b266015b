/*
 * Renders one row of the PVE leaderboard from a RankItem: rank, name and score text, a background,
 * and a click handler bound to the row's data. SetRowData fills the labels and applies the styling
 * once, and Draw only draws. The striped background alternates through a static flag shared by all
 * instances, so the pattern follows the order in which rows receive data.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class BoardItem : FullClickItem
{
	public Label lblRank;
	public Label lblName;
	public Label lbScore;
	public Label lblBack;
	public bool bCurrent = false;
	
	[System.NonSerialized]
	static public bool bStepLine = false;
	Texture2D backWhite;
	Texture2D backBrown;
	Texture2D backCur;
	bool bCur = false;
	public override void Awake ()
	{
		base.Awake ();
	}
	public override void Init ()
	{
	}
	
	public override void SetRowData (object data)
	{
		RankItem t = data as RankItem;
		if(Equals(t, PVELeaderBoard.curItem))//current data
		{
			bCur = true;
		}

		lblRank.txt = t.Rank + "";
		lblName.txt = t.Name;
		lbScore.txt = t.Score + "";
		
		btnDefault.OnClick = new System.Action<object>(onItemClick);
		btnDefault.clickParam = data;
		
		backWhite = TextureMgr.instance().LoadTexture("Textures/UI/PVE/Pve_White") as Texture2D;
		backCur = TextureMgr.instance().LoadTexture("Textures/UI/PVE/Pve_Orange") as Texture2D;
		SetBackBack();
	}

	public override void Update ()
	{
		
	}
	
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		{
			DrawDefaultBtn(); 
			lblBack.Draw();
			lblRank.Draw();
			lblName.Draw();
			lbScore.Draw();
		}
		GUI.EndGroup();
		return 0;
	}
	private void SetBackBack()
	{
		// Default brown text, (108, 72, 38) on the 0–255 scale, is overridden with white only on
		// the current row.
		Color colorBrown = new Color((float)108/255, (float)72/255, (float)38/255, 1);
		lblRank.mystyle.normal.textColor = colorBrown;
		lblName.mystyle.normal.textColor = colorBrown;
		lbScore.mystyle.normal.textColor = colorBrown;
		if(bCur)
		{
			lblBack.SetVisible(true);
			lblBack.mystyle.normal.background = backCur;
			lblRank.mystyle.normal.textColor = new Color(1, 1, 1,1);
			lblName.mystyle.normal.textColor = new Color(1, 1, 1,1);
			lbScore.mystyle.normal.textColor = new Color(1, 1, 1,1);
			// Cleared after use, so a reused row stays highlighted only if its next SetRowData
			// matches the current item again.
			bCur = false;
		}
		else if(bStepLine)
		{
			lblBack.SetVisible(true);
			lblBack.mystyle.normal.background = backWhite;
		}else{
			lblBack.SetVisible(false);
		}
		bStepLine = !bStepLine;
	}
	
	void onItemClick(object param)
	{
		UserDetailInfo playerInfo = new UserDetailInfo();
		RankItem item = param as RankItem;
		playerInfo.userId = fortress.Global.INT32(item.UserId); 
		playerInfo.userName = item.Name; 
		playerInfo.allianceId = fortress.Global.INT32(item.AllianceID); 
		playerInfo.viewFrom = UserDetailInfo.ViewFromLeaderBoard;
	}
}
