/*
 * Shows a tabbed Alliance War info screen with three sub-panes: base status, guild honor rank and
 * the player's own honor info. Init pairs each tab button with its pane in the tab controller
 * before the base class initializes. Show sets the localized header and opens the base status tab.
 * Hide and CleanImmediately pass the call to all three sub-panes before running the base class
 * version.
 */
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.AllianceWar
{
    public class AllianceWarInfoPane : NGUIMenuPane
    {
        public TabViewController topTapController;
        public TabViewBtnCtrl baseStatusBtn;
        public TabViewBtnCtrl guildHonorRankBtn;
        public TabViewBtnCtrl myHonorInfoBtn;
        public GuildBaseStatusPane baseStatusPane;
        public GuildHonorRankPane guildHonorRankPane;
        public MyHonorInfoPane myHonorInfoPane;

        private bool isInited = false;

        public AllianceWarInfoPane()
        {
        }


        /// <summary>
        /// Pairs are registered in the order the tabs appear; ShowTab later looks a pane up by its
        /// button, so this must run before Show.
        /// </summary>
        private void InitTab()
        {
            topTapController.AddTabPair(baseStatusBtn, baseStatusPane);
            topTapController.AddTabPair(guildHonorRankBtn, guildHonorRankPane);
            topTapController.AddTabPair(myHonorInfoBtn, myHonorInfoPane);
        }

        public override void Init()
        {
            InitTab();
            base.Init();
        }

        public override void Show()
        {
            base.Show();
            InitMenuHeadInfo(NGUIMediator.GetLocalizedString("Alliance War"));
            // Each Show returns to the base status tab, whichever tab was open before.
            topTapController.ShowTab(baseStatusBtn); 
        }

        public override void Hide()
        {
            baseStatusPane.Hide();
            guildHonorRankPane.Hide();
            myHonorInfoPane.Hide();
            base.Hide();
        }

        public override void CleanImmediately()
        {
            baseStatusPane.CleanImmediately();
            guildHonorRankPane.CleanImmediately();
            myHonorInfoPane.CleanImmediately();
            base.CleanImmediately();
        }
        

    }
}
