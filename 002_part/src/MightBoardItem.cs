/*
 * Renders one row of either the might leaderboard (MightItem) or the glory leaderboard (GloryVo),
 * choosing layout and field mapping by the data's exact runtime type. SetRowData repositions the
 * labels, fills the text and icon, and binds the default button to the row data. Clicking pushes
 * the PlayerProfile menu for that player. Both layout methods set the same label positions, so a
 * reused row switches cleanly between the two types.
 */
using UnityEngine;
using fortress;
using fortress.Models.Glory;

[System.Serializable]
public class MightBoardItem : FullClickItem
{
	public Label lblRank;
	public Label lblName;
	public Label lblAllianceName;
	public Label lblMight;
	public Label lblBuff;
	public Label lblRaceIcon;
	
	public override void Awake ()
	{
		base.Awake ();
	}
	
	public override void SetRowData (object data)
	{
		// Matching uses exact type equality, so a subclass matches neither branch and the row
		// keeps its previous content; null data throws at GetType.
		if(typeof(MightItem)== data.GetType())
		{
			SetDisplayForMight();
			SetRowDataForMightItem(data);
		}				
		else if(typeof(GloryVo)== data.GetType())
		{
			SetDisplayForGlory();
			SetRowDataForGlory(data);
		}
		
	}
	
	private void SetDisplayForGlory()
	{
		this.lblRank.rect.x = 25;
		this.lblName.rect.x = 160;
		this.lblAllianceName.rect.x = 160;
		this.lblMight.rect.x = 340;
		// Glory rows move the badge left to x=70 and show the buff label, while might rows put the
		// race icon at x=120 and hide it.
		this.lblRaceIcon.rect.x = 70;
		lblBuff.visible = true;
		
	}
	private void SetRowDataForGlory(object data)
	{
		btnDefault.OnClick = new System.Action<object>(onItemClick);
		btnDefault.clickParam = data;
		GloryVo item = data as GloryVo;
		// A rank of 0 is shown as an empty cell.
		if(item.rank != 0)
			lblRank.txt = "" + item.rank; 
		else{
			lblRank.txt = "";
		}
		lblName.txt = item.userName;
		lblAllianceName.txt = item.allianceName;
		lblMight.txt = "" + item.glory;
		
		// The badge is drawn from a sprite tile when that tile exists; otherwise both the
		// background and the tile mode are cleared, so no icon from an earlier row remains.
		if(TextureMgr.instance().IsTileExist(item.badgeName))
		{
			lblRaceIcon.TileName = item.badgeName;
			lblRaceIcon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(item.badgeName);
			lblRaceIcon.useTile = true;
		}
		else
		{
			lblRaceIcon.mystyle.normal.background = null;
			lblRaceIcon.useTile = false;

		}
		// Buff text needs a non-empty value and a positive type. For example, value "5" with type
		// 1 gives "+5% " followed by the attack string. Types above 7 match no case and leave the
		// earlier text in place.
		if(!string.IsNullOrEmpty(item.gloryBuffValue) && item.gloryBuffType > 0)
		{
			switch(item.gloryBuffType)
			{
			case 3: 
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeAtkdebuff")); break;
			case 1: 
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeAttack")); break;
			case 4:
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeLifdebuff")); break;
			case 2: 
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeLife")); break;
			case 5: 
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeLoad")); break;
			case 6: 
				lblBuff.txt = string.Format("+{0}% {1}", item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeSpeed")); break;
			case 7: 
				lblBuff.txt = string.Format("+{0}% {1}",item.gloryBuffValue, fortress.Data.getArString("Gear.EquipmentAttributeTroopLimit")); break;
			}
		}
		else
		{
			lblBuff.txt = string.Empty;
		}	
	}

	private void SetDisplayForMight()
	{
		this.lblRank.rect.x = 25;
		this.lblName.rect.x = 160;
		this.lblAllianceName.rect.x = 160;
		this.lblMight.rect.x = 340;
		this.lblRaceIcon.rect.x = 120;
		this.lblBuff.visible = false;
		
	}

	private void SetRowDataForMightItem(object data)
	{
		MightItem item = data as MightItem;
		lblRank.txt = item.Rank + "";
		lblName.txt = item.Name;
		lblAllianceName.txt = item.AllianceName;
		lblMight.txt = "" + item.Might;
		lblRaceIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40",item.Race);	
		lblRaceIcon.useTile = false;		
		btnDefault.OnClick = new System.Action<object>(onItemClick);
		btnDefault.clickParam = data;
	}
	
	public override void Update ()
	{
		
	}
	
	public override int Draw ()
	{
		base.Draw();
		GUI.BeginGroup(rect);
		{
			lblRank.Draw();
			lblName.Draw();
			lblAllianceName.Draw();
			lblMight.Draw();
			lblRaceIcon.Draw();
			lblBuff.Draw();
		}
		GUI.EndGroup();
		return 0;
	}
	
	void onItemClick(object param)
	{
		UserDetailInfo playerInfo = new UserDetailInfo();
		// The parameter is the row data bound in SetRowData; any other type leaves only viewFrom
		// set before the profile opens.
		if(((object)param).GetType() == typeof(MightItem))
		{
			MightItem item = param as MightItem;
			playerInfo.userId = item.UserId; 
			playerInfo.userName = item.Name; 
			playerInfo.allianceId = item.AllianceId;
		}
		else if(typeof(GloryVo)== param.GetType())
		{
			GloryVo item = param as GloryVo;
			playerInfo.userId = item.userId; 
			playerInfo.userName = item.userName; 
			playerInfo.allianceId = item.allianceId;
		}
		playerInfo.viewFrom = UserDetailInfo.ViewFromLeaderBoard;
		MenuMgr.instance.PushMenu("PlayerProfile",playerInfo,"trans_pop");
	}
}
