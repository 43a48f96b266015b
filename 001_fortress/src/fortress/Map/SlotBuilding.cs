/*
 * Builds and manages the visuals of one map building slot. After Init supplies the slot data, race
 * and prefab provider, it instantiates the building, a construction animation and several overlays
 * as children of its own transform. Both reset methods first call ClearAllChildren, which keeps
 * children named "decration", the build lock, the time counter and the event effect, so those
 * overlays survive a rebuild. Each overlay toggle works the same way: showing instantiates the
 * prefab once, stores it in a field and activates it, and hiding destroys it and nulls the field.
 * Init must run before any other call, because almost every method reads the provider or slotInfo.
 */
using UnityEngine;
using System;
using fortress;
using fortress.Map;

namespace fortress.Map
{
	public class SlotBuilding : MonoBehaviour, ISlotBuilding
	{
		/// <summary>
		/// These names are given to overlay children when they are created, and ClearAllChildren
		/// matches the same names to skip those children.
		/// </summary>
		const string buildLockName 			= "buildLock";
		const string timeCounterName 		= "timeCounter";
		const string kingdomGateEffName 	= "kingdomGateEvtOn";
		
		/// <summary>
		/// Holds only what Init stores; slotId reads through it, so reading slotId before Init
		/// dereferences null.
		/// </summary>
		LTBuildingSlot slotInfo;
		int race;
		IBuildingPrefabProvider buildingPrefabProvider;
		
		/// <summary>
		/// This is the LTMap component of the current building instance, cached in
		/// UpdateBuildingObject; ClearAllChildren destroys its renderData.
		/// </summary>
		LTMap buildingSpritePile;
		
		GameObject starEffect;
		GameObject lockObject;
		GameObject buildLockObj;
		GameObject timeCounterGo;
		GameObject kingdomGateEvtEffect;
		
		public int slotId
		{
			get{return slotInfo.slotId;}
		}
		
		/// <summary>
		/// Set by UpdateBuildingObject and reset to null by ClearAllChildren; it stays null when no
		/// prefab was found.
		/// </summary>
		public GameObject building
		{
			get;
			private set;
		}
		
		
		/// <summary>
		/// Only stores references; no child objects are created until a Reset, Add or Show method
		/// is called.
		/// </summary>
		public void Init(LTBuildingSlot slotInfo, int race, IBuildingPrefabProvider prefabProvider)
		{
			this.slotInfo = slotInfo;
			this.race = race;
			this.buildingPrefabProvider = prefabProvider;
		}
		
		/// <summary>
		/// The type id goes through GetBuildingPrefab, so ResetWithBuilding(999, level) loads the
		/// ground slot prefab instead of a building.
		/// </summary>
		public void ResetWithBuilding(int buildingTypeId, int level)
		{
			ClearAllChildren();
			
			CreateBuildingImage(buildingTypeId, level);
		}
		
		public void ResetWithAnimation(int buildingType)
		{
			ClearAllChildren();
			
			AddBuildingAnimation(buildingType);
		}
		
		/// <summary>
		/// Unlike ResetWithAnimation, this does not clear first, so the animation and construction
		/// building are added beside the existing children.
		/// </summary>
		public void AddBuildingAnimation(int buildingType)
		{
			CreateBuildingAnimation(buildingType);
		}
		
		/// <summary>
		/// No field keeps the badge, so every call adds another instance; the next ClearAllChildren
		/// removes them all.
		/// </summary>
		public void AddLevelObj(int lvl, int prestige, int race)
		{
			GameObject buildingLevel = buildingPrefabProvider.LoadBuildingLevel();
			
			GameObject goLevel = (GameObject)GameObject.Instantiate(buildingLevel);
			goLevel.transform.parent = transform;
			goLevel.transform.localPosition = new Vector3(0, 0, -10);
			
			(goLevel.GetComponent("BuildingLevel") as BuildingLevel).SetLevel(lvl, prestige, race);
		}
			
		/// <summary>
		/// An existing star instance is reused, but it is re-parented, moved and renamed on every
		/// call.
		/// </summary>
		public GameObject AddStarEffect()
		{
			if (starEffect == null)
			{
				starEffect = (GameObject)GameObject.Instantiate(buildingPrefabProvider.LoadStarEffect());
			}
			
			starEffect.transform.parent = transform;
			starEffect.transform.localPosition = new Vector3(0, 0.2f, -1);
			
			starEffect.name = "StarEffect";
			
			return starEffect;	
		}
		
		public void RemoveStarEffect()
		{
			if (starEffect != null)
			{
				GameObject.Destroy(starEffect.gameObject);
				starEffect = null;
			}
		}
		
		/// <summary>
		/// Hiding destroys the lock instead of deactivating it, so the next show loads the prefab
		/// again from the provider.
		/// </summary>
		public void ShowLock(bool show)
		{
			if (show)
			{
				if (lockObject == null)
				{
					GameObject lockPrefab = buildingPrefabProvider.LoadLock();
					
					if (lockPrefab != null)
					{
						lockObject = (GameObject)GameObject.Instantiate(lockPrefab, Vector3.zero, Quaternion.identity);
						lockObject.name = "lock";
						
						lockObject.transform.parent = transform;
						lockObject.transform.localPosition = Vector3.zero;
					}
				}
				
				lockObject.SetActive(true);
			}
			else
			{
				if (lockObject != null)
				{
					GameObject.Destroy(lockObject);
					lockObject = null;
				}
			}
		}
			
		public void ShowBuildingLock(bool show, int buildingType)
		{
			if (show)
			{
				if(buildLockObj == null)
				{
					GameObject lockPrefab = buildingPrefabProvider.LoadLock();
					
					if(lockPrefab != null)
					{
						buildLockObj = (GameObject)GameObject.Instantiate(lockPrefab, Vector3.zero, Quaternion.identity);
						buildLockObj.name = buildLockName;
						buildLockObj.transform.parent = transform;
						
						// Only type 26 gets an offset, and that offset depends on the current city
						// order and the race id; every other type sits at the slot origin.
						switch (buildingType)
						{
						case 26:
							{
								int citySlotId = GameMainCS.GameMainInstance.CurCityOrder;
								int bldid;
								
								if (citySlotId == 99) {
									buildLockObj.transform.localPosition = new Vector3(0.05f, 0.2f, 0);
								}
								else{
									bldid = Datas.instance().getRaceId();
								
									if(bldid == 1) buildLockObj.transform.localPosition = new Vector3(0.05f, 0.24f, 0);
									else buildLockObj.transform.localPosition = new Vector3(0, 0.2f, 0);
								}
							}
							break;
							
						default:
							buildLockObj.transform.localPosition = Vector3.zero;
							break;
						}
					}
				}
				
				buildLockObj.SetActive(true);
			}
			else
			{
				if(buildLockObj != null)
				{
					GameObject.Destroy(buildLockObj);
					buildLockObj = null;
				}
			}
		}
		
		public void ShowTimeCounter(bool show, long endTime)
		{
			if(show)
			{
				if(timeCounterGo == null)
				{
					GameObject timeCounterPrefab = buildingPrefabProvider.LoadTimeCounter();
					
					if(timeCounterPrefab != null)
					{
						timeCounterGo = (GameObject)GameObject.Instantiate(timeCounterPrefab, Vector3.zero, Quaternion.identity);
						timeCounterGo.name = timeCounterName;
						timeCounterGo.transform.parent = transform;
						timeCounterGo.transform.localPosition = new Vector3(0f, -0.14f, 0f);
						
						// The countdown target is read from the KingdomGateLogic singleton once,
						// when the counter is created; later show calls only reactivate it.
						timeCounterGo.GetComponent<TimeCounter>().SetEndTime(SingletonMonoBehaviour<KingdomGateLogic>.Instance.EventStartTime);
					}
				}
				
				timeCounterGo.SetActive(true);
			}
			else
			{
				if(timeCounterGo != null)
				{
					GameObject.Destroy(timeCounterGo);
					timeCounterGo = null;
					
				}
			}
		}
		
		public void PlayKingdomGateEvtEffect(bool show)
		{
			if(show)
			{
				if(kingdomGateEvtEffect == null)
				{
					GameObject effPrefab = buildingPrefabProvider.LoadKingdomGateEvtEffect();
					
					if(effPrefab != null)
					{
						kingdomGateEvtEffect = (GameObject)GameObject.Instantiate(effPrefab, Vector3.zero, Quaternion.identity);
						kingdomGateEvtEffect.name = kingdomGateEffName;
						kingdomGateEvtEffect.transform.parent = transform;
						
						// Uses the same city order and race checks as the type 26 lock, with
						// different offsets.
						int citySlotId = GameMainCS.GameMainInstance.CurCityOrder;
						
						if(citySlotId == 99) {
							kingdomGateEvtEffect.transform.localPosition = new Vector3(0.065f, 0.08f, 0f);
						}
						else{
							int bldid = Datas.instance().getRaceId();
							
							if(bldid == 1) kingdomGateEvtEffect.transform.localPosition = new Vector3(0.045f, 0.12f, 0f);
							else kingdomGateEvtEffect.transform.localPosition = new Vector3(0.015f, 0.15f, 0f);
						}
					}
				}
				
				kingdomGateEvtEffect.SetActive(true);
			}
			else
			{
				if(kingdomGateEvtEffect != null)
				{
					GameObject.Destroy(kingdomGateEvtEffect);
					kingdomGateEvtEffect = null;
				}
			}
	}
		
		/// <summary>
		/// The sound plays only when a prestige prefab existed and was instantiated.
		/// </summary>
		public void PlayPrestigeEffect(int race)
		{
			if (InstantiatePrestigeEffect(this.transform, race) != null)
			SoundMgr.instance().PlayEffect("SelsaRen_elevate", false);

		}			
		
		/// <summary>
		/// The copy is placed at trans's world position, moved one unit lower on z, matched to this
		/// object's active state and then parented, so it keeps that world placement.
		/// </summary>
		protected virtual GameObject InstantiatePrestigeEffect(Transform trans, int race)
		{
			GameObject gPEf = buildingPrefabProvider.LoadNormalBuildingPrestigeTransAni(race);
			
			if (gPEf != null)
			{
				GameObject newGo = (GameObject)GameObject.Instantiate(gPEf, trans.position, gPEf.transform.localRotation);
				
				newGo.SetActiveRecursively(gameObject.active);
				newGo.transform.position = new Vector3(newGo.transform.position.x, newGo.transform.position.y, newGo.transform.position.z - 1);
				newGo.transform.parent = trans;
				
				return newGo;
			}
			
			return null;
		}
	
		public GameObject GetGameObject()
		{
			return this.gameObject;
		}
		
		public LTMap GetSpritePile()
		{
			return buildingSpritePile;
		}
		
		#region handle child object
		/// <summary>
		/// Clears the references to the building, star and lock. The loop also destroys the star
		/// and lock children, because their names are not on the skip list, while buildLockObj,
		/// timeCounterGo and kingdomGateEvtEffect keep valid references.
		/// </summary>
		protected void ClearAllChildren()
		{
			if (buildingSpritePile != null)
			{
				GameObject.Destroy(buildingSpritePile.renderData);
				buildingSpritePile = null;
			}
			
			building = null;
			starEffect = null;
			lockObject = null;
			
			// Walks the children from last to first by index and skips the four protected names.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Transform childTrans = transform.GetChild(i);
				
				if (childTrans.name == "decration" || childTrans.name == buildLockName || childTrans.name == kingdomGateEffName || childTrans.name == timeCounterName)
					continue;
				
				UnityEngine.GameObject.Destroy(childTrans.gameObject);
			}
		}
		
		/// <summary>
		/// A missing prefab only logs a warning; building and the sprite pile stay null.
		/// </summary>
		protected void CreateBuildingImage(int buildingTypeId, int level)
		{
			GameObject prefab = GetBuildingPrefab(buildingTypeId, level);
			
			if (prefab != null)
			{
				UpdateBuildingObject(prefab);
			}
			else
			{
				Debug.LogWarning("this building has no sprite, buildingType : " + buildingTypeId +" level : " + level);
			}
		}
		
		/// <summary>
		/// Virtual so subclasses can replace it. The animation gets a fixed scale, offset and -90
		/// degree x rotation, and the race-specific under-construction building then becomes the
		/// current building through UpdateBuildingObject.
		/// </summary>
		protected virtual void CreateBuildingAnimation(int buildingTypeId)
		{
			GameObject aniPrefab = buildingPrefabProvider.LoadNormalBuildingAni();
			
			GameObject newGo = (GameObject)GameObject.Instantiate(aniPrefab, Vector3.zero, Quaternion.identity);
			
			newGo.transform.parent = this.transform;
			newGo.transform.localScale = new Vector3(-50f, 1,-50f);
			newGo.transform.localPosition = new Vector3(0, 0.5f, -1);
			newGo.transform.eulerAngles = new Vector3(-90, 0, 0);
			
			GameObject buildingSupport = buildingPrefabProvider.LoadBuildingUnderConstruction(buildingTypeId, race);
			
			UpdateBuildingObject(buildingSupport);
		}
		
		/// <summary>
		/// Type 999 is looked up by slotId and race instead of by level.
		/// </summary>
		protected GameObject GetBuildingPrefab(int buildingTypeId, int level)
		{
			if (buildingTypeId == 999)
				return buildingPrefabProvider.LoadGroundSlot(slotId, race);
			
			return buildingPrefabProvider.LoadBuilding(buildingTypeId, level);
		}
		
		protected void UpdateRenderData()
		{
			LTMap spritePile = GetSpritePile();
			
			if (spritePile != null)
			{
				spritePile.UpdateRenderDataPosition();;	
			}
		}

		/// <summary>
		/// Names the instance after slotId and caches its LTMap component. Render data is updated
		/// only after parenting and positioning, so it uses the final placement.
		/// </summary>
		void UpdateBuildingObject(UnityEngine.GameObject prefab)
		{
			this.building = UnityEngine.GameObject.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			this.building.name = Convert.ToString(slotId);
			this.building.transform.parent = this.transform;
			this.building.transform.localPosition = UnityEngine.Vector3.zero;
			
			
			buildingSpritePile = this.building.GetComponent<LTMap>();
			
			UpdateRenderData();
		}
		
		#endregion	
	}
}
