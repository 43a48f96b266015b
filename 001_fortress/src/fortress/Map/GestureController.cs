/*
 * Turns touch input into map gestures each frame: one finger becomes a drag (move) or a tap (hit),
 * and two fingers enter a scale state. Update checks the static callbacks, filters touches, then
 * calls UpdateGestureState to pick a state and PerformActionByGesture to act on it; gestureState,
 * lastTouchPos and curScaleFactor carry over between frames. The camera's orthographic size
 * follows curScaleFactor, which is clamped into a hard range and, while idle, eased back into a
 * narrower soft range. Movement, hits, edge correction and the begin/end hooks are empty virtual
 * methods here, for subclasses to fill.
 */
using UnityEngine;
using System;
using fortress.WorldMerge;

namespace fortress.Map
{
    public class GestureController : MonoBehaviour, IGestureController {

        /// <summary>
        /// Values for gestureState. SCALE means two touches with at least one moving this frame;
        /// SCALE_NONE means two touches with neither moving.
        /// </summary>
        protected static int GESTURE_STATE_NONE = 0;
        protected static int GESTURE_STATE_MOVE = 1;
        protected static int GESTURE_STATE_HIT = 2;
        protected static int GESTURE_STATE_SCALE = 3;
        protected static int GESTURE_STATE_SCALE_NONE = 4;


        /// <summary>
        /// MIN_MIN and MAX_MAX are hard clamps applied at once; MIN and MAX are the soft targets
        /// checkCameraScale eases toward when idle. With these defaults a factor of 15 is allowed
        /// during a gesture but drifts back to 14 afterwards.
        /// </summary>
        public static float MIN_MIN_SCALE_FACTOR = 6f;
        public static float MIN_SCALE_FACTOR = 10f;
        public const float DEFAULT_SCALE_FACTOR = 3f;
        public static float MAX_SCALE_FACTOR = 14f;
        public static float MAX_MAX_SCALE_FACTOR = 16f;

        /// <summary>
        /// Update does nothing unless isAllowGestureInput is subscribed and returns true, and skips
        /// touch handling unless isInvalidGestureInput is subscribed too.
        /// </summary>
        public static event Func<bool> isAllowGestureInput;
        public static event Func<Vector2,bool> isInvalidGestureInput;      //return True if it is a invalid input position
        public static event Func<bool> touchGestureCB;      //told when a touch on the map begins

        public virtual Rect viewRect{ get; protected set; }

        /// <summary>
        /// Screen-pixel distance from the touch start below which an ending drag counts as a tap.
        /// </summary>
        protected readonly float MIN_MOVE_DISTANCE = 30f;

        protected const float smoothTime = 0.1f;

        protected float curScaleFactor = DEFAULT_SCALE_FACTOR;
        protected Vector2 beginTouchPos = Vector2.zero;
        protected Vector2 lastTouchPos = Vector2.zero;
        protected int gestureState = GESTURE_STATE_NONE;

        protected float smoothSpeed = 0.0F;

        protected const float wheelSpeed = 25;
        [SerializeField]
        protected float zoomDampening = 8.0f;
        /// <summary>
        /// Zoom target used by scale(); Update and checkCameraScale reset it to curScaleFactor so a
        /// new scroll zoom starts from the current size.
        /// </summary>
        protected float desiredDistance = 0.54f;
        protected Camera curCamera;

        protected float currentDistance;

        public int scaleThresholdDis;
        public float scaleSpeed;

        /// <summary>
        /// A tap from the idle state only counts while this is set; it is set on a single-touch
        /// Began and cleared when that touch ends or is cancelled.
        /// </summary>
        protected bool oneTouchBegin;
        protected bool lastStateIsScale = false;

        /// <summary>
        /// The events are static, so their subscribers outlive any one component until cleared
        /// here.
        /// </summary>
        public static void UnregisterAllEvents()
        {
            isAllowGestureInput = null;
            isInvalidGestureInput = null;
            touchGestureCB = null;
        }

        /// <summary>
        /// Runs right after UpdateGestureState. HIT is acted on for a single frame: it raycasts at
        /// the first touch and drops back to NONE.
        /// </summary>
        protected void PerformActionByGesture() {
            if (gestureState == GESTURE_STATE_MOVE) {
                move(getInputMoveWorldDis());
            }
            else if (gestureState == GESTURE_STATE_HIT) {
                Debug.Log("GCONTROLLER-hit" + Input.touches[0].position);
                HitByScreenCoord(Input.touches[0].position);
                gestureState = GESTURE_STATE_NONE;
            }
            else if (gestureState == GESTURE_STATE_SCALE) {
                scale();
            }
        }

        /// <summary>
        /// Clamps to the hard range, applies the factor as the camera's orthographic size, then
        /// moves the camera back by whatever overshoot edgeCheck reports. The base edgeCheck
        /// returns its input, so with Vector3.zero no translation happens.
        /// </summary>
        protected virtual void actScale() {
            if (curScaleFactor > GetMaxMaxScaleFactor())
            {
                curScaleFactor = GetMaxMaxScaleFactor();
            }
            else if (curScaleFactor < GetMinMinScaleFactor())
            {
                curScaleFactor = GetMinMinScaleFactor();
            }
            curCamera.orthographicSize = curScaleFactor;

            Vector3 edgeCheckTrans = edgeCheck(Vector3.zero);
            if (edgeCheckTrans.magnitude > 0)
            {
                curCamera.transform.Translate(-edgeCheckTrans, Space.World);
            }
        }

        public virtual void Awake() {
        }

        /// <summary>
        /// Only while idle. SmoothDamp moves the factor toward the soft limit, and it snaps once
        /// within 0.1 (smoothTime reused as a distance): 14.05 becomes 14.
        /// </summary>
        protected void checkCameraScale() {
            if (gestureState == GESTURE_STATE_NONE) {
                if (curScaleFactor > GetMaxScaleFactor()) {
                    curScaleFactor = Mathf.SmoothDamp(curScaleFactor, GetMaxScaleFactor(), ref smoothSpeed, smoothTime);
                    if (curScaleFactor - GetMaxScaleFactor() < smoothTime) curScaleFactor = GetMaxScaleFactor();
                }
                else if (curScaleFactor < GetMinScaleFactor()) {
                    curScaleFactor = Mathf.SmoothDamp(curScaleFactor, GetMinScaleFactor(), ref smoothSpeed, smoothTime);
                    if (GetMinScaleFactor() - curScaleFactor < smoothTime) curScaleFactor = GetMinScaleFactor();
                }
                desiredDistance = curScaleFactor;
                actScale();
            }
        }

        protected virtual Vector3 edgeCheck(Vector3 trans)
        {
            return trans;
        }

        public virtual Camera getCurCamera() {
            return curCamera;
        }


        public virtual float getCurScaleFactor() {
            return curScaleFactor;
        }

        public virtual void SetCurScaleFactor(float val){
            curScaleFactor = val;
            actScale();
        }

        /// <summary>
        /// Screen delta since the last recorded Moved position, with positions truncated to ints.
        /// When lastTouchPos is zero (first move frame or after a reset) the delta is zero and the
        /// move is empty. Last (100,200), now (130,190) maps from (100,200) to (130,190).
        /// </summary>
        protected virtual Vector3 getInputMoveWorldDis() {
            Touch touch = Input.touches[0];
            int x = (int)touch.position.x;
            int y = (int)touch.position.y;

            Vector2 delta = new Vector2();
            if (lastTouchPos != Vector2.zero) {
                delta = touch.position - lastTouchPos;
            }

            int fromX = x - (int)delta.x;
            int fromY = y - (int)delta.y;
            return getMoveWorldDis(fromX, fromY, x, y);
        }



        protected virtual float GetMaxMaxScaleFactor()
        {
            return MAX_MAX_SCALE_FACTOR;
        }

        protected virtual float GetMaxScaleFactor()
        {
            return MAX_SCALE_FACTOR;
        }

        protected virtual float GetMinMinScaleFactor()
        {
            return MIN_MIN_SCALE_FACTOR;
        }

        protected virtual float GetMinScaleFactor()
        {
            return MIN_SCALE_FACTOR;
        }

        /// <summary>
        /// Both points go through ScreenToWorldPoint and only x and z are kept, so dragging pans
        /// across the ground plane.
        /// </summary>
        protected virtual Vector3 getMoveWorldDis(int fromScreenX, int fromScreenY, int toScreenX, int toScreenY) {
            Vector3 vec = curCamera.ScreenToWorldPoint(new Vector3(toScreenX, toScreenY, 0)) - curCamera.ScreenToWorldPoint(new Vector3(fromScreenX, fromScreenY, 0));
            return new Vector3(vec.x, 0, vec.z);
        }

        public void HitByScreenCoord(Vector2 position)
        {
            HitByScreenCoord((Vector3)position);
        }

        /// <summary>
        /// Uses physics colliders; only a ray that hits something reaches HitSlot.
        /// </summary>
        public virtual void HitByScreenCoord(Vector3 position) {
            Ray ray = curCamera.ScreenPointToRay(position);
            RaycastHit raycastHit = new RaycastHit();
            if (Physics.Raycast(ray, out raycastHit)) {
                Debug.Log("GCONTROLLER-raycast OK");
                HitSlot(raycastHit);
            }
            else {
                Debug.Log("GCONTROLLER-raycast failed");
            }
        }

        protected virtual void HitSlot(RaycastHit raycastHit) {
        }

        protected virtual void move(Vector3 trans) {
        }

        protected virtual void onMoveBegin(Touch touch) {
        }

        protected virtual void onMoveEnd() {
        }

        protected virtual void onMoveEnd(Touch touch) {
        }


        protected virtual void onScaleBegin(Touch touch0, Touch touch1) {

        }


        protected virtual void onTouchBegin(Touch touch) {
        }

        public virtual void ResetState() {
            gestureState = GESTURE_STATE_NONE;
        }

        /// <summary>
        /// Reads the "Mouse ScrollWheel" axis through GameInput. The target shrinks in proportion
        /// to its own size, is clamped to the hard range, and the factor lerps toward it, skipping
        /// updates within 0.05. Axis 1 at deltaTime 0.02 with target 10: 0.01*25*0.02*10 = 0.05,
        /// target 9.95; the gap of 0.05 is not above 0.05, so nothing changes that frame.
        /// </summary>
        protected virtual void scale()
        {
            float d = 0.01f*GameInput.GetAxis("Mouse ScrollWheel");

            desiredDistance -= d*wheelSpeed*Time.deltaTime*Mathf.Abs(desiredDistance);
            desiredDistance = Mathf.Clamp(desiredDistance, GetMinMinScaleFactor(), GetMaxMaxScaleFactor());
            if(Mathf.Abs(desiredDistance-curScaleFactor)>0.05f)
            {
                curScaleFactor = Mathf.Lerp(curScaleFactor,desiredDistance,
                    Time.deltaTime*zoomDampening);
                actScale();
            }
        }


        /// <summary>
        /// Sets enabled on every Renderer in obj and its children; a null obj does nothing.
        /// </summary>
        protected virtual void setGameObjectVisibleRecursively(GameObject obj, bool visible) {
            if (null != obj) {
                Component[] childList = null;
                childList = obj.GetComponentsInChildren(typeof(Renderer));
                foreach (Renderer comp in childList) {
                    comp.renderer.enabled = visible;
                }
            }
        }

        public virtual void Update() {
            if(isAllowGestureInput!=null && isAllowGestureInput())
            {
                // While ForceRedirect is true, all gesture input is ignored for the frame.
                if(WorldMergeMan.GetInstance().ForceRedirect)
                    return;
                // The clamp and soft-range easing only run with fewer than two touches, so a
                // two-finger gesture is never pulled back mid-gesture.
                if (Input.touches.Length < 2) {
                    if (curScaleFactor > GetMaxMaxScaleFactor()) {
                        curScaleFactor = GetMaxMaxScaleFactor();
                    }
                    else if (curScaleFactor < GetMinMinScaleFactor())
                    {
                        curScaleFactor = GetMinMinScaleFactor();
                    }
                    checkCameraScale();
                }
                // No touches or more than two: stored pair positions are zeroed, the zoom target
                // resyncs and any gesture is abandoned.
                if (Input.touches.Length <= 0 || Input.touches.Length > 2) {
                    if (gestureState == GESTURE_STATE_SCALE || gestureState == GESTURE_STATE_SCALE_NONE)
                        lastStateIsScale = true;

                    GameInput.oldPos1 = Vector2.zero;
                    GameInput.oldPos2 = Vector2.zero;
                    desiredDistance = curScaleFactor;
                    gestureState = GESTURE_STATE_NONE;
                }
                else if (isInvalidGestureInput != null) {
                    // Touches are only checked while idle: any touch outside viewRect or rejected
                    // by the callback drops the frame before a gesture starts, but once under way
                    // touches may leave the rect.
                    for (int i = 0; i < Input.touches.Length; i++ )
                    {
                        if (gestureState == GESTURE_STATE_NONE)
                        {
                            if (!viewRect.Contains(Input.touches[i].position) || isInvalidGestureInput(Input.touches[i].position))
                            {
                                return;
                            }
                        }
                    }

                    UpdateGestureState();
                    PerformActionByGesture();
                    // Recorded after acting, so next frame's move delta measures from this frame's
                    // position.
                    if (Input.touchCount == 1) {
                        Touch touch = Input.touches[0];
                        if (touch.phase == TouchPhase.Moved) {
                            lastTouchPos = touch.position;
                        }
                        else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
                            lastTouchPos = Vector2.zero;
                        }
                    }
                }
            }
        }

        protected void UpdateGestureState() {
            if (Input.touchCount == 1) {
                Touch curTouch = Input.touches[0];
                if (curTouch.phase == TouchPhase.Began) {
                    oneTouchBegin = true;
                    beginTouchPos = curTouch.position;
                    if (touchGestureCB != null) touchGestureCB();
                }
                // From idle, Began only calls onTouchBegin; the first Moved starts a drag; Ended
                // with oneTouchBegin set becomes a tap without any Moved frame.
                if (gestureState == GESTURE_STATE_NONE) {
                    if (curTouch.phase == TouchPhase.Began) {
                        onTouchBegin(curTouch);
                    }
                    else if (curTouch.phase == TouchPhase.Moved) {
                        onMoveBegin(curTouch);
                        gestureState = GESTURE_STATE_MOVE;
                    }
                    else if (curTouch.phase == TouchPhase.Ended && oneTouchBegin) {
                        gestureState = GESTURE_STATE_HIT;
                    }
                }
                else if (gestureState == GESTURE_STATE_MOVE) {
                    if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled) {
                        // Start (100,100), end (110,120): distance about 22.4, under 30, so it
                        // becomes a HIT and onMoveEnd is not called.
                        if (Vector2.Distance(curTouch.position, beginTouchPos) < MIN_MOVE_DISTANCE) {
                            gestureState = GESTURE_STATE_HIT;
                        }
                        else {
                            onMoveEnd(curTouch);
                            gestureState = GESTURE_STATE_NONE;
                        }
                    }
                }
                else if (gestureState == GESTURE_STATE_SCALE || gestureState == GESTURE_STATE_SCALE_NONE) {
                    // don't handle the move while they are scaling
                    gestureState = GESTURE_STATE_NONE;
                }
                // Cleared after the state checks so an Ended in this frame can still produce a HIT
                // above.
                if (curTouch.phase == TouchPhase.Ended || curTouch.phase == TouchPhase.Canceled)
                {
                    oneTouchBegin = false;
                }
            }
            else if (Input.touchCount == 2) {
                // onScaleBegin fires once on entering two-finger mode, and lastTouchPos is cleared
                // so a later one-finger drag does not measure from a stale position.
                if (gestureState != GESTURE_STATE_SCALE && gestureState != GESTURE_STATE_SCALE_NONE) {
                    lastTouchPos = Vector2.zero;
                    onScaleBegin(Input.GetTouch(0), Input.GetTouch(1));
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) {
                    gestureState = GESTURE_STATE_SCALE;
                }
                else {
                    gestureState = GESTURE_STATE_SCALE_NONE;
                }
            }
        }
    }
}
