using System;
using System.Collections;
using UnityEngine;
using fortress;

/// <summary>
/// The new player's tutorial: steps of FTE_Steps ("step&lt;id&gt;" entries, as the other tutorial
/// managers keep theirs) shown one by one through an FTEDialog, from FTEConstant.Step.FTE_FIRST_STEP
/// until a step leads to FTEConstant.Step.COMPLETE_STEP or past the table. The step reached is kept
/// on the device by player and world; a player whose seed holds the tutorial's finish time, or who
/// reached the end, does not see it. While it runs, FTELocalServer stands for the server
/// (UnityNet), its seed changes step by step, and the menus take no input.
/// </summary>
[Serializable]
public class FTEMgrImpl : FTEMgr
{
	// The guide tells the new lord about the beginner protection, and the tutorial ends.
	[NonSerialized]
	public static Hashtable FTE_Steps = new Hashtable() {
		{"step" + FTEConstant.Step.FTE_FIRST_STEP, new Hashtable() {
			{"nextStep", FTEConstant.Step.COMPLETE_STEP},
			{"uiElements", new Hashtable[] {
				new Hashtable { {"type", "npcview"}, {"npcPath", "character_Morgause"}, {"bgh", 348}, {"bgy", 310} },
				new Hashtable { {"type", "typingtext"}, {"textPath", "FTE.NPC_End_2"}, {"textAligh", "upperleft"}, {"normal", new Hashtable { {"textColor", "FF452F18"}, {"background", string.Empty} }}, {"rect", new Hashtable { {"x", 300}, {"y", 495}, {"width", 300}, {"height", 240} }} },
			}},
		}},
	};

	public int curStep;

	protected bool finished;
	protected bool hidden;
	protected HashObject stepsData;
	protected FTEDialog fteDlg;
	protected StepVO curSVO;

	public override void PreInit()
	{
		stepsData = _Global.HashtableToHashObject(FTE_Steps);
		fteDlg = new FTEDialog();
		fteDlg.Init(this);
		fteDlg.SetFTEData(stepsData);
	}

	/// <summary>
	/// After the seed came: the step this player is at, then the game goes on loading.
	/// </summary>
	public override void Init()
	{
		int tvuid = Datas.instance().tvuid();
		int worldid = Datas.instance().worldid();
		HashObject player = GameMain.instance().getSeed()["players"];
		player = player == null ? null : player["u" + tvuid];
		if (PlayerPrefs.HasKey(StepKey(tvuid, worldid)))
			curStep = PlayerPrefs.GetInt(StepKey(tvuid, worldid));
		else if (player != null && !string.IsNullOrEmpty(Global.GetString(player["fteFinishTime"])))
			curStep = FTEConstant.Step.COMPLETE_STEP;
		else
			curStep = FTEConstant.Step.FTE_FIRST_STEP;
		finished = curStep >= FTEConstant.Step.COMPLETE_STEP;
		FTELocalServer.getInstance().setMgr(this);
		GameMain.instance().OnFTEInited();
	}

	/// <summary>
	/// The local seed gets what the steps up to the current one gave, and the game opens on the
	/// scene of that step.
	/// </summary>
	public override void firstInitStep()
	{
		if (finished)
			return;
		int level = FTELocalServer.getInstance().firstInitSeed(FTEConstant.Step.FTE_FIRST_STEP);
		Datas.instance().setScenceLevel(level);
	}

	public override void startFTE()
	{
		if (finished)
		{
			GameMain.instance().OnFTEComplete(false);
			return;
		}
		running = true;
		showStep(curStep);
	}

	/// <summary>
	/// The step after step in the table: its nextStep, or the one that follows it (StepVO); -1 past
	/// the table.
	/// </summary>
	public virtual int getNextStepBy(int step)
	{
		HashObject data = stepsData["step" + step];
		if (data == null)
			return -1;
		int next = Global.INT32(data["nextStep"]);
		return next == 0 ? step + 1 : next;
	}

	protected virtual void saveStep()
	{
		PlayerPrefs.SetInt(StepKey(Datas.instance().tvuid(), Datas.instance().worldid()), curStep);
	}

	protected virtual void showStep(int step)
	{
		curStep = step;
		hidden = false;
		saveStep();
		curSVO = fteDlg.loadStep(step);
		if (curSVO == null)
			finishFTE();
	}

	protected virtual void gotoStep(int step)
	{
		if (step < 0 || step >= FTEConstant.Step.COMPLETE_STEP || stepsData["step" + step] == null)
		{
			finishFTE();
			return;
		}
		FTELocalServer.getInstance().fillSeedByStep(step);
		showStep(step);
	}

	/// <summary>
	/// The end: kept on the device, told to the server (fte.php, the complete step), after which
	/// the game refreshes its seed; the game goes on as after a tutorial.
	/// </summary>
	protected virtual void finishFTE()
	{
		curStep = FTEConstant.Step.COMPLETE_STEP;
		finished = true;
		running = false;
		saveStep();
		PlayerPrefs.SetInt(FinishedKey, 1);
		fteDlg.clearStep();
		Hashtable form = new Hashtable();
		form.Add("step", FTEConstant.Step.COMPLETE_STEP);
		form.Add("act", "finish");
		UnityNet.reqWWW("fte.php", form, new Action<HashObject>(OnCommitFTE), null);
		GameMain.instance().OnFTEComplete(true);
	}

	private void OnCommitFTE(HashObject result)
	{
		GameMain.instance().ProcessAfterCommitFTE();
	}

	public override void handleItemAction(string action, object @params)
	{
		if (!running)
			return;
		if (action == FTEConstant.Action.Next)
			gotoStep(getNextStepBy(curStep));
		else if (action == FTEConstant.Action.SkipToEnd)
			gotoStep(FTEConstant.Step.FTE_SKIP2_STEP);
		else if (action == "end")
			finishFTE();
		else if (action == FTEConstant.Action.Show_GlobalMask)
			fteDlg.globalMask = Global.ToBool(@params);
	}

	public override bool isFinished
	{
		get { return finished; }
	}

	public override bool isForbiddenMenuMgrEvent
	{
		get { return running && !hidden; }
	}

	public override bool isAllowContentTouch
	{
		get { return !running; }
	}

	public override bool isCurrentCompleteFTE()
	{
		return finished;
	}

	// The game shows the next button of the step once the player did what it asked.
	public override void showFTENext(int step)
	{
		if (!running || curStep != step)
			return;
		hidden = false;
		fteDlg.showNext();
	}

	public override void hideFTE(int step)
	{
		if (!running || curStep != step)
			return;
		hidden = true;
		fteDlg.hideStep();
	}

	// The game reached what one of these steps waits for: the tutorial goes to the next step.
	public override void checkNextFTE(params int[] steps)
	{
		if (running && Array.IndexOf(steps, curStep) >= 0)
			handleItemAction(FTEConstant.Action.Next, curSVO);
	}

	public override void Update()
	{
		if (running)
			fteDlg.Update();
	}

	public override void FixedUpdate()
	{
		if (running)
			fteDlg.FixedUpdate();
	}

	public override void Draw()
	{
		if (running)
			fteDlg.Draw();
	}
}
