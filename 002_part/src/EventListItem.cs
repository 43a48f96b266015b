/*
 * One claimable event row: title and countdown, a reward shown as a gear panel or an item picture,
 * piece requirement rows, and a claim button. Unless gears must be exchanged, the row also has a
 * slider and a number box for choosing how many batches to claim. SetRowData builds the pieces and
 * the layout; resetRowData refreshes the existing piece rows and counts. Update ticks the timer
 * and disables the button at end time. Claims and gear selection report to eventHandler with
 * RESET_EVENT_DISPLAY, and holding the slider asks the owner to stop scrolling.
 */
using System;
using UnityEngine;
using Boo.Lang;
using fortress;

[Serializable()]
public class EventListItem : ListItem, IEventHandler {
	protected int eventId;
	protected long endTime;
	/// <summary>
	/// Unix second of the last timer refresh; Update refreshes the countdown at most once per
	/// second.
	/// </summary>
	protected long oldTime;
	protected long presentTime;
	/// <summary>
	/// Once true, Update does nothing more and claim clicks are ignored.
	/// </summary>
	protected bool isEventOver;
	protected Arm arm;

	public Label bg;
	public Label titleBg;
	public Label eventName;
	public Label limitDes;
	public Label timeTitle;
	public Label lineDec;
	public ItemPic itemPic;
	public Label itemDes;
	public Label itemName;
	public Label itemRewardNum;
	public Label iconChangeState;
	public Label iconChangeStateForGear;
	public Label line;
	public Label requirementLabel;
	public ComposedUIObj componentEvent;
	public ComposedUIObj componentTitle;
	public ComposedUIObj componentPiece;
	public ComposedUIObj component;
	/// <summary>
	/// Drawn in place of the item picture group when arm is set, which happens only when the reward
	/// item is a gear.
	/// </summary>
	public GearInfoPanel gearInfoPanel;
	public EventPieceItem pieceObj;
	public Button claimBtn;
	/// <summary>
	/// Status icons chosen by data.canClaim.
	/// </summary>
	public Texture2D satisfied;
	public Texture2D unsatisfied;

	/// <summary>
	/// The owner that receives the RESET_EVENT_DISPLAY and "updateable" actions.
	/// </summary>
	public IEventHandler eventHandler;
	protected GearExchangeMan exchangeMan;
	
	public Slider slider;
	public InputText changeCnt;
	public Label msg;
	public int centerX;
	/// <summary>
	/// Default batch count, shown whenever at least one claim is possible.
	/// </summary>
	protected int defValue = 1;
	/// <summary>
	/// Slider maximum: the event's claimable times, capped at maxLimit.
	/// </summary>
	protected long maxChange;
	protected long maxLimit = 100;
	/// <summary>
	/// When true, the slider and count box are not drawn, the button moves to centerX, and the
	/// batch is not taken from the slider.
	/// </summary>
	protected bool needExchangeGear;
	protected EventEntity data;

	public override void Init() {
		eventName.Init();
		limitDes.Init();
		iconChangeState.Init();
		iconChangeStateForGear.Init();
		bg.Init();
		titleBg.Init();
		timeTitle.Init();
		lineDec.Init();
		itemPic.Init();
		itemDes.Init();
		itemName.Init();
		itemRewardNum.Init();
		line.Init();
		requirementLabel.Init();
		pieceObj.Init();
		claimBtn.Init();
		// The number pad and the filter keep the box numeric: the filter clamps the value and
		// moves the slider, and the done handler restores the default when the input is empty.
		this.changeCnt.type = TouchScreenKeyboardType.NumberPad;
		this.changeCnt.filterInputFunc = handlerFilterInputFunc;
		this.changeCnt.inputDoneFunc = handlerInputDoneFunc;
		this.changeCnt.Init();
		this.slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
		this.slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);

		componentTitle.component = new Label[]{eventName, timeTitle, limitDes, lineDec};
		componentEvent.component = new UIObject[]{itemPic, itemDes, itemName, itemRewardNum, iconChangeState};
		componentPiece.component = new UIObject[]{titleBg, requirementLabel, component};
		exchangeMan = GearExchangeMan.Instance();
	}

	public virtual int getId {
		get {
			return eventId;
		}
	}

	public override int Draw() {
		GUI.BeginGroup(rect);
		bg.Draw();
		componentTitle.Draw();
		if (this.arm != null) {
			this.gearInfoPanel.Draw();
			this.iconChangeStateForGear.Draw();
		} else componentEvent.Draw();
		componentPiece.Draw();
		if (!needExchangeGear) {
			slider.Draw();
			changeCnt.Draw();
		} else claimBtn.rect.x = centerX;
		claimBtn.Draw();
		msg.Draw();
		GUI.EndGroup();
		return 0;
	}

	/// <summary>
	/// Builds the piece rows, then derives the vertical layout from their total height.
	/// </summary>
	public override void SetRowData(object param) {
		data = param as EventEntity;
		needExchangeGear = GearExchangeMan.IsEventNeedExchangeGear(data);
		eventId = data.id;
		endTime = data.endTime;
		if (GearGDSCS.IsGear(data.itemId)) this.arm = GearDataFactory.CreateArm(data.itemId);
		claimBtn.OnClick = new Action<object>(handleClick);

		//set pieces
		EventPieceItem tempPiece = null;
		for (int i = 0; i < data.pieces.length; i++) {
			tempPiece = UnityEngine.Object.Instantiate(pieceObj) as EventPieceItem;
			tempPiece.Init();
			tempPiece.setData(data.pieces[i]);
			tempPiece.handlerDelegate = this;
			component.addUIObject(tempPiece);
		}
		component.AutoLayout();

		// The piece group ends at the bottom of the laid-out list; the slider, box and button sit
		// 22, 15 and 12 below it, msg sits 5 under the button, and the row ends 50 below the
		// button.
		componentPiece.rect.height = component.rect.height + component.rect.y;

		titleBg.rect.height = componentPiece.rect.height;

		slider.rect.y = componentPiece.rect.y + componentPiece.rect.height + 22;
		changeCnt.rect.y = componentPiece.rect.y + componentPiece.rect.height + 15;

		claimBtn.rect.y = componentPiece.rect.y + componentPiece.rect.height + 12;

		msg.rect.y = claimBtn.rect.y + claimBtn.rect.height + 5;

		rect.height = claimBtn.rect.y + claimBtn.rect.height + 50;
		bg.rect.height = rect.height;

		requirementLabel.txt = Data.getArString("Museum.requirement");
		claimBtn.txt = Data.getArString("fortuna_gamble.win_claimButton");
		// Remaining exchanges are limitQuantity minus changedQuantity; for example, 5 and 2 show
		// 3, and a result of 0 is shown as a red "0".
		msg.txt = String.Format(Data.getArString("SageTower.AvailableExchangeTimes"), data.limitQuantity - data.changedQuantity != 0 ? (object)(data.limitQuantity - data.changedQuantity) : "<color=#FF0000>0</color>");
		
		eventName.txt = data.eventName + String.Empty;
		limitDes.txt = "( " + Data.getArString("Museum.EventLimit") + ": "+ data.limitQuantity + " )";
		itemPic.SetId(data.itemId);
		this.itemDes.txt = Data.getArString("itemDesc." + "i" + data.itemId);
		this.itemName.txt = Data.getArString("itemName." + "i" + data.itemId);

		// The reward count is placed 10 to the right of the name's measured text width.
		Vector2 nameExtends = this.itemName.mystyle.CalcSize(new UnityEngine.GUIContent(this.itemName.txt));
		this.itemName.rect.width = nameExtends.x;
		this.itemRewardNum.rect.x = this.itemName.rect.x + this.itemName.rect.width + 10;
		this.itemRewardNum.txt = "x" + data.itemNum;

		// The status icon is set first, then isEventOver, because UpdateTimer and UpdateBtnClaim
		// both read isEventOver.
		UpdateStatusIcon();
		if (endTime > GameMain.unixtime())
			isEventOver = false;
		else
			isEventOver = true;
		UpdateTimer();
		UpdateBtnClaim();
		if (this.arm != null) {
			this.gearInfoPanel.SetArm(arm, data.itemNum);
			this.gearInfoPanel.SetShowBg(false);
		}

		// Example: CanClaimTimes 250 gives maxChange 100, and the slider and box start at 1;
		// CanClaimTimes 0 gives a slider range of 0 and a box showing "0".
		maxChange = data.CanClaimTimes() < maxLimit ? data.CanClaimTimes() : maxLimit;
		this.slider.Init(maxChange);
		this.slider.SetMinValue((maxChange != 0 ? defValue : 0));
		this.slider.SetCurValue((maxChange != 0 ? defValue : 0));
		this.changeCnt.txt = (maxChange != 0 ? String.Empty + defValue : "0");
	}

	/// <summary>
	/// Refreshes the existing piece rows by matching piece id, then the remaining count, status,
	/// timer, button and slider; it creates no rows and changes no layout.
	/// </summary>
	public virtual void resetRowData(object param) {
		data = param as EventEntity;
		UnityScript.Lang.Array uiobjects = component.getUIObject();
		EventPieceItem tempPiece = null;
		EventEntity.EventPiece tempData = null;
		for (int i = 0; i < data.pieces.length; i++) {
			tempData = data.pieces[i] as EventEntity.EventPiece;
			for (int j = 0; j < uiobjects.length; j++) {
				tempPiece = uiobjects[j] as EventPieceItem;
				if (tempData.id == tempPiece.getId)
					tempPiece.resetDisplay(tempData);
			}
		}
		this.msg.txt = String.Format(Data.getArString("SageTower.AvailableExchangeTimes"), data.limitQuantity - data.changedQuantity != 0 ? (object)(data.limitQuantity - data.changedQuantity) : "<color=#FF0000>0</color>");
		UpdateStatusIcon();
		if (data.endTime > GameMain.unixtime())
			isEventOver = false;
		else
			isEventOver = true;
		UpdateTimer();
		UpdateBtnClaim();
		maxChange = data.CanClaimTimes() < maxLimit ? data.CanClaimTimes() : maxLimit;
		this.slider.Init(maxChange);
		this.slider.SetMinValue((maxChange != 0 ? defValue : 0));
		this.slider.SetCurValue((maxChange != 0 ? defValue : 0));
		this.changeCnt.txt = (maxChange != 0 ? String.Empty + defValue : "0");
	}

	protected virtual void UpdateBtnClaim() {
		// Disabled once the event is over, or while the exchange manager says the event cannot be
		// claimed.
		this.changeBtnSkin(isEventOver || !GearExchangeMan.Instance().CanClaimEvent(data));
	}

	protected virtual void handleClick(object param) {
		// Clicks are checked again here, and data.canClaim is tested separately from the button
		// state.
		if (isEventOver || !data.canClaim) return;
		// The batch comes from the slider only in slider mode.
		if (!needExchangeGear) data.batch = (int)slider.GetCurValue();
		GearExchangeMan.Instance().ClaimEvent(data, new DelegateCallable(new Action(callBack)));
	}

	protected virtual void callBack() {
		// Asks the owner to refresh every row from the current museum data.
		eventHandler.handleItemAction(EventDetail.RESET_EVENT_DISPLAY, null);
	}

	public override void Update() {
		// Runs at most once per unixtime second; once endTime has passed, it sets isEventOver and
		// greys the button.
		if (isEventOver) return;
		if (!isEventOver) {
			long presentTime = GameMain.unixtime();
			if (presentTime - oldTime >= 1) {
				if (endTime - presentTime >= 0) {
					UpdateTimer();
					oldTime = presentTime;
				} else {
					isEventOver = true;
					changeBtnSkin(isEventOver);
				}
			}
		}
	}

	/// <summary>
	/// true greys and disables the button; false makes it blue and enables it.
	/// </summary>
	protected virtual void changeBtnSkin(bool canntClick) {
		if (canntClick) {
			this.claimBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal") as Texture2D;
			this.claimBtn.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal") as Texture2D;
			claimBtn.SetDisabled(true);
		} else {
			this.claimBtn.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal") as Texture2D;
			this.claimBtn.mystyle.active.background = TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down") as Texture2D;
			claimBtn.SetDisabled(false);
		}

	}

	public override void OnClear() {
		this.component.clearUIObject();
		// The gear panel is released only when a gear reward was set.
		if (this.arm != null) gearInfoPanel.OnPopOver();
	}

	protected virtual void UpdateStatusIcon() {
		Texture2D tempTex = null;
		if (data.canClaim)
			tempTex = this.satisfied;
		else
			tempTex = this.unsatisfied;
		if (this.arm != null)
			iconChangeStateForGear.mystyle.normal.background = tempTex;
		else
			iconChangeState.mystyle.normal.background = tempTex;
	}

	protected virtual void UpdatePieceUI() {
		EventPieceItem tempPiece = null;
		for (int i = 0; i < data.pieces.length; i++) {
			// Relies on SetRowData having added the piece rows in data.pieces order, so index i
			// matches piece i.
			tempPiece = this.component.getUIObjectAt(i) as EventPieceItem;
			tempPiece.UpdateUI();
		}
	}

	protected virtual void UpdateTimer() {
		string timeStr = Data.getArString("ModalEvent.TimeRemaining")+" ";
		// An ended event shows "0"; otherwise the remaining seconds are formatted in red.
		if (isEventOver)
			timeStr += "0";
		else 
			timeStr += "<color='red'>" + Global.timeFormatStr(endTime - GameMain.unixtime()) + "</color>";
		this.timeTitle.txt =  timeStr;
	}

	public virtual void handleItemAction(string action, object @params) {
		switch(action) {
		case "SelectGearsToExchange": {
			// Sets the target event and requests the owner refresh before opening the gear menu;
			// the menu callback stores the chosen ids and refreshes only this row's pieces and
			// button.
			exchangeMan.UpdateTargetEvent(this.data);
			eventHandler.handleItemAction(EventDetail.RESET_EVENT_DISPLAY, null);
			Hash menuParams = new Hash();
			menuParams.Add("piece", @params);
			menuParams.Add("callback", new DelegateCallable(new Action<int, System.Collections.Generic.List<int>>((gdsId, playerIdList) => {
						exchangeMan.StoreExchangePlayerIdList(gdsId, playerIdList);
						UpdatePieceUI();
						UpdateBtnClaim();
					})));
			MenuMgr.getInstance().PushMenu("GearSelectMenu", menuParams, "trans_immediate");
			break;}
		}
	}

	/// <summary>
	/// Reduces the input to digits, clamps it to the range 0 to maxChange, moves the slider, and
	/// returns empty for 0. Example: with maxChange 100, the digits "250" become "100", and "0"
	/// leaves the box blank.
	/// </summary>
	protected virtual string handlerFilterInputFunc(string oldStr, string newStr) {
		long limit = maxChange;
		string digits = Global.FilterStringToNumberStr(newStr);
		int val = 0;
		if (digits != string.Empty)
			val = Global.INT32(digits);
		val = val > 0 ? val : 0;
		val = val < (int)limit ? val : (int)limit;
		slider.SetCurValue(val);

		return val != 0 ? String.Empty + val : string.Empty;
	}

	/// <summary>
	/// When input ends with no digits, the slider and box go back to the default 1, or to 0 when
	/// nothing can be claimed; any other input is kept.
	/// </summary>
	protected virtual string handlerInputDoneFunc(string input) {
		if (Global.FilterStringToNumberStr(input) == string.Empty) {
			this.slider.SetCurValue(maxChange != 0 ? defValue : 0);
			this.changeCnt.txt = (maxChange != 0 ? String.Empty + defValue : "0");
			return (maxChange != 0 ? String.Empty + defValue : "0");
		}
		return input;
	}
	
	/// <summary>
	/// Keeps the number box in step with the slider.
	/// </summary>
	protected virtual void handlerSliderValueChanged(long val) {
		this.changeCnt.txt = String.Empty + val;
	}

	/// <summary>
	/// Pressing the slider sends updateable 0 so the owner's scroll view stops scrolling; releasing
	/// it sends 1 to turn scrolling back on.
	/// </summary>
	protected virtual void handlerSliderTouchDown(bool val, Slider slider) {
		object arg = null;
		if (val) {
			Hash lockArg = new Hash();
			lockArg.Add("updateable", 0);
			arg = lockArg;
			eventHandler.handleItemAction("updateable", arg);
		} else {
			Hash unlockArg = new Hash();
			unlockArg.Add("updateable", 1);
			arg = unlockArg;
			eventHandler.handleItemAction("updateable", arg);
		}
	}
}
