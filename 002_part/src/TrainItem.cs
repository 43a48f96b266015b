/*
 * Draws one row of the training queue and handles its cancel and speed-up buttons. SetRowData
 * binds a TrainInfo and fills the labels, icon and progress bar. Draw and Update then branch on
 * whether the batch has started, by comparing startTime with the current unix time. A started
 * batch shows speed-up, progress and remaining time, refreshed each Update. A waiting batch shows
 * its total time and a waiting notice.
 */
using UnityEngine;
using GText = fortress.Data;

[System.Serializable]
public class TrainItem : ListItem
{
	public Label trainTime; //等待时间
	
	public Label leftTime;
	
	protected Barracks.TrainInfo troopInfo; //训练的兵种
	
	public Label owned; //训练数量
	
	public Label seperateLine;
	
	public Button btnCancel; //取消训练按钮
	
	public ProgressBar progress;
	
	public SimpleLabel wait;
	
	protected bool bWait;
	
	public override void Init()
	{
		btnCancel.txt = GText.getArString("Common.Cancel");
		btnSelect.txt = GText.getArString("Common.Speedup");
		btnCancel.setBorder(30, 0, 30, 0);
		btnSelect.setBorder(30, 0, 30, 0);
		icon.useTile = true;
	}
		
	public override void SetRowData(object data)
	{
		troopInfo = data as Barracks.TrainInfo;
		
		title.txt = troopInfo.itemName;
		owned.txt = fortress.Data.getArString("Common.Train") + ":" + troopInfo.quant;
		
		btnSelect.clickParam = troopInfo;
		
		btnSelect.OnClick = delegate(object param){};
		btnCancel.OnClick = CancelTrain;
		btnSelect.OnClick = SpeedUp;
		
		//训练时间
		bWait = (troopInfo.startTime > GameMain.unixtime());
			trainTime.txt = fortress.Global.timeFormatStr(troopInfo.needed);
		
		///icon
		
		string picname = "ui_" + troopInfo.itemType;
		icon.tile.spt = TextureMgr.instance().UnitSpt();
		icon.tile.SetSpriteEdge(0);
		icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting(picname, TextureType.TROOP);
		
		// Progress runs from 0 to needed. Update sets it to needed minus timeRemaining, so with
		// needed 600 and 150 seconds remaining, the bar shows 450 of 600.
		progress.Init(troopInfo, 0, troopInfo.needed);
		
		description.txt = trainTime.txt;
		
		wait.txt = GText.getArString("OpenBarracks.TroopsWaitTraining");

    }

    public override int Draw()
	{
		// Returns 0 for an unbound row and -1 once drawn.
		if (troopInfo == null) return 0;
		GUI.BeginGroup(rect);
		title.Draw();
		icon.Draw();
		owned.Draw();
		
		if (troopInfo.startTime <= GameMain.unixtime())
		{
			btnSelect.Draw();
			progress.Draw();
			leftTime.Draw();
		}
		else
		{
			description.Draw();
			wait.Draw();
		}

		btnCancel.Draw();
		seperateLine.Draw();
		
		GUI.EndGroup();
		return -1;
	}

    public virtual void CancelTrain(object param)
    {
        // The callback broadcasts cancel_trian, which BarrackMenu handles by rerunning its
        // requirement check.
        Boo.Lang.ICallable cb = new System.Action(()=>{ MenuMgr.getInstance().sendNotification("cancel_trian", null); }).ToCallback();
        Barracks.instance().removeTraining(troopInfo.id, troopInfo.cityId, troopInfo.itemType,
            troopInfo.quant, troopInfo.endTime, troopInfo.startTime,troopInfo.needed, cb);
    }

    public virtual void SpeedUp(object param)
    {
        MenuMgr.instance.PushMenu("SpeedUpMenu", troopInfo, "trans_pop");
    }
		
	public override void Update()
	{
		if (troopInfo.startTime <= GameMain.unixtime())
		{
			// Runs only after the batch has started, so a waiting row keeps its total-time text.
			long leftTimeValue = troopInfo.timeRemaining;
		    leftTime.txt = fortress.Global.timeFormatStr(leftTimeValue);
			progress.SetCurValue(troopInfo.needed - troopInfo.timeRemaining);
		}
	}
}
