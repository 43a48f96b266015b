/*
 * Shows a popup that lists the alliance-boss rewards held by PVEManager and lets the player claim
 * them. Init sets the label texts, wires the close and claim buttons, and gives the scroll list
 * its row template. OnPush loads the reward array into the list and switches off CampaignMenu's
 * scroll list. OnPopOver undoes both. A successful claim shows a toast, pops the menu and asks
 * CampaignMenu to refresh its boss.
 */
using UnityEngine;

[System.Serializable]
public class AllianceBossRewards : PopMenu {

	public ScrollList scrollList;
	public AllianceRewardItem item;
	public Label divideLine;
	public Label scrollback;
	public Label scrollbackDown;
	public Button btnGetReward;
	public Label lblDesc;
	public Label listTitle;
	public Label listItem;
	public Label listFrom;

	/// <summary>
	/// Filled from PVEManager on each OnPush and emptied in OnPopOver, so the rows are rebuilt
	/// every time the popup opens.
	/// </summary>
	private UnityScript.Lang.Array g_rewards;

	public override void Init()
	{
		base.Init();
		btnClose.Init();
		btnClose.OnClick = new System.Action(handleBack);

		btnGetReward.txt = fortress.Data.getArString("Allianceboss.get");
		btnGetReward.OnClick = new System.Action(GetReward);

		title.Init();
		title.txt = fortress.Data.getArString("Allianceboss.Reward");
		divideLine.Init();

		lblDesc.txt = fortress.Data.getArString("allianceboss.rewardleft");
		listItem.txt = fortress.Data.getArString("Allianceboss.RewardItem");
		listFrom.txt = fortress.Data.getArString("Allianceboss.From");

		g_rewards = new UnityScript.Lang.Array();
		// The row template is initialised before the scroll list receives it, so every row the
		// list builds from it starts set up.
		item.Init();
		scrollList.Init(item);
	}

	private void GetReward()
	{
		// getRewardSuccess runs only through this callback, so the toast, pop and boss refresh
		// happen only after the claim request succeeds.
		PVEManager.instance().GetAllianceReward(new DelegateCallable(getRewardSuccess));
	}

	private void getRewardSuccess()
	{
		// The method is invoked by name one second later, after this menu has already been popped
		// below.
		this.Invoke("playMusic", 1f);
		string msg = fortress.Data.getArString("Allianceboss.getrewardtoaster");
		MenuMgr.instance.PushMessage(msg);
		MenuMgr.instance.PopMenu(string.Empty);

		CampaignMenu campaign = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaign != null)
		{
			// Refreshes the campaign's boss display, since the claim has changed the reward state
			// it shows.
			campaign.RefreshBoss(true);
		}
	}

	private void handleBack()
	{
		MenuMgr.getInstance().PopMenu("AllianceBossRewards");
	}

	public override void Update()
	{
		scrollList.Update();
	}

	public override void FixedUpdate()
	{
	}

	public override void OnPush(object param)
	{
		g_rewards = PVEManager.instance().getAllainceRewards();
		scrollList.SetData(g_rewards);
		scrollList.ResetPos();

		CampaignMenu campaign = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaign != null)
		{
			// Blocks scrolling in the campaign list underneath while this popup is open; OnPopOver
			// turns it back on.
			campaign.EnableScrollist(false);
		}
	}

	public override void OnPop()
	{
		base.OnPop();
	}

	public override int Draw()
	{
		if (!visible)
		{
			return -1;
		}

		// While disabled, only repaint events draw, so the menu stays visible but takes no clicks
		// or other input.
		if (disabled && Event.current.type != EventType.Repaint)
		{
			return 0;
		}

		DrawMask();
		Color save_color = GUI.color;
		Matrix4x4 save_matrix = GUI.matrix;
		// Scales the whole popup by m_scale on top of the current GUI matrix; the saved matrix and
		// colour are restored after EndGroup so later GUI is unaffected.
		Matrix4x4 m2 = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1.0f));
		GUI.matrix = m2 * save_matrix;
		GUI.color = m_color;

		GUI.BeginGroup(rect);
		DrawBackground();
		DrawItem();
		frameLabel.Draw();
		btnClose.Draw();
		GUI.EndGroup();

		GUI.color = save_color;
		GUI.matrix = save_matrix;
		return -1;
	}

	public override void DrawItem()
	{
		title.Draw();
		divideLine.Draw();
		lblDesc.Draw();
		listTitle.Draw();
		listItem.Draw();
		listFrom.Draw();
		scrollList.Draw();
		scrollback.Draw();
		btnGetReward.Draw();
		scrollbackDown.Draw();
	}

	public override void OnPopOver()
	{
		scrollList.Clear();
		// Empties the list and the reward array, so nothing from this visit carries over to the
		// next OnPush.
		g_rewards.clear();

		CampaignMenu campaign = MenuMgr.instance.getMenu("CampaignMenu") as CampaignMenu;
		if (campaign != null)
		{
			campaign.EnableScrollist(true);
		}
	}
}
