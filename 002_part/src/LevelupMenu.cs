/*
 * Shows the level-reached popup. OnPush stores the level from the Hashtable parameter and shows it
 * as text. The claim button pops this menu and pushes LevelRewards with that level under "level",
 * which is the key LevelRewards.OnPush reads.
 */
using System;
using fortress;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;

[Serializable]
public class LevelupMenu : PopMenu
{
	public SimpleLabel reachLevel;
	public SimpleLabel level;
	public SimpleLabel titlebg;
	public SimpleLabel line;
	public Button bntClaim;
	public int showLev;

	public LevelupMenu()
	{
	}

	public override void Init()
	{
		base.Init();
		title.txt = fortress.Data.getArString("Common.LevelUp_title");
		reachLevel.txt = fortress.Data.getArString("LevelUp.Header");
		bntClaim.txt = fortress.Data.getArString("fortuna_gamble.win_claimButton");
		// Pops by name before pushing, so the rewards popup replaces this one.
		bntClaim.OnClick = new Action<object>(delegate(object param)
		{
			MenuMgr.instance.PopMenu("LevelupMenu");
			MenuMgr.instance.PushMenu("LevelRewards", new Hash
			{
				{
					"level",
					this.showLev
				}
			}, "trans_pop");
		});
		btnClose.SetVisible(false);
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		object seed = GameMain.instance().getSeed();
		// The raw "level" value is stored as an int for the claim button and shown as text after
		// the localized "Level" label.
		this.showLev = Global.INT32((param as Hashtable)["level"]);
		this.level.txt = fortress.Data.getArString("Common.Level") + " " + (param as Hashtable)["level"];
	}

	public override void DrawItem()
	{
		this.titlebg.Draw();
		this.reachLevel.Draw();
		this.level.Draw();
		this.line.Draw();
		this.bntClaim.Draw();
	}

	public override bool OnBackButton()
	{
		return true;
	}
}
