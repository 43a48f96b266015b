/*
 * Panel that lists what a chest contains. InitWithData takes the chest id from a PaymentElement
 * and loads its name, description and icon by "i" plus the id. InitSubItem then turns that chest's
 * entry in chestlist into InventoryInfo rows for the scroll list. Draw renders everything inside
 * rect, and Update forwards to the list.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class PaymentDetail : UIObject
{
	public ScrollList itemList;
	public DetailListItem subItem;

	public SimpleLabel chestBg;
	public SimpleButton backBtn;
	public SimpleLabel chestIcon;
	public SimpleLabel chestName;
	public SimpleLabel chestDesc;

	private int chestId;

	public override void Init()
	{
		base.Init();

		backBtn.OnClick = new Action<object>(delegate(object param) {

		});
	}

	public void InitWithData(Models.Payments.PaymentElement data)
	{
		chestId = data.chestId;
		chestName.txt = Data.getArString("itemName.i" + chestId);
		chestDesc.txt = Data.getArString("itemDesc.i" + chestId);
		chestIcon.mystyle.normal.background = TextureConfig.instance().LoadTextureByKey("i" + chestId, TextureType.CHEST);
		InitSubItem();
	}
	public override int Draw()
	{
		GUI.BeginGroup(rect);

		chestBg.Draw();
		backBtn.Draw();
		chestIcon.Draw();
		chestName.Draw();
		chestDesc.Draw();
		itemList.Draw();

		GUI.EndGroup();

		return 0;
	}
	public override void Update()
	{
		itemList.Update();
	}

	private void InitSubItem()
	{

		UnityScript.Lang.Array c = new UnityScript.Lang.Array();

		HashObject h = ((Data)Datas.instance()).chestlist()["i" + chestId];
		InventoryInfo o = null;
		// Each key of the chest entry is an item id, and its value is the quantity. For example, a
		// key "1001" with value 3 becomes a row with id 1001 and quant 3.
		UnityScript.Lang.Array ia = _Global.GetObjectKeys(h);
		for (int i = 0; i < ia.length; ++i)
		{
			o = new InventoryInfo();
			o.id = Global.INT32(ia[i]);
			o.quant = Global.INT32(h[ia[i] as string]);
			c.Push(o);
		}
		itemList.SetData(c);
		// Scrolls the refilled list back to its start.
		itemList.ResetPos();
	}
}
