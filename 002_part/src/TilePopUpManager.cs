/*
 * MonoBehaviour that owns the tile popups. It tracks which popup is current and forwards rect,
 * position, visibility, draw and dismiss calls to it. Display makes the old-style popup current
 * and registers the manager as its listener, so dismissals come back through
 * onTileInfoPopUpDismiss to this manager's own listener. DisplayAllianceCity uses the tile id
 * stored by Display.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class TilePopUpManager : MonoBehaviour, ITileInfoPopUp.TileInfoPopUpListener
{
	public ITileInfoPopUp oldTilePopUp;
	public ITileInfoPopUp allianceCityPopUp;

	/// <summary>
	/// Null until Display or GetCurShowPopUp sets it. While it is null, the forwarding methods do
	/// nothing or return a 0,0,1,1 rect.
	/// </summary>
	ITileInfoPopUp mCurShowPopup;

    int tileID;

    float drawPosX, drawPosY;

    public string tileName;
	bool mAlliCityDataReqing = false;
	bool mIsAllianceCity = false;

	public ITileInfoPopUp.TileInfoPopUpListener listener;

    public virtual ITileInfoPopUp GetCurShowPopUp()
    {
		if(mCurShowPopup == null)
		{
			mCurShowPopup = GetOldTilePopUpCom();
		}

		return mCurShowPopup;
    }

	public virtual TileInfoPopUp GetOldTilePopUpCom()
	{
		if(oldTilePopUp == null)
		{
			// The child component is searched for only while the field is null; after that the
			// cached reference is returned.
			oldTilePopUp = ((TileInfoPopUp)gameObject.GetComponentInChildren(typeof(TileInfoPopUp)));
		}

		return (TileInfoPopUp)oldTilePopUp;
	}

    public virtual Rect GetPopUpRect()
    {
		if(mCurShowPopup != null)
        {
			return mCurShowPopup.GetPopUpRect();
        }
        return new Rect(0, 0, 1, 1);
    }

    public virtual Rect GetPopUpDrawRect()
    {
		if(mCurShowPopup != null)
        {
            return mCurShowPopup.GetPopUpDrawRect();
        }

        return new Rect(0, 0, 1, 1);
    }

    public virtual void SetPopUpDrawPosition(float x, float y)
    {
        // The position is stored first and then applied. _SetPopUpDrawPosition sends it to
        // oldTilePopUp, not to mCurShowPopup.
        drawPosX = x;
        drawPosY = y;
        _SetPopUpDrawPosition();
    }

    void _SetPopUpDrawPosition()
    {
        oldTilePopUp.SetDrawPosition(drawPosX, drawPosY);
    }

	void DisplayAllianceCity()
	{
		mAlliCityDataReqing = false;
		// SetPopUpVisiable acts on whichever popup is current; this method does not change
		// mCurShowPopup.
		SetPopUpVisiable(true);
		AllianceCityData cityData = AllianceCityMgr.Instance().GetCityByTileId(tileID);
		allianceCityPopUp.DisplayAllianceCity(cityData);
		allianceCityPopUp.listener = this;
	}

    public virtual void Display(HashObject slotInfo)
    {
        // The tile id is kept so DisplayAllianceCity can fetch city data for the same tile.
        tileID = Global.INT32(slotInfo["tileId"]);

        mCurShowPopup = oldTilePopUp;

        oldTilePopUp.DisplayOldData(slotInfo);
		// The listener is registered after the call, so a later Dismiss on that popup reaches this
		// manager.
		oldTilePopUp.listener = this;
    }

    public virtual bool IsPopUpVisiable()
    {
        return mCurShowPopup != null ? mCurShowPopup.isVisible() : false;
    }

    public virtual void SetPopUpVisiable(bool isVisiable)
    {
		if(mCurShowPopup == null)
			return ;
        mCurShowPopup.SetVisible(isVisiable);
    }

    public virtual void DismissPopUp()
    {
        if(mCurShowPopup != null)
            mCurShowPopup.Dismiss();
    }

    public virtual bool OnBackBtn()
    {
        if(IsPopUpVisiable())
        {
			ITileInfoPopUp popUp = GetCurShowPopUp();
            if(popUp != null)
            {
                // The popup's own handling comes first. If it declines, the manager dismisses it
                // unless the new FTE manager reports IsDoingFte. The method returns false when no
                // popup is visible.
                if(popUp.OnBackBtn())
                {
                    return true;
                } else {
                    if(!ServiceLocator.GetNewFteMgr().IsDoingFte)
                    {
                        popUp.Dismiss();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public virtual void SetIsDrawPopup(bool isDrawPopUp)
    {
        // Toggles this component's enabled flag.
        enabled = isDrawPopUp;
    }

    public virtual void Draw()
    {
        if(mCurShowPopup == null)
            return;

        mCurShowPopup.Draw();
    }

    public virtual void onTileInfoPopUpDismiss()
    {
		// Forwards to the manager's listener, which must be set before a popup is dismissed, or a
		// NullReferenceException is thrown.
		listener.onTileInfoPopUpDismiss();
    }
}
