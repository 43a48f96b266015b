using UnityEngine;

/// <summary>
/// The prize of a wheel game's spin (WheelGameMenu): its picture, name and count, and OK.
/// </summary>
[System.Serializable]
public class WheelGameAwardPopMenu : PopMenu
{
	public ItemPic itemIcon;
	public Label itemName;
	public Button btnOK;

	public override void Init()
	{
		base.Init();
		title.txt = Datas.getArString("WheelGame.YouWon");
		btnOK.txt = Datas.getArString("Common.OK_Button");
		btnOK.OnClick = new System.Action(delegate() { MenuMgr.instance.PopMenu(""); });
	}

	/// <summary>
	/// param is the server's prize: a HashObject with "itemId" and "count".
	/// </summary>
	public override void OnPush(object param)
	{
		base.OnPush(param);
		HashObject prize = param as HashObject;
		int itemId = fortress.Global.INT32(prize["itemId"]);
		itemIcon.SetId(itemId);
		itemName.txt = Datas.getArString("itemName.i" + itemId) + " x" + fortress.Global.INT32(prize["count"]);
	}

	public override void DrawItem()
	{
		itemIcon.Draw();
		itemName.Draw();
		btnOK.Draw();
	}
}
