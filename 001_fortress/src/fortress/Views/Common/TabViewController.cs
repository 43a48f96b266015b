/*
 * Links tab buttons to content panes. Clicking a tab selects it, deselects the previous tab, hides
 * the previously shown pane and shows its own pane. Pairs come from the two inspector arrays,
 * matched by index up to the shorter length, or from AddTabPair at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
    public class TabViewController : MonoBehaviour
    {
        public TabViewBtnCtrl[] tabButtons;
        public NGUIPaneBase[] contentPanes;
        public int defaultTabIndex = -1;

        public TabViewBtnCtrl curSelectTab { get; private set; }

        Dictionary<TabViewBtnCtrl, NGUIPaneBase> mTabBtn2Content = new Dictionary<TabViewBtnCtrl, NGUIPaneBase>();

        public void AddTabPair(TabViewBtnCtrl tabBtn, NGUIPaneBase contentPane)
        {
            if (tabBtn == null || contentPane == null)
            {
                return;
            }

            if (mTabBtn2Content.ContainsKey(tabBtn))
            {
                mTabBtn2Content[tabBtn] = contentPane;
            }
            else
            {
                mTabBtn2Content.Add(tabBtn, contentPane);
            }
            // Each registered pane starts hidden. The click handler captures this pane, so the
            // selection swap needs no lookup.
            NGUITools.SetActiveSelf(contentPane.gameObject, false);
            tabBtn.clickAction += (clickBtn) =>
            {
                if (curSelectTab != null)
                {
                    curSelectTab.IsSelect = false;
                }
                curSelectTab = clickBtn;
                curSelectTab.IsSelect = true;
                ShowContent(contentPane);
            };
        }

        void Awake()
        {
            for (int i = 0; i < tabButtons.Length && i < contentPanes.Length; i++)
            {
                AddTabPair(tabButtons[i], contentPanes[i]);
            }

            // A negative defaultTabIndex, -1 by default, opens no tab at start.
            if (defaultTabIndex >= 0)
            {
                ShowTab(tabButtons[defaultTabIndex]);
            }
        }

        /// <summary>
        /// Show tab.
        /// 注意组件的runmode
        /// </summary>
        /// <param name="tabBtn">Tab button.</param>
        public void ShowTab(TabViewBtnCtrl tabBtn)
        {
            // The message goes through TabViewBtnCtrl.OnClick, so asking for the already selected
            // tab has no effect.
            tabBtn.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// 调用TabViewBtnCtrl的ForceClick方法
        /// </summary>
        /// <param name="tabBtn"></param>
        /// <param name="isForce"></param>
        public void ShowTab(TabViewBtnCtrl tabBtn, bool isForce)
        {
            // Always fires the click event, even for the selected tab; the flag is not read.
            tabBtn.ForceClick();
        }

        NGUIPaneBase mCurShowPane;

        void ShowContent(NGUIPaneBase contentPane)
        {
            // Only one pane is shown at a time: the previous one is hidden before the new one is
            // shown.
            if (mCurShowPane != null)
            {
                mCurShowPane.Hide();
            }
            contentPane.Show();
            mCurShowPane = contentPane;
        }
    }
}
