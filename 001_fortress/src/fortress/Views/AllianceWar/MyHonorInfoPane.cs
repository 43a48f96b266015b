/*
 * Shows the player's total honor and its split into attack and siege honor. Each Show hands the
 * base pane a function that asks the controller for personal honor, then registers
 * OnReqPersonalHonor. That handler calls InitNetRequestEnd and writes the three values into their
 * labels.
 */
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using UnityEngine;
using PersonalHonorData = fortress.Models.AllianceWar.AlliWarDataClass.PersonalHonorData;

namespace fortress.Views.AllianceWar
{
	public class MyHonorInfoPane : AllianceWarPaneBase
	{
		public UILabel totalHonorLab;
		public UILabel honorFromAttackLab;
		public UILabel honorFromSiegeLab;
		
		public override bool RegisterUIHandler()
		{
			if (!base.RegisterUIHandler()) return false;
			AllianceWarController.Instance.UIEvtManager.onReqPersonalHonor += OnReqPersonalHonor;
			return true;
		}

		public override bool UnRegisterUIHandler()
		{
			if (!base.UnRegisterUIHandler()) return false;
			AllianceWarController.Instance.UIEvtManager.onReqPersonalHonor -= OnReqPersonalHonor;
			return true;
		}

		void ReqPersonalHonor()
		{
			AllianceWarController.Instance.ReqPersonalHonor();
		}

		void OnReqPersonalHonor(PersonalHonorData data)
		{
			// Marks the request as finished on the base pane before the labels are filled.
			InitNetRequestEnd();
			totalHonorLab.text = data.totalHonor.ToString();
			honorFromAttackLab.text = data.honorFromAttack.ToString();
			honorFromSiegeLab.text = data.honorFromSiege.ToString();
		}
		
		
		public override void Show()
		{
			SetInitNetReqFunc(
				delegate()
				{
					ReqPersonalHonor();
				});
			RegisterUIHandler();
			base.Show();
		}
		
	}
}
