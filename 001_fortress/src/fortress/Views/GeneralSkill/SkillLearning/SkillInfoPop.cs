/*
 * Detail pane for one skill. It shows the name coloured by rarity, the description and effect,
 * five star-grade effect lines with localized grade headings, a marker on the current star, the
 * unique badge and the skill icon. InitWithObj does all of this in a single call and instantiates
 * a new icon each time it runs.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.GameCommonWidgets;
using fortress.Views.CommonVO;

namespace fortress.Views.GeneralSkill.SkillLearning 
{
	public class SkillInfoPop : NGUIMenuPane
	{
		#region Inspector Fields
		[SerializeField]
		UILabel lblSkillName;
		[SerializeField]
		UILabel lblSkillDesc;
		[SerializeField]
		UILabel lblSkillEffect;
		[SerializeField]
		UILabel lblStarEffect1;
		[SerializeField]
		UILabel lblStarEffect2;
		[SerializeField]
		UILabel lblStarEffect3;
		[SerializeField]
		UILabel lblStarEffect4;
		[SerializeField]
		UILabel lblStarEffect5;
		
		[SerializeField]
		UILabel lblStar1;
		[SerializeField]
		UILabel lblStar2;
		[SerializeField]
		UILabel lblStar3;
		[SerializeField]
		UILabel lblStar4;
		[SerializeField]
		UILabel lblStar5;

		public GameObject lblUnique;
		public GameObject uniSkill;
		public GameObject texCurStarPos;

		public GameObject skillIconParent;
		public GameObject skillIconPrefab;
		#endregion

		#region Fields
		private SkillIcon mSkillIcon;
		#endregion

		public void InitWithObj(SkillInfoPopViewObject vo)
		{
			// Creates the icon first, because mSkillIcon is filled at the end of this method.
			GameObject go = NGUITools.AddChild(skillIconParent.gameObject, skillIconPrefab);
			go.transform.localPosition = new Vector3(55, 20, 0);
			mSkillIcon = go.GetComponent<SkillIcon>();

			lblSkillName.color = Constant.GetRareColor(vo.skillRare);
			lblSkillName.text = vo.name;
			lblSkillDesc.text = vo.desc;
			lblSkillEffect.text = vo.effect;

			// starEffects must hold at least five entries, one per grade label.
			lblStarEffect1.text = vo.starEffects[0];
			lblStarEffect2.text = vo.starEffects[1];
			lblStarEffect3.text = vo.starEffects[2];
			lblStarEffect4.text = vo.starEffects[3];
			lblStarEffect5.text = vo.starEffects[4];

			// Formats the "KSkill.Grade" text with the grade numbers 1 to 5.
			lblStar1.text = string.Format(NGUIMediator.GetLocalizedString("KSkill.Grade"),1);
			lblStar2.text = string.Format(NGUIMediator.GetLocalizedString("KSkill.Grade"),2);
			lblStar3.text = string.Format(NGUIMediator.GetLocalizedString("KSkill.Grade"),3);
			lblStar4.text = string.Format(NGUIMediator.GetLocalizedString("KSkill.Grade"),4);
			lblStar5.text = string.Format(NGUIMediator.GetLocalizedString("KSkill.Grade"),5);

			// A curStar of -1 or 0 hides the marker.
			if (vo.curStar == -1 || vo.curStar == 0 )
			{
				NGUITools.SetActive(texCurStarPos, false);
			} 
			else
			{
				Vector3 pos = texCurStarPos.transform.localPosition;
				// Moves the marker down 29 units for each star above the first, starting from its
				// current local position. For example, curStar 3 lowers it by 58.
				pos.y -= (vo.curStar - 1) * 29;
				texCurStarPos.transform.localPosition = pos;
				NGUITools.SetActive(texCurStarPos, true);
			}

			// The badge and its label are always shown or hidden together.
			if (vo.bUnique)
			{
				NGUITools.SetActive(uniSkill, true);
				NGUITools.SetActive(lblUnique, true);
			}
			else
			{
				NGUITools.SetActive(uniSkill, false);
				NGUITools.SetActive(lblUnique, false);
			}

			SkillInfoViewObject obj = new SkillInfoViewObject();
			obj.skillID = vo.skillID;
			obj.skillLevel = vo.skillLevel;
			obj.skillRare = vo.skillRare;
			mSkillIcon.Init(obj);
		}
	}
}
