/*
 * Popup that speeds up one queued action. OnPush stores the QueueItem, sets up the progress bar
 * and alliance-help button, and asks the shop for data with SetItems as the callback. SetItems
 * then fills the item list and wires the instant-finish button. Each frame, Update refreshes the
 * timer and bar, recalculates the gem price about once a minute, and closes the popup when no time
 * is left. Alliance help runs from handler_AllianceHelp to a confirm dialog, then requestHelp,
 * then requestOk.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SpeedUpMenu : PopMenu, IEventHandler
{
	// UI components in Unity's menu
	public Label separateLine1;
	
	public Label timeTxtLabel;
	public Label timeIconLabel;
	
	public PercentBar percentBar;
	public Button instantFinishBtn;
	
	public Button btn_allianeHelp;
	public Label l_allianceHelpCount;
	
	
	public ScrollList listView;
	public SpeedUpItem speedUpItem;
	
	public Label l_gem_label;
	public Label l_gem;
	
	/// <summary>
	/// Set in OnPush and used by Update, SetItems and the help handlers, so OnPush must come first.
	/// </summary>
	private QueueItem speedUpData;
	/// <summary>
	/// Chosen by calculateGems from classType and sent as "itemType" with instant-finish clicks and
	/// list rows.
	/// </summary>
	private int typeId = 0;
	private int classType;
	/// <summary>
	/// Remaining seconds at the last gem recalculation.
	/// </summary>
	private long onMinAgo;
	
	public Label crossIcon;
	
	/// <summary>
	/// Price multiplier from the shop params. A value strictly between 0 and 1 means a discount and
	/// shows the cross icon.
	/// </summary>
	private float rate = 0f;
	/// <summary>
	/// Gem price that the instant-finish click sends.
	/// </summary>
	private int totalGems = 0;
	
	public override void Init()
	{
		base.Init();
		listView.Init(speedUpItem);
		listView.itemDelegate = this;
		title.txt = Datas.getArString("Common.Speedup");
		
		float minw1 = 0;
		float maxw1 = 0;
		l_gem_label.txt = Datas.getArString("Common.Gems");
		// calc width
		l_gem_label.mystyle.CalcMinMaxWidth(new GUIContent(l_gem_label.txt), out minw1, out maxw1);
		// Places the gem amount just right of its label.
		l_gem.rect.x = l_gem_label.rect.x + l_gem_label.GetWidth();
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	private void UpdateNoQueueItem()
	{
		// Only scan entries recompute their remaining time in this per-frame hook.
		if (classType == Constant.SPEED_UP_TYPE_SCAN) { //scan
			speedUpData.calcRemainingTime();
		}
	}
	
	public override void Update()
	{
		listView.Update();
		UpdateNoQueueItem();
		long left = getTimeLeft();
		// Closes when there is no positive end time or when the remaining time reaches 0.
		if (speedUpData.endTime > 0 && left > 0) {
			timeTxtLabel.txt = fortress.Global.timeFormatStr(left);
			// The bar shows elapsed seconds. For example, start 1000, end 1600 and 200 left gives
			// 400 of 600.
			percentBar.update((float)(speedUpData.endTime - speedUpData.startTime - left));
			// For example, onMinAgo 500 and left 439 differ by 61, which is over 60. The price is
			// recalculated and onMinAgo becomes 439.
			if (onMinAgo - left > 60) {
				calculateGems(left);//calculate gems every 1 min.
				onMinAgo = left;
			}
		}
		else {
			close();
		}
	}
	
	public override void DrawItem()
	{
		separateLine1.Draw();
		listView.Draw();
		percentBar.Draw();
		timeIconLabel.Draw();
		timeTxtLabel.Draw();
		instantFinishBtn.Draw();
		btn_allianeHelp.Draw();
		l_allianceHelpCount.Draw();
		l_gem.Draw();
		l_gem_label.Draw();
		crossIcon.Draw();
	}

	public override void OnPush(object p)
	{
		base.OnPush(p);
		speedUpData = p as QueueItem;
		long timeLeft;
		classType = (int)speedUpData.classType;
		timeLeft = speedUpData.timeRemaining;
		onMinAgo = timeLeft;
		// The list and the instant-finish button are filled later, when the shop data reaches
		// SetItems.
		Shop.instance.getShopData(new DelegateCallable(SetItems));
		
		// Maximum is the full duration. The start value is the time already elapsed.
		percentBar.Init((float)(speedUpData.endTime - speedUpData.startTime - getTimeLeft()), (float)(speedUpData.endTime - speedUpData.startTime));
		
		checkAllianceHelp();
		
		l_gem.txt = Payment.instance().DisplayGems + string.Empty;
	}
	
	private void setVisibleItem()
	{
		bool visible = false;
		if (rate > 0 && rate < 1)
			visible = true;
		else
			visible = false;
			
		crossIcon.SetVisible(visible);
	}
	
	public override void handleItemAction(string type, object body)
	{
		// A row reporting it has no item makes the whole list rebuild from shop data.
		if (type == SpeedUpItem.ACTION_NOITEM)
		{
			Shop.instance.getShopData(new DelegateCallable(SetItems));
		}
	}
	
	public override void handleNotification(string type, object body)
	{
		switch (type)
		{
			case Constant.Notice.ALLIANCE_HELP_ARRIVED:
				checkAllianceHelp();
			break;
			case Constant.Notice.GEMS_UPDATED:
				l_gem.txt = Payment.instance().DisplayGems + string.Empty;
			break;
		}
	}
	
	protected virtual void checkAllianceHelp()
	{
		bool show = false;
		// Help is offered when config.allianceHelp is not false, the seed has alliance diplomacy
		// data, and the queue item allows help.
		if (!false.Equals(fortress.Data.getHashObjectValue(GameMain.instance().getSeed(), "config.allianceHelp"))
		&& GameMain.instance().getSeed()["allianceDiplomacies"] != null)
		{
			show = true;
		}
		
		if (show && speedUpData.canUseHelp())
		{
			btn_allianeHelp.changeToBlue();
			btn_allianeHelp.OnClick = new System.Action<object>(handler_AllianceHelp);
		}
		else
		{
			btn_allianeHelp.changeToGrey();
			btn_allianeHelp.OnClick = new System.Action<object>(handler_AllianceHelp_NotFit);
		}

		btn_allianeHelp.txt = Datas.getArString("SpeedUp.Request_Alliance_Help");
		
		// Shows used and maximum help counts, for example "(2/5)".
		l_allianceHelpCount.txt = "(" + speedUpData.help_cur + "/" + speedUpData.help_max + ")";
		
		speedUpData.helpNeedCheck = false;
	}
	
	public override void OnPop()
	{
		ServiceLocator.GetFteMgr().hideFTE(FTEConstant.Step.SPEED_UP_CLICK_INSTANT);
	}
	
	public virtual void SetListViewUpdateable(bool updateable)
	{
		listView.updateable = updateable;
	}
	
	public virtual long getTimeLeft()
	{
		return speedUpData.timeRemaining;
	}
	
	public virtual void SetItems()
	{
		UnityScript.Lang.Array items_arry = new UnityScript.Lang.Array();
		int itemType;
		long timeLeft = speedUpData.timeRemaining;
		UnityScript.Lang.Array itemTypes = global::SpeedUp.instance().sortSpeedUpItems(timeLeft);
		instantFinishBtn.SetVisible(true);
		// Must run before clickParam is built so that typeId and totalGems match the current class
		// type.
		calculateGems(timeLeft);
		Hashtable clickParam = new Hashtable();
		clickParam.Add("itemType", typeId);
		instantFinishBtn.clickParam = clickParam;
				
		instantFinishBtn.OnClick = new System.Action<object>(delegate(object param)
		{
			// Remaining time and totalGems are read when the button is clicked, not when SetItems
			// ran.
			long remaining = speedUpData.timeRemaining;
			global::SpeedUp.instance().useInstantSpeedUp(System.Convert.ToInt32((param as Hashtable)["itemType"]), totalGems, global::SpeedUp.instance().getItemListString((int)remaining), speedUpData.id);
		});
				
		int itemCount = 0;
		for (int index = 0; index < itemTypes.length; index++)
		{
			itemType = System.Convert.ToInt32(itemTypes[index]);
			string itemKey = ("i" + itemType);

			itemCount = fortress.Global.INT32(GameMain.instance().getSeed()["items"][itemKey]);
			// Skips item types the player owns none of and the shop does not sell.
			if (itemCount == 0 && !Shop.instance.IsItemExistInShop(itemType))
			{
				continue;
			}
			
			Hashtable itemData = new Hashtable();
			// Each row carries the action type, the item id, and the queue item's id and object.
			itemData.Add("itemType", typeId);
			itemData.Add("itemId", itemType);
			itemData.Add("targetId", speedUpData.id);
			itemData.Add("targetData", speedUpData);
			items_arry.push(itemData);
		}
		listView.SetData(items_arry);
		listView.ResetPos();
	}
	
	
	
	protected virtual void handler_AllianceHelp_NotFit(object param)
	{
		// This only shows an error when there is no alliance data; otherwise the click does
		// nothing.
		if (GameMain.instance().getSeed()["allianceDiplomacies"] == null)
			ErrorMgr.instance().PushError("", Datas.getArString("SpeedUp.Need_Alliance_4_Request_Help"));
	}
	
	protected virtual void handler_AllianceHelp(object param)
	{
		ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
		dialog.setDefautLayout();
		dialog.setContentRect(70, 140, 0, 400);
		dialog.setButtonText(Datas.getArString("Common.post"), Datas.getArString("Common.Cancel"));
		MenuMgr.getInstance().PushConfirmDialog(Datas.getArString("SpeedUp.Request_Alliance_Help_Content"), "", new CallableAction(requestHelp), null);
	}
	
	protected virtual void requestHelp()
	{
		MenuMgr.getInstance().PopMenu("");
		// The server's answer comes back through requestOk.
		Alliance.getInstance().reqAllianceHelp(speedUpData, requestOk);
	}
	
	protected virtual void requestOk(HashObject result)
	{
		if (System.Convert.ToBoolean(result["ok"].Value))
		{
			// On success, the help is marked sent and the button and count refresh. The invite is
			// then posted over the socket or through chat, depending on bChatSocket.
			speedUpData.helpSended();
			MenuMgr.getInstance().PushMessage(Datas.getArString("ToastMsg.Post_Alliance_Help_OK"));
			checkAllianceHelp();
			
			Hashtable helpData = new Hashtable();
			helpData.Add("dlv", speedUpData.level);
			helpData.Add("dName", speedUpData.itemName);
			if (fortress.Data.bChatSocket)
				SocketConnect.getInstance().helpInviterItem(helpData);
			else
				ChatData.getInstance().helpInviterItem(helpData);
		}
	}

	/// <summary>
	/// Clears the list once the popup is fully popped.
	/// </summary>
	public override void OnPopOver()
	{
		listView.Clear();
	}
	
	private void calculateGems(long timeLeft)
	{
		HashObject _hash = GameMain.instance().getSeed();
		// The rate is reset on each call. A classType matching no case keeps the previous typeId
		// and ends with rate 1.
		rate = 0;
		switch (classType)
		{
			case Constant.SPEED_UP_TYPE_RESEARCH:
				typeId = global::SpeedUp.PLAYER_ACTION_RESEARCH;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_upgrade_rate_research"]));
				break;
			
			case Constant.SPEED_UP_TYPE_BUILD:
				typeId = global::SpeedUp.PLAYER_ACTION_CONSTRUCT;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_upgrade_rate_building"]));
				break;
			case Constant.SPEED_UP_TYPE_TRAIN:
				typeId = global::SpeedUp.PLAYER_ACTION_TRAIN;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_speedup_rate_training"]));
				break;
			case Constant.SPEED_UP_TYPE_MARCH:
				typeId = global::SpeedUp.PLAYER_ACTION_MARCH;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_speedup_rate_march"]));
				break;
			case Constant.SPEED_UP_TYPE_FORTIFY:
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_speedup_rate_fortify"]));
				typeId = global::SpeedUp.PLAYER_ACTION_FORTIFY;
				break;
			case Constant.SPEED_UP_TYPE_SCOUT:
				typeId = global::SpeedUp.PLAYER_ACTION_SCOUT;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_speedup_rate_scout"]));
				break;
			case Constant.SPEED_UP_TYPE_SCAN:
				typeId = global::SpeedUp.PLAYER_ACTION_SCAN;
				rate = fortress.Global.FLOAT(fortress.Global.getValue(_hash["shop_params"]["buy_speedup_rate_scan"]));
				break;
		}
		
		// A missing, zero or negative rate becomes 1, which is treated as no discount.
		if (!(rate > 0))
			rate = 1;
		
		crossIcon.SetVisible(false);
		if (rate > 0 && rate < 1)
		{
			totalGems = global::SpeedUp.instance().getTotalGemDiscount((int)timeLeft, rate);
			int gem_cost = global::SpeedUp.instance().getTotalGemCost((int)timeLeft);
			// For example, with a full cost of 50 and a discounted price of 40, the text shows 50
			// with 40 in yellow and the cross icon, and 40 is charged. With a cost of 40 and a
			// discounted price of 45, totalGems becomes 40 and no cross is shown.
			if (gem_cost > totalGems)
			{
				instantFinishBtn.txt = " " + gem_cost + "  " + string.Format("<color=#fbfe0e>{0}</color>", totalGems + string.Empty) + " " + Datas.getArString("SpeedUp.BuyInstantFinish");
				crossIcon.SetVisible(true);
				// Puts the cross at the button's centre, minus half the content width, plus the
				// icon width, so it lies over the start of the text.
				crossIcon.rect.x = instantFinishBtn.rect.x + instantFinishBtn.rect.width / 2 - instantFinishBtn.GetWidth() / 2 +
				instantFinishBtn.image.width;
			}
			else
			{
				totalGems = gem_cost;
				instantFinishBtn.txt = " " + totalGems + " " + Datas.getArString("SpeedUp.BuyInstantFinish");
			}
		}
		else
		{
			// Reached with rate 1 or above, so the price comes from getTotalGemDiscount with no
			// cross icon.
			totalGems = global::SpeedUp.instance().getTotalGemDiscount((int)timeLeft, rate);
			instantFinishBtn.txt = " " + totalGems + " " + Datas.getArString("SpeedUp.BuyInstantFinish");
		}
	}
}
