/*
 * Draws a world-boss entry in the event-center list as a fixed set of child labels inside a GUI
 * group. It also adjusts the cross-world tip and icon sizes according to the entry's isCrossWorld
 * flag.
 */
using fortress;
using UnityEngine;

[System.Serializable]
public class EventWorldBossItem : EventCenterItem
{
	public EventWorldBossItem ()
	{
	}

	public override void Init ()
	{
		base.Init();
	}

	public override int Draw ()
	{
		GUI.BeginGroup(rect);
		btnDefault.Draw();
		eventName.Draw();
		eventTimeFrame.Draw();
		eventTime.Draw();
		timeDescription.Draw();
		stateDescription.Draw();
		title.Draw();
		lNew.Draw();
		prizeIcon.Draw();
		lockIcon.Draw();
		bulletLabel.Draw();
		crossTips.Draw();
		GUI.EndGroup();
		return 0;
	}

	/// <summary>
	/// Cross-world entries show the tip text and get 90×90 icon and lock-icon rects. All other
	/// entries hide the tip and use 80×80.
	/// </summary>
	protected override void InitCrossWorldTips(HashObject m_data)
	{
		bool isCrossWorld = false;
		isCrossWorld = Global.ToBool( m_data["isCrossWorld"] );
		if(isCrossWorld)
		{
			crossTips.SetVisible(true);
			crossTips.txt = Data.getArString("CrossWorld.event_2");
			//定制icon的大小
			icon.rect.width = 90;
			icon.rect.height = 90;
			lockIcon.rect.width = 90;
			lockIcon.rect.height = 90;
		}
		else
		{
			crossTips.SetVisible(false);

			icon.rect.width = 80;
			icon.rect.height = 80;
			lockIcon.rect.width = 80;
			lockIcon.rect.height = 80;
		}
	}

	/// <summary>
	/// The empty override replaces the base icon-image setup and does not call base, so that setup
	/// does not run for this item.
	/// </summary>
	protected override void InitIconImage(HashObject m_data){

	}
}
