/*
 * Pop-up menu listing the items that can be bought or used toward a requested item, under a header
 * with that item's name, icon, description and owned count. OnPush reads the item id from the
 * "data" key of a Hashtable parameter, fills the header and builds one StrengthenBoostItem row per
 * id from GearItemChestListGDS. An "item_use_chest" notification refreshes the header and makes
 * the owned-count label blink before it settles on the new number. Update drives that blink each
 * frame, and OnPopOver clears the list.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;

[Serializable()]
public class StrengthenMatMenu : PopMenu
{
	public Label seperateLine;
	public Label seperateLine1;
	public ScrollList scrollList;
	public StrengthenBoostItem boostItem;

    public ComposedUIObj composed;
	public Label buff;
	public Label label1;
	public Label label2;
	public Label label3;
    public Label label4;

	public Label itemName;
	public Label icon;

	private int resourceId;

	private Hashtable m_data;
	private long buffEndTime;
	private long lastTime;
	private long remainTime;

	private int reqItemId;
	private Label aniOwnedLabel;
	private Label aniBuffLabel;
	private long ownedNum = 0;
	private long buffNum = 0;

	private int countForOwned = 0;
	private int countForBuff = 0;
	private float timerOwned = 0;
	private float timerbuff = 0;
	/// <summary>
	/// Step k of the blink waits until the timer passes duration × k seconds; visibility is toggled
	/// only for the first maxCount steps.
	/// </summary>
	private float duration = 0.2f;
	private int maxCount = 8;

	public override void Init()
	{
		base.Init();

		title.txt = fortress.Data.getArString("Gear.UpgradeItemTitle");

		scrollList.Init(boostItem);

		seperateLine.setBackground(@"between line", TextureType.DECORATION);
		seperateLine1.setBackground(@"between line", TextureType.DECORATION);

		buff.Init();
		label1.Init();
		label2.Init();
		label3.Init();
        label4.Init();
		itemName.Init();
		icon.Init();

		seperateLine1.Init();
		seperateLine.Init();
        composed.component = new Label[] { itemName, buff, label1, label2, label3,label4 };
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);

		// A label left hidden by an unfinished blink is shown again, and the animation is dropped
		// before new data loads.
		if (aniOwnedLabel)
		{
			aniOwnedLabel.SetVisible(true);
			aniOwnedLabel = null;
		}
		if (aniBuffLabel)
		{
			aniBuffLabel.SetVisible(true);
			aniBuffLabel = null;
		}

		reqItemId = Boo.Lang.Runtime.RuntimeServices.UnboxInt32((param as Hashtable)["data"]);
        newInitComponent(true);

		SetItems();
	}

	public override void OnPopOver()
	{

		scrollList.Clear();
	}

	public override void Update()
	{
		scrollList.Update();
		playAnimation();
	}

	public override void DrawItem()
	{
		icon.Draw();
        composed.Draw();
		seperateLine.Draw();
		seperateLine1.Draw();
		scrollList.Draw();
	}

	private void SetItems()
	{
		var list           = GearItemChestListGDS.instance().GetCanBuyItemList(reqItemId);
		// A null list leaves the scroll list as it was.
		if (ReferenceEquals(null, (list))) return;

		Hashtable data       = null;
		var       packageInfo = new UnityScript.Lang.Array();

		for (var i = 0; i < list.length; i++)
		{
			var  id       = Global.INT32(list[i]);
			var  itemCount = (int) MyItems.instance().countForItem(id);

			var itemData   = GetItemData  (id);

			// Keys and itemData layout match what StrengthenBoostItem.SetRowData reads.
			data = new Hashtable
			{
				{"ID",       id},
				{"count",    itemCount},
				{"itemData", itemData}
			};
			packageInfo.Push(data);
		}

		scrollList.SetData(packageInfo);
	}

	/// <summary>
	/// Chest items take their sale data from MystryChestControl. Other items get the list price as
	/// both price and sale price, zero times and isShow 0.
	/// </summary>
	private Hashtable GetItemData(int itemId)
	{
		Hashtable result = null;
		if (SELSAREN.DataTable.MystryChestControl.Instance.IsMystryChest(itemId) ||
		    SELSAREN.DataTable.MystryChestControl.Instance.IsLevelChest (itemId) )
		{
			result = SELSAREN.DataTable.MystryChestControl.Instance.GetMystryChestItem(itemId);
		}
		else
		{
			var iPrice = Global.INT32(Datas.instance().itemlist()[@"i" + itemId]["price"]);

			result = new Hashtable
			{
				{"price",     iPrice},
				{"salePrice", iPrice},
				{"startTime", 0},
				{"endTime",   0},
				{"isShow",    0}
			};
		}

		return result;
	}

    public virtual void newInitComponent(bool isInit)
    {
		itemName.txt = fortress.Data.getArString(@"itemName.i" + reqItemId);
        GearSysHelpUtils.SetMyItemIcon(icon, reqItemId);
		// Re-read on every refresh; playAnimation uses this value for the label's final text.
		ownedNum = MyItems.instance().countForItem(reqItemId);

        label1.txt = fortress.Data.getArString(@"itemDesc.i" + reqItemId);
        label2.txt = string.Empty;
        label3.txt = fortress.Data.getArString("Common.Owned") + ": " + ownedNum;
        label4.txt = string.Empty;

		buff.txt = string.Empty;
    }

	public virtual void setAnimation()
	{
		aniOwnedLabel = label3;
		countForOwned = 0;
		timerOwned = 0;
	}

	/// <summary>
	/// Trace: steps 0 to 7 alternate hidden on even steps and shown on odd ones, giving four
	/// blinks. Step 8 only advances. Step 9 raises the count to 10, past maxCount + 1, so after
	/// about 1.8 s the label gets the formatted count, is shown and is released.
	/// </summary>
	public virtual void playAnimation()
	{
		// owned
		if (aniOwnedLabel)
		{
			timerOwned += Time.deltaTime;

			if (timerOwned <= duration * countForOwned)
				return;

			if (countForOwned < maxCount)
				aniOwnedLabel.SetVisible(countForOwned % 2 != 0);

			++countForOwned;

			if (countForOwned > maxCount + 1)
			{
				aniOwnedLabel.txt = fortress.Data.getArString("Common.Owned") + ": " + Global.NumFormat(ownedNum);
				aniOwnedLabel.SetVisible(true);
				aniOwnedLabel = null;
				countForOwned = 0;
			}
		}
	}

    /// <summary>
    /// Only "item_use_chest" is handled; other types are ignored.
    /// </summary>
    public override void handleNotification(string type, object body)
	{
		switch (type)
		{
			case "item_use_chest":
				
				newInitComponent(false);
				setAnimation();
				break;
		}

	}
}
