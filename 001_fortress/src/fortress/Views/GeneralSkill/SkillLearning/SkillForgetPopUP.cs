/*
 * Pop-up that lists ForgetReturnObject entries: SetScrollList clears the scroll view and adds one
 * item per entry, in list order.
 */
using UnityEngine;
using System.Collections;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using System.Collections.Generic;

namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class SkillForgetPopUP : NGUIPaneBase
	{
		#region Inspector Fields
		[SerializeField]
		NGUIScrollView itemView;
		#endregion

		public void SetScrollList(IList<ForgetReturnObject> itemList)
		{
			itemView.Clear();
			foreach(ForgetReturnObject node in itemList)
			{
				itemView.AddItem(node);
			}

		}
	}
}
