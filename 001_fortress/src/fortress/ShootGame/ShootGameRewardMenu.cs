/*
 * Fills the reward popup from a RewardInfoData, handing it to the icon and copying its name and
 * description into the labels. SetCouldContinuePlay shows exactly one of the continue and
 * cannot-play buttons.
 */
using UnityEngine;
using fortress.ShootGame.VO;

namespace fortress.ShootGame
{
	public class ShootGameRewardMenu : MonoBehaviour
	{
		public ShootGameReward rewardIcon;
		public UILabel lbItemName;
		public UILabel lbItemDescription;
		public UIButton btnContinuePlay;
		public UIButton btnCannotPlay;

		internal void InitData (RewardInfoData data)
		{
			print ("iconName = "+ data.iconName);
			rewardIcon.InitData (data);
			lbItemName.text = data.itemName;
			lbItemDescription.text = data.iconDescription;
		}

		internal void SetCouldContinuePlay (bool couldContinue)
		{
			btnContinuePlay.gameObject.SetActive (couldContinue);
			btnCannotPlay.gameObject.SetActive (!couldContinue);
		}
	}
}
