/*
 * Singleton that owns the guide overlay: it loads a render prefab as a child, lazily creates each
 * guide widget under it, and shows the widgets that a step's display data asks for. InitRender
 * must have run before any widget is created, because the widgets' parent transform comes from it.
 * Showing runs as a coroutine that waits a frame, then shows and begins each requested widget and
 * hands the caller's completion callback to the widget whose Done ends the step. Visibility is a
 * separate flag set by Active, which each widget's Begin turns on, and Draw renders the overlay
 * only while that flag is set.
 */
using UnityEngine;
using System.Collections;
using fortress;
using fortress.Views.Common;

public class NewFteDisplayMgrNGUI : SingletonMonoBehaviour<NewFteDisplayMgrNGUI>
{

    /// <summary>
    /// Parent for every lazily created widget; null until InitRender loads the prefab, so the
    /// widget properties below depend on it.
    /// </summary>
    private Transform mFteRenderTf;

    private NewFteRender mRender;

    /// <summary>
    /// Set only through Active; gates Draw and is what IsFteWidgetShow reports.
    /// </summary>
    private bool mIsVisable;

    private NewFteDialogNGUI mDialogCom;

    /// <summary>
    /// Each property like this creates its widget from its prefab path on first use and reuses that
    /// instance afterwards, so successive steps share one widget.
    /// </summary>
    private NewFteDialogNGUI DialogCom
    {
        get
        {
            if (mDialogCom == null)
            {
                mDialogCom = NGUIItem.CreateNGUIItem(mFteRenderTf, NewFteDialogNGUI.ResPath) as NewFteDialogNGUI;
            }
            return mDialogCom;
        }
    }

    private NewFteFlagIconNGUI mFlagIconCom;

    private NewFteFlagIconNGUI FlagIconCom
    {
        get
        {
            if (mFlagIconCom == null)
            {
                mFlagIconCom = NGUIItem.CreateNGUIItem(mFteRenderTf, NewFteFlagIconNGUI.ResPath) as NewFteFlagIconNGUI;
            }
            return mFlagIconCom;
        }
    }

    private NewFteGuideArrowNGUI mGuideArrowCom;

    private NewFteGuideArrowNGUI GuideArrowCom
    {
        get
        {
            if (mGuideArrowCom == null)
            {
                mGuideArrowCom = NGUIItem.CreateNGUIItem(mFteRenderTf, NewFteGuideArrowNGUI.ResPath) as NewFteGuideArrowNGUI;
            }
            return mGuideArrowCom;
        }
    }

    private NewFteHighlightBorderNGUI mHighLightBorderCom;

    private NewFteHighlightBorderNGUI HighLightBorderCom
    {
        get
        {
            if (mHighLightBorderCom == null)
            {
                mHighLightBorderCom = NGUIItem.CreateNGUIItem(mFteRenderTf, NewFteHighlightBorderNGUI.ResPath) as NewFteHighlightBorderNGUI;
            }
            return mHighLightBorderCom;
        }
    }

    private NewFteDragIndicatorNGUI mDragIndicatorCom;

    private NewFteDragIndicatorNGUI DragIndicatorCom
    {
        get
        {
            if (mDragIndicatorCom == null)
            {
                mDragIndicatorCom = NGUIItem.CreateNGUIItem(mFteRenderTf, NewFteDragIndicatorNGUI.ResPath) as NewFteDragIndicatorNGUI;
            }
            return mDragIndicatorCom;
        }
    }

    private NewFteWidgetBase mCurFteWidget;

    protected override void Init()
    {
        gameObject.layer = LayerMask.NameToLayer("NGUIFte");
    }

    private void InitRender()
    {
        // Loads and instantiates the render prefab once; if the resource is missing, mRender stays
        // null and DoShowFteWidget exits without showing anything.
        if (mRender == null)
        {
            var asset = Resources.Load("Prefabs/menu/NewFteNGUI/NewFteNGUIRender") as GameObject;
            if (asset != null)
            {
                mFteRenderTf = NGUITools.AddChild(this.gameObject, asset).transform;
                mRender = mFteRenderTf.GetComponent<NewFteRender>();
                if (mRender != null)
                {
                    mRender.Init();
                }
            }
        }
    }

    public void Active(bool isActive)
    {
        mIsVisable = isActive;
        NGUITools.SetActiveSelf(this.gameObject, isActive);
    }

    public void ShowFteWidget(NewFteDisplayData displayData, System.Action onDoneDelegate)
    {
        InitRender();

        // The work runs on a coroutine host, so this returns before any widget is shown.
        CoHelper.Instance.StartCo(DoShowFteWidget(displayData, onDoneDelegate));
    }

    private IEnumerator DoShowFteWidget(NewFteDisplayData displayData, System.Action onDoneDelegate)
    {
        yield return null;

        if (mRender == null)
        {
            yield break;
        }

        // Widget that receives the completion callback. The arrow is checked after the dialog, so
        // when both are requested the arrow's click ends the step and the dialog gets no callback.
        NewFteWidgetBase handleWidget = null;

        if (displayData.hasDialog)
        {
            DialogCom.Show();
            DialogCom.Begin(displayData);
            handleWidget = DialogCom;
        }
        if (displayData.hasArrow)
        {
            GuideArrowCom.Show();
            // Waits a frame after Show, then rechecks the backing field because the widget may
            // have been destroyed in that frame; if so the coroutine stops and no callback is
            // attached.
            yield return null;
            if (mGuideArrowCom == null) yield break;
            GuideArrowCom.Begin(displayData);
            handleWidget = GuideArrowCom;
        }
        // The highlight border never becomes handleWidget, so it cannot end the step.
        if (displayData.hasHighlight)
        {
            HighLightBorderCom.Show();
            yield return null;
            if (mHighLightBorderCom == null) yield break;
            HighLightBorderCom.Begin(displayData);
        }
        if (displayData.hasDragIndicator)
        {
            DragIndicatorCom.Show();
            DragIndicatorCom.Begin(displayData);
            // The drag indicator gets the callback directly, apart from handleWidget, so a step
            // with both an arrow and a drag indicator can be ended by either.
            DragIndicatorCom.onDoneDelegate = onDoneDelegate;
        }

        if (handleWidget != null)
        {
            handleWidget.onDoneDelegate = onDoneDelegate;
        }
    }

    /// <summary>
    /// Hides the dialog, arrow and highlight widgets that exist and clears their callbacks, so a
    /// hidden widget cannot complete a later step; widgets never created are skipped, not created.
    /// </summary>
    public void HideFteWidget()
    {
        if (mDialogCom != null)
        {
            mDialogCom.Hide();
            mDialogCom.onDoneDelegate = null;
        }

        if (mGuideArrowCom != null)
        {
            mGuideArrowCom.Hide();
            mGuideArrowCom.onDoneDelegate = null;
        }

        if (mHighLightBorderCom != null)
        {
            mHighLightBorderCom.Hide();
            mHighLightBorderCom.onDoneDelegate = null;
        }
    }

    /// <summary>
    /// Creates the render on demand, since the mask may be toggled before any widget has been
    /// shown.
    /// </summary>
    public void EnableScreenMask(bool enable)
    {
        if (mRender == null)
        {
            InitRender();
        }
        mRender.EnableScreenMask(enable);
    }

    /// <summary>
    /// Reports the visibility flag, not whether a particular widget is on screen.
    /// </summary>
    public bool IsFteWidgetShow()
    {
        return mIsVisable;
    }

    public void Draw()
    {
        // Does nothing while hidden, so callers may invoke it every frame.
        if (!mIsVisable) return;
        if (mRender != null)
        {
            mRender.Draw();
        }
    }

    public void Free()
    {
        Destroy(this.gameObject);
    }
}
