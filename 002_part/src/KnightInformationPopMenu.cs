/*
 * Shows a popup with the current knight's gear bonuses. The bonuses are split into a buff table
 * and a debuff table that are switched by a two-tab toolbar, alongside the knight's photo, icons
 * for the gear categories in use, and an experience bar. Init sets up widgets, tab handling and
 * touch registration and shows the buff tab. OnPush fills everything from the current knight's
 * data. Update and Draw run every frame, and OnPopOver frees the tables' resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class KnightInformationPopMenu : PopMenu, ITouchable
{
	public GearTroopTable tableBuff;
	public GearTroopTable tableDebuff;
	public KnightPhoto photo;

	private Dictionary<int,GearTroopItemData> mData;

	public Label barBg;
	public Label barBottom;
	public Label bottomLine;
	public Label LvTex;
	public Label[] gearTypes;
	public Label[] gearTypeBgs;
	public Texture[] defaultTexs;
	public Texture[] activeTexs;
	public ToolBar buffToolbar;

	public ProgressBar knightExpProgress;
	public Label knightExpLabel;

	override public void OnPush (object param)
	{
		// The knight's arms are calculated into a report and then formatted into a dictionary that
		// both tables read.
		mData = GearReport.Instance().Format(GearReport.Instance().Calculate(GearData.Instance().CurrentKnight.Arms, GearData.Instance().CurrentKnight.Name));

		foreach(Arm item in GearData.Instance().CurrentKnight.Arms)
		{
			if(item == null)
				continue;
			(gearTypes[item.Category-1] as Label).mystyle.normal.background = (Texture2D)activeTexs[item.Category -1];
		}

		// When the report formats to null, zeroed data is used so the tables still have values to
		// show.
		if (null == mData)
			mData = GearReport.Instance().GetZeroData();

		// Both tables get the same data, and the flag picks whether each shows buff or debuff
		// values.
		tableBuff.SetDatas(mData,true);
		tableDebuff.SetDatas(mData,false);

		tableBuff.OnPush();
		tableDebuff.OnPush();

		tableBuff.attack.txt = fortress.Data.getArString("Gear.EquipmentAttributeAttack");
		tableBuff.life.txt = fortress.Data.getArString("Gear.EquipmentAttributeLife");
		tableBuff.speed.txt = fortress.Data.getArString("Gear.EquipmentAttributeSpeed");
		tableBuff.load.txt = fortress.Data.getArString("Gear.EquipmentAttributeLoad");

		// The buff table leaves its debuff captions blank, and only the debuff table labels them.
		tableBuff.deattack.txt = string.Empty;
		tableBuff.delife.txt = string.Empty;

		tableDebuff.deattack.txt = fortress.Data.getArString("Gear.EquipmentAttributeAtkdebuff");
		tableDebuff.delife.txt = fortress.Data.getArString("Gear.EquipmentAttributeLifdebuff");

		photo.TheKnight = GearData.Instance().CurrentKnight;

		UnityScript.Lang.Array ret = General.instance().calcExpLvl(GearData.Instance().CurrentKnight.KnightID.ToString());

		// ret[0] and ret[2] of the level calculation feed both the label and the bar.
		int lv = fortress.Global.INT32(ret[0]);
		int nowExp = fortress.Global.INT32(ret[2]);

		knightExpProgress.Init(null,0,1);
		knightExpLabel.txt = lv.ToString() + "/"  +nowExp.ToString();

		float progress = int.Parse(lv.ToString());

		// The bar fraction is ret[0] divided by ret[2], so values 3 and 12 give 0.25.
		knightExpProgress.SetCurValue(progress/(float)nowExp);

	}

	override public void Init()
	{
		base.Init();
		tableBuff.Init();
		tableDebuff.Init();
		photo.Init();
		photo.line1.mystyle.normal.background = TextureMgr.instance().LoadTexture("title_bg_patten_1",TexturePath.GEAR);

		buffToolbar.SetOnNormalTxtColor(FontColor.Orange);

		knightExpProgress.Init();
		knightExpProgress.SetCurValue(0.5f);

		// Registering here lets GestureManager query the rect, z-order and visibility below.
		GestureManager.Instance().RegistTouchable(this);
		InitAbsoluteRect();
		buffToolbar.Init();
		buffToolbar.indexChangedFunc = OnTabChanged;
		string[] tabStrs = {fortress.Data.getArString("Gear.BuffTab"),fortress.Data.getArString("Gear.DebuffTab")};
		buffToolbar.toolbarStrings = tabStrs;
		// Index 0 is the buff tab, matching the visibility set just after and OnTabChanged.
		buffToolbar.selectedIndex = 0;
		tableBuff.SetVisible(true);
		tableDebuff.SetVisible(false);

		this.LvTex.txt = fortress.Data.getArString("Common.Troops");

		for (int i = 0; i < gearTypes.Length; i++) {
			(gearTypes[i] as Label).mystyle.normal.background = (Texture2D)defaultTexs[i];
		}
	}
	override public void Update () 
	{
		base.Update();
		// Only the table on the selected tab is updated each frame.
		if(buffToolbar.selectedIndex==0)
			tableBuff.Update();
		else
			tableDebuff.Update();
		photo.Update();
	}

	override public int Draw ()
	{
		base.Draw();
		// Scaling by m_scale is applied over the current matrix, which is restored after drawing
		// so later GUI calls are not affected.
		Matrix4x4 matrixBackup = GUI.matrix;
		Matrix4x4 scale = Matrix4x4.Scale(new Vector3(m_scale, m_scale, 1.0f));
		GUI.matrix = scale * matrixBackup;
		
		GUI.BeginGroup(rect);
		barBg.Draw();
		buffToolbar.Draw();
		barBottom.Draw();
		bottomLine.Draw();
		LvTex.Draw();
		knightExpProgress.Draw();
		knightExpLabel.Draw();
		tableBuff.Draw();
		tableDebuff.Draw();
		photo.Draw();
		for (int i = 0; i < gearTypes.Length; i++) {
			(gearTypeBgs[i] as Label).Draw();
			(gearTypes[i] as Label).Draw();
		}
		GUI.EndGroup();
		DrawInterface();
		GUI.matrix = matrixBackup;

		return 0;
	}

	public override void OnPopOver ()
	{
		tableBuff.DestroyResource();
		tableDebuff.DestroyResource();
	}

	private void OnTabChanged(int index)
	{
		tableBuff.SetVisible(index == 0);
		tableDebuff.SetVisible(index == 1);
	}

	public override string GetName ()
	{
		return string.Empty;
	}
	public override bool IsVisible ()
	{
		return visible;		
	}
	private Rect mAbsoluteRect;
	/// <summary>
	/// The touch area is a fixed 640 by 960 rect from the origin, not the popup's rect.
	/// </summary>
	private void InitAbsoluteRect()
	{
		mAbsoluteRect = new Rect(0,0,640,960);
	}
	public override Rect GetAbsoluteRect()
	{
		return mAbsoluteRect;
	}
	public override int GetZOrder()
	{
		// A z-order of 1000 is the value this popup reports to gesture handling.
		return 1000;
	}
	private MulticastDelegate mActivated;
	private Boo.Lang.ICallable receiverActivated;
	public override void SetTouchableActiveFunction(MulticastDelegate Activated)
	{
		mActivated = Activated;
	}

	private void DrawInterface()
	{
		// Each Draw passes this popup to any activation callback set through
		// SetTouchableActiveFunction.
		if(null != mActivated) mActivated.DynamicInvoke(this);
		if (null != receiverActivated) receiverActivated.Call(new object[] { this });
	}
}
