/*
 * Popup for selling a chosen group of inventory items for castar value or gold. OnPush reads the
 * castar value, cap and protection end time from the seed and shows the group name. It also resets
 * each item's selected sell count and gives each item calSellValue as a callback, so totals and
 * the sell button refresh when counts change. Update refreshes the protection countdown each
 * frame. ClickSellBtn recomputes the totals and, if anything has value, opens CastarConfirmPopup
 * with the city id, an id,count list, the totals and Close.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class SellItemPopup : PopMenu , IEventHandler
{
	// Label
	public Label castValue;
	public Label proTip;
	public Label sellType;
	public Label bg;
	
	// List
	public ScrollList sellList;
	public ListItem itemTemplate;
	
	// btn
	public Button sellBtn;
	public Button cancelBtn;
	
	public Label sellTips;
	
	//保护时间
	private long proTime = 0;
	
	private UnityScript.Lang.Array sellItems;
	private long sellCastarValue,sellGoldValue;
	
	public SellItemPopup ()
	{
	}
	
	public override void Init ()
	{
		base.Init ();
		
		sellList.Init(itemTemplate);
		
		// Close and Cancel both pop the top menu.
		btnClose.OnClick = new Action(Close);
		cancelBtn.OnClick = new Action(Close);
		cancelBtn.txt = fortress.Data.getArString("Common.Cancel");
		sellBtn.txt = fortress.Data.getArString("Common.Sell");
		sellBtn.OnClick = new Action(ClickSellBtn);
	}
	
	private void Close()
	{
		MenuMgr.instance.PopMenu("");
	}
	
	public override void Update()
	{
		base.Update();
		updateProtectionTime();
		sellList.Update();
	}
	
	public override void OnPush( object param )
	{
		base.OnPush(param);
		HashObject seed = GameMain.instance().getSeed();
		Hashtable data = param as Hashtable;
		
		//内政值
		int castarValue = (int)fortress.Global.INT64(seed["castar"]["castarValue"]);
		//最大值
		int cap = (int)fortress.Global.INT64(seed["castar"]["cap"]);
		
		castValue.txt = (fortress.Data.getArString("Steal.Logic_4")+": "+castarValue+"/"+cap);
		
		//获取保护时间
		if (seed["castar"] != null && seed["castar"]["protectTime"] != null)
			proTime = fortress.Global.INT64(seed["castar"]["protectTime"]);
		
		//出售物品类型
		sellType.txt = data["name"] as string;
		
		//出售物品列表
		sellItems = data["items"] as UnityScript.Lang.Array;
		for(int i = 0; i < sellItems.length; i ++)
		{
			InventoryInfo item = sellItems[i] as InventoryInfo;
			item.sellItemCallback = new DelegateCallable(new System.Action(calSellValue));
			item.selectSellCount = 0;
		}
		sellList.SetData(sellItems);
		sellList.AutoLayout();
		
		
		// Starts grey; calSellValue turns it blue once any selected count has value.
		sellBtn.changeToGrey();
	  
		calSellValue();
	}
	
	private void updateProtectionTime()
	{
		proTip.SetVisible(true);
		
		// proTime is a unix time and keeps its earlier value when the seed lacks protectTime.
		// Remaining seconds are proTime minus now, so 1000 minus 940 shows a red 60-second
		// countdown inside the Steal.Logic_12 text. Zero or negative remaining time, or no
		// proTime, shows the green Steal.Logic_7 text instead.
		if(proTime > 0)
		{
			long protectTime = proTime - GameMain.unixtime();
			if(protectTime > 0)
			{
				string timeStr = "<color=#ff0000>"+fortress.Global.timeFormatStr(protectTime)+"</color>";
				proTip.txt = string.Format(fortress.Data.getArString("Steal.Logic_12"),timeStr);
			}
			else
			{
				proTip.txt = "<color=\"#00a948\">"+fortress.Data.getArString("Steal.Logic_7")+"</color>";
			}
		}
		else
		{
			proTip.txt = "<color=\"#00a948\">"+fortress.Data.getArString("Steal.Logic_7")+"</color>";
		}
	}
	
	public override void DrawItem()
	{
		bg.Draw();
		castValue.Draw();
		sellType.Draw();
		proTip.Draw();
		sellList.Draw();
		sellTips.Draw();
		sellBtn.Draw();
		cancelBtn.Draw();
	}
	
	public override void OnPopOver()
	{
		base.OnPopOver();
		sellList.Clear();
	}
	
	private void calSellValue()
	{
		sellCastarValue = 0;
		sellGoldValue = 0;
		
		for(int i = 0; i < sellList.Datas.length; i ++)
		{
			InventoryInfo item = sellItems[i] as InventoryInfo;
			
			if(item.selectSellCount > 0)
			{
				// An item counts toward castar when it has a castar value, otherwise toward gold.
				// For example, 3 selected of an item with castarValue 20 and goldValue 5 adds 60
				// castar and no gold.
				if(item.castarValue > 0)
				{
					sellCastarValue += item.castarValue * item.selectSellCount;
				}
				else if(item.goldValue > 0)
				{
					sellGoldValue += item.goldValue * item.selectSellCount; 
				}
			}
		}
		
		string castarTip = "<color=#000000>"+sellCastarValue+"</color>";
		string goldTip = "<color=#000000>"+sellGoldValue+"</color>";
	  
		sellTips.txt = string.Format(fortress.Data.getArString("Steal.Logic_8"),castarTip,goldTip);
	  
		if(sellCastarValue > 0 || sellGoldValue > 0)
			sellBtn.changeToBlue();
		else
			sellBtn.changeToGrey();
	}
	
	public virtual void ClickSellBtn()
	{
		calSellValue();
		if(sellCastarValue > 0 || sellGoldValue > 0)
		{
			string urlParam = "";
			// Builds "id,count;" pairs for every selected item, so ids 7 ×2 and 9 ×1 give
			// "7,2;9,1;".
			for(int j = 0; j < sellItems.length; j ++)
			{
				InventoryInfo invent = sellItems[j] as InventoryInfo;
				if(invent.selectSellCount > 0)
					urlParam = urlParam + invent.id+","+invent.selectSellCount+";";
			}
			UnityScript.Lang.Array urlParams = new UnityScript.Lang.Array();
			int cityid = GameMain.instance().getCurCityId();
			urlParams.Add(cityid);
			urlParams.Add(urlParam);
			
			Hashtable hash = new Hashtable();
			hash.Add("urlParams",urlParams);
			hash.Add("type",CastarConfirmPopup.SELLITEM);
			hash.Add("sellCastar",sellCastarValue);
			hash.Add("sellGold",sellGoldValue);
			hash.Add("closeFunc",new DelegateCallable(new Action(Close)));
			MenuMgr.instance.PushMenu("CastarConfirmPopup",hash,"trans_pop");
		}
		
	}
	public override void handleItemAction( string action, object @params )
	{
	}
}
