/*
 * Disables the current menu on request and forces it disabled every frame until EnableGUIMenu
 * re-enables it and drops the reference.
 */
using System;
using UnityEngine;

[Serializable]
public class NGUIDisableGUIMenu : MonoBehaviour
{
    private bool disable;
    public Menu currentMenu;

    public NGUIDisableGUIMenu()
    {
    }

    public virtual void DisableGUIMenu()
    {
        disable = true;
        if (MenuMgr.getInstance() != null)
        {
            currentMenu = MenuMgr.getInstance().GetCurMenu();
            if (currentMenu)
                currentMenu.SetDisabled(true);
        }
    }

    public virtual void EnableGUIMenu()
    {
        if (MenuMgr.getInstance() != null && currentMenu != null)
        {
            currentMenu.SetDisabled(false);
            currentMenu = null;
        }
        disable = false;
    }

    public virtual void Update()
    {
        // Reapplied in each Update, so the menu stays disabled even if its state is changed
        // elsewhere between frames.
        if (disable && MenuMgr.getInstance() != null && currentMenu)
            currentMenu.SetDisabled(true);
    }
}
