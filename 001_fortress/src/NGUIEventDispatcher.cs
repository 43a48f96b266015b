/*
 * Raises plain click and widget-click C# events for subscribers; each trigger method does nothing
 * when no handler is attached, and ClickWidget also skips a null widget.
 */
using UnityEngine;

public class NGUIEventDispatcher : MonoBehaviour
{
    public event System.Action OnClick;
    public event System.Action<UIWidget> OnClickUIWidget;

    public void Click()
    {
        if (OnClick != null)
        {
            this.OnClick();
        }
    }

    public void ClickWidget(UIWidget widget)
    {
        if (widget != null && OnClickUIWidget != null)
        {
            this.OnClickUIWidget(widget);
        }
    }
}
