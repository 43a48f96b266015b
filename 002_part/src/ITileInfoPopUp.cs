using System;
using UnityEngine;
using fortress;

/// <summary>
/// The base of the popups shown for a chosen world map tile (TileInfoPopUp, TileInfoPopUpBase):
/// where the popup is drawn, its display of a tile's slot info or of an alliance city, its dismiss
/// (told to its listener, the TilePopUpManager) and the details read for the tile's owner.
/// </summary>
[Serializable]
public class ITileInfoPopUp : UIObject
{
	/// <summary>
	/// Told when a popup is dismissed (TilePopUpManager, MapController_2D).
	/// </summary>
	public interface TileInfoPopUpListener
	{
		void onTileInfoPopUpDismiss();
	}

	/// <summary>
	/// What a popup shows of a tile and its owner: texts as shown (level, coordinates, might,
	/// names), the owner's relation to the player (an OWNER_ value) and the owner's ids and race.
	/// </summary>
	public class DetailInfo
	{
		public const int OWNER_OWN_CUR = 0;
		public const int OWNER_OWN_OTHER = 1;
		public const int OWNER_SAME_ALLIANCE = 2;
		public const int OWNER_FRIENDLY_ALLIANCE = 3;
		public const int OWNER_STRANGER = 4;

		public string tileUserId = string.Empty;
		public string tileLevel = string.Empty;
		public string x = string.Empty;
		public string y = string.Empty;
		public string province = string.Empty;
		public string userName = string.Empty;
		public string userLevel = string.Empty;
		public string might = string.Empty;
		public string allianceName = string.Empty;
		public string allianceDip = string.Empty;
		public string desc = string.Empty;
		public string glory = string.Empty;
		public string allianceGlory = string.Empty;
		public string gloryBadge = string.Empty;
		public string gloryBadge2 = string.Empty;
		public string gloryBadge3 = string.Empty;
		public int owner = OWNER_STRANGER;
		public int tileCityId;
		public int allianceId;
		public int userRace;

		/// <summary>
		/// Empties every text and id, and makes the owner a stranger, before a new tile is read.
		/// </summary>
		public virtual void reset()
		{
			tileUserId = string.Empty;
			tileLevel = string.Empty;
			x = string.Empty;
			y = string.Empty;
			province = string.Empty;
			userName = string.Empty;
			userLevel = string.Empty;
			might = string.Empty;
			allianceName = string.Empty;
			allianceDip = string.Empty;
			desc = string.Empty;
			glory = string.Empty;
			allianceGlory = string.Empty;
			gloryBadge = string.Empty;
			gloryBadge2 = string.Empty;
			gloryBadge3 = string.Empty;
			owner = OWNER_STRANGER;
			tileCityId = 0;
			allianceId = 0;
			userRace = 0;
		}
	}

	public TileInfoPopUpListener listener;

	private HashObject shownSlotInfo;
	private bool displaying;

	public virtual Rect GetPopUpRect()
	{
		return rect;
	}

	/// <summary>
	/// The part of the popup that is drawn (the map keeps it on screen).
	/// </summary>
	public virtual Rect GetPopUpDrawRect()
	{
		return rect;
	}

	public virtual void SetDrawPosition(float x, float y)
	{
		rect.x = x;
		rect.y = y;
	}

	public virtual bool IsDisable
	{
		get
		{
			return disabled;
		}
	}

	/// <summary>
	/// Draws unless hidden; _forceDraw draws even while the beginner guide runs.
	/// </summary>
	public virtual void Draw(bool _forceDraw)
	{
		if (!visible)
			return;
		GUI.depth = 2;
		Global.setGUIMatrix();
		base.Draw();
	}

	/// <summary>
	/// Shows a tile's slot info (tileId, tileType, tileUserId, xCoord...).
	/// </summary>
	public virtual void Display(HashObject slotInfo)
	{
		DisplayOldData(slotInfo);
	}

	public virtual void DisplayOldData(HashObject slotInfo)
	{
		shownSlotInfo = slotInfo;
		displaying = true;
	}

	public virtual void DisplayAllianceCity(AllianceCityData cityData)
	{
		shownSlotInfo = null;
		displaying = true;
	}

	public virtual bool IsDisplaying()
	{
		return displaying;
	}

	/// <summary>
	/// Hides the popup, then tells the listener.
	/// </summary>
	public virtual void Dismiss()
	{
		visible = false;
		displaying = false;
		if (listener != null)
		{
			listener.onTileInfoPopUpDismiss();
		}
	}

	/// <summary>
	/// True when the popup took the back button itself (e.g. popped an inner page).
	/// </summary>
	public virtual bool OnBackBtn()
	{
		return false;
	}

	/// <summary>
	/// The tile's name, kept by the TilePopUpManager on the parent; empty without one.
	/// </summary>
	public virtual string GetTileName()
	{
		TilePopUpManager manager = (TilePopUpManager)transform.parent.GetComponent(typeof(TilePopUpManager));
		if (manager != null)
		{
			return manager.tileName;
		}
		return string.Empty;
	}

	/// <summary>
	/// The mine on the shown tile, or null when the tile is no mine.
	/// </summary>
	public virtual MineData GetMineInfo()
	{
		if (shownSlotInfo == null)
		{
			return null;
		}
		return MineMgr.Instance().GetMineById(Global.INT32(shownSlotInfo["tileId"]));
	}

	/// <summary>
	/// Shows the shown tile again once its mine data changed (MineMgr calls it).
	/// </summary>
	public virtual void UpdateMineDisplay()
	{
		if (shownSlotInfo != null)
		{
			DisplayOldData(shownSlotInfo);
		}
	}

	/// <summary>
	/// The mine's two progress shares (gained, and gained before); a popup without a mine bar
	/// shows none.
	/// </summary>
	public virtual void UpdateMinePercent(float _first, float _second)
	{
	}

	/// <summary>
	/// Whether a march of the type may leave: not while every march slot is taken.
	/// </summary>
	protected virtual bool checkMarch(int type)
	{
		return Attack.instance().checkOverMarch();
	}

	/// <summary>
	/// Takes the text typed into the popup's input (a bookmark name) and gives the text to keep.
	/// </summary>
	protected virtual string inputDoneFunc(string newStr)
	{
		return newStr;
	}

	public virtual INavigatorController getmyNavigator()
	{
		return null;
	}
}
