/*
 * Shows one piece of equipment as a row in a list with lock and sell controls, and hands most
 * data, input and drawing to an inner KnightInfoEquipItem. SetRowData binds the row's data to the
 * inner item and wires the buttons. It then sets the new-item highlight and picks one of three
 * display states. The sell checkbox's texture is refreshed on every Update from the item's
 * selection flag. Draw shifts the glow and the inner item right by curXOffset when the sell
 * checkbox is showing.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;

[Serializable]
public class BlackSmithEquipItem : ListItem,ITouchable{
	[Serializable]
	public enum ShowState{
		locked,
		activeSellBtn,
		deactiveSellBtn
	}
	public KnightInfoEquipItem equipItem;
	
	public Button lockBtn;
	public Label nameBg;
	public Label armName;
	
	public Label newArmGlow;
	public fortress.UIObjectAlphaTween armGlowAlpha;
	
	public Label armNewTag;
	public Label armOwner;
	public Button sellBtn;
	
	/// <summary>
	/// Only UpdateShowState changes this. Locked wins over sell mode, and any state except
	/// activeSellBtn hides the sell button.
	/// </summary>
	private ShowState mState = ShowState.deactiveSellBtn;
	private Arm mArm;
	
	public Rect itemOffset;
	
	public float xOffset;
	public Rect goUpgradeBtnBaseRect;
	
	/// <summary>
	/// Set to xOffset in activeSellBtn and to 0 otherwise. Draw adds it to the inner item's group
	/// and the glow's group.
	/// </summary>
	private float curXOffset;
	
	public override void Init ()
	{
		equipItem.Init();
		isNewArm(false);
	}
	
	public override void SetRowData(object _data)
	{
		if (_data==null)
			return;
		Arm _arm = _data as Arm;
		equipItem.handlerDelegate = handlerDelegate;
		equipItem.SetRowData(_data);
		// The lock button uses the inner item's handler, and this row only redraws its lock icon
		// in UpdateShowState.
		lockBtn.OnClick = new Action(equipItem.OnClickLockBtn);
		// armName is replaced by the inner item's label, so Draw draws that label inside this
		// row's group.
		armName = equipItem.itemName;
		// mArm must be set before the calls below, because isNewArm checks whether it is legendary
		// and UpdateShowState reads it without a null check.
		mArm = equipItem.Data as Arm;
		
		sellBtn.OnClick = new Action(ChangeSelectState);
		equipItem.SetParent(this);
		
		isNewArm(_arm.IsNew);
		UpdateShowState();
	}
	
	public virtual void UpdateShowState(){
		// Selling is offered only while the tab is in sell mode and no knight with this item's
		// KnightID is found.
		Knight _k = GearManager.Instance().GearKnights.GetKnight(mArm.KnightID);
		
		if(mArm.Locked)
			mState = ShowState.locked;
		else if(BlackSmithEquipTab.UnderSellState && _k == null)
			mState = ShowState.activeSellBtn;
		else
			mState = ShowState.deactiveSellBtn;
		
		switch (mState) {
			case ShowState.locked:
				lockBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture(
					"title_lock_1", TexturePath.GEAR);
				sellBtn.SetVisible(false);
				equipItem.guideReinforceBtn.rect.x = goUpgradeBtnBaseRect.x;
				curXOffset = 0;
				break;
			case ShowState.activeSellBtn:
				lockBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture(
					"title_unlock_1", TexturePath.GEAR);
				sellBtn.SetVisible(true);
				curXOffset = xOffset;
				// The inner item's group moves right by xOffset, so this cancels out within that
				// group. For example, with base x 300 and xOffset 40, the rect x is 260 and the
				// group starts 40 further right.
				equipItem.guideReinforceBtn.rect.x = goUpgradeBtnBaseRect.x-xOffset;
				break;
			case ShowState.deactiveSellBtn :
				lockBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture(
					"title_unlock_1", TexturePath.GEAR);
				sellBtn.SetVisible(false);
				equipItem.guideReinforceBtn.rect.x = goUpgradeBtnBaseRect.x;
				curXOffset = 0;
				break;
			
		}
	}
	
	private void ChangeSelectState(){
		// This flips the flag and notifies the menu, then repaints the checkbox right away rather
		// than waiting for Update.
		mArm.IsSelectToBuy = !mArm.IsSelectToBuy;
		MenuMgr.instance.sendNotification("updateSellBtn", null);
		UpdateSellBtnState();
	}
	
	public override void UpdateData(){	
		UpdateShowState();
	}
	
	public virtual void UpdateSellBtnState(){
		if(mArm.IsSelectToBuy)
			sellBtn.mystyle.normal.background = sellBtn.mystyle.active.background =TextureMgr.instance().LoadTexture(
				"check_box_1", TexturePath.DECORATION);
		else
			sellBtn.mystyle.normal.background = sellBtn.mystyle.active.background = TextureMgr.instance().LoadTexture(
				"check_box_2", TexturePath.DECORATION);
	}
	
	protected virtual void isNewArm (bool isNew)
	{
		if(equipItem != null)
			equipItem.isNewArm(isNew);
		if(armNewTag != null)
			armNewTag.SetVisible(isNew);
		if(newArmGlow == null)
			return;
		// Both branches load the same texture and change only its rect. When called from Init,
		// mArm is still null, so the non-legendary rect is used.
		if(mArm != null && mArm.IsLegendary()){
			newArmGlow.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/gear/new_arm_glow2");
			newArmGlow.rect = new UnityEngine.Rect( 30.8f, -4.7f, 231, 223);
		}else{
			newArmGlow.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/gear/new_arm_glow2");
			newArmGlow.rect = new UnityEngine.Rect( 38, 1, 218, 214);
		}
		newArmGlow.SetVisible(isNew);
		
		if(armGlowAlpha != null)
			armGlowAlpha.enabled = isNew;
	}
	
	public override void Update(){
		base.Update();
		equipItem.Update();
		UpdateSellBtnState();
	}
	
	public override int Draw(){
		
		GUI.BeginGroup(rect);
		nameBg.Draw();//绘制名称区域
		lockBtn.Draw();
		sellBtn.Draw();
		
		armName.Draw();
		
		// The glow is drawn inside the row group, shifted by curXOffset so it follows the inner
		// item.
		GUI.BeginGroup(new Rect(curXOffset,0,500,500));
		if(newArmGlow != null)
			newArmGlow.Draw();
		GUI.EndGroup();
		if(armNewTag != null)
			armNewTag.Draw();
		GUI.EndGroup();
		
		// This group is placed from the row's own rect plus itemOffset and curXOffset, and it is
		// opened after the row group has been closed.
		GUI.BeginGroup(new Rect(rect.x+itemOffset.x+curXOffset,rect.y+itemOffset.y,rect.width,rect.height));
		equipItem.Draw();
		GUI.EndGroup();
		
		return 0;
	}
	
	public override void OnPopOver(){
		equipItem.OnPopOver();
	}
}
