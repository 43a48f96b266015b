/*
 * Confirmation popup opened with a Hashtable whose type value picks one of two modes: confirming a
 * sale of items for castar and gold, or showing a time string and running a callback on OK. In
 * sale mode, OK sends the stored urlParams to UnityNet.SellItems, and sellItemSuc applies the item
 * counts, seed and castar value from the reply, then closes and calls closeFunc. Cancel and the
 * close button only pop the menu.
 */
using UnityEngine;
using System;
using System.Collections;
using fortress;


[System.Serializable]
public class CastarConfirmPopup : PopMenu {
	     
	public Label sellTip;
	public Button sellBtn;
	public Button cancelBtn;	
	public Label sellTip2;
	public Label sellTip3;
	private Hashtable _data;
	private UnityScript.Lang.Array urlParams;
	private Boo.Lang.ICallable callBack;
	private Boo.Lang.ICallable closeFunc;
	private Boo.Lang.ICallable showCastarProTimeCallBack;
	/// <summary>
	/// Values of the type key in the push Hashtable.
	/// </summary>
	public static int SELLITEM = 1;
	public static int SHOWCASTARPROTIME = 2;
	public override void Init ()
	{
		base.Init ();
		btnClose.OnClick = new System.Action(Close);
		cancelBtn.OnClick = new System.Action(Close);
		cancelBtn.txt = Data.getArString("Common.Cancel");
		sellBtn.txt = Data.getArString("Common.OK_Button");
		sellBtn.OnClick = new System.Action(reqSellItem);						
	}
	
	void Close()
	{
		MenuMgr.instance.PopMenu("");
	}
	
	public override void Update ()
	{
		
		base.Update ();
	}

	
	public override void OnPush (object param)
	{
		base.OnPush (param);
		_data = param as Hashtable;		
		// Any other type value leaves the popup without its text set up.
		int type = Global.INT32(_data["type"]);
		if(type == SELLITEM)
			SellItem();
		else if(type == SHOWCASTARPROTIME)
			ShowCastarProTime();
	}
	
	public virtual void SellItem()
    {
		var mySeed = GameMain.instance().getSeed();
		long myCastarCap = Global.INT64(mySeed["castar"]["cap"]);	
		long myCastar = Global.INT64(mySeed["castar"]["castarValue"]);	
		closeFunc = _data["closeFunc"] as Boo.Lang.ICallable;
		long totalCastar = Global.INT64(_data["sellCastar"]);
		long totalGold = Global.INT64(_data["sellGold"]);
		string castarStr = Data.getArString("Steal.Logic_9") + "\n";
		if(totalCastar >0 )
			castarStr += totalCastar + " " + Data.getArString("Steal.Logic_4") + " ";
		if(totalGold >0 )
			castarStr += totalGold + " " + Data.getArString("Common.gold");
		sellTip.txt = castarStr+ "?";
		urlParams = _data["urlParams"] as UnityScript.Lang.Array;
		sellTip3.SetVisible(false);
		// If the sale would push castar over the cap, the OK text changes and an extra warning
		// shows, but OK still sells. For example, cap 1000, holding 900 and selling 200 gives
		// 1100, so the warning shows.
		if(totalCastar + myCastar>myCastarCap)
		{
			sellBtn.txt = Data.getArString("Steal.Logic_10");
			sellTip3.txt = Data.getArString("Steal.Logic_11");
			sellTip3.SetVisible(true);		
        }
    }
	
	public virtual void ShowCastarProTime()
	{
		var timeStr = _data["timeStr"] as string;
		showCastarProTimeCallBack = _data["callback"] as Boo.Lang.ICallable;
		// Replaces the sale handler set in Init, so OK closes the popup and runs the stored
		// callback instead.
		sellBtn.OnClick = new System.Action(CloseShowCastarProTimePop);
		sellTip.txt = string.Format(Data.getArString("Steal.Logic_5"), timeStr);	
		sellTip3.SetVisible(false);
	}

    public virtual void CloseShowCastarProTimePop()
    {
		MenuMgr.instance.PopMenu("");
		showCastarProTimeCallBack.Call(new object[0]);
    }
	
	public virtual void reqSellItem()
	{
		System.Action<HashObject> callback = sellItemSuc;
		UnityNet.SellItems(urlParams, callback, null);
	}

    public override void DrawItem()
    {
		sellTip.Draw ();
		sellBtn.Draw ();
		cancelBtn.Draw ();
		sellTip3.Draw ();
    }
	#region Callback
	/// <summary>
	/// On an ok reply, each update_items key is an item type id holding its new count. Whatever the
	/// result, the popup closes and closeFunc runs.
	/// </summary>
	void sellItemSuc(HashObject result)
	{
		if(Global.ToBool (result["ok"]))
		{var mySeed = GameMain.instance().getSeed();
			if(result["update_items"] != null)
			{
				var updateItems = result["update_items"] as HashObject;
				var updateItemsKeys = _Global.GetObjectKeys(updateItems);
				for (int i = 0; i < updateItemsKeys.length; ++i) 
				{
					int itemType = Global.INT32 (updateItemsKeys[i]);
					int count = Global.INT32 (updateItems[updateItemsKeys[i] as string]);
					MyItems.instance().updateMyItemCount(itemType, count);
				}			
			}
			if(result["updateSeed"] != null)
				UpdateSeed.instance().update_seed (result["updateSeed"]);
			if(result["castar"]["castarValue"] != null)
				mySeed["castar"]["castarValue"].Value = Global.INT32(result["castar"]["castarValue"]);	
			// Refreshes the inventory's sell button visibility after a sale.
			var inv = MenuMgr.getInstance().GetMenu("InventoryMenu") as InventoryMenu;
			inv.SellButtonVisibleStatus();
			var tipStr = Data.getArString("Steal.Logic_19");
			MenuMgr.instance.PushMessage (tipStr);
		}
		MenuMgr.instance.PopMenu ("");	
		closeFunc.Call(new object[0]);
	}
	#endregion
}
