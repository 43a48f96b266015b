using System;
using UnityEngine;

/// <summary>
/// The training of one of the wall's defences, a sub-menu of the wall's menu (its row's click): the
/// defence, how many the player owns, a slider up to as many as the city can train (Walls.trainMax)
/// with the time they take (Walls.trainTime), and the train button (Walls.trainDefense). A locked
/// defence shows that it is locked instead.
/// </summary>
[Serializable]
public class TrainWallTroop : SubMenu
{
	public Label troopName;
	public SimpleLabel description;
	public Label owned;
	public Slider slider;
	public Label trainCnt;
	public Label trainTime;
	public Button btnTrain;
	public SimpleLabel unitUnlock;

	protected Walls.TroopInfo troopInfo;
	protected long trainNum;

	public override void Init(ComposedMenu parent)
	{
		base.Init(parent);
		btnTrain.txt = fortress.Data.getArString("Common.Train");
		btnTrain.OnClick = new Action<object>(Train);
		unitUnlock.txt = fortress.Data.getArString("Common.UnitLocked");
	}

	/// <summary>
	/// param is the defence's Walls.TroopInfo; the slider starts at the most the city can train.
	/// Later, the chosen count stays, within the new most.
	/// </summary>
	public override void OnPush(object param)
	{
		troopInfo = param as Walls.TroopInfo;
		troopName.txt = troopInfo.troopName;
		description.txt = troopInfo.description;
		trainNum = long.MaxValue;
		UpdateData();
	}

	public override void UpdateData()
	{
		owned.txt = fortress.Data.getArString("Common.youOwn") + " " + Walls.instance().getUnitCountForType(troopInfo.typeId);
		long max = (long)Walls.instance().trainMax(troopInfo.typeId);
		slider.Init(max);
		slider.SetCurValue(Math.Min(trainNum, max));
		trainNum = -1;
		Update();
	}

	/// <summary>
	/// The count and its time follow the slider.
	/// </summary>
	public override void Update()
	{
		if (troopInfo == null || trainNum == slider.GetCurValue())
			return;
		trainNum = slider.GetCurValue();
		trainCnt.txt = string.Empty + trainNum;
		trainTime.txt = fortress.Global.timeFormatStr((long)Walls.instance().trainTime(troopInfo.typeId, (int)trainNum));
	}

	public override void DrawItem()
	{
		btnBack.Draw();
		troopName.Draw();
		description.Draw();
		owned.Draw();
		if (troopInfo.bLocked)
		{
			unitUnlock.Draw();
			return;
		}
		slider.Draw();
		trainCnt.Draw();
		trainTime.Draw();
		btnTrain.Draw();
	}

	/// <summary>
	/// A zero count sends nothing; once the server has taken the training, the menus hear of it
	/// (MenuMgr.OnTrain: the wall's menu shows its training) and the chrome's training progress.
	/// </summary>
	public virtual void Train(object param)
	{
		if (slider.GetCurValue() <= 0)
			return;
		Walls.instance().trainDefense(troopInfo.typeId, (int)slider.GetCurValue(), 0, new DelegateCallable(new Action(delegate
		{
			MenuMgr.instance.OnTrain();
			MenuMgr.instance.UpdateTrainProgress();
		})));
	}
}
