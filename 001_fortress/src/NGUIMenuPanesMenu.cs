/*
 * Keeps a stack of NGUI panes shown over one menu, each instantiated inside its own copy of a
 * wrapper prefab whose UIPanel depth sits above the last recorded depth. PushMenuPane raises the
 * pane's panel depths, wires its button and hide-end callbacks, shows it and fires the push
 * delegates. PopMenuPane removes the top entry; for panes with an NGUIPaneBase, OnPaneHideEnd
 * destroys the wrapper once the hide ends. The depth on top of panelDepthStack is the base for the
 * next push, and Draw renders the assigned camera by hand while the menu is visible and painted.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

using fortress;
[RequireComponent(typeof(NGUITouchSwitch))]
public sealed class NGUIMenuPanesMenu : Menu
{
    /// <summary>
    /// 该prefab利用UIPanel来锁定后续Pane的渲染顺序，每个Pane中都实例化一个改prefab,这个prefab里包括一个
    /// UIPanel
    /// </summary>
    [SerializeField]
    private GameObject prefabCollider;

    /// <summary>
    /// Draw enables this camera only around one manual Render call and disables it again; Start
    /// sets its aspect to the design screen ratio.
    /// </summary>
    [SerializeField]
    private Camera camera;

    /// <summary>
    /// Fetched from this object in SetDisabled when not assigned; RequireComponent keeps an
    /// NGUITouchSwitch on the same object.
    /// </summary>
    [SerializeField]
    private NGUITouchSwitch touchCtrl;

    /// <summary>
    /// 当全部Pane显示结束后的回调函数
    /// </summary>
    public Action onAllMenusPopped;

    /// <summary>
    /// Order for a pane with an NGUIMenuPane: PushPrev runs before its name, init and Show, Push
    /// right after Show, and PushOver after GetShowDuration seconds, or at once when that is zero
    /// or less.
    /// </summary>
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPushPrevDelegate;   // 刚压入菜单，未绘制
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPushDelegate;       // 刚压入菜单，已经绘制
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPushOverDelegate;   // 压入显示完毕
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPopPrevDelegate;    // 当菜单刚弹出时调用 
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPopDelegate;        // 当菜单刚弹出时调用
    public System.Action<fortress.Views.Common.NGUIMenuPane> onMenuPopOverDelegate;    // 当菜单弹出结束时调用


    #region pane管理
    /// <summary>
    /// Highest UIPanel depth reached by each pushed pane. Single pops leave it as is, and only
    /// PopAllMenu and OnPopOver clear it, so depths keep rising until then.
    /// </summary>
    private Stack<int> panelDepthStack = new Stack<int>();

    /// <summary>
    /// Pane instances, each a child of its wrapper; the top is the current menu, and removing a
    /// pane means destroying its parent wrapper.
    /// </summary>
    private Stack<GameObject> paneStack = new Stack<GameObject>();

    #region [-]public methods
    public GameObject PushMenuPane(GameObject prefab, object param)
    {
        if (prefab != null)
        {
            // Example: if the last recorded depth is 14, the wrapper gets depth 15 and the new
            // pane's panels are offset by 16; with an empty depth stack the wrapper gets 1 and the
            // offset is 2.
            int superiorDepth = this.GetMaxPanelDepth() + 1;
            //实例化碰撞面板并修改其背面名称&深度
            GameObject panelCollider = NGUITools.AddChild(this.gameObject, this.prefabCollider);
            panelCollider.name = Convert.ToString(superiorDepth);
            UIPanel colliderPanel = panelCollider.GetComponent<UIPanel>();
            colliderPanel.depth = superiorDepth++;

            GameObject paneObj = NGUITools.AddChild(panelCollider, prefab);

            this.RegisterPaneCallback(paneObj);
            int newDepth = 0;

            // Includes inactive panels so hidden sub-panels are raised too; newDepth ends as the
            // highest shifted depth, or 0 when the pane has no UIPanel, in which case the next
            // push starts again from depth 1.
            UIPanel[] components = paneObj.GetComponentsInChildren<UIPanel>(true);
            if (components != null)
            {
                foreach (UIPanel panel in components)
                {
                    panel.depth += (superiorDepth);
                    newDepth = Mathf.Max(newDepth, panel.depth);
                }
            }
            //只对主菜单Pane生效
            fortress.Views.Common.NGUIMenuPane menuPane = paneObj.GetComponent<fortress.Views.Common.NGUIMenuPane>();
            if (menuPane != null)
            {
                if (onMenuPushPrevDelegate != null)
                {
                    onMenuPushPrevDelegate(menuPane);
                }

                
                // Drops the last seven characters, which removes the "(Clone)" suffix Unity
                // appends to instantiated copies, so MenuName matches the prefab name GetMenu is
                // searched with.
                menuPane.MenuName = paneObj.name.Substring(0,paneObj.name.Length - 7);
                menuPane.InitWithObject(param);
                menuPane.Show();
                if (onMenuPushDelegate != null)
                {
                    onMenuPushDelegate(menuPane);
                }
            }
            // Recorded even for panes without an NGUIMenuPane, so such panes still count as pushed
            // and still raise later depths.
            this.panelDepthStack.Push(newDepth);
            this.paneStack.Push(paneObj);

            HandleMenuPushOver(menuPane);
            return paneObj;
        }
        return null;
    }

    /// <summary>
    /// Panes without an NGUIMenuPane get no push-over call; otherwise the delegate fires at once or
    /// from a CoHelper coroutine after the show duration.
    /// </summary>
    private void HandleMenuPushOver(fortress.Views.Common.NGUIMenuPane menuPane)
    {       
        if (menuPane == null)
        {
            return;
        }
        float duration = menuPane.GetShowDuration();
        if (duration > 0f)
        {
            CoHelper.Instance.StartCo(WaitPushOver(duration, menuPane));
        }
        else 
        {
            if(onMenuPushOverDelegate != null)
                onMenuPushOverDelegate(menuPane);
        }
    }

    private IEnumerator WaitPushOver(float delayTime, fortress.Views.Common.NGUIMenuPane menuPane)
    {
        // Unity's overloaded == makes a pane destroyed during this wait compare equal to null
        // below.
        yield return new WaitForSeconds(delayTime);

        // 当前菜单可能已经被Pop了
        if (menuPane == null)
        {
            yield break;
        }
        if (onMenuPushOverDelegate != null)
            onMenuPushOverDelegate(menuPane);
    }

    /// <summary>
    /// Removes the top pane from paneStack immediately and returns true, or false on an empty
    /// stack. Panes with an NGUIPaneBase are only hidden here and destroyed later by OnPaneHideEnd;
    /// other panes are destroyed at once.
    /// </summary>
    public bool PopMenuPane()
    {
        if (this.paneStack.Count > 0)
        {
            GameObject paneObj = this.paneStack.Pop();
            fortress.Views.Common.NGUIPaneBase paneBase = paneObj.GetComponent<fortress.Views.Common.NGUIPaneBase>();
            if (paneBase != null)
            {
                paneBase.Hide();
                if (paneBase is fortress.Views.Common.NGUIMenuPane && onMenuPopDelegate != null)
                {
                    onMenuPopDelegate(paneBase as fortress.Views.Common.NGUIMenuPane);
                }
                
            }
            else // 无动画效果的Pop
            {
                DoPopMenuPane(paneObj);
            }

            return true;
        }
        return false;
    }
    #endregion

    #region [-]private methods
    /// <summary>
    /// Close and SODABtn both pop whichever pane is on top of the stack; the buy button opens the
    /// payment menu with argument 1.
    /// </summary>
    private void RegisterPaneCallback(GameObject obj)
    {
        fortress.Views.Common.NGUIMenuPane menuPane = obj.GetComponent<fortress.Views.Common.NGUIMenuPane>();
        if (menuPane != null)
        {
            menuPane.closeBtnClick = () =>
            {
                this.PopMenuPane();
            };
            menuPane.buyMiyinClick = () =>
            {
                MenuMgrCS.getInstance().PushPaymentMenu(1);
            };
            menuPane.SODABtnClick = () =>
            {
                this.PopMenuPane();
            };

        }
        fortress.Views.Common.NGUIPaneBase paneBase = obj.GetComponent<fortress.Views.Common.NGUIPaneBase>();
        if (paneBase != null)
        {
            // This hide-end event completes a pop started by PopMenuPane.
            paneBase.RegistHideEndEvt(this.OnPaneHideEnd);
        }
    }

    private void UnregisterPaneCallback(GameObject obj)
    {
        fortress.Views.Common.NGUIMenuPane menuPane = obj.GetComponent<fortress.Views.Common.NGUIMenuPane>();
        if (menuPane != null)
        {
            menuPane.closeBtnClick = null;
            menuPane.buyMiyinClick = null;
            menuPane.SODABtnClick = null;
        }
    }

    private int GetMaxPanelDepth()
    {
        return this.panelDepthStack.Count > 0 ? this.panelDepthStack.Peek() : 0;
    }

    //当栈顶的Pane隐藏动画结束后，才弹出该Pane
    private void OnPaneHideEnd(fortress.Views.Common.NGUIPaneBase panebase)
    {
        // The pane has already left paneStack, so DoPopMenuPane can fire onAllMenusPopped for the
        // last pane before onMenuPopOverDelegate runs.
        DoPopMenuPane((panebase).gameObject);
        if (panebase is fortress.Views.Common.NGUIMenuPane && onMenuPopOverDelegate != null)
        {
            onMenuPopOverDelegate(panebase as fortress.Views.Common.NGUIMenuPane);
        }
        
    }

    private void DoPopMenuPane(GameObject go)
    {
        this.UnregisterPaneCallback(go);
        // Destroys the wrapper created in PushMenuPane, taking the pane with it.
        GameObject.DestroyObject(go.transform.parent.gameObject);

        // Fires only for pops through DoPopMenuPane; PopAllMenu and OnPopOver empty the stack
        // without calling it.
        if (this.paneStack.Count == 0 && onAllMenusPopped != null)
        {
            onAllMenusPopped();
        }
    }

    private int GetPanelMaxDepth(GameObject go)
    {

        int maxDepth = 0;
        // Without the includeInactive flag only active panels are scanned; the result is 0 when
        // none are found or all depths are negative.
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in panels)
        {
            maxDepth = Mathf.Max(maxDepth, panel.depth);
        }
        return maxDepth;
    }

    /// <summary>
    /// 通过菜单Pane名称获取菜单对象
    /// </summary>
    /// <param name="menuPaneName">菜单名</param>
    public fortress.Views.Common.NGUIMenuPane GetMenu(string menuPaneName)
    {
        // Stack enumeration runs from top to bottom, so the most recently pushed pane with a
        // matching MenuName is returned; null when none matches.
        foreach (GameObject go in paneStack)
        {
            var menu = go.GetComponent<fortress.Views.Common.NGUIMenuPane>();
            if (menu == null)
                continue;
            if (menu.MenuName == menuPaneName)
                return menu;
        }
        return null;
    }
    public fortress.Views.Common.NGUIMenuPane GetCurMenu()
    {
        if (paneStack == null || paneStack.Count <= 0)
        {
            return null;
        }
        // Also returns null when the top pane has no NGUIMenuPane component.
        GameObject go = paneStack.Peek();
        if (go != null)
         return go.GetComponent<fortress.Views.Common.NGUIMenuPane>();
        return null;
    }

    public bool HaveNGUIMenu()
    {
        if (paneStack == null)
            return false;
        return (paneStack.Count > 0);
    }
    #endregion
    #endregion

    public override int Draw()
    {
        base.Draw();
        // Returns -1 whether or not it renders; the camera is switched on only for one manual
        // Render so it does not render on its own each frame.
        if (!visible || IsPaint() == false)
            return -1;
        if (camera)
        {
            camera.enabled = true;
            camera.Render();
            camera.enabled = false;
        }
        return -1;
    }

    /// <summary>
    /// 弹出所有菜单
    /// </summary>
    public void PopAllMenu()
    {
        // Destroys every wrapper at once without hide animations or pop delegates, and resets
        // depths so the next push starts at 1.
        while (this.paneStack.Count > 0)
        {
            GameObject paneObj = this.paneStack.Pop();
            this. UnregisterPaneCallback(paneObj);
            GameObject.DestroyObject(paneObj.transform.parent.gameObject);
        }
        this.panelDepthStack.Clear();
    }
    /// <summary>
    /// 在菜单归还给菜单管理器之前先处理
    /// </summary>
    public override void OnPopOver()
    {
        // Same teardown as PopAllMenu, plus dropping the onAllMenusPopped listener.
        while (this.paneStack.Count > 0)
        {
            GameObject paneObj = this.paneStack.Pop();
            this.UnregisterPaneCallback(paneObj);
            GameObject.DestroyObject(paneObj.transform.parent.gameObject);
        }
        this.onAllMenusPopped = null;
        this.panelDepthStack.Clear();
    }

    public override void SetDisabled(bool disabled)
    {
        // Skips calls that repeat the current state, so input is toggled only on a change.
        if (disabled == this.GetDisabled())
        {
            return; 
        }
        base.SetDisabled(disabled);
        if (touchCtrl == null)
        {
            touchCtrl = this.GetComponent<NGUITouchSwitch>();
        }
        if (touchCtrl != null)
        {
            if (disabled)
            {
                touchCtrl.DisableInput();
            }
            else
            {
                touchCtrl.EnableInput();
            }
        }
    }

    public override bool OnBackButton()
    {
        fortress.Views.Common.NGUIMenuPane curMenu = GetCurMenu();
        if (curMenu == null)
            return false;

        // 当前有NGUI界面但是NGUIMediator不可用，这时禁用Android的Back键
        if (!NGUIMediator.IsNGUIInputEnable)
            return true;

        // The pane gets the first chance at the back key and is popped only when its own
        // OnBackButton returns false; returning true reports the key as handled.
        if (!curMenu.OnBackButton())
            PopMenuPane();
        return true;
    }

    #region [-]Menuroot_unnecessary_callback
    public override void DrawBackground()
    {
    }

    public override int DrawForEditor()
    {
        return -1;
    }

    public override void DrawItem()
    {
    }

    public override void DrawMask()
    {
    }

    public override void DrawMiddleBg()
    {
    }

    public override void DrawMiddleBg(int width)
    {
    }

    public override void DrawMiddleBg(int width, int startx)
    {
    }

    public override void OnPop()
    {
        this.Active = false;
    }

    public override void OnPush(object param)
    {
        this.Active = true;
        this.PlayModalOpen();
    }

    public override void OnPushOver()
    {
    }

    public override void PushDone()
    {
    }
    #endregion

    void Start()
    {
        // Uses the fixed design size from UIConstants, not the device screen; the float casts
        // avoid integer division.
        if (camera != null)
            camera.aspect = (float)UIConstants.SCREEN_WIDTH / (float)UIConstants.SCREEN_HEIGHT;
    }
}
