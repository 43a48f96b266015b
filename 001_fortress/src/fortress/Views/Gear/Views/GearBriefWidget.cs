/*
 * Shows a summary of a gear item: rarity-colored name, icon sprite, legendary frame and star,
 * owner hero name, level and attribute values. InitWithGearViewObject stores the view object and
 * redraws at once. With a null object nothing changes.
 */
using fortress.Models.Gear;
using fortress.Views.Jewel;
using UnityEngine;
namespace fortress.Views.Gear.Views
{
    public class GearBriefWidget : MonoBehaviour
    {
        [SerializeField]
        protected UISprite gearIcon;

        [SerializeField]
        protected UITexture frame;

        [SerializeField]
        protected UIWidget legendaryStar;

        [SerializeField]
        protected UILabel gearName;

        [SerializeField]
        protected UILabel heroName;

        [SerializeField]
        protected UILabel level;

        [SerializeField]
        protected UILabel[] attributesValue;

        [SerializeField]
        protected UIWidget rareWidget;

        private GearViewObject gearViewObject;

        /// <summary>
        /// Can be called again with another gear to reuse the widget; each call replaces the stored
        /// object and redraws every part.
        /// </summary>
        public void InitWithGearViewObject(GearViewObject viewObject)
        {
            gearViewObject = viewObject;
            RefreshView();
        }

        private void RefreshView()
        {
            if(gearViewObject != null)
            {
                if(gearName != null)
                {
                    gearName.text = gearViewObject.name;
                    // The name and the rarity widget take their color from the same jewel rarity
                    // helper, so they always match.
                    gearName.color = JewelCommonLogic.GetRarityColor(gearViewObject.rarity);
                }
                if(gearIcon != null)
                {
                    gearIcon.spriteName = gearViewObject.iconName;
                }
                // Shows the legendary frame and star for legendary gear and hides them otherwise,
                // so a reused widget matches the current gear.
                frame.gameObject.SetActive(gearViewObject.isLegend);
                legendaryStar.gameObject.SetActive(gearViewObject.isLegend);
                if(heroName != null)
                {
                    heroName.text = gearViewObject.ownerHeroName;
                }
                if(level != null)
                {
                    level.text = System.Convert.ToString(gearViewObject.level);
                }
                // Values are written only when there are at least as many attributes as labels,
                // copying attribute i to label i. For example, 3 labels with 2 attributes writes
                // none, while 2 labels with 3 attributes writes the first two.
                if(attributesValue != null && gearViewObject.attributes != null && attributesValue.Length <= gearViewObject.attributes.Length)
                {
                    for(int i=0;i<attributesValue.Length;++i)
                    {
                        attributesValue[i].text = gearViewObject.attributes[i].value;
                    }
                }
                if(rareWidget != null)
                {
                    rareWidget.color = JewelCommonLogic.GetRarityColor(gearViewObject.rarity);
                }
            }
        }
    }
}
