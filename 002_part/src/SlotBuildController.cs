/*
 * Runs a city view of numbered building slots, each a child of this transform named "bpos" plus
 * its id. addBuilding and removeBuilding destroy the old slot object, place the new one from
 * PositionData, then show or hide its BuildingDecMgr decoration. A tap goes to hitSlot, which
 * starts one shared fade effect; when that effect fades out, OnFadeOutFinish passes the stored
 * slot id to GameMain.onHitSlot. edgeCheck clamps camera drags so the leftTop and rightBottom
 * markers stay at or beyond the screen edges, and Update lets the camera glide after a drag.
 * Decoration materials are cached in materialTable and destroyed in OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class SlotBuildController : GestureController, IBuildingController, FadeInAndOutDelegate
{
    /// <summary>
    /// One fade effect shared by every instance of this class. addHitEffect creates it on first
    /// use, and its userData holds only the slot id of the latest tap.
    /// </summary>
    [System.NonSerialized]
    static FadeInAndOut hitEffect;
    protected int hitSlotId;
    public GameObject groundSlot;
    public GameObject lockIcon;
    public GameObject normalBuilding;
    public GameObject level;
    public GameObject starEffect;
    public GameObject leftTop;
    public GameObject rightBottom;
    public GameObject normalBuildingAni;
    public GameObject normalBuildingPrestigeTransAni_1;
    public GameObject normalBuildingPrestigeTransAni_2;
    /// <summary>
    /// Decoration materials keyed by texture name, filled by showDecration and destroyed in
    /// OnDestroy.
    /// </summary>
    protected Hashtable materialTable;
    HashObject buildings;
    /// <summary>
    /// Fade effects that hitSlot scans for a prestige tag on the tapped slot; addHitEffect appends
    /// the shared hit effect here.
    /// </summary>
    UnityScript.Lang.Array effectList;
    protected int LockGroundStartIndex;
    protected GameObject transAni;
    protected int cityOrder;
    /// <summary>
    /// Glide state: onMoveEnd sets moveSpeed from the drag and moveAcceleration to a tenth of it,
    /// and Update subtracts moveAcceleration each frame.
    /// </summary>
    Vector3 moveAcceleration;
    Vector3 moveSpeed;
    /// <summary>
    /// Local offset of level badges and star effects above their building.
    /// </summary>
    Vector3 levelPos = new Vector3(0, 1, 0);
    /// <summary>
    /// Tag that marks an entry in effectList as a prestige effect.
    /// </summary>
    [System.NonSerialized]
    protected static string PRESTIGE_EFFECT_TAG = "prestige";

    /// <summary>
    /// Slot object name: slot 5 becomes "bpos5". destroyOldBuilding, toBack and the path lookups
    /// all rely on this prefix.
    /// </summary>
    protected override string position(int slotId)
    {
        return ("bpos" + slotId);
    }

    protected override string position(string slotName)
    {
        return ("bpos" + slotName);
    }

    public override void Awake()
    {
        base.Awake();
        effectList = new UnityScript.Lang.Array();
        materialTable = new Hashtable();
    }

    public override void OnDestroy()
    {
        // Materials made with new Material are not freed along with the scene objects, so each
        // cached material is destroyed explicitly here.
        if (!RuntimeServices.EqualityOperator(materialTable, null))
        {
            UnityScript.Lang.Array keys = _Global.GetObjectKeys(materialTable);
            int index = 0;
            int count = keys.length;
            while (index < count)
            {
                object key = keys[index];
                Material material = (Material)RuntimeServices.Coerce(materialTable[key], typeof(Material));
                UnityEngine.Object.DestroyImmediate(material);
                index++;
            }

            materialTable.Clear();
        }
    }

    public override void OnFadeOutStart(FadeInAndOut fadeInAndOut, Hashtable userData)
    {
    }

    public override void OnFadeOutFinish(FadeInAndOut fadeInAndOut, Hashtable userData)
    {
        // Only the shared hit effect triggers a slot action; other fade effects reporting to this
        // delegate are ignored.
        if (!RuntimeServices.EqualityOperator(fadeInAndOut, hitEffect))
        {
            return;
        }

        // addHitEffect put this id into userData when the tap happened.
        int id = RuntimeServices.UnboxInt32(userData["hitSlotId"]);
        GameMain.instance().onHitSlot(id);
    }

    void updateCloudRange()
    {
        // Builds the cloud area on the ground plane. x spans leftTop.x to rightBottom.x, and the
        // rect's y uses world z, from rightBottom.z up to leftTop.z.
        Rect lt2rb;
        lt2rb = default(Rect);
        Rect range = lt2rb;
        range.xMin = leftTop.transform.position.x;
        range.yMin = rightBottom.transform.position.z;
        range.xMax = rightBottom.transform.position.x;
        range.yMax = leftTop.transform.position.z;
        GameMain.instance().cloudMgr.setRange(range);
    }

    protected override void move(Vector3 touchTrans)
    {
        // The drag vector is clamped first, and the camera moves opposite to it. A zero result
        // leaves the camera still.
        Vector3 actualTrans = edgeCheck(touchTrans);
        if (!(actualTrans.magnitude <= 0))
        {
            curCamera.transform.Translate(-actualTrans, Space.World);
        }
    }

    /// <summary>
    /// Returns how much of trans can be applied without pulling the map edges into view. The
    /// leftTop marker is shifted by trans, checked in screen space and shifted back. Its screen x
    /// must stay at or below 0, and its y at or above the viewport top (pixelRect.yMax). On
    /// overflow, the clamped screen point keeps its depth and is turned back into world space. The
    /// allowed move is the distance to that point, with y zeroed so the pan stays on the ground
    /// plane.
    /// </summary>
    protected override Vector3 edgeCheck(Vector3 trans)
    {
        Vector3 rets = trans;
        // Screen y grows upward. Screen.height minus yMax is the number of rows above the
        // viewport, and pixelRect.y is the number of rows below it.
        float bottomInBlackBar = Screen.height - curCamera.pixelRect.yMax;
        float topInBlackBar = curCamera.pixelRect.y;
        Transform camLT = leftTop.transform;
        camLT.Translate(trans, Space.World);
        bool xOver = false;
        bool yOver = false;
        Vector3 ltScreenPos = curCamera.WorldToScreenPoint(camLT.position);

        if (!(ltScreenPos.x <= 0))
        {
            ltScreenPos.x = 0;
            xOver = true;
        }

        // This equals pixelRect.yMax. For example, a 768-high screen with the viewport top at 700
        // gives bottomInBlackBar 68 and screenMinVal 700.
        int screenMinVal = (int)(Screen.height - bottomInBlackBar);

        if (!(ltScreenPos.y >= screenMinVal))
        {
            ltScreenPos.y = screenMinVal;
            yOver = true;
        }

        camLT.Translate((trans * -1), Space.World);
        Vector3 worldEdgePos;

        if (xOver || yOver)
        {
            worldEdgePos = curCamera.ScreenToWorldPoint(ltScreenPos);
            rets = (worldEdgePos - camLT.position);
            rets.y = 0;
        }

        // If leftTop was clamped on both axes, the move is settled. Otherwise rightBottom is
        // tested with the possibly reduced move: its screen x must reach Screen.width, and its y
        // must stay at or below pixelRect.y.
        if (!(xOver && yOver))
        {
            bool rbOver = false;
            Transform camRB = rightBottom.transform;
            camRB.Translate(rets, Space.World);
            Vector3 rbScreenPos = curCamera.WorldToScreenPoint(camRB.position);

            if (!(rbScreenPos.x >= Screen.width))
            {
                rbScreenPos.x = Screen.width;
                rbOver = true;
            }

            if (!(rbScreenPos.y <= topInBlackBar))
            {
                rbScreenPos.y = topInBlackBar;
                rbOver = true;
            }

            camRB.Translate((rets * -1), Space.World);

            if (rbOver)
            {
                worldEdgePos = curCamera.ScreenToWorldPoint(rbScreenPos);
                rets = (worldEdgePos - camRB.position);
                rets.y = 0;
            }
        }

        return rets;
    }

    /// <summary>
    /// Same sequence as addBuilding, but spawns the generic build animation instead of a leveled
    /// building.
    /// </summary>
    public override void addBuildingAnimation(int slotId, int buildingTypeId)
    {
        destroyOldBuilding(slotId);
        GameObject buildingObj = instantiateBuildingAnimation(buildingTypeId);
        addChildObjWithBuilding(buildingObj, slotId);
        int cityId = GameMain.instance().getCurCityId();
        // A non-null result means the slot has a decoration to show. Otherwise any decoration and
        // light shield on the new object are turned off.
        BuildingDecMgr.DecrationInfor decInfor = BuildingDecMgr.getInstance().needDecration(cityId, slotId);

        if (!RuntimeServices.EqualityOperator(decInfor, null))
        {
            showDecration(decInfor, buildingObj);
        }
        else
        {
            hideDecration(decInfor, buildingObj);
        }
    }

    public override GameObject addBuilding(int slotId, int buildingTypeId, int buildingLevel)
    {
        destroyOldBuilding(slotId);
        GameObject buildingObj = instantiateBuilding(buildingTypeId, buildingLevel, slotId);
        addChildObjWithBuilding(buildingObj, slotId);
        int cityId = GameMain.instance().getCurCityId();
        BuildingDecMgr.DecrationInfor decInfor = BuildingDecMgr.getInstance().needDecration(cityId, slotId);

        if (!RuntimeServices.EqualityOperator(decInfor, null))
        {
            showDecration(decInfor, buildingObj);
        }
        else
        {
            hideDecration(decInfor, buildingObj);
        }

        return buildingObj;
    }

    /// <summary>
    /// Race 1 uses the first prestige prefab and other races use the second. The spawned animation
    /// copies this object's active state, is lowered by one unit and is parented here.
    /// </summary>
    protected override GameObject genPrestigeAni(Transform posTransform)
    {
        if (((fortress.Data)Datas.instance()).getRaceId() == 1 && normalBuildingPrestigeTransAni_1 != null)
            transAni = (GameObject)Instantiate(normalBuildingPrestigeTransAni_1, posTransform.position, normalBuildingPrestigeTransAni_1.transform.localRotation);
        else if (normalBuildingPrestigeTransAni_2 != null)
            transAni = (GameObject)Instantiate(normalBuildingPrestigeTransAni_2, posTransform.position, normalBuildingPrestigeTransAni_2.transform.localRotation);

        if (transAni == null)
            return null;

        transAni.SetActiveRecursively(gameObject.active);
        transAni.transform.position = new Vector3(transAni.transform.position.x, transAni.transform.position.y - 1, transAni.transform.position.z);
        transAni.transform.parent = this.transform;
        return transAni;
    }

    public override void addPrestigeAniWithBuilding(int slotId, int buildingTypeId, int buildingLevel)
    {
        // Nothing is spawned and no sound plays if the slot object or the animation can't be
        // obtained.
        Transform posTransform = this.transform.Find("bpos" + slotId);

        if (posTransform == null)
        {
            return;
        }

        GameObject ani = genPrestigeAni(posTransform);

        if (ani == null)
        {
            return;
        }

        addPrestigeEffect(slotId, buildingTypeId, buildingLevel);
    }

    /// <summary>
    /// In this class the prestige effect is only a sound.
    /// </summary>
    protected override void addPrestigeEffect(int slotId, int buildingTypeId, int buildingLevel)
    {
        SoundMgr.instance().PlayEffect("SelsaRen_elevate", false);
    }

    /// <summary>
    /// First segment of every GameObject.Find path built here; it is empty in this class.
    /// </summary>
    protected override string Root
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A Lighting decoration enables the slot's "decration" renderer with a texture from
    /// Textures/UI/decoration. A ChangeShield decoration hides that renderer and switches the
    /// slot's level badge to its light shield. Objects are found by path; obj is not read.
    /// </summary>
    public override void showDecration(BuildingDecMgr.DecrationInfor decInfor, GameObject obj)
    {
        string findPath = string.Empty;
        GameObject decObj = null;

        if (decInfor.Type == BuildingDecMgr.DecrationType.Lighting)
        {
            findPath = string.Format("/{0}/bpos{1}/decration", Root, decInfor.slotId);
            decObj = GameObject.Find(findPath);

            if (decObj != null)
            {
                decObj.renderer.enabled = true;

                // The first use of a texture name loads the texture and builds a
                // Transparent/VertexLit material, which is cached. Later slots with the same
                // texture reuse that material instead of creating another.
                if (RuntimeServices.EqualityOperator(materialTable[decInfor.textureName], null))
                {
                    Texture2D tex = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/" + decInfor.textureName);
                    decObj.renderer.material.mainTexture = tex;
                    Material mat = new Material(Shader.Find("Transparent/VertexLit"));
                    mat.mainTexture = decObj.renderer.material.mainTexture;
                    materialTable[decInfor.textureName] = mat;
                    decObj.renderer.material = mat;
                }
                else
                {
                    decObj.renderer.material = (Material)RuntimeServices.Coerce(materialTable[decInfor.textureName], typeof(Material));
                }
            }
        }
        else if (decInfor.Type == BuildingDecMgr.DecrationType.ChangeShield)
        {
            findPath = string.Format("/{0}/bpos{1}/decration", Root, decInfor.slotId);
            decObj = GameObject.Find(findPath);

            if (decObj != null)
            {
                decObj.renderer.enabled = false;
            }

            findPath = string.Format("/{0}/{1}/level", Root, position(decInfor.slotId));
            decObj = GameObject.Find(findPath);

            if (decObj != null)
            {
                LevelObj levelObj = decObj.GetComponent("LevelObj") as LevelObj;
                levelObj.SetLight(true);
            }
        }
    }

    /// <summary>
    /// Works on obj when it is given, otherwise finds the slot by decInfor's slot id. It hides the
    /// decoration renderer and puts the level badge back on its normal shield.
    /// </summary>
    public override void hideDecration(BuildingDecMgr.DecrationInfor decInfor, GameObject obj)
    {
        GameObject decObj = null;
        GameObject groundObj;
        if (obj != null)
        {
            groundObj = obj;
        }
        else
            groundObj = GameObject.Find(string.Format("/{0}/{1}", Root, position(decInfor.slotId)));
        if (groundObj == null) return;
        Transform findTsf = null;
        findTsf = groundObj.transform.Find("decration");

        if (findTsf != null)
            decObj = groundObj.transform.Find("decration").gameObject;
        if (decObj != null)
            decObj.renderer.enabled = false;
        findTsf = groundObj.transform.Find("level");
        if (findTsf != null)
        {
            LevelObj levelObj = (LevelObj)findTsf.GetComponent("LevelObj") as LevelObj;
            levelObj.SetLight(false);
        }
    }

    protected override void addChildObjWithBuilding(GameObject child, int slotId)
    {
        // Copies this object's active state, so a hidden view doesn't show newly added slots.
        child.SetActiveRecursively(gameObject.active);
        string key = "p" + slotId;

        // The position comes from the table entry "p" plus the slot id, and y is then set to 16
        // minus its z. For example, z 4 gives y 12 and z 10 gives y 6.
        if (!RuntimeServices.EqualityOperator(PositionData.CityPositionDict[key], null))
        {
            child.transform.localPosition = PositionData.CityPositionDict[key];
            float posZ = 16 - PositionData.CityPositionDict[key].z;
            Vector3 localPosition = child.transform.localPosition;
            localPosition.y = posZ;
            child.transform.localPosition = localPosition;
        }

        child.transform.parent = this.transform;
        // The inner "building" object is renamed to the slot id, which hitSlot later parses from a
        // hit's parent name. The outer object takes the "bpos" name used by path lookups.
        Transform findTsf = child.transform.Find("building");

        if (findTsf != null)
            findTsf.name = string.Empty + slotId;

        child.name = position(slotId);
    }

    public override void removeBuilding(int slotId)
    {
        // Type 999 is the id that instantiateGroundBuilding builds as an empty ground slot.
        addBuilding(slotId, 999, 0);
    }

    protected override void destroyOldBuilding(int slotId)
    {
        string findPath = string.Format("/{0}/bpos{1}", Root, slotId);
        GameObject oldObj = GameObject.Find(findPath);

        if (oldObj != null)
        {
            // Destroy only takes effect at the end of the frame. Detaching first means the old
            // object no longer sits under this transform next to its replacement, which gets the
            // same name.
            oldObj.transform.parent = null;
            GameObject.Destroy(oldObj);
        }
    }

    protected override GameObject instantiateBuilding(int buildingTypeId, int level, int slotId)
    {
        return null;
    }

    protected override GameObject instantiateGroundBuilding(int buildingTypeId, int level, int slotId)
    {
        GameObject groundObj = null;

        // Only type 999 produces an object: the ground slot prefab, with the sprite "c1_999_1_1"
        // as a child named by the slot id. Every other type returns null.
        if (buildingTypeId == 999)
        {
            groundObj = (GameObject)Instantiate(groundSlot);
            GameObject groundBase = TextureMgr.instance().loadAnimationSprite("c1_999_1_1", "BuildingSprites/");

            if (groundBase != null)
            {
                groundBase = (GameObject)Instantiate(groundBase);
                groundBase.name = string.Empty + slotId;
                groundBase.transform.parent = groundObj.transform;
            }

            return groundObj;
        }
        else
        {
            return null;
        }
    }

    protected override void addGroundLock(int slotId)
    {
        // Expects the slot object to exist already. The lock is placed at the slot's origin and
        // named "lock".
        GameObject slotObj = GameObject.Find(string.Format("/{0}/bpos{1}", Root, slotId));
        GameObject lockObj = (GameObject)Instantiate(lockIcon);
        lockObj.transform.parent = slotObj.transform;
        lockObj.transform.localPosition = new Vector3(0, 0, 0);
        lockObj.name = "lock";
    }

    /// <summary>
    /// No ground is locked here; the public IsGroundLocked asks Building instead.
    /// </summary>
    protected override bool isTheGroundLocked(int slotId)
    {
        return false;
    }

    protected override GameObject instantiateBuildingAnimation(int buildingTypeId)
    {
        GameObject buildingObj = (GameObject)Instantiate(normalBuildingAni);
        GameObject buildingBaseObj = null;
        // The background sprite is named "building" so that addChildObjWithBuilding renames it to
        // the slot id.
        buildingBaseObj = TextureMgr.instance().loadAnimationSpriteIgnoreRace("b_ani1_bg", "AnimationSprites/");

        if (buildingBaseObj != null)
        {
            buildingBaseObj = (GameObject)Instantiate(buildingBaseObj);
            buildingBaseObj.name = "building";
            buildingBaseObj.transform.parent = buildingObj.transform;
        }

        return buildingObj;
    }

    public override void hitSlot(RaycastHit raycastHit)
    {
        // A tap is dropped if the hit object's parent is named "building", or while the shared hit
        // effect is still running, so each tap resolves before the next one starts.
        if (raycastHit.transform.parent.name == "building" || !RuntimeServices.EqualityOperator(hitEffect, null) && !hitEffect.finished())
        {
            return;
        }

        // The parent's name is the slot id string set by addChildObjWithBuilding or
        // instantiateGroundBuilding.
        int sid = fortress.Global.INT32(raycastHit.transform.parent.name);

        IEnumerator effectIterator = UnityRuntimeServices.GetEnumerator(effectList);

        while (effectIterator.MoveNext())
        {
            object current = effectIterator.Current;
            FadeInAndOut effect = (FadeInAndOut)RuntimeServices.Coerce(current, typeof(FadeInAndOut));

            // While a prestige effect runs on a slot, taps on that slot are ignored.
            if (effect.tag == PRESTIGE_EFFECT_TAG && RuntimeServices.EqualityOperator(effect.userData["slotId"], sid))
            {
                return;
            }
        }

        addHitEffect(raycastHit.transform.gameObject, sid);

        SoundMgr.instance().PlayEffect("on_tap", false);
    }

    public override void addHitEffect(GameObject obj, int slotId)
    {
        // Created once and reused. Each tap clears userData and stores only the new slot id, so
        // OnFadeOutFinish reports the latest tap.
        if (hitEffect == null)
        {
            hitEffect = new FadeInAndOut();
            hitEffect.myDelegate = this;
            hitEffect.userData = new Hashtable();
        }

        effectList.Add(hitEffect);
        hitEffect.userData.Clear();
        hitEffect.userData.Add("hitSlotId", slotId);
        hitEffect.addGameObject(obj, obj);
    }

    public override void Update()
    {
        // Nothing runs, including the base gesture handling, until GameMain exists.
        if (!GameMain.instance())
        {
            return;
        }

        base.Update();
        GameMain.instance().cloudMgr.Update();
        GameMain.instance().rainMgr.Update();

        if (hitEffect != null && !hitEffect.finished())
        {
            hitEffect.Update();
        }

        // Glide after a drag. With moveAcceleration a tenth of the start speed S, the speed falls
        // to 0.9S, 0.8S and so on, moving the camera each frame. It stops once it is no more than
        // 0.1S, after about nine moves totalling roughly 4.5S.
        if (!(moveSpeed.magnitude <= moveAcceleration.magnitude))
        {
            moveSpeed -= moveAcceleration;
            move(moveSpeed);
        }
    }

    public override Vector2 getSlotScreenPos(int slotId)
    {
        // Gives the slot pivot's pixel position from the bottom-left of the screen, or
        // Vector2.zero when no such slot object exists.
        Transform posTransform = transform.Find("bpos" + slotId);

        if (posTransform == null)
            return Vector2.zero;
        Vector3 pos = curCamera.WorldToScreenPoint(posTransform.position);
        return new Vector2(pos.x, pos.y);
    }

    public override Vector2 getSlotScreenPos(string slotIdPath)
    {
        GameObject obj = GameObject.Find(slotIdPath);

        if (obj == null)
            return Vector2.zero;
        // Uses the transform of the object's BoxCollider, so the object must have one.
        BoxCollider col = (BoxCollider)obj.GetComponent("BoxCollider");
        Vector3 pos = curCamera.WorldToScreenPoint(col.transform.position);
        return new Vector2(pos.x, pos.y);
    }

    protected override void actScale()
    {
        base.actScale();

        // Clouds are shown only at a zoom factor of 0.7 or less, and their range is refreshed from
        // the edge markers first. Above 0.7 they are turned off.
        if (!(curScaleFactor <= 0.7f))
        {
            if (GameMain.instance().cloudMgr.isEnabled())
            {
                GameMain.instance().cloudMgr.setEnable(false);
            }
        }
        else
        {
            updateCloudRange();

            if (!GameMain.instance().cloudMgr.isEnabled())
            {
                GameMain.instance().cloudMgr.setEnable(true);
            }
        }
    }

    protected override void onTouchBegin(Touch touch)
    {
        // A new touch stops any glide left over from the last drag.
        moveSpeed = Vector3.zero;
        moveAcceleration = Vector3.zero;
    }

    protected override void onMoveEnd(Touch touch)
    {
        moveSpeed = getInputMoveWorldDis();
        // Starts the glide from the drag's last world movement; Update then slows it down.
        moveAcceleration = moveSpeed * 0.1f;
    }

    public override void init()
    {
        // toFront calls init, so a derived class has to override it.
        throw new System.NotSupportedException("pls impl this in child class");
    }

    public override void ReleaseAll()
    {
        // Tears down the whole view, including its camera, then frees assets that are no longer
        // referenced.
        GameObject.Destroy(this.gameObject);
        GameObject.Destroy(curCamera.gameObject);
        Resources.UnloadUnusedAssets();
    }

    public override void toFront()
    {
        // State is reset and the view and camera are activated before init runs. The cloud range
        // is taken from the edge markers afterwards.
        ResetState();
        this.gameObject.SetActiveRecursively(true);
        curCamera.active = true;
        init();
        updateCloudRange();
    }

    public override void toBack()
    {
        // Deactivates the view, destroys every child whose name starts with "bpos", then turns the
        // camera off.
        this.gameObject.SetActiveRecursively(false);

        Transform parent;
        IEnumerator childIterator = UnityRuntimeServices.GetEnumerator(this.transform);

        while (childIterator.MoveNext())
        {
            object current = childIterator.Current;
            parent = (Transform)RuntimeServices.Coerce(current, typeof(Transform));

            if (Util.StartWith(parent.name, "bpos"))
            {
                GameObject.Destroy(parent.gameObject);
                UnityRuntimeServices.Update(childIterator, parent);
            }
        }

        curCamera.active = false;
    }

    protected override HashObject Buildings()
    {
        // Reads the seed's building data for the current city, keyed "city" plus its id, and keeps
        // it in the buildings field.
        int cityId = GameMain.instance().getCurCityId();
        HashObject seed = GameMain.instance().getSeed();
        buildings = seed["buildings"]["city" + cityId];
        return buildings;
    }

    protected override int getCastleLevel()
    {
        // The castle level is read from slot pos0's entry at key ap + 1.
        return fortress.Global.INT32(Buildings()["pos0"][fortress.Global.ap + 1]);
    }

    public override bool IsGroundLocked(int slotId)
    {
        return Building.instance().IsGroundLocked(slotId);
    }

    protected override void showLevelObj(GameObject building, int lvl, int prestige)
    {
        // Places a level badge under the building at levelPos and fills it with the level, the
        // prestige and the player's race id.
        GameObject _levelObj = (GameObject)Instantiate(level);
        _levelObj.transform.parent = building.transform;
        _levelObj.transform.localPosition = levelPos;
        LevelObj Lobj = (LevelObj)_levelObj.GetComponent("LevelObj") as LevelObj;
        Lobj.SetLevel(lvl, prestige, ((fortress.Data)Datas.instance()).getRaceId());
    }

    protected override void showStarEffect(GameObject building, int bType)
    {
        if (starEffect != null)
        {
            // Only building types 11, 14 and 15 get a star effect; other types get none.
            switch (bType)
            {
                case 11:
                case 14:
                case 15:
                    GameObject _starEffect = (GameObject)Instantiate(starEffect);
                    _starEffect.transform.parent = building.transform;
                    _starEffect.transform.localPosition = levelPos;
                    StarEffect star = (StarEffect)_starEffect.GetComponent("StarEffect") as StarEffect;
                    star.SetBuildingType(bType);
                    break;
            }
        }
    }

    public override void showLevelObj(GameObject building, int lvl, int prestige, Vector3 pos)
    {
        GameObject _levelObj = (GameObject)Instantiate(level);
        // pos is set before parenting, and Unity keeps the world position when parent is assigned.
        // So pos ends up as a world position, not an offset from building.
        _levelObj.transform.localPosition = pos;
        LevelObj Lobj = (LevelObj)_levelObj.GetComponent("LevelObj") as LevelObj;
        Lobj.SetLevel(lvl, prestige, ((fortress.Data)Datas.instance()).getRaceId());
        _levelObj.transform.parent = building.transform;
    }
}
