/*
 * Small counter panel that shows a current/max key count with its icon and background. setValue
 * stores the maximum and writes the "cur/max" text. Update turns the State into visibility, and
 * Draw renders the labels inside the panel rect only while visible.
 */
using System;
using UnityScript.Lang;
using UnityScript;
using Boo.Lang;
using Boo.Lang.Runtime;
using Mono.Data.Sqlite;
using UnityEngine;

[System.Serializable]
public class PVEKeyBoard : UIObject
{
	public Label icon;

	public Label keys;

	public Label titleBG;

	public Label Numbers;

	public PVEKeyBoard.ShowState State;

	private int curMaxKey;

	[System.Serializable]
	public enum ShowState : int
	{
		invisible = 0,

		normal = 1,

		disapear = 2,

		flash = 3,
	}

	public PVEKeyBoard()
	{
	}

	public override void Init()
	{
		// Starts hidden, so nothing is drawn until State is set to another value.
		State = PVEKeyBoard.ShowState.invisible;
	}

	public virtual void setValue(int curKeys, int maxKeys)
	{
		curMaxKey = maxKeys;
		// A maximum of -1 hides the panel, and Update keeps it hidden for the normal and disapear
		// states.
		if (maxKeys == -1)
		{
			visible = false;
		}
		// Builds the counter text, so 3 keys of 5 show as "3/5".
		Numbers.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, curKeys), "/"), maxKeys);
	}

	public override void Update()
	{
		switch (State)
		{
		case PVEKeyBoard.ShowState.invisible:
		{
			visible = false;
			break;
		}
		case PVEKeyBoard.ShowState.normal:
		case PVEKeyBoard.ShowState.disapear:
		{
			if (curMaxKey == -1)
			{
				visible = false;
				break;
			}
			visible = true;
			break;
		}
		// The flash state leaves visibility as it was.
		case PVEKeyBoard.ShowState.flash:
		{
			break;
		}
		}
	}

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		GUI.BeginGroup(rect);
		icon.Draw();
		keys.Draw();
		titleBG.Draw();
		Numbers.Draw();
		GUI.EndGroup();
		return 0;
	}
}
