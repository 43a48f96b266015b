/*
 * Guide step action that shows its widgets only in OnBeginDone, after the base handling has run,
 * and finishes the step when the display manager reports a widget done.
 */
using UnityEngine;

public class ActionShowDialogNGUI : FteStepActionNGUI
{
    public ActionShowDialogNGUI(NewFteDisplayData displayData)
        : base(displayData)
    {
    }

    public override void Begin(int fteID)
    {
        base.Begin(fteID);

    }

    protected override void OnBeginDone()
    {
        base.OnBeginDone();

        SingletonMonoBehaviour<NewFteDisplayMgrNGUI>.Instance.ShowFteWidget(
            displayData,
            () =>
            {
                Done();
            }
        );
    }
}
