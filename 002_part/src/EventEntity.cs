using System;
using Boo.Lang.Runtime;
using fortress;

/// <summary>
/// One exchange event of the museum's towers (eventDetail.php): hand in the pieces for the reward
/// item, up to limitQuantity times. Read from the server's entry { id, name, endTime, reward:
/// {"&lt;itemId&gt;": count}, pieces: {"&lt;itemId&gt;": needNum}, limit, changed, seriesId,
/// seriesPhase, seriesUnlockReq }; the owned counts of the pieces come from the player's items
/// (or gear, for a gear piece).
/// </summary>
[Serializable]
public class EventEntity
{
	/// <summary>
	/// One required piece: an item, a chest or a gear of the gear table, needNum of it for one
	/// exchange; ownNum is how many the player has.
	/// </summary>
	[Serializable]
	public class EventPiece
	{
		public int id;

		public int needNum;

		public int ownNum;

		public bool isGear;

		/// <summary>
		/// The item's category (MyItems.Category): chests and gear have their own.
		/// </summary>
		public int categary;

		public EventPiece(int id, int needNum)
		{
			this.id = id;
			this.needNum = needNum;
			isGear = GearGDSCS.IsGear(id);
			categary = MyItems.GetItemCategory(id);
			resetOwnNum();
		}

		/// <summary>
		/// A gear piece counts the player's gear of that kind that can be handed in (the ones the
		/// gear selection lists); any other piece the items of that id.
		/// </summary>
		public virtual void resetOwnNum()
		{
			if (isGear)
				ownNum = GearManager.Instance().GearWeaponry.GetAllArmsByGId(id, false).Count;
			else
				ownNum = (int)MyItems.instance().countForItem(id);
		}

		public virtual bool IsEnough
		{
			get
			{
				return ownNum >= needNum;
			}
		}

		/// <summary>
		/// The piece as the gear selection takes it (the museum's Piece).
		/// </summary>
		public virtual Piece ToPiece()
		{
			Piece piece = new Piece();
			piece.id = id;
			piece.need = needNum;
			piece.own = ownNum;
			piece.isGear = isGear;
			piece.name = Data.getArString("itemName.i" + id);
			return piece;
		}
	}

	public int id;

	public string eventName;

	public long endTime;

	/// <summary>
	/// The reward of one exchange: itemNum of the item itemId.
	/// </summary>
	public int itemId;

	public int itemNum;

	/// <summary>
	/// How many times the player may exchange, and has exchanged.
	/// </summary>
	public int limitQuantity;

	public int changedQuantity;

	/// <summary>
	/// How many exchanges the next claim makes at once (the claim's slider).
	/// </summary>
	public int batch = 1;

	/// <summary>
	/// The required pieces (EventPiece), in the server's order.
	/// </summary>
	public UnityScript.Lang.Array pieces = new UnityScript.Lang.Array();

	/// <summary>
	/// A series event is one phase (1, 2...) of the events of its seriesId; the phase after it
	/// opens once seriesUnlockReq exchanges of it are made.
	/// </summary>
	public bool isSeries;

	public int seriesId;

	public int seriesPhase;

	public int seriesUnlockReq;

	/// <summary>
	/// True while an exchange may be made: some left of the limit and every piece owned in the
	/// needed number.
	/// </summary>
	public bool canClaim;

	/// <summary>
	/// Reads the server's entry; false (the entry is left out) for a missing entry, one without an
	/// id or one without a reward.
	/// </summary>
	public virtual bool initEvent(HashObject data)
	{
		if (data == null || data["id"] == null || data["reward"] == null)
			return false;
		UnityScript.Lang.Array rewardIds = _Global.GetObjectKeys(data["reward"]);
		if (rewardIds.length == 0)
			return false;
		id = Global.INT32(data["id"]);
		eventName = Global.GetString(data["name"]);
		endTime = Global.INT64(data["endTime"]);
		itemId = Global.INT32(rewardIds[0]);
		itemNum = Global.INT32(data["reward"][rewardIds[0] as string]);
		limitQuantity = Global.INT32(data["limit"]);
		changedQuantity = Global.INT32(data["changed"]);
		seriesId = Global.INT32(data["seriesId"]);
		isSeries = seriesId > 0;
		seriesPhase = Global.INT32(data["seriesPhase"]);
		seriesUnlockReq = Global.INT32(data["seriesUnlockReq"]);
		pieces = new UnityScript.Lang.Array();
		if (data["pieces"] != null)
		{
			UnityScript.Lang.Array pieceIds = _Global.GetObjectKeys(data["pieces"]);
			for (int i = 0; i < pieceIds.length; i++)
			{
				string key = pieceIds[i] as string;
				pieces.Push(new EventPiece(Global.INT32(key), Global.INT32(data["pieces"][key])));
			}
		}
		batch = 1;
		canClaim = CheckCanClaim();
		return true;
	}

	/// <summary>
	/// How many exchanges the player can make now: what is left of the limit, and no more than
	/// the owned pieces cover (e.g. 7 owned of a piece needing 3 cover 2).
	/// </summary>
	public virtual long CanClaimTimes()
	{
		long times = limitQuantity - changedQuantity;
		for (int i = 0; i < pieces.length; i++)
		{
			EventPiece piece = pieces[i] as EventPiece;
			if (piece.needNum > 0 && piece.ownNum / piece.needNum < times)
				times = piece.ownNum / piece.needNum;
		}
		return times > 0 ? times : 0;
	}

	/// <summary>
	/// After a claim (of this or another event, which may have used the same items): counts the
	/// owned pieces again and whether an exchange may be made.
	/// </summary>
	public virtual void resetEvent()
	{
		for (int i = 0; i < pieces.length; i++)
			(pieces[i] as EventPiece).resetOwnNum();
		canClaim = CheckCanClaim();
	}

	/// <summary>
	/// After this event's claim: the batch claimed counts as made, and the next claim is one
	/// exchange again.
	/// </summary>
	public virtual void resetChangeQuanlity()
	{
		changedQuantity += batch;
		batch = 1;
		canClaim = CheckCanClaim();
	}

	protected virtual bool CheckCanClaim()
	{
		if (changedQuantity >= limitQuantity)
			return false;
		for (int i = 0; i < pieces.length; i++)
		{
			if (!(pieces[i] as EventPiece).IsEnough)
				return false;
		}
		return true;
	}
}
