/*
 * Base tile-info popup. Display stores a slot's hash, looks up mine data for its tile id, and
 * fills a shared DetailInfo with coordinates, province, owner, alliance and user details. Mine
 * data is the preferred source for those details, then the cached user entry; with neither, only
 * the race is set to 3. Ownership is decided by comparing the tile's city with the player's
 * cities, and then against the seed's alliance diplomacy lists. Draw only sets GUI depth and
 * matrix while the popup is visible and enabled. Dismiss hides the popup and notifies the
 * listener. checkMarch and the attack and scout checks read the same stored fields.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class TileInfoPopUpBase : ITileInfoPopUp
{
    private bool mDisabled;

    /// <summary>
    /// Set true by Display and false by Dismiss; IsDisplaying reports it.
    /// </summary>
    protected bool mIsDisplaying = false;

	public TilePopUpManager tilePopUpManager;

    public  static int STYLE_MY_CITY = TOP_RIGHT_MAIL_BTN;
    private static int TOP_RIGHT_MAIL_BTN = 1;
    private static int TOP_RIGHT_BUILDCITY_BTN = 2;
    public static int STYLE_OTHER_PLAYER_CITY = 1;
    public static int STYLE_WILD = 2;
    public static int STYLE_BARBARIAN_CAMP = 3;

    /// <summary>
    /// Stored by Display. GetMineInfo reads it, so GetMineInfo needs an earlier Display call.
    /// </summary>
    HashObject slotInfo;
    /// <summary>
    /// The cached user entry for the tile's owner, or null when the cache has none. couldBeAttack
    /// and couldBeScout use it.
    /// </summary>
    HashObject tileUserInfo;

    /// <summary>
    /// One DetailInfo object is reused. getDetailInfo resets it on every Display, so values from a
    /// previous tile do not carry over.
    /// </summary>
    protected ITileInfoPopUp.DetailInfo detailInfo = new ITileInfoPopUp.DetailInfo();
	
    /// <summary>
    /// Refreshed by Display and fetched on demand by GetMineInfo when it is still null.
    /// </summary>
    private MineData mineData = null;

    public override Rect GetPopUpRect()
    {
    	return rect;
    }

    public override Rect GetPopUpDrawRect()
    {
        return rect;
    }

    public override void SetDrawPosition(float x, float y)
    {
        rect.x = x;
        rect.y = y;
    }

    public override int Draw()
    {		
        // A disabled popup skips drawing. Both paths return 0.
        if(IsDisable)
        {
			return 0;
		}

        Draw(false);
        return 0;
    }

    public override void SetDisabled(bool isDisable)
    {
        mDisabled = isDisable;
    }

    public override void SetVisible(bool isVisiable)
    {
    	visible = isVisiable;
    }

    public override bool IsDisable
    {
    	get
    	{
    		return mDisabled;
    	}
    }

    public override void Dismiss()
    {
        // Both flags are cleared before the listener runs, so the listener already sees the popup
        // hidden.
        visible = false;
        mIsDisplaying = false;
		if(null != listener)
		{
			listener.onTileInfoPopUpDismiss();
		}
    }

    public override bool OnBackBtn()
    {
        return false;
    }

	public override void Draw(bool _forceDraw)
	{
        // The _forceDraw flag is not checked; visibility alone decides whether GUI depth and
        // matrix are set.
        if(!visible)
            return;

		GUI.depth = 2;
		Global.setGUIMatrix();
    }

    public override void Display(HashObject _slotInfo)
    {
        // Display re-enables the popup, so an earlier SetDisabled(true) does not carry over to the
        // next tile.
        SetDisabled(false);

        slotInfo = _slotInfo;
        mIsDisplaying = true;
        int type = Global.INT32(slotInfo["tileType"]);
        int tileID = Global.INT32(slotInfo["tileId"]);

        // The mine lookup must come before getDetailInfo, because that method picks its data
        // source by whether mineData is null.
        mineData = MineMgr.Instance().GetMineById(tileID);
        getDetailInfo(slotInfo);
    }

    public override string GetTileName()
    {
        if(tilePopUpManager == null)
        {
            // The manager is looked up once on the parent transform and cached. If it is not
            // found, the method returns an empty string.
            tilePopUpManager = (TilePopUpManager)this.transform.parent.GetComponent(typeof(TilePopUpManager));
        }

        if(tilePopUpManager != null)
        {
            return tilePopUpManager.tileName;
        }
        return string.Empty;
    }

    public override MineData GetMineInfo()
    {
        if(mineData == null)
        {
            int tileID = Global.INT32(slotInfo["tileId"]);
            mineData = MineMgr.Instance().GetMineById(tileID);
        }
        return mineData;
    }

    private ITileInfoPopUp.DetailInfo getDetailInfo(HashObject slotInfo)
    {
        MapMemCache cache = MapMemCache.instance();
        int tileAllianceId = Global.INT32(slotInfo["tileAllianceId"]);
        int tileCityId = Global.INT32(slotInfo["tileCityId"]);
        HashObject seed = GameMain.instance().getSeed();

        // The user cache key is "u" followed by the tile's user id, for example "u42" for user 42.
        tileUserInfo = cache.getUserInfoData("u" + slotInfo["tileUserId"].Value);

        // After the reset, the defaults are neutral diplomacy, the "None" alliance name and the
        // stranger owner. The later branches overwrite only the fields they have data for.
        detailInfo.reset();
        detailInfo.tileUserId = (string)slotInfo["tileUserId"].Value;
        detailInfo.tileLevel = (string)slotInfo["tileLevel"].Value;
        detailInfo.x = (string)slotInfo["xCoord"].Value;
        detailInfo.y = (string)slotInfo["yCoord"].Value;
        string tileProvince = (string)slotInfo["tileProvinceId"].Value;
        detailInfo.province = Data.getArString("provinceName.p" + tileProvince);
        detailInfo.allianceDip = Data.getArString("Alliance.relationNeutral");
        detailInfo.allianceName = Data.getArString("Common.None");
        detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_STRANGER;
        detailInfo.tileCityId = tileCityId;
        detailInfo.allianceId = tileAllianceId;

        // Mine data replaces the slot's city and alliance ids, both in detailInfo and in the local
        // variables passed to allianceInfoProcess.
        if(mineData != null)
        {
            detailInfo.tileCityId = mineData.cityId;
            tileCityId = mineData.cityId;
            detailInfo.allianceId = mineData.allianceId;
            tileAllianceId = mineData.allianceId;

            // An empty mine alliance name leaves the default "None" text in place.
            if (!string.IsNullOrEmpty(mineData.alName))
            {
                detailInfo.allianceName = mineData.alName;
            }
            detailInfo.userName = mineData.uName;
            detailInfo.might = Global.NumFormat(mineData.uMight);
            detailInfo.userRace = mineData.uRace;
            allianceInfoProcess(tileAllianceId, tileCityId);
        }
        else if (tileUserInfo != null)
        {
            // The user entry's single-letter fields are copied as they are; only "m" is formatted
            // with Global.NumFormat.
            detailInfo.userName = (string)tileUserInfo["n"].Value;
            detailInfo.might = Global.NumFormat(Global.INT64(tileUserInfo["m"]));
            detailInfo.userLevel = (string)tileUserInfo["t"].Value;
            detailInfo.userRace = Global.INT32(tileUserInfo["r"].Value);
            if (tileUserInfo["a"] != null)
            {
                int alliaceId = Global.INT32(tileUserInfo["a"]);
                // Alliance id 0 skips the lookup. Otherwise the key is "a" plus the id, for
                // example "a7".
                if (alliaceId != 0)
                {
                    HashObject allianceInfo = cache.getAllianceInfoData("a" + alliaceId);
                    if (allianceInfo != null)
                    {
                        detailInfo.allianceName = (string)allianceInfo["allianceName"].Value;
                    }
                }
            }
            allianceInfoProcess(tileAllianceId, tileCityId);
        }
        else
        {
            detailInfo.userRace = 3; // CitySlot.USER_RACE_SPIRIT
        }

        return detailInfo;
    }

    private void allianceInfoProcess(int allianceId, int cityId)
    {
        HashObject seed = GameMain.instance().getSeed();
        // own() returns a non-negative owner code when the city belongs to the player. Only a
        // negative result moves on to the alliance checks.
        int ownType = own(cityId);
        if (ownType >= 0)
        {
            detailInfo.owner = ownType;
        } 
        else
        {
            // Alliance id 0, or missing diplomacy data in the seed, leaves owner at the stranger
            // default.
            if (allianceId != 0 && seed["allianceDiplomacies"] != null &&
                seed["allianceDiplomacies"]["allianceId"] != null)
            {
                if (allianceId == Global.INT32(seed["allianceDiplomacies"]["allianceId"]))
                {
                    detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_SAME_ALLIANCE;
                }
                else
                {
                    // The friendly alliances are collected into an array and scanned in order; the
                    // first matching allianceId ends the scan.
                    UnityScript.Lang.Array friendLen = (object[])Global.GetObjectValues(seed["allianceDiplomacies"]["friendly"]);
                    for (int i = 0; i < friendLen.length; i++)
                    {
                        if (allianceId == Global.INT32(((friendLen[i] as HashObject)["allianceId"])))
                        {
                            detailInfo.owner = ITileInfoPopUp.DetailInfo.OWNER_FRIENDLY_ALLIANCE;
                            detailInfo.allianceDip = Data.getArString("Alliance.relationFriendly");
                            break;
                        }
                    }
                }
            }
        }
        // This assignment runs on every path, so allianceDip ends up with the value from
        // AllianceVO.
        detailInfo.allianceDip = AllianceVO.getAllianceDiplomacy(cityId, allianceId);
    }

    private int own(int tileCityId)
    {
        // -1 means the city is not the player's. The current city gives OWNER_OWN_CUR; any other
        // city in the seed's "cities", matched on field Global.ap + 0, gives OWNER_OWN_OTHER.
        int isOwn = -1;
        HashObject seed = GameMain.instance().getSeed();
        int curCityId = GameMain.instance().getCurCityId();
        if (tileCityId == curCityId)
        {
            isOwn = ITileInfoPopUp.DetailInfo.OWNER_OWN_CUR;
        }
        else
        {
            UnityScript.Lang.Array citiesLen = (object[])Global.GetObjectValues(seed["cities"]);
            for (int i = 0; i < citiesLen.length; i++)
            {
                if (tileCityId == Global.INT32(((citiesLen[i] as HashObject)[Global.ap + 0])))
                {
                    isOwn = ITileInfoPopUp.DetailInfo.OWNER_OWN_OTHER;
                    break;
                }
            }
        }
        return isOwn;
    }

    protected override bool checkMarch(int type)
    {
        // When checkOverMarch fails, exactly one error is pushed and the method returns false.
        // Which message is shown depends on whether building type 12 has reached level 10 in the
        // current city.
        if(!Attack.instance().checkOverMarch())
        {
            if (Building.instance().getMaxLevelForType(12, GameMain.instance().getCurCityId()) == 10)
            {
                ErrorMgr.instance().PushError("", Data.getArString("ModalAttack.MaxMarchLimit"));
            }
            else
            {
                ErrorMgr.instance().PushError("", Data.getArString("ModalAttack.OverMarch"));
            }
            return false;
        }
        switch(type)
        {
            // These three march types also need building type 7 at level 1 or higher in the
            // current city. Every other type passes once the march check succeeds.
            case (int)Constant.UNIT_MARCH_TYPE.RESCUE:
            case (int)Constant.UNIT_MARCH_TYPE.REMOVEDEF:
            case (int)Constant.UNIT_MARCH_TYPE.CARRY_THRONE:
                if (Building.instance().getMaxLevelForType(7, GameMain.instance().getCurCityId()) < 1) // check general quater level
                {
                    ErrorMgr.instance().PushError("", Data.getArString("March.Need_GeneralsQuarters"));
                    return false;
                }
                break;
        }

        return true;
    }

    private bool couldBeAttack()
    {
        // With no user entry, the tile counts as attackable. Otherwise a "w" value of 2 or 3
        // blocks it; couldBeScout applies the same rule.
        if(tileUserInfo != null)
        {
            int state = Global.INT32(tileUserInfo["w"]);
            return state != 2 && state != 3;
        }
		return true;
    }

    private bool couldBeScout()
    {
        if (tileUserInfo != null)
        {
            int state = Global.INT32(tileUserInfo["w"]);
            return state != 2 && state != 3;
        }
        else
        {
            return true;
        }
    }

    public override bool IsDisplaying()
    {
        return mIsDisplaying;
    }

}
