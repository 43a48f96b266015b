/*
 * NGUI panel showing an alliance siege report: alliance and personal honor, troops lost and
 * killed, wall experience, and a victory or not-complete title. OnInitWithData takes a SeigeReport
 * and fills each value label, using the localized "Common.None" text when a value is zero or
 * below. It also keeps the report's animation id. Replay uses that id to close the report popup
 * and open the replay menu through SendMessage on the MenuMgr object.
 */
using UnityEngine;
using fortress.Views.Common;
using JsonFx.Json;
using fortress.Models.AllianceWar;

namespace fortress.Views.AllianceWar {
	/// <summary>
	/// 战报面板
	/// </summary>
	public class AllianceWarReportView : NGUIPaneBase
	{
		[SerializeField]
		private UILabel alcHonorTip;	//联盟荣耀
		
		[SerializeField]
		public UILabel alcHonorVal;
		
		[SerializeField]
		private UILabel personalHonorTip;	//个人荣耀
		
		[SerializeField]
		private UILabel personalHonorVal;

		[SerializeField]
		private UILabel troopCostTip;	//损兵

		[SerializeField]
		private UILabel troopCostVal;

		[SerializeField]
		private UILabel troopKillTip;	//杀兵

		[SerializeField]
		private UILabel troopKillVal;

		[SerializeField]
		private UILabel wallKillTip;	//杀城墙经验

		[SerializeField]
		private UILabel wallKillVal;

		//战报回放
		[SerializeField]
		private UIButton replyButton;

		[SerializeField]
		private UISprite iconSprite;	// icon图标，胜利/失败

		[SerializeField]
		private UILabel statusTitle;	// icon图标，战报失败

		//animation
		private string _animatId = string.Empty;
		
		/// <inheritdoc/>
		public override void Init()
		{
		}

		protected override void OnInitWithData(object data)
		{
			// A different data type yields null here, and the property reads below then throw
			// NullReferenceException.
			AlliWarDataClass.SeigeReport report = data as AlliWarDataClass.SeigeReport;

			// Calls NGUIPaneBase.Init directly, because this class's own Init override is empty.
			base.Init();

			this.alcHonorVal.text = report.AllianceHonor > 0 ? report.AllianceHonor.ToString() : Data.getArString("Common.None");
			this.personalHonorVal.text = report.PersonalHonor > 0 ? report.PersonalHonor.ToString() : Data.getArString("Common.None");
			this.troopCostVal.text = report.TroopCost > 0 ? report.TroopCost.ToString() : Data.getArString("Common.None");
			this.troopKillVal.text = report.TroopKilled > 0 ? report.TroopKilled.ToString() : Data.getArString("Common.None");
			this.wallKillVal.text = report.WallKilled > 0 ? report.WallKilled.ToString() : Data.getArString("Common.None");

			//animation
			this._animatId = report.AnimatorId;

			// The title's localization key depends only on IsVictory.
			if (report.IsVictory)
				NGUILocalize.TrySetLocalizeMapKey(this.statusTitle, "IsVictory");
			else
				NGUILocalize.TrySetLocalizeMapKey(this.statusTitle, "Notcomplete");
		}

		public void Replay()
		{
			if (!string.IsNullOrEmpty(this._animatId)) {
				var menuNode = GameObject.Find("MenuMgr");
				if (menuNode != null) {
					// The report popup is popped before the replay menu is pushed with the id.
					// SendMessage runs synchronously on the components of MenuMgr and logs an
					// error if none of them has the method.
					menuNode.SendMessage("PopMenu", "AllianceWarReportPopMenu");
					menuNode.SendMessage("PushMenuWithArray", new object[] { "AllianceWarReplayMenu", this._animatId });
				}
			}
		}

		private void OnDestroy()
        {
        }
	}
}
