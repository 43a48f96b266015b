/*
 * Shows a popup for one resource type with its production, upkeep or salary, owned amount and
 * capacity, a countdown for an active production boost, and a scrolling list of boost items.
 * ResItem is a list row for one resource; its button calls bus, which pushes the "BoostResource"
 * menu with the row's type and data hash. OnPush reads that hash, fills the labels through
 * initComponent and asks Shop for its data, with SetItems as the callback that fills the list.
 * Update refreshes the countdown and drives playAnimation. handleNotification reloads the data on
 * "AddResource" or "Boost_Resource", then setAnimation blinks the label that changed. The new
 * values are applied when the blink ends.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class BoostResource : PopMenu
{
	public Label seperateLine;

	public Label seperateLine1;

	public ScrollList scrollList;

	public BoostItem boostItem;

	public ComposedUIObj composed;

	public Label buff;

	public Label label1;

	public Label label2;

	public Label label3;

	public Label label4;

	public Label itemName;

	public Label icon;

	/// <summary>
	/// Resource type taken from the push parameter's "recType". It picks the item id list, the
	/// label layout, the bonus key and the percentage text; types 0 to 4 and 7 are handled.
	/// </summary>
	private int resourceId;

	/// <summary>
	/// Data hash for this resource, read with the keys "owned", "product", "upkeep" and "cap".
	/// </summary>
	private Hashtable m_data;

	/// <summary>
	/// Boost end time that Update counts down against. Zero means no boost was known when the popup
	/// opened, which setAnimation uses to skip the blink.
	/// </summary>
	private long buffEndTime;

	/// <summary>
	/// unixtime at the last countdown refresh, so the buff text is rebuilt only when the time has
	/// moved on.
	/// </summary>
	private long lastTime;

	/// <summary>
	/// Seconds left on the boost, shared by Update, initComponent, setAnimation and playAnimation
	/// for the buff text.
	/// </summary>
	private long remainTime;

	/// <summary>
	/// Label currently blinking for a new owned amount; null means no owned animation is running.
	/// </summary>
	private Label aniOwnedLabel;

	private Label aniBuffLabel;

	/// <summary>
	/// Owned amount saved by initComponent. On a refresh it is written to the label only after the
	/// blink finishes.
	/// </summary>
	private int ownedNum;

	/// <summary>
	/// Boost end time read on a refresh (isInit false). It becomes buffEndTime once setAnimation or
	/// playAnimation applies it.
	/// </summary>
	private long buffNum;

	/// <summary>
	/// Blink step counter; step k fires once the timer passes duration * k.
	/// </summary>
	private int countForOwned;

	private int countForBuff;

	private float timerOwned;

	private float timerbuff;

	/// <summary>
	/// Seconds between blink steps.
	/// </summary>
	private float duration;

	/// <summary>
	/// Number of steps that toggle visibility before the blink settles.
	/// </summary>
	private int maxCount;

	public BoostResource()
	{
		// With 0.2 and 8, steps 0 to 7 toggle the label hidden then shown four times. Step 9,
		// reached after about 1.8 seconds, writes the final text and ends the blink.
		duration = 0.2f;
		maxCount = 8;
	}

	public override void Init()
	{
		base.Init();
		((SimpleUIObj)title).txt = fortress.Data.getArString("Common.ProductionBoost_Title");
		// boostItem is the row template that the scroll list uses for the rows SetItems provides.
		scrollList.Init((ListItem)boostItem);
		buff.Init();
		label1.Init();
		label2.Init();
		label3.Init();
		label4.Init();
		itemName.Init();
		icon.Init();
		seperateLine1.Init();
		seperateLine.Init();
		// Groups the six text labels so DrawItem draws them with one call and OnPopOver clears
		// them together.
		composed.component = new Label[6]
		{
			itemName,
			buff,
			label1,
			label2,
			label3,
			label4
		};
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		// A blink cut short by closing the popup can leave its label hidden. It is shown again and
		// the animation dropped, so it does not carry into the new push.
		if (aniOwnedLabel != null)
		{
			((UIObject)aniOwnedLabel).SetVisible(true);
			aniOwnedLabel = null;
		}
		if (aniBuffLabel != null)
		{
			((UIObject)aniBuffLabel).SetVisible(true);
			aniBuffLabel = null;
		}
		// param must be a Hashtable with an int "recType" and a Hashtable "data", as built by
		// ResItem.bus.
		resourceId = RuntimeServices.UnboxInt32((param as Hashtable)["recType"]);
		m_data = (Hashtable)RuntimeServices.Coerce((param as Hashtable)["data"], typeof(Hashtable));
		((SimpleUIObj)itemName).txt = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", (object)fortress.Global.ap, (object)resourceId));
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		// Icon tile name is "icon_rec" followed by the type, e.g. "icon_rec3" for type 3.
		icon.tile.name = RuntimeServices.op_Addition("icon_rec", (object)resourceId);
		// isInit true writes the owned label at once and stores the boost end time straight into
		// buffEndTime.
		initComponent(resourceId, true);
		Shop instance = Shop.instance;
		// The list stays empty until Shop calls SetItems back.
		instance.getShopData((ICallable)new CompilerGenerated.VoidCallable(SetItems));
	}

	public override void OnPopOver()
	{
		scrollList.Clear();
		composed.clearUIObject();
	}

	public override void Update()
	{
		scrollList.Update();
		// Refreshes only while the boost is still running and unixtime has passed lastTime. For
		// example, buffEndTime 1000 and now 940 give remainTime 60, formatted by timeFormatStr.
		// Type 0 shows +100%, the others +25%.
		if (buffEndTime > GameMain.unixtime() && GameMain.unixtime() - lastTime > 0)
		{
			remainTime = buffEndTime - GameMain.unixtime();
			if (resourceId == 0)
			{
				((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(remainTime)), " )");
			}
			else
			{
				((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(remainTime)), " )");
			}
			lastTime = GameMain.unixtime();
		}
		// Runs every frame so a blink started by a notification keeps advancing.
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
		// Boost item ids for each resource type. Type 7 has three, types 0 to 4 have five.
		int[] itemIds = null;
		int resourceType = resourceId;
		if (resourceType == 0)
		{
			itemIds = new int[5]
			{
				101,
				102,
				1005,
				1006,
				1007
			};
		}
		else if (resourceType == 1)
		{
			itemIds = new int[5]
			{
				111,
				112,
				1015,
				1016,
				1017
			};
		}
		else if (resourceType == 3)
		{
			itemIds = new int[5]
			{
				131,
				132,
				1035,
				1036,
				1037
			};
		}
		else if (resourceType == 4)
		{
			itemIds = new int[5]
			{
				141,
				142,
				1045,
				1046,
				1047
			};
		}
		else if (resourceType == 2)
		{
			itemIds = new int[5]
			{
				121,
				122,
				1025,
				1026,
				1027
			};
		}
		else if (resourceType == 7)
		{
			itemIds = new int[3]
			{
				1075,
				1076,
				1077
			};
		}
		// Each row is a hash holding the item "ID" and this popup's "recType", handed to the list
		// rows through SetData.
		Hashtable obj = null;
		UnityScript.Lang.Array rows = new UnityScript.Lang.Array();
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length(itemIds); i++)
		{
			Hash item = new Hash();
			item.Add("ID", itemIds[i]);
			item.Add("recType", resourceId);
			obj = item;
			rows.Push(obj);
		}
		scrollList.SetData(rows);
	}

	public virtual void initComponent(int type, bool isInit)
	{
		// Per-hour suffix: "/" plus the localized hour string.
		string arg = RuntimeServices.op_Addition("/", fortress.Data.getArString("TimeStr.timeHr"));
		HashObject seed = GameMain.instance().getSeed();
		int curCityId = GameMain.instance().getCurCityId();
		// Kept for playAnimation, which writes it once the owned-label blink ends.
		ownedNum = fortress.Global.INT32(m_data["owned"]);
		// Label layout by type. Types 2 to 4 show production, owned and capacity. Type 1 shows
		// production, upkeep, owned and capacity. Type 0 shows production, salary and owned. Type
		// 7 shows production, owned and store limit. The owned label is written only when isInit
		// is true; on a refresh playAnimation writes it.
		switch (type)
		{
		case 2:
		case 3:
		case 4:
			((SimpleUIObj)label1).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["product"]))), arg);
			if (isInit)
			{
				((SimpleUIObj)label2).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["owned"])));
			}
			((SimpleUIObj)label3).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Capacity"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["cap"])));
			((SimpleUIObj)label4).txt = string.Empty;
			break;
		// Type 1 production is gross. For example, product 500 and upkeep 200 show 700 per hour
		// above an upkeep line of 200 per hour.
		case 1:
			((SimpleUIObj)label1).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumFormat(fortress.Global.INT64(m_data["product"]) + fortress.Global.INT64(m_data["upkeep"]))), arg);
			((SimpleUIObj)label2).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.UpKeep"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["upkeep"]))), arg);
			if (isInit)
			{
				((SimpleUIObj)label3).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["owned"])));
			}
			((SimpleUIObj)label4).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Capacity"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["cap"])));
			break;
		case 0:
			((SimpleUIObj)label1).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["product"]))), arg);
			((SimpleUIObj)label2).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Generals.salary"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["upkeep"]))), arg);
			((SimpleUIObj)label4).txt = string.Empty;
			if (isInit)
			{
				((SimpleUIObj)label3).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["owned"])));
			}
			break;
		case 7:
			((SimpleUIObj)label1).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["product"]))), arg);
			if (isInit)
			{
				((SimpleUIObj)label2).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["owned"])));
			}
			((SimpleUIObj)label3).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.StoreLimit"), ": "), fortress.Global.NumFormat(RuntimeServices.UnboxInt64(m_data["cap"])));
			((SimpleUIObj)label4).txt = string.Empty;
			break;
		}
		((SimpleUIObj)buff).txt = string.Empty;
		// Type 7 and any unlisted type have no bonus entry, so boostEndTime stays 0 and the boost label is
		// hidden.
		long boostEndTime = default(long);
		if (type == 0)
		{
			// Each type reads its own nested bonus entry from the seed, keyed by the type's digit.
			boostEndTime = fortress.Global.INT64(seed["bonus"]["bC1000"]["bT1001"]);
		}
		else if (type == 1)
		{
			boostEndTime = fortress.Global.INT64(seed["bonus"]["bC1100"]["bT1101"]);
		}
		else if (type == 2)
		{
			boostEndTime = fortress.Global.INT64(seed["bonus"]["bC1200"]["bT1201"]);
		}
		else if (type == 3)
		{
			boostEndTime = fortress.Global.INT64(seed["bonus"]["bC1300"]["bT1301"]);
		}
		else if (type == 4)
		{
			boostEndTime = fortress.Global.INT64(seed["bonus"]["bC1400"]["bT1401"]);
		}
		// At open the end time goes straight into buffEndTime. On a refresh it waits in buffNum,
		// so the countdown keeps the old value until the blink or setAnimation applies the new
		// one.
		if (isInit)
		{
			buffEndTime = boostEndTime;
		}
		else
		{
			buffNum = boostEndTime;
		}
		// The label is shown only while the boost end time is still in the future.
		if (boostEndTime > GameMain.unixtime())
		{
			if (isInit)
			{
				if (type == 0)
				{
					((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(remainTime)), " )");
				}
				else
				{
					((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(remainTime)), " )");
				}
			}
			((UIObject)buff).SetVisible(true);
		}
		else
		{
			((UIObject)buff).SetVisible(false);
		}
	}

	public virtual void setAnimation(string type)
	{
		if (type == "AddResource")
		{
			int resourceType = resourceId;
			// Chooses the label that initComponent filled with the owned amount for this type:
			// label2 for 2, 3, 4 and 7, label3 for 0 and 1.
			if (resourceType == 2 || resourceType == 3 || resourceType == 4 || resourceType == 7)
			{
				aniOwnedLabel = label2;
			}
			else if (resourceType == 1 || resourceType == 0)
			{
				aniOwnedLabel = label3;
			}
			// Resetting the counter and timer restarts the blink even if one is already running.
			countForOwned = 0;
			timerOwned = 0f;
		}
		else if (type == "Boost_Resource")
		{
			// A boost that was already running blinks the buff label and takes the new end time
			// afterwards. With no earlier boost, the new countdown appears at once without a
			// blink.
			if (buffEndTime != 0)
			{
				aniBuffLabel = buff;
			}
			else
			{
				remainTime = buffNum - GameMain.unixtime();
				if (resourceId == 0)
				{
					((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(remainTime)), " )");
				}
				else
				{
					((SimpleUIObj)buff).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(remainTime)), " )");
				}
				((UIObject)buff).SetVisible(true);
				buffEndTime = buffNum;
				aniBuffLabel = null;
			}
			countForBuff = 0;
			timerbuff = 0f;
		}
	}

	public virtual void playAnimation()
	{
		if (aniOwnedLabel != null)
		{
			timerOwned += UnityEngine.Time.deltaTime;
			// Fires once per step. Step k happens when the accumulated time first exceeds duration
			// * k, so step 0 fires on the first frame.
			if (!(timerOwned <= duration * (float)countForOwned))
			{
				if (countForOwned < maxCount)
				{
					((UIObject)aniOwnedLabel).SetVisible(countForOwned % 2 > 0);
				}
				countForOwned++;
				// After step maxCount + 1 the final owned text is written, the label is shown and
				// the animation cleared.
				if (countForOwned > maxCount + 1)
				{
					((SimpleUIObj)aniOwnedLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumFormat(ownedNum));
					((UIObject)aniOwnedLabel).SetVisible(true);
					aniOwnedLabel = null;
					countForOwned = 0;
				}
			}
		}
		if (aniBuffLabel != null)
		{
			timerbuff += UnityEngine.Time.deltaTime;
			if (!(timerbuff <= duration * (float)countForBuff))
			{
				if (countForBuff < maxCount)
				{
					((UIObject)aniBuffLabel).SetVisible(countForBuff % 2 > 0);
				}
				countForBuff++;
				if (countForBuff > maxCount + 1)
				{
					// Uses the end time parked in buffNum, which is then adopted as buffEndTime so
					// Update continues the countdown from it.
					remainTime = buffNum - GameMain.unixtime();
					if (resourceId == 0)
					{
						((SimpleUIObj)aniBuffLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(remainTime)), " )");
					}
					else
					{
						((SimpleUIObj)aniBuffLabel).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(remainTime)), " )");
					}
					((UIObject)aniBuffLabel).SetVisible(true);
					countForBuff = 0;
					aniBuffLabel = null;
					buffEndTime = buffNum;
				}
			}
		}
	}

	public override void handleNotification(string type, object body)
	{
		if (type == "AddResource")
		{
			// Both notifications reread this type's data from the open ResourceMenu, refresh the
			// labels without overwriting the owned text, and rebuild the list.
			m_data = (MenuMgr.getInstance().GetMenu("ResourceMenu") as ResourceMenu).getData(resourceId);
			initComponent(resourceId, false);
			SetItems();
		}
		else if (type == "Boost_Resource")
		{
			m_data = (MenuMgr.getInstance().GetMenu("ResourceMenu") as ResourceMenu).getData(resourceId);
			initComponent(resourceId, false);
			SetItems();
		}
		// Called for every notification type; setAnimation does nothing for types other than the
		// two it checks.
		setAnimation(type);
	}
}
/// <summary>
/// List row for one resource type, showing its figures, a boost countdown and a Boost button that
/// opens the BoostResource popup.
/// </summary>
[Serializable]
public class ResItem : ListItem
{
	public Label product;

	public Label owned;

	public Label cap;

	public Label boostTime;

	public PercentBar percent;

	public SimpleLabel upkeep;

	public SimpleLabel upkeepContent;

	public Label seperateLine;

	public Label protection;

	/// <summary>
	/// Boost end time read from the seed by InitBuff and counted down in Update.
	/// </summary>
	private long buffEndTime;

	/// <summary>
	/// Row hash from SetRowData, passed on unchanged to the popup by bus.
	/// </summary>
	private Hashtable m_data;

	public override int Draw()
	{
		UnityEngine.GUI.BeginGroup(rect);
		title.Draw();
		icon.Draw();
		// The upkeep line is drawn only for types 0 and 1, and capacity is hidden for type 0.
		if (ID == 1 || ID == 0)
		{
			upkeep.Draw();
			upkeepContent.Draw();
		}
		owned.Draw();
		if (ID != 0)
		{
			cap.Draw();
		}
		product.Draw();
		boostTime.Draw();
		btnSelect.Draw();
		seperateLine.Draw();
		protection.Draw();
		UnityEngine.GUI.EndGroup();
		return -1;
	}

	public override void SetRowData(object data)
	{
		m_data = data as Hashtable;
		// The row's ID is the resource type, used for the labels, icon, title and bonus key.
		ID = RuntimeServices.UnboxInt32(m_data["ID"]);
		string perHourSuffix = RuntimeServices.op_Addition("/", fortress.Data.getArString("TimeStr.timeHr"));
		((SimpleUIObj)owned).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), fortress.Global.NumSimlify(RuntimeServices.UnboxInt64(m_data["owned"])));
		if (ID == 7)
		{
			((SimpleUIObj)cap).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.StoreLimit"), ": "), fortress.Global.NumSimlify(RuntimeServices.UnboxInt64(m_data["cap"])));
		}
		else
		{
			((SimpleUIObj)cap).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Capacity"), ": "), fortress.Global.NumSimlify(RuntimeServices.UnboxInt64(m_data["cap"])));
		}
		((SimpleUIObj)btnSelect).txt = fortress.Data.getArString("Common.Boost");
		if (ID == 1)
		{
			upkeep.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.UpKeep"), ": ");
			// Gross production is product plus upkeep, cast to int. For example, product 300 and
			// upkeep 200 show 500 per hour.
			int grossProduction = (int)(fortress.Global.INT64(m_data["product"]) + fortress.Global.INT64(m_data["upkeep"]));
			// Places the upkeep value 10 pixels to the right of the end of the upkeep caption.
			upkeepContent.rect.x = ((SimpleUIElement)upkeep).Region.x + upkeep.GetWidth() + 10f;
			((SimpleUIObj)product).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumSimlify(grossProduction)), perHourSuffix);
			// Upkeep gets one text colour when it exceeds the compared production and another
			// otherwise. Type 0 compares against plain product instead.
			if (fortress.Global.INT64(m_data["upkeep"]) > grossProduction)
			{
				upkeepContent.mystyle.normal.textColor = new UnityEngine.Color(0.92156863f, 0.11372549f, 0.14901961f, 1f);
			}
			else
			{
				upkeepContent.mystyle.normal.textColor = new UnityEngine.Color(0.99607843f, 0.8745098f, 0.6313726f, 1f);
			}
		}
		else if (ID == 0)
		{
			upkeep.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Generals.salary"), ": ");
			((SimpleUIObj)product).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumSimlify(RuntimeServices.UnboxInt64(m_data["product"]))), perHourSuffix);
			if (fortress.Global.INT64(m_data["upkeep"]) > fortress.Global.INT64(m_data["product"]))
			{
				upkeepContent.mystyle.normal.textColor = new UnityEngine.Color(0.92156863f, 0.11372549f, 0.14901961f, 1f);
			}
			else
			{
				upkeepContent.mystyle.normal.textColor = new UnityEngine.Color(0.99607843f, 0.8745098f, 0.6313726f, 1f);
			}
			upkeepContent.rect.x = upkeep.rect.x + upkeep.GetWidth() + 10f;
		}
		else
		{
			upkeep.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Common.UpKeep"), ": ");
			((SimpleUIObj)product).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Production"), ": "), fortress.Global.NumSimlify(RuntimeServices.UnboxInt64(m_data["product"]))), perHourSuffix);
		}
		// The upkeep value is set for every type, though Draw shows it only for 0 and 1.
		upkeepContent.txt = RuntimeServices.op_Addition(fortress.Global.NumSimlify(fortress.Global.INT64(m_data["upkeep"])), perHourSuffix);
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ElseIconSpt();
		icon.tile.name = RuntimeServices.op_Addition("icon_rec", (object)ID);
		((UIObject)btnSelect).OnClick = new CompilerGenerated.ObjectCallable(bus);
		((SimpleUIObj)title).txt = fortress.Data.getArString(string.Format("ResourceName.{0}{1}", (object)fortress.Global.ap, (object)ID));
		((SimpleUIObj)protection).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Common.Protection"), ": "), m_data["protection"]);
		InitBuff();
	}

	private void InitBuff()
	{
		HashObject seed = GameMain.instance().getSeed();
		// Bonus keys match those in BoostResource.initComponent for types 0 to 4.
		if (ID == 0)
		{
			buffEndTime = fortress.Global.INT64(seed["bonus"]["bC1000"]["bT1001"]);
		}
		else if (ID == 1)
		{
			buffEndTime = fortress.Global.INT64(seed["bonus"]["bC1100"]["bT1101"]);
		}
		else if (ID == 2)
		{
			buffEndTime = fortress.Global.INT64(seed["bonus"]["bC1200"]["bT1201"]);
		}
		else if (ID == 3)
		{
			buffEndTime = fortress.Global.INT64(seed["bonus"]["bC1300"]["bT1301"]);
		}
		else if (ID == 4)
		{
			buffEndTime = fortress.Global.INT64(seed["bonus"]["bC1400"]["bT1401"]);
		}
		// secondsLeft is the number of seconds left on the boost. Zero or less hides the boost text. Type
		// 7 never shows it.
		long secondsLeft = buffEndTime - GameMain.unixtime();
		if (secondsLeft > 0 && ID != 7)
		{
			if (ID == 0)
			{
				((SimpleUIObj)boostTime).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(secondsLeft)), " )");
			}
			else
			{
				((SimpleUIObj)boostTime).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(secondsLeft)), " )");
			}
			((UIObject)boostTime).SetVisible(true);
		}
		else
		{
			((UIObject)boostTime).SetVisible(false);
		}
	}

	public override void Update()
	{
		// Recomputed on every call, so the text counts down each frame and hides when the boost
		// ends.
		long secondsLeft = buffEndTime - GameMain.unixtime();
		if (secondsLeft > 0 && ID != 7)
		{
			if (ID == 0)
			{
				((SimpleUIObj)boostTime).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +100% ", fortress.Global.timeFormatStr(secondsLeft)), " )");
			}
			else
			{
				((SimpleUIObj)boostTime).txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition("( +25% ", fortress.Global.timeFormatStr(secondsLeft)), " )");
			}
			((UIObject)boostTime).SetVisible(true);
		}
		else
		{
			((UIObject)boostTime).SetVisible(false);
		}
	}

	public override void UpdateData()
	{
		// Rereads the boost end time from the seed so the countdown follows a newly bought boost.
		InitBuff();
	}

	internal void bus(object param)
	{
		// Key names match what BoostResource.OnPush reads: "recType" for the type and "data" for
		// the row hash.
		Hash popupParams = new Hash
		{
			{
				"recType",
				ID
			},
			{
				"data",
				m_data
			}
		};
		MenuMgr.instance.PushMenu("BoostResource", popupParams, "trans_pop");
	}
}
