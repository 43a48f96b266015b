/*
 * Keeps the moon-rune event items in a dictionary keyed by event id. SyncData clears it and
 * refills it from a server hash. Only entries whose item type is listed in the item table with
 * category 1 are kept. Each kept entry becomes a MoonRuneItem holding its inventory count, times,
 * dates, colour, image, path and reward lists. GetDataDic exposes the dictionary itself, while
 * GetItemList copies its values into a new array.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class MoonDataPhase2
{
	private Dictionary<int, MoonRuneItem> mItemDic;

	public MoonDataPhase2()
	{
		this.mItemDic = new Dictionary<int, MoonRuneItem>();
	}

	public virtual bool SyncData(HashObject _data)
	{
		// Clearing first means items missing from the new data are dropped and not kept from an
		// earlier sync.
		this.mItemDic.Clear();
		UnityScript.Lang.Array entries = (UnityScript.Lang.Array)fortress.Global.GetObjectValues(_data);
		HashObject hashObject = null;
		int result;
		// result is 0 on every path, so SyncData always returns false.
		if (entries.length == 0)
		{
			result = 0;
		}
		else
		{
			HashObject item_info_DB = Datas.instance().itemlist();
			for (int i = 0; i < entries.length; i++)
			{
				hashObject = (entries[i] as HashObject);
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject, null))
				{
					continue;
				}
				int itemType = fortress.Global.INT32(hashObject["itemType"]);
				// Item table keys are "i" followed by the type number; for example, type 12 is
				// looked up as "i12".
				HashObject itemInfo = item_info_DB[string.Concat("i", itemType)];
				if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemInfo, null) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(itemInfo["category"], null) && fortress.Global.INT32(itemInfo["category"]) == 1)
				{
					InventoryInfo inventoryInfo = new InventoryInfo();
					inventoryInfo.id = itemType;
					inventoryInfo.category = 1;
					// The quantity comes from the player's current inventory, not from the event
					// data.
					inventoryInfo.quant = (int)MyItems.instance().countForItem(itemType);
					MoonRuneItem moonRuneItem = new MoonRuneItem();
					moonRuneItem.SyncBaseAttr(inventoryInfo);
					moonRuneItem.eventId = fortress.Global.INT32(hashObject["eventId"]);
					moonRuneItem.itemType = fortress.Global.INT32(hashObject["itemType"]);
					moonRuneItem.staTime = fortress.Global.INT64(hashObject["staTime"]);
					moonRuneItem.endTime = fortress.Global.INT64(hashObject["endTime"]);
					MoonRuneItem moonRuneItem2 = moonRuneItem;
					object colorValue = hashObject["color"].Value;
					if (!(colorValue is string))
					{
						colorValue = Boo.Lang.Runtime.RuntimeServices.Coerce(colorValue, typeof(string));
					}
					moonRuneItem2.colorName = (string)colorValue;
					moonRuneItem.staDate = moonRuneItem.ParseDate(hashObject["staDate"].Value.ToString());
					moonRuneItem.endDate = moonRuneItem.ParseDate(hashObject["endDate"].Value.ToString());
					MoonRuneItem moonRuneItem3 = moonRuneItem;
					object imageValue = hashObject["image"].Value;
					if (!(imageValue is string))
					{
						imageValue = Boo.Lang.Runtime.RuntimeServices.Coerce(imageValue, typeof(string));
					}
					moonRuneItem3.image = (string)imageValue;
					moonRuneItem.PathString = hashObject["path"].Value.ToString();
					if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(moonRuneItem.reward, null))
					{
						moonRuneItem.reward = new UnityScript.Lang.Array();
						moonRuneItem.rewardCount = new UnityScript.Lang.Array();
					}
					else
					{
						moonRuneItem.reward.Clear();
						moonRuneItem.rewardCount.Clear();
					}
					if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(hashObject["reward"], null))
					{
						// Parsed the same way as MoonDataPhase1 rewards: each entry's key is the
						// item id, and its value hash holds the count. The two arrays stay
						// index-aligned.
						UnityScript.Lang.Array rewards = (UnityScript.Lang.Array)fortress.Global.GetObjectValues(hashObject["reward"]);
						HashObject rewardData = null;
						for (int j = 0; j < rewards.length; j++)
						{
							rewardData = (rewards[j] as HashObject);
							if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(rewardData, null))
							{
								continue;
							}
							string itemIdText = null;
							string countText = null;
							IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(rewardData.Table);
							while (enumerator.MoveNext())
							{
								DictionaryEntry dictionaryEntry = (DictionaryEntry)enumerator.Current;
								itemIdText = dictionaryEntry.Key.ToString();
								UnityScript.Lang.UnityRuntimeServices.Update(enumerator, dictionaryEntry);
								HashObject countData = dictionaryEntry.Value as HashObject;
								UnityScript.Lang.UnityRuntimeServices.Update(enumerator, dictionaryEntry);
								if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(countData, null))
								{
									countText = countData.Value.ToString();
								}
							}
							long itemId = fortress.Global.INT64(itemIdText);
							int count = fortress.Global.INT32(countText);
							moonRuneItem.rewardCount.Add(count);
							moonRuneItem.reward.Add(itemId);
						}
					}
					// A later entry with the same eventId replaces the earlier one.
					this.mItemDic[moonRuneItem.eventId] = moonRuneItem;
				}
			}
			result = 0;
		}
		return result != 0;
	}

	public virtual Dictionary<int, MoonRuneItem> GetDataDic()
	{
		// Returns the live dictionary, so changes made by callers affect this object and the next
		// SyncData clears what callers hold.
		return this.mItemDic;
	}

	public virtual UnityScript.Lang.Array GetItemList()
	{
		// Builds a new array on each call, in the dictionary's enumeration order.
		UnityScript.Lang.Array items = new UnityScript.Lang.Array();
		IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(this.mItemDic);
		while (enumerator.MoveNext())
		{
			KeyValuePair<int, MoonRuneItem> keyValuePair = (KeyValuePair<int, MoonRuneItem>)enumerator.Current;
			items.Add(keyValuePair.Value);
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, keyValuePair);
		}
		return items;
	}
}
