/*
 * Builds the fields scene on SlotBuildController. Awake finds and disables the field camera, runs
 * init, starts GameMain's level-loaded coroutine and applies the field scale. init clears slots
 * 100–142, then fills a number of field grounds that grows with castle level, plus six extra slots
 * 140–145 only for city order 3 or 4, each through ProcessSlot, and finally swaps in the castle
 * model for the current level. onCastleLevelChanged later updates the castle sprite and appends
 * empty grounds without rebuilding existing ones, using groundCnt as the count already placed.
 */
using System;
using UnityEngine;
using fortress;


[Serializable]
public class FieldsController : SlotBuildController
{
	public GameObject castle;
	/// <summary>
	/// Number of field grounds placed from slot 100 upward; onCastleLevelChanged only ever raises
	/// it.
	/// </summary>
	private int groundCnt;
	
	/// <summary>
	/// Slot id reported for castle taps and the child name of the castle sprite.
	/// </summary>
	[NonSerialized]
	public static int CASTLE_SLOT_ID = 1000;
	
	
	override
	public
	void Awake()
	{
		
		base.Awake();
		curCamera		= GameObject.Find("fieldCamera").camera;
		curCamera.active= false;
		viewRect		= curCamera.pixelRect;
		
		init();
		StartCoroutine(GameMain.instance().onLevelLoaded( GameMain.FIELD_SCENCE_LEVEL,this));
		
		curScaleFactor	= GameMain.instance().getFieldScaleFactor();
		curCamera.transform.localPosition = GameMain.fieldCameraPos;
		
		actScale();
		
	}
	
	override
	public
	void init()
	{
		Destroy(transAni);
		
		GameObject insObj = GameObject.Find("_InstanceObject");
		if(insObj) //clear instance 
			GameObject.Destroy(insObj);
		
		LockGroundStartIndex		= Building.FieldLockGroundStartIndex;
		
		cityOrder					= GameMain.instance().getCurCityOrder();
		//destroy cache building
		for(int i =100 ; i<143; i++ )
			destroyOldBuilding(i);
			
		int curCastleLv = getCastleLevel();

		// Castle level is capped at 10, giving 3 grounds per level plus 10: level 4 gives 22 slots
		// (100–121), and level 12 gives 40 (100–139).
		if(curCastleLv>10) curCastleLv = 10;
		groundCnt		= (curCastleLv * 3) + 10;
			
		HashObject buildingsData 	= Buildings();
		
		int inBuildingId			= -1;
		BuildingQueueMgr.QueueElement queueEle = BuildingQueueMgr.instance().first(GameMain.instance().getCurCityId());
		if(queueEle != null)
			inBuildingId			= queueEle.slotId;
		
		//Sprite
		int slotIndex;
		HashObject building = null;		
		for(slotIndex = 100; slotIndex < 100 + groundCnt; slotIndex++ )
		{
			building				= buildingsData["pos" + slotIndex];
			ProcessSlot( slotIndex, building, inBuildingId );
		}
		
		for(slotIndex = 140; slotIndex < 146 ; slotIndex++ ){
			
			// Extra slots are filled only for city order 3 or 4; otherwise they are destroyed.
			if( ArrayUtils._Global.IsValueInArray( new int[]{3,4} , cityOrder ) ){
				building				= buildingsData["pos" + slotIndex];
				ProcessSlot( slotIndex, building, inBuildingId );
			}else{
				//destroy ext slot
				destroyOldBuilding( slotIndex);
			}
		}
		
		
		//Model
		changeCastleDisplay(getCastleLevel());
		
		this.renderer.material.mainTexture		= TextureConfig.instance().LoadLocalTextureByKey("c1_f_1",TextureType.TERRAIN);
	}
	
	
	override
	public
	void ProcessSlot(int slotId ,  HashObject building ,  int inBuildingId)
	{
		// Every empty field slot is plain ground 999, with a lock marker when locked.
		if(building == null) 
		{
			addBuilding(slotId, 999, 0);
			
			if( IsGroundLocked(slotId)){
				addGroundLock( slotId );
			}
			
		} else {
			if(inBuildingId == slotId)
				addBuildingAnimation(slotId, fortress.Global.INT32(building[fortress.Global.ap + 0]));
			else
				addBuilding(slotId, 
						fortress.Global.INT32(building[fortress.Global.ap + 0] )  
						, fortress.Global.INT32(building[fortress.Global.ap + 1] ) );
			
		}
	}
	
	override
	protected
	bool isTheGroundLocked(int slotId)
	{
		int curCastleLv = getCastleLevel();
		bool lock100    = curCastleLv< 10 ? false :false;

		return lock100;
	}
	
	
	
	override	protected 
	string Root {
		get { 
			return "Field";
		}
	}
	
	
	override	protected 
	GameObject instantiateBuilding(int buildingTypeId, int level, int slotId)
	{
		
		if(buildingTypeId == 999)
		{
			return instantiateGroundBuilding(buildingTypeId, level, slotId);
			
		}
		
		GameObject newBuilding = null;
		GameObject buildingSprite = null;
		
		newBuilding = (GameObject)GameObject.Instantiate(normalBuilding) as GameObject;
		
		
			//從picker取得該ID地次建築圖檔名稱
		
		string imgName	= Building.instance().getBuildingImgName(GameMain.instance().getCurCityOrder(), buildingTypeId, level);
		buildingSprite = TextureMgr.instance().loadAnimationSprite( imgName , "BuildingSprites/");
		
		if(buildingSprite != null)
		{
			buildingSprite 		= GameObject.Instantiate(buildingSprite) as GameObject;
			buildingSprite.name = "building";
			buildingSprite.transform.parent 			= newBuilding.transform;
			buildingSprite.transform.localPosition		= new Vector3(0,0,0);
			buildingSprite.transform.localRotation 		= new Quaternion(0,0,0,0);
			buildingSprite.transform.localScale 		= new Vector3(1,1,1);
			
		}
		else
		{
			Destroy(newBuilding);
			newBuilding = null;
			Debug.Log("this building has no sprite, buildingType : " + buildingTypeId + " level : " + level);
			return newBuilding;
		}

		HashObject prestigeData=Building.instance().getPrestigeDataFromRealLv(buildingTypeId, level);
		int prestige 			= int.Parse((prestigeData["prestige"].Value).ToString()); //prestige 			<-- prestigeData表中prestige欄位內儲存的值表示資源生產倍率倍數
		int prestigeLv 			= int.Parse((prestigeData["level"].Value).ToString()); //prestigeLv 			<-- prestigeData表中level欄位內儲存的值表示獲取圖片是csv裡面指定的紅星號碼
		
		//prestige Lv Icon
		showLevelObj(newBuilding,prestigeLv, prestige);
		return newBuilding;
	
		
		
	}
	
	override public 
	void hitSlot( RaycastHit raycastHit )
	{
		// A tap on the castle is reported as slot 1000 with a hit effect and skips the base
		// handling.
		if (raycastHit.transform.name == "CastleBuilding")
		{
			hitSlotId		= 1000;
			addHitEffect( raycastHit.transform.gameObject, hitSlotId);
			return;
		}
		base.hitSlot(raycastHit);
	}
	
	private
	void changeCastleDisplay(int level)
	{
		string imgName 	= Building.instance().getCastleImgNameForField(GameMain.instance().getCurCityOrder(), level)  ;
		GameObject castleSprite 	= TextureMgr.instance().loadAnimationSprite( imgName , "BuildingSprites/");
		// Nothing changes when the sprite for this level is missing.
		if(castleSprite != null)
		{
			GameObject toDestory = castle.transform.Find(CASTLE_SLOT_ID + "").gameObject;
			// Detached before Destroy, which Unity defers to the end of the frame, so the old
			// child no longer sits under castle alongside the new one named 1000.
			toDestory.transform.parent = null;
			Destroy(toDestory);
			
			castleSprite = GameObject.Instantiate(castleSprite) as GameObject;
			
			castleSprite.name = CASTLE_SLOT_ID + "";
			
			castleSprite.transform.parent 			= castle.transform;
			castleSprite.transform.localPosition		= new Vector3(0,0,0);
			castleSprite.transform.localRotation 		= new Quaternion(0,0,0,0);
			castleSprite.transform.localScale 		= new Vector3(1,1,1);
			


			castle.transform.localPosition          = PositionData.CityPositionDict["p1000"] ;
			// Same y = 16 - z derivation as the city's god-buff marker.
			var locY						= 16 - PositionData.CityPositionDict["p1000"].z;
			castle.transform.localPosition 	= new Vector3(castle.transform.localPosition.x, locY, castle.transform.localPosition.z);
			
		}
	}
	
	
	override	public 
	void onCastleLevelChanged(int newLevel)
	{
		changeCastleDisplay(newLevel);
		if(newLevel > 10 )
			newLevel = 10;
		
		// Uses the same cap and formula as init. Going from level 4 to 5 raises 22 to 25 and adds
		// empty grounds 122, 123 and 124; a lower count leaves existing grounds in place.
		int newCount				= (newLevel * 3) + 10;
		
		if(newCount > groundCnt)
		{
			for( int i = groundCnt ; i < newCount ; i++ )
				addBuilding(100+i, 999, 0);
		
			groundCnt				= newCount;
		}
		
		refreshLockedGrounds();
	}
	
	
	override
	public
	void toFront()
	{
		base.toFront();
		// Resets ambient light to full white before refreshing lock markers.
		RenderSettings.ambientLight = new Color(1,1,1, 1);
		refreshLockedGrounds();
	}
	
	private void refreshLockedGrounds()
	{
		// Same lock refresh as the city, but under the Field root.
		cityOrder			= GameMain.instance().getCurCityOrder();
		if(cityOrder == 3 || cityOrder == 4)
		{
			for(int i=0; i< 6; i++)
			{
				int lockedGroundPos = LockGroundStartIndex + i;
				if(!IsGroundLocked(lockedGroundPos))
				{
					GameObject lockToDestroy = (GameObject.Find("/Field/bpos" + lockedGroundPos + "/lock")) as GameObject;
						Destroy(lockToDestroy);
				}
					
			}
		}
	}
	
}
