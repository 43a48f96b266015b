/*
 * Shows a reward as either a jewel widget or a plain sprite icon. InitData turns on exactly one of
 * the two, chosen by isJewel, then fills it from jewelData or from atlas and iconName.
 */
using UnityEngine;
using fortress.ShootGame.VO;
using fortress.Views.Common;
using fortress.Views.Jewel.Widgets;

namespace fortress.ShootGame
{
    public class ShootGameReward : MonoBehaviour
    {
        public UISprite itemIcon;
        public JewelIconWidget jewelIcon;

	    internal void InitData(RewardInfoData data)
        {
		    ChooseIconObject (data.isJewel);
		    if (data.isJewel)
            {
			    jewelIcon.InitWithJewelData (data.jewelData);
		    } 
            else
            {
                itemIcon.atlas = data.atlas;
			    itemIcon.spriteName = data.iconName;
		    }
	    }

	    private void ChooseIconObject (bool isJewel)
        {
            jewelIcon.gameObject.SetActive(isJewel);
            itemIcon.gameObject.SetActive(!isJewel);
	    }
    }
}
