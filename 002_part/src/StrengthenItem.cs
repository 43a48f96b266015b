/*
 * One slot in the strengthen screen, showing a rune item with its owned count or shop price, plus
 * select and buy buttons; it also serves as a touch target. Its state comes from a four-element
 * array of rune id, needed item id, needed count and price. Assigning Data unpacks the array: an
 * id of -1 blanks the slot, and any other id goes to UpdateItemDatas. That method reads inventory
 * and shop to choose the display and writes the need id, count and price back into the same array.
 * Each Draw recomputes the slot's screen rectangle, which GetAbsoluteRect reports for touch tests,
 * and passes the slot to the activation delegate.
 */
using UnityEngine;
using System;
using fortress;

[Serializable()]
public class StrengthenItem : ListItem, ITouchable
{
	[Serializable()]
	public enum ShowState
	{
		normal = 0,
		selectArea = 1,
	}

	public Button itemBackgroundBtn;
	public Label itemIcon;
	public Label itemCnt;
	public Label itemGems;
	public Button btnSelection;
	public Label emptyBg;
	public Button btnBuy;
	public FlashLabel hilight;

	/// <summary>
	/// In selectArea mode UpdateItemDatas blanks the count text after filling it.
	/// </summary>
	private ShowState mShowState = ShowState.normal;

	private UnityScript.Lang.Array dataArray;
	/// <summary>
	/// -1 marks an empty slot; Init sets it so the slot counts as empty until Data is assigned.
	/// </summary>
	private int runeId;
	/// <summary>
	/// Holds the last needItemCnt passed to UpdateItemDatas, not the rune's owned count.
	/// </summary>
	private int runeCount;
	private int needId;
	private bool isCanUse;
	private MulticastDelegate touchableActivated;
	private Boo.Lang.ICallable selectFunction;

	private Rect screenAbsoluteRect;

	/// <summary>
	/// Gem price from the last UpdateItemDatas; it stays 0 unless the rune is in the shop and none
	/// are owned.
	/// </summary>
	private int runePrice;

	public virtual void SetState(ShowState param)
	{
		mShowState = param;
	}

	public override void Init()
	{
		InitItemBackground();
		InitHilight();

		runeId = -1;
		isCanUse = true;

		btnBuy.SetVisible(false);
		btnBuy.OnClick = new Action(() =>
		{
			BuyRune();
		});
		
	}

	public virtual UnityScript.Lang.Array GetData()
	{
		return dataArray;
	}

	public virtual void Clone(StrengthenItem _item)
	{
		Data = _item.GetData();
	}

	private void InitItemBackground()
	{
		itemBackgroundBtn.rect.x = itemBackgroundBtn.rect.y = 0;

		var backgroundNormal = "Equipment_bg";
		var backgroundPress = "Equipment_bg2";
		itemBackgroundBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture(backgroundNormal, TexturePath.BUTTON);
		itemBackgroundBtn.mystyle.active.background = TextureMgr.instance().LoadTexture(backgroundPress, TexturePath.BUTTON);

		emptyBg.mystyle.normal.background = TextureMgr.instance().LoadTexture("Equipment_bg", TexturePath.GEAR);

		btnSelection.txt = fortress.Data.getArString("Common.Select");
		btnBuy.txt = fortress.Data.getArString("Common.Buy");
	}

	/// <summary>
	/// Removes one rune from inventory and rebuilds the view from the stored need id and count. If
	/// the count label is then visible, both it and the gem label are hidden.
	/// </summary>
	public virtual void SubtractRune()
	{
		MyItems.instance().subtractItem(runeId);
		UpdateItemDatas(runeId, needId, runeCount);

		if (itemCnt.visible)
		{
			itemGems.SetVisible(false);
			itemCnt.SetVisible(false);
		}
	}

	/// <summary>
	/// The purchase is sent only when CheckGems passes for runePrice; success goes to BuySucess,
	/// and null is passed as the failure handler.
	/// </summary>
	private void BuyRune()
	{
		HashObject seed = GameMain.instance().getSeed();
		var itemId = runeId;
		var price = runePrice;
		if (Payment.instance().CheckGems(price))
			UnityNet.BuyInventory(runeId, 1, (HashObject param) => { BuySucess(param); }, null);
		
	}

    /// <summary>
    /// Applies the purchase locally: deducts runePrice gems, adds one rune and shows a count of 1
    /// with the select button in place of the buy button.
    /// </summary>
    public virtual void BuySucess(HashObject result)
    {
        Payment.instance().SubtractGems(runePrice, true);
        MyItems.instance().AddItem(runeId);
        btnSelection.SetVisible(true);
        btnBuy.SetVisible(false);
        itemGems.SetVisible(false);
        itemCnt.SetVisible(true);
        var text = @"{0}";
        itemCnt.txt = string.Format(text, 1);
    }

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		// The screen rect is recomputed before UpdateGestures so the touch delegate sees this
		// frame's position.
		prot_calcScreenRect();
		Local2ScreenRect();

		UpdateGestures();
		
		GUI.BeginGroup(rect);

		emptyBg.Draw();
		itemIcon.Draw();
		itemCnt.Draw();
		DrawHilight();
		btnSelection.Draw();
		btnBuy.Draw();
		itemGems.Draw();

		GUI.EndGroup();

		return 0;
	}

	public override void Update()
	{
		base.Update();
		UpdateHilight();
	}

	public override void OnClear()
	{
		// The highlight frame texture is unloaded before the base clear.
		if (hilight)
			Resources.UnloadAsset(hilight.mystyle.normal.background);

		base.OnClear();

		UnregisterGesture();
	}

	private void RegisterGesture()
	{
	}

	private void UnregisterGesture()
	{
	}

	/// <summary>
	/// With a GUI group open at rect, GUIToScreenPoint of (0, 0) gives the rect's top-left corner
	/// on screen; width and height are copied as they are.
	/// </summary>
	private void Local2ScreenRect()
	{
		GUI.BeginGroup(rect);
		var localPos = GUIUtility.GUIToScreenPoint(new Vector2(0, 0));
		GUI.EndGroup();
		screenAbsoluteRect.x = localPos.x;
		screenAbsoluteRect.y = localPos.y;
		screenAbsoluteRect.width = rect.width;
		screenAbsoluteRect.height = rect.height;
	}

	/// <summary>
	/// Converts a screen point into GUI coordinates while a group at rect is open, then moves rect
	/// to that point.
	/// </summary>
	public virtual void Screen2LocalPos(Vector2 screenPos)
	{
		GUI.BeginGroup(rect);
		Vector2 localPos = GUIUtility.ScreenToGUIPoint(screenPos);
		GUI.EndGroup();

		Global.Log("Screen: " + screenPos + " GUI: " + localPos);
		rect.x = localPos.x;
		rect.y = localPos.y;
	}

	public override Rect GetAbsoluteRect()
	{
		return screenAbsoluteRect;
	}

	public override string GetName()
	{
		return string.Empty;
	}

	public override bool IsVisible()
	{
		return visible;
	}

	[Boo.Lang.DuckTyped]
	public override object GetTag()
	{
		return null;
	}

	public override int GetZOrder()
	{
		return 10;
	}

	public override void SetTouchableActiveFunction(MulticastDelegate activated)
	{
		touchableActivated = activated;
	}

	private void UpdateGestures()
	{
		// Draw returns early for hidden slots, so only visible slots pass themselves to the
		// delegate, once per drawn frame.
		if (touchableActivated != null)
			touchableActivated.DynamicInvoke((ITouchable)this);
	}

	public override void SetRowData(object @object)
	{
		Data = (UnityScript.Lang.Array)Boo.Lang.Runtime.RuntimeServices.Coerce(@object, typeof(UnityScript.Lang.Array));
	}

	public virtual int RuneId
	{
		get
		{
			return runeId;
		}
	}

	public virtual UnityScript.Lang.Array Data
	{
		get
		{
			return dataArray;
		}
		// Elements 0 to 2 are unboxed as ints. UpdateItemDatas later writes indexes 1 to 3 into
		// this same array, so the caller's array changes.
		set
		{
			dataArray = value;

			runeId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[0]);
			var needItemId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[1]);
			var needItemCnt = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[2]);

			// The array is kept even for an empty slot, so GetData and Clone still return it.
			if (-1 == runeId)
				NullStrengthenItemData();
			else
				UpdateItemDatas(runeId, needItemId, needItemCnt);
		}
	}

	public virtual void OnlyShowHammer()
	{
		itemIcon.SetVisible(true);
		itemBackgroundBtn.SetVisible(false);
		itemCnt.SetVisible(false);
		itemGems.SetVisible(false);
	}

	public virtual int GetHammerId()
	{
		return Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[0]);
	}

	public virtual int GetNeedItemId()
	{
		return Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[1]);
	}

	public virtual int GetNeedItemCount()
	{
		return Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[2]);
	}

	public virtual int GetCostGems()
	{
		return Boo.Lang.Runtime.RuntimeServices.UnboxInt32(dataArray[3]);
	}

	public virtual bool IsCanUse()
	{
		return isCanUse;
	}

	/// <summary>
	/// Rebuilds from the stored need id and count; the two-argument overload skips empty slots.
	/// </summary>
	public virtual void UpdateItemDatas()
	{
		UpdateItemDatas(needId, runeCount);
	}

	public virtual void UpdateItemDatas(int needItemId, int needItemCnt)
	{
		if (-1 != runeId)
			UpdateItemDatas(runeId, needItemId, needItemCnt);
	}

	/// <summary>
	/// A rune in the shop with none owned shows a gem price and a buy button, or a grey select
	/// button for ids above 5003. A rune outside the shop with none owned sets isCanUse false.
	/// Otherwise the owned count shows. Example: id 5001 with shop price 30 and none owned gives
	/// itemGems "30" and a visible btnBuy.
	/// </summary>
	public virtual void UpdateItemDatas(int itemId, int needItemId, int needItemCnt)
	{
		runeCount = needItemCnt;
		needId = needItemId;

		var backgroundPress = "Equipment_bg2";
		itemBackgroundBtn.mystyle.active.background = TextureMgr.instance().LoadTexture(backgroundPress, TexturePath.BUTTON);

		itemIcon.useTile = true;
		itemIcon.tile.spt = TextureMgr.instance().BackgroundSpt();
        itemIcon.tile.name = @"i" + itemId.ToString();
		// CreateData:
		var cost = 0;
		var type = 0;
		var buyFromShop = false;
		var ownedCount = (int)MyItems.instance().countForItem(itemId);
		var ownedCountOfNeed = 0;
		if (-1 != needItemId)
			ownedCountOfNeed = (int)MyItems.instance().countForItem(needItemId);

		isCanUse = true;
		HashObject item = null;
        itemIcon.SetVisible(true);
		runePrice = 0;

		float tmpPriceOfOne;

		if (Shop.instance.IsItemExistInShop(itemId))
		{
			if (ownedCount <= 0)
			{
				item = Datas.instance().itemlist()[@"i" + itemId];
				// This first price read passes true; the buyFromShop block reads the price again
				// without that flag, and that second value is the one kept.
				tmpPriceOfOne = Shop.instance.getPriceOfItem(Global.INT32(item["category"]), itemId, true);
				cost = (int)tmpPriceOfOne;
				runePrice = cost;
				buyFromShop = true;
			}
		}
		else if (ownedCount <= 0)
		{
			isCanUse = false;
			type = 0;
		}

		btnSelection.SetVisible(true);
		btnSelection.changeToNoEdgeBlue();

		if (buyFromShop)
		{
			// The select button is hidden in buy mode and shown again only in the id > 5003
			// branch.
			btnSelection.SetVisible(false);
			if (ownedCount <= 0)
			{
				tmpPriceOfOne = Shop.instance.getPriceOfItem(Global.INT32(item["category"]), itemId);
				cost = (int)tmpPriceOfOne;
			}
			runePrice = cost;
		}

		if (buyFromShop && cost > 0)
		{
			//开启时，背包物品数量显示为0，所以暂时用几个按钮显示
			itemCnt.SetVisible(true);
			itemCnt.txt = string.Empty;
			if (itemId > 5003)
			{
				itemGems.SetVisible(false);
				btnBuy.SetVisible(false);
				btnSelection.SetVisible(true);
				btnSelection.changeToNoEdgeGrey();
			}
			else
			{
				// Darken hides the highlight and resets the select text before the buy state is
				// shown.
				Darken();
				itemGems.SetVisible(true);
				itemGems.txt = cost.ToString();

				btnBuy.SetVisible(true);

				//display icon
				var width = (int)_Global.GUICalcWidth(itemCnt.mystyle, itemCnt.txt);
				GearSysHelpUtils.SetLabelTexture(itemGems, "resource_icon_gems", TexturePath.ICON);
			}

		}
		else
		{
			// Reached when a rune is owned or cannot be bought; a zero count greys the select
			// button but leaves its visibility as set above.
			if (ownedCount == 0)
				btnSelection.changeToNoEdgeGrey();
			itemCnt.SetVisible(true);
            var text = @"{0}";
            itemCnt.txt = string.Format(text, ownedCount);
			itemGems.SetVisible(false);
			btnBuy.SetVisible(false);
		}

        // Writing back lets GetNeedItemId, GetNeedItemCount and GetCostGems report the values just
        // used.
        dataArray[1] = needItemId;
		dataArray[2] = needItemCnt;
		dataArray[3] = runePrice;

		if (mShowState == ShowState.selectArea && itemCnt.isVisible())
		{
			itemCnt.txt = string.Empty;
		}
	}

	/// <summary>
	/// Does nothing for empty slots. Each handler is used only if it is a DelegateCallable, whose
	/// Target becomes OnClick; anything else leaves OnClick null. Both buttons pass this slot as
	/// clickParam.
	/// </summary>
	public virtual void SetOnClickDelegate(Boo.Lang.ICallable del, Boo.Lang.ICallable selectFunc)
	{
		if (-1 != runeId)
		{
			itemBackgroundBtn.clickParam = this;
			itemBackgroundBtn.OnClick = (del as DelegateCallable)?.Target;

			if (btnSelection != null)
			{
				btnSelection.clickParam = this;
				btnSelection.OnClick = (selectFunc as DelegateCallable)?.Target;

			}
		}
	}

	private void NullStrengthenItemData()
	{
		Darken();

		itemBackgroundBtn.mystyle.active.background = null;
		GearSysHelpUtils.SetLabelTexture(itemIcon, (Texture2D)null);
		itemCnt.SetVisible(false);
		itemGems.SetVisible(false);
		itemIcon.SetVisible(false);
		btnBuy.SetVisible(false);
	}

	/// <summary>
	/// The frame starts hidden through Darken; Hilighten later shows it and calls Begin.
	/// </summary>
	private void InitHilight()
	{
		if (hilight == null)
			return;

		hilight.Init();
		GearManager.Instance().SetImageNull(hilight);
		hilight.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"icon-frame_light", TexturePath.GEAR);
		Darken();


		hilight.Screenplay.OnPlayFinish = OnFlashFinish;
		hilight.From = 1.0f;
		hilight.To = 1.0f;
		hilight.Times = 0;
	}

	private void OnFlashFinish(IScreenplay screenplay)
	{
	}

	private void DrawHilight()
	{
		if (hilight == null)
			return;
		hilight.Draw();
	}

	private void UpdateHilight()
	{
		if (hilight == null)
			return;
		hilight.Update();
	}

	/// <summary>
	/// Hilighten and Darken also switch the select button text between Cancel and Select; with no
	/// hilight, neither one changes the text.
	/// </summary>
	public virtual void Hilighten()
	{
		if (hilight == null)
			return;
		hilight.SetVisible(true);
		hilight.Begin();

		btnSelection.txt = fortress.Data.getArString("Common.Cancel");
	}

	public virtual void CheckState()
	{
	}

	public virtual void Darken()
	{
		if (hilight == null)
			return;
		hilight.SetVisible(false);
		btnSelection.txt = fortress.Data.getArString("Common.Select");
	}
}
