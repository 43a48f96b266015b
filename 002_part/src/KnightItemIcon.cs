using System;
using UnityEngine;
using Boo.Lang;

/// <summary>
/// The picture of a gear piece in the knight's gear rows and the blacksmith: its frame (by its
/// rarity), its picture, its skill stars and the legendary frame, the glow of new gear and the mark
/// of gear a knight wears; an empty slot shows the slot's own picture. A click calls the delegate
/// given to SetOnClickDelegate with this icon.
/// </summary>
[Serializable]
public class KnightItemIcon : UIObject
{
	public Button btn;
	public Label icon;
	public StarLevel star;
	// Marks gear that a knight wears.
	public Label itemIsInKnight;
	public Label newArmGlow;
	// The frame lit while the item is selected.
	public Label hilight;

	private Arm data;
	private bool isWarReport;
	private bool isNew;
	private ICallable onClick;
	private LegendaryLevel legendaryFrame;

	public override void Init()
	{
		btn.Init();
		btn.OnClick = new Action(OnClickIcon);
		icon.Init();
		hilight.SetVisible(false);
		newArmGlow.SetVisible(false);
		itemIsInKnight.SetVisible(false);
	}

	/// <summary>
	/// The gear shown (null for an empty slot).
	/// </summary>
	public virtual object Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value as Arm;
			DestroyLegendaryFrame();
			if (data == null)
			{
				star.SetVisible(false);
				newArmGlow.SetVisible(false);
				btn.mystyle.normal.background = null;
				icon.useTile = false;
				icon.mystyle.normal.background = null;
				return;
			}
			SetItemIconSpt(data);
			btn.mystyle.normal.background = TextureMgr.instance().LoadTexture(GearManager.Instance().GetBackgroundName(data), TexturePath.GEAR);
			btn.mystyle.active.background = TextureMgr.instance().LoadTexture(GearManager.Instance().GetBackgroundActiveName(data), TexturePath.GEAR);
			star.SetVisible(true);
			star.Init(GearManager.Instance().GetSkillCount(data));
			star.Level = data.StarLevel;
			legendaryFrame = LegendaryLevel.CreateInstance(data.GDSID, icon.rect);
			isNewArm(!isWarReport && data.IsNew);
		}
	}

	/// <summary>
	/// The gear's picture, from the gear sprite sheet.
	/// </summary>
	public virtual void SetItemIconSpt(Arm arm)
	{
		if (arm == null)
			return;
		icon.useTile = true;
		icon.tile.spt = TextureMgr.instance().GearSpt();
		icon.tile.name = GearManager.Instance().GetImageName(arm);
	}

	/// <summary>
	/// An empty slot: the slot's picture named imageName instead of gear.
	/// </summary>
	public virtual void SetNullItemIcon(string imageName)
	{
		icon.useTile = false;
		icon.mystyle.normal.background = TextureMgr.instance().LoadTexture(imageName, TexturePath.GEAR);
	}

	public virtual void SetOnClickDelegate(ICallable del)
	{
		onClick = del;
	}

	private void OnClickIcon()
	{
		if (onClick != null)
			onClick.Call(new object[] { this });
	}

	/// <summary>
	/// Gear of a battle report is another knight's: it never shows as new.
	/// </summary>
	public virtual void SetWarReport(bool warReport)
	{
		isWarReport = warReport;
	}

	public virtual void isNewArm(bool _isNew)
	{
		isNew = _isNew;
		newArmGlow.SetVisible(_isNew);
	}

	public virtual void Hilighten()
	{
		hilight.SetVisible(true);
	}

	public virtual void Darken()
	{
		hilight.SetVisible(false);
	}

	public override void Update()
	{
		btn.Update();
	}

	public override int Draw()
	{
		if (!visible)
			return 0;
		prot_calcScreenRect();
		GUI.BeginGroup(rect);
		btn.Draw();
		if (isNew)
			newArmGlow.Draw();
		icon.Draw();
		if (data != null)
		{
			if (legendaryFrame)
				legendaryFrame.Draw();
			star.Draw();
			if (data.IsArmed)
				itemIsInKnight.Draw();
		}
		hilight.Draw();
		GUI.EndGroup();
		return 0;
	}

	private void DestroyLegendaryFrame()
	{
		if (legendaryFrame)
			legendaryFrame.OnPopOver();
		legendaryFrame = null;
	}

	public override void OnPopOver()
	{
		DestroyLegendaryFrame();
		star.OnPopOver();
		TryDestroy(this);
	}
}
