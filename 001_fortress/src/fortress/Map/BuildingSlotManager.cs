/*
 * Keeps one ISlotBuilding per numbered map slot. Each is created on first use from a container
 * prefab, placed at the slot's map position, then reset to the building type and level read from
 * the building config. InitAllSlots walks four groups of slots: the city range, a field range
 * whose size grows with castle level, the god buff slot, and, when there is extra ground, the lock
 * range. Each slot goes through ProcessSlot, which also schedules a decoration refresh for the end
 * of the frame and adds prestige markers and stars. Awake and Init must both run before any slot
 * work, because slot creation dereferences the logic facade, the prefab provider and the map's
 * building info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace fortress.Map {
    public class BuildingSlotManager : MonoBehaviour {
        /// <summary>
        /// Building types 11, 14 and 15 get a star effect each time ProcessSlot sets them as
        /// finished buildings; under construction they get none.
        /// </summary>
        protected static readonly IList<int> autoStarredBuildingType = new System.Collections.ObjectModel.ReadOnlyCollection<int>(new int[]{
            11, 14, 15
        });
        /// <summary>
        /// Assigned by Init; PixelToMetre and data.buildingInfo on it are needed whenever a slot
        /// container is created.
        /// </summary>
        protected LTMap mapInstance;
        protected LTMapBuildingInfo buildingInfo;
        protected IBuildingLogicFacade buildingLogic;
        protected IBuildingPrefabProvider buildingPrefabProvider;
        /// <summary>
        /// Slot id to slot building. Only InitSlotBuilding adds entries, so a slot gets at most one
        /// container while its entry remains.
        /// </summary>
        protected Dictionary<int, ISlotBuilding> slotBuildingMap = new Dictionary<int, global::fortress.Map.ISlotBuilding>();
        /// <summary>
        /// Number of field slots created so far. onCastleLevelChanged only ever raises it, so field
        /// slots are never removed on a level drop.
        /// </summary>
        protected int groundCnt = 0;
        /// <summary>
        /// Destroyed at the start of each InitAllSlots call.
        /// </summary>
        protected GameObject transAni;
        void Awake () 
        {
            // Both interfaces are looked up on this same GameObject.
            this.buildingPrefabProvider = NGUIUtility.GetInterfaceComponent<IBuildingPrefabProvider>(this.gameObject);
            this.buildingLogic = NGUIUtility.GetInterfaceComponent<IBuildingLogicFacade>(this.gameObject);
        }

        /// <summary>
        /// Clear only empties the dictionary; the slot objects parented to this transform are not
        /// destroyed by this method.
        /// </summary>
        void OnDestroy() {
            this.Clear();
            this.mapInstance = null;
            this.buildingInfo = null;
        }

        /// <summary>
        /// First segment of the absolute GameObject.Find paths used for decorations, such as
        /// "/&lt;root name&gt;/bpos5/decration".
        /// </summary>
        protected virtual String Root {
            get {
                return transform.root.name;
            }
        }

        public void Init(LTMap ltmap) {
            this.mapInstance = ltmap;
            this.buildingInfo = this.mapInstance.data.buildingInfo;
        }

        public void Clear () {
            this.slotBuildingMap.Clear();
        }

        /// <summary>
        /// Returns the slot id from GetBuildingQueueSlot; ProcessSlot draws that one slot with the
        /// construction animation and every other slot as a finished building.
        /// </summary>
        public virtual int InitAllSlots() {
            GameObject.DestroyObject(this.transAni);
            int initedId = this.buildingLogic.GetBuildingQueueSlot();

            // GetHashCode on an enum yields its underlying value, so this reads the range bound as
            // an int. City slots run from MIN_CITY_SLOT up to, but excluding, the city lock index.
            int minID = Constant.BuildingSlotRange.MIN_CITY_SLOT.GetHashCode();
            int maxID = this.buildingLogic.GetCityLockIndex();
            for (int i = minID; i < maxID; i++) {
                this.ProcessSlot(i, initedId);
            }

            // Field slot count from the castle's (type 0) max level, capped at 10. Example: level
            // 7 gives 7*3+10 = 31 slots; any level above 10 gives 40.
            int maxLv = this.buildingLogic.GetMaxLevelForType(0);
            if (maxLv > 10) maxLv = 10;
            this.groundCnt = maxLv * 3 + 10;
            minID = Constant.BuildingSlotRange.MIN_FIELD_SLOT.GetHashCode();
            maxID = minID + this.groundCnt;
            for (int i = minID; i < maxID; i++) {
                this.ProcessSlot(i, initedId);
            }

            // The gate logic state is refreshed here. The god buff slot that follows is always set
            // to type 99 at level 0, whatever the config holds.
            KingdomGateLogic.Instance.UpdateBuildingState();
            //god buff building
            SetBuilding(Constant.FixedBuildingSlot.GODBUFF.GetHashCode(),
                        99, 0);

            // FIELD_LOCK_END is inclusive, hence the +1 on the exclusive loop bound. RefreshLock
            // then shows or hides the lock on each created city and field lock slot.
            if (this.buildingLogic.HasExtraGround()) {
                minID = Constant.BuildingSlotRange.FIELD_LOCK_START.GetHashCode();
                maxID = Constant.BuildingSlotRange.FIELD_LOCK_END.GetHashCode() + 1;
                for (int i = minID; i < maxID; i++) {
                    this.ProcessSlot(i, initedId);
                }
                RefreshLock();
            }
            return initedId;
        }
        
        /// <summary>
        /// Slot 1 reverts to type 19, which is also GetDefaultBuildingType's value for the wall
        /// slot. Every other slot reverts to 999, the default type for all other slots.
        /// </summary>
        public virtual void RemoveBuilding(int slotId) {
            if (slotId == 1) {
                SetBuilding(slotId, 19, 0);
            } else {
                SetBuilding(slotId, 999, 0);
            }
        }

        /// <summary>
        /// Resets the slot with the construction animation at level 0; ProcessSlot skips prestige
        /// markers and auto stars in this mode.
        /// </summary>
        public virtual GameObject SetBuildingAnimation(int slotId, int buildingTypeId) {
            return this.ProcessSlot(slotId, buildingTypeId, 0, true);
        }
        
        public virtual GameObject SetBuilding(int slotId, int buildingTypeId, int buildingLevel) {
            return this.ProcessSlot(slotId, buildingTypeId, buildingLevel, false);
        }

        /// <summary>
        /// Lighting shows the slot's decration child, raises it to half the height of the tallest
        /// mesh in the slot's sprite pile, and passes it the texture name. ChangeShield hides that
        /// child and turns on the level object's light.
        /// </summary>
        public virtual void ShowDecration(BuildingDecorationInfo decInfor, GameObject obj) {
            GameObject decObject = null;
            if (decInfor.Type == BuildingDecorationType.Lighting) {
                decObject = GameObject.Find(string.Format("/{0}/bpos{1}/decration", new System.Object[] {
                    Root,
                    decInfor.slotId
                }));
                if (decObject != null) {
                    decObject.renderer.enabled = true;
                    ISlotBuilding slotbuilding = GetSlotBuilding(decInfor.slotId);
                    LTMap spritepile = slotbuilding.GetSpritePile();
                    if (spritepile != null && spritepile.renderData != null) {
                        MeshFilter[] meshes = spritepile.renderData.GetComponentsInChildren<MeshFilter>();
                        // bounds_y starts at 0, so if no mesh top is above zero the decoration
                        // keeps its position. Example: tallest top at 3.2 gives a local y of 1.6.
                        float bounds_y = 0;
                        foreach (MeshFilter mf in meshes) {
                            Mesh sharedMesh = mf.mesh;
                            if (sharedMesh.bounds.max.y > bounds_y)
                                bounds_y = sharedMesh.bounds.max.y;
                        }
                        if (bounds_y > 0) {
                            Vector3 pos = decObject.gameObject.transform.localPosition;
                            decObject.gameObject.transform.localPosition =
                                new Vector3(pos.x, bounds_y / 2.0f, pos.z);
                        }
                    }
                    // DontRequireReceiver means no error is raised if nothing on the object
                    // handles SetSprite.
                    decObject.SendMessage("SetSprite", decInfor.textureName, SendMessageOptions.DontRequireReceiver);
                }
            } else if (decInfor.Type == BuildingDecorationType.ChangeShield) {
                decObject = GameObject.Find(string.Format("/{0}/bpos{1}/decration", new object[] {
                    Root,
                    decInfor.slotId
                }));
                if (decObject != null) {
                    decObject.renderer.enabled = false;
                }

                // The level object is found under the container named by GetSlotName, the same
                // name given to the container at creation.
                decObject = GameObject.Find(string.Format("/{0}/{1}/level", new System.Object[] {
                    Root,
                    GetSlotName(decInfor.slotId)
                }));
                if (decObject != null) {
                    ((decObject.GetComponent("BuildingLevel") as BuildingLevel)).SetLight(true);
                }
            }
        }



        /// <summary>
        /// Uses obj as the slot container when one is passed, otherwise finds the container by
        /// path. It then hides its decration child and turns off its level light, skipping
        /// whichever child is absent.
        /// </summary>
        public virtual void HideDecration(BuildingDecorationInfo decInfor, GameObject obj) {
            GameObject parent = null;
            GameObject decObject = null;
            
            if (obj != null)
                parent = obj;
            else
                parent = GameObject.Find(string.Format("/{0}/{1}", new System.Object[] {
                        Root,
                        GetSlotName(decInfor.slotId)}));

            if (parent != null) {
                Transform child = null;

                if (parent.transform.Find("decration") != null) {
                    decObject = parent.transform.Find("decration").gameObject;
                }

                if (decObject != null) {
                    decObject.renderer.enabled = false;
                }

                child = parent.transform.Find("level");
                if (child != null) {
                    ((child.GetComponent("BuildingLevel") as BuildingLevel)).SetLight(false);
                }

            }

            
        }
        
        /// <summary>
        /// When activating, the star is told the slot's building type only if the config has an
        /// entry; GetBuildingInfo returns -1 when it has none. Slots never created are ignored.
        /// </summary>
        public virtual void SetStarEffect(int slotId, bool bActive) {
            ISlotBuilding building = GetSlotBuilding(slotId);
            if (building != null) {
                if (bActive) {
                    GameObject star = building.AddStarEffect();
                    if (star != null) {
                        int buildingTypeId = 0;
                        int buildingLevel = 0;
                        this.GetBuildingInfo(slotId, out buildingTypeId, out buildingLevel);
                        if (buildingTypeId != -1) {
                            star.SendMessage("SetBuildingType", buildingTypeId);
                        }
                    }
                } else {
                    building.RemoveStarEffect();
                }
            }
        }
        
        /// <summary>
        /// Only castle (type 0) level changes are handled; they can add field slots and refresh
        /// locks.
        /// </summary>
        public virtual void OnBuildingLevelChanged(int buildingTypeId, int newLevel) {
            if (buildingTypeId == 0) {
                this.onCastleLevelChanged(newLevel);
            }
        }

        public virtual void PlayPrestigeEffect(int slotId) {
            ISlotBuilding building = GetSlotBuilding(slotId);
            if (building != null) {
                building.PlayPrestigeEffect(this.buildingLogic.GetRace());
            }
        }
        
        /// <summary>
        /// TryGetValue leaves building null on a miss, so this returns null for a slot not yet
        /// created.
        /// </summary>
        protected ISlotBuilding GetSlotBuilding(int slot) {
            ISlotBuilding building;
            this.slotBuildingMap.TryGetValue(slot, out building);
            return building;
        }

        /// <summary>
        /// A slot building is cached only when all of these succeed: slot info exists, the prefab
        /// is instantiated, and the container carries ISlotBuilding. Otherwise null is returned and
        /// a later call tries again.
        /// </summary>
        protected ISlotBuilding InitSlotBuilding(int slotId) {
            if (this.slotBuildingMap.ContainsKey(slotId)) return this.GetSlotBuilding(slotId);
            ISlotBuilding sb = null;
            LTBuildingSlot infinfo = this.buildingInfo.GetSlotInfo(slotId);
            if (infinfo != null) {
                GameObject normalBD = UnityEngine.Object.Instantiate(buildingPrefabProvider.LoadNormalBuildingContainer(), Vector3.zero, Quaternion.identity) as GameObject;
                if (normalBD != null) {
                    Vector2 screenPos = this.mapInstance.PixelToMetre(infinfo.slotPos);
                    // z comes from LTMapDepth using the slot's y, so depth follows vertical
                    // position on the map.
                    normalBD.transform.localPosition = new Vector3(screenPos.x, screenPos.y, LTMapDepth.GetBuildingDepth(screenPos.y));
                    // The container was instantiated at the root with no parent, so the position
                    // set above is a world position. Assigning the parent afterwards keeps that
                    // world position; Unity adjusts localPosition to match.
                    normalBD.transform.parent = this.transform;
                    normalBD.name = GetSlotName(slotId);
                    sb = NGUIUtility.GetInterfaceComponent<ISlotBuilding>(normalBD);
                    if (sb != null) {
                        sb.Init(infinfo, this.buildingLogic.GetRace(), this.buildingPrefabProvider);
                        this.slotBuildingMap.Add(slotId, sb);
                    }
                }
            }
            return sb;
        }
        
        /// <summary>
        /// Gets or creates the slot, resolves a missing type, then resets it as finished or under
        /// construction. It matches the active state of this object and queues the decoration
        /// refresh. Only for finished buildings does it add prestige markers and auto stars.
        /// Returns null if the slot cannot be created.
        /// </summary>
        protected virtual GameObject ProcessSlot(int slotId, int buildingTypeId, int buildingLevel, bool underConstruction) {
            ISlotBuilding slotBuilding = this.GetSlotBuilding(slotId);
            if (slotBuilding == null) {
                slotBuilding = this.InitSlotBuilding(slotId);
            }
            if (slotBuilding == null) {
                return null;
            }
            // -1 comes from GetBuildingInfo when the config has no entry for the slot: the wall
            // slot falls back to 19, every other slot to 999.
            if (buildingTypeId == -1) {
                buildingTypeId = GetDefaultBuildingType(slotId);
            }
            GameObject result = slotBuilding.GetGameObject();
            if (underConstruction) {
                AddBuildingAnimation(slotBuilding, buildingTypeId);
            } else {
                AddBuilding(slotBuilding, buildingTypeId, buildingLevel);
            }
            result.SetActiveRecursively(base.gameObject.active);
            // The refresh runs at the end of the frame, through a coroutine on CoHelper, after the
            // reset above.
            CoHelper.Instance.StartCo(Co_RefreshDecoration(result, slotId));
            if (!underConstruction){
                HashObject prestige = this.buildingLogic.GetPrestigeDataFromRealLv(buildingTypeId, buildingLevel);
                int exp = Global.INT32(prestige["prestige"]);
                int level = Global.INT32(prestige["level"]);
                // A prestige level of 0 adds no level marker.
                if (slotBuilding != null && level > 0) {
                    slotBuilding.AddLevelObj(level, exp, this.buildingLogic.GetRace());
                }

                if (autoStarredBuildingType.Contains(buildingTypeId)) {
                    this.SetStarEffect(slotId, true);
                }
            }
            return result;
        }

        private static int GetDefaultBuildingType(int slotId) {
            if (slotId == Constant.FixedBuildingSlot.WALL.GetHashCode()) {
                return 19;
            } else {
                return 999;
            }
        }

        /// <summary>
        /// Reads the slot's config and animates it only when it is the queued slot. Example: with
        /// slot 5 queued, slot 5 is drawn under construction and slot 6 is drawn built.
        /// </summary>
        protected virtual void ProcessSlot(int slotId, int inBuildingId) {
            int buildingTypeId = 0;
            int buildingLevel = 0;
            this.GetBuildingInfo(slotId, out buildingTypeId, out buildingLevel);
            this.ProcessSlot(slotId, buildingTypeId, buildingLevel, inBuildingId == slotId);
        }
        
        private IEnumerator Co_RefreshDecoration(GameObject obj, int slotId) {
            yield return new WaitForEndOfFrame();
            this.RefreshDecoration(obj, slotId);
        }

        /// <summary>
        /// A null decoration info is still passed to HideDecration, which then reads its slotId
        /// only if obj is null.
        /// </summary>
        protected void RefreshDecoration(GameObject obj, int slotId) {
            BuildingDecorationInfo decInfor = buildingLogic.GetSlotDecorationInfo(slotId);
            
            if (decInfor != null) {
                ShowDecration(decInfor, obj);
            } else {
                HideDecration(decInfor, obj);
            }
        }

        /// <summary>
        /// Adds field slots from id 100 + groundCnt up to 100 + addCnt - 1 as type 999. Example:
        /// groundCnt 31 and a new level of 9 give addCnt 37, so slots 131 to 136 are created.
        /// </summary>
        protected virtual void onCastleLevelChanged(int newLevel) {
            if (newLevel > 10)
                newLevel = 10;
            this.RefreshLock();
            int addCnt = newLevel * 3 + 10;
            if (addCnt > this.groundCnt) {
                for (int i = this.groundCnt; i < addCnt; i++) {
                    this.SetBuilding(100 + i,
                                     999, 0);
                }
                this.groundCnt = addCnt;
            }
		}
		
		
		private static String GetSlotName(int slotId) {
            return "bpos" + slotId;
        }

        /// <summary>
        /// Reads the config entry "pos" + slot, taking the type and level from keys Global.ap + 0
        /// and Global.ap + 1. If the whole config or this entry is missing, it returns type -1 and
        /// level 0.
        /// </summary>
        protected void GetBuildingInfo(int slot, out int buildingTypeId, out int buildingLevel) {
            HashObject configs = this.buildingLogic.GetBuildingConfig();
            if (configs != null) {
                HashObject buildingConfig = configs["pos" + slot];
                if (buildingConfig != null) {
                    buildingTypeId = Global.INT32(buildingConfig[Global.ap + 0]);
                    buildingLevel = Global.INT32(buildingConfig[Global.ap + 1]);
                    return;
                }
            }
            buildingTypeId = -1;
            buildingLevel = 0;
        }

        /// <summary>
        /// Both ranges are inclusive and are only handled when there is extra ground. Slots that
        /// were never created are skipped.
        /// </summary>
        protected virtual void RefreshLock() {
            if (this.buildingLogic.HasExtraGround()) {
                int slotId = Constant.BuildingSlotRange.CITY_LOCK_START.GetHashCode();
                int endSlotId = Constant.BuildingSlotRange.CITY_LOCK_END.GetHashCode();
                for (; slotId <= endSlotId; slotId++) {
                    ISlotBuilding building = this.GetSlotBuilding(slotId);
                    if (building != null) {
                        building.ShowLock(this.buildingLogic.IsGroundLocked(slotId));
                    }
                }
                slotId = Constant.BuildingSlotRange.FIELD_LOCK_START.GetHashCode();
                endSlotId = Constant.BuildingSlotRange.FIELD_LOCK_END.GetHashCode();
                for (; slotId <= endSlotId; slotId++) {
                    ISlotBuilding building = this.GetSlotBuilding(slotId);
                    if (building != null) {
                        building.ShowLock(this.buildingLogic.IsGroundLocked(slotId));
                    }
                }
            }
        }
        
        /// <summary>
        /// Only the type is passed on; the construction reset has no level.
        /// </summary>
        protected virtual void AddBuildingAnimation(ISlotBuilding slotBuilding, int buildingTypeId) {
            GameObject building = slotBuilding.GetGameObject();
            slotBuilding.ResetWithAnimation(buildingTypeId);
        }
        
        protected virtual void AddBuilding(ISlotBuilding slotBuilding, int buildingTypeId, int buildingLevel) {
            slotBuilding.ResetWithBuilding(buildingTypeId, buildingLevel);
        }

        /// <summary>
        /// Only type 26 refreshes the kingdom gate; every other type does nothing here.
        /// </summary>
        public void RefreshBuildingState(int buildingType) {
            int bt = buildingType;
            if (bt == 26)
            {
                RefreshKingdomGate();
            }
        }

        /// <summary>
        /// Maps the gate's building state, and in UNLOCK its event state, to the lock icon, event
        /// effect and countdown. The effects go to the slot building stored under id 98.
        /// </summary>
        void RefreshKingdomGate()
        {
            KingdomGateLogic gateLogic = KingdomGateLogic.Instance;
            KingdomGateLogic.BuildingState curBS = gateLogic.CurBuildState;
            switch (curBS)
            {
                case KingdomGateLogic.BuildingState.LOCK:
                    {
                        SetBuilding(Constant.FixedBuildingSlot.GATEKINGDOM.GetHashCode(), 
                            26, 0);

                        ISlotBuilding sb = GetSlotBuilding(98);
                        if (sb != null)
                        {
                            sb.ShowBuildingLock(true, 26);
                            sb.PlayKingdomGateEvtEffect(false);
                            sb.ShowTimeCounter(false, 0);
                        }
                        break;
                    }
                case KingdomGateLogic.BuildingState.UNLOCK:
                    {
                        //unlock just show gate building
                        SetBuilding(Constant.FixedBuildingSlot.GATEKINGDOM.GetHashCode(),
                            26, 0);

                        ISlotBuilding sb = GetSlotBuilding(98);
                        if (sb != null)
                        {
                            sb.ShowBuildingLock(false, 26);

                            // EVENT_COMING shows a countdown to EventStartTime, EVENT_VALID plays
                            // the event effect, and EVENT_END shows neither. Any other value
                            // leaves them as they were after the lock is removed.
                            switch (gateLogic.CurEventState)
                            {
                                case KingdomGateLogic.EventState.EVENT_COMING:
                                    {
                                        sb.PlayKingdomGateEvtEffect(false);
                                        sb.ShowTimeCounter(true, gateLogic.EventStartTime);
                                        break;
                                    }
                                case KingdomGateLogic.EventState.EVENT_END:
                                    {
                                        sb.PlayKingdomGateEvtEffect(false);
                                        sb.ShowTimeCounter(false, 0);
                                        break;
                                    }
                                case KingdomGateLogic.EventState.EVENT_VALID:
                                    {
                                        sb.PlayKingdomGateEvtEffect(true);
                                        sb.ShowTimeCounter(false, 0);
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // This branch never calls SetBuilding, so a gate slot that was never created stays
                // absent. An existing one loses its lock, effect and countdown.
                case KingdomGateLogic.BuildingState.CANT_SEE:
                default:
                    {
                        ISlotBuilding sb = GetSlotBuilding(98);
                        if (sb != null)
                        {
                            //play no effect
                            sb.ShowBuildingLock(false, 26);
                            sb.PlayKingdomGateEvtEffect(false);
                            sb.ShowTimeCounter(false, 0);
                        }
                        break;
                    }
            }
        }
    }
}
