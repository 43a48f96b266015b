using System;
using System.Collections;
using UnityEngine;
using fortress;

[System.Serializable]
public class NGUITabContent : TabContentUIObject
{
	public NGUIContainer container;

	public override void OnPop()
	{
		container.SetVisible(false);
	}

	public override void OnClear()
	{
		container.SetVisible(false);
		// The container is hidden at once and cleared about 0.1 seconds later by a coroutine on
		// CoHelper.
		fortress.CoHelper.Instance.StartCo(CoClear());
	}

	public virtual IEnumerator CoClear()
	{
		yield return new WaitForSeconds(0.1f);
		container.OnClear();
	}

	public override int Draw()
	{
		container.Draw();
		return 0;
	}

	/// <summary>
	/// Its menu shows and hides it (the arm menu's tabs): selected as it shows, unloaded as it hides.
	/// </summary>
	public override void SetVisible(bool enable)
	{
		if (enable != visible)
		{
			if (enable)
				OnSelect();
			else
				OnInActive();
		}
		base.SetVisible(enable);
	}

	public override void OnSelect()
	{
		container.Init();
		container.SetVisible(true);
	}

	/// <summary>
	/// Hides and unloads the container; OnSelect runs Init again before showing it.
	/// </summary>
	public override void OnInActive()
	{
		container.SetVisible(false);
		container.UnloadObject();
	}
}
