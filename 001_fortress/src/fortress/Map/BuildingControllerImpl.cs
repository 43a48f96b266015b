/*
 * Drives a scrollable city map in Unity. Awake finds the prefab and logic providers on this
 * GameObject, takes the scene camera by name, instantiates the map and hands it to the slot
 * manager. ToFront wakes the camera and map, centres on the city slot and initialises slots;
 * ToBack reverses this and destroys slot buildings. Each frame, leftover drag speed decays and
 * camera moves are clamped between the leftTop and rightBottom markers. When the camera is active
 * and no tween is running, field or city view state is reported to the logic facade, and building
 * edits notify registered listeners.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using fortress;

namespace fortress.Map
{
	public class BuildingControllerImpl : LevelController, IBuildingController
	{
		public IBuildingPrefabProvider buildingPrefabProvider { get; private set; }

		[SerializeField]
		protected ColliderTrigger cityColliderTrigger;
		
		/// <summary>
		/// Read only by GetMinMinScaleFactor; the defaults of the four zoom fields run 3 &lt; 4
		/// &lt; 6 &lt; 7.
		/// </summary>
		[SerializeField]
		private float zoomInTransientBound = 3f;
		
		[SerializeField]
		private float zoomInBound = 4f;
		
		[SerializeField]
		private float zoomOutBound = 6f;
		
		[SerializeField]
		private float zoomOutTransientBound = 7f;
		
		/// <summary>
		/// World-space corner markers of the map; both edge methods read their positions, and
		/// edgeCheck briefly translates these transforms themselves.
		/// </summary>
		public GameObject leftTop;
		public GameObject rightBottom;
		
		protected LTMap mapInstance;
		protected LTMapBuildingInfo buildingInfo;
		/// <summary>
		/// Per-frame decrement set at drag end; Update subtracts it from moveSpeed while the
		/// speed's magnitude is larger.
		/// </summary>
		protected Vector3 moveAcceleration;
		
		protected Vector3 moveSpeed;
		
		/// <summary>
		/// Viewport captured in Awake and restored when SetFullScreen(false) is called.
		/// </summary>
		protected Rect cameraRect;
		/// <summary>
		/// Non-null while a slot tween runs; blocks MoveCameraToSlot and UpdateViewState until
		/// OnComplete or ToFront clears it.
		/// </summary>
		protected Tweener cameraMovingTweener;
		
		protected float cameraSize;
		
		protected GameObject mapPrefab;
		private HitSlotMan hitSlotMan;
		protected BuildingSlotManager buildingSlotManager;
		protected IBuildingLogicFacade buildingLogic;

		/// <summary>
		/// Fetched from the logic facade on every access, not cached.
		/// </summary>
		protected HashObject buildingConfig { get { return buildingLogic.GetBuildingConfig(); } }

		private event Action<GameObject> onBuildingModified;
		private event Action<GameObject> onBuildingSlotInitialized;

		public override Rect viewRect
		{
			get
			{
				return curCamera.pixelRect;
			}
		}

		public override void Awake ()
		{
			base.Awake ();

			// Both providers must sit on this same GameObject, and LoadPrefabs needs both, so they
			// are fetched first.
			buildingPrefabProvider = NGUIUtility.GetInterfaceComponent<IBuildingPrefabProvider> (gameObject);
			buildingLogic = NGUIUtility.GetInterfaceComponent<IBuildingLogicFacade> (gameObject);
			LoadPrefabs ();

			// The camera is found by name and kept inactive until ToFront; its rect and size are
			// saved now for SetFullScreen to restore.
			curCamera = GameObject.Find ("LakeTownCamera").camera;
			curCamera.active = false;
			cameraRect = curCamera.rect;
			cameraSize = curCamera.orthographicSize;

			hitSlotMan = new HitSlotMan (Root);
			hitSlotMan.OnHitSlot += OnHitSlot;

			// LoadMap needs mapPrefab from LoadPrefabs and must run before the slot manager's Init
			// receives mapInstance.
			LoadMap ();

			buildingSlotManager = GetComponent<BuildingSlotManager> ();
			buildingSlotManager.Init (mapInstance);

			OnLevelLoaded (GetCurrentViewLevel ());
		}

		protected virtual int GetCurrentViewLevel()
		{
			return GameMainCS.CITY_SCENCE_LEVEL;
		}

		public virtual void InitBuildingSlots()
		{
			buildingSlotManager.InitAllSlots ();
			
			if (onBuildingSlotInitialized != null)
			{
				onBuildingSlotInitialized (gameObject);
			}
		}

		protected virtual void LoadPrefabs()
		{
			mapPrefab = buildingPrefabProvider.LoadCity (buildingLogic.GetRace ());
		}

		protected virtual void LoadMap ()
		{
			GameObject mapClone = (GameObject) Instantiate (mapPrefab);
			// The prefab reference is dropped once cloned; map and render data stay inactive until
			// ToFront.
			mapPrefab = null;

			mapInstance = mapClone.GetComponent<LTMap> ();
			mapInstance.renderData.active = false;
			mapInstance.active = false;

			buildingInfo = mapInstance.data.buildingInfo;
		}

		public override void Update ()
		{
			base.Update ();

			hitSlotMan.Update ();

			// Inertia trace: speed 10 with acceleration 1 moves by 9, 8, … 1, then stops once the
			// speed equals 1 and no longer exceeds it.
			if (moveSpeed.magnitude > moveAcceleration.magnitude)
			{
				moveSpeed -= moveAcceleration;
				move (moveSpeed);
			}

			UpdateViewState ();
		}

		protected virtual void UpdateViewState ()
		{
			// Skipped while hidden or mid-tween, so a camera in flight cannot flip the view state.
			if (curCamera.active && cameraMovingTweener == null)
			{
				if (IsCameraInField ())
				{
					buildingLogic.SetViewState (ViewState.FIELD_STATE);
				}
				else
				{
					buildingLogic.SetViewState (ViewState.CITY_STATE);
				}
			}
		}

		public virtual void ReleaseAll()
		{
			// Unsubscribes first, then destroys buildings, camera, map render data and map, and
			// finally this object.
			hitSlotMan.OnHitSlot -= OnHitSlot;

			DestroyAllBuildings ();
			Destroy (curCamera.gameObject);
			if(mapInstance != null)
			{
				mapInstance.DestroyRenderData();
				Destroy (mapInstance.gameObject);
			}
			Destroy (gameObject);
		}

		public override void ToFront ()
		{
			gameObject.SetActiveRecursively (true);
			curCamera.active = true;
			mapInstance.active = true;
			mapInstance.renderData.active = true;

			// A running tween is killed so the direct move to the city centre is not overwritten
			// and later MoveCameraToSlot calls are not blocked.
			if (cameraMovingTweener != null)
			{
				cameraMovingTweener.Kill();
				cameraMovingTweener = null;
			}

			MoveToCityCenter ();

			InitBuildingSlots ();
		}

		public virtual void Hide()
		{
			if (curCamera != null)
			{
				// Only pushes the camera to x = 10000, keeping y and z; the camera stays active.
				curCamera.transform.position = new Vector3(10000f, curCamera.transform.position.y, curCamera.transform.position.z);
			}
		}

		public override void ToBack ()
		{
			curCamera.active = false;
			mapInstance.active = false;
			mapInstance.renderData.active = false;

			// Buildings are destroyed before the object is deactivated and the slot manager
			// cleared.
			DestroyAllBuildings ();

			gameObject.SetActiveRecursively (false);

			buildingSlotManager.Clear ();
		}

		protected virtual void DestroyAllBuildings()
		{
			//remove all buildings found in scene at slots
			foreach (Transform child in transform)
			{
				// Only direct children named with the "bpos" prefix; a nested map's render data
				// object is destroyed explicitly as well as the child.
				if (Util.StartWith (child.name, "bpos"))
				{
					LTMap buildingMap = child.GetComponentInChildren<LTMap>();
					if (buildingMap != null)
					{
						Destroy (buildingMap.renderData.gameObject);
					}
					Destroy (child.gameObject);
				}
			}
		}

		protected override void HitSlot (RaycastHit raycastHit)
		{
			// Raycast and id hits both go through hitSlotMan, whose OnHitSlot event leads back to
			// OnHitSlot and the logic facade.
			hitSlotMan.HitSlot (raycastHit);
		}
		
		public virtual void HitSlot(int slotId)
		{
			hitSlotMan.HitSlot (slotId);
		}

		public virtual void OnHitSlot(int slotId)
		{
			buildingLogic.OnHitSlot (slotId);
		}

		public virtual void SetFullScreen (bool fullScreen)
		{
			if (fullScreen)
			{
				// Size is re-read from the camera, then scaled: 5 becomes 6.665, and the viewport
				// covers the whole screen.
				cameraSize = curCamera.orthographicSize;
				curCamera.orthographicSize = cameraSize * 1.333f;
				curCamera.rect = new Rect (0, 0, 1, 1);
			}
			else
			{
				curCamera.rect = cameraRect;
				curCamera.orthographicSize = cameraSize;
			}
		}
		
		protected virtual void MoveToCityCenter()
		{
			// The camera is placed directly at z = -10, without MakeCameraWorldPosWithinEdge,
			// unlike MoveCameraToSlot.
			var slotInfo = buildingInfo.GetSlotInfo (Constant.LevelCenterSlot.CITY_CENTER_SLOT_ID.GetHashCode ());
			if (slotInfo != null)
			{
				Vector3 pos = mapInstance.PixelToMetre (slotInfo.slotPos).ToVector3 (-10);
				curCamera.transform.position = pos;
			}
		}
		
		public virtual void MoveToFieldCenter(bool interpolate)
		{
			MoveCameraToSlot (Constant.LevelCenterSlot.FIELD_CENTER_SLOT_ID.GetHashCode (), interpolate);
		}

		public virtual void MoveCameraToSlot(int slot, bool interpolate, Action completeCallback = null)
		{
			if (cameraMovingTweener != null)
			{
				// While another tween runs the request is dropped and completeCallback is never
				// called.
				return;
			}
			var slotInfo = buildingInfo.GetSlotInfo (slot);
			if (slotInfo != null)
			{
				Vector3 pos = mapInstance.PixelToMetre (slotInfo.slotPos).ToVector3 (-10);
				// The target is clamped so the view stays inside the map markers.
				pos = MakeCameraWorldPosWithinEdge(pos);
				if (interpolate)
				{
					TweenParms tp = new TweenParms();
					tp.Prop ("position", pos);
					tp.Ease (EaseType.EaseOutQuart);
					// Clearing the tweener first unblocks new moves and view state updates; the
					// immediate path below does not call completeCallback.
					tp.OnComplete (() => {
						cameraMovingTweener = null;
						if (completeCallback != null)
						{
							completeCallback();
						}
					});
					cameraMovingTweener = HOTween.To (curCamera.transform, 1f, tp);
				}
				else
				{
					curCamera.transform.position = pos;
				}
			}
		}

		protected virtual bool IsCameraInField()
		{
			// With no trigger this returns false, so the state is always CITY_STATE.
			return cityColliderTrigger != null ? !cityColliderTrigger.collided : false;
		}
		
		protected virtual string Root
		{
			get
			{
				return transform.root.name;
			}
		}
		
		public void RegisterOnBuildingModified (Action<GameObject> act)
		{
			onBuildingModified += act;
		}
		
		public void UnregisterOnBuildingModified (Action<GameObject> act)
		{
			onBuildingModified -= act;
		}
		
		public void RegisterOnAllSlotsInitialized (Action<GameObject> act)
		{
			onBuildingSlotInitialized += act;
		}
		
		public void UnregisterOnAllSlotsInitialized (Action<GameObject> act)
		{
			onBuildingSlotInitialized -= act;
		}
		
		public virtual void SetBuildingAnimation (int slotId, int buildingTypeId)
		{
			GameObject go = buildingSlotManager.SetBuildingAnimation (slotId, buildingTypeId);
			// Listeners hear only when the slot manager returns an object.
			if (go != null && onBuildingModified != null)
			{
				onBuildingModified (go);
			}
		}
		
		public virtual GameObject   SetBuilding (int slotId, int buildingTypeId, int buildingLevel)
		{
			GameObject go = buildingSlotManager.SetBuilding (slotId, buildingTypeId, buildingLevel);
			if (go != null && onBuildingModified != null)
			{
				onBuildingModified (go);
			}
			return go;
		}
		
		public virtual void RemoveBuilding (int slotId)
		{
			buildingSlotManager.RemoveBuilding (slotId);
		}
		
		public virtual void SetStarEffect (int slotId, bool bActive)
		{
			buildingSlotManager.SetStarEffect (slotId, bActive);
		}
		
		public virtual void RefreshBuildingState (int buildingType)
		{
			buildingSlotManager.RefreshBuildingState (buildingType);
		}
		
		public virtual void PlayPrestigeEffect (int slotId)
		{
			buildingSlotManager.PlayPrestigeEffect (slotId);
		}

		public virtual void OnBuildingLevelChanged(int buildingTypeId, int newLevel)
		{
			buildingSlotManager.OnBuildingLevelChanged (buildingTypeId, newLevel);
		}
			
		public LTMap GetMapInstance ()
		{
			return mapInstance;
		}

		public virtual void ShowDecration(BuildingDecorationInfo decInfor, GameObject obj)
		{
			buildingSlotManager.ShowDecration(decInfor, obj);
		}
		
		public virtual void HideDecration(BuildingDecorationInfo decInfor, GameObject obj)
		{
			buildingSlotManager.HideDecration(decInfor, obj);
		}
		
		protected override void onTouchBegin (Touch touch)
		{
			// A new touch stops any inertia.
			moveSpeed = Vector3.zero;
			moveAcceleration = Vector3.zero;
		}
		
		protected override void onMoveEnd (Touch touch)
		{
			moveSpeed = getInputMoveWorldDis ();
			// Deceleration is the release speed scaled by smoothTime, so the glide lasts a similar
			// number of frames whatever the speed.
			moveAcceleration = moveSpeed * smoothTime;
		}

		protected override void move (Vector3 touchTrans)
		{
			// The camera moves opposite to the clamped delta, so content follows the finger.
			Vector2 delta = edgeCheck(touchTrans);
			if (delta.magnitude > 0)
				curCamera.transform.Translate(- delta);
		}

		protected Vector3 MakeCameraWorldPosWithinEdge(Vector3 position)
		{
			if (curCamera == null)
			{
				return position;
			}

			// Visible world size: world point of the viewport's far corner minus that of the
			// screen origin.
			Vector3 cameraWorldSize = curCamera.ScreenToWorldPoint (new Vector3 (curCamera.pixelWidth, curCamera.pixelHeight, 0)) - curCamera.ScreenToWorldPoint (Vector3.zero);

			Vector3 leftTopPos = leftTop.transform.position;
			Vector3 rightBottomPos = rightBottom.transform.position;

			float x = position.x;

			// Example: leftTop.x 0, view width 10, x 2 gives offset -3, so x becomes 5; the right
			// check then applies, and wins if the map is narrower than the view.
			float offset = x - (leftTopPos.x + cameraWorldSize.x / 2);
			if (offset < 0)
			{
				x -= offset;
			}

			offset = rightBottomPos.x - cameraWorldSize.x / 2 - x;
			if (offset < 0)
			{
				x += offset;
			}

			float y = position.y;

			// rightBottom gives the lower bound and leftTop the upper, mirroring the x checks.
			offset = y - (rightBottomPos.y + cameraWorldSize.y / 2);
			if (offset < 0)
			{
				y -= offset;
			}

			offset = leftTopPos.y - cameraWorldSize.y / 2 - y;
			if (offset < 0)
			{
				y += offset;
			}
			
			return new Vector3 (x, y, position.z);
		}

		protected override Vector3 edgeCheck(Vector3 trans)
		{
			Vector3 newTrans = trans;

			// cameraH is the pixel gap above the viewport, so top1 equals pixelRect.yMax: screen
			// 768 with yMax 700 gives 68 and top1 700.
			float cameraH = Screen.height - curCamera.pixelRect.yMax;
			float cameraBottom = curCamera.pixelRect.y;
			Transform tran = leftTop.transform;
			// The marker is moved by the trial delta, projected to screen, then moved back before
			// the corrected delta is computed from its original position.
			tran.Translate(trans);
			bool left = false, top = false;
			Vector3 sp = curCamera.WorldToScreenPoint(tran.position);
			// The left marker must stay at or left of screen x 0; if not, the screen point is
			// pinned there.
			if (sp.x > 0)
			{
				sp.x = 0;
				left = true;
			}
			int top1 = Screen.height - (int)cameraH;
			if (sp.y < top1)
			{
				sp.y = top1;
				top = true;
			}
			tran.Translate(trans * -1);
			if (left || top)
			{
				newTrans = curCamera.ScreenToWorldPoint(sp) - tran.position;
				newTrans.z = 0;
			}
			// The right/bottom test is skipped only when both left and top were clamped, and it
			// starts from the possibly corrected delta.
			if (!left || !top)
			{
				bool right = false, bottom = false;
				tran = rightBottom.transform;
				tran.Translate(newTrans);
				sp = curCamera.WorldToScreenPoint(tran.position);
				// The right marker must reach the screen width and the bottom marker stay at or
				// below the viewport's lowest pixel row.
				if (sp.x < Screen.width)
				{
					sp.x = Screen.width;
					right = true;
				}
				if (sp.y > cameraBottom)
				{
					sp.y = cameraBottom;
					bottom = true;
				}
				tran.Translate(newTrans * -1);
				if (right || bottom)
				{
					newTrans = curCamera.ScreenToWorldPoint(sp) - tran.position;
					newTrans.z = 0;
				}
			}
			
			return newTrans;
		}

		protected override Vector3 getMoveWorldDis(int fromScreenX, int fromScreenY, int toScreenX, int toScreenY)
		{
			// World distance from the start to the end screen point, with z zeroed so the camera
			// stays in its plane.
			Vector3 point1 = curCamera.ScreenToWorldPoint(new Vector3(toScreenX, toScreenY, 0));
			Vector3 point2 = curCamera.ScreenToWorldPoint(new Vector3(fromScreenX, fromScreenY, 0));
			
			Vector3 dis = point1 - point2;
			dis.z = 0;
			return dis;
		}
		
		protected override float GetMinMinScaleFactor ()
		{
			return zoomInTransientBound;
		}
		
		protected override float GetMinScaleFactor ()
		{
			return zoomInBound;
		}
		
		protected override float GetMaxScaleFactor ()
		{
			return zoomOutBound;
		}
		
		protected override float GetMaxMaxScaleFactor ()
		{
			return zoomOutTransientBound;
		}

		public Vector2 GetSlotScreenPosition (string slotPath)
		{
			// The slot is found by scene path; a missing slot returns (0,0), and a slot without a
			// BoxCollider falls back to this controller's position.
			GameObject slot = GameObject.Find (slotPath);
			if (slot != null)
			{
				BoxCollider boxCollider = slot.GetComponent<BoxCollider> ();
				Vector3 pos = transform.position;
				if (boxCollider != null)
				{
					// The collider centre is offset by the transform's local scale before
					// projecting to screen pixels.
					pos = boxCollider.transform.position + Vector3.Scale (boxCollider.center, boxCollider.transform.localScale);
				}
				pos = curCamera.WorldToScreenPoint (pos);
				return new Vector2 (pos.x, pos.y);
			}
			return new Vector2 (0, 0);
		}
	}
}
