/*
 * Three list rows. SubItem shows an InventoryInfo entry and picks its icon by kind: mystery chest,
 * level chest, plain item or gear. SubItem_MysteryPreview reuses that row, shows the quantity as
 * "X" plus the count and hides the backing for some columns. BoostItem builds a row from a
 * Hashtable, shows the owned count and the normal and sale prices, and wires the buy-and-use and
 * use buttons. Each row needs Init or SetRowData before Draw, since those fill the labels and
 * sprites that Draw uses.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class SubItem : ListItem {
	public Label backLabel;
	
	protected InventoryInfo m_data;
	public Label frame;
	public ItemPic pic;
	
	public Label gearItemColor;
	public Material colorMaterial;
	public Texture colorItemImage;
	private Material mat;
	

	private Color mColor = Color.white;
	
	public override int Draw() {
		GUI.BeginGroup(this.rect);
		this.backLabel.Draw();
		this.title.Draw();
		this.icon.Draw();
		this.pic.Draw();
        this.description.Draw();
		this.frame.Draw();
		// The tint overlay is drawn over the icon rect only when gearItemColor is visible, which
		// only the gear branch of SetRowData sets. GUI.color is reset so later controls are not
		// tinted.
		if(this.gearItemColor!=null&&this.gearItemColor.isVisible()){
			GUI.color = this.mColor;
			GUI.DrawTexture(this.icon.rect, this.colorItemImage);
			GUI.color = Color.white;
		}
		GUI.EndGroup();
		
		return 0;
	}
	
	public override void SetRowData(object data) {
		this.m_data = data as InventoryInfo;
		
		this.pic.SetId(this.m_data.id);
		this.pic.SetVisible(true);
		InventoryObj.InitItemUIData(null, this.title, null, frame, -1, m_data.id);
        this.description.txt = "" + this.m_data.quant;
		frame.SetVisible(false);
		
		// The overlay is hidden again on every fill, so only gear data shows it.
		this.gearItemColor.SetVisible(false);
		
		if(SELSAREN.DataTable.MystryChestControl.Instance.IsMystryChest(m_data.id))
		{
			string picName = SELSAREN.DataTable.MystryChestControl.Instance.GetChestImage(m_data.id);
			// If the chest image tile does not exist, a fixed fallback tile is used instead.
			if(TextureMgr.instance().IsTileExist(picName))
				this.icon.TileName = picName;
			else
				this.icon.TileName ="i10005";
		}
		else if(SELSAREN.DataTable.MystryChestControl.Instance.IsLevelChest(m_data.id))
		{
			string picName = SELSAREN.DataTable.MystryChestControl.Instance.GetLevelChestImage(m_data.id);
			this.icon.TileName = picName;
			frame.SetVisible(true);
		}
		else if(!m_data.useGearSpt)
		{
			// An empty image name falls back to "i" plus the id; for example, id 2001 gives
			// "i2001".
			if(((fortress.Data)Datas.instance()).getImageName(m_data.id)==string.Empty)
				this.icon.TileName="i" + m_data.id;
			else
				this.icon.TileName=((fortress.Data)Datas.instance()).getImageName(m_data.id);
		}
		else if(m_data.useGearSpt)
		{
			
			// Gear rows hide pic, draw the icon from the background sprite and tint it and the
			// title by rarity. Rarity is 0 when no Arm is found for the id.
			this.pic.SetVisible(false);
			this.gearItemColor.SetVisible(true);
			if(this.mat==null)
				this.mat = new Material(this.colorMaterial);
			Arm armObj = GearManager.Instance().GearWeaponry.GetArmsByGId(m_data.id);
			int rare = 0;
			if (armObj!= null) rare = armObj.Rare;
			this.mColor = fortress.GearManagerCommon.GetRareColor(rare);
			this.icon.tile.spt = TextureMgr.instance().BackgroundSpt();
			this.icon.TileName=GearGDS.instance().GetPic(m_data.id);
			this.title.txt = fortress.Data.getArString("gearName.g"+m_data.id);
			this.title.SetTextColor(mColor);
		}

		// An id of 0 or less hides everything. Otherwise the icon shows only if it is still
		// visible and pic is not, so branches that leave pic visible show pic instead of the icon.
		bool visible = m_data.id > 0;
		icon.SetVisible(visible && icon.isVisible() && !pic.isVisible());
		pic.SetVisible(visible && pic.isVisible());
        description.SetVisible(visible);
        title.SetVisible(visible);
	}
	
	public override void Init () {
		this.icon.useTile=true;
		this.icon.tile.spt = TextureMgr.instance().ItemSpt();
		this.pic.Init();
	}
}

[System.Serializable]
public class SubItem_MysteryPreview : SubItem 
{
    public override void SetRowData(object data)
    {
        base.SetRowData(data);
        // Replaces the base quantity text; a count of 3 shows "X3".
        description.txt = "X" + m_data.quant;
        bool visible = m_data.id > 0;
        icon.SetVisible(visible && icon.isVisible() && !pic.isVisible());
		pic.SetVisible(visible && pic.isVisible());
        description.SetVisible(visible);
        title.SetVisible(visible);
    }
    
    public override int Draw()
    {
        base.Draw();
        return 0;
    }

    public override void SetIndexInList(int index)
    {
        base.SetIndexInList(index);
        // Index 0 maps to 1 and 1 maps to 2, which keep the backing; index 2 maps to 3 and 3 maps
        // to 0, which hide it. The pattern repeats every four rows.
        int idx = (index + 1) % 4;
        if (idx == 3 || idx == 0)
            backLabel.SetVisible(false);
        else
            backLabel.SetVisible(true);
    }
}

[System.Serializable]
public class BoostItem : ListItem {
	private int itemId;
	private int recType;
	public Button btnBuyUse;
	public SimpleLabel money;
	public SimpleLabel backlabel;
	public Label price;
	public Label salePrice;
	public Label deleteLine;
	public Label sale;
	public Label owned;
	private bool bSale;
	private int ownedNum;
	private bool isUse;

	public override int Draw() {
		GUI.BeginGroup(this.rect);
		this.backlabel.Draw();
		this.icon.Draw();
		this.title.Draw();
		this.description.Draw();
		this.owned.Draw();
		if(this.isUse){
			this.btnSelect.Draw();
		}else{
			this.btnBuyUse.Draw();
			this.price.Draw();
			if(this.bSale){
				this.sale.Draw();
				this.salePrice.Draw();
				this.deleteLine.Draw();
			}
		}
		
		GUI.EndGroup();
		return 0;
	}

	public override void Update(){
	}
	
	public override void SetRowData (object data) {
		// The data must be a Hashtable with "ID" and "recType" entries that convert to int.
		this.itemId = System.Convert.ToInt32((data as Hashtable)["ID"]);
		this.recType = System.Convert.ToInt32((data as Hashtable)["recType"]);
		this.icon.useTile = true; 
		this.icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		this.icon.tile.name = "i" + this.itemId;
		this.ownedNum = (int)MyItems.instance().countForItem(this.itemId);
		// Any owned count other than 0 switches the row to use mode, where Draw shows btnSelect
		// instead of the buy button and prices.
		if(this.ownedNum != 0) {
			this.isUse = true;
			this.owned.txt =fortress.Data.getArString("Common.Owned")+": "+ this.ownedNum;
		}else{
			this.isUse = false;
			this.owned.txt = fortress.Data.getArString("Common.Owned")+": 0";
		}
		this.title.txt =  fortress.Data.getArString("itemName.i" + this.itemId);
		this.description.txt =  fortress.Data.getArString("itemDesc.i" + this.itemId);
		this.btnBuyUse.txt = fortress.Data.getArString("Common.BuyAndUse_button");
		this.btnSelect.txt =fortress.Data.getArString("Common.Use_button");
		
		// The last argument picks which price is read; when the two differ, the row is shown as on
		// sale.
		int normalPrice = Shop.instance.getPriceOfItem(Shop.PRODUCT, this.itemId, true);
		int salesPrice = Shop.instance.getPriceOfItem(Shop.PRODUCT, this.itemId, false);
		this.money.txt = "" + normalPrice;
		this.price.txt =  "" + normalPrice;
		this.salePrice.txt = "" + salesPrice; 
		// In sale mode the normal price is grey and crossed out by deleteLine, whose width comes
		// from the price.
		if(normalPrice != salesPrice) {
			this.bSale = true;
			this.price.mystyle.normal.textColor = new Color(196/255f, 196/255f, 196/255f, 1);
			this.price.font = FontType.NUMBER;
			this.deleteLine.rect.width = (float)SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(normalPrice);
		}
		else {
			this.bSale = false;
			this.price.mystyle.normal.textColor = new Color(1, 1, 1, 1);
			this.price.font = FontType.NUMBER3;
		}
		
		// After swiftBuy succeeds, the callback raises the local count, switches to use mode,
		// updates the owned text and uses the item.
		this.btnBuyUse.OnClick = delegate(object param){
			System.Action nextFunc = delegate {
				++ownedNum;
				isUse = true;
				this.owned.txt = fortress.Data.getArString("Common.Owned")+": "+ ownedNum;
				MyItems.instance().Use(itemId);
			};
			Shop.instance.swiftBuy(itemId,new DelegateCallable(nextFunc));
		};
		// Using an owned item does not change ownedNum here.
		this.btnSelect.OnClick = delegate(object param){
			MyItems.instance().Use(this.itemId);
		};
	}
}
