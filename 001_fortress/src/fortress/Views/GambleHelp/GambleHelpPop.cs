/*
 * Help popup that lists the item names for the item ids passed in, one per line, under a localized
 * title.
 */
using fortress.Views.Common;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.GambleHelp
{
    public class GambleHelpPop : NGUIMenuPane
    {
        [SerializeField]
        private UIButton ok;
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UILabel content;
        [SerializeField]
        private NGUIScrollViewExt scrollviewCom;
        [SerializeField]
        private Transform uiGridTf;

        protected override void OnInitWithData(object param)
        {
            title.text = Data.getArString("PremiumChance.InfoTitle");
            List<int> showIds = param as List<int>;
            string tmp = string.Empty;
            for (int i = 0; i < showIds.Count; i++)
            {
                // Each id is looked up as itemName.i followed by the id, e.g. id 12 uses
                // itemName.i12, and each line ends with CRLF.
                tmp += Data.getArString("itemName.i" + showIds[i]) + "\r\n";
            }
            content.text = tmp;
        }

        public void ClickOk()
        {
            MenuMgrCS.getInstance().PopNGUIMenuPane();
        }
    }
}
