/*
 * Shows a dialog that lists speed-up props in a scroll list, with each row built from the
 * ins_propItem template. The list is refilled from Prop's speed-up list each time the dialog is
 * pushed, and the close button pops the menu.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PropUseDialog : Menu
{
    public Label l_title;
    public Label l_time;
    public ScrollList propScroll;
    public Button btn_close;
    public PropItem ins_propItem;
    public PropUseDialog()
    {
    }
    public override void Awake()
    {
        base.Awake();
        Init();
    }
    public override void Init()
    {
        propScroll.Init(ins_propItem);
        btn_close.OnClick = buttonClick;
    }
    public override void DrawItem()
    {
        propScroll.Draw();
        l_title.Draw();
        l_time.Draw();
        btn_close.Draw();
    }
    public override void Update()
    {
        propScroll.Update();
    }
    public override void OnPush(object param)
    {
        UnityScript.Lang.Array arr = Prop.getInstance().getSpeedUpPropList();
        propScroll.SetData(arr);
    }
    public override void DrawBackground()
    {
        if(background)
        {
            // Stretches the whole background texture over the dialog's size and applies the menu's
            // rotation.
            DrawTextureClipped(background, new Rect(0, 0, background.width, background.height), new Rect(0, 0, rect.width, rect.height), rotation);
        }
    }
    public virtual void buttonClick(object clickParam)
    {
        // Closes the dialog through the menu manager; the click param is ignored.
        MenuMgr.instance.PopMenu(string.Empty);
    }
}
