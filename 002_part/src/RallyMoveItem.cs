/*
 * Renders one row of the troop-movement list. SetRowData fills the labels from a march record and
 * shows either a transport icon or the knight's avatar. Draw repaints the row each frame and
 * refreshes the remaining-time suffix. Clicks on the row and on the view button share one handler,
 * which passes "view" and forwards the stored march to the list's delegate.
 */
using UnityEngine;

[System.Serializable]
public class RallyMoveItem : FullClickItem {
	public Label l_img;
	public GeneralIcon knightAvatar;
	public Label l_status;
	public Label l_action;
	public Label l_corxy;
	public Button btn_view;

	public Texture2D bg_line;
	public float bgY = 120;

	/// <summary>
	/// Set in SetRowData and read by Draw and buttonHandler.
	/// </summary>
	protected MarchVO rmVO;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Init() {
		base.Init ();
		knightAvatar.Init ();
		// Both click targets route through buttonHandler with "view", and the button itself is
		// visible only on iPhone builds.
		btnDefault.OnClick = btn_view.OnClick = buttonHandler;
		btnDefault.clickParam = btn_view.clickParam = "view";
		btn_view.SetVisible (Application.platform == RuntimePlatform.IPhonePlayer);
	}

	public override int Draw() {
		GUI.BeginGroup (rect);
		DrawDefaultBtn(); // initial btnDefault;
		line.Draw();
		// Rebuilt every frame so the countdown stays current, for example status string + "(" +
		// formatted timeRemaining + ")". Statuses 2 and 10 keep the text set in SetRowData.
		if (rmVO != null && rmVO.marchStatus != 2 && rmVO.marchStatus != 10) // completed item no counter
			l_status.txt = rmVO.marchStatusStr + "(" + fortress.Global.timeFormatStr(rmVO.timeRemaining) + ")";
		l_img.Draw ();
		knightAvatar.Draw ();
		l_action.Draw ();
		l_status.Draw ();
		l_corxy.Draw ();
		btn_view.Draw ();
		GUI.EndGroup ();
		return 0;
	}

	public override void SetRowData(object data) {
		// Init runs on every row assignment, so handlers and the avatar are rewired before new
		// data arrives.
		Init ();
		rmVO = data as MarchVO;

		//如果行营车和侦查的情况
		if (rmVO.marchType == 1 || rmVO.marchType == 5) {
			knightAvatar.SetVisible(false);
			l_img.SetVisible(true);
			l_img.useTile = true;
			l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
			l_img.tile.name = "icon_transport";
		} else {
			Knight knight = GearManager.Instance().GearKnights.GetKnight(rmVO.knightId);
			l_img.SetVisible(false);
			knightAvatar.SetVisible(true);
			knightAvatar.InitKnightData (knight);
			knightAvatar.DrawTileByGraphics = false;
		}
		//int pve关卡进度ID，如果为pve征服进度则显示名称
		if (rmVO.marchType == 10) {
			l_action.SetVisible(false);
			l_status.txt = rmVO.marchStatusStr;
			l_corxy.txt = fortress.Data.getArString("pve_title.l_" + rmVO.levelId);
		} else {
			l_action.SetVisible(true);
			l_action.txt = rmVO.marchTypeStr;
			l_status.txt = rmVO.marchStatusStr;
			l_corxy.txt = "(" + rmVO.toXCoord + "," + rmVO.toYCoord + ")";
		}
	}

	protected virtual void buttonHandler(object clickParam) {
		switch (clickParam as string) {
		case "view":
			if (handlerDelegate != null)
				handlerDelegate.handleItemAction("RALLY_ITEM_NEXT", rmVO);
			break;
		case "recall":
			RallyPoint.instance().recall(rmVO.marchId, rmVO.marchType, rmVO.cityId, null);
			MenuMgr.instance.PopMenu(string.Empty);
			break;
		case "speed":
			MenuMgr.instance.PushMenu("SpeedUpMenu", rmVO, "trans_pop");
			break;
		}
	}
}
