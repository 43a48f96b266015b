/*
 * A popup for teleporting to typed map coordinates with an item. OnPush takes the item id and
 * shows the city's current position, and Update keeps both fields within 1 to 800 on every frame.
 * Submit opens a confirm dialog whose action, StartTeleport, sends the item id and coordinates to
 * MyItems.
 */
using UnityEngine;
using System;

using fortress;

[Serializable]
public class TeleportLocation : PopMenu
{
	public SimpleLabel xLabel;
	public SimpleLabel yLabel;
	public TextField xField;
	public TextField yField;
	public Button btnSubmit;
	public Button btnCancel;
	public SimpleLabel notify;
	public SimpleLabel newCoord;
	public SimpleLabel curCoord;
	public Label icon;
	public SimpleLabel line;
	
	private int itemId = 0;
	
	public override void Init()
	{
		base.Init();
		
		btnSubmit.txt = fortress.Data.getArString("Common.Submit");
		btnCancel.txt = fortress.Data.getArString("Common.Cancel_Button");
		btnCancel.OnClick = new Action<object>(
			delegate(System.Object param){
				MenuMgr.instance.PopMenu("");
		});
		// The confirm text is the localized prompt followed by the typed pair, such as "(120,45)",
		// on a new line. StartTeleport is handed to the dialog as its action rather than called
		// here.
		btnSubmit.OnClick = new Action<object>(delegate(object param) {
			string text_teleport_confirm;
			text_teleport_confirm = fortress.Data.getArString("Teleport.TeleportConfirm");
			text_teleport_confirm += "\n" + "(" + xField.txt + "," + yField.txt + ")";
			var confirmBox = MenuMgr.getInstance().getConfirmDialog();
			confirmBox.setLayout(600, 320);
			confirmBox.setContentRect(70, 75, 0,140);
			confirmBox.setButtonText(fortress.Data.getArString("Common.OK_Button"), fortress.Data.getArString("Common.Cancel"));
			MenuMgr.instance.PushConfirmDialog(text_teleport_confirm, "", new CallableAction(StartTeleport), null);
		});
		
		xLabel.txt = fortress.Data.getArString("Common.X");
		yLabel.txt = fortress.Data.getArString("Common.Y");
		newCoord.txt = fortress.Data.getArString("Common.NewCoordinates");
		
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().ItemSpt();
		icon.drawTileByGraphics = true;

		notify.txt = fortress.Data.getArString("Teleport.TeleportCondition");
		
		// itemId is still 0 here unless OnPush already ran; OnPush sets the title again from the
		// pushed id.
		title.txt = fortress.Data.getArString("itemName.i" + itemId);
		
		xField.type = TouchScreenKeyboardType.NumberPad;
		yField.type = TouchScreenKeyboardType.NumberPad;
		xField.filterInputFunc = InputUtil.MapLocationInputHandler;
		yField.filterInputFunc = InputUtil.MapLocationInputHandler;
		xField.inputDoneFunc = InputUtil.MapLocationInputFinishHandler;
		yField.inputDoneFunc = InputUtil.MapLocationInputFinishHandler;
		if (RuntimePlatform.Android == Application.platform)
		{
			xField.hidInput = false;
			yField.hidInput = false;
		}
	}
	
	public override void DrawItem()
	{
		icon.Draw();
		curCoord.Draw();
		line.Draw();
		newCoord.Draw();
		
		xLabel.Draw();
		yLabel.Draw();
		xField.Draw();
		yField.Draw();

		notify.Draw();

		btnSubmit.Draw();
		btnCancel.Draw();
	}
	
	// 弹出界面时刷新
	public override void OnPush(System.Object param)
	{
		// param is the item id, which also names the icon tile as "i" plus the id.
		itemId = fortress.Global.INT32(param);
	 	title.txt = fortress.Data.getArString("itemName.i" + itemId);
		icon.tile.name = "i" + itemId;
	
		int cityId = GameMain.instance().getCurCityId();
		HashObject cityInfo = GameMain.instance().GetCityInfo(cityId);
		string text_cityLocation = null;
		// If cityInfo is null, text_cityLocation stays null, and string concatenation treats it as
		// empty, so only the label and a newline show.
		if (cityInfo != null){
			text_cityLocation = "(" + cityInfo[fortress.Global.ARRAY_KEY_PREFIX + 2].Value + ", " + cityInfo[fortress.Global.ARRAY_KEY_PREFIX + 3].Value + ")";
		}
		curCoord.txt = fortress.Data.getArString("Common.CurrentCoordinates") + "\n" + text_cityLocation;
	}
	
	public override void Update()
	{
		// This runs on every frame, so out-of-range input is corrected as soon as it appears.
		CheckCoordinate(xField);
		CheckCoordinate(yField);
	}
	private void CheckCoordinate(TextField checkField)
	{
		if(checkField.txt == null || checkField.txt.Length < 1)
		{
			checkField.txt = "1";
			return;
		}
		int cusor;
		// Text that is not a number fails TryParse and leaves 0, which the next check turns into
		// "1". So "905" becomes "800", and "0" or "abc" becomes "1".
		int.TryParse(checkField.txt, out cusor);
		if(cusor <= 0)
			checkField.txt = "1";
		else if(cusor > 800)
			checkField.txt = "" + 800;
	}
	public virtual void StartTeleport()
	{
		// Reads the field text at the moment the dialog's action runs, so the coordinates sent are
		// whatever the fields hold then.
		int x = fortress.Global.INT32(xField.txt);
		int y = fortress.Global.INT32(yField.txt);
		MyItems.instance().useTeleportDo(itemId, x, y);
	}
}
