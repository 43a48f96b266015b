using System;
using UnityEngine;

/// <summary>
/// A row of the wall's defences in training (the wall's queue, Walls.TrainInfo): the defence, how
/// many, the time left (the whole time while it waits behind another); its buttons speed it up
/// (SpeedUpMenu) and cancel it (Walls.removeFortifications), where the server lets it.
/// </summary>
[Serializable]
public class WallTrainItem : ListItem
{
	public Label owned;
	public Label leftTime;
	public Button btnCancel;

	protected Walls.TrainInfo trainInfo;

	public override void Init()
	{
		btnSelect.txt = fortress.Data.getArString("Common.Speedup");
		btnCancel.txt = fortress.Data.getArString("Common.Cancel");
		btnSelect.OnClick = new Action<object>(SpeedUp);
		btnCancel.OnClick = new Action<object>(CancelTrain);
	}

	public override void SetRowData(object data)
	{
		trainInfo = data as Walls.TrainInfo;
		title.txt = trainInfo.itemName;
		owned.txt = fortress.Data.getArString("Common.Train") + ":" + trainInfo.quant;
		Update();
	}

	public override void Update()
	{
		if (trainInfo == null)
			return;
		bool waiting = trainInfo.startTime > GameMain.unixtime();
		trainInfo.timeRemaining = trainInfo.endTime - GameMain.unixtime();
		leftTime.txt = fortress.Global.timeFormatStr(waiting ? trainInfo.needed : Math.Max(0, trainInfo.timeRemaining));
	}

	public override int Draw()
	{
		if (!visible || trainInfo == null)
			return 0;
		GUI.BeginGroup(rect);
		title.Draw();
		owned.Draw();
		leftTime.Draw();
		btnSelect.Draw();
		if (trainInfo.canCancel)
			btnCancel.Draw();
		GUI.EndGroup();
		return -1;
	}

	public virtual void SpeedUp(object param)
	{
		MenuMgr.instance.PushMenu("SpeedUpMenu", trainInfo, "trans_pop");
	}

	/// <summary>
	/// Once the server has cancelled it, the wall's menu hears of it and shows the queue again.
	/// </summary>
	public virtual void CancelTrain(object param)
	{
		Walls.instance().removeFortifications(trainInfo.id, trainInfo.cityId, trainInfo.itemType, trainInfo.quant, trainInfo.endTime, trainInfo.startTime, trainInfo.needed,
			new DelegateCallable(new Action(delegate { MenuMgr.getInstance().sendNotification("cancel_trian", null); })));
	}
}
