/*
 * Moves an on-map actor along a route of points and switches it between standing and walking
 * states. Start records the starting position, collects the child sprite animators and enters a
 * start state. Each frame Update asks the current state whether to switch; if so it exits the old
 * state, enters the new one, then swaps. LTIdleState waits a random time while turning the actor
 * now and then, and then hands over to LTWalkState. LTWalkState advances the actor with
 * UpdateWalk, refreshes the move animation whenever a new segment starts, and after its random
 * time tries to go back to standing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 地形Actor
/// 用来操作地形上的演出小人
/// Actor一般会根据给定的路线进行移动，可以只循环route，也可以往返
/// 演出演技相关的概念有状态：站立、移动两种
/// </summary>
public class LTActor : MonoBehaviour
{
    /// <summary>
    /// Subtracted from the movement angle in CalcDirEnum before the angle is sorted into four
    /// directions.
    /// </summary>
    private const float SLOPE_DEGREE = 26.565f;
    /// <summary>
    /// Upper edge of the Right sector after the shift; the other sector edges 135, 225 and 315 are
    /// written inline in CalcDirEnum.
    /// </summary>
    private const float ANGLE_START = 45.0f;

    //移动路径
    public LTPolyLine route;

    //循环的索引
    [System.NonSerialized]
    public int segmentIndex = 0;
    //循环进度
    [System.NonSerialized]
    public float segmentProgress = 0;
    //当前段落的长度
    [System.NonSerialized]
    public float segmentLength = 0;


    //移动速度
    public float walkingSpeed = 1.0f;
    //最小移动时间
    public float minWalkTime = 10.0f;
    //最大移动时间
    public float maxWalkTime = 15.0f;

    /// <summary>
    /// Weighted choices for standing. If the list is empty, RandomIdleConfig returns null, so the
    /// actor starts walking and its walk state keeps walking.
    /// </summary>
    public List<LTIdleConfig> idleConfigs = new List<LTIdleConfig>();

    //原始位置
    private Vector3 originPosition = Vector3.zero;
    /// <summary>
    /// Current state; null until Start runs, so Update does nothing before then.
    /// </summary>
    private LTActorState state = null;

    //移动方向
    private Vector3 dirVector = Vector3.zero;
    /// <summary>
    /// ChangeToRandomDir treats this as an integer from 0 to 3 and wraps around.
    /// </summary>
    private LTActorDir dirEnum = LTActorDir.Up;

    //动画器
    private tk2dSpriteAnimator[] spriteAnimator;
    //是否反向移动
    private bool isBackward = false;
    //Transform
    private Transform trans;


    #region PUBLIC
    /// <summary>
    /// Must run before any state logic, because UpdateWalk writes through trans and offsets from
    /// originPosition.
    /// </summary>
    public void Start() {
        trans = transform;
        originPosition = trans.position;
        spriteAnimator = this.GetComponentsInChildren<tk2dSpriteAnimator>();
        state = CreateNewStartState();
        state.OnEnterState(this);
    }

    public void Update() {
        if (state != null) {
            LTActorState newState = null;
            // The state reports a switch by returning true with newState set; exiting before
            // entering lets the old state finish before the new one takes over the actor.
            if (state.Update(out newState)) {
                state.OnExitState();
                newState.OnEnterState(this);
                state = newState;
            }
        }
    }

    /// <summary>
    /// 计算当前的方向
    /// </summary>
    public void UpdateDir() {
        // The next point wraps to index 0, so on a looping route the last segment runs from the
        // last point back to the first.
        var srcPos = route.positions[segmentIndex];
        var dstPos = route.positions[(segmentIndex + 1) % route.positions.Length];

        //计算距离
        segmentLength = Vector3.Distance(srcPos, dstPos);

        // When walking backward the actor goes from segmentIndex+1 to segmentIndex, so the vector
        // is reversed to match.
        if (isBackward) {
            dirVector = (srcPos - dstPos);
        } else {
            dirVector = (dstPos - srcPos);
        }
        //方向向量
        dirVector = dirVector.normalized;

        //四方向
        dirEnum = CalcDirEnum();
    }

    public LTActorDir GetDir() {
        return dirEnum;
    }


    /// <summary>
    /// Plays the same clip on every child animator. An exception is logged and ends the loop, so
    /// later animators keep their old clip.
    /// </summary>
    public void SetAnimation(string str) {
        var mgrs = spriteAnimator;

        try {
            foreach (var mgr in mgrs) {
                mgr.Play(str);
            }
        } catch (Exception e) {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// 开始/继续走动
    /// </summary>
    /// <returns>是否开始了新的一段</returns>
    public bool UpdateWalk() {
        // segmentProgress is the distance covered on the current segment; zero marks a fresh
        // segment, so direction and length are recomputed first.
        bool isBegin = false;
        if (segmentProgress == 0) {
            UpdateDir();
            isBegin = true;
        }

        segmentProgress += Time.deltaTime * walkingSpeed;

        // If two route points are equal, segmentLength is 0 and any positive progress gives
        // infinity here, so that segment is skipped at once.
        var lerpVal = segmentProgress / segmentLength;

        // On passing the end of a segment, the actor does not move this frame; it only resets
        // progress and picks the next segment. On a non-looping 4-point route the forward segments
        // are 0, 1 and 2; finishing segment 2 makes the index 3 (the last point), so it turns
        // backward at index 2. It then walks back down to index 0, and going below 0 turns it
        // forward again at index 0.
        if (lerpVal > 1.0f) {

            segmentProgress = 0;

            if (isBackward) {
                segmentIndex--;
                if (segmentIndex < 0) {
                    isBackward = false;
                    segmentIndex++;
                }
            } else {
                segmentIndex++;
                if (segmentIndex == (route.positions.Length - 1)) {
                    if (!route.isLoop) {
                        isBackward = true;
                        segmentIndex--;
                    }
                } else if (segmentIndex == route.positions.Length) {
                    segmentIndex = 0;
                }
            }
        } else {
            Vector3 pos;
            if (isBackward) {
                pos = Vector3.Lerp(route.positions[segmentIndex + 1], route.positions[segmentIndex], lerpVal);
            } else {
                pos = Vector3.Lerp(route.positions[segmentIndex], route.positions[(segmentIndex + 1) % route.positions.Length], lerpVal);
            }

            // Route positions are offsets from the position recorded in Start.
            trans.position = originPosition + pos;
            // Sets the depth from the world y through LTMapDepth.GetBuildingDepth.
            trans.SetZ(LTMapDepth.GetBuildingDepth(trans.position.y));
        }


        // True only on the frame a new segment began, so LTWalkState refreshes the move animation
        // just then.
        return isBegin;
    }

    #endregion

    #region STATES
    /// <summary>
    /// Prefers standing; walking is the fallback when no idle config is picked.
    /// </summary>
    public LTActorState CreateNewStartState() {

        LTActorState ret = CreateNewIdleState();
        if (ret == null) {
            ret = CreateNewWalkState();
        }

        return ret;
    }

    public LTIdleState CreateNewIdleState() {
        var idleConfig = RandomIdleConfig();
        if (idleConfig != null) {
            return new LTIdleState(idleConfig);
        }

        return null;
    }

    public LTWalkState CreateNewWalkState() {

        var t = UnityEngine.Random.Range(this.minWalkTime, this.maxWalkTime);
        return new LTWalkState(t);
    }
    #endregion


    #region UTILS

    /// <summary>
    /// Builds the direction suffix of animation names such as "stand_d" or "move_r"; unknown values
    /// fall back to "d".
    /// </summary>
    public static string FormatDirAniString(LTActorDir dirEnum) {
        switch (dirEnum) {
            case LTActorDir.Down:
                return "d";
            case LTActorDir.Left:
                return "l";
            case LTActorDir.Right:
                return "r";
            case LTActorDir.Up:
                return "u";
            default:
                return "d";
        }
    }

    /// <summary>
    /// Turns the facing one step in enum order, either way with equal chance, without touching the
    /// route.
    /// </summary>
    public void ChangeToRandomDir() {

        bool clockWise = true;
        if (UnityEngine.Random.Range(0, 2) == 1) {
            clockWise = false;
        }

        int dirInt = (int)dirEnum;
        if (clockWise) {
            dirInt = (dirInt + 1) % 4;
        } else {
            dirInt -= 1;
            if (dirInt < 0) {
                dirInt = 3;
            }
        }

        dirEnum = (LTActorDir)dirInt;
    }

    private LTActorDir CalcDirEnum() {

        // atan2 gives -180 to 180 degrees; after the shift, non-negative angles fall into Right,
        // Up or Left. Negative angles are raised by 360 and fall into Left, Down or Right. For
        // example (1,0) gives -26.565, then 333.435, which is Right; (0,1) gives 63.435, which is
        // Up; (0,-1) gives -116.565, then 243.435, which is Down.
        var angle = Mathf.Rad2Deg * Mathf.Atan2(dirVector.y, dirVector.x) - SLOPE_DEGREE;

        if (angle >= 0) {
            if (angle < ANGLE_START) {
                return LTActorDir.Right;
            }
            if (angle < 135) {
                return LTActorDir.Up;
            }

            return LTActorDir.Left;
        } else {
            angle = 360 + angle;
            if (angle < 225) {
                return LTActorDir.Left;
            }
            if (angle < 315) {
                return LTActorDir.Down;
            }

            return LTActorDir.Right;
        }
    }

    private LTIdleConfig RandomIdleConfig() {
        LTIdleConfig ret = null;
        var totalWeight = 0;
        foreach (var cfg in idleConfigs) {
            totalWeight += cfg.weight;
        }

        // The integer Range excludes its maximum, so r runs from 0 to totalWeight inclusive. With
        // weights 2 and 3, r is 0 to 5: values 0 to 2 pick the first and 3 to 5 pick the second.
        var r = UnityEngine.Random.Range(0, totalWeight + 1);
        var weight = 0;
        foreach (var cfg in idleConfigs) {
            weight += cfg.weight;

            if (r <= weight) {
                ret = cfg;
                break;
            }
        }

        return ret;
    }
    #endregion
}


/// <summary>
/// Ltactor状态
/// </summary>
public abstract class LTActorState
{
    protected LTActor actor;

    /// <summary>
    /// Returns true and sets newState when the actor should switch states.
    /// </summary>
    public abstract bool Update(out LTActorState newState);

    public abstract void OnExitState();

    /// <summary>
    /// Overrides must call the base method first, since it stores the actor they then use.
    /// </summary>
    public virtual void OnEnterState(LTActor actor) {
        this.actor = actor;
    }
}

/// <summary>
/// 站立配置
/// </summary>
[Serializable]
public class LTIdleConfig
{
    public string aniName = "stand";    //动画名称
    public int weight = 1;      //这次站立的权重
    public float minTime = 1.0f;    //最短时间
    public float maxTime = 1.0f;    //最长时间

    public float minChangeDirTime = 1.0f;   //改变方向间隔
    public float maxChangeDirTime = 1.0f;   //改变方向间隔

    /// <summary>
    /// Range on floats includes both ends; with the defaults this is always 1 second.
    /// </summary>
    public float RandomIdleTime() {
        var time = UnityEngine.Random.Range(minTime, maxTime);

        return time;
    }

    public float CalcNextChangeDirTime() {
        return UnityEngine.Random.Range(this.minChangeDirTime, this.maxChangeDirTime);
    }
}


/// <summary>
/// 站立状态
/// </summary>
public class LTIdleState : LTActorState
{
    private float idleTime = 0;
    private float targetIdleTime = 0;

    private float targetChangeDirTime = 0;

    private LTIdleConfig config;

    public LTIdleState(LTIdleConfig config) {
        this.targetIdleTime = config.RandomIdleTime();

        this.config = config;
    }

    public override bool Update(out LTActorState newState) {
        // Counts seconds since entering; a turn is triggered once the count passes
        // targetChangeDirTime, which is then pushed forward from the current time.
        idleTime += Time.deltaTime;

        if (idleTime > targetIdleTime) {
            //切换到移动状态
            newState = actor.CreateNewWalkState();
            return true;
        } else {

            if (idleTime > targetChangeDirTime) {//改变方向
                actor.ChangeToRandomDir();

                var dirStr = LTActor.FormatDirAniString(actor.GetDir());
                actor.SetAnimation(config.aniName + "_" + dirStr);

                this.targetChangeDirTime = idleTime + config.CalcNextChangeDirTime();
            }

            newState = null;
            return false;
        }
    }

    public override void OnEnterState(LTActor actor) {
        base.OnEnterState(actor);

        // Resets the facing to the current route segment before the random turns start.
        this.actor.UpdateDir();

        var dirStr = LTActor.FormatDirAniString(this.actor.GetDir());
        this.actor.SetAnimation(config.aniName + "_" + dirStr);

        // The first turn time is measured from entering, because idleTime starts at 0.
        this.targetChangeDirTime = config.CalcNextChangeDirTime();
    }

    public override void OnExitState() {

    }
}

/// <summary>
/// 演员移动状态
/// </summary>
public class LTWalkState : LTActorState
{
    private float walkTime = 0;
    private float targetWalkTime = 0;

    public LTWalkState(float targetTime) {
        this.targetWalkTime = targetTime;
    }

    public override bool Update(out LTActorState newState) {
        // The segment is advanced before the timer, so the walk animation is already right on the
        // frame a segment begins.
        if (actor.UpdateWalk()) {
            UpdateAni();
        }

        walkTime += Time.deltaTime;
        if (walkTime >= targetWalkTime) {
            // With no idle config available, the timer restarts and the actor keeps walking
            // instead of switching.
            newState = actor.CreateNewIdleState();
            if (newState != null) {
                return true;
            } else {
                walkTime = 0;
                return false;
            }
        } else {
            newState = null;
            return false;
        }
    }

    public override void OnEnterState(LTActor actor) {
        base.OnEnterState(actor);

        UpdateAni();
    }

    public override void OnExitState() {

    }

    /// <summary>
    /// Refreshes the direction from the route, then plays "move_" with the direction suffix.
    /// </summary>
    private void UpdateAni() {
        actor.UpdateDir();
        var dirStr = LTActor.FormatDirAniString(actor.GetDir());
        actor.SetAnimation("move_" + dirStr);
    }
}


/// <summary>
/// Serializable data holding a slot id, a 2D position and a prefab; nothing in this file reads it.
/// </summary>
[Serializable]
public class LTBuildingSlot
{
    //建筑ID
    public int slotId = 0;

    //建筑位置
    public Vector2 slotPos;

    public GameObject prefab;

}
