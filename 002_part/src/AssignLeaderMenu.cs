/*
 * Popup for choosing a new alliance leader. On push it requests the member names and fills its
 * scroll list with AllianceLeaveItem rows. A row's Assign click reaches handleItemAction, which
 * asks Alliance to make that member the new chancellor. On success it shows a toast, closes this
 * popup and pops another menu. The list is cleared when another menu is pushed over the popup.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Array = UnityScript.Lang.Array;

[Serializable]
public class AssignLeaderMenu : PopMenu, IEventHandler
{
    public Texture2D line_texture;

    public Label l_name;

    public Label l_might;

    public ScrollList scroll_list;

    public AllianceLeaveItem ins_leadItem;

    public override void Init()
    {
        base.Init();
        btnClose.OnClick = buttonHandler;
        l_name.txt = fortress.Data.getArString("Common.Name");
        l_might.txt = fortress.Data.getArString("Common.Might");
        title.txt = fortress.Data.getArString("ResignAlliance.Assign_Leader");
        // Rows are copies of ins_leadItem, and their clicks come back to this menu through
        // itemDelegate.
        scroll_list.Init(ins_leadItem);
        scroll_list.itemDelegate = this;
    }

    public override void DrawTitle()
    {
        title.Draw();
    }

    public override void DrawItem()
    {
        l_name.Draw();
        l_might.Draw();
        scroll_list.Draw();
        btnClose.Draw();
    }

    public override void Update()
    {
        scroll_list.Update();
    }

    public override void OnPush(object param)
    {
        // The list is filled only in memberLoaded, when the names reply arrives; until then the
        // popup shows no rows.
        Alliance.getInstance().reqAllianceMemberNames(memberLoaded);
    }

    public override void OnPopOver()
    {
        scroll_list.Clear();
    }

    protected virtual void memberLoaded(Array list)
    {
        scroll_list.SetData(list);
    }

    public override void handleItemAction(string action, object param)
    {
        Alliance instance = Alliance.getInstance();
        // Each row's data is the member's hash. userId and displayName are coerced to strings when
        // they are stored as another type.
        object value = (param as HashObject)["userId"].Value;
        if (!(value is string))
        {
            value = Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string));
        }

        string userId = (string)value;
        object displayName = (param as HashObject)["displayName"].Value;
        if (!(displayName is string))
        {
            displayName = Boo.Lang.Runtime.RuntimeServices.Coerce(displayName, typeof(string));
        }

        // Success handling runs only through onLeaved, which is passed as the request's callback.
        instance.reqAllianceNewChancellor(userId, (string)displayName, 6, onLeaved);
    }

    private void buttonHandler(object param)
    {
        close();
    }

    private void onLeaved()
    {
        MenuMgr.getInstance().PushMessage(fortress.Data.getArString("ToastMsg.Alliance_AssignSucess"));
        close();
        MenuMgr.getInstance().PopMenu(string.Empty);
    }

    public override void DrawBackground()
    {
        base.DrawBackground();
        // The divider line is drawn at y 126, under the name and might header labels.
        drawTexture(line_texture, 20f, 126f, 550f, 17f);
    }
}
