/*
 * Draws one conquered wild as a row of labels with an abandon button and a locate button.
 * SetRowData stores the row's item and fills the labels from it. The locate button closes the top
 * menu and moves the map to the wild's coordinates. Abandon asks for confirmation, then sends the
 * abandon request and closes the menu. On success it shows a toast and makes the castle menu's
 * conquer content reload its list.
 */
using System;

[System.Serializable]
public class ConquertItem : ListItem {
    public Label labelTypeAndCoor;
    public Label labelLevel;
    public Label labelStatus;
    public Label labelPosition;
    public Label labelDivideline;
    public Button btnAbandon;
    public SimpleButton btnPositionWild;
    private CityCastle.ConquerItem conquerItem;
    
    public override void Init() {
        // Init must run before any click, and SetRowData before any handler, because the handlers
        // read conquerItem.
        btnPositionWild.OnClick = new System.Action(this.handlePositionWild);
        ((UIObject)btnAbandon).OnClick = new System.Action(this.handleAbandon);
    }
    
    private void handlePositionWild() {
        MenuMgr.getInstance().PopMenu("");
        GameMain.instance().gotoMap(conquerItem.xCoor, conquerItem.yCoor);
    }
    
    public override int Draw() {
        // Inside the group, the child widgets are placed relative to this row's rect.
        UnityEngine.GUI.BeginGroup(rect);
        labelDivideline.Draw();
        labelTypeAndCoor.Draw();
        labelPosition.Draw();
        labelLevel.Draw();
        labelStatus.Draw();
        btnAbandon.Draw();
        // The locate button is drawn with a translucent black tint, and the saved color is
        // restored so later widgets are not tinted.
        var color_save = UnityEngine.GUI.color;
        UnityEngine.GUI.color = new UnityEngine.Color(0, 0, 0, 0.4f);
        btnPositionWild.Draw();
        UnityEngine.GUI.color = color_save;
        UnityEngine.GUI.EndGroup();
        return 0;
    }
    
    private void handleAbandon() {
        MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Common.SureAbandon"), string.Empty, new ActionCallable(new System.Action(confirmAbandon)), null);
    }
    
    private void confirmAbandon() {
        Attack.instance().wildernessAbandon(conquerItem.id, conquerItem.xCoor, conquerItem.yCoor, new ActionCallable(new System.Action<object>(this.successFunc)));
        MenuMgr.instance.PopMenu("");
    }
    
    private void successFunc(object result) {
        MenuMgr.instance.PushMessage(fortress.Data.getArString("ToastMsg.AbandonWildSuccess"));
        (MenuMgr.instance.GetMenu("NewCastleMenu") as NewCastleMenu).conquerContent.setData(null);
    }
    
    public override void SetRowData(object _data) {
        conquerItem = (_data as CityCastle.ConquerItem);
        labelTypeAndCoor.txt = conquerItem.tileName;
		// Formats the coordinates, so x 12 and y 34 give "(12,34)".
		labelPosition.txt = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("(", conquerItem.xCoor), ","), conquerItem.yCoor), ")");
        labelLevel.txt = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("(", fortress.Data.getArString("Common.Lv")), " "), conquerItem.level), ")");
        labelStatus.txt = conquerItem.status;
        btnAbandon.txt = fortress.Data.getArString("Common.Abandon");
    }
}
