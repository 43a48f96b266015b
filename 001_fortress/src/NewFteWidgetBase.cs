/*
 * Base for guide widgets: Begin stores the step's display data and makes the display manager
 * visible, and Done fires the completion callback the manager assigned.
 */
using fortress;
using fortress.Views.Common;
using System;

public abstract class NewFteWidgetBase : NGUIItem
{
    protected NewFteDisplayData mFteDisplayData;

    public System.Action onDoneDelegate;

    public virtual void Begin(NewFteDisplayData displayData)
    {
        mFteDisplayData = displayData;
        SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.Active(true);
    }

    protected virtual void Done()
    {
        if (onDoneDelegate != null) onDoneDelegate();
    }
}
