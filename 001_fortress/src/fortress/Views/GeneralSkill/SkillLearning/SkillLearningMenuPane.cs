/*
 * A menu pane that sets its localized title and hands initialization, showing, incoming data and
 * back-button handling to one SkillLearningController.
 */
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;

namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class SkillLearningMenuPane : NGUIMenuPane
	{

		public SkillLearningController pane1;

		public override void Init()
		{
			base.Init();
            InitMenuHeadInfo(NGUIMediator.GetLocalizedString("KSkill.SkillTitle"));
			pane1.Init();
		}

		public override void Show()
		{
			base.Show();
			pane1.Show();
		}

		protected override void OnInitWithData(object obj)
		{
			pane1.OnInitWithData(obj);
		}

		public override bool OnBackButton()
		{
			// The pane's back result is whatever the controller returns.
			return pane1.OnBackButton();
		}
    }
}
