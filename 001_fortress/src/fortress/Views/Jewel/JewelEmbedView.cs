/*
 * Shows one piece of gear on the jewel embed screen: its brief card, skill list, star rows and
 * jewel sockets. InitWithGearViewObject stores the gear and calls the three refresh methods. Each
 * refresh can also be called alone later, and each reads the stored gearViewObject. A missing
 * serialized widget is skipped.
 */
using fortress.Models.Gear;
using fortress.Views.Common;
using fortress.Views.Gear.Views;
using fortress.Views.Jewel.WidgetControllers;
using UnityEngine;

namespace fortress.Views.Jewel
{
    public class JewelEmbedView : MonoBehaviour
    {
        [SerializeField]
        protected GearBriefWidget gearView;

        [SerializeField]
        protected GearSkillWidget skillView;

        [SerializeField]
        protected NGUIFiniteStateIndicator gearStarLevel;

        [SerializeField]
        protected NGUIFiniteStateIndicator legendaryStarLevel;

        [SerializeField]
        protected JewelSocketWidgetController gearSockets;

        public GearViewObject gearViewObject { get; private set; }

        /// <summary>
        /// A null argument is still stored, so later refresh calls do nothing until valid gear is
        /// set.
        /// </summary>
        public void InitWithGearViewObject(GearViewObject gearViewObject)
        {
            this.gearViewObject = gearViewObject;

            if (gearViewObject != null)
            {
                this.RefreshBrief();
                this.RefreshSkill();
                this.RefreshJewelSockets();
            }
        }

        public void RefreshBrief()
        {
            if (this.gearViewObject != null && this.gearView != null)
            {
                this.gearView.InitWithGearViewObject(this.gearViewObject);
            }
        }

        public void RefreshSkill()
        {
            if (this.gearViewObject != null)
            {
                if (this.skillView != null)
                {
                    this.skillView.ClearGridItems();

                    int skillIndex = 0;
                    
                    foreach (var skill in this.gearViewObject.skillAttributes)
                    {
                        // The index is incremented after the comparison; for example, with
                        // lastActiveSkillIndex 1 the first two skills are marked active and the
                        // third is not.
                        this.skillView.AddGridItem(skill.type, skill.value, (this.gearViewObject.lastActiveSkillIndex >= skillIndex++));
                    }
                }

                // The star row has one entry per skill attribute; for example, 4 attributes with
                // starLevel 2 give "1","1","0","0".
                string[] gearStarStateValues = new string[this.gearViewObject.skillAttributes.Length];

                if (this.gearStarLevel != null)
                {
                    for (int starIndex = 0; starIndex < gearStarStateValues.Length; starIndex++)
                    {
                        gearStarStateValues[starIndex] = (starIndex < this.gearViewObject.starLevel) ? "1" : "0";
                    }

                    this.gearStarLevel.stateValue = gearStarStateValues;
                }

                if (this.legendaryStarLevel != null && this.gearViewObject.isLegend)
                {
                    // The legendary row fills from the end; for example, with 5 positions and
                    // legendLevel 2 it reads "0","0","0","1","1".
                    string[] legendaryStarStateValues = new string[Constant.LEGENDARY_GEAR_MAX_STAR];

                    for (int starIndex = 0; starIndex < Constant.LEGENDARY_GEAR_MAX_STAR; starIndex++)
                    {
                        legendaryStarStateValues[Constant.LEGENDARY_GEAR_MAX_STAR - 1 - starIndex] = (starIndex < this.gearViewObject.legendLevel) ? "1" : "0";
                    }

                    this.legendaryStarLevel.stateValue = legendaryStarStateValues;
                }
            }
        }

        public void RefreshJewelSockets()
        {
            if (this.gearViewObject != null && this.gearSockets != null)
            {
                // The gear's jewel slot info is handed to the socket controller as it stands.
                this.gearSockets.socketsInfo = this.gearViewObject.jewelSlotsInfo;
            }
        }
    }
}
