/*
 * Builds and maintains the city scene on top of SlotBuildController. Awake wires up the city
 * camera, terrain texture and level-loaded coroutine, then init fills slots 0–32, plus six extra
 * slots 33–38 only when the current city order is 3 or 4, passing each slot's saved building data
 * to ProcessSlot. ProcessSlot picks bare ground, locked ground, a construction animation or a
 * finished building, and instantiateBuilding turns a type and level into a prefab with its sprite
 * and prestige icons. Slot 1 is the city wall throughout: it is never left empty, has its own
 * textured model and skips prestige animations. A god-buff particle is created in init and
 * switched on or off by checkEffectActive from the seed's cityBuff data whenever the city comes to
 * the front.
 */
using System;
using UnityEngine;
using fortress;

using Holoville.HOTween;
using Holoville.HOTween.Core;

[Serializable]
public class CityController : SlotBuildController
{
	public GameObject palace;
	public GameObject palaceBuildingAni;
	public GameObject godbuffEffect;
	
	public GameObject walls;
	
	private GameObject wallDisBuilding;
	
	/// <summary>
	/// Destroyed and cleared whenever slot 1 receives a new building through addBuilding.
	/// </summary>
	private GameObject wallBuildingAni;
	
	/// <summary>
	/// The single god-buff particle instance. While it is non-null, instantiateGodBuff returns
	/// early, and it is the object toggled by SetEffectActive and checkEffectActive.
	/// </summary>
	private GameObject godbuffPartical;
	

	
	

	
	/// <summary>
	/// Number of regular city slots; init walks positions pos0 through pos32.
	/// </summary>
	[NonSerialized]
	private static int SLOT_CNT         = 33;
	
	/// <summary>
	/// Extra slots that follow the regular ones (indices 33–38); they are kept only for city order
	/// 3 or 4.
	/// </summary>
	[NonSerialized]
	private static int EXTSLOT_CNT      = 6;   
		
	/// <summary>
	/// Slot id of the god-buff marker; it names the marker through position(99) and keys its spot
	/// in CityPositionDict as "p99".
	/// </summary>
	[NonSerialized]
	public static int GODBUFF_ID        = 99;
	

	
	            override		public 
	void Awake()
	{
		base.Awake();
		
		// The camera is found by name and disabled, and viewRect is captured from it before init
		// builds the slots.
		curCamera		= GameObject.Find("cityCamera").camera;
		curCamera.active= false;
		viewRect		= curCamera.pixelRect;
		this.renderer.material.mainTexture		= TextureConfig.instance().LoadLocalTextureByKey("c1_c_1",TextureType.TERRAIN);
		init();
		// Hands GameMain the city scene level and this controller once all slots exist.
		StartCoroutine(GameMain.instance().onLevelLoaded( GameMain.CITY_SCENCE_LEVEL,this));
		
		curScaleFactor	= GameMain.instance().getCityScaleFactor();
		curCamera.transform.localPosition = GameMain.cityCameraPos ;
		
		initAnimations();
		
		
		
	}

	private void initAnimations()
	{
		var ANI_KEYS     = new String[]{ "t4_2", "t6_2", "t7_2"};
		// Race 1 gets none of the three ambient animations.
		if(Datas.instance().getRaceId() == 1)
		{
			return;
		}

		initAnimations(ANI_KEYS);
	}
	
	
	
	override		public 
	void refreshFire( )
	{
		if(Datas.instance().getAlert() > 0)
		{
		// A raised alert removes the two fire objects f1_1 and f1_2 under the City root.
		GameObject goToRemove = GameObject.Find(string.Format("/{0}/f1_1", Root));
		Destroy(goToRemove);
		goToRemove = GameObject.Find(string.Format("/{0}/f1_2", Root));
		Destroy(goToRemove);
		}
	}

	private
	void initAnimations(string[] keys)
	{
		// Skipped entirely when no device info is available or the device counts as low-end. Each
		// loaded prefab is instantiated under this controller, named by its key and placed at "p"
		// plus the key, e.g. t4_2 goes to "pt4_2".
		Data.DeviceInfo info = Datas.instance().getDeviceInfo();
		if(info == null || info.LowendDevices())
			return;
			
		for(int i=0; i<keys.Length; i++)
		{
			String key = keys[i];
			GameObject prefab = TextureMgr.instance().loadAnimationSpriteIgnoreRace(key , "AnimationSprites/");
			if(prefab != null)
			{
				prefab 		= GameObject.Instantiate(prefab) as GameObject;
				prefab.name = key;
				prefab.transform.parent = this.transform;
				prefab.transform.localPosition = PositionData.CityPositionDict["p" + key ];
			}
		}
	}

	
	
	
	
	override
	public 
	void init()
	{
		Destroy(transAni);
					
		// Removes a leftover _InstanceObject before the slots are rebuilt.
		GameObject insObj = GameObject.Find("_InstanceObject");
		if(insObj) //clear instance 
			GameObject.Destroy(insObj);
		
		LockGroundStartIndex		= Building.CityLockGroundStartIndex;
		
			
		HashObject buildingsData 	= Buildings();
		
		int inBuildingId			= -1;
		// Only the first queued construction for the current city counts; its slot is drawn as a
		// construction animation, and -1 matches no slot.
		BuildingQueueMgr.QueueElement queueEle = BuildingQueueMgr.instance().first(GameMain.instance().getCurCityId());
		if(queueEle != null)
			inBuildingId			= queueEle.slotId; 
		
		cityOrder					= GameMain.instance().getCurCityOrder();
		
		int slotIndex					= 0;
		
		HashObject building				= null;
		
		for( slotIndex =0 ; slotIndex < SLOT_CNT ; slotIndex ++ ){
			building					= buildingsData["pos" + slotIndex];
			ProcessSlot( slotIndex, building, inBuildingId );
		}
			
		//add ext slot
		for( slotIndex = SLOT_CNT ; slotIndex < SLOT_CNT + EXTSLOT_CNT; slotIndex ++ ){
			
			// Extra slots are filled only for city order 3 or 4; otherwise whatever occupies them
			// is destroyed.
			if( ArrayUtils._Global.IsValueInArray( new int[]{ 3,4} , cityOrder ) ){
				building				= buildingsData["pos" + slotIndex];
				
				ProcessSlot( slotIndex, building, inBuildingId );
			}else{
				//destroy ext slot
				destroyOldBuilding( slotIndex);
				
			}
		}
			
			
		// Adds the particle only while none exists, because instantiateGodBuff returns early once
		// it is set.
		instantiateGodBuff();
		
		actScale();
		
	}
	
	override	public 
	void ProcessSlot(int slotId ,  HashObject building ,  int inBuildingId){
		// An empty slot 1 becomes a level-0 wall (type 19) rather than bare ground; any other
		// empty slot gets ground type 999 and, if locked, a lock marker.
		if(building == null){
			
			if(slotId ==1){
				GameObject newBuilding 	=  addBuilding(slotId, 19, 0);
			}else{
				
				addBuilding(slotId, 999, 0);
				
				if( IsGroundLocked(slotId)){
					addGroundLock( slotId );
				}
				
			}
			
		} else {
			// Building data holds the type at offset ap+0 and the level at ap+1. The slot under
			// construction shows an animation for its type instead of the finished model.
			if(inBuildingId == slotId)
				addBuildingAnimation(slotId, fortress.Global.INT32(building[fortress.Global.ap + 0]));
			else
				addBuilding(slotId , 
						fortress.Global.INT32(building[fortress.Global.ap + 0] )  
						, fortress.Global.INT32(building[fortress.Global.ap + 1] )  );
					
			
		}
	}
	
	
	override	public 	void 	addBuildingAnimation(int slotId, int buildingTypeId) 
	{
		// A wall under construction is built with the in-building wall image and gets the normal
		// construction animation as a child named ani, placed at p1_ani.
		if(slotId == 1){
			destroyOldBuilding(slotId);
			GameObject newBuilding =  instantiateWall(0 , true);
			addChildObjWithBuilding(newBuilding, slotId);
			GameObject objAni            = (GameObject)GameObject.Instantiate(normalBuildingAni) as GameObject;
			objAni.transform.parent = newBuilding.transform;
			objAni.name   = "ani";
			objAni.transform.localPosition = PositionData.CityPositionDict["p1_ani"];
		}else{
			base.addBuildingAnimation(slotId,buildingTypeId);
		}
	}
	
	
	public override GameObject addBuilding(int slotId, int buildingTypeId, int buildingLevel)
	{
		if(slotId == 1 && wallBuildingAni != null)
		{	
			Destroy(wallBuildingAni);
			wallBuildingAni = null;
		}
		return base.addBuilding(slotId, buildingTypeId, buildingLevel);
	}
	
	
	public override void addPrestigeAniWithBuilding(int slotId, int buildingTypeId, int buildingLevel){
		// The wall slot never gets a prestige animation.
		if(slotId == 1)
			return;
		
		base.addPrestigeAniWithBuilding(slotId, buildingTypeId, buildingLevel);	
	}
	
	
	override
	public
	  void removeBuilding(int slotId)
  	{
  		// Removing the wall puts a level-0 wall in its place, so slot 1 is never empty.
  		if(slotId == 1)
			addBuilding(1, 19, 0);
		else
			base.removeBuilding(slotId);
		
	}
	
	override	        protected 
	GameObject instantiateBuilding(int buildingTypeId, int level, int slotId)
	{
		
		// Type 999 is bare ground, 19 the wall and 0 the palace with its own prefab; all other
		// types share normalBuilding.
		if(buildingTypeId == 999)
		{
			return instantiateGroundBuilding(buildingTypeId, level, slotId);	
		}
		
		GameObject newBuilding = null;
		
		//城牆比較特別，要控制材質去變化
		if(buildingTypeId == 19)
		{
			newBuilding =  instantiateWall(level);
			return newBuilding;
		}
		
		if(buildingTypeId == 0)			//獨立宮殿
			newBuilding = (GameObject)GameObject.Instantiate(palace) as GameObject;
		else
			newBuilding = (GameObject)GameObject.Instantiate(normalBuilding) as GameObject;


			//從picker取得該ID地次建築圖檔名稱
		
		string imgName	= Building.instance().getBuildingImgName(GameMain.instance().getCurCityOrder(), buildingTypeId, level);
		GameObject buildingSprite = TextureMgr.instance().loadAnimationSprite( imgName , "BuildingSprites/");
		
		// Without a sprite, the container is destroyed and null is returned, so callers never
		// receive a building with no image.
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
		// int.Parse throws if the prestige or level fields do not hold integer text.
		int prestige 			= int.Parse((prestigeData["prestige"].Value).ToString()); //prestige 			<-- prestigeData表中prestige欄位內儲存的值表示資源生產倍率倍數
		int prestigeLv 			= int.Parse((prestigeData["level"].Value).ToString()); //prestigeLv 			<-- prestigeData表中level欄位內儲存的值表示獲取圖片是csv裡面指定的紅星號碼
		
		//prestige Lv Icon
		showLevelObj(newBuilding,prestigeLv, prestige);
		showStarEffect(newBuilding, buildingTypeId);

		return newBuilding;
	}


	private
	GameObject instantiateGodBuff( )
	{
        // Returns null once the particle exists. Otherwise it reuses a marker object found under
        // the City root, or builds one, and attaches a new particle to it.
        if (godbuffPartical) //已經有顯示加成特效
            return null;
		
		GameObject goParent = GameObject.Find(string.Format("/{0}/{1}", Root, position(GODBUFF_ID)));
		if (goParent == null) {
		
			goParent 			= (GameObject)GameObject.Instantiate(normalBuilding) as GameObject;
		
			string imgName	= "c1_22_1_1";
			GameObject buildingSprite = TextureMgr.instance().loadAnimationSprite( imgName , "BuildingSprites/");
		
			if(buildingSprite != null)
			{
				buildingSprite 		= GameObject.Instantiate(buildingSprite) as GameObject;
				buildingSprite.name = GODBUFF_ID+"";
				buildingSprite.transform.parent 			= goParent.transform;
				buildingSprite.transform.localPosition		= new Vector3(0,0,0);
				buildingSprite.transform.localRotation 		= new Quaternion(0,0,0,0);
				buildingSprite.transform.localScale 		= new Vector3(1,1,1);
			}

			// A new marker matches this controller's active state. It relies on normalBuilding
			// having a child named decration, which it removes.
			goParent.SetActiveRecursively(this.gameObject.active);
			GameObject.Destroy(goParent.transform.Find("decration").gameObject);
			goParent.transform.parent 			= this.transform;
			goParent.transform.localPosition 	= PositionData.CityPositionDict["p" + GODBUFF_ID ];
			// Height is derived from depth as y = 16 - z, so a stored position with z = 5 gets y =
			// 11.
			var locY						= 16 - PositionData.CityPositionDict["p" + GODBUFF_ID ].z;
			goParent.transform.localPosition 	= new Vector3(goParent.transform.localPosition.x, locY,goParent.transform.localPosition.z);
			goParent.name 						= position(GODBUFF_ID);	
		}
			
		godbuffPartical 					= (GameObject)GameObject.Instantiate(godbuffEffect) as GameObject;
		godbuffPartical.transform.parent 	= goParent.transform;
		godbuffPartical.transform.localPosition		= new Vector3(0,2,0);
		godbuffPartical.transform.localScale		= new Vector3(1.5f,1,2);
		godbuffPartical.name = "GodBuffEffect";
		// Created inactive; checkEffectActive decides whether it shows.
		godbuffPartical.SetActiveRecursively(false);

		return goParent;
        
    }

	override
	public
	void SetEffectActive(bool bActive)
	{
		if(godbuffPartical == null)
			return;
			
		godbuffPartical.SetActiveRecursively(bActive);
	}

	override public
	void checkEffectActive()
	{
		if(godbuffPartical == null)
			return;

		HashObject seed 			= GameMain.instance().getSeed();
		int cityId					= GameMain.instance().getCurCityId();
		HashObject cityBuff			= seed["cityBuff"];
		if (cityBuff != null) {
			HashObject buffData = cityBuff[string.Empty + cityId];
			if (buffData != null) {
				HashObject boost1 = buffData["boost_1_levelup"];
				HashObject boost2 = buffData["boost_2_levelup"];
				
				// Only a stored boolean true counts. Because && binds tighter than ||, either
				// boost_1_levelup or boost_2_levelup being true lights the effect, and any missing
				// level of data turns it off.
				if (boost1 != null && object.Equals(boost1.Value, true)
				|| boost2 != null && object.Equals(boost2.Value, true)) {
					godbuffPartical.SetActiveRecursively(true);					
					return;
				}
			}
		}	
		
		godbuffPartical.SetActiveRecursively(false);
	}



	
		private
	GameObject instantiateWall(int newLevel)
	{
		return instantiateWall(newLevel, false);
	}
	
	private
	GameObject instantiateWall(int newLevel, bool building)
	{
		// When building is true, the in-building wall image is used and no prestige icons are
		// added. Otherwise icons appear at both pw_l1 and pw_l2 once prestigeLv is above zero.
		bool db = true;
		
		GameObject newBuilding = (GameObject)GameObject.Instantiate(walls) as GameObject;
		GameObject buildingSprite = TextureMgr.instance().loadAnimationSprite("wall", "Wall/");
		GameObject wall			  = GameObject.Instantiate(buildingSprite) as GameObject;
		wall.transform.position   = Vector3.zero;
		wall.transform.localRotation  = Quaternion.Euler(new Vector3(270,180,0));
		wall.transform.localScale 	 = new Vector3(3.13f,3.13f,1);
		// The MeshCollider and the name wall let hitSlot recognise taps on the wall.
		wall.AddComponent("MeshCollider");
		wall.name = "wall";
		wall.transform.parent = newBuilding.transform;
		
		//----- add prestage
		
		//取得該建築等級Prestige
		HashObject prestigeData=GDS_Building.instance().getPrestigeDataFromRealLv(19, newLevel);

		int prestige 			= int.Parse((prestigeData["prestige"].Value).ToString()); //prestige 			<-- prestigeData表中prestige欄位內儲存的值表示資源生產倍率倍數
		int prestigeLv 			= int.Parse((prestigeData["level"].Value).ToString()); //prestigeLv 			<-- prestigeData表中level欄位內儲存的值表示獲取圖片是csv裡面指定的紅星號碼
	
		//從picker取得該ID地次建築圖檔名稱

		string imgName	= Building.instance().getWallImgName(newLevel);
	
		
		//if want to show on building, load the specail image
		
		if(building == db)
			imgName= Building.instance().getWallImgNameInBuilding();
		else if(prestigeLv > 0)
		{
			showLevelObj(newBuilding,prestigeLv, prestige, PositionData.CityPositionDict["pw_l1"]);
			showLevelObj(newBuilding,prestigeLv, prestige, PositionData.CityPositionDict["pw_l2"]);
		}
		
	
		wall.renderer.material.mainTexture = TextureConfig.instance().LoadTextureByPath("Wall/" + imgName, TextureType.BUILDING);				
		return newBuilding;
	
	}
	
	
	

	
	override	public 
	void hitSlot( RaycastHit raycastHit )
	{
		// Any hit whose name starts with wall is handled as slot 1 with a tap sound, bypassing the
		// base handling.
		if (raycastHit.transform.name.StartsWith("wall"))
		{
			GameObject newBuilding = raycastHit.transform.gameObject;
			addHitEffect(newBuilding , 1 );
			SoundMgr.instance().PlayEffect("on_tap");
			return;
		}
		base.hitSlot(raycastHit);
	}
	
	override	protected 
	GameObject instantiateBuildingAnimation(int buildingTypeId)
	{
		if(buildingTypeId == 0)
		{
			GameObject newBuilding = (GameObject)GameObject.Instantiate(normalBuildingAni) as GameObject;
			GameObject buildingSprite = null;

			{
				// The palace construction animation uses a fixed sprite that does not depend on
				// race.
				buildingSprite = TextureMgr.instance().loadAnimationSpriteIgnoreRace("b_ani2_bg" , "AnimationSprites/");
			}
			if(buildingSprite != null)
			{
				buildingSprite 		= GameObject.Instantiate(buildingSprite) as GameObject;
				buildingSprite.name = "building";
				buildingSprite.transform.parent = newBuilding.transform;
			}
			return newBuilding;
		}
		else
			return base.instantiateBuildingAnimation(buildingTypeId);
	}
	
	override
	public
	void toFront()
	{
		base.toFront();
		
		// Resets ambient light to full white, then refreshes lock markers, the god-buff effect and
		// the fire objects for the current data.
		RenderSettings.ambientLight = new Color(1,1,1, 1);
		
		
		if(wallDisBuilding != null)
			wallDisBuilding.active = false;
		
		refreshLockedGrounds();
		checkEffectActive();
		refreshFire();
	}
	
	
	public override void onCastleLevelChanged(int newLevel)
	{
		refreshLockedGrounds();
	}
	
	
	private void refreshLockedGrounds()
	{
		cityOrder			= GameMain.instance().getCurCityOrder();
		// For city order 3 or 4, checks the six positions starting at LockGroundStartIndex and
		// destroys the lock child of each one no longer locked; other orders are left as they are.
		if(cityOrder == 3 || cityOrder == 4)
		{
			for(int i=0; i< 6; i++)
			{
				int lockedGroundPos = LockGroundStartIndex + i;
				if(!IsGroundLocked(lockedGroundPos))
				{
					GameObject lockToDestroy = (GameObject.Find("/City/bpos" + lockedGroundPos + "/lock")) as GameObject;
						Destroy(lockToDestroy);
				}
					
			}
		}
	}
	
	
	 override
	 protected
	 string Root {
				get { 
				return "City";
				}
			}
	
	
	/// <summary>
	/// Empty override, so the base FixedUpdate body does not run for the city.
	/// </summary>
	override
	public
	void FixedUpdate()
	{
	}
	
}
