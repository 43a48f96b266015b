/*
 * Guide widget that points an animated arrow at the traced object and lays a click area over that
 * object. The layout string picks the arrow texture and the side of the target it sits on, and the
 * arrow then bobs toward the target. A click on the area ends the step, while press events are
 * passed on to the traced object. The display manager calls Show, which hides the arrow, waits a
 * frame, then calls Begin, which enables it again.
 */
using fortress;
using fortress.Views.Common;
using UnityEngine;

public class NewFteGuideArrowNGUI : NewFteWidgetBase
{

    public static readonly string ResPath = "Prefabs/menu/NewFteNGUI/NewFteGuideArrowNGUI";

    /// <summary>
    /// Both the gap left between arrow and target and the length of the bob, so at the far end of
    /// the animation the arrow's edge just meets the target's edge.
    /// </summary>
    private readonly float ARROW_MOVE_DISTANCE = 10.0f;
    private readonly float ARROW_MOVE_TIME = 0.67f;

    [SerializeField]
    private UITexture arrowTexture;

    [SerializeField]
    private TweenPosition arrowAniCom;

    [SerializeField]
    private UIWidget clickAreaWidget;

    /// <summary>
    /// Holds the same data as mFteDisplayData from the base class.
    /// </summary>
    private NewFteDisplayData mDisplayData;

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
        mDisplayData = displayData;
        // SetArrowTexture makes the texture pixel perfect, SetArrowPos then uses its width and
        // height, and PlayArrowAnimation starts from the position SetArrowPos set, so this order
        // must be kept.
        InitClickArea();
        SetArrowTexture(mDisplayData.arrowLayout);
        SetArrowPos(mDisplayData.arrowLayout);
        PlayArrowAnimation(mDisplayData.arrowLayout);
    }

    private void InitClickArea()
    {
        if (mDisplayData.traceObjGo != null)
        {
            //计算NGUI最大的深度
            var allDependWidget = mDisplayData.traceObjGo.GetComponentsInChildren<UIWidget>();
            // Click area depth is set to the highest widget depth inside the traced object;
            // starting from 0 means negative depths still yield 0.
            int maxDepth = 0;
            if (allDependWidget != null)
            {
                foreach (var w in allDependWidget)
                {
                    if (w.depth > maxDepth)
                    {
                        maxDepth = w.depth;
                    }
                }
            }
            clickAreaWidget.depth = maxDepth;

            // Bounds are measured in the click area's parent space, which is the space its
            // localPosition is set in.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(clickAreaWidget.transform.parent, mDisplayData.traceObjGo.transform);

            clickAreaWidget.SetDimensions((int)bounds.size.x + 32, (int)bounds.size.y + 32);
            clickAreaWidget.transform.localPosition = bounds.center;

            // Press state is forwarded with SendMessage so the traced object's own OnPress
            // handlers still react while this area takes the input; the click only ends the step.
            UIEventListener.Get(clickAreaWidget.gameObject).onPress = (GameObject go, bool isPress) =>
                {
                    if (mDisplayData.traceObjGo != null)
                    {
                        mDisplayData.traceObjGo.SendMessage("OnPress", isPress, SendMessageOptions.DontRequireReceiver);
                    }
                };
            UIEventListener.Get(clickAreaWidget.gameObject).onClick = (GameObject go) =>
                {
                    Done();
                };
        }
    }

    private void SetArrowTexture(string layout)
    {
        arrowTexture.enabled = true;
        // An unknown layout keeps whatever texture was set before, but the texture is still
        // enabled and resized.
        switch (layout)
        {
            case NewFteConstants.GUILayout.ArrowUpwards:
                arrowTexture.mainTexture = TextureMgrCS.instance().LoadTexture("pointing_up", TextureType.FTE);
                break;
            case NewFteConstants.GUILayout.ArrowDownwards:
                arrowTexture.mainTexture = TextureMgrCS.instance().LoadTexture("pointing_down", TextureType.FTE);
                break;
            case NewFteConstants.GUILayout.ArrowLeftwards:
                arrowTexture.mainTexture = TextureMgrCS.instance().LoadTexture("pointing_left", TextureType.FTE);
                break;
            case NewFteConstants.GUILayout.ArrowRightwards:
                arrowTexture.mainTexture = TextureMgrCS.instance().LoadTexture("pointing_right", TextureType.FTE);
                break;
        }
        arrowTexture.MakePixelPerfect();
    }

    private void SetArrowPos(string layout)
    {
        Vector3 pos = Vector3.zero;
        Bounds bounds = new Bounds();
        if (mDisplayData.traceObjGo != null)
        {
            bounds = NGUIMath.CalculateRelativeWidgetBounds(arrowTexture.transform.parent, mDisplayData.traceObjGo.transform);
        }

        // Each case puts the arrow centre half its size plus ARROW_MOVE_DISTANCE beyond the side
        // opposite its pointing direction: Upwards with a target bottom edge of -20 and arrow
        // height 64 gives y = -20 - 32 - 10 = -62. With no traced object or an unknown layout the
        // arrow keeps its position.
        switch (layout)
        {
            case NewFteConstants.GUILayout.ArrowUpwards:
                if (mDisplayData.traceObjGo != null)
                {
                    pos.x = bounds.center.x;
                    pos.y = bounds.min.y - 0.5f * arrowTexture.height - ARROW_MOVE_DISTANCE;
                    arrowTexture.transform.localPosition = pos;
                }
                break;
            case NewFteConstants.GUILayout.ArrowDownwards:
                if (mDisplayData.traceObjGo != null)
                {
                    pos.x = bounds.center.x;
                    pos.y = bounds.max.y + 0.5f * arrowTexture.height + ARROW_MOVE_DISTANCE;
                    arrowTexture.transform.localPosition = pos;
                }
                break;
            case NewFteConstants.GUILayout.ArrowLeftwards:
                if (mDisplayData.traceObjGo != null)
                {
                    pos.x = bounds.max.x + 0.5f * arrowTexture.width + ARROW_MOVE_DISTANCE;
                    pos.y = bounds.center.y;
                    arrowTexture.transform.localPosition = pos;
                }
                break;
            case NewFteConstants.GUILayout.ArrowRightwards:
                if (mDisplayData.traceObjGo != null)
                {
                    pos.x = bounds.min.x - 0.5f * arrowTexture.width - ARROW_MOVE_DISTANCE;
                    pos.y = bounds.center.y;
                    arrowTexture.transform.localPosition = pos;
                }
                break;
        }
    }

    private void ArrowTweenPlay(Vector3 toPos)
    {
        if (arrowAniCom == null)
        {
            arrowAniCom = arrowTexture.GetComponent<TweenPosition>();
        }
        // Starts from the current position, so SetArrowPos must run first; PingPong bobs back and
        // forth, each way taking ARROW_MOVE_TIME seconds.
        arrowAniCom.from = arrowTexture.transform.localPosition;
        arrowAniCom.to = toPos;
        arrowAniCom.duration = ARROW_MOVE_TIME;
        arrowAniCom.style = UITweener.Style.PingPong;
        arrowAniCom.ResetToBeginning();
        arrowAniCom.Play();
    }

    private void PlayArrowAnimation(string layout)
    {
        // Moves the arrow ARROW_MOVE_DISTANCE in its pointing direction: the Upwards example goes
        // from -62 to -52, where its top edge, -52 + 32, meets the target's bottom edge at -20.
        switch (layout)
        {
            case NewFteConstants.GUILayout.ArrowUpwards:
                ArrowTweenPlay(arrowTexture.transform.localPosition + new Vector3(0, ARROW_MOVE_DISTANCE, 0));
                break;
            case NewFteConstants.GUILayout.ArrowDownwards:
                ArrowTweenPlay(arrowTexture.transform.localPosition + new Vector3(0, -ARROW_MOVE_DISTANCE, 0));
                break;
            case NewFteConstants.GUILayout.ArrowLeftwards:
                ArrowTweenPlay(arrowTexture.transform.localPosition + new Vector3(-ARROW_MOVE_DISTANCE, 0, 0));
                break;
            case NewFteConstants.GUILayout.ArrowRightwards:
                ArrowTweenPlay(arrowTexture.transform.localPosition + new Vector3(ARROW_MOVE_DISTANCE, 0, 0));
                break;
        }
    }

    public override void Show()
    {
        base.Show();
        // Keeps the arrow hidden between Show and Begin, so it does not appear at an old position
        // during the frame the manager waits.
        arrowTexture.enabled = false;
    }

}
