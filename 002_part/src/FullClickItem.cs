using System;
using UnityEngine;

/// <summary>
/// A list row that is clicked anywhere: btnDefault covers the whole row under its items and calls
/// the row's handler; line is the separator under the row.
/// </summary>
[Serializable]
public class FullClickItem : ListItem
{
	public Button btnDefault;
	public Label line;

	public override void Init()
	{
		base.Init();
		if (btnDefault != null)
		{
			btnDefault.rect = new Rect(0, 0, rect.width, rect.height);
		}
	}

	public override int Draw()
	{
		if (!visible)
		{
			return 0;
		}
		prot_calcScreenRect();
		Color old = BeginAlpha();
		GUI.BeginGroup(rect);
		DrawItems();
		GUI.EndGroup();
		GUI.color = old;
		return -1;
	}

	// The row's contents, inside the row's group; a plain row has only its full-row button.
	public virtual void DrawItems()
	{
		DrawDefaultBtn();
	}

	public virtual void DrawDefaultBtn()
	{
		if (btnDefault != null)
		{
			btnDefault.Draw();
		}
	}
}
