/*
 * Builds the artifact screen's list UI: a row for each artifact category, a row for each claimable
 * artifact, and a scroll view that fills itself with artifact rows.
 * ArtifactDetailScrollView.SetData clones the template row once per entry of an ArtifactCategory,
 * then calls Init and SetRowData on each clone and gives it the menu named MuseumBuilding as its
 * handler. In each artifact row, SetRowData picks gear or non-gear and normal or exchange mode,
 * then calls Reset. Reset fills the requirement labels and caps the batch count. The slider and
 * the number field keep each other in step, and both refresh the cost labels. A claim goes either
 * through ArtifactPopup or straight to GearExchangeMan, and on success a refresh-pieces
 * notification is sent; RefreshAllPieces then runs Reset on every row again.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using fortress;
using UnityScript.Lang;

/// <summary>
/// A category row; a click reports its ArtifactCategory to the handler under the action name
/// "artifact_item_click".
/// </summary>
[Serializable]
public class ArtifactCategoryItem : FullClickItem
{
	public Label lbl_x;
	public Label lbl_icon;
	public Label lblDes;
	public Label lblTitle;
	public Button btnNext;
	private ArtifactCategory data;
	public Label divideLine;
	
	public ArtifactCategoryItem() : 
		base()
	{
	}
	
	public override void Init()
	{
		base.Init();
		lbl_x.Init();
		// The icon draws from the building sprite sheet with an empty tile name until SetRowData
		// sets iconName.
		lbl_icon.useTile = true;
		lbl_icon.tile.spt = TextureMgr.instance().BuildingSpt();
		lbl_icon.tile.name = string.Empty;
		btnDefault.OnClick = handlerItem_Click;
		// The next arrow is shown only when running on the iPhone player.
		btnNext.SetVisible(Application.platform == RuntimePlatform.IPhonePlayer);
	}
	
	protected virtual void handlerItem_Click(object param)
	{
		// With no handler attached, a click does nothing.
		if (handlerDelegate != null)
		{
			handlerDelegate.handleItemAction("artifact_item_click", data);
		}
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		DrawDefaultBtn();
		lblTitle.Draw();
		lbl_icon.Draw();
		lbl_x.Draw();
		lblDes.Draw();
		btnNext.Draw();
		divideLine.Draw();
		GUI.EndGroup();
		return 0;
	}
	
	public override void SetRowData(object param)
	{
		// param must be an ArtifactCategory; otherwise data is null and reading data.category on
		// the next line throws.
		data = (param as ArtifactCategory);
		// The localization key is the prefix with the category appended, so a category of 3 gives
		// "Roundtower.categoryName3".
		lblTitle.txt = Data.getArString(RuntimeServices.op_Addition("Roundtower.categoryName", data.category));
		lblDes.txt = Data.getArString(RuntimeServices.op_Addition("Roundtower.categoryDesc", data.category));
		lbl_icon.tile.name = data.iconName;
	}
	
	public override void Update()
	{
		btnDefault.Update();
	}
}

/// <summary>
/// One claimable artifact: its name, count, up to three requirement lines and cost lines, a batch
/// slider with a number field, and a claim button.
/// </summary>
[Serializable]
public class ArtifactDetailItem : FullClickItem
{
	[SerializeField]
	private Label lbl_name;
	[SerializeField]
	private Label lbl_x;
	[SerializeField]
	private ItemPic lbl_icon;
	[SerializeField]
	private Button btnClaim;
	[SerializeField]
	private Label lbl_req1;
	[SerializeField]
	private Label lbl_req2;
	[SerializeField]
	private Label lbl_req3;
	[SerializeField]
	private Label lbl_more;
	[SerializeField]
	private Label lbl_sp1;
	[SerializeField]
	private Label lbl_sp2;
	[SerializeField]
	private Label lbl_sp3;
	[SerializeField]
	private Label lbl_more2;
	[SerializeField]
	private Button btnPic;
	[SerializeField]
	private Color itemCountTextColor;
	[SerializeField]
	private Color reqItemCountTextColor;
	[SerializeField]
	private Color reqItemInsufficientTextColor;
	public Label texLabel;
	public Color rareColor;
	public Slider slider;
	public Label sliderFrame;
	public InputText changeCnt;
	/// <summary>
	/// Default batch size, used whenever at least one claim is possible.
	/// </summary>
	private int defValue = 1;
	[SerializeField]
	private ComposedUIObj composedUiObj_info;
	[SerializeField]
	private ComposedUIObj composedUiObj_slider;
	[SerializeField]
	private Label lb_available;
	/// <summary>
	/// Upper bound for both the slider and the typed count, set by Reset.
	/// </summary>
	protected long maxChange;
	/// <summary>
	/// Starts at 100, and Reset only ever lowers it, so this instance keeps the smallest available
	/// value it has seen.
	/// </summary>
	protected long maxLimit = 100;
	private Artifact data;
	private Arm arm;
	/// <summary>
	/// When true, the claim button reads "Select" and opens the popup, and the slider is not drawn.
	/// </summary>
	private bool needExchangeGear;

	
	public ArtifactDetailItem() : 
		base()
	{
	}
	
	/// <summary>
	/// Clears arm and data, so SetRowData must run before Reset or Draw; SetData keeps that order.
	/// </summary>
	public override void Init()
	{
		base.Init();
		arm = null;
		data = null;
		btnDefault.OnClick = OnDefaultButton;
		btnPic.OnClick = OnClickPic;
		changeCnt.type = TouchScreenKeyboardType.NumberPad;
		changeCnt.filterInputFunc = handlerFilterInputFunc;
		changeCnt.inputDoneFunc = handlerInputDoneFunc;
		changeCnt.Init();
		slider.valueChangedFunc = new DelegateCallable(handlerSliderValueChanged);
		slider.touchDownFunc = new DelegateCallable(handlerSliderTouchDown);
		composedUiObj_slider.Init();
		composedUiObj_info.Init();
		lb_available.Init();
	}
	
	/// <summary>
	/// Keeps only digits and clamps the count to the range 0 to maxChange, then moves the slider
	/// and the cost labels to match. Example: with maxChange 5, digits 12 become 5 and the field
	/// shows "5"; a count of 0 returns an empty string, so the field stays blank.
	/// </summary>
	protected virtual string handlerFilterInputFunc(string oldStr, string newStr)
	{
		ArtifactDetailItem self = this;
		long maxCount = maxChange;
		string numberStr = Global.FilterStringToNumberStr(newStr);
		int count = 0;
		if (numberStr != string.Empty)
		{
			count = Global.INT32(numberStr);
		}
		count = ((count <= 0) ? 0 : count);
		count = (int)((count >= maxCount) ? maxCount : count);
		slider.SetCurValue(count);
		self.SetSpendPieceTxt(count);
		return (count == 0) ? string.Empty : RuntimeServices.op_Addition(string.Empty, count);
	}
	
	protected virtual string handlerInputDoneFunc(string input)
	{
		string text;
		// If input ends with no digits, the slider and the field go back to defValue, or to 0 when
		// nothing can be claimed.
		if (Global.FilterStringToNumberStr(input) == string.Empty)
		{
			slider.SetCurValue((maxChange == 0) ? 0 : defValue);
			changeCnt.txt = ((maxChange == 0) ? "0" : RuntimeServices.op_Addition(string.Empty, defValue));
			text = ((maxChange == 0) ? "0" : RuntimeServices.op_Addition(string.Empty, defValue));
		}
		else
		{
			text = input;
		}
		return text;
	}
	
	/// <summary>
	/// The other half of the sync with handlerFilterInputFunc: a slider move rewrites the field and
	/// the cost labels.
	/// </summary>
	protected virtual void handlerSliderValueChanged(long val)
	{
		ArtifactDetailItem self = this;
		changeCnt.txt = RuntimeServices.op_Addition(string.Empty, val);
		self.SetSpendPieceTxt((int)val);
	}
	
	/// <summary>
	/// Sends updateable 0 while the slider is held and 1 on release. There is no null check, so
	/// handlerDelegate must be set before the slider is used.
	/// </summary>
	protected virtual void handlerSliderTouchDown(bool val, Slider slider)
	{
		object actionParam = null;
		if (val)
		{
			Hash lockHash = new Hash();
			lockHash.Add("updateable", 0);
			actionParam = lockHash;
			handlerDelegate.handleItemAction("updateable", actionParam);
		}
		else
		{
			Hash unlockHash = new Hash();
			unlockHash.Add("updateable", 1);
			actionParam = unlockHash;
			handlerDelegate.handleItemAction("updateable", actionParam);
		}
	}
	
	public virtual void OnDefaultButton()
	{
		HandleClick(false);
	}
	
	public virtual void OnClickPic()
	{
		HandleClick(true);
	}
	
	/// <summary>
	/// Clicking the picture previews gear only when arm exists. Any other click opens ArtifactPopup
	/// and, if it became the current menu, hooks its claim-OK callback to the refresh notification.
	/// </summary>
	public virtual void HandleClick(bool onPic)
	{
		if (onPic)
		{
			if (arm == null)
			{
				return;
			}
			handlerDelegate.handleItemAction("PreviewGear", arm);
		}
		else
		{
			MenuMgr.instance.PushMenu("ArtifactPopup", data, "trans_pop");
			ArtifactPopup curArtifactOkMenu = MenuMgr.instance.GetCurMenu() as ArtifactPopup;
			if (curArtifactOkMenu)
			{
				curArtifactOkMenu.artifact.claimOkDelegate = new DelegateCallable(SendRefreshPiecesNotification);
			}
		}
	}
	
	/// <summary>
	/// texLabel is drawn tinted with rareColor only for gear, and GUI.color is reset to white so
	/// later widgets are not tinted.
	/// </summary>
	public override void DrawItems()
	{
		btnPic.Draw();
		base.DrawItems();
		btnClaim.Draw();
		lbl_icon.Draw();
		if (arm != null)
		{
			GUI.color = rareColor;
			texLabel.Draw();
			GUI.color = Color.white;
		}
		lbl_x.Draw();
		lb_available.Draw();
		composedUiObj_info.Draw();
		if (!needExchangeGear)
		{
			composedUiObj_slider.Draw();
		}
	}
	
	public override void SetRowData(object param)
	{
		data = (param as Artifact);
		// arm is only assigned for gear and is not cleared here; the earlier Init call is what
		// resets it for non-gear rows.
		needExchangeGear = GearExchangeMan.IsArtifactNeedExchangeGear(data);
		if (GearGDSCS.IsGear(data.category))
		{
			arm = GearDataFactory.CreateArm(data.category);
		}
		if (needExchangeGear)
		{
			btnClaim.txt = Data.getArString("Common.Select");
		}
		else
		{
			btnClaim.txt = Data.getArString("fortuna_gamble.win_claimButton");
		}
		Reset();
	}
	
	public override void Update()
	{
	}
	
	private string GetAvailableTxt(int available)
	{
		string text = string.Empty;
		// Formats data.available into the localized text for remaining exchange times.
		text = Data.getArString("SageTower.AvailableExchangeTimes2", (KArray)(System.Array)new int[]
		{
			data.available
		});
		return text;
	}
	
	/// <summary>
	/// Null gives an empty string. When own is below need, own uses the insufficient color and
	/// "/need" the normal count color, e.g. own 2 and need 5 gives "Name
	/// &lt;color=#A&gt;2&lt;/color&gt;&lt;color=#B&gt;/5&lt;/color&gt;"; otherwise both numbers
	/// share the normal color.
	/// </summary>
	private string GetRequirePieceTxt(Piece data)
	{
		string text;
		if (data == null)
		{
			text = string.Empty;
		}
		else
		{
			string format = string.Empty;
			if (data.own < data.need)
			{
				format = string.Format("{0} <color=#{4}>{1}</color><color=#{3}>/{2}</color>", new object[]
				{
					data.name,
					data.own,
					data.need,
					Global.ColorToHex(reqItemCountTextColor),
					Global.ColorToHex(reqItemInsufficientTextColor)
				});
			}
			else
			{
				format = string.Format("{0} <color=#{3}>{1}/{2}</color>", new object[]
				{
					data.name,
					data.own,
					data.need,
					Global.ColorToHex(reqItemCountTextColor)
				});
			}
			text = format;
		}
		return text;
	}
	
	/// <summary>
	/// Each of the first three pieces shows need × batch, e.g. need 4 at batch 3 shows "Cost: 12".
	/// Unused labels are blanked, and lbl_more2 shows "..." when there are more than three pieces.
	/// </summary>
	private void SetSpendPieceTxt(int batch)
	{
		UnityScript.Lang.Array pieces = data.pieces;
		Label[] lbls = new Label[]
		{
			lbl_sp1,
			lbl_sp2,
			lbl_sp3
		};
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length(lbls); i++)
		{
			if (i > pieces.length - 1)
			{
				lbls[i].txt = string.Empty;
			}
			else
			{
				lbls[i].txt = string.Format("{0}: <color=#{2}>{1}</color>", new object[]
				{
					Data.getArString("Common.Cost"),
					(pieces[i] as Piece).need * batch,
					Global.ColorToHex(reqItemCountTextColor)
				});
			}
		}
		if (lbl_more2 != null)
		{
			if (pieces.length > UnityScript.Lang.Extensions.get_length(lbls))
			{
				lbl_more2.txt = "...";
			}
			else
			{
				lbl_more2.txt = string.Empty;
			}
		}
	}

	public virtual void Reset()
	{
		ArtifactDetailItem self = this;
		string itemName = null;
		if (GearGDSCS.IsGear(data.category))
		{
			itemName = GearGDS.instance().GetGearName(data.category);
		}
		else
		{
			// Non-gear names come from the key "itemName.i" with the category appended.
			itemName = Data.getArString(RuntimeServices.op_Addition("itemName.i", data.category));
		}
		lbl_name.txt = string.Format("{0} <color=#{2}>X {1}</color>", itemName, data.num, Global.ColorToHex(itemCountTextColor));
		lbl_icon.SetId(data.category);
		UnityScript.Lang.Array pieces = data.pieces;
		Label[] lbls = new Label[]
		{
			lbl_req1,
			lbl_req2,
			lbl_req3
		};
		for (int i = 0; i < UnityScript.Lang.Extensions.get_length(lbls); i++)
		{
			if (i > pieces.length - 1)
			{
				lbls[i].txt = string.Empty;
			}
			else
			{
				Label reqLabel = lbls[i];
				ArtifactDetailItem item = this;
				object piece = pieces[i];
				// Elements that are not already Piece are converted by the Boo runtime before
				// formatting.
				if (!(piece is Piece))
				{
					piece = RuntimeServices.Coerce(piece, typeof(Piece));
				}
				reqLabel.txt = item.GetRequirePieceTxt((Piece)piece);
			}
		}
		if (lbl_more != null)
		{
			if (pieces.length > UnityScript.Lang.Extensions.get_length(lbls))
			{
				lbl_more.txt = "...";
			}
			else
			{
				lbl_more.txt = string.Empty;
			}
		}
		lb_available.txt = self.GetAvailableTxt(data.available);
		// Example: available 30 lowers maxLimit from 100 to 30. Then CanClaimTimes 7 gives
		// maxChange 7, and CanClaimTimes 50 gives 30.
		maxLimit = (long)Mathf.Min(data.available, (float)maxLimit);
		maxChange = ((data.CanClaimTimes() >= maxLimit) ? maxLimit : data.CanClaimTimes());
		slider.Init(maxChange);
		// When nothing can be claimed, the minimum, current value, cost labels and field are all
		// set to 0 instead of defValue.
		slider.SetMinValue((maxChange == 0) ? 0 : defValue);
		slider.SetCurValue((maxChange == 0) ? 0 : defValue);
		self.SetSpendPieceTxt((maxChange == 0) ? 0 : defValue);
		changeCnt.txt = ((maxChange == 0) ? "0" : RuntimeServices.op_Addition(string.Empty, defValue));
		if (data != null && data.CanClaim())
		{
			lbl_x.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/icon_satisfactory");
			btnClaim.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_normal");
			btnClaim.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_blue_down");
			// Claim is hooked up only in the claimable branch; otherwise the button is greyed and
			// disabled.
			btnClaim.OnClick = Claim;
			btnClaim.SetDisabled(false);
		}
		else
		{
			lbl_x.mystyle.normal.background = null;
			btnClaim.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal");
			btnClaim.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/button/button_60_grey_normal");
			btnClaim.SetDisabled(true);
		}
		if (arm != null)
		{
			rareColor = GearManagerCommon.GetRareColor(arm.Rare);
		}
	}
	
	/// <summary>
	/// Posts NotifyRefreshPieces, with the current menu as the payload.
	/// </summary>
	public virtual void SendRefreshPiecesNotification()
	{
		MenuMgr.getInstance().sendNotification(MuseumBuilding.NotifyRefreshPieces, MenuMgr.getInstance().GetCurMenu());
	}
	
	public virtual void OnClaimOK(HashObject result)
	{
		SendRefreshPiecesNotification();
	}
	
	public virtual void Claim()
	{
		// In exchange mode the claim goes through the popup; otherwise the slider's batch is
		// stored on data before the request.
		if (needExchangeGear)
		{
			HandleClick(false);
		}
		else
		{
			data.batch = slider.GetCurValue();
			GearExchangeMan.Instance().ClaimArtifact(data, new DelegateCallable(OnClaimOK));
		}
	}
}

/// <summary>
/// The detail panel for one category: a title, a back button, and either the list of artifact rows
/// or a description label.
/// </summary>
[Serializable]
public class ArtifactDetailScrollView : UIObject, IEventHandler
{
	[SerializeField]
	private Label desLabel;
	[SerializeField]
	private ScrollView scrollView;
	[SerializeField]
	private ArtifactDetailItem scrollItem;
	public Label title;
	[SerializeField]
	private Button btnBack;
	private UnityScript.Lang.Array dataArray;
	private ICallable backFunc;
	[NonSerialized]
	public static string RESET_EVENT_DISPLAY = "resetDis";

	public ArtifactDetailScrollView() : 
		base()
	{
	}
	
	/// <summary>
	/// The value is converted to ICallable. The back button gets the wrapped delegate's Target only
	/// when it is a DelegateCallable; otherwise OnClick becomes null.
	/// </summary>
	public virtual object backFunction
	{
		set
		{
			ArtifactDetailScrollView self = this;
			object callback = value;
			if (!(value is ICallable))
			{
				callback = RuntimeServices.Coerce(callback, typeof(ICallable));
			}
			self.backFunc = (ICallable)callback;
			if (btnBack != null)
			{
				btnBack.OnClick = (backFunc as DelegateCallable)?.Target;
			}
		}
	}
	
	public override void Init()
	{
		base.Init();
		desLabel.txt = string.Empty;
		desLabel.Init();
		scrollView.Init();
		scrollItem.Init();
	}
	
	public override int Draw()
	{
		title.Draw();
		btnBack.Draw();
		desLabel.Draw();
		scrollView.Draw();
		return 0;
	}
	
	/// <summary>
	/// Both methods empty and hide the list; only showDescription keeps the description label
	/// visible.
	/// </summary>
	public virtual void showDescription()
	{
		scrollView.clearUIObject();
		scrollView.SetVisible(false);
		desLabel.SetVisible(true);
	}
	
	public virtual void hideSelf()
	{
		scrollView.clearUIObject();
		scrollView.SetVisible(false);
		desLabel.SetVisible(false);
	}
	
	public virtual void SetData(object param)
	{
		ArtifactCategory category = param as ArtifactCategory;
		title.txt = Data.getArString(RuntimeServices.op_Addition("Roundtower.categoryName", category.category));
		dataArray = category.ToArray();
		scrollView.clearUIObject();
		scrollView.MoveToTop();
		// Rows report to this menu, not to this view, so their actions go to MuseumBuilding.
		MuseumBuilding thisMuseum = MenuMgr.getInstance().GetMenu("MuseumBuilding") as MuseumBuilding;
		if (dataArray != null)
		{
			// An empty category shows the museum's no-event text in place of the list.
			if (dataArray.length == 0)
			{
				scrollView.SetVisible(false);
				desLabel.SetVisible(true);
				desLabel.txt = ServiceLocator.GetMuseum().getNoEventDes;
			}
			else
			{
				scrollView.SetVisible(true);
				desLabel.SetVisible(false);
				ArtifactDetailItem item = null;
				for (int i = 0; i < dataArray.length; i++)
				{
					// Each row is a clone of the template scrollItem, which is never added to the
					// list itself.
					item = (ArtifactDetailItem)UnityEngine.Object.Instantiate(scrollItem);
					item.Init();
					item.SetRowData(dataArray[i]);
					item.handlerDelegate = thisMuseum;
					scrollView.addUIObject(item);
				}
				// Layout runs once, after every row has been added.
				scrollView.AutoLayout();
			}
		}
	}
	
	public virtual void handleItemAction(string action, object param)
	{
		ArtifactDetailScrollView self = this;
		string actionName = action;
		if (actionName == RESET_EVENT_DISPLAY)
		{
			self.resetDisplay();
		}
	}
	
	private void resetDisplay()
	{
		// This only logs a warning.
		Debug.LogWarning("Reset Display in ArtifactDetailScrollView");
	}
	
	public override void Update()
	{
		scrollView.Update();
	}
	
	public override void OnClear()
	{
		scrollView.clearUIObject();
	}
	
	/// <summary>
	/// Recomputes every row by calling Reset, e.g. after a claim changes piece counts.
	/// UnityRuntimeServices.Update writes the item back into the enumerator.
	/// </summary>
	public virtual void RefreshAllPieces()
	{
		UnityScript.Lang.Array items = scrollView.getUIObject();
		ArtifactDetailItem item = null;
		System.Collections.IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(items);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is ArtifactDetailItem))
			{
				current = RuntimeServices.Coerce(current, typeof(ArtifactDetailItem));
			}
			item = (ArtifactDetailItem)current;
			item.Reset();
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
		}
	}
}
