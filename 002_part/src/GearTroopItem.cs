using System;
using UnityEngine;

/// <summary>
/// A row of the gear's troop table: the troop's name and what the gear gives it, as percentages;
/// the buff table shows attack, life, speed and load, the debuff table what it takes from the
/// enemy's attack and life. Every other row is highlighted. A knight's own figures (Mode.Knight)
/// read "+5%"; a battle report's (Mode.Report) are one side against the other, so they carry
/// their sign and are green when they favour the player and red when not.
/// </summary>
[Serializable]
public class GearTroopItem : UIObject
{
	[Serializable]
	public enum Mode
	{
		Knight,
		Report
	}

	public Label background;
	public Label troopName;
	public Label attack;
	public Label life;
	public Label speed;
	public Label load;
	public Label deattack;
	public Label delife;

	private Mode mode = Mode.Knight;
	private bool isBuff = true;
	private GearTroopItemData data;

	public override void Init()
	{
		background.Init();
		troopName.Init();
		attack.Init();
		life.Init();
		speed.Init();
		load.Init();
		deattack.Init();
		delife.Init();
	}

	public virtual Mode TheMode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
			Refresh();
		}
	}

	public virtual bool IsBuff
	{
		get
		{
			return isBuff;
		}
		set
		{
			isBuff = value;
			Refresh();
		}
	}

	public virtual bool HiLighted
	{
		set
		{
			background.SetVisible(value);
		}
	}

	public virtual GearTroopItemData Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
			Refresh();
		}
	}

	private void Refresh()
	{
		if (data == null)
			return;
		troopName.txt = fortress.Data.getArString("unitName.u" + data.id);
		SetValue(attack, data.attack);
		SetValue(life, data.life);
		SetValue(speed, data.speed);
		SetValue(load, data.load);
		SetValue(deattack, data.deattack);
		SetValue(delife, data.delife);
	}

	// 0.05 reads "+5%"; in a report -0.05 reads "-5%" in red.
	private void SetValue(Label label, double value)
	{
		string percent = (Math.Abs(value) * 100).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
		if (mode == Mode.Report)
		{
			label.txt = (value < 0 ? "-" : "+") + percent;
			if (value > 0)
				label.SetTextColor(Color.green);
			else if (value < 0)
				label.SetTextColor(Color.red);
			else
				label.SetTextColor(Color.white);
		}
		else
		{
			label.txt = "+" + percent;
		}
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		background.Draw();
		troopName.Draw();
		if (isBuff)
		{
			attack.Draw();
			life.Draw();
			speed.Draw();
			load.Draw();
		}
		else
		{
			deattack.Draw();
			delife.Draw();
		}
		GUI.EndGroup();
		return 0;
	}

	public override void OnPopOver()
	{
		TryDestroy(this);
	}
}
