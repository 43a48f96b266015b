/*
 * Shows NGUI panes inside a single host menu, which it pushes onto the MenuMgrCS stack under the
 * name "NGUIMenuPanesMenu". Pushing a pane loads its prefab from Resources, creates the host on
 * demand and hands the prefab to the host. When the host reports that all of its panes are popped,
 * the host is cleared and popped from MenuMgrCS. Six callback lists, one per push or pop phase,
 * live here rather than on the host, so registrations survive the host being destroyed and
 * recreated. The host's delegates are pointed at private forwarders that run each list in
 * registration order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fortress;
using fortress.Views.Common;

public class NGUIMenuMgr
{

    [SerializeField]
    private NGUIMenuPanesMenu panesMenuPrefab;
    private NGUIMenuPanesMenu panesMenu;

    //EVENT
    private List<Action<NGUIMenuPane>> mNGUIMenuPushPrevCallbacks;
    private List<Action<NGUIMenuPane>> mNGUIMenuPushCallbacks;
    private List<Action<NGUIMenuPane>> mNGUIMenuPushOverCallbacks;
    private List<Action<NGUIMenuPane>> mNGUIMenuPopPrevCallbacks;
    private List<Action<NGUIMenuPane>> mNGUIMenuPopCallbacks;
    private List<Action<NGUIMenuPane>> mNGUIMenuPopOverCallbacks;

    public GameObject PushMenuPane(NGUIMenuPaneName paneName, object param)
    {
        return PushMenuPane(paneName, param, false);
    }

    public GameObject PushMenuPane(NGUIMenuPaneName paneName, object param, bool isFullScreen)
    {
        // The asset returned by Resources.Load, not an instance of it, is what gets renamed below
        // and handed to the host.
        string path = "Prefabs/NGUI/" + NGUIMenuPaneNameMap.NameMenuMap[paneName];
        GameObject go = Resources.Load(path) as GameObject;
        if (go != null)
        {
            // A host left with no panes is destroyed at once and dropped, so the next block builds
            // a fresh host instead of reusing an empty one.
            if (panesMenu != null && !panesMenu.HaveNGUIMenu())
            {
                MonoBehaviour.DestroyImmediate(panesMenu.gameObject);
                panesMenu = null;
            }

            if (panesMenu == null)
            {
                // Full-screen panes open the host with the default transition and other panes with
                // "trans_immediate". This choice only applies when the host is created, because
                // later panes go into the existing host whatever their isFullScreen value.
                MenuMgrCS.getInstance().PushMenu("NGUIMenuPanesMenu",
                    null, isFullScreen ? MenuMgrCS.DEFAULT_TRANSITION : "trans_immediate");
                // Relies on the MenuMgrCS GetMenu override returning the host that was just
                // pushed; otherwise the cast yields null and the next line throws.
                panesMenu = MenuMgrCS.getInstance().GetMenu("NGUIMenuPanesMenu") as NGUIMenuPanesMenu;
                panesMenu.onAllMenusPopped = OnAllPopped;

                RegistPanesMenuEvent();
            }

            go.name = paneName.ToString();
            return panesMenu.PushMenuPane(go, param);
        }

        return null;
    }

    public bool PopMenuPane()
    {
        return panesMenu == null ? false : panesMenu.PopMenuPane();
    }

    /// 清空这个菜单打开的所有界面
    public void ClearNGUIMenu()
    {
        // onAllMenusPopped is detached once the panes are popped, so this host no longer calls
        // back into OnAllPopped.
        if (panesMenu != null)
        {
            panesMenu.PopAllMenu();
            panesMenu.onAllMenusPopped = null;
        }
        
        // Must run before panesMenu is set to null, because it detaches the delegates through that
        // field.
        UnRegistPanesMenuEvent();
        panesMenu = null;
        // Runs whether or not a host existed, so the MenuMgrCS pop override is asked to pop the
        // host by name in every case.
        MenuMgrCS.getInstance().PopMenu("NGUIMenuPanesMenu");
    }


    private void OnAllPopped()
    {

        // Only logs a mismatch between the MenuMgrCS top and the host; the clear goes ahead either
        // way.
        if (MenuMgrCS.getInstance().Top() != panesMenu)
        {
            Global.Log("Wrong Top Menu when PopNGUI Menu" + MenuMgrCS.getInstance().Top().ToString());
        }
        ClearNGUIMenu();
    }

    #region event forward

    public NGUIMenuPane GetMenu(string menuPaneName)
    {
        if (panesMenu != null)
        {
            return panesMenu.GetMenu(menuPaneName);
        }

        return null;
    }

    public NGUIMenuPane GetCurNGUIMenu()
    {
        if (panesMenu == null) return null;

        return panesMenu.GetCurMenu();

    }

    private void RegistPanesMenuEvent()
    {
        panesMenu.onMenuPushPrevDelegate = OnNGUIMenuPushPrev;
        panesMenu.onMenuPushDelegate = OnNGUIMenuPush;
        panesMenu.onMenuPushOverDelegate = OnNGUIMenuPushOver;

        panesMenu.onMenuPopPrevDelegate = OnNGUIMenuPopPrev;
        panesMenu.onMenuPopDelegate = OnNGUIMenuPop;
        panesMenu.onMenuPopOverDelegate = OnNGUIMenuPopOver;
    }

    private void UnRegistPanesMenuEvent()
    {
        // Casting to object compares the reference itself and skips any == overload on the host
        // type.
        if ((object)panesMenu == null) return;

        panesMenu.onMenuPushPrevDelegate = null;
        panesMenu.onMenuPushDelegate = null;
        panesMenu.onMenuPushOverDelegate = null;

        panesMenu.onMenuPopPrevDelegate = null;
        panesMenu.onMenuPopDelegate = null;
        panesMenu.onMenuPopOverDelegate = null;
    }

    /// <summary>
    /// Each forwarder does nothing until its list is created by a first registration. Callbacks run
    /// in registration order, and a callback that registers into the list being iterated makes the
    /// foreach throw.
    /// </summary>
    private void OnNGUIMenuPushPrev(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPushPrevCallbacks == null) return;
        foreach (var item in mNGUIMenuPushPrevCallbacks)
        {
            item(nguiMenu);
        }
    }
    private void OnNGUIMenuPush(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPushCallbacks == null) return;
        foreach (var item in mNGUIMenuPushCallbacks)
        {
            item(nguiMenu);
        }
    }
    private void OnNGUIMenuPushOver(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPushOverCallbacks == null) return;
        foreach (var item in mNGUIMenuPushOverCallbacks)
        {
            item(nguiMenu);
        }
    }
    private void OnNGUIMenuPopPrev(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPopPrevCallbacks == null) return;
        foreach (var item in mNGUIMenuPopPrevCallbacks)
        {
            item(nguiMenu);
        }
    }
    private void OnNGUIMenuPop(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPopCallbacks == null) return;
        foreach (var item in mNGUIMenuPopCallbacks)
        {
            item(nguiMenu);
        }
    }
    private void OnNGUIMenuPopOver(NGUIMenuPane nguiMenu)
    {
        if (mNGUIMenuPopOverCallbacks == null) return;
        foreach (var item in mNGUIMenuPopOverCallbacks)
        {
            item(nguiMenu);
        }
    }

    /// <summary>
    /// Null callbacks are ignored and duplicates are not checked, so a delegate registered twice
    /// runs twice.
    /// </summary>
    public void RegisterNGUIMenuOnPushPrev(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPushPrevCallbacks == null) mNGUIMenuPushPrevCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPushPrevCallbacks.Add(callback);
    }

    public void RegisterNGUIMenuOnPush(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPushCallbacks == null) mNGUIMenuPushCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPushCallbacks.Add(callback);
    }

    public void RegisterNGUIMenuOnPushOver(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPushOverCallbacks == null) mNGUIMenuPushOverCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPushOverCallbacks.Add(callback);
    }

    public void RegisterNGUIMenuOnPopPrev(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPopPrevCallbacks == null) mNGUIMenuPopPrevCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPopPrevCallbacks.Add(callback);
    }

    public void RegisterNGUIMenuOnPop(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPopCallbacks == null) mNGUIMenuPopCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPopCallbacks.Add(callback);
    }

    public void RegisterNGUIMenuOnPopOver(Action<NGUIMenuPane> callback)
    {
        if (callback == null) return;
        if (mNGUIMenuPopOverCallbacks == null) mNGUIMenuPopOverCallbacks = new List<Action<NGUIMenuPane>>();
        mNGUIMenuPopOverCallbacks.Add(callback);
    }
    #endregion
}
