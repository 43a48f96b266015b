/*
 * Guide step action that shows its widgets as soon as the step begins, not after OnBeginDone, and
 * finishes the step when the display manager reports a widget done.
 */
using UnityEngine;

public class ActionDragIndicatorNGUI : FteStepActionNGUI
{
    public ActionDragIndicatorNGUI(NewFteDisplayData displayData)
        : base(displayData)
    {
    }

    public override void Begin(int fteID)
    {
        base.Begin(fteID);

        SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.ShowFteWidget(
            displayData,
            () =>
            {
                Done();
            }
        );
    }

    protected override void OnBeginDone()
    {
        base.OnBeginDone();
    }

}
