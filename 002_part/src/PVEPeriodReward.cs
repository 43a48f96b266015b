/*
 * Panel for a map's period reward: it shows the reward belonging to the map before the given one,
 * with a claim button. SetMap finds that preceding map through the chapter looked up by the map's
 * chapter id and campaign type, then fills in the icon, the name with its count and the
 * instruction. The claim button is enabled only once that preceding map has passedAll. Claiming
 * sends the preceding map's id to the server. The callback unlocks the current map, shows a toast,
 * adds the items to the local inventory and asks the parent map item to refresh. Draw paints a
 * translucent black mask under the content.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PVEPeriodReward : UIObject
{
	public Button btnClaim;
	public Label labelRewardName;
	public Label labelRewardInstruction;
	public SimpleLabel mask;
	public ItemPic labelItem;
	public PVEMapItem parentMap;
	
	private float maskAlpha = 0;
	
	//reward 
	private int rewardItemId;
	private PVEMap map;//对应的地图
	private PVEMap prevMap;
	
	//constructor
	public PVEPeriodReward()
	{
	}
	
	public virtual void SetMap(PVEMap map)
	{
		this.map = map;
		PVEChapter ch = PVEManager.instance().GetPveChapter(map.curChapterId, map.CampaignType);
		// When there is no preceding map, the labels and button keep whatever state they had.
		this.prevMap = ch.getPreMapbyId(this.map.Id);
		if (prevMap != null)
		{
			labelItem.SetId(prevMap.periodRewardItemId);
			labelRewardName.txt = fortress.Data.getArString("itemName.i"+prevMap.periodRewardItemId)+"  <color=white>x "+prevMap.periodRewardItemCount+"</color>";
			labelRewardInstruction.txt = fortress.Data.getArString("Pve.ClickToGetReward");
			btnClaim.changeToBlue();
			if (prevMap.passedAll == false)
			{
				labelRewardInstruction.txt = fortress.Data.getArString("Pve.ClaimAfterFinish");
				btnClaim.changeToGrey();
				btnClaim.SetDisabled(true);
			}
			else
			{
				labelRewardInstruction.txt = fortress.Data.getArString("Pve.ClickToGetReward");
				btnClaim.changeToBlue();
				btnClaim.SetDisabled(false);
			}
		}
	}
	
	public override void Init()
	{
		btnClaim.changeToBlue();
		btnClaim.txt = fortress.Data.getArString("Common.Claim");
		btnClaim.OnClick = delegate() {
			// With no preceding map, clicking does nothing.
			if (prevMap != null)
			UnityNet.UnlockMap(prevMap.Id, true, delegate(HashObject data) {
	            // The request carries the preceding map's id, while the callback marks the current
	            // map as unlocked.
	            map.Locked = false;
				
				//Toast
				string announce = fortress.Data.getArString("ToastMsg.UseChest");
				MenuMgr.instance.PushMessage(announce);
				
				//add item to user's package
				int itemId = prevMap.periodRewardItemId;
				int itemCount = prevMap.periodRewardItemCount;
				// Items whose category lookup returns -1 are not added to the local inventory.
				if (MyItems.GetItemCategory(itemId) != -1)
				{
					MyItems.instance().AddItem(itemId, itemCount);
					Debug.Log("Add Item "+itemId+"x"+itemCount +" to package");
				}
				parentMap.UnlockData();
	        });
		};
		// The mask is drawn 70% opaque; its texture is loaded only when none is set yet.
		maskAlpha = 0.7f;
		if (mask.mystyle.normal.background == null)
			mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
		
	}
	
	public override int Draw()
	{
		if(!visible)
			return 0;
		
	    // When disabled, only repaint events reach the drawing code, so input events skip this
	    // panel.
	    if (disabled && Event.current.type != EventType.Repaint) return 0;
		
		float alpha = GUI.color.a;
		DrawMask();
		
		btnClaim.Draw();
		labelRewardName.Draw();
		labelRewardInstruction.Draw();
		
		labelItem.Draw();
        
		GUI.BeginGroup(rect);
		Color color = GUI.color;
		color.a = alpha;
		GUI.color = color;
		GUI.EndGroup();
		
		return 0;
	}
	
	private void DrawMask()
	{
		Color cold = GUI.color;
		GUI.color = new Color(0,0,0,maskAlpha);
		mask.Draw();
		GUI.color = cold;
	}
}
