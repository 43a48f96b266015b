/*
 * Shows one castle level's number, attack and wall hit points; a null level, such as the missing
 * next level at the top level, leaves the labels as they were.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.AllianceWare.Castle.VO;

namespace fortress.Views.AllianceWare.Castle.Widgets
{
	public class AllianceCastleLevelInfoWidget : NGUIItem
	{
		public UILabel level;
		public UILabel attack;
		public UILabel wallHp;
		
		public void Init (AllianceCastleLevelInfo vo)
		{
			if (vo != null)
			{
				this.level.text = System.Convert.ToString (vo.level);
				this.attack.TrySetContentSuffix(NGUIMediator.GetFormatedNumber(vo.attack));
				this.wallHp.TrySetContentSuffix(NGUIMediator.GetFormatedNumber(vo.wallHp));
			}

		}
	}
}
