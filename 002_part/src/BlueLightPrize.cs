/*
 * Popup that names a chest item given to OnPush and offers a button to view the inventory. Init
 * sets the fixed title, icon and button once. OnPush builds the item-name key from the "chest"
 * value of a HashObject parameter. The button closes this popup, switches to the main menu and
 * opens the inventory on a set tab and list.
 */
using UnityEngine;

[System.Serializable]
public class BlueLightPrize : PopMenu
{
    public Label l_title;
    
    public Label l_img;
    public Label l_name;
    
    public Button btn_view;

    public override void Init()
    {
        base.Init();
        
        l_title.txt = Datas.getArString("paymentLabel.blueLightPrize_title");
        
        l_img.useTile = true;
        l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
        l_img.tile.name = "i10005";

        btn_view.txt = Datas.getArString("Common.View_Inventory");
        btn_view.OnClick = openMyItem;
    }

    public override void OnPush(object param)
    {
    	int c = 0;
		// With a null parameter c stays 0, so the key becomes itemName.i0.
		if(param != null) c = fortress.Global.INT32((param as HashObject)["chest"]);
		
        l_name.txt = Datas.getArString("itemName.i" + c);
    }

    protected virtual void openMyItem(object clickParam)
    {
        MenuMgr.getInstance().PopMenu("");
        
        MenuMgr.instance.SwitchMenu("MainChrom", null, "trans_pop");
        MenuMgr.getInstance().PushMenu("InventoryMenu", new Boo.Lang.Hash { {"selectedTab", 2}, {"selectedList", 4} });
    }

    public override void DrawItem()
    {
        l_title.Draw();
        l_img.Draw();
        l_name.Draw();
        btn_view.Draw();
    }
    
}
