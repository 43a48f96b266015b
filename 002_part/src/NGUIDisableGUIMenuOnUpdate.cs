/*
 * Keeps the current menu disabled while this component is enabled: OnEnable captures and disables
 * it, each Update disables it again, and OnDisable re-enables and releases it.
 */
using System;
using UnityEngine;

[Serializable]
public class NGUIDisableGUIMenuOnUpdate : MonoBehaviour
{
    private Menu currentMenu;

    public NGUIDisableGUIMenuOnUpdate()
    {
    }

    public virtual void Update()
    {
        if (currentMenu != null)
            currentMenu.SetDisabled(true);
    }

    public virtual void OnEnable()
    {
        if (MenuMgr.getInstance() != null)
        {
            currentMenu = MenuMgr.getInstance().GetCurMenu();
            if (currentMenu)
                currentMenu.SetDisabled(true);
        }
    }

    public virtual void OnDisable()
    {
        if (currentMenu != null)
        {
            currentMenu.SetDisabled(false);
            currentMenu = null;
        }
    }
}
