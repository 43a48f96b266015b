/*
 * Holds the museum's tower event and artifact state on the client. Event counts are kept in two
 * fields: tower type 24 uses laketownEventNum, and every other type uses eventNum. These counts
 * drive a main-screen icon and building decorations. GetEvents and GetArtifactCategory ask the
 * server for lists and rebuild eventsByOrder and artifactArray from the replies. OnClaimEventOk
 * then applies a claim reply to local items, gear and events. init must run first, because it
 * creates both arrays that the getters and claim handling iterate.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using fortress;
using Array = UnityScript.Lang.Array;

[Serializable]
public class MuseumImpl : Museum
{
	private Array artifactArray;
	
	private string noEventDes;
	
	private Array eventsByOrder;
	
	private int eventNum;
	
	private int laketownEventNum;
	
	private Array piecesShow;

	/// <summary>
	/// Each key of result["reward"] is read as an item id and its value as an amount, so {"5":3}
	/// adds 3 of item 5. Each entry of rewardGear is parsed into an Arm, flagged as new, and added
	/// only if the parse is valid.
	/// </summary>
	public static void AddLocalItem(HashObject result)
	{
		Array objectKeys = _Global.GetObjectKeys(result["reward"]);
		int i = 0;
		for (int count = objectKeys.length; i < count; i++)
		{
			int itemId = Global.INT32(objectKeys[i]);
			HashObject rewards = result["reward"];
			object rewardKey = objectKeys[i];
			// The key is coerced to a string because the reward table is indexed by string.
			int amount = Global.INT32(rewards[(rewardKey is string) ? (string)rewardKey : (string)RuntimeServices.Coerce(rewardKey, typeof(string))].Value);
			// Gear ids in reward are skipped here, since gear arrives as full records under
			// rewardGear.
			if (!GearGDSCS.IsGear(itemId))
			{
				MyItems.instance().AddItem(itemId, amount);
			}
		}
		if (!RuntimeServices.EqualityOperator(result["rewardGear"], null))
		{
			Array rewardGears = (Array)(object[])Global.GetObjectValues(result["rewardGear"]);
			foreach (object item in rewardGears)
			{
				Arm arm = new Arm();
				((IParser)arm).Parse((item is HashObject) ? (HashObject)item : (HashObject)RuntimeServices.Coerce(item, typeof(HashObject)));
				arm.IsNew = true;
				if (((IParser)arm).IsParseValid())
				{
					GearManager.Instance().GearWeaponry.AddArm(arm);
				}
			}
		}
	}

	/// <summary>
	/// Each id is converted to an int, and the matching arm is removed from both GearWeaponry and
	/// GearData.
	/// </summary>
	public static void ConsumeGears(Array gearPlayerIds)
	{
		foreach (object gearPlayerId in gearPlayerIds)
		{
			UnityEngine.Debug.Log("idStr:" + gearPlayerId);
			int id = Global.INT32(gearPlayerId);
			Arm arm = GearManager.Instance().GearWeaponry.GetArm(id);
			GearManager.Instance().GearWeaponry.RemoveArm(arm);
			GearData.Instance().RemoveArm(arm);
		}
	}

	public MuseumImpl()
	{
	}

	public override Array getOrderedEvents
	{
		get
		{
			return eventsByOrder;
		}
	}

	/// <summary>
	/// Builds a new array on every read, holding only events with isSeries set, in fetched order.
	/// </summary>
	public override Array getSeriesEvents
	{
		get
		{
			Array seriesEvents = new Array();
			foreach (object item in eventsByOrder)
			{
				EventEntity eventEntity = (item is EventEntity) ? (EventEntity)item : (EventEntity)RuntimeServices.Coerce(item, typeof(EventEntity));
				if (eventEntity.isSeries)
				{
					seriesEvents.Push(eventEntity);
				}
			}
			return seriesEvents;
		}
	}

	public override void checkForRoundTower()
	{
	}

	/// <summary>
	/// Starts with empty event and artifact lists and the localized default no-event text, then
	/// applies the counts in data.
	/// </summary>
	public override void init(HashObject data)
	{
		artifactArray = new Array();
		eventsByOrder = new Array();
		noEventDes = Data.getArString("Museum.NoCurrentEvents");
		UpdateEventNum(data);
	}

	/// <summary>
	/// A missing key sets the count to zero directly without calling updateEvent, so the icon and
	/// decorations are not refreshed in that case.
	/// </summary>
	public override void UpdateEventNum(HashObject data)
	{
		if (!RuntimeServices.EqualityOperator(data["rtEvent"], null))
		{
			updateEvent(20, Global.INT32(data["rtEvent"].Value));
		}
		else
		{
			eventNum = 0;
		}
		if (!RuntimeServices.EqualityOperator(data["laketownRtEvent"], null))
		{
			updateEvent(24, Global.INT32(data["laketownRtEvent"].Value));
		}
		else
		{
			laketownEventNum = 0;
		}
	}

	/// <summary>
	/// The icon shows only while eventNum is positive and the first city, not the current one, has
	/// a building of type 20.
	/// </summary>
	private void UpdateRoundTowerIcon()
	{
		bool showIcon = false;
		if (eventNum > 0)
		{
			showIcon = Building.instance().hasBuildingbyType(GameMain.instance().GetFirstCityId(), 20);
		}
		MenuMgr.getInstance().MainChrom.setVisibleOfRoundTowerIcon(showIcon);
	}

	/// <summary>
	/// towerType arrives boxed, so it is compared with 24 through RuntimeServices. With a positive
	/// count, a ROUNDTOWER decoration is added at the building's slot in the current city. If that
	/// city lacks the building, nothing changes. With a zero or negative count, the decoration at
	/// that slot is deleted.
	/// </summary>
	private void UpdateDecoration(object towerType)
	{
		int eventCount = default(int);
		int curCityId = GameMain.instance().getCurCityId();
		if (RuntimeServices.EqualityOperator(towerType, 24))
		{
			eventCount = laketownEventNum;
		}
		else
		{
			eventCount = eventNum;
		}
		if (eventCount > 0)
		{
			if (!Building.instance().hasBuildingbyType(curCityId, RuntimeServices.UnboxInt32(towerType)))
			{
				return;
			}
			BuildingDecorationInfo buildingDecorationInfo = new BuildingDecorationInfo();
			buildingDecorationInfo.cityId = curCityId;
			buildingDecorationInfo.textureName = "RoundTower_icon2";
			buildingDecorationInfo.slotId = Building.instance().getPositionForType(RuntimeServices.UnboxInt32(towerType), curCityId);
			buildingDecorationInfo.buildingType = RuntimeServices.UnboxInt32(towerType);
			buildingDecorationInfo.Type = BuildingDecorationType.ROUNDTOWER;
			BuildingDecMgr.getInstance().addDecration(buildingDecorationInfo);
		}
		else
		{
			BuildingDecMgr.getInstance().delDecration(curCityId, Building.instance().getPositionForType(RuntimeServices.UnboxInt32(towerType), curCityId));
		}
	}

	/// <summary>
	/// Only non-24 types refresh the icon. The decoration refresh runs for every call, even when
	/// the count is unchanged.
	/// </summary>
	public override void updateEvent(int towerType, int newEventNum)
	{
		if (towerType == 24)
		{
			if (laketownEventNum != newEventNum)
			{
				laketownEventNum = newEventNum;
			}
		}
		else
		{
			if (eventNum != newEventNum)
			{
				eventNum = newEventNum;
			}
			UpdateRoundTowerIcon();
		}
		UpdateDecoration(towerType);
	}

	/// <summary>
	/// True only for a positive count for that tower type.
	/// </summary>
	public override bool HasEvent(int towerType)
	{
		return ((getEventNum(towerType) <= 0) ? 0 : 1) != 0;
	}

	public override string getNoEventDes
	{
		get
		{
			return noEventDes;
		}
	}

	public override int getEventNum(int towerType)
	{
		return (towerType != 24) ? eventNum : laketownEventNum;
	}

	/// <summary>
	/// Inclusive range check: 20410 and 21000 give true, 21001 gives false.
	/// </summary>
	public override bool isItemExist(int itemId)
	{
		return (( (itemId >= 20410 && itemId <= 21000 ) ? true : false) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Does nothing unless result["ok"] is true. A claim reply with a reward adds rewards, removes
	/// what the claimed event consumed, resets all events and shows a success message. A reply
	/// without a reward only shows the exchange error with 0.
	/// </summary>
	public override void OnClaimEventOk(int eventId, HashObject result)
	{
		if (!RuntimeServices.ToBool(result["ok"].Value))
		{
			return;
		}
		EventEntity eventEntity = FindEventEntity(eventId);
		bool showSuccess = true;
		// If the server's batchCount differs from the event's batch, the server value wins and the
		// success message is replaced by an error. For example, a local batch of 5 and a
		// batchCount of 3 set batch to 3 and report 3.
		if ((object)result["batchCount"] != null && (object)eventEntity != null && Global.INT32(result["batchCount"]) != eventEntity.batch)
		{
			eventEntity.batch = Global.INT32(result["batchCount"]);
			ErrorMgr.instance().PushError(string.Empty, string.Format(Data.getArString("SageTower.BulkExchange_Error"), eventEntity.batch));
			showSuccess = false;
		}
		if ((object)result["reward"] != null)
		{
			AddLocalItem(result);
			HashObject consumedGears = result["consumeGear"];
			if ((object)eventEntity != null)
			{
				foreach (object piece in eventEntity.pieces)
				{
					EventEntity.EventPiece eventPiece = (piece is EventEntity.EventPiece) ? (EventEntity.EventPiece)piece : (EventEntity.EventPiece)RuntimeServices.Coerce(piece, typeof(EventEntity.EventPiece));
					// Gear pieces are removed by the player gear ids listed under consumeGear for
					// that piece id. Every other piece, including a gear piece when consumeGear is
					// absent, subtracts needNum times the possibly corrected batch.
					if (eventPiece.isGear && !RuntimeServices.EqualityOperator(consumedGears, null))
					{
						if (!RuntimeServices.EqualityOperator(consumedGears[eventPiece.id.ToString()], null))
						{
							Array gearPlayerIds = (Array)(object[])Global.GetObjectValues(consumedGears[eventPiece.id.ToString()]);
							ConsumeGears(gearPlayerIds);
						}
					}
					else
					{
						MyItems.instance().subtractItem(eventPiece.id, eventPiece.needNum * eventEntity.batch);
					}
				}
			}
			{
				// Every event is reset after a claim, and only the claimed one also resets its
				// change quantity. This runs even when the claimed event was not found.
				foreach (object item in eventsByOrder)
				{
					eventEntity = (item is EventEntity) ? (EventEntity)item : (EventEntity)RuntimeServices.Coerce(item, typeof(EventEntity));
					eventEntity.resetEvent();
					if (eventEntity.id == eventId)
					{
						eventEntity.resetChangeQuanlity();
					}
				}
			}
			if (showSuccess)
			{
				MenuMgr.instance.PushMessage(Data.getArString("Common.actionSucess"));
			}
		}
		else
		{
			ErrorMgr.instance().PushError(string.Empty, string.Format(Data.getArString("SageTower.BulkExchange_Error"), 0));
		}
	}

	/// <summary>
	/// Linear search returning the first event with a matching id, or null.
	/// </summary>
	private EventEntity FindEventEntity(int eventId)
	{
		foreach (object item in eventsByOrder)
		{
			EventEntity eventEntity = (item is EventEntity) ? (EventEntity)item : (EventEntity)RuntimeServices.Coerce(item, typeof(EventEntity));
			if (eventEntity.id == eventId)
			{
				return eventEntity;
			}
		}
		return null;
	}

	/// <summary>
	/// Only an ok reply does anything, and it replaces eventsByOrder. Entries are read by key
	/// Global.ap plus index, from 0 to the value count minus 1. Events whose initEvent fails are
	/// skipped. With no events, the server note becomes the no-event text. The callback is called
	/// with no arguments.
	/// </summary>
	public override void GetEvents(int towerType, ICallable callback)
	{
		UnityNet.reqEventDetail(towerType, new ResultCallback(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				HashObject eventsData = result["data"]["events"];
				Array eventValues = (Array)(object[])Global.GetObjectValues(eventsData);
				eventsByOrder = new Array();
				if (eventValues.length == 0)
				{
					noEventDes = (result["data"]["note"].Value as string);
					if (noEventDes == string.Empty)
					{
						// An empty note falls back to the localized default text.
						noEventDes = Data.getArString("Museum.NoCurrentEvents");
					}
				}
				else
				{
					HashObject eventData = null;
					EventEntity eventEntity = null;
					for (int i = 0; i < eventValues.length; i++)
					{
						eventData = ((!(eventsData[Global.ap + i.ToString()] is HashObject)) ? null : ((HashObject)eventsData[Global.ap + i.ToString()]));
						eventEntity = new EventEntity();
						if (!eventEntity.initEvent(eventData))
						{
							continue;
						}
						eventsByOrder.Push(eventEntity);
					}
				}
				if (callback != null)
				{
					callback.Call(new object[0]);
				}
			}
		}), null);
	}

	/// <summary>
	/// Groups the reply's events into ArtifactCategory objects keyed by the position that
	/// categoryOrder gives their category. Events whose category has no position are dropped. Each
	/// group is sorted, and artifactArray is rebuilt in position order, skipping gaps. For example,
	/// with categoryOrder {c3:1, c7:0}, the result is [category 7, category 3]. artifactArray is
	/// rebuilt only when a callback is given.
	/// </summary>
	public override void GetArtifactCategory(int towerType, ICallable callback)
	{
		UnityNet.reqArtifactDetail(towerType, new ResultCallback(delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value))
			{
				int index = 0;
				HashObject categoryOrder = result["data"]["categoryOrder"];
				if (RuntimeServices.EqualityOperator(categoryOrder, null))
				{
					UnityEngine.Debug.LogWarning("Category Order Data Not Found!");
					// Without categoryOrder, categories 0 to 9 map to the same-numbered positions,
					// and any higher category is dropped.
					categoryOrder = new HashObject();
					index = 0;
					while (index < 10)
					{
						categoryOrder["c" + index] = new HashObject(String.Empty + index);
						index++;
					}
				}
				HashObject categoryIcons = result["data"]["categoryIcon"];
				Hashtable categoriesByPosition = new Hashtable();
				HashObject eventsData = result["data"]["events"];
				HashObject eventData = null;
				ArtifactCategory artifactCategory = null;
				int maxPosition = 0;
				for (int i = 0; i < eventsData.Table.Count; i++)
				{
					eventData = ((!(eventsData[Global.ap + i.ToString()] is HashObject)) ? null : ((HashObject)eventsData[Global.ap + i.ToString()]));
					int category = Global.INT32(eventData["category"]);
					string categoryKey = "c" + category;
					if (!RuntimeServices.EqualityOperator(categoryOrder[categoryKey], null))
					{
						int position = Global.INT32(categoryOrder[categoryKey]);
						if (position > maxPosition)
						{
							maxPosition = position;
						}
						artifactCategory = ((!(categoriesByPosition[Global.ap + position.ToString()] is ArtifactCategory)) ? null : ((ArtifactCategory)categoriesByPosition[Global.ap + position.ToString()]));
						if (RuntimeServices.EqualityOperator(artifactCategory, null))
						{
							artifactCategory = new ArtifactCategory();
							artifactCategory.category = category;
							// A single space is the icon name unless categoryIcon has an entry for
							// this category.
							artifactCategory.iconName = " ";
							if (!RuntimeServices.EqualityOperator(categoryIcons, null) && !RuntimeServices.EqualityOperator(categoryIcons[categoryKey], null))
							{
								artifactCategory.iconName = Global.ToString(categoryIcons[categoryKey]);
							}
							categoriesByPosition[Global.ap + position.ToString()] = artifactCategory;
						}
						artifactCategory.AddArtifact(eventData);
					}
				}
				foreach (DictionaryEntry item in categoriesByPosition)
				{
					ArtifactCategory positionCategory = item.Value as ArtifactCategory;
					if ((object)positionCategory != null)
					{
						positionCategory.Sort();
					}
				}
				if (callback != null)
				{
					artifactArray = new Array();
					index = 0;
					// Walks positions 0 through maxPosition inclusive, so a category at any listed
					// position is kept in order.
					while (index <= maxPosition)
					{
						if (categoriesByPosition.ContainsKey(Global.ap + index))
						{
							artifactArray.Push(categoriesByPosition[Global.ap + index]);
						}
						index++;
					}
					callback.Call(new object[] { artifactArray });
				}
			}
		}), null);
	}

	/// <summary>
	/// Resets the pieces of every artifact in the last built artifactArray, which is empty until
	/// GetArtifactCategory has run with a callback.
	/// </summary>
	public override void RefreshAllArtifactRequirePieces()
	{
		ArtifactCategory artifactCategory = null;
		Artifact artifact = null;
		IEnumerator enumerator = default(IEnumerator);
		foreach (object item in artifactArray)
		{
			artifactCategory = (item is ArtifactCategory) ? (ArtifactCategory)item : (ArtifactCategory)RuntimeServices.Coerce(item, typeof(ArtifactCategory));
			enumerator = UnityRuntimeServices.GetEnumerator(artifactCategory.Artifacts());
			while (enumerator.MoveNext())
			{
				object artifactItem = enumerator.Current;
				artifact = (artifactItem is Artifact) ? (Artifact)artifactItem : (Artifact)RuntimeServices.Coerce(artifactItem, typeof(Artifact));
				artifact.resetPieces();
			}
		}
	}

	public override string loadArtifactTexture(int category)
	{
		// The category number becomes a string key into the Museum texture settings.
		return TextureConfig.instance().LoadTileNameFromSetting(string.Empty + category, TextureType.Museum);
	}

	public override SELSARENSprite loadArtifactSprite(int category)
	{
		return TextureConfig.instance().GetSpriteFromSetting(string.Empty + category, TextureType.Museum);
	}

	/// <summary>
	/// Adapts a HashObject handler to the ICallable that UnityNet expects. Call passes args[0] as a
	/// HashObject, or null if it is not one, and returns null.
	/// </summary>
	private class ResultCallback : ICallable
	{
		private readonly Action<HashObject> handler;

		public ResultCallback(Action<HashObject> handler)
		{
			this.handler = handler;
		}

		public object Call(object[] args)
		{
			handler(args[0] as HashObject);
			return null;
		}
	}
}
