/*
 * Shows one owned item row with a Use button. SetRowData decides whether the row allows multi-use,
 * with a slider and a number box sending an amount to UseBulk, or single use, where general
 * upgrade items go to a hero upgrade. The highest use count comes from the owned quantity, capped
 * at MAX_USE_NUM for chest categories. SetOwnedCnt, SetMaxUse and InitContent read m_data, so
 * SetRowData must run before them. Update refreshes the box and clickParam only in multi-use mode.
 */
using UnityEngine;
using System;
using System.Collections;
using fortress;
using SELSAREN;
using SELSAREN.DataTable;

[Serializable]
public class InventoryObj2 : ListItem
{	
	public Label owned;
	public Label price;
	public Label salePrice;
	public bool bNew = false;
	int salePriceNum = 0;
	bool bSale = false;
	bool bMultiUse = false;
	public SimpleLabel line;
	public Button btnDetail;
	
	/// <summary>
	/// Cap on maxUse for chest and mystery chest categories.
	/// </summary>
	protected int MAX_USE_NUM = 500;
	public Label frame;
	
	public Label sliderFrame;
	public Slider slider;
	public InputText useCnt;
	protected int maxUse=1;
	int defValue = 1;
	#region implemented abstract members of ListItem
	InventoryInfo m_data;
	public override void Init ()
	{
		icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.useTile = true;
		
		// Null checks let a layout leave out the slider parts; Draw shows them only for multi-use
		// rows.
		if(sliderFrame != null)
			sliderFrame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/square_black") as Texture2D;
		
		if(useCnt != null){
			useCnt.type = TouchScreenKeyboardType.NumberPad;
			useCnt.filterInputFunc = handlerFilterInputFunc;
			useCnt.inputDoneFunc = handlerInputDoneFunc;
			useCnt.Init();
			
			useCnt.txt = "" + defValue;
		}
		if(slider != null){
			slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
			slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);
		}
	}
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		
		// The detail button needs loaded data whose category has a detail view.
		if(m_data != null && MyItems.IsCategoryHaveDetail(m_data.category))
			btnDetail.Draw();
		
		description.Draw();
		title.Draw();
		icon.Draw();		
		btnSelect.Draw();	
		owned.Draw();
		line.Draw();
		
		frame.Draw();
		
		if(bMultiUse)
		{
			sliderFrame.Draw();
			slider.Draw();
			useCnt.Draw();
		}
		
		GUI.EndGroup();
		return -1;
	}
	#endregion
	public virtual void SetSalePrice (int price)
	{
		salePriceNum = price;
	}
	public virtual void SetPrice (int price)
	{
		this.price.txt = ""+price;	
	}
	/// <summary>
	/// Besides showing the count, this resets the slider to defValue with a new max; owning 3 gives
	/// a slider from 1 to 3.
	/// </summary>
	public virtual void SetOwnedCnt (int cnt)
	{
		owned.txt = Data.getArString("Common.Owned")+":"+cnt;
		SetMaxUse(cnt);
		if(slider != null)
		{
			slider.Init((long)maxUse);
			slider.SetMinValue(defValue);
			slider.SetCurValue(defValue);
		}
	}
	
	/// <summary>
	/// For example, 800 owned chests cap at 500, while 800 of any other category stay at 800.
	/// </summary>
	public virtual void SetMaxUse (int cnt)
	{
		if(m_data.category == MyItems.Category.Chest ||
			m_data.category == MyItems.Category.MystryChest)
			maxUse = (cnt <= MAX_USE_NUM)?cnt:MAX_USE_NUM;
		else
			maxUse = cnt;
	}
	
	public override void Update ()
	{
		if(bMultiUse)
		{
			handlerSliderValueChanged(slider.GetCurValue());
			
			btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
				{"amount",slider.GetCurValue()},
				{"itemName",title.txt}};
		}
	}
	public override void InitContent ()
	{
		InventoryObj.InitItemUIData(this.icon,this.title,this.description,this.frame,m_data.category,ID);
	}
	
	/// <summary>
	/// Refreshes the count and slider from m_data.quant; rows with no data are skipped.
	/// </summary>
	public override void UpdateData ()
	{
		if(m_data == null)
			return;
		HashObject seed = GameMain.instance().getSeed();
		SetOwnedCnt(m_data.quant);
	}
	
	public override int GetID ()
	{
		return ID;
	}
	
	/// <summary>
	/// Categories that may be used in bulk, checked together with MyItems.CheckID in SetRowData.
	/// </summary>
	public virtual bool IsBulkUseCategory(int category)
	{
		return ( category == MyItems.Category.Attack ||
				category == MyItems.Category.Product ||
				category == MyItems.Category.Chest ||
				category == MyItems.Category.MystryChest );
	}
	
	protected virtual void handlerSliderValueChanged(long val)
	{
		useCnt.txt = ""+val;
	}
	
	protected virtual void handlerSliderTouchDown(bool val,Slider slider)
	{
		object itemInfo_ = null;
		if(val)
		{
			itemInfo_ = new Hashtable{{"updateable", 0}};
			handlerDelegate.handleItemAction("updateable",itemInfo_);
		}
		else
		{
			itemInfo_ = new Hashtable{{"updateable", 1}};
			handlerDelegate.handleItemAction("updateable",itemInfo_);
		}
	}
	
	/// <summary>
	/// Runs after a hero upgrade: the button turns grey, later clicks go to CannotUse, and the
	/// delegate gets "UseUpgrade".
	/// </summary>
	void AfterUseUpgrade()
	{
		btnSelect.changeToGreyOnly();
		btnSelect.OnClick = new Action<object>(CannotUse);
		handlerDelegate.handleItemAction("UseUpgrade",null);
	}
	
	/// <summary>
	/// Same clamp as the buy box, but the bound is maxUse.
	/// </summary>
	protected virtual string handlerFilterInputFunc(string oldStr,string newStr)
	{
		int maxVal= maxUse;
		string outStr = Global.FilterStringToNumberStr(newStr);
		int inValue = 0;
		if(outStr != string.Empty)
			inValue = Global.INT32(outStr);
		
		inValue = inValue > 0 ? inValue : 0;
		inValue = inValue < (int)maxVal ? inValue : (int)maxVal;
		
		slider.SetCurValue(inValue);
		return (inValue != 0) ? string.Format("" + inValue) : string.Empty;
	}
	
	protected virtual string handlerInputDoneFunc(string input)
	{
		string _str;
		if(Global.FilterStringToNumberStr(input) == string.Empty)
		{
			slider.SetCurValue(defValue);
			useCnt.txt = "" + defValue;
			_str = "" + defValue;
		}
		else
		{
			_str = input;
		}
		return _str;
	}
	
	
	/// <summary>
	/// kid is put into clickParam only for general upgrades with a hero that can be upgraded. A
	/// nonzero kid goes to UseUpgrade with AfterUseUpgrade as the callback; otherwise one item is
	/// used.
	/// </summary>
	void OnUseClick(object param)
	{

		int iid = Global.INT32((param as Hashtable)["iid"]);
		int kid = Global.INT32((param as Hashtable)["kid"]);;
		if(kid != 0)
			General.instance().UseUpgrade(iid,kid, new CallableAction(AfterUseUpgrade)) ;
		else
			MyItems.instance().Use( iid);
	}
	
	/// <summary>
	/// Callback for UseBulk that recomputes the max from m_data.quant and resets the slider to
	/// defValue.
	/// </summary>
	public virtual void AfterBuy()
	{
		SetMaxUse(m_data.quant);
		slider.Init((long)maxUse);
		slider.SetMinValue(defValue);
		slider.SetCurValue(defValue);
	}
	
	void OnMutiUseClick(object param)
	{
		int iid = Global.INT32((param as Hashtable)["iid"]);
		int amount = Global.INT32((param as Hashtable)["amount"]);
		int curCount = GameMain.instance().getCurCityOrder();
		// Items 1071 to 1077 may be used in bulk only while the current city order is 99;
		// otherwise a notice is shown instead.
		if(iid >= 1071 && iid <= 1077 && curCount != 99)
		{
			var str = Data.getArString("LakeTown.UsePearlItem");
			ShowDialog(str);
		}
		else
			MyItems.instance().UseBulk( iid,amount, AfterBuy);
	}
	
	
	void CannotUse(object param)
	{
		var str = Data.getArString("HeroUpgrade.Booknotice");
		ShowDialog(str);
	}
	
	/// <summary>
	/// The shared confirm dialog is laid out before the push, and cancel and the button text are
	/// set after it; it has no title and no callbacks.
	/// </summary>
	void ShowDialog(string message)
	{
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
		dialog.setLayout(600, 380);
		dialog.setTitleY(60);
		dialog.setContentRect(70, 140, 0, 100);
		
		MenuMgr.getInstance().PushConfirmDialog(message, string.Empty, null, null);
		dialog.SetCancelAble(false);
		dialog.setDefaultButtonText();
	}

	public override void SetRowData (object data)
	{
		m_data = data as InventoryInfo;
		if(m_data.mayDropGear)
		{
			frame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/frame_metal_square_equipment") as Texture2D;
		}
		else
			frame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/frame_metal_square") as Texture2D;
		
		this.SetID(m_data.id);
		SetOwnedCnt(m_data.quant);
		// Multi-use applies to IDs that pass CheckID in a bulk category, or to IDs that
		// IsChestCategory accepts.
		if ((MyItems.instance().CheckID(m_data.id) && IsBulkUseCategory(m_data.category)) ||
			(MyItems.instance().IsChestCategory(m_data.id)))
		{
			bMultiUse = true;
			SetMaxUse(m_data.quant);
			slider.Init((long)maxUse);
			slider.SetMinValue(defValue);
			slider.SetCurValue(defValue);
			
			btnSelect.changeToBlue();
			btnSelect.OnClick = new Action<object>(OnMutiUseClick);
			btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
				{"amount",slider.GetCurValue()},
				{"itemName",title.txt}};
		}
		else
		{
			bMultiUse = false;
			btnSelect.changeToBlue();
			btnSelect.OnClick = new Action<object>(OnUseClick);
			btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
				{"amount",1},
				{"itemName",title.txt}};
			
			if(ItemIds.IsGeneralUpgrade(ID))
			{
				// A 0 from UpgradableHero means no hero can take this upgrade, so the button is
				// greyed and clicks show the notice.
				var id = General.instance().UpgradableHero(ID);
				if(id != 0)
				{
					btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
					{"amount",1},{"kid",id},
					{"itemName",title.txt}};
					
				}else
				{
					btnSelect.changeToGreyOnly();
					btnSelect.OnClick = new Action<object>(CannotUse);
				}
			}
		}
		btnSelect.txt = Data.getArString("Common.Use_button");
		bSale = false;
		
		// Rows whose data disallows use in the list hide the button.
		if(!m_data.useInList)
			btnSelect.SetVisible(false);
		else
			btnSelect.SetVisible(true);
				
		
		btnDetail.OnClick = new Action<object>(delegate(object param) {
			HashObject _detailInfo = new HashObject(new Hashtable{{"ID",ID},{"Category",m_data.category},{"inShop",false}});
			MenuMgr.instance.PushMenu("ChestDetail",_detailInfo, "trans_pop");
		});
	}
	
	/// <summary>
	/// Wraps an Action as a Boo ICallable so UseUpgrade can call AfterUseUpgrade; Call ignores its
	/// arguments and returns null.
	/// </summary>
	class CallableAction : Boo.Lang.ICallable
	{
		readonly Action action;
		
		public CallableAction(Action action)
		{
			this.action = action;
		}
		
		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
