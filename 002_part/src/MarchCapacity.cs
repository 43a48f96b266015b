using System;
using UnityEngine;

/// <summary>
/// A capacity bar of the march menu: the troops chosen (the basic troops and the tactics troops
/// past their free share) against the most the march (or, for the cadre bar, the general's
/// cadre) takes. The count turns red when the choice is over the limit.
/// </summary>
[Serializable]
public class MarchCapacity : UIObject
{
	public Label l_title;
	public Label l_count;
	public ProgressBar bar;

	protected long basicTroops;
	protected long tacticsTroops;
	protected long maxTroops;
	protected bool isCadre;

	/// <summary>
	/// Lays the title, the count and the bar out across the width of the bar's rect.
	/// </summary>
	public virtual void InitUI()
	{
		l_title.rect = new Rect(10, 0, rect.width / 2 - 10, rect.height / 2);
		l_count.rect = new Rect(rect.width / 2, 0, rect.width / 2 - 10, rect.height / 2);
		l_count.mystyle.alignment = TextAnchor.MiddleRight;
		bar.rect = new Rect(10, rect.height / 2, rect.width - 20, rect.height / 2 - 4);
		bar.Init(null, 0, Mathf.Max(1, maxTroops));
		UpdateTexts();
	}

	public virtual void SetData(long basicTroops, long tacticsTroops, long maxTroops, bool isCadre, int marchType, bool isPvP)
	{
		this.basicTroops = basicTroops;
		this.tacticsTroops = tacticsTroops;
		this.maxTroops = maxTroops;
		this.isCadre = isCadre;
		bar.Init(null, 0, Mathf.Max(1, maxTroops));
		bar.SetCurValue(basicTroops + tacticsTroops);
		UpdateTexts();
	}

	protected virtual void UpdateTexts()
	{
		long total = basicTroops + tacticsTroops;
		l_title.txt = isCadre ? fortress.Data.getArString("Common.Capacity") + " (" + fortress.Data.getArString("Common.General") + ")" : fortress.Data.getArString("Common.Capacity");
		l_count.txt = fortress.Global.NumFormat(total) + "/" + fortress.Global.NumFormat(maxTroops);
		l_count.mystyle.normal.textColor = total > maxTroops ? Color.red : Color.white;
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		GUI.BeginGroup(rect);
		l_title.Draw();
		l_count.Draw();
		bar.Draw();
		GUI.EndGroup();
		return -1;
	}
}
