/*
 * Guide widget that teaches a drag and drop: it places a press area over the traced object, moves
 * that object with the pointer, and ends the step when the object is released inside the drop
 * target's bounds. The target is found by a dotted path resolved against an open NGUI menu. Its
 * bounds, the press area and the looping hint animation are all worked out in this widget's local
 * space. Releasing outside the target brings the hint animation back so the player can try again.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;

public class NewFteDragIndicatorNGUI : NewFteWidgetBase
{
    public static readonly string ResPath = "Prefabs/menu/NewFteNGUI/NewFteDragIndicatorNGUI";

    private readonly float DRAG_MOVE_TIME = 1.0f;

    [SerializeField]
    private GameObject hintGo;

    [SerializeField]
    private UILabel hintTextLab;

    [SerializeField]
    private UIWidget dragColliderArea;

    [SerializeField]
    private UITexture dragInTargetHintTex;

    [SerializeField]
    private TweenPosition dragHintTween;

    private UIRoot mRoot;

    /// <summary>
    /// Captured in Init before any drag, so the hint animation starts from where the object was,
    /// even after it has been moved.
    /// </summary>
    private Vector3 mTraceObjOriginPos;

    /// <summary>
    /// Empty bounds centred at the origin until a target is resolved.
    /// </summary>
    private Bounds mDragTargetArea = new Bounds();

    private Vector3 mTargetPos;

    public override void Begin(NewFteDisplayData displayData)
    {
        base.Begin(displayData);

        Init(displayData);
    }

    protected override void Done()
    {
        base.Done();
    }

    private void Init(NewFteDisplayData displayData)
    {
        // Needed for pixelSizeAdjustment when converting drag deltas to local units.
        mRoot = NGUITools.FindInParents<UIRoot>(this.CacheGo);

        if (mFteDisplayData.traceObjGo != null)
        {
            mTraceObjOriginPos = mFteDisplayData.traceObjGo.transform.localPosition;
        }

        hintTextLab.text = mFteDisplayData.indicateText;

        // The drop target must be resolved before ShowDragHintGo, because the hint animation reads
        // mTargetPos.
        InitDragColliderArea();
        InitDropTargetInfo();
        InitDragEvt();

        ShowDragHintGo();
    }

    private void InitDragColliderArea()
    {
        if (mFteDisplayData.traceObjGo != null)
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform, mFteDisplayData.traceObjGo.transform);
            dragColliderArea.transform.localPosition = bounds.center;
            // Pads the press area by 32 units in total, 16 per side: a traced object of 100 by 40
            // gives a 132 by 72 area centred on it.
            dragColliderArea.SetDimensions((int)bounds.size.x + 32, (int)bounds.size.y + 32);
            dragColliderArea.transform.localPosition = bounds.center;
        }
    }

    private void InitDropTargetInfo()
    {
        // A path "Menu.Panel.Button" gives menu "Menu" and the child path Panel, Button, taken
        // from index 1 for Length - 1 entries.
        string[] paths = mFteDisplayData.dragDroppedTargetName.Split(NewFteConstants.TraceObjPath_Separator);
        if (paths.Length == 0) return;

        string firstWinName = paths[0];
        NGUIMenuPane firstWin = MenuMgrCS.getInstance().GetNGUIMenu(firstWinName);
        // If the menu is not open, the target bounds and mTargetPos keep their defaults.
        if (firstWin != null)
        {
            GameObject targetGo = UtilityTools.FindChildGameObject(firstWin.gameObject, UtilityTools.SubArray<string>(paths, 1, paths.Length - 1));
            // A missing child is logged and thrown, which aborts Begin before the drag events are
            // attached.
            if (null == targetGo)
            {
                Global.Log("traceObjName:" + mFteDisplayData.dragDroppedTargetName);
                throw new System.NullReferenceException("Hi, do you write a wrong traceObjName:" + mFteDisplayData.dragDroppedTargetName);
            }

            mDragTargetArea = NGUIMath.CalculateRelativeWidgetBounds(this.transform, targetGo.transform);
            mTargetPos = mDragTargetArea.center;
            InitDragInTargetHintTex(mDragTargetArea);
        }
    }

    private void InitDragEvt()
    {
        UIEventListener.Get(dragColliderArea.gameObject).onPress = (GameObject go, bool isPress) =>
            {
                // Pressing hides the hint; releasing either ends the step when the object lies
                // inside the target or shows the hint again.
                if (isPress)
                {
                    HideDragHintGo();
                }
                else
                {
                    if (IsDragIntoTargetArea())
                    {
                        Done();
                    }
                    else
                    {
                        ShowDragHintGo();
                    }
                }
            };

        UIEventListener.Get(dragColliderArea.gameObject).onDrag = (GameObject go, Vector2 dragDelta) =>
            {
                if (mFteDisplayData.traceObjGo != null)
                {
                    // Drag deltas are in screen pixels; multiplying by pixelSizeAdjustment turns
                    // them into UIRoot units so the object follows the pointer at any resolution.
                    // Only the traced object moves; the press area stays where it was placed.
                    mFteDisplayData.traceObjGo.transform.localPosition += (Vector3)dragDelta * mRoot.pixelSizeAdjustment;
                }
                // Called for its side effect of toggling the in-target highlight while dragging.
                IsDragIntoTargetArea();
            };
    }

    private void InitDragInTargetHintTex(Bounds targetBounds)
    {
        // Padded by 32 units like the press area, and hidden until the object enters the target.
        dragInTargetHintTex.SetDimensions((int)targetBounds.size.x + 32, (int)targetBounds.size.y + 32);
        dragInTargetHintTex.transform.localPosition = targetBounds.center;
        dragInTargetHintTex.enabled = false;
    }

    /// <summary>
    /// Tests the object's local position, a single point, against bounds measured relative to this
    /// widget, so both must share one parent space. Without a traced object (not found yet) it is
    /// never in the target.
    /// </summary>
    private bool IsDragIntoTargetArea()
    {
        if (mFteDisplayData.traceObjGo != null && mDragTargetArea.Contains(mFteDisplayData.traceObjGo.transform.localPosition))
        {
            dragInTargetHintTex.enabled = true;
            return true;
        }
        else
        {
            dragInTargetHintTex.enabled = false;
            return false;
        }
    }

    private void ShowDragHintGo()
    {
        NGUITools.SetActive(hintGo, true);
        PlayDragAnimation();
    }

    private void HideDragHintGo()
    {
        NGUITools.SetActive(hintGo, false);
    }

    private void PlayDragAnimation()
    {
        if (dragHintTween == null)
        {
            // Falls back to the tween on the label's parent when none is assigned in the prefab.
            dragHintTween = hintTextLab.transform.parent.GetComponent<TweenPosition>();
        }

        dragHintTween.from = mTraceObjOriginPos;
        dragHintTween.to = mTargetPos;
        dragHintTween.duration = DRAG_MOVE_TIME;
        // Runs from the object's original position to the target centre over DRAG_MOVE_TIME
        // seconds, then restarts from the start.
        dragHintTween.style = UITweener.Style.Loop;
        dragHintTween.ResetToBeginning();
        dragHintTween.Play();
    }
}
