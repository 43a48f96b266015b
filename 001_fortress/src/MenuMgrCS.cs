/*
 * Keeps a stack of IMenu screens and offers the push, pop and switch entry points that other code
 * reaches through the static instance, while forwarding NGUI pane requests and pane event
 * registrations to its own NGUIMenuMgr. The string-named overloads funnel down to the overloads
 * that take a Transition, resolving names with GetTransition. In this class those final overloads,
 * GetTransition, GetMenu, Top and OnChangeMenu are empty or return null, so real menu behaviour
 * comes from overrides. The protected PushMenu and PopMenu are the only members here that change
 * menuStack, and each reports the change through OnChangeMenu after the stack is updated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using fortress;
using fortress.Views.Common;

/// <summary>
/// 菜单控制中心
/// 主要负责菜单栈管理以及入栈、出栈动作
/// </summary>
public class MenuMgrCS : MonoBehaviour
{

    public const string DEFAULT_TRANSITION = "default_transition";
    public const int SCREEN_WIDTH = 640;
    public const int SCREEN_HEIGHT = 960;

    /// <summary>
    /// The tab a building's menu opens at (GUICommon.ShowBuildingMenu) from a quick link.
    /// </summary>
    public static class BuildingMenuOpenType
    {
        // The sage tower's exchange events tab (details 0, artifacts 1, events 2), where the
        // memory game's pieces are handed in.
        public const int GotoSageTower = 2;
    }

    /// <summary>
    /// Returned by getInstance; it stays null until something assigns it, so callers of getInstance
    /// must not run before then.
    /// </summary>
    protected static MenuMgrCS singleton;
    /// <summary>
    /// Owns all NGUI pane state for this manager; the pane push, pop, lookup and event registration
    /// methods below only forward to it.
    /// </summary>
    protected NGUIMenuMgr nguiMenuMgr = new NGUIMenuMgr();

    protected Stack<IMenu> menuStack = new Stack<IMenu>();

    public static MenuMgrCS getInstance()
    {
        return singleton;
    }

    /// <summary>
    /// Reads the current top before pushing, so OnChangeMenu receives (previous top, new menu,
    /// "push"); the previous top is null when the stack was empty.
    /// </summary>
    protected void PushMenu(IMenu menu)
    {
        IMenu oldMenu = null;
        if (menuStack.Count > 0)
        {
            IMenu tempMenu = menuStack.Peek();
            oldMenu = tempMenu;
        }

        menuStack.Push(menu);
        OnChangeMenu(oldMenu, menu, "push");
    }


    public virtual void PushMenu(string menuName) {
        PushMenu(menuName, null);
    }

    public virtual void PushMenu(string menuName, object param) {
        PushMenu(menuName, param, GetTransition(DEFAULT_TRANSITION));
    }

    public virtual void PushUnnecessaryMenu(string menuName, object param, string transition, Action callback) { }

    public virtual void PushMenu(string menuName, object param, string transition)
    {
        Transition trans = GetTransition(transition);
        PushMenu(menuName, param, trans);
    }

    public virtual void PushMenu(string menuName, object param, Transition transition)
    {

    }

    public virtual void pop2Menu(string menuName)
    {

    }

    /// <summary>
    /// param must not be null. Length 2 maps to (name, param) and length 3 maps to (name, param,
    /// transition name); any other length does nothing. Elements that are not strings become null
    /// through the as casts.
    /// </summary>
    public virtual void PushMenuWithArray(object[] param)
    {
        if (param.Length == 2)
            PushMenu(param[0] as string, param[1]);
        else if (param.Length == 3)
            PushMenu(param[0] as string, param[1], param[2] as string);
    }

    //NGUI菜单
    public GameObject PushNGUIMenuPane(NGUIMenuPaneName paneName, object param = null) {
        return PushNGUIMenuPane(paneName, param, false);
    }

    /// <summary>
    /// Returns whatever NGUIMenuMgr.PushMenuPane returns, which is null when the pane's prefab
    /// cannot be loaded.
    /// </summary>
    public GameObject PushNGUIMenuPane(NGUIMenuPaneName paneName, object param, bool isFullScreen)
    {
        return nguiMenuMgr.PushMenuPane(paneName, param, isFullScreen);
    }

    public void PopNGUIMenuPane()
    {
        nguiMenuMgr.PopMenuPane();
    }

    /// <summary>
    /// Pops the top and passes (popped menu, menu now on top or null, "pop") to OnChangeMenu. On an
    /// empty stack Stack.Pop throws InvalidOperationException, which is caught and logged, so the
    /// result is null and OnChangeMenu is not called.
    /// </summary>
    protected IMenu PopMenu()
    {
        try
        {
            IMenu menu = menuStack.Pop();
            IMenu preMenu = null;
            if (menuStack.Count > 0)
            {
                IMenu tempMenu = menuStack.Peek();
                preMenu = tempMenu;
            }

            OnChangeMenu(menu, preMenu, "pop");
            return menu;
        }
        catch (System.InvalidOperationException e)
        {
            Debug.LogWarning("Popmenu Overstack!!" + e.ToString());
        }

        return null;
    }

    public virtual void PopMenu(string menuName) {
        PopMenu(menuName, GetTransition(DEFAULT_TRANSITION));
    }

    public virtual void PopMenu(string menuName, string transition)
    {
        PopMenu(menuName, GetTransition(transition));
    }

    public virtual void PopMenu(string menuName, Transition transition)
    {

    }

    public virtual void SwitchMenu(string menuName) {
        SwitchMenu(menuName, null);
    }

    public virtual void SwitchMenu(string menuName, object param) {
        SwitchMenu(menuName, param, GetTransition(DEFAULT_TRANSITION));
    }

    public virtual void SwitchMenu(string menuName, object param, string transition)
    {
        SwitchMenu(menuName, param, GetTransition(transition));
    }

    public virtual void SwitchMenu(string menuName, object param, Transition transition)
    {

    }

    /// <summary>
    /// 菜单切换回调
    /// </summary>
    /// <param name="callback"></param>

    //NGUI
    public void RegisterNGUIMenuOnPushPrev(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPushPrev(callback);
    }

    public void RegisterNGUIMenuOnPush(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPush(callback);
    }

    public void RegisterNGUIMenuOnPushOver(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPushOver(callback);
    }

    public void RegisterNGUIMenuOnPopPrev(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPopPrev(callback);
    }

    public void RegisterNGUIMenuOnPop(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPop(callback);
    }

    public void RegisterNGUIMenuOnPopOver(Action<NGUIMenuPane> callback)
    {
        nguiMenuMgr.RegisterNGUIMenuOnPopOver(callback);
    }

    /// <summary>
    /// The base lookup returns null for every name, so without an override every transition-name
    /// overload passes a null Transition along.
    /// </summary>
    protected virtual Transition GetTransition(string name)
    {
        return null;
    }

    protected virtual void OnChangeMenu(IMenu oldMenu, IMenu newMenu, string tag) { }

    public virtual void PushPaymentMenu()
    {

    }

    public virtual void PushPaymentMenu(int biType)
    {

    }

    public virtual IMenu GetMenu(string name)
    {
        return null;
    }

    public NGUIMenuPane GetNGUIMenu(string menuName) {
        return nguiMenuMgr.GetMenu(menuName);
    }

    public NGUIMenuPane GetNGUIMenu(NGUIMenuPaneName menuName) {
        return nguiMenuMgr.GetMenu(menuName.ToString());
    }

    public NGUIMenuPane GetCurNGUIMenu() {
        return nguiMenuMgr.GetCurNGUIMenu();
    }

    public virtual IMenu Top()
    {
        return null;
    }

    protected void LogDebugStack(string prefix)
    {
    }

}
