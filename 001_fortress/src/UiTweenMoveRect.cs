/*
 * Slides an NGUI rect in from or out past one screen edge with iTween, always measured from the
 * local position first seen. Move detaches the rect's anchors and computes its start and end
 * points from the root width or height. It stores the finish callback and deactivation flag, then
 * starts the tween. When the tween ends, iTween calls MoveComplete by name, which may reset and
 * hide the object before invoking the stored callback. MoveIn and MoveOut use inspector defaults
 * and raise the FinishIn or FinishOut event through NGUIEventDelegate.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIRect))]
public class UiTweenMoveRect : MonoBehaviour
{
    public static readonly string IN_EVENT_NAME = "FinishIn";
    public static readonly string OUT_EVENT_NAME = "FinishOut";

    [SerializeField]
    private bool deactiveAfterOut = false;
                               
    [SerializeField]
    private UIWidget.Pivot defaultInDirection = UIWidget.Pivot.Left;
                 
    [SerializeField]
    private UIWidget.Pivot defaultOutDirection = UIWidget.Pivot.Right;

    [SerializeField]
    private float defaultInterval = 0.5f;

    /// <summary>
    /// This is nullable so the first read of OriginalPosition captures localPosition once. Every
    /// later move and reset is measured from that captured point.
    /// </summary>
    private Vector3? _originalPosition;

    private Transform _cachedTransform;

    private UIRect _uiRect;

    private float _rootWidth;
    
    private float _rootHeight;

    private System.Action<UiTweenMoveRect> _finishAction;

    private bool _deactiveWhenFinish;

    private Camera uiCamera = null;

    private Vector3 OriginalPosition
    {
        get { return (_originalPosition ?? (_originalPosition = transform.localPosition)).Value; }
    }

    private Transform CachedTransform
    {
        get { return _cachedTransform ?? (_cachedTransform = transform); }
    }

    private UIRect UiRect
    {
        get { return _uiRect ?? (_uiRect = GetComponent<UIRect>()); }
    }

    public float RootWidth 
    { 
        // A width of zero or less falls back to the screen-size constant. So does the unset
        // default.
        get { return _rootWidth > 0 ? _rootWidth : UIConstants.SCREEN_WIDTH; }
        set { _rootWidth = value; }
    }

    private float RootHeight 
    { 
        get { return _rootHeight > 0 ? _rootHeight : UIConstants.SCREEN_HEIGHT; }
        set { _rootHeight = value; }
    }

    /// <summary>
    /// 默认的in out动画时长
    /// </summary>
    public float DefaultInterfal
    {
        get { return defaultInterval; }
    }

    public void Move(UIWidget.Pivot moveDirection, bool isOut, bool resetWhenBeginning, System.Action<UiTweenMoveRect> finishAction, bool deactiveWhenFinish, float interval)
    {
        // Clearing the anchors keeps anchor updates from overriding the position that the tween
        // sets.
        UiRect.SetAnchor((Transform)null);

        var startPosition = OriginalPosition;
        var targerPosition = OriginalPosition;

        // These live in fields, so a second Move before the first finishes replaces what the
        // pending completion will read.
        _finishAction = finishAction;
        _deactiveWhenFinish = deactiveWhenFinish;

        // For an out move the target shifts one root size in the travel direction. For example,
        // Left with width 1280 from x=0 ends at x=-1280. An in move ends at the original position.
        // A non-edge pivot such as Center throws ArgumentOutOfRangeException.
        if (isOut)
        {
            switch (moveDirection)
            {
                case UIWidget.Pivot.Top:
                    targerPosition.y += RootHeight;
                    break;

                case UIWidget.Pivot.Bottom:
                    targerPosition.y -= RootHeight;
                    break;

                case UIWidget.Pivot.Left:
                    targerPosition.x -= RootWidth;
                    break;

                case UIWidget.Pivot.Right:
                    targerPosition.x += RootWidth;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("moveDirection");
            }
        }

        // Without a reset, the tween starts wherever the rect currently is. An out move with a
        // reset first jumps back to the original position.
        if (resetWhenBeginning)
        {
            if (!isOut)
            {
                // An in move starts on the side opposite its travel direction. For example, Left
                // with width 1280 starts at x=1280 and travels to 0.
                switch (moveDirection)
                {
                    case UIWidget.Pivot.Top:
                        startPosition.y -= RootHeight;
                        break;

                    case UIWidget.Pivot.Bottom:
                        startPosition.y += RootHeight;
                        break;

                    case UIWidget.Pivot.Left:
                        startPosition.x += RootWidth;
                        break;

                    case UIWidget.Pivot.Right:
                        startPosition.x -= RootWidth;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("moveDirection");
                }
            }
            CachedTransform.localPosition = startPosition;
        }

        // After interval seconds, iTween sends MoveComplete by name to this same object.
        iTween.MoveTo(gameObject, iTween.Hash("position", targerPosition,
                                            "islocal", true,
                                            "time", interval,
                                            "oncomplete", "MoveComplete",
                                            "oncompletetarget", gameObject));
    }

    // Over the default time; an out move deactivates the rect at its end, as the Move*Out ones do.
    public void Move(UIWidget.Pivot moveDirection, bool isOut, bool resetWhenBeginning, System.Action<UiTweenMoveRect> finishAction)
    {
        Move(moveDirection, isOut, resetWhenBeginning, finishAction, isOut, defaultInterval);
    }

    public void MoveLeftIn(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Left, false, true, finishAction, false, interval);
    }

    public void MoveRightIn(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Right, false, true, finishAction, false, interval);
    }

    public void MoveTopIn(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Top, false, true, finishAction, false, interval);
    }

    public void MoveBottomIn(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Bottom, false, true, finishAction, false, interval);
    }

    public void MoveLeftOut(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Left, true, true, finishAction, true, interval);
    }

    public void MoveRightOut(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Right, true, true, finishAction, true, interval);
    }

    public void MoveTopOut(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Top, true, true, finishAction, true, interval);
    }

    public void MoveBottomOut(System.Action<UiTweenMoveRect> finishAction, float interval)
    {
        Move(UIWidget.Pivot.Bottom, true, true, finishAction, true, interval);
    }

    public void MoveIn()
    {
        // An inactive object would not run the tween, so it is activated first.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        Move(defaultInDirection, false, true, DefaultMoveInFinishAction, false, defaultInterval);
    }

    public void MoveOut()
    {
        // Unlike the Move*Out methods, whether this hides the rect depends on the inspector's
        // deactiveAfterOut.
        Move(defaultOutDirection, true, true, DefaultMoveOutFinishAction, deactiveAfterOut, defaultInterval);
    }

    public void ResetPosition()
    {
        gameObject.transform.localPosition = OriginalPosition;
    }

    /// <summary>
    /// Hiding snaps the rect back to its original position first, so the next in move starts from a
    /// known point. The callback runs after hiding, so it sees the object inactive.
    /// </summary>
    protected void MoveComplete()
    {
        if (_deactiveWhenFinish)
        {
            gameObject.transform.localPosition = OriginalPosition;
            gameObject.SetActive(false);
        }

        if (_finishAction != null)
            _finishAction(this);
    }

    private void DefaultMoveInFinishAction(UiTweenMoveRect rect)
    {
        // The rect argument is ignored, and the event is raised on this object.
        NGUIEventDelegate.TriggerEvent(gameObject, IN_EVENT_NAME);
    }

    private void DefaultMoveOutFinishAction(UiTweenMoveRect rect)
    {
        NGUIEventDelegate.TriggerEvent(gameObject, OUT_EVENT_NAME);
    }
}
