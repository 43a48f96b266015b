/*
 * Guide widget that draws a padded border over the traced object and slowly pulses its alpha. Show
 * hides the border; Begin enables, sizes and places it only when a traced object exists, and then
 * starts the tween.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;

public class NewFteHighlightBorderNGUI : NewFteWidgetBase
{
    public static readonly string ResPath = "Prefabs/menu/NewFteNGUI/NewFteHighlightBorderNGUI";

    private readonly float BORDER_ALPHA_TO = 0.9f;
    private readonly float ALPHA_ANI_TIME = 10.0f;

    [SerializeField]
    private UITexture borderTexture;

    [SerializeField]
    private TweenAlpha borderAlphaTween;

    public override void Begin(NewFteDisplayData displayData)
    {
        base.Begin(displayData);

        SetBorderTexRect();

        PlayBorderAnimation();
    }

    private void SetBorderTexRect()
    {
        if (mFteDisplayData.traceObjGo != null)
        {
            var allDependWidget = mFteDisplayData.traceObjGo.GetComponentsInChildren<UIWidget>();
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
            borderTexture.enabled = true;
            // Takes the highest widget depth found in the traced object, with 0 as the floor.
            borderTexture.depth = maxDepth;

            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(borderTexture.transform.parent, mFteDisplayData.traceObjGo.transform);

            // Adds 32 units of padding in total, 16 per side, around bounds measured in the
            // border's parent space.
            borderTexture.SetDimensions((int)bounds.size.x + 32, (int)bounds.size.y + 32);
            borderTexture.transform.localPosition = bounds.center;
        }
    }

    private void BorderAlaphaTweenPlay(float toAlpha)
    {
        // Uses the assigned tween, else one on the texture, else adds a new one, so the tween
        // exists for the setup below.
        if (borderAlphaTween == null)
        {
            borderAlphaTween = borderTexture.GetComponent<TweenAlpha>();
        }
        if (borderAlphaTween == null)
        {
            borderAlphaTween = borderTexture.gameObject.AddComponent<TweenAlpha>();
        }
        borderAlphaTween.from = 1f;
        borderAlphaTween.to = toAlpha;
        borderAlphaTween.duration = ALPHA_ANI_TIME; ;
        // Fades from fully opaque to 0.9 and back, each way taking ALPHA_ANI_TIME seconds.
        borderAlphaTween.style = UITweener.Style.PingPong;
        borderAlphaTween.ResetToBeginning();
        borderAlphaTween.Play();
    }

    private void PlayBorderAnimation()
    {
        BorderAlaphaTweenPlay(BORDER_ALPHA_TO);
    }

    public override void Show()
    {
        base.Show();
        borderTexture.enabled = false;
    }

}
