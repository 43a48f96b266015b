/*
 * Guide widget whose label is sized and placed over the traced object; clicking the label ends the
 * step through Done.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;
public class NewFteFlagIconNGUI : NewFteWidgetBase
{
    public static readonly string ResPath = "Prefabs/menu/NewFteNGUI/NewFteFlagIconNGUI";

    [SerializeField]
    private UILabel hintTextLab;

    public override void Begin(NewFteDisplayData displayData)
    {
        // Attached before base.Begin stores the data; it only calls Done, which invokes whatever
        // callback is set at click time.
        UIEventListener.Get(hintTextLab.gameObject).onClick = (GameObject go) =>
            {
                OnClickHintLabel();
            };
        base.Begin(displayData);

        SetBorderTexRect();

    }

    private void SetBorderTexRect()
    {
        if (mFteDisplayData.traceObjGo != null)
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(hintTextLab.transform, mFteDisplayData.traceObjGo.transform);
            hintTextLab.SetDimensions((int)bounds.size.x,(int)bounds.size.y);
            Vector3 pos = bounds.center;
            hintTextLab.transform.localPosition = pos;
        }
    }

    private void OnClickHintLabel()
    {
        Done();
    }

}
