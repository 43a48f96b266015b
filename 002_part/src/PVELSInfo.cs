/*
 * Pop-up that shows a PVE level's battle report: last-battle scores beside record scores for
 * troops sent and troops lost, a total score line for each, and a scrolling list of enemy troops.
 * OnPush reads the level's ScoreDetail and EnemiesDetail and fills the labels and list, and Update
 * animates two rotating light backgrounds and the scroll view. Resetting the score goes from
 * ResetPVEScore to the shared confirm dialog, whose ResetScoreCallable calls
 * OnResetScoreConfirmed, which closes the dialog and sends the reset request for the level.
 */
using System;
using UnityScript.Lang;
using UnityScript;
using Boo.Lang;
using Boo.Lang.Runtime;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;

[System.Serializable]
public class PVELSInfo : PopMenu
{
	public Label mtitle;

	public Label linetop;

	public Label t_HS;

	public Label HSTrophy;

	public PVEScore HSTop;

	public Label yellowBG;

	public Label l_troopSHi;

	public Label l_troopDH;

	public Label l_troopTH;

	public RotateUI lightBGtoRight;

	public RotateUI lightBGtoLeft;

	public Label l_t_curRecord;

	public Label l_t_tropy;

	public Label l_t_HRecord;

	public Label line1;

	public Label line2;

	public Label line3;

	public Label line4;

	public Label brownBG;

	public Label whiteBG;

	public Label l_troopSCur;

	public Label l_troopSCurScore;

	public Label l_troopDCur;

	public Label l_troopDCurScore;

	public Label l_troopTCur;

	public Label l_troopTCurScore;

	public Label l_SDesc;

	public Label HSLow;

	public ComposedUIObj title_con;

	public ComposedUIObj detail_con;

	public ScrollView scrollView_enemiesInfo;

	public Label lb_enemyInfo;

	public Label linetop2;

	public Label title_troopInfo;

	public ComposedUIObj enemiesInfo_con;

	private PVELevel.lScoreDetail ScoreData;

	private UnityScript.Lang.Array enemiesDetail;

	private PVELevel level;

	private ConfirmDialog confirmDialog;

	/// <summary>
	/// Adapts OnResetScoreConfirmed to the ICallable form the confirm dialog takes as its confirm
	/// callback; the return value is always null.
	/// </summary>
	private class ResetScoreCallable : ICallable
	{
		private PVELSInfo owner;

		public ResetScoreCallable(PVELSInfo owner)
		{
			this.owner = owner;
		}

		public object Call(object[] args)
		{
			owner.OnResetScoreConfirmed();
			return null;
		}
	}

	public PVELSInfo()
	{
	}

	public override void Init()
	{
		base.Init();
		l_t_tropy.useTile = true;
		l_t_tropy.drawTileByGraphics = true;
		l_t_tropy.Sprite = TextureMgr.instance().DefaultSpt();
		l_t_tropy.TileName = "trophy";
		mtitle.txt = fortress.Data.getArString("Pve.BattleReportTitle");
		// Placeholder texts; OnPush replaces both record labels once score data exists.
		l_t_curRecord.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Pve.LastBattle"), ":");
		l_t_HRecord.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Pve.MyRecord"), ":");
		t_HS.txt = fortress.Data.getArString("Pve.MyRecord");
		// The same speed with opposite directions makes the two light backgrounds turn against
		// each other.
		lightBGtoRight.InitSpeed(32, 1);
		lightBGtoLeft.InitSpeed(32, -1);
		scrollView_enemiesInfo.Init();
		lb_enemyInfo.Init();
	}

	public override void OnPush(object param)
	{
		// Fetched before the null checks, so the confirm dialog layout can still be set even when
		// the level has no score data.
		confirmDialog = MenuMgr.getInstance().getConfirmDialog();
		level = (param as PVELevel);
		ScoreData = level.ScoreDetail;
		enemiesDetail = level.EnemiesDetail;
		// With no score or enemy data the method returns early, and labels and list keep whatever
		// an earlier push left in them.
		if (RuntimeServices.EqualityOperator(ScoreData, null) || RuntimeServices.EqualityOperator(enemiesDetail, null))
		{
			return;
		}
		l_troopSCur.txt = fortress.Data.getArString("Pve.TroopSentScore");
		l_troopSCurScore.txt = RuntimeServices.op_Addition(string.Empty, ScoreData.s1);
		l_troopSHi.txt = RuntimeServices.op_Addition(string.Empty, ScoreData.s1t);
		l_troopDCur.txt = fortress.Data.getArString("Pve.TroopLostScore");
		l_troopDCurScore.txt = RuntimeServices.op_Addition(string.Empty, ScoreData.s2);
		l_troopDH.txt = RuntimeServices.op_Addition(string.Empty, ScoreData.s2t);
		l_troopTCur.txt = fortress.Data.getArString("Pve.TimeCostScore");
		// The time-cost rows always show the fixed text "1s" rather than a value from ScoreData.
		l_troopTCurScore.txt = "1s";
		l_troopTH.txt = "1s";
		l_SDesc.txt = RuntimeServices.op_Addition("  ", fortress.Data.getArString("Pve.LastBattle"));
		// A total score of zero shows the no-score text; otherwise the label reads the score
		// title, ": " and the number.
		l_t_curRecord.txt = ((int)ScoreData.st == 0) ? fortress.Data.getArString("Pve.NoScore") : RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Pve.PveScore"), ": "), ScoreData.st);
		l_t_HRecord.txt = ((int)ScoreData.stt == 0) ? fortress.Data.getArString("Pve.NoScore") : RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Pve.PveScore"), ": "), ScoreData.stt);
		int marchId = level.MarchId;
		MarchVO pveMarch = March.instance().getPVEMarch(marchId);
		bool isReturning = !RuntimeServices.EqualityOperator(pveMarch, null) && pveMarch.marchStatus == 1;
		lightBGtoRight.Begin();
		lightBGtoLeft.Begin();
		// Clears the previous level's enemy labels and scrolls to the top before the list is
		// rebuilt.
		scrollView_enemiesInfo.clearUIObject();
		scrollView_enemiesInfo.MoveToTop();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(enemiesDetail);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is PVELevel.lEnemyDetail))
			{
				current = RuntimeServices.Coerce(current, typeof(PVELevel.lEnemyDetail));
			}
			PVELevel.lEnemyDetail enemyDetail = (PVELevel.lEnemyDetail)current;
			// Each enemy row is a clone of the lb_enemyInfo template reading
			// "troopName:troopCount", for example "Archers:150".
			Label label = (Label)UnityEngine.Object.Instantiate(lb_enemyInfo);
			label.txt = string.Format("{0}:{1}", enemyDetail.troopName, enemyDetail.troopCount);
			UnityRuntimeServices.Update(enumerator, enemyDetail);
			scrollView_enemiesInfo.addUIObject(label);
		}
		// Laid out once after all rows are added, so rows stack in the order of EnemiesDetail.
		scrollView_enemiesInfo.AutoLayout();
		title_troopInfo.txt = fortress.Data.getArString("Common.Troops");
	}

	public override void DrawItem()
	{
		title_con.Draw();
		detail_con.Draw();
		enemiesInfo_con.Draw();
		scrollView_enemiesInfo.Draw();
	}

	public override void OnPopOver()
	{
		// Drops the cloned enemy labels when the pop-up closes, so they do not carry over into the
		// next push.
		scrollView_enemiesInfo.clearUIObject();
	}

	private void startMarch()
	{
		// Marching needs a building of type 7 at level 1 or higher in the current city; otherwise
		// an error is shown and no menu changes.
		if (Building.instance().getMaxLevelForType(7, GameMain.instance().getCurCityId()) <= 0)
		{
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("March.Need_GeneralsQuarters"));
			return;
		}
		PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
		// Returns to PVEMapMenu when it exists in the menu stack, otherwise closes only this
		// pop-up, then opens MarchMenu with the level id and type 10.
		if (menu != null)
		{
			MenuMgr.instance.pop2Menu("PVEMapMenu");
		}
		else
		{
			MenuMgr.instance.PopMenu(string.Empty);
		}
		MenuMgr.instance.PushMenu("MarchMenu", new Hash
		{
			{
				"levelId",
				level.Id
			},
			{
				"type",
				10
			}
		}, "trans_pop");
	}

	private void ResetPVEScore()
	{
		// The layout must be set before the dialog is pushed so the dialog opens at this size.
		setConfirmDialogLayout();
		MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("ModalBuild.USureForResetPVEScore"), string.Empty, new ResetScoreCallable(this), null);
	}

	protected virtual void setConfirmDialogLayout()
	{
		confirmDialog.setLayout(600, 320);
		confirmDialog.setContentRect(70, 75, 0, 140);
		confirmDialog.setDefaultButtonText();
	}

	public override void Update()
	{
		lightBGtoRight.Update();
		lightBGtoLeft.Update();
		scrollView_enemiesInfo.Update();
	}

	internal void OnResetScoreConfirmed()
	{
		// Closes the confirm dialog first; the reset request is sent only when a level was stored
		// by OnPush, and it passes no completion callback.
		MenuMgr.instance.PopMenu(string.Empty);
		if (!RuntimeServices.EqualityOperator(level, null))
		{
			global::UnityNet.ResetPVEScore(level.Id, null);
		}
	}
}
