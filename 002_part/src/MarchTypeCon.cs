using System;
using System.Collections;
using UnityEngine;
using fortress;
using Boo.Lang;

/// <summary>
/// The march menu's first page: the march types to pick from (a list of
/// {"type", "name", "selected"} rows; a picked row is told to the menu as "TYPE_SELECT") and the
/// target's coordinates, which the bookmarks' list may give (the menu's setXYfromBookMark).
/// </summary>
[Serializable]
public class MarchTypeCon : ComposedUIObj
{
	// The types offered when the menu names none: transport, reinforce, attack, reassign.
	public static int[] DEFAULT_TYPES = new int[] { 1, 2, 4, 5 };

	public ScrollList t_scroll;
	public ListItem ins_typeItem;
	public Label l_coor;
	public InputText p_it_x;
	public InputText p_it_y;
	public Button btn_bookmark;

	private UnityScript.Lang.Array typeDatas = new UnityScript.Lang.Array();

	public override void Init()
	{
		base.Init();
		t_scroll.Init(ins_typeItem);
		p_it_x.type = TouchScreenKeyboardType.NumberPad;
		p_it_y.type = TouchScreenKeyboardType.NumberPad;
		l_coor.txt = Data.getArString("Common.Coordinates");
		btn_bookmark.txt = Data.getArString("Bookmark.Bookmarks");
		btn_bookmark.OnClick = new Action<object>(delegate(object param)
		{
			MenuMgr.instance.PushMenu("BookmarkMenu", new DelegateCallable(new Action<int, int>(delegate(int x, int y)
			{
				(MenuMgr.instance.getMenu("MarchMenu") as MarchMenu).setXYfromBookMark(x.ToString(), y.ToString());
			})));
		});
		component = new UIObject[] { t_scroll, l_coor, p_it_x, p_it_y, btn_bookmark };
	}

	/// <summary>
	/// Lists the types the menu's parameters name ("types", int[]), or the default ones, with
	/// "defaultSelectType" (else "type", else the first) picked; shows the target "x", "y".
	/// </summary>
	public virtual void show(Hashtable hash)
	{
		int[] types = hash != null && hash["types"] is int[] ? (int[])hash["types"] : DEFAULT_TYPES;
		int selected = types[0];
		if (hash != null && hash["defaultSelectType"] != null)
			selected = Global.INT32(hash["defaultSelectType"]);
		else if (hash != null && hash["type"] != null && Array.IndexOf(types, Global.INT32(hash["type"])) >= 0)
			selected = Global.INT32(hash["type"]);

		typeDatas = new UnityScript.Lang.Array();
		foreach (int type in types)
		{
			Hashtable row = new Hash();
			row["type"] = type;
			row["name"] = March.getMarchTypeString(type);
			row["selected"] = type == selected;
			typeDatas.Add(row);
		}
		t_scroll.SetData(typeDatas);
		t_scroll.ResetPos();

		int x = hash != null ? Global.INT32(hash["x"]) : 0;
		int y = hash != null ? Global.INT32(hash["y"]) : 0;
		setXY(x > 0 ? x.ToString() : string.Empty, y > 0 ? y.ToString() : string.Empty);
		SetVisible(true);
	}

	/// <summary>
	/// The row of the type picked when the list was shown.
	/// </summary>
	public virtual object getDefaultTypeData()
	{
		foreach (Hashtable row in typeDatas)
		{
			if ((bool)row["selected"])
			{
				return row;
			}
		}
		return typeDatas.length > 0 ? typeDatas[0] : null;
	}

	public virtual void setXY(string x, string y)
	{
		p_it_x.txt = x;
		p_it_y.txt = y;
	}

	public override void Clear()
	{
		t_scroll.Clear();
		typeDatas = new UnityScript.Lang.Array();
	}
}
