/// <summary>
/// A list row for one speed-up item. It shows the owned count with a Use button when the player
/// holds the item, or the shop price with a Buy and Use button when not. SetRowData fills the row
/// from a Hashtable carrying itemId, itemType, targetId and targetData, and Update rebuilds it when
/// the owned count changes. Using goes through SpeedUp.apply. Buying goes through Shop.swiftBuy,
/// after which the row refreshes and uses the item at once.
/// </summary>
[System.Serializable]
public class SpeedUpItem : ListItem
{
	public Label bgLabel;

	public Label cntLabel;

	private System.Collections.Hashtable contentData;

	/// <summary>
	/// Action name sent to handlerDelegate when the item is not in the shop catalogue.
	/// </summary>
	[System.NonSerialized]
	public static string ACTION_NOITEM = "speedupitem_noitem";

	public Label price;

	public Label salePrice;

	public Label deleteLine;

	public Label sale;

	/// <summary>
	/// True when the original and sale prices differ; Draw then adds the sale badge, sale price and
	/// strike line.
	/// </summary>
	private bool bSale = false;

	private int _ItemId = 0;

	/// <summary>
	/// Last owned count shown, used to skip rebuilding the row when it hasn't changed.
	/// </summary>
	private int _ItemCount = 0;

	/// <summary>
	/// Icons are drawn as tiles from the item sprite sheet; SetRowData picks the tile name.
	/// </summary>
	public override void Init()
	{
		this.icon.useTile = true;
		this.icon.tile.spt = TextureMgr.instance().ItemSpt();
	}

	public override int Draw()
	{
		UnityEngine.GUI.BeginGroup(this.rect);
		this.bgLabel.Draw();
		this.icon.Draw();
		this.title.Draw();
		this.description.Draw();
		this.btnSelect.Draw();
		this.cntLabel.Draw();
		this.price.Draw();
		if (this.bSale)
		{
			this.sale.Draw();
			this.salePrice.Draw();
			this.deleteLine.Draw();
		}
		UnityEngine.GUI.EndGroup();
		return 0;
	}

	public override void SetRowData(object data)
	{
		this.contentData = data as System.Collections.Hashtable;
		this._ItemId = fortress.Global.INT32(this.contentData["itemId"]);
		this.icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(Boo.Lang.Runtime.RuntimeServices.op_Addition("i", this.contentData["itemId"]), TextureType.ITEM);
		this.title.txt = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("itemName.i", this.contentData["itemId"]));
		this.description.txt = fortress.Data.getArString(Boo.Lang.Runtime.RuntimeServices.op_Addition("itemDesc.i", this.contentData["itemId"]));
		// Forced so the row is built even when the owned count matches the stored value, such as 0
		// on a fresh row.
		this.Update(true);
	}

	public override void Update()
	{
		this.Update(false);
	}

	/// <summary>
	/// Rebuilds labels and button on a count change or when forced. While nothing is owned, the
	/// price is re-read on every call, so a sale starting or ending shows without a count change.
	/// </summary>
	private void Update(bool force)
	{
		long itemCount = MyItems.instance().countForItem(this._ItemId);
		if ((itemCount != this._ItemCount) || force)
		{
			this._ItemCount = (int)itemCount;
			if (itemCount > 0L)
			{
				this.cntLabel.txt = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(fortress.Data.getArString("Common.Own"), ":"), this._ItemCount);
				this.cntLabel.image = null;
				this.cntLabel.SetVisible(true);
				// Owned items hide price info, so the sale labels are turned off too.
				this.bSale = false;
				this.price.SetVisible(false);
				this.btnSelect.txt = fortress.Data.getArString("Common.Use_button");
				this.btnSelect.changeToBlue();
				((UIObject) (this.btnSelect)).OnClick = new System.Action<object>(this.useBtnCall);
			}
			else
			{
				this.price.SetVisible(true);
				this.salePrice.SetVisible(true);
				this.cntLabel.SetVisible(false);
				this.btnSelect.txt = fortress.Data.getArString("Common.BuyAndUse_button");
				this.btnSelect.changeToGreen();
				((UIObject) (this.btnSelect)).OnClick = new System.Action<object>(this.buyAndUseBtnCall);
				this.UpdatePrice();
			}
		}
		else
		{
			if (((int) itemCount) == 0)
			{
				this.UpdatePrice();
			}
		}
	}

	/// <summary>
	/// Refreshes the row once SpeedUp.apply calls back, so the count drops after use.
	/// </summary>
	private void useItem(int type, int itemId, int targetId, QueueItem targetData)
	{
		Boo.Lang.ICallable callback = new ActionCallable(delegate { this.Update(false); });
		global::SpeedUp.instance().apply(type, itemId, targetId, targetData, callback);
	}

	private void UpdatePrice()
	{
		// Both calls need Shop.instance to exist; origin true gives the struck-through price and
		// false the current one.
		int price = Shop.instance.getPriceOfItem(Shop.SPEEDUP, this._ItemId, true);
		int salePrice = Shop.instance.getPriceOfItem(Shop.SPEEDUP, this._ItemId, false);
		// An item missing from the catalogue reports ACTION_NOITEM and leaves the labels as they
		// were.
		if (!Shop.instance.IsItemExistInShop(this._ItemId))
		{
			if (this.handlerDelegate != null) this.handlerDelegate.handleItemAction(SpeedUpItem.ACTION_NOITEM, this);
		}
		else
		{
			this.price.txt = price.ToString();
			this.salePrice.txt = salePrice.ToString();
			if (price != salePrice)
			{
				this.bSale = true;
				((SimpleUIObj) (this.price)).mystyle.normal.textColor = new UnityEngine.Color(0.76862746f, 0.76862746f, 0.76862746f, 1f);
				((SimpleUIObj) (this.price)).font = FontType.SMALL;
				((UIObject) (this.deleteLine)).rect.width = SELSAREN.DataTable.InventoryItemData.GetPriceDeleteLineWidth(price);
			}
			else
			{
				this.bSale = false;
				((SimpleUIObj) (this.price)).mystyle.normal.textColor = new UnityEngine.Color(1f, 1f, 1f, 1f);
				((SimpleUIObj) (this.price)).font = FontType.NEWS;
			}
		}
	}

	private void useBtnCall(object param)
	{
		int targetItemType = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(this.contentData["itemType"]);
		int itemId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(this.contentData["itemId"]);
		int targetId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(this.contentData["targetId"]);
		this.useItem(targetItemType, itemId, targetId, (QueueItem)Boo.Lang.Runtime.RuntimeServices.Coerce(this.contentData["targetData"], typeof(QueueItem)));
	}

	/// <summary>
	/// swiftBuy returns without calling back when gems are short. On success the row refreshes and
	/// the new item is used through the same path as the Use button.
	/// </summary>
	private void buyAndUseBtnCall(object param)
	{
		Shop.instance.swiftBuy(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(this.contentData["itemId"]), new ActionCallable(delegate
		{
			this.Update(false);
			this.useBtnCall(null);
		}));
	}

	/// <summary>
	/// Wraps an action as an ICallable for the SpeedUp.apply and Shop.swiftBuy callbacks.
	/// </summary>
	private class ActionCallable : Boo.Lang.ICallable
	{
		private System.Action action;

		public ActionCallable(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			this.action();
			return null;
		}
	}
}
