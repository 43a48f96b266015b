/*
 * Alliance castle menu pane that sets a localized header on init and always answers true to the
 * back button.
 */
using UnityEngine;
using fortress.Views.Common;

namespace fortress.Views.AllianceWare.Castle
{
	public class AllianceCastleMenuPane : NGUIMenuPane
	{
		public NGUIPaneBase pane1;

		public override void Init()
		{
			base.Init();
			InitMenuHeadInfo(NGUIMediator.GetLocalizedString("Alliance.AllianceCastle"));
		}
		
		public override bool OnBackButton()
		{
			return true;
		}
	}
}
