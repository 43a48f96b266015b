/*
 * Fills a menu pane's three labels from the game seed: a localized formula naming normal plus
 * shadow mithrils, the normal count from the player's gems value, and the shadow count from
 * worldGems. Closing the window pops a pane through the menu manager.
 */
using UnityEngine;
using fortress.Views.Common;

namespace fortress.ShadowMithril
{
    public class ShadowMithril : NGUIMenuPane
    {
        //UI
        [SerializeField]
        private UILabel gemBalance; // Total

        [SerializeField]
        private UILabel normal; //only normal

        [SerializeField]
        private UILabel Shadow; //Shadow only

        protected override void OnInitWithData(object param)
        {
            HashObject gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();
            // Without a game seed, the labels keep whatever text they already had.
            if (gameSeed != null)
            {
                // The total label shows only the localized names joined as a formula, never a
                // computed number.
                gemBalance.text = NGUIMediator.GetLocalizedString("paymentLabel.MenuTitle");
                gemBalance.text += " = ";
                gemBalance.text += NGUIMediator.GetLocalizedString("Mithrils.NormalMithrils") + " + " + NGUIMediator.GetLocalizedString("Mithrils.ShadowMithrils");

                normal.text = NGUIMediator.GetLocalizedString("Mithrils.NormalMithrils");
                normal.text += ": " + gameSeed["player"]["gems"].Value;

                Shadow.text = NGUIMediator.GetLocalizedString("Mithrils.ShadowMithrils");
                // The shadow count reads worldGems, while the normal count reads gems.
                Shadow.text += ": " + gameSeed["player"]["worldGems"].Value;
            }
        }

        public void CloseWindow()
        {
            MenuMgrCS.getInstance().PopNGUIMenuPane();
        }
    }
}
