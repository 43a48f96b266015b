/*
 * Renders one row of the alliance-boss reward list. SetRowData reads a hash with "reward",
 * "alive_time" and "boss_type" and uses them to fill the item icon and name, the source-boss text
 * and head icon, and the remaining time. Update counts that time down against the unix clock on
 * every frame, and Draw paints the parts inside the row rect.
 */
using UnityEngine;

[System.Serializable]
public class AllianceRewardItem : ListItem {

	public Label itemMask;
	public ItemPic iconReward;
	public Label iconDesc;
	public Label fromLabelBack;
	public Label fromLabelTitle;
	public Label fromLabel;
	public Label bossIcon;
	public Label remainTimeTitle;
	public Label remainTime;

	private HashObject m_data;
	private long m_time;
	private long createTime;
	private int _CurRewardId;

	public override void SetRowData(object data)
	{
		m_data = data as HashObject;
		_CurRewardId = fortress.Global.INT32(m_data["reward"]);

		// A reward id of 0 hides the icon, but the name lookup below still runs with that id.
		if (_CurRewardId != 0)
		{
			iconReward.SetVisible(true);
			iconReward.SetId(_CurRewardId);
		}
		else
		{
			iconReward.SetVisible(false);
		}

		iconDesc.txt = fortress.Data.getArString("itemName.i" + _CurRewardId);
		m_time = fortress.Global.INT64(m_data["alive_time"]);
		remainTimeTitle.txt = fortress.Data.getArString("Allianceboss.timeleft");

		int bossType = fortress.Global.INT32(m_data["boss_type"]);
		BossInfo boss = AllianceBossGDS.instance().getBossByID(bossType);
		// The format string gets three arguments: an empty string, a space followed by the boss's
		// localised name, and another empty string.
		fromLabelTitle.txt = string.Format(fortress.Data.getArString("Allianceboss.drop"), string.Empty, " " + fortress.Data.getArString(boss.name), string.Empty);

		remainTime.txt = fortress.Global.timeFormatStr(m_time);
		bossIcon.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/decoration/" + boss.headIcon) as Texture2D;
		// Marks the moment the countdown starts, so Update subtracts only the time that has passed
		// since this row was filled.
		createTime = GameMain.unixtime();
	}

	public override void Update()
	{
		base.Update();

		if (m_time > 0)
		{
			long now = GameMain.unixtime();
			// Subtracts the time since the last tick and then moves createTime to now, so each
			// second is counted once. For example, m_time 100, createTime 1000 and now 1003 give
			// m_time 97 and createTime 1003.
			long elapsed = now - createTime;
			m_time -= elapsed;
			if (m_time < 0)
			{
				// Clamped at zero. On the next frame the first branch is skipped and the time text
				// is cleared.
				m_time = 0;
			}
			remainTime.txt = fortress.Global.timeFormatStr(m_time);
			createTime = now;
		}
		else
		{
			remainTime.txt = string.Empty;
		}
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);
		itemMask.Draw();
		iconDesc.Draw();
		fromLabelBack.Draw();
		iconReward.Draw();
		bossIcon.Draw();
		fromLabelTitle.Draw();
		remainTimeTitle.Draw();
		remainTime.Draw();
		GUI.EndGroup();
		return 0;
	}
}
