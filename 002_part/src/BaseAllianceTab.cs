/*
 * Base for an alliance menu tab whose content is a stack of views in its own NavigatorController.
 * The tab draws, updates and pops that stack, and refreshes its title whenever a view is pushed or
 * popped. updateTitle is empty here, so subclasses supply the title by overriding it.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class BaseAllianceTab : UIObject
{
    protected NavigatorController nc;

    protected MenuHead menuHead;

    /// <summary>
    /// Creates the navigator and hooks its push and pop callbacks. Draw uses nc without a null
    /// check, so Init must run first.
    /// </summary>
    public override void Init()
    {
        nc = new NavigatorController();
        nc.Init();

        nc.popedFunc = new Action<NavigatorController>(this.popedFunc);
        nc.pushedFunc = new Action<NavigatorController>(this.pushedFunc);
    }

    public virtual void onShow()
    {
        updateTitle();
    }

    public virtual void setMenuHead(MenuHead mh)
    {
        menuHead = mh;
    }

    public virtual void showRoot()
    {
        if (nc != null)
            nc.pop2Root();
    }

    public override int Draw()
    {
        GUI.BeginGroup(rect);
        nc.DrawItems();
        GUI.EndGroup();
        return 0;
    }

    public override void FixedUpdate()
    {
        if (nc != null)
            nc.u_FixedUpdate();
    }

    public override void Update()
    {
        // menuHead is updated only after setMenuHead has supplied one.
        if (menuHead) { menuHead.Update(); }
        if (nc != null)
            nc.u_Update();
    }

    protected virtual void popedFunc(NavigatorController nc)
    {
        updateTitle();
    }

    protected virtual void pushedFunc(NavigatorController nc)
    {
        updateTitle();
    }

    public virtual void updateTitle()
    {
    }

    public virtual INavigatorController getmyNavigator()
    {
        return nc;
    }

    /// <summary>
    /// Pops one view and returns true. Returns false when there is no navigator or only the root is
    /// left, so the root view is never popped here.
    /// </summary>
    public virtual bool OnBackButton()
    {
        if (RuntimeServices.EqualityOperator(getmyNavigator(), null))
            return false;
        if (getmyNavigator().GetStackSize() <= 1)
            return false;
        getmyNavigator().pop();
        return true;
    }
}
