/*
 * Shows one buyable item in a shop list, where the price is paid from the seed's castar balance.
 * SetRowData binds an InventoryItemData row. It sets the frame, price, owned count and purchase
 * cap, then resets the slider to 1. The slider and the numeric text box keep each other in sync,
 * and every Update rebuilds the Buy button's click parameters from the slider. Clicking Buy passes
 * those parameters to InventoryMenu.BuyCastarShop. The static InitItemUIData fills the icon,
 * title, description and frame for any item category, so other views can reuse it.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class CastarShopItem : ListItem
{
    public Label owned;
    public Label price;
	public bool bNew = false;
	private bool bSale = false;
	public SimpleLabel line;
	public Label avaliableCount;
	public Button btnDetail;
	public Label frame;
	
	public Label sliderFrame;
	public Slider slider;
	public InputText buyCnt;
	/// <summary>
	/// Upper bound for the slider and the typed amount. SetMaxBuy keeps it at 1 or more.
	/// </summary>
	protected int maxBuy = 0;
    private int totalGems = 0;
    private bool bUpdate = false;
	private int defValue = 1;
	
	private bool isInventory = true;
	
	private Color textGreen;
	
	private bool cut = false;	// 是否折扣
	
	private SELSAREN.DataTable.InventoryItemData _ItemData;
    private int lqsRemainingCount;
	
	public CastarShopItem()
	{
		textGreen = fortress.Global.ARGB(255, 21, 253, 21);
	}
	
	public override void Init()
	{
		icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.useTile = true;
		
		sliderFrame.Background = ((Texture2D)(TextureMgr.instance().LoadTexture((("Textures/UI/decoration/square_black")))));
		
		buyCnt.type = TouchScreenKeyboardType.NumberPad;
		buyCnt.filterInputFunc = handlerFilterInputFunc;
		buyCnt.inputDoneFunc = handlerInputDoneFunc;
		buyCnt.Init();
		buyCnt.txt = string.Empty + defValue;
		
		// The slider is the source of the amount. Typed text is pushed into it through the filter,
		// and its value is written back into the text box.
		slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
		slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		if(_ItemData.Category == 5
            || _ItemData.Category == MyItems.Category.MystryChest)
			btnDetail.Draw();
		
		description.Draw();
		
		title.Draw();
		
		icon.Draw();
		
		btnSelect.Draw();
		
		price.Draw();
		
		sliderFrame.Draw();
		
		slider.Draw();
		
		buyCnt.Draw();
		owned.Draw();
		line.Draw();
		
		frame.Draw();
		
		avaliableCount.Draw();
		
		GUI.EndGroup();
		// Draws the labels in the listed order, so frame and avaliableCount are painted over the
		// icon and button.
		return -1;
	}
	
	public virtual void SetMaxBuy(int price)
	{
		HashObject seed = GameMain.instance().getSeed();
		long totalGems = fortress.Global.INT64(seed["castar"]["castarValue"]);
		long tmp = (long)Mathf.Floor(totalGems / price);
		
		tmp = (long)Mathf.Min(_ItemData.avaliableCount, tmp);
		maxBuy = (int)Mathf.Max(1, tmp);
	}
	
	public virtual void SetPrice(int price)
	{
		this.price.txt = string.Empty + price;
	}
	
	public virtual void SetOwnedCnt(int cnt)
	{
		owned.txt = fortress.Data.getArString("Common.Owned") + ": " + cnt;
	}
	
	public override void Update()
	{
		handlerSliderValueChanged(slider.GetCurValue());
		Button btnSel = btnSelect;
		btnSel.clickParam = new Hash {
			{"iid", ID},
			{"price", _ItemData.Price},
			{"amount", slider.GetCurValue()},
			{"index", _ItemData.castarItemIndex}
		};
	}
	
	public override void InitContent()
	{
		InitItemUIData(icon, title, description, frame, _ItemData.Category, ID);
	}
	
	public override void UpdateData()
	{
		// An item missing from the seed's "items" table counts as 0 owned.
		HashObject homeSeed = GameMain.instance().getSeed();
		SetOwnedCnt(homeSeed["items"]["i" + ID] == null ? 0 : fortress.Global.INT32(homeSeed["items"]["i" + ID]));
	}
	
	public override int GetID(){return ID;}
	
	private void OnBuyClick(object param){
		(MenuMgr.getInstance().GetMenu("InventoryMenu") as InventoryMenu).BuyCastarShop(param);
	}
	
	protected virtual void handlerSliderValueChanged(long val)
	{
		buyCnt.txt = string.Empty + val;
	}
	
	protected virtual void handlerSliderTouchDown(bool val, Slider slider)
	{
		object obj = null;
		
		if(val){
			obj = new Hash {{"updateable", 0}};
			handlerDelegate.handleItemAction("updateable", obj);
		}else{
			obj = new Hash {{"updateable", 1}};
			handlerDelegate.handleItemAction("updateable", obj);
		}
	}
	
	protected virtual string handlerFilterInputFunc(string oldStr, string newStr)
	{
		int maxCnt = maxBuy;
		string tmp = fortress.Global.FilterStringToNumberStr(newStr);
		int buyCount = 0;
		if(tmp != string.Empty)
		{
			buyCount = fortress.Global.INT32(tmp);
		}
		
		buyCount = buyCount > 0 ? buyCount : 0 ;
		buyCount = buyCount < maxCnt ? buyCount : maxCnt;
		
		slider.SetCurValue(buyCount);
		
		return buyCount != 0 ?  string.Empty + buyCount : string.Empty;
	}
	
	protected virtual string handlerInputDoneFunc(string input)
	{
		string tmp;
		
		if(fortress.Global.FilterStringToNumberStr(input) == string.Empty){
			slider.SetCurValue(defValue);
			buyCnt.txt = string.Empty + defValue;
			tmp = string.Empty + defValue;
		}else{
			tmp = input;
		}
		return tmp;
	}
	
	public override void SetRowData(object data)
	{
		_ItemData = data as SELSAREN.DataTable.InventoryItemData;
		// A dropGear value of 1 selects the equipment frame texture.
		if(_ItemData.dropGear == 1)
			frame.Background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/frame_metal_square_equipment");
		else
			frame.Background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/frame_metal_square");
		
		btnSelect.changeToGreen();
		btnSelect.OnClick = new System.Action<object>(OnBuyClick);

		SetPrice(_ItemData.Price);
		avaliableCount.txt = string.Format(fortress.Data.getArString("Steal.Logic_16"), _ItemData.avaliableCount);
		// The ID must be set before SetOwnedCnt, which reads it. maxBuy must be computed before
		// slider.Init uses it as the range.
		SetID(_ItemData.ID);
		SetOwnedCnt((int)MyItems.instance().countForItem(ID));
		SetMaxBuy(_ItemData.Price);
		slider.Init(maxBuy);
		slider.SetMinValue(defValue);
		slider.SetCurValue(defValue);
		
		btnSelect.txt = fortress.Data.getArString("Common.Buy");
		Button btnSel = btnSelect;
		btnSel.clickParam = new Hash {
			{"iid", ID},
			{"price", _ItemData.Price},
			{"amount", slider.GetCurValue()},
			{"index", _ItemData.castarItemIndex}
		};
		
		// Opens ChestDetail with inShop set. The button is only drawn for category 5 and
		// MystryChest items.
		btnDetail.OnClick = new System.Action<object>(delegate(object param)
		{
			Hash chestData = new Hash();
			chestData.Add("ID", ID);
			chestData.Add("Category", _ItemData.Category);
			chestData.Add("inShop", true);
			HashObject chestObject = new HashObject(chestData);
			MenuMgr.instance.PushMenu("ChestDetail", chestObject, "trans_pop");
		});
	}
	
	public static void InitItemUIData(Label icon, Label title, Label description, Label frame, int Category, int ID)
	{
		if(Category <= 0)
			Category = MyItems.GetItemCategory(ID);
		
		// jewel decompose with color no matter role's race
		if(icon != null)
		{
			if(Category == MyItems.Category.Jewel)
			{
				ColorStruct colorStruct = MyItems.GetJewelColor(ID);
				icon.SetColorableLabel(colorStruct);
			}
			else if(Category == MyItems.Category.KnowledgeCrystal)
			{
				icon.m_bLabelWithColor = false;
				icon.useTile =false;
				icon.mystyle.normal.background = (Texture2D)(TextureMgr.instance().LoadTexture(("Textures/UI/icon/i4130")));
				icon.tips = fortress.Data.getArString("itemDesc" + ".i" + ID);
			}
			else
			{
				icon.m_bLabelWithColor = false;
				string tileName = MyItems.GetItemTileName(ID);
				
				icon.TileName = tileName;
				// These two IDs use a full texture loaded from "Textures/UI/icon/i{ID}" instead of
				// a sprite tile.
				if(ID == 292 || ID == 312)
				{
					icon.useTile =false;
					icon.mystyle.normal.background = 
						(Texture2D)(TextureMgr.instance().LoadTexture(string.Format("Textures/UI/icon/i{0}", ID)));
				}
				else
				{
					icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(tileName);
					icon.useTile = true;
				}
				
				icon.tips = fortress.Data.getArString("itemDesc" + ".i" + ID);
			}
		}
		
		if(title != null)
		{
			if(Category == MyItems.Category.MystryChest)
				title.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestName(ID);
			else
				title.txt = fortress.Data.getArString("itemName" + ".i" + ID);
		}
			
		
		if(description != null)
		{
			if(Category == MyItems.Category.MystryChest)
				description.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestDesc(ID);
			else if(Category == MyItems.Category.LevelChest)
				description.txt = fortress.Data.getArString("Common.LevelChestDesc", new int[]{SELSAREN.DataTable.MystryChestControl.Instance.GetLevelOfChest(ID)} );
			else if (Category == MyItems.Category.Chest)
				description.txt = fortress.Data.getArString("Common.LookInside");
			else
				description.txt = fortress.Data.getArString("itemDesc" + ".i" + ID);
		}
			
		
		if(frame != null)
			frame.SetVisible(Category == MyItems.Category.MystryChest || Category == MyItems.Category.LevelChest);
	}
}
