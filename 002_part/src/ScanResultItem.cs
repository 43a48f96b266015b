/*
 * Renders one row of the scan results. SetRowData takes a MineData, fills in the type text and
 * coordinates, points the row's default button at LocatePos, and picks an ownership icon in
 * checkFlag. LocatePos closes the current menu and moves the map to the row's coordinates. The
 * icon is chosen by comparing the row's uid and allianceId with the player's own id and the seed's
 * allianceDiplomacies lists.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ScanResultItem : FullClickItem {
	
	public Label lblState;
	
	public Label qualityTxt;

	public Button btnGoto;
	
	public Label coorX;
	
	public Label coorY;
	
	public Label lineDiv;
	
	public Label bg;
	
	MineData mData;
	
	public override void SetRowData(object _data) {
		mData = _data as MineData;
		
		this.qualityTxt.txt = GetTileCateName(mData.tileCate, mData.tileType);
		this.coorX.txt=mData.xCoord.ToString();
		this.coorY.txt=mData.yCoord.ToString();
		
        this.btnDefault.OnClick = LocatePos;
        // During the FTE the row's button is disabled, so a tap cannot move the map.
        if (ServiceLocator.GetNewFteMgr().IsDoingFte) {
            this.btnDefault.SetDisabled(true);
        }
        checkFlag(mData);
	}
	
	/// <summary>
	/// Only tileType 60 gets a category name: 1 and 2 map to their texts and any other value gives
	/// an empty string. Every other tile type shows the Drained text.
	/// </summary>
	private string GetTileCateName(int tileCate, int tileType)
	{
		string result = string.Empty;
		
		if(tileType == 60)
		{
			
			switch (tileCate)
			{
				case 1:
					result = Datas.getArString("TileConquest.Common");
				break;
				case 2:
					result = Datas.getArString("TileConquest.Extraordinary");
				break;
				default:
				break;
			}
		}
		else
		{
			result = Datas.getArString("TileConquest.Drained");
		}
		
		return result;
	}
	
	private void checkFlag(MineData slotInfo){
		// Cleared first, so a row with uid 0 shows no icon.
		this.lblState.mystyle.normal.background=null;
		int uid = fortress.Global.INT32(slotInfo.uid);
		// A row flagged Self is treated as owned by the player whatever its uid.
		if(slotInfo.Self){
			uid = Datas.instance().tvuid();
		}
		
		Array values=null;
		if(uid > 0){
			this.lblState.mystyle.normal.background= (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/mine_pick_none");
			if(uid == Datas.instance().tvuid()){
				this.lblState.mystyle.normal.background= (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/mine_pick_myself");
			}
			else{
				int aid = fortress.Global.INT32(slotInfo.allianceId);
				HashObject seed = GameMain.instance().getSeed();
				HashObject allianceDiplomacies = seed["allianceDiplomacies"];
				if(allianceDiplomacies != null){
					
					HashObject cityFriendlyList=allianceDiplomacies["friendly"];
					 if( cityFriendlyList!=null){
						 values=fortress.Global.GetObjectValues(cityFriendlyList);
					     // Later checks overwrite earlier ones. An alliance listed as both
					     // friendly and hostile ends with the enemy icon, unless it is the
					     // player's own alliance, which always ends as friend.
					     foreach(var friendRelationship in values){
					     	if(aid == fortress.Global.INT32((friendRelationship as HashObject)["allianceId"])){
								this.lblState.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/mine_pick_friend");
								break;
							}
					     }
					 }	
					HashObject cityHostileList=allianceDiplomacies["hostile"];
					if( cityHostileList!=null){
						values=fortress.Global.GetObjectValues(cityHostileList);
					     foreach(var hostileRelationship in values){
					     	if(aid == fortress.Global.INT32((hostileRelationship as HashObject)["allianceId"])){
								this.lblState.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/mine_pick_enemy");
								break;
							}
					     }
					 }
					
					if(allianceDiplomacies["allianceId"] != null && aid == fortress.Global.INT32(allianceDiplomacies["allianceId"])){
						this.lblState.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/mine_pick_friend");
					}
				}
				
			}
		}
	}
	
	void LocatePos() {
		// The null guard covers a tap before any row data has been set.
		if(mData == null) {
			return ;
		}
		// Pops the menu before moving the map, so the map view is not left under this page.
		MenuMgr.getInstance().PopMenu("");
		
		GameMain.instance().gotoMap(this.mData.xCoord, this.mData.yCoord);
	}
	
	public override void DrawItems() {
		this.bg.Draw();
		this.DrawDefaultBtn();
		this.lineDiv.Draw();
		this.lblState.Draw();
		this.qualityTxt.Draw();
		this.btnGoto.Draw();
		this.coorX.Draw();
		this.coorY.Draw();
	}
	
	/// <summary>
	/// Writes bookmark coordinates into this row's labels only; mData is unchanged, so LocatePos
	/// still uses the row's own position.
	/// </summary>
	void SetXYFromBookMark(int x,int y){
		this.coorX.txt=x.ToString();
		this.coorY.txt=y.ToString();
	}
	
	protected virtual void buttonHandler(object clickParam)
    {        
		// Opens BookmarkMenu with no callback, so a selection there does not reach this row.
		MenuMgr.instance.PushMenu("BookmarkMenu", null);
    }
	
}
