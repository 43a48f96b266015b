/*
 * Lists the alliance officers under name, cities and might headers, sorted by position type,
 * smallest first.
 */
using System;
using fortress;
using Object = UnityEngine.Object;

[Serializable]
public class Info2_Leaders : ComposedUIObj
{
	public Label tl1;

	public Label tl2;

	public Label tl3;

	public ScrollList scroll_list;

	public ListItem ins_leaderItem;

	private UnityScript.Lang.Array list;

	public override void Init()
	{
		tl1.txt = Data.getArString("Common.Name");
		tl2.txt = Data.getArString("Common.Cities");
		tl3.txt = Data.getArString("Common.Might");
		scroll_list.Init(ins_leaderItem);
	}

	public override void clearUIObject()
	{
		scroll_list.Clear();
		base.clearUIObject();
	}

	public virtual void showLeaders()
	{
		list = Alliance.getInstance().allianceOfficers;
		// Sorts in place the array returned by allianceOfficers.
		list.sort(leaderSort);
		scroll_list.SetData(list);
	}

	protected virtual int leaderSort(object a, object b)
	{
		// Subtracting the position types sorts smallest first: a 1 comes before a 3.
		return ((AllianceMemberVO)a).positionType - ((AllianceMemberVO)b).positionType;
	}

	public override void Update()
	{
		scroll_list.Update();
	}
}
