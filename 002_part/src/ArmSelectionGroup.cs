/*
 * Runs a foldable panel of GearScrollViewItem slots that hold arms chosen as upgrade material. The
 * panel moves through four states: FoldStill and ExpandStill are at rest, while Expand and Fold
 * animate. Each Update advances the matching screenplay, slides the button and content groups by
 * its progress and fades totalAlpha. The screenplay finish callbacks move the panel into a still
 * state. Query methods read the slots for counts, fullness, rare arms, ids and preview exp, and
 * UpdateSelectItems adds an arm to the slots or removes it. Init must run first because it creates
 * the screenplays and sets the parent page that the selection methods use.
 */
using UnityEngine;
using System;
using Boo.Lang;
using fortress;

[Serializable]
public class ArmSelectionGroup : UIObject, ITouchable
{
	public Label					contentBg;
	public Label					contentBgDecorate;
	public ComposedUIObj			Btn_con;
	public ComposedUIObj			Content_con;
	/// <summary>
	/// For zoom p, Btn_con.y = btnBasePoint.y - p*btnOffsetY; with base 500, offset 200 and p 0.5,
	/// y is 400.
	/// </summary>
	public Vector2					btnBasePoint;
	public float					btnOffsetY;
	public Vector2					contentBasePos;
	public float					contentOffsetY;
	public Button					btnSelect;
	public Button					btnUpgrade;
	public Label					desc;
	public Label					selectTip;
	[Serializable]
	public enum State
	{
		Fold     		= 0,
		Expand   		= 1,
		FoldStill		= 2,
		ExpandStill  	= 3
	};
	
	Arm						m_targetArm;
	State					mState			= State.FoldStill;
	/// <summary>
	/// Stays true while an animation runs, from Expand or Fold until its finish callback.
	/// </summary>
	bool					disableTouch 	= false;
	
	IScreenplay				ItemInScreenplay;	
	IScreenplay				ItemOutScreenplay;	
	/// <summary>
	/// Sets the content's fade; selectTip is drawn with the opposite alpha, 1 - totalAlpha.
	/// </summary>
	float					totalAlpha;
	
	public float				animAlphaSpeed;
	
	//Upgrade Gear Items
	public GearScrollViewItem[]				selectArms;
	
	GearArmLevelUpgrade		mParentPage		= null;
	ArmPanel				mParentPanel	= null;
	
	bool					hasSelectItem	= false;
		
	public virtual object TheArm  
	{
		set {
			// A null value is ignored. The select button turns grey when StarLevel equals
			// SkillCount and blue otherwise.
			if(value == null) return;
			m_targetArm = (Arm)(value);
			
			if(m_targetArm.StarLevel == m_targetArm.SkillCount) btnSelect.changeToGrey();
			else btnSelect.changeToBlue();
		}
	}

	public virtual void Init( GearArmLevelUpgrade _parentPage , ICallable _func , ArmPanel _parentPanel )
	{
		mParentPage		= _parentPage;
		// _func must be a DelegateCallable, and its Target becomes the upgrade click handler.
		btnUpgrade.OnClick = (_func as DelegateCallable).Target;
		mParentPanel 	= _parentPanel;
		
		InitState();
		InitScreenplay();
		InitBtnGroup();
		InitContentGroup();
		
		btnUpgrade.txt 	 =		Data.getArString("Gear.Upgrade");
	}	
	
	public override void Update()
	{
		if(mState == State.Expand){
			ItemInScreenplay.Update();
			// Expanding slides the groups by S; folding uses 1 - S so they slide back the other
			// way.
			ZoomUpgradeGroup(ItemInScreenplay.data.S);
			UpdateAlpha(1);
		}
		else if(mState == State.Fold){
			ItemOutScreenplay.Update();
			ZoomUpgradeGroup(1-ItemOutScreenplay.data.S);
			UpdateAlpha(-1);
		}else if(mState == State.FoldStill){
			UpdateAlpha(-1);	
		}else if(mState == State.ExpandStill){
			UpdateAlpha(1);	
		}	
				
		// Runs every frame so the button labels follow selection changes made from elsewhere.
		CheckBtnState();		
	}
		
	public virtual bool IsFull()
	{		
		int selectCount = 0;
		GearScrollViewItem item	= null;
		for(var i = 0;i<this.selectArms.Length;i++)
		{
			item = this.selectArms[i];
			if(!item.IsEmpty())
				selectCount++;
		}
		
		// True only when every slot is filled; an empty slot array also gives true, because 0
		// equals 0.
		return selectCount == this.selectArms.Length;
	}
	
	public virtual bool CheckHasRareGear()
	{
		UnityScript.Lang.Array arr = new UnityScript.Lang.Array();
		int rare;
		var arm_ss	= null as Arm;
		GearScrollViewItem item	= null;
		for(var i = 0;i<selectArms.Length;i++ )
		{
			item = selectArms[i];
			if(!item.IsEmpty())
			{
				arm_ss = item.GetData();
				if(arm_ss == null)
					continue;
				// Rarity is capped at 10 before the comparison, so Rare 12 counts as 10. The
				// method returns at the first match.
				rare = Mathf.Min(arm_ss.Rare,10);
				if(rare >= GearManager.RareNotice)
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Uses the same rarity filter as CheckHasRareGear but gathers every matching arm in slot
	/// order.
	/// </summary>
	public virtual UnityScript.Lang.Array GetItemDataArray()
	{
		var arr = new UnityScript.Lang.Array();
		int rare;
		var arm_ss	= null as Arm;
		GearScrollViewItem item	= null;
		for(var i = 0;i<selectArms.Length;i++ )
		{
			item = selectArms[i];
			if(!item.IsEmpty())
			{
				arm_ss = item.GetData();
				if(arm_ss == null)
					continue;
				rare = Mathf.Min(arm_ss.Rare,10);
				if(rare >= GearManager.RareNotice)
					arr.Add(arm_ss);
			}
		}
		return arr;
	}

	public virtual int GetSelectCount()
	{
		Arm ss		= null;
		int count 	= 0;
		GearScrollViewItem item	= null;
		for(var i = 0;i<this.selectArms.Length;i++)
		{
			item = this.selectArms[i];
			if(!item.IsEmpty())
				count++;
		}				
		return count;
	}
	
	void CheckBtnState()
	{
		hasSelectItem = false;
		for(var i = 0;i<this.selectArms.Length;i++)
		{
			var item = this.selectArms[i];
			if(!item.IsEmpty())
			{
				hasSelectItem = true;
				break;
			}
		}
		
		// With any slot filled, the button reads Clear. With none, it reads Cancel while expanded
		// or expanding and Select while folded.
		if(hasSelectItem)
		{
			btnUpgrade.changeToBlue();
			btnSelect.txt = Data.getArString("Common.Clear");
		}else
		{
			btnUpgrade.changeToGrey();
			if(this.mState == State.ExpandStill || this.mState == State.Expand)
				btnSelect.txt = Data.getArString("Common.Cancel");
			else
				btnSelect.txt = Data.getArString("Common.Select");
		}
	}
	
	/// <summary>
	/// Empties only the slots whose capped rarity reaches RareNotice, then refreshes the exp bar
	/// and the count text.
	/// </summary>
	public virtual void DeSelectRares()
	{
		int rare;
		var arm_ss = null as Arm;
		GearScrollViewItem item = null;
		for(var i=0;i<this.selectArms.Length;i++)
		{
			item = this.selectArms[i];
			if(!item.IsEmpty())
			{
				arm_ss = item.GetData();
				if(arm_ss == null)
					continue;
				rare = Mathf.Min(arm_ss.Rare,10);
				if(rare >= GearManager.RareNotice)
					item.SetSelectionData(null);
			}
		}
		mParentPage.armPanel.UpdateExpPercent();
		desc.txt			 =		Data.getArString("Gear.SelectCounts" , new int[]{GetSelectCount()});
	}
	
	public virtual void DeSelectAll()
	{
		GearScrollViewItem item = null;
		for( var i=0; i<this.selectArms.Length; i++ ) {
			item = this.selectArms[i];
			item.SetSelectionData(null);			
		}	
		mParentPage.armPanel.UpdateExpPercent();
		desc.txt				=	Data.getArString("Gear.SelectCounts" , new int[]{0});
		hasSelectItem = false;		
	}	
	
	/// <summary>
	/// Besides clearing and folding, this greys the select button and broadcasts "fold".
	/// </summary>
	public virtual void FoldAndDeselect()
	{
		this.DeSelectAll();		
		this.Fold();
		btnSelect.changeToGrey();
		MenuMgr.instance.sendNotification("change_gear_item_state", "fold");
	}
	
	void ClickSelection()
	{
		// When anything is selected, the click only clears the selection through the parent panel
		// and does not fold.
		if(hasSelectItem)
		{
			mParentPanel.DeSelectAll();
			hasSelectItem = false;
			return;
		}
		
		// Toggling happens only from a still state, so clicks during an animation do nothing.
		if(this.mState == State.FoldStill)
		{
			Expand();
			MenuMgr.instance.sendNotification("change_gear_item_state", "expand");
		}else if(this.mState == State.ExpandStill)
		{
			Fold();
			MenuMgr.instance.sendNotification("change_gear_item_state", "fold");
			
		}
	}
	
	void InitBtnGroup()
	{
		Btn_con.rect.x	=		btnBasePoint.x;
		Btn_con.rect.y 	=		btnBasePoint.y;
		
		btnSelect.changeToBlue();
		btnUpgrade.changeToBlue();
		btnSelect.OnClick		=	new Action(ClickSelection);	
	}
		
	public virtual UnityScript.Lang.Array GetUpgradeIDs()
	{
		var ids = new UnityScript.Lang.Array();
		GearScrollViewItem item = null;	
		for(var i = 0; i<this.selectArms.Length; i++)
		{
			item = this.selectArms[i];
			if(!item.IsEmpty())
				ids.Add(item.GetUniqueId());
		}		
		return ids;
	}
	
	/// <summary>
	/// Slots with ids 7, empty and 9 give "7,9"; with no filled slots the result is an empty
	/// string.
	/// </summary>
	public virtual string GetUpgradeIDsString()
	{
		string str = string.Empty;
		GearScrollViewItem item = null;
		bool isFirst = true;	
		for(var i = 0; i<this.selectArms.Length; i++)
		{
			item = this.selectArms[i];
			if(!item.IsEmpty())
			{
				if(!isFirst)
					str += ",";
				str += item.GetUniqueId();
				isFirst = false;
			}				
		}		
		return str;
	}
	
	void InitContentGroup()
	{
		Content_con.rect.x	=		contentBasePos.x;
		Content_con.rect.y 	=		contentBasePos.y;
		GearScrollViewItem item = null;
		for(var i = 0;i<selectArms.Length;i++)
		{
			item = this.selectArms[i];
			// Every slot is reset and given mParentPage.
			item.SetSelectionData(null , mParentPage);
		}
		
		desc.txt				=	Data.getArString("Gear.SelectCounts" , new int[]{0});
		
		selectTip.txt			=	Data.getArString("Gear.SelectTipWithGem");
	}

    void InitState()
	{
		this.SetState(State.FoldStill);
		disableTouch			=		false;
    }
	
	public virtual object DisableTouch { set{ disableTouch	= (bool)value; } }
	
	void InitScreenplay()
	{
		ItemInScreenplay				=		new ArcInScreenplay();
		ItemOutScreenplay				=		new ArcInScreenplay();
		ItemInScreenplay.OnFinish		=		this.OnInFinish;
		ItemOutScreenplay.OnFinish		=		this.OnOutFinish;
	}
	
	void UpdateAlpha(int dir)
	{
		if(dir == 1){
			// The bound is checked before the step, so alpha can overshoot slightly: 0.98 plus
			// speed 2 times 0.016 s gives 1.012, and then it stops rising.
			if(totalAlpha <= 1)
				totalAlpha	+=	animAlphaSpeed * Time.deltaTime;
		}else if(totalAlpha >= 0)
			totalAlpha	-=	animAlphaSpeed * Time.deltaTime;
	}
		
	/// <summary>
	/// Cancels the fold animation, jumps to FoldStill and puts both groups back at their base
	/// positions.
	/// </summary>
	public virtual void Stop()
	{	
		ItemOutScreenplay.Stop();
		this.OnOutFinish();
		this.ZoomUpgradeGroup(0);			
	}
	
	public virtual void Expand()
	{ 
		disableTouch	=	true;
		this.SetState(State.Expand);
		ItemInScreenplay.Begin(0,120/100f,120/60f);

    }
	public virtual void Fold()
	{ 
		disableTouch	=	true;
		
		this.SetState(State.Fold);
		ItemOutScreenplay.Begin(0,150/100f,120/60f);
		
	}
	
	void ZoomUpgradeGroup(double scale)
	{
		if(scale > 1f && scale < 0) return;
		this.ZoomBtnGroup(scale);
		this.ZoomContentGroup(scale);
	}
	
	/// <summary>
	/// At p 0 each group sits at its base position, and at p 1 it sits one full offset above it.
	/// </summary>
	void ZoomBtnGroup(double p){ Btn_con.rect.y =      (float)(this.btnBasePoint.y - p * this.btnOffsetY); }
	void ZoomContentGroup(double p){ Content_con.rect.y =      (float)(this.contentBasePos.y - p * this.contentOffsetY); }
	void ZoomBackground(double p){}
	
	void DrawState()
	{
		this.DrawBtns();
		
		// Content is drawn in every state except FoldStill.
		if(mState == State.Expand)this.DrawContent();
		else if(mState == State.Fold)this.DrawContent();
		else if(mState == State.FoldStill) this.UpdateInput();
		else if(mState == State.ExpandStill)
		{
			this.UpdateInput();		
			this.DrawContent();
		}
		
		selectTip.alpha		=	1-totalAlpha;
		selectTip.Draw();
	}
	
	void UpdateInput(){}
	void DrawBtns(){ Btn_con.Draw(); }
	
	void DrawContent()  
	{
		// During an animation only Repaint events draw the content, so input to the slots is
		// ignored until the animation ends.
		if(disableTouch && Event.current.type != EventType.Repaint) return;
		// The GUI alpha is saved and restored so that drawing after the content is not faded.
		var ss = GUI.color.a;
		float alpha = totalAlpha;
		Color color = GUI.color;
		color.a = alpha;
		GUI.color = color;
		Content_con.Draw();
		color = GUI.color;
		color.a = ss;
		GUI.color = color;
	}
	
	public override int Draw()
	{
		// BeginGroup makes the children's rects relative to this panel's rect.
		GUI.BeginGroup(rect);
		this.DrawState();		    
		GUI.EndGroup();
		return 0;
	}
    
	public virtual int GetPreviewExp()
	{
		int exp = 0;
		GearScrollViewItem item = null;		
		for(var i = 0 ; i<this.selectArms.Length ; i++)
		{
			item = selectArms[i];
			if(!item.IsEmpty())
				exp += item.GetExp();
		}
		return exp;
	}
	
	void SetState(State state){ this.mState = state; }
	void OnInFinish()
	{ 
		disableTouch	=	false;
		this.SetState(State.ExpandStill);
    }
	void OnOutFinish()
	{ 
		disableTouch	=	false;
		this.SetState(State.FoldStill);
    }

	public virtual void UpdateSelectItems(Arm _item)
	{
		var isExisted = false;
		var emptyPos = -1;
		GearScrollViewItem item = null;
		for(var i = 0; i<selectArms.Length ; i++ )
		{
			item = selectArms[i];
			
			// Remembers the first empty slot while scanning for the arm.
			if(emptyPos == -1 && item.IsEmpty())
				emptyPos = i;
													
			// Any slot already holding this PlayerID is deselected, which makes a repeated pick
			// act as a toggle.
			if(item.EqualId(_item.PlayerID))
			{
				isExisted = true;
				item.DeSelect();
			}															
		}			
	
		// A new arm goes into the first empty slot; when every slot is full, nothing is added.
		if(!isExisted && emptyPos>=0)
		{
			item = selectArms[emptyPos];
			item.BecomeSelect(_item);	
		}
		
		desc.txt	 =		Data.getArString("Gear.SelectCounts" , new int[]{GetSelectCount()});
		mParentPage.armPanel.UpdateExpPercent();
	}
}
