/*
 * Builds a sell-list row where the player picks how many of an owned item to sell, using a slider
 * and a numeric text field kept in step. SetRowData binds an InventoryInfo, uses the owned
 * quantity as the slider maximum, and fills icon, title and description by item category. The
 * chosen amount goes to m_data.selectSellCount. sellItemCallback is invoked on text edits, input
 * completion and slider touches. Init wires these handlers, and SetRowData must run before any of
 * them fire, since they dereference m_data.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class SellItem : ListItem
{
	public Label owned;
	public bool bNew;
	public SimpleLabel line;
	public InventoryInfo m_data;
	public Label frame;
	public Slider slider;
	public InputText useCnt;
	protected int maxUse;
	/// <summary>
	/// Private and never assigned, so it stays 0. It is both the default and the minimum selection.
	/// </summary>
	private int defValue;
	public override void Init()
	{
		this.icon.tile.spt = TextureMgr.instance().ItemSpt();
		this.icon.useTile = true;
		if (this.useCnt != null)
		{
			this.useCnt.type = TouchScreenKeyboardType.NumberPad;
			this.useCnt.filterInputFunc = new InputTextFilterInputHandler(this.handlerFilterInputFunc);
			this.useCnt.inputDoneFunc = new InputTextInputDoneHandler(this.handlerInputDoneFunc);
			this.useCnt.Init();
			this.useCnt.txt = string.Empty + this.defValue;
		}
		this.slider.valueChangedFunc = new SliderValueChangedHandler(this.handlerSliderValueChanged);
		this.slider.touchDownFunc = new SliderTouchDownHandler(this.handlerSliderTouchDown);
	}
	public override int Draw()
	{
		GUI.BeginGroup(this.rect);
		this.description.Draw();
		this.title.Draw();
		this.icon.Draw();
		this.owned.Draw();
		this.line.Draw();
		this.frame.Draw();
		this.slider.Draw();
		this.useCnt.Draw();
		GUI.EndGroup();
		return -1;
	}
	public override void Update()
	{
		// Each frame copies the slider value into the text field and selectSellCount, so the
		// slider is the value that persists.
		this.handlerSliderValueChanged(this.slider.GetCurValue());
	}
	public override void UpdateData()
	{
	}
	public override void SetRowData(object data)
	{
		SellItem sellItem = this;
		this.m_data = (data as InventoryInfo);
		this.SetID(this.m_data.id);
		this.SetOwnedCnt(this.m_data.quant);
		this.SetMaxUse(this.m_data.quant);
		this.slider.Init((long)this.maxUse);
		this.slider.SetMinValue((long)this.defValue);
		this.slider.SetCurValue((long)this.defValue);
		sellItem.setText(this.m_data);
	}
	protected virtual string handlerInputDoneFunc(string input)
	{
		// Fires before selectSellCount is updated below, so a listener still sees the previous
		// count.
		this.m_data.sellItemCallback.Call(new object[0]);
		string result;
		// Empty or digit-free input resets the slider, the data and the text to defValue.
		if (Global.FilterStringToNumberStr(input) == string.Empty)
		{
			this.slider.SetCurValue((long)this.defValue);
			this.m_data.selectSellCount = this.defValue;
			this.useCnt.txt = string.Empty + this.defValue;
			result = (string.Empty + this.defValue);
		}
		else
		{
			// Otherwise the raw input is parsed as a 64-bit number.
			this.m_data.selectSellCount = Global.INT64(input);
			result = input;
		}
		return result;
	}
	protected virtual string handlerFilterInputFunc(string oldStr, string newStr)
	{
		int maxCount = this.maxUse;
		string digits = Global.FilterStringToNumberStr(newStr);
		int count = 0;
		if (digits != string.Empty)
		{
			count = Global.INT32(digits);
		}
		// Clamps to 0..maxUse. With maxUse 5, typing "12" gives 5 and the text "5". Typing "0" or
		// no digits gives 0 and an empty text.
		count = ((count <= 0) ? 0 : count);
		count = ((count >= maxCount) ? maxCount : count);
		this.slider.SetCurValue((long)count);
		this.m_data.selectSellCount = count;
		// Here the callback fires after the new count is stored.
		this.m_data.sellItemCallback.Call(new object[0]);
		return (count == 0) ? string.Empty : (string.Empty + count);
	}
	protected virtual void handlerSliderValueChanged(long val)
	{
		this.useCnt.txt = string.Empty + val;
		this.m_data.selectSellCount = val;
	}
	protected virtual void handlerSliderTouchDown(bool val, Slider slider)
	{
		this.m_data.sellItemCallback.Call(new object[0]);
	}
	public virtual void SetOwnedCnt(int cnt)
	{
		this.owned.txt = Data.getArString("Common.Owned") + ":" + cnt;
		this.SetMaxUse(cnt);
		if (this.slider != null)
		{
			this.slider.Init((long)this.maxUse);
			this.slider.SetMinValue((long)this.defValue);
			this.slider.SetCurValue((long)this.defValue);
		}
	}
	public virtual void SetMaxUse(int cnt)
	{
		this.maxUse = cnt;
	}
	private void setText(InventoryInfo data)
	{
		// The category picks the icon source and the title and description sources below.
		int itemCategory = MyItems.GetItemCategory(data.id);
		if (this.icon != null)
		{
			if (itemCategory == MyItems.Category.Jewel)
			{
				ColorStruct jewelColor = MyItems.GetJewelColor(data.id);
				this.icon.SetColorableLabel(jewelColor);
			}
			else if (itemCategory == MyItems.Category.KnowledgeCrystal)
			{
				this.icon.m_bLabelWithColor = false;
				this.icon.useTile = false;
				this.icon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/i4130") as Texture2D;
				this.icon.tips = Data.getArString("itemDesc." + "i" + data.id);
			}
			else
			{
				this.icon.m_bLabelWithColor = false;
				string itemTileName = MyItems.GetItemTileName(data.id);
				this.icon.TileName = itemTileName;
				// Items 292 and 312 use a standalone texture named by ID instead of a sprite; ID
				// comes from SetID in SetRowData.
				if (data.id == 292 || data.id == 312)
				{
					this.icon.useTile = false;
					this.icon.mystyle.normal.background = TextureMgr.instance().LoadTexture(string.Format("Textures/UI/icon/i{0}", this.ID)) as Texture2D;
				}
				else
				{
					this.icon.tile.spt = TextureMgr.instance().FetchSpriteByImageName(itemTileName);
					this.icon.useTile = true;
				}
				this.icon.tips = Data.getArString("itemDesc." + "i" + data.id);
			}
		}
		if (this.title != null)
		{
			// Mystery chests take their name and description from MystryChestControl. Level chests
			// insert the chest level into a localized description.
			if (itemCategory == MyItems.Category.MystryChest)
			{
				this.title.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestName(data.id);
			}
			else
			{
				this.title.txt = Data.getArString("itemName." + "i" + data.id);
			}
		}
		if (this.description != null)
		{
			if (itemCategory == MyItems.Category.MystryChest)
			{
				this.description.txt = SELSAREN.DataTable.MystryChestControl.Instance.GetChestDesc(data.id);
			}
			else if (itemCategory == MyItems.Category.LevelChest)
			{
				this.description.txt = Data.getArString("Common.LevelChestDesc", new int[]
				{
					SELSAREN.DataTable.MystryChestControl.Instance.GetLevelOfChest(data.id)
				});
			}
			else if (itemCategory == MyItems.Category.Chest)
			{
				this.description.txt = Data.getArString("Common.LookInside");
			}
			else
			{
				this.description.txt = Data.getArString("itemDesc." + "i" + data.id);
			}
		}
	}
}
