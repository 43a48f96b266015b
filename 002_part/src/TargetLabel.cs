using System;
using UnityEngine;

/// <summary>
/// The troop a skill works against: ID is the troop's unit id, which gives the label the unit's
/// name ("unitName.u" + id); the name is drawn only while DrawName is set, else only the label's
/// picture.
/// </summary>
[Serializable]
public class TargetLabel : Label
{
	protected int id;

	protected bool drawName;

	public virtual int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
			txt = fortress.Data.getArString("unitName.u" + id);
		}
	}

	public virtual bool DrawName
	{
		get
		{
			return drawName;
		}
		set
		{
			drawName = value;
		}
	}

	public override int Draw()
	{
		if (drawName)
			return base.Draw();
		string name = txt;
		txt = string.Empty;
		int result = base.Draw();
		txt = name;
		return result;
	}
}
