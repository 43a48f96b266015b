/*
 * Alliance shop tab. show(true) asks the server for the item list, turns the reply into
 * AllianceShopItemData rows and stores an absolute refresh deadline in restTime. Update counts
 * that deadline down in the tip text and reloads the list once it passes. Buying goes through
 * handleItemAction, which checks loyalty points locally and either sends a buy request or opens
 * the DonateMore dialog. show(false) only shows a coming-soon text and the point total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSAREN;
using SELSAREN.DataTable;

[Serializable]
public class Info2_Shop : ComposedUIObj,IEventHandler
{
	public Label frame;
	public Label line;
	public ScrollList shopList;
	public ListItem itemTemplate;
	public Tile frameTop;
	public Tile bottom_texture;
	public Tile bgMiddleBodyPic;
	public Tile bottomTile;
	public int bgStartY = 5;
	protected int repeatTimes;
	public Label lbltip;
	public Label allianceIcon;
	public Label myPoint;
	public Label pointTip; 
	private long restTime = 0;
	private long startTime = 0;

	public override void Init()
	{
		bgMiddleBodyPic.name = "ui_bg_wood";
		frameTop.name = "frame_metal_top";
		frameTop.spt = TextureMgr.instance().BackgroundSpt();		
		frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
		UnityEngine.Rect topRect = frameTop.rect;
		topRect.x =0;
		topRect.y =0;
		frameTop.rect = topRect;
		lbltip.txt = string.Empty;
		// Number of background tiles needed to fill the panel, in effect rounding
		// height/tileHeight up: height 850 with tile 100 gives (int)(8.49+1) = 9.
		repeatTimes = (int)((this.rect.height-1)/bgMiddleBodyPic.rect.height+1);
		
		shopList.Init(itemTemplate);
		// lbltip and the tiles are left out here; DrawBackGround draws them.
		component = new UIObject[]{frame, line, shopList, allianceIcon, myPoint,pointTip};
		bottomTile.spt = TextureMgr.instance().BackgroundSpt();
		UnityEngine.Rect bottomRect = bottomTile.rect;
		// Fixed 640x105 toolbar strip at y 775.
		bottomRect.width= 640;
		bottomRect.height = 105;
		bottomRect.x = 0;
		bottomRect.y = 775;
		bottomTile.rect = bottomRect;
		bottomTile.name = "tool bar_bottom";	
	}
	
	public override void clearUIObject()
	{
		shopList.Clear();
	}
	
	public override void show()
	{
		show(false);
	}

	public virtual void show(bool enable)
	{
		// Zeroing restTime stops Update from counting down or reloading until a new reply sets a
		// fresh deadline.
		restTime = 0;
		pointTip.txt = fortress.Data.getArString("Alliance.LoyaltyPoints");
		AllianceExtInfo info = AllianceExtInfo.instance();
		shopList.Clear();
		if(enable == true){		
			lbltip.mystyle.alignment = UnityEngine.TextAnchor.UpperCenter;
			lbltip.rect.height = 50;
			lbltip.txt = fortress.Data.getArString("AllianceShop.ItemListSheet_Headline");
			myPoint.txt = fortress.Global.NumFormat(AllianceExtInfo.instance().MyExpendPoint);
			pointTip.txt = fortress.Data.getArString("Alliance.LoyaltyPoints");
			IDictionary paramter = new Dictionary<string,string>();
			paramter.Add("_ac", "list");
			UnitySNS.notifyHandler callback = delegate (HashObject result)
			{
				UnityScript.Lang.Array list = new UnityScript.Lang.Array();		
				string order = result["order"].Value as string;
				startTime = GameMain.unixtime();
				// Refresh defaults to 60 seconds unless the server sends a positive restTime. The
				// deadline is absolute: restTime 300 at unixtime 1000 gives 1300.
				long dd = 60;
				if(fortress.Global.INT64(result["restTime"]) > 0){
					dd = fortress.Global.INT64(result["restTime"]);
				}
				restTime = dd + GameMain.unixtime();
				// An empty order leaves the list empty, because it was cleared before the request.
				if(!string.IsNullOrEmpty(order))
				{
					UnityScript.Lang.Array itemIds = (UnityScript.Lang.Array)order.Split(new char[]{','});
					foreach(string s in itemIds)
					{
						int ItemID = fortress.Global.INT32(s);
						int amount = (int)MyItems.instance().countForItem(ItemID);
						int Cat = MyItems.GetItemCategory(ItemID);
						// The price comes from result["data"] keyed by the id string, and the
						// owned count comes from the local inventory.
						list.Add(new AllianceShopItemData(ItemID,fortress.Global.INT32(result["data"][s]),amount,Cat));
					}
					shopList.itemDelegate = this;
					shopList.SetData(list);
					shopList.ResetPos();
				}
			};
			UnityNet.AllianceShop(paramter,callback);
		}			
		else{
			lbltip.rect.height = 300;
			lbltip.txt = fortress.Data.getArString ("AllianceShop.ComingSoon");
			lbltip.mystyle.alignment = UnityEngine.TextAnchor.UpperLeft;
			myPoint.txt = fortress.Global.NumFormat(AllianceExtInfo.instance().MyExpendPoint);
		}
	}
	
	public override void Update()
	{
		base.Update();
		if(restTime - GameMain.unixtime() > 0){
			lbltip.txt = fortress.Data.getArString("AllianceShop.ItemListSheet_Headline") + " "+fortress.Global.timeFormatStr(restTime - GameMain.unixtime());
		}
		// restTime is zeroed before show(true) so the reload fires only once. show(true) also
		// resets it until the reply arrives.
		if(restTime > 0 && restTime < GameMain.unixtime()){
			restTime = 0;
			show(true);
		}
	}

	public virtual void handleItemAction(string action, object param)
	{
		if(action == "alliance_buy_item")
		{//从联盟商店买东东
			AllianceShopItemData shopData = param as AllianceShopItemData;
			if(shopData != null)
			{
				fortress.Global.Log(shopData.Price+"");
				// An unaffordable item never reaches the server; the player is offered the donate
				// dialog instead.
				if(shopData.Price > AllianceExtInfo.instance().MyExpendPoint){
					//余额不足
					DonateMore();
					return;
				}
				IDictionary paramter = new Dictionary<string,string>();
				paramter.Add("_ac", "buy");
				paramter.Add("itemId",shopData.ID+"");
				paramter.Add("cost",shopData.Price+"");
				// On reply the item is added locally, the list is refreshed and the price is
				// subtracted from the point total: 500 points minus a price of 120 leaves 380.
				UnitySNS.notifyHandler callback = delegate (HashObject result) {
					MyItems.instance().AddItem(shopData.ID);
					shopList.UpdateData();
					string message = fortress.Data.getArString("ToastMsg.BuySuccess");
					MenuMgr.instance.PushMessage(message);
					AllianceExtInfo.instance().MyExpendPoint = AllianceExtInfo.instance().MyExpendPoint-shopData.Price;
					myPoint.txt = fortress.Global.NumFormat(AllianceExtInfo.instance().MyExpendPoint);
				};	
				UnityNet.AllianceShop(paramter,callback);
			}
		}
	}
	/// <summary>
	/// Confirm dialog for too few points. Confirming pops the current menu and sends the
	/// "alliace_donate_more" notification; the cancel action is null.
	/// </summary>
	public virtual void DonateMore(){
		string msg = fortress.Data.getArString("Alliance.InsufficientAP_ToBuyAllianceShopItem");
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
		dialog.setLayout (600, 380);
		dialog.setTitleY(60);
		dialog.setContentRect(70, 140, 0, 100);
		MenuMgr.getInstance().PushConfirmDialog(msg,string.Empty, new CallableAction(delegate(){
			MenuMgr.getInstance().PopMenu(string.Empty);
			MenuMgr.getInstance().sendNotification("alliace_donate_more", null);
		}),null);
		// These settings are applied to the same dialog instance after it has been pushed.
		dialog.SetCancelAble(false);
		dialog.setButtonText (fortress.Data.getArString ("Alliance.DonateMore"), fortress.Data.getArString("Common.Cancel_Button"));
	}
	public override void DrawBackGround()
	{
		DrawMiddleBg();
		lbltip.Draw();
		
		if(frameTop.spt != null)
			frameTop.Draw(true);

		if(bottomTile.spt!=null)
			bottomTile.Draw(true);

	}
	
	//自动铺满背景  
	public virtual void DrawMiddleBg()
	{
		// Stacks repeatTimes-1 tiles down from bgStartY. With 8 repeats, tile height 100 and
		// bgStartY 5, the tiles start at y 5 through 605.
		for(int i = 0;i < repeatTimes-1;i ++)
			bgMiddleBodyPic.Draw(new UnityEngine.Rect(0, bgStartY + i * bgMiddleBodyPic.rect.height, 640, bgMiddleBodyPic.rect.height),true );
		
		// The last tile is drawn one pixel higher (y 704 in that example) with a false flag.
		bgMiddleBodyPic.Draw(new UnityEngine.Rect(0, bgStartY + (repeatTimes-1) * bgMiddleBodyPic.rect.height-1,640, bgMiddleBodyPic.rect.height), false );
	}
}
