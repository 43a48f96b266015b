/*
 * Extends the jewel detail panel to focus on one gear type. It shows the jewel's effect for that
 * type, sets a gear type icon and moves a highlight bar onto the matching attribute row. Each Init
 * path resolves a JewelData and a gear type, then InitWithJewelDataAndGearType loads the jewel,
 * stores the type and refreshes. DoRefreshView runs the base refresh first and then applies the
 * highlight.
 */
namespace fortress.Views.Jewel.Widgets
{
    using System;
    using fortress.Models.Gear;
    using fortress.Models.Jewel;
    using fortress.Models.Jewel.GDS;
    using fortress.Views.Common;
    using fortress.Views.Gear.Views;
    using fortress.Views.Jewel.Models;
    using UnityEngine;

    public class JewelGearDetailWidget : JewelDetailWidget
    {
        [SerializeField]
        private UILabel currentEffect;

        [SerializeField]
        private UIWidget highlightBar;

        [SerializeField]
        private bool hideHighlightedAttribute;

        [SerializeField]
        private GearTypeIconWidget highlightGearTypeIcon;

        /// <summary>
        /// Starts at the Invalid value, so the effect label and highlight bar stay hidden until a
        /// gear type is set.
        /// </summary>
        private int currentGearType = Constant.GearType.Invalid.GetHashCode();

        public void InitWithJewelIdAndGearViewObject(int jewelId, GearViewObject gvo)
        {
            var jewelData = JewelGDS.Instance().GetJewelData(jewelId);
            // If the jewel id is unknown or no gear view object is given, nothing changes and the
            // previous jewel and gear type stay on screen.
            if(jewelData != null && gvo != null)
            {
                this.InitWithJewelDataAndGearType(jewelData, gvo.gearType.GetHashCode());
            }
        }

        public void InitWithScrollItemAndGearViewObject(NGUIScrollViewItem svi, GearViewObject gvo)
        {
            JewelViewObject jvo = svi.itemData as JewelViewObject;
            if (jvo != null && gvo != null)
            {
                this.InitWithJewelDataAndGearType(jvo.jewelData, gvo.gearType.GetHashCode());
            }
        }

        public void InitWithJewelDataAndGearType(JewelData vo, int gearType)
        {
            this.InitWithJewelData(vo);
            // Stored before RefreshView so that the refresh already uses the new gear type.
            this.currentGearType = gearType;
            this.RefreshView();
        }

        protected override void DoRefreshView()
        {
            base.DoRefreshView();

            if (viewObject == null)
            {
                return;
            }

            // Any value above Invalid counts as a gear type here, including values the enum does
            // not define.
            if (currentGearType > Constant.GearType.Invalid.GetHashCode())
            {
                if (currentEffect != null)
                {
                    NGUITools.SetActive(currentEffect.gameObject, true);
                    // effects is indexed by the gear type value itself; for example, gear type 3
                    // reads effects[3].
                    currentEffect.text = JewelCommonLogic.GetEffectString(viewObject.effects[currentGearType]);
                }

                // The icon is set only for values that name a defined enum member; for an
                // undefined type, the effect still shows but the icon keeps its last type.
                if (highlightGearTypeIcon != null && Enum.IsDefined(typeof(Constant.GearType), currentGearType))
                {
                    highlightGearTypeIcon.gearType = (Constant.GearType)currentGearType;
                }

                if (highlightBar != null)
                {
                    NGUITools.SetActive(highlightBar.gameObject, true);

                    // Attribute rows are indexed from zero while gear types start above Invalid,
                    // so gear type 3 maps to allElements[2].
                    if (attributes.allElements[currentGearType - 1] != null)
                    {
                        Vector3 barPosition = highlightBar.transform.localPosition;
                        // Only y is copied, so the bar keeps its own x and z and moves level with
                        // that row.
                        barPosition.y = attributes.allElements[currentGearType - 1].transform.localPosition.y;
                        highlightBar.transform.localPosition = barPosition;

                        if (hideHighlightedAttribute)
                        {
                            NGUITools.SetActive(attributes.allElements[currentGearType - 1].gameObject, false);
                        }
                    }
                }
            }
            else
            {
                if (currentEffect != null)
                {
                    NGUITools.SetActive(currentEffect.gameObject, false);
                }

                if (highlightBar != null)
                {
                    NGUITools.SetActive(highlightBar.gameObject, false);
                }
            }
        }
    }
}
