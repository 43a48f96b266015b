using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

/// <summary>
/// An artifact exchange of the museum, from the artifact list ("events": {"a&lt;i&gt;": {id,
/// category (the artifact's item), pieces {"&lt;itemId&gt;": need}, reward {"&lt;itemId&gt;": count},
/// limitQuantity (none: no limit), changedQuantity}}): the pieces it takes, how many the player has of each (a gear
/// piece counts the free arms of its kind), and how many times it can still be made.
/// </summary>
[Serializable]
public class Artifact : IComparable
{
	public int artifactId;
	/// <summary>
	/// The artifact's item (a gear kind for gear artifacts).
	/// </summary>
	public int category;
	/// <summary>
	/// How many of the item one exchange gives.
	/// </summary>
	public int num;
	/// <summary>
	/// How many more times it can be made.
	/// </summary>
	public int available;
	/// <summary>
	/// How many to make in the next claim.
	/// </summary>
	public long batch = 1;
	public UnityScript.Lang.Array pieces = new UnityScript.Lang.Array();

	public virtual void initArtifact(HashObject data)
	{
		artifactId = Global.INT32(data["id"]);
		category = Global.INT32(data["category"]);
		num = 0;
		if (data["reward"] != null && data["reward"][category.ToString()] != null)
			num = Global.INT32(data["reward"][category.ToString()]);
		// An exchange without a limit can be made as often as the pieces allow.
		available = data["limitQuantity"] == null ? int.MaxValue : Global.INT32(data["limitQuantity"]) - Global.INT32(data["changedQuantity"]);
		pieces = new UnityScript.Lang.Array();
		if (data["pieces"] != null)
		{
			foreach (object key in Global.GetObjectKeys(data["pieces"]))
			{
				string id = key as string;
				Piece piece = new Piece();
				piece.id = Global.INT32(id);
				piece.need = Global.INT64(data["pieces"][id]);
				piece.isGear = GearGDSCS.IsGear(piece.id);
				piece.name = piece.isGear ? GearGDS.instance().GetGearName(piece.id) : Data.getArString("itemName.i" + piece.id);
				piece.icon = piece.isGear ? GearGDS.instance().GetPic(piece.id) : ((Data)Datas.instance()).getImageName(piece.id);
				piece.price = Shop.instance.getPriceOfItem(piece.id, false);
				pieces.Push(piece);
			}
		}
		resetPieces();
	}

	/// <summary>
	/// Counts again what the player has of each piece.
	/// </summary>
	public virtual void resetPieces()
	{
		foreach (object item in pieces)
		{
			Piece piece = item as Piece;
			if (piece.isGear)
				piece.own = GearManager.Instance().GearWeaponry.GetAllArmsByGId(piece.id, false).Count;
			else
				piece.own = MyItems.instance().countForItem(piece.id);
		}
	}

	/// <summary>
	/// How many times the player's pieces make it, within what is left of it.
	/// </summary>
	public virtual long CanClaimTimes()
	{
		long times = available;
		foreach (object item in pieces)
		{
			Piece piece = item as Piece;
			if (piece.need > 0)
				times = Math.Min(times, piece.own / piece.need);
		}
		return Math.Max(0, times);
	}

	public virtual bool CanClaim()
	{
		return CanClaimTimes() > 0;
	}

	/// <summary>
	/// The server made it: the reward comes in, the pieces (or the picked gear) go, and it can be
	/// made fewer times.
	/// </summary>
	public virtual void OnClaimOK(HashObject result)
	{
		if (result == null || !Global.ToBool(result["ok"].Value))
			return;
		if (result["batchCount"] != null)
			batch = Global.INT64(result["batchCount"]);
		if (result["reward"] != null)
			MuseumImpl.AddLocalItem(result);
		HashObject consumeGear = result["consumeGear"];
		foreach (object item in pieces)
		{
			Piece piece = item as Piece;
			if (piece.isGear && consumeGear != null)
			{
				if (consumeGear[piece.id.ToString()] != null)
					MuseumImpl.ConsumeGears(Global.GetObjectValues(consumeGear[piece.id.ToString()]));
			}
			else
			{
				MyItems.instance().subtractItem(piece.id, (int)(piece.need * batch));
			}
		}
		available -= (int)batch;
		resetPieces();
	}

	/// <summary>
	/// Artifacts of a category sort by item, then by exchange.
	/// </summary>
	public virtual int CompareTo(object other)
	{
		Artifact artifact = other as Artifact;
		if (artifact == null)
			return 1;
		if (category != artifact.category)
			return category.CompareTo(artifact.category);
		return artifactId.CompareTo(artifact.artifactId);
	}
}
