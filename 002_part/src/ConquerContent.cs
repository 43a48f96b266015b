/*
 * Shows the player's conquered wilds in a scroll list, or a tip label when there are none, with a
 * bottom bar and an owned-versus-maximum count label. setData goes back to the tip state, shows a
 * count of zero, and asks CityCastle for the wild list with resetDisplay as the callback. When a
 * non-empty list arrives, resetDisplay updates the count and switches Draw to the list. Init must
 * run first so the child widgets are ready.
 */
using System;
using Boo.Lang;
 
[System.Serializable]
public class ConquerContent : UIObject {
    public Label labelTip;
    public ScrollList scrolList;
    public ConquertItem listItem;
    public Label maxNumWilds;
    public Tile bottomDec;
    private Building.BuildingInfo buildInfor;
    private bool g_hasConquer;
    
    public override void Init() {
        maxNumWilds.Init();
        bottomDec.spt = TextureMgr.instance().BackgroundSpt();
        // This anchors the 105-pixel bar to the bottom edge: with a rect height of 900 it spans y
        // 795 to 900 across 640 pixels.
        bottomDec.rect = new UnityEngine.Rect(0, (rect.height - 105), 640, 105);
        bottomDec.name = "tool bar_bottom";
        labelTip.Init();
        listItem.Init();
        scrolList.Init(listItem);
    }
    
    public override int Draw() {
        if (g_hasConquer) {
            scrolList.Draw();
        } else {
            labelTip.Draw();
        }
        bottomDec.Draw();
        maxNumWilds.Draw();
        return 0;
    }
    
    public override void Update() {
        scrolList.Update();
    }
    
    private void resetDisplay(object data) {
        var arData = (data as UnityScript.Lang.Array);
        // An empty list leaves g_hasConquer false, so the tip stays visible and the count keeps
        // reading zero.
        if (arData.length > 0) {
            if (buildInfor != null) {
                // Effect "3" for this building type and level is shown as the maximum, for example
                // "<youOwn>: 4 (<Maximum> 10)".
                var maxNumWildness = ((int) GDS_Building.instance().getBuildingEffect(buildInfor.typeId, buildInfor.curLevel, "3"));
                maxNumWilds.txt = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), arData.length), " ("), fortress.Data.getArString("Common.Maximum")), " "), maxNumWildness), ")");
            }
            g_hasConquer = true;
            scrolList.SetData(arData);
        }
    }
    
    public virtual void setData(object _infor) {
        // A falsy argument keeps the earlier building info, so the refresh after abandoning a wild
        // (setData(null)) still shows the maximum.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(_infor)) {
            buildInfor = (_infor as Building.BuildingInfo);
        }
        this.labelTip.txt = fortress.Data.getArString("ShowMyWilderness.ConquestDes");
        g_hasConquer = false;
        CityCastle.instance().getCityWilds(new ActionCallable(new System.Action<object>(this.resetDisplay)));
        if (buildInfor != null) {
            var maxNumWildness = ((int) GDS_Building.instance().getBuildingEffect(buildInfor.typeId, buildInfor.curLevel, "3"));
            maxNumWilds.txt = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(fortress.Data.getArString("Common.youOwn"), ": "), 0), " ("), fortress.Data.getArString("Common.Maximum")), " "), maxNumWildness), ")");
        }
    }
    
    public override void Clear() {
        scrolList.Clear();
    }
}
