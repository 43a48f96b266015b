/*
 * Shows the player's active buffs as a scroll list, with a detail page for one buff that is pushed
 * on top of it through a NavigatorController stack. Init loads the list-item and detail-page
 * prefabs, wires the close button and makes the scroll list the root of the stack. OnPush fills
 * the list from BuffAndAlert and registers handleUpdateBuff as its change callback. Two flags
 * record whether the menu and the detail page are open, so an update refreshes whichever page is
 * showing. OnPop returns the stack to its root, and OnPopOver destroys the loaded prefabs.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class BuffMenu : PopMenu
{
    public ScrollList scrollList;
    public BuffListItem item;
    public Label divideLine;
    public BuffSubMenu buffSubmenu;

    /// <summary>
    /// Page stack: the scroll list stays at the bottom and the detail page sits above it while
    /// open.
    /// </summary>
    private NavigatorController controller = null;
    private bool isBuffMenuOpen = false;
    private bool isSubBuffMenuOpen = false;

    public override INavigatorController getmyNavigator()
    {
        return controller;
    }

    public override void Init()
    {
        base.Init();

        GameObject buffItemG = TextureMgr.instance().LoadPrefab("menu/BuffMenu/BuffListItem") as GameObject;
        item = buffItemG.GetComponent("BuffListItem") as BuffListItem;

        GameObject buffSubMenuG = TextureMgr.instance().LoadPrefab("menu/BuffMenu/BuffSubMenu") as GameObject;
        buffSubmenu = buffSubMenuG.GetComponent("BuffSubMenu") as BuffSubMenu;

        btnClose.Init();
        btnClose.OnClick = new System.Action(handleBack);

        title.Init();
        divideLine.Init();
        
        item.Init();
        // The prefab item just loaded is the template the list uses for its rows, so it must be
        // initialised first.
        scrollList.Init(item);

        buffSubmenu.Init();

        controller = new NavigatorController();
        controller.Init();
        // The scroll list becomes the root, so OnPop's pop2Root always lands back on the list.
        controller.push(scrollList);

        scrollList.rect.x = 5;
        buffSubmenu.rect.x = 0;
    }


    public override void DrawItem()
    {
        title.Draw();
        divideLine.Draw();
        controller.DrawItems();
    }

    void handleBack()
    {
        MenuMgr.getInstance().PopMenu("BuffMenu");
    }

    public override void Update()
    {
        controller.u_Update();
        BuffAndAlert.instance().update();
    }

    public override void FixedUpdate()
    {
        controller.u_FixedUpdate();
    }

    public override void OnPush(object param)
    {
        UnityScript.Lang.Array buffArray = BuffAndAlert.instance().getArrayForScrollList();
        scrollList.SetData(buffArray);
        scrollList.ResetPos();
        title.txt = Data.getArString("Common.Buff");

        if (Shop.instance.updateShop)
        {
            Shop.instance.getShopData(null);
        }

        isBuffMenuOpen = true;

        // Assigning the callback replaces any earlier one, so only the most recently opened menu
        // gets buff updates.
        BuffAndAlert.instance().handleBuffUpdate = new DelegateCallable(handleUpdateBuff);
    }

    void handleUpdateBuff()
    {
        // The callback stays assigned after OnPop, so this flag makes updates that arrive while
        // the menu is closed do nothing.
        if (isBuffMenuOpen)
        {
            if (isSubBuffMenuOpen)
            {
                //当页面在细节的buff页时
                buffSubmenu.resetSubmenuPage();
            }
            else
            {
                resetMenuPage();
            }
        }
    }

    public virtual void resetMenuPage()
    {
        UnityScript.Lang.Array buffArray = BuffAndAlert.instance().getArrayForScrollList();
        scrollList.SetData(buffArray);
    }



    public override void OnPop()
    {
        base.OnPop();
        // Drops an open detail page so the next OnPush starts on the list.
        if (controller.uiNumbers > 0)
            controller.pop2Root();

        isBuffMenuOpen = false;
        isSubBuffMenuOpen = false;
        BuffAndAlert.instance().checkedGloryBufDetail = true;

    }

    public virtual void pushSubMenu(object _data)
    {
        buffSubmenu.setData(_data);
        // The flag is set after the push so handleUpdateBuff sends refreshes to the detail page
        // from now on.
        controller.push(buffSubmenu);
        isSubBuffMenuOpen = true;
    }//..push functio end

    public virtual void popSubMenu(bool _resetPage)
    {
        controller.pop();
        isSubBuffMenuOpen = false;
        if (_resetPage)
            resetMenuPage();
    }//..pop function end.

    public override void OnPopOver()
    {
        // The stack is cleared before the prefabs it references are destroyed and set to null.
        controller.clear();

        scrollList.Clear();
        UIObject.TryDestroy(item);
        item = null;

        // The detail page's views are emptied before its object is destroyed.
        buffSubmenu.OnPopOver();
        UIObject.TryDestroy(buffSubmenu);
        buffSubmenu = null;
    }
}
