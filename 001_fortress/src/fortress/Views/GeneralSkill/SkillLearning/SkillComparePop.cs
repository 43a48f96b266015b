/*
 * Confirmation pop-up that compares the skill currently in a slot with the skill that would
 * replace it. Init must run before SetViewData, because it creates the two SkillIcon widgets that
 * SetViewData fills. The old side is hidden when there is no old skill. ClickOK and ClickCancel
 * each run their delegate and then hide the pane.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.GameCommonWidgets;
using fortress.Views.CommonVO;

namespace fortress.Views.GeneralSkill.SkillLearning 
{
	public class SkillComparePop : NGUIPaneBase
	{
		#region Inspector Fields
		[SerializeField]
		private UILabel lblOldSkillName;
		[SerializeField]
		private UILabel lblOldSkillDesc;
		[SerializeField]
		private UILabel lblNewSkillName;
		[SerializeField]
		private UILabel lblNewSkillDesc;
		[SerializeField]
		private UILabel lblReplace;
		public GameObject skilloldIconParent;
		public GameObject skillOldIconPrefab;
		public GameObject skillnewIconParent;
		public GameObject skillNewIconPrefab;

		#endregion
		
		#region Fields
		private SkillIcon mOldSkillIcon;
		private SkillIcon mNewSkillIcon;
		public System.Action OkDelegation;
		public System.Action CancelDelegation;
		#endregion
		
		#region Methods
		/// <summary>
		/// Instantiates both icon prefabs at fixed offsets under their parents. Each call adds a
		/// new pair of icons.
		/// </summary>
		public void Init()
		{
			GameObject go = NGUITools.AddChild(skilloldIconParent.gameObject, skillOldIconPrefab);
			go.transform.localPosition = new Vector3(-200, -19, 0);
			mOldSkillIcon = go.GetComponent<SkillIcon>();
			GameObject tempgo = NGUITools.AddChild(skillnewIconParent.gameObject, skillNewIconPrefab);
			tempgo.transform.localPosition = new Vector3(-200, -14, 0);
			mNewSkillIcon = tempgo.GetComponent<SkillIcon>();
		}

		public void SetViewData(SkillCompareViewObject obj)
		{
			// An INVALID old skill id means the slot is empty, so the old-skill panel is hidden
			// instead of filled.
			if (obj.oldSkill.skillID != Constant.GeneralSkillState.INVALID)
			{
				skilloldIconParent.SetActive(true);
				lblOldSkillName.color = Constant.GetRareColor(obj.oldSkill.skillRare);
				lblOldSkillName.text = obj.oldSkill.skillName;
				lblOldSkillDesc.text = obj.oldSkill.skillDesc;
				SkillInfoViewObject skillinfo = new SkillInfoViewObject();
				skillinfo.skillID = obj.oldSkill.skillID;
				skillinfo.skillLevel = obj.oldSkill.skillLevel;
				skillinfo.skillRare = obj.oldSkill.skillRare;
				mOldSkillIcon.Init(skillinfo);
			}
			else
			{
				skilloldIconParent.SetActive(false);
			}

			lblNewSkillName.color = Constant.GetRareColor(obj.newSkill.skillRare);
			lblNewSkillName.text = obj.newSkill.skillName;
			lblNewSkillDesc.text = obj.newSkill.skillDesc;
			SkillInfoViewObject newskillinfo = new SkillInfoViewObject();
			newskillinfo.skillID = obj.newSkill.skillID;
			newskillinfo.skillLevel = obj.newSkill.skillLevel;
			newskillinfo.skillRare = obj.newSkill.skillRare;
			// The enroll template gets five arguments in order: the old name, old level, new name
			// and new level, each wrapped in NGUI bold tags, then the localized "Replace" word
			// wrapped in an NGUI colour tag. The old-skill values are used even when the old panel
			// is hidden.
			string templine = NGUIMediator.GetLocalizedString("KSkill.EnrollDesc");
			string tempString = NGUIMediator.GetLocalizedString("KSkill.Replace");
			lblReplace.text = string.Format(templine, new object[]{"[b]" + obj.oldSkill.skillName + "[/b]", 
				"[b]" + obj.oldSkill.skillLevel + "[/b]", 
				"[b]" + obj.newSkill.skillName + "[/b]", 
				"[b]" + obj.newSkill.skillLevel + "[/b]",
				"[c][871f0a]" + tempString + "[-][/c]"});
			mNewSkillIcon.Init(newskillinfo);
		}
		
		#region ButtonCallBack
		public void ClickOK()
		{
			// With no delegate set, a click neither runs anything nor hides the pane.
			if(OkDelegation != null)
			{
				OkDelegation();
				Hide();
			}
		}
		
		public void ClickCancel()
		{
			if(CancelDelegation != null)
			{
				CancelDelegation();
				Hide();
			}
		}
		#endregion
		
		#endregion
		
	}
}
