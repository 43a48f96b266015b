/*
 * Fills a troop detail panel. It clones the icon prefab and hands the troop to the clone's
 * TroopIconWidget. It sets the name and description through localization keys suffixed with the
 * troop type id, and shows a formatted troop count. A null troop leaves the panel untouched.
 */
using System;
using fortress.Views.Common;
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class TroopDetailWidget : MonoBehaviour
    {
        [SerializeField]
        private UILabel name;

        [SerializeField]
        private UILabel desc;

        [SerializeField]
        private UILabel number;

        [SerializeField]
        private NGUIAutoClonePrefab iconParent;

        private TroopIconWidget iconWidget;

        private TroopViewObject viewObject;

        //初始化
        public void Init(TroopViewObject vo)
        {
            if (vo != null)
            {
                viewObject = vo;
                //init icon
                if (iconParent != null)
                {
                    // The clone is created on each Init. If cloning yields nothing or the clone
                    // has no TroopIconWidget, the icon step is skipped and the text is still
                    // filled.
                    iconParent.Init();
                    if (iconParent.clonedObject != null)
                    {
                        var iconWidget = iconParent.clonedObject.GetComponent<TroopIconWidget>();
                        if (iconWidget)
                        {
                            iconWidget.Init(vo);
                        }
                    }
                }
                //init text
                NGUILocalize.TrySetLocalizeSuffix(name, Convert.ToString(vo.typeId));
                NGUILocalize.TrySetLocalizeSuffix(desc, Convert.ToString(vo.typeId));
                if (number != null)
                {
                    // The count goes through the shared number formatter rather than being shown
                    // as a plain integer.
                    number.text = NGUIMediator.GetFormatedNumber(vo.number);
                }
            }
        }
    }
}
