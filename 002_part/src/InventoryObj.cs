/*
 * Shows one item row in a list, in one of three modes that SetRowData picks from the row data. A
 * nonzero price that is AllianceShopItemData makes an alliance shop entry. Any other nonzero price
 * makes a gem shop entry with a slider and a number box for the buy count. A zero price makes an
 * owned-item row with a Use button. In gem shop mode, Update keeps the sale countdown, the total
 * price and btnSelect.clickParam in step with the slider. UpdateData sets bUpdate so that the next
 * Update rebuilds the slider against the current gem balance. The static InitItemUIData fills the
 * icon, title, description and frame by category and is shared with InventoryObj2.
 */
using UnityEngine;
using System;
using System.Collections;
using SELSAREN.DataTable;
using fortress;

[Serializable]
public class InventoryObj:ListItem
{
	public Label owned;
	public Label price;
	public Label totalPrice;
	public Label salePrice;
	public bool bNew = false;
	int salePriceNum = 0;
	bool bSale = false;
	public SimpleLabel line;
	public Button btnDetail;
	
	public Label deleteLine;
	public Label countDown;
	
	public Label sale;
	public Label frame;
	public Label priceFrame;
	public Label cdFrame;
	
	public Label sliderFrame;
	public Slider slider;
	public InputText buyCnt;
	protected int maxBuy;
	private int totalGems;

	bool bUpdate = false;
	int defValue = 1;

	/// <summary>
	/// Only the alliance branch of SetRowData clears this, and while it is false Update does
	/// nothing.
	/// </summary>
	bool isInventory = true;	// not in alliance shop

	
	Color textGreen = Global.ARGB(255,21,253,21);
	/// <summary>
	/// Upper bound for maxBuy, whatever the gem balance allows.
	/// </summary>
	const int maxLimit = 100;
	
	#region implemented abstract members of ListItem
	/// <summary>
	/// Hooks the number box and the slider to the handlers below so that each control mirrors the
	/// other; the box starts at defValue.
	/// </summary>
	public override void Init ()
	{
		icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.useTile = true;
		
		sliderFrame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/square_black") as Texture2D;
		cdFrame.Background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/square_black_ok") as Texture2D;
		priceFrame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/icon/Pve_Orange") as Texture2D;
		
		buyCnt.type = TouchScreenKeyboardType.NumberPad;
		buyCnt.filterInputFunc = handlerFilterInputFunc;
		buyCnt.inputDoneFunc = handlerInputDoneFunc;
		buyCnt.Init();
		
		buyCnt.txt = "" + defValue;
		
		slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
		
		slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);
	}
	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		
		
		
		// The detail button is drawn only for category 5 or mystery chests.
		if(_ItemData.Category == 5 || _ItemData.Category == MyItems.Category.MystryChest)
			btnDetail.Draw();
		
		description.Draw();
		title.Draw();
		icon.Draw();		
		btnSelect.Draw();	
		
		// While on sale, the original price is drawn with a strike line next to the sale price and
		// countdown; otherwise only the price is drawn.
		if(bSale)
		{
			priceFrame.Draw();
			cdFrame.Draw();
			price.Draw();
			sale.Draw();
			salePrice.Draw();
			deleteLine.Draw();
			countDown.Draw();
		}
		else
			price.Draw();
		
		totalPrice.Draw();
		
		sliderFrame.Draw();
		slider.Draw();
		buyCnt.Draw();
		
		owned.Draw();
		line.Draw();
		
		frame.Draw();
		
		GUI.EndGroup();
		return -1;
	}
	#endregion
	
	public virtual void SetSalePrice (int price)
	{
		salePriceNum = price;
		salePrice.txt = "" + price;
	}
	int lqsRemainingCount = 0;
	/// <summary>
	/// Sets the largest count the player can buy. For example, 250 gems at price 30 floors to 8,
	/// min(100, 8) is 8, and max(1, 8) keeps 8; 10 gems at price 30 gives 0, which is raised to 1.
	/// A limited-quantity sale in progress forces the count to 1.
	/// </summary>
	public virtual void SetMaxBuy (int price)
	{
		long tempMaxBuy = (long)Mathf.Floor (Payment.instance ().Gems / price);
		tempMaxBuy = (long)Mathf.Min(maxLimit, tempMaxBuy);
		maxBuy = (int)Mathf.Max(1, tempMaxBuy);
		if (lqsRemainingCount > 0)
			maxBuy = 1; // just one
	}
	
	public virtual void SetPrice (int price)
	{
		this.price.txt = "" + price;
	}
	
	/// <summary>
	/// Multiplies the current sale price by the count and clamps the result at 0. For example, sale
	/// price 30 and 3 items give 90; the result is kept in totalGems for clickParam.
	/// </summary>
	public virtual void SetTotalPrice (int buyNum)
	{
		var curTimeStamp = GameMain.unixtime();
		
		totalGems = Mathf.Max(0, _ItemData.GetSalePrice(curTimeStamp) * buyNum);

		totalPrice.txt = "" + totalGems;
	}
	
	public virtual void SetOwnedCnt (int cnt)
	{
		owned.txt = Data.getArString("Common.Owned") + ": " + cnt;
	}
	
	public override void Update ()
	{
		if(isInventory){
			var curTimeStamp = GameMain.unixtime();
			
			if(_ItemData.IsOnSaleNow(curTimeStamp))
			{
				if(lqsRemainingCount > 0)
				{
					countDown.mystyle.normal.background = null;
					countDown.mystyle.padding.left=0;
					countDown.txt = Data.getArString("QuantitySale.Remaining") + lqsRemainingCount;
				}
				else
				{
					long _RemainTime = _ItemData.SaleEndTime - curTimeStamp;
					// More than 21600 seconds left shows a generic limited-time label instead of a
					// clock.
					if (_RemainTime > 21600)  // 6 hours
						countDown.txt = Data.getArString("Common.LimitedTime");
					else
						countDown.txt = Global.timeFormatShortStr(_RemainTime, true);
				}
			}
			else
			{
				// The sale has ended since SetRowData ran, so the price goes back to full-price
				// styling and the sale parts stop drawing.
				bSale = false;
				price.mystyle.normal.textColor = new Color(255/255f,255/255f,255/255f,255/255f);
				price.font = FontType.mid;
			}
			
			// bUpdate is set by UpdateData. The slider is rebuilt with a max from the current gems
			// and reset to defValue, and only once a sale price is known.
			if(bUpdate && salePriceNum!=0)
			{
				SetMaxBuy(salePriceNum);
				
				slider.Init((long)maxBuy);
				
				slider.SetMinValue(defValue);
				slider.SetCurValue(defValue);
				
				bUpdate = false;
			}
			
			// The total and the number box follow the slider on every Update, so a drag shows up
			// in both.
			SetTotalPrice((int)slider.GetCurValue());
			
			handlerSliderValueChanged(slider.GetCurValue());
			
			// Rebuilt on each call so the buy handler receives the current total and amount.
			btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
				{"price",totalGems},
				{"amount",slider.GetCurValue()},
				{"itemName",title.txt}};
		}
	}
	public override void InitContent ()
	{
		InitItemUIData(this.icon,this.title,this.description,this.frame,_ItemData.Category,ID);
		
	}
	
	public override void UpdateData ()
	{
		HashObject seed = GameMain.instance().getSeed();
		// Owned counts sit in the seed under "i" plus the ID, and a missing entry counts as 0.
		SetOwnedCnt((seed["items"]["i"+ID]==null)?0:Global.INT32(seed["items"]["i"+ID]));
		
		bUpdate = true;
	}
	
	public override int GetID ()
	{
		return ID;
	}
	
	/// <summary>
	/// During a limited-quantity sale with enough gems, -1 goes to UpdateLQSRemainingCount and the
	/// returned count is kept; the purchase itself is passed to InventoryMenu.BuyInventory with the
	/// click parameters.
	/// </summary>
	void OnBuyClick(object param)
	{
		if (lqsRemainingCount > 0 && Payment.instance().Gems >= salePriceNum )
		{
			var curTimeStamp = GameMain.unixtime();
			lqsRemainingCount = _ItemData.UpdateLQSRemainingCount(curTimeStamp, -1);
		}
		(MenuMgr.getInstance().GetMenu("InventoryMenu") as InventoryMenu).BuyInventory(param);
	}
	void OnAllianceBuyClick(object param)
	{
		if(handlerDelegate != null)
			handlerDelegate.handleItemAction("alliance_buy_item",_ItemData);
	}
	
	protected virtual void handlerSliderValueChanged(long val)
	{
		buyCnt.txt = ""+val;
	}
	
	/// <summary>
	/// Sends "updateable" 0 to the delegate when val is true and 1 otherwise.
	/// </summary>
	protected virtual void handlerSliderTouchDown(bool val,Slider slider)
	{
		object _itemInfo = null;
		if(val)
		{
			_itemInfo = new Hashtable{{"updateable", 0}};
			handlerDelegate.handleItemAction("updateable",_itemInfo);
		}
		else
		{
			_itemInfo = new Hashtable{{"updateable", 1}};
			handlerDelegate.handleItemAction("updateable",_itemInfo);
		}
	}
	
	/// <summary>
	/// Strips non-digits, clamps to the range 0 to maxBuy and moves the slider to match. Zero comes
	/// back as an empty string so the box can be cleared while typing; with maxBuy 8, typing "12"
	/// shows 8.
	/// </summary>
	protected virtual string handlerFilterInputFunc(string oldStr,string newStr)
	{
		int maxVal= maxBuy;
		string outStr = Global.FilterStringToNumberStr(newStr);
		int inValue = 0;
		if(outStr != string.Empty)
			inValue = Global.INT32(outStr);
		
		inValue = inValue > 0 ? inValue : 0;
		inValue = inValue < (int)maxVal ? inValue : (int)maxVal;
		
		slider.SetCurValue(inValue);
		return (inValue != 0) ? string.Format("" + inValue) : string.Empty;
	}
	
	/// <summary>
	/// When the input holds no digits at the end, the slider and the box both go back to defValue.
	/// </summary>
	protected virtual string handlerInputDoneFunc(string input)
	{
		string _str;
		if(Global.FilterStringToNumberStr(input) == string.Empty)
		{
			slider.SetCurValue(defValue);
			buyCnt.txt = "" + defValue;
			_str = "" + defValue;
		}
		else
		{
			_str = input;
		}
		return _str;
	}
	
	InventoryItemData _ItemData = null;

	public override void SetRowData (object data)
	{
		// Data that is not already InventoryItemData is converted through the Boo runtime.
		_ItemData = (data is InventoryItemData)?(InventoryItemData)data:(InventoryItemData)Boo.Lang.Runtime.RuntimeServices.Coerce(data, typeof(InventoryItemData));
		
		if(_ItemData.dropGear == 1)
		{
			frame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/frame_metal_square_equipment") as Texture2D;
		}
		else
			frame.Background = TextureMgr.instance().LoadTexture( "Textures/UI/decoration/frame_metal_square") as Texture2D;
		
		// A nonzero price marks a shop entry; a zero price falls through to the owned-item Use
		// branch.
		if (_ItemData.Price != 0)
		{
			AllianceShopItemData allianceData = data as AllianceShopItemData;
			if(allianceData != null)
			{
				#region Alliance Shop
				//not in inventory
				isInventory = false;
				
				btnSelect.changeToBlue();
				btnSelect.OnClick = new Action<object>(OnAllianceBuyClick);
				
				SetPrice (_ItemData.Price);
				this.SetID(_ItemData.ID);
				SetOwnedCnt((int)MyItems.instance().countForItem(ID));
				
				price.image = TextureMgr.instance().LoadTexture("Textures/UI/decoration/personal_icon") as Texture;
				price.rect.x = 470f;
				price.rect.height = 46f;
				
				slider.SetVisible(false);
				sliderFrame.SetVisible(false);
				buyCnt.SetVisible(false);
				totalPrice.SetVisible(false);
				#endregion
			}
			else
			{
				#region Inventory
				//in inventory
				isInventory = true;
				
				btnSelect.changeToGreen();
				btnSelect.OnClick = new Action<object>(OnBuyClick);
				
				
				SetPrice(_ItemData.Price);
				price.image = TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_icon_gems") as Texture;
				price.rect.x = 480f;
				price.rect.height = 25f;
				
				totalPrice.image = TextureMgr.instance().LoadTexture("Textures/UI/icon/resource_icon_gems") as Texture;
				totalPrice.rect.x = 480f;
				totalPrice.rect.height = 25f;
				
				totalPrice.mystyle.normal.textColor = textGreen;
				
				var curTimeStamp = GameMain.unixtime();
				
				// Reset on each call so a reused row does not keep the remaining count of the item
				// it showed before.
				lqsRemainingCount = 0;
				if(_ItemData.IsOnSaleNow(curTimeStamp))
				{
					bSale = true;
					price.mystyle.normal.textColor = new Color(153/255f,138/255f,125/255f);
					price.font = FontType.small;
					// The strike line is sized to the width of the original price text.
					deleteLine.rect.width = InventoryItemData.GetPriceDeleteLineWidth(_ItemData.Price);
					
					if(_ItemData.IsOnLimitedQuantitySale()) 
					{
						lqsRemainingCount = _ItemData.UpdateLQSRemainingCount(curTimeStamp, 0); 
					}
				}
				else
				{
					bSale = false;
					price.mystyle.normal.textColor = new Color(255/255f,255/255f,255/255f,255/255f);
					price.font = FontType.mid;
				}
				
				this.SetID(_ItemData.ID);
				SetOwnedCnt((int)MyItems.instance().countForItem(ID));
				
				// Order matters here: the sale price feeds SetMaxBuy, maxBuy sizes the slider, and
				// the total is read from the slider's starting value.
				SetSalePrice(_ItemData.GetSalePrice(curTimeStamp));
				SetMaxBuy(salePriceNum);
				
				slider.Init((long)maxBuy);
				slider.SetMinValue(defValue);
				slider.SetCurValue(defValue);

				SetTotalPrice((int)slider.GetCurValue());
				#endregion
			}
			
			btnSelect.txt = Data.getArString("Common.Buy");
		}
		else
		{
			this.SetID(_ItemData.ID);
			SetOwnedCnt(_ItemData.Count);//not shoping
			
			// The Use handler takes the item ID from clickParam, not from this row.
			btnSelect.OnClick = new Action<object>(delegate(object param) {
				int iid = Global.INT32((param as Hashtable)["iid"]);
				MyItems.instance().Use (iid);
			});
			btnSelect.txt = Data.getArString("Common.Use_button");
			bSale = false;
			
			//部隊訓練量 不可在背包直接使用
			if(_ItemData.Category == MyItems.Category.Speed)
			{
				btnSelect.SetVisible(false);
			}
		}
		
		// First click parameters; in gem shop mode Update rebuilds them with the live total and
		// amount.
		btnSelect.clickParam = new Hashtable {{"iid",ID},{"itemPtr",this},
			{"price",totalGems},
			{"amount",slider.GetCurValue()},
			{"itemName",title.txt}};
		// Opens the detail menu flagged as being in the shop.
		btnDetail.OnClick = new Action<object>(delegate(object param) {
			HashObject _detailInfo = new HashObject(new Hashtable{{"ID",ID},{"Category",_ItemData.Category},{"inShop",true}});
			MenuMgr.instance.PushMenu("ChestDetail",_detailInfo, "trans_pop");
		});
	
	}
	
	/// <summary>
	/// Fills whichever of the four labels are not null. A category of 0 or less is looked up from
	/// the ID. Jewels get a colored label, knowledge crystals a fixed texture, and items 292 and
	/// 312 a texture of their own instead of a sprite tile. Titles, descriptions and frame
	/// visibility differ for mystery and level chests.
	/// </summary>
	public static void InitItemUIData(Label icon,Label title,Label description,Label frame,int Category,int ID)
	{
		if(Category <= 0)
		  Category = MyItems.GetItemCategory(ID);
		
		if(icon != null)
		{
			if(Category == MyItems.Category.Jewel) // Jewel
			{
				ColorStruct _JewelColor = MyItems.GetJewelColor(ID);
				icon.SetColorableLabel(_JewelColor);
			}
			else if (Category == MyItems.Category.KnowledgeCrystal)
			{
				icon.m_bLabelWithColor = false;
				icon.useTile = false;
				icon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/i4130") as Texture2D;
				icon.tips = fortress.Data.getArString("itemDesc.i"+ID);
			}
			else
			{
				icon.m_bLabelWithColor = false;
				
				string _tileName = MyItems.GetItemTileName(ID);
				icon.TileName = _tileName;
				if(ID == 292 || ID == 312)
				{
					icon.useTile = false;
					icon.mystyle.normal.background = TextureMgr.instance().LoadTexture(
						string.Format ("Textures/UI/icon/i{0}", ID)) as Texture2D;
				}
				else
				{
					icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(_tileName);
					icon.useTile = true;
				}
				icon.tips = fortress.Data.getArString("itemDesc.i"+ID);
			}
		}
		if(title != null)
		{
			if(Category == MyItems.Category.MystryChest)
			{
				title.txt = MystryChestControl.Instance.GetChestName(ID);
			}
			else
				title.txt = fortress.Data.getArString("itemName.i"+ID);
		}
		if(description != null)
		{
			if(Category == MyItems.Category.MystryChest)
			{
				description.txt = MystryChestControl.Instance.GetChestDesc(ID);
			}
			else if (Category == MyItems.Category.LevelChest)
			{
				int level = MystryChestControl.Instance.GetLevelOfChest(ID);
				// The chest level is passed as the format argument of the localized description.
				description.txt = fortress.Data.getArString("Common.LevelChestDesc", (fortress.KArray)new int[]{level});
			}
			else if(Category == MyItems.Category.Chest)
			{
				description.txt = fortress.Data.getArString("Common.LookInside");
			}
			else
			{
				description.txt = fortress.Data.getArString("itemDesc.i"+ID);
			}
		}
		if(frame != null)
		{
			// Only mystery chests and level chests show the frame; every other category hides it.
			if(Category == MyItems.Category.MystryChest)
				frame.SetVisible(true);
			else if (Category == MyItems.Category.LevelChest)
				frame.SetVisible(true);
			else
				frame.SetVisible(false);
		}
	}	
}
