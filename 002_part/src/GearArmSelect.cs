using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ring selector for gear: maps each arc slot to a gear category and fills the scroll list with the
/// player's gear of the selected category, as GearStoneSelect does for stones. ArmsType picks which
/// gear is listed: the gear no knight wears (to equip), or the gear that can be fed to the current
/// piece (neither locked, worn nor the current piece). With ShowRedRect, gear the current knight
/// cannot wear is marked red.
/// </summary>
[Serializable]
public class GearArmSelect
{
	[Serializable]
	public enum ArmsState
	{
		NotArmed,
		UnlockedNotArmedNotSelectArm
	}

	private int mCurrentType = Constant.ArmType.Sword;
	private int[] mArcIndexToCategory;
	public ArcSelectControl arcSelectControl;
	public ScrollList weaponsView;
	public Comparison<Arm> sortFunction = null;
	public Action<int> OnSelect = null;
	private ArmsState armsType = ArmsState.NotArmed;
	private bool showRedRect = false;
	private bool showJewl = true;
	private bool willToTop = false;

	public virtual void Init()
	{
		InitArcIndexToCategory();
		InitArcControl();
		willToTop = false;
	}

	private void InitArcIndexToCategory()
	{
		// Arc slot order is the blacksmith's: 0 sword, 1 shield, 2 helmet, 3 armour, 4 pants.
		mArcIndexToCategory = new int[]
		{
			Constant.ArmType.Sword,
			Constant.ArmType.Shield,
			Constant.ArmType.Helmet,
			Constant.ArmType.Armer,
			Constant.ArmType.Pants
		};
	}

	private void InitArcControl()
	{
		arcSelectControl.Init();
		arcSelectControl.OnTouchEnd = OnTouchEnd;
		arcSelectControl.UseTile = true;
	}

	public virtual ArmsState ArmsType
	{
		get
		{
			return armsType;
		}
		set
		{
			armsType = value;
		}
	}

	public virtual object ShowRedRect
	{
		set
		{
			showRedRect = (bool)value;
		}
	}

	/// <summary>
	/// Whether the listed gear shows the jewels in its sockets.
	/// </summary>
	public virtual void SetShowJewl(bool show)
	{
		showJewl = show;
	}

	public virtual int CurrentType
	{
		get
		{
			return mCurrentType;
		}
	}

	public virtual object Reset
	{
		set
		{
			willToTop = (bool)value;
		}
	}

	/// <summary>
	/// A category not in the arc table still becomes the current filter, but the arc highlight
	/// stays where it was.
	/// </summary>
	public virtual void SetArmType(int type)
	{
		mCurrentType = type;
		for (int i = 0; i < mArcIndexToCategory.Length; i++)
		{
			if (mArcIndexToCategory[i] == type)
			{
				arcSelectControl.SetCurrentItem(i);
				break;
			}
		}
	}

	private void OnTouchEnd(int index)
	{
		int category = mArcIndexToCategory[index];
		// Touching the already selected arc does nothing and fires no OnSelect.
		if (category == mCurrentType)
			return;
		SetArmType(category);
		if (OnSelect != null)
			OnSelect(index);
	}

	private List<Arm> GetArms()
	{
		Weaponry weaponry = GearManager.Instance().GearWeaponry;
		List<Arm> arms = new List<Arm>();
		if (armsType == ArmsState.UnlockedNotArmedNotSelectArm)
		{
			List<Arm> list = weaponry.GetUnlockedNotArmedNotCurrentArms(mCurrentType, GearData.Instance().CurrentArm);
			if (list != null)
				arms.AddRange(list);
		}
		else
		{
			List<Arm> list = weaponry.GetSortArmsByType(mCurrentType);
			if (list != null)
			{
				foreach (Arm arm in list)
				{
					if (!arm.IsArmed)
						arms.Add(arm);
				}
			}
		}
		return arms;
	}

	public virtual void UpdateCurrent()
	{
		UpdateCurrent(true);
	}

	/// <summary>
	/// Refills the list with the gear of the current category, sorted by sortFunction; the list
	/// holds at least 5 tiles and one empty tile more than the gear once there are more than 4.
	/// updateList runs the list's Update at once (else it runs with its owner's).
	/// </summary>
	public virtual void UpdateCurrent(bool updateList)
	{
		if (weaponsView == null)
			return;
		List<Arm> arms = GetArms();
		if (sortFunction != null)
			arms.Sort(sortFunction);
		Knight knight = GearData.Instance().CurrentKnight;
		UnityScript.Lang.Array armArray = new UnityScript.Lang.Array();
		foreach (Arm arm in arms)
		{
			arm.Tag.isRed = showRedRect && knight != null && !GearManager.Instance().CanPutArm(arm, knight);
			armArray.Push(arm);
		}
		int addCount = arms.Count > 4 ? arms.Count + 1 : 5;
		for (int i = arms.Count; i < addCount; i++)
		{
			Arm blank = new Arm();
			blank.PlayerID = Constant.Gear.InValidArmID;
			armArray.Push(blank);
		}
		// Scroll reset is one-shot, armed through Reset and cleared here once applied.
		if (willToTop)
		{
			weaponsView.ResetPos();
			willToTop = false;
		}
		weaponsView.SetData(armArray);
		ShowJewels();
		if (updateList)
			weaponsView.Update();
	}

	private void ShowJewels()
	{
		UnityScript.Lang.Array items = weaponsView.Items;
		for (int i = 0; i < items.length; i++)
		{
			GearScrollViewItem item = items[i] as GearScrollViewItem;
			if (item == null || item.lblGem == null)
				continue;
			if (item.lblGemBack != null)
				item.lblGemBack.SetVisible(showJewl);
			foreach (LabelWithColor gem in item.lblGem)
			{
				if (gem != null && !showJewl)
					gem.SetVisible(false);
			}
		}
	}

	public virtual void Update()
	{
		arcSelectControl.Update();
	}

	public virtual void Draw()
	{
		arcSelectControl.Draw();
	}

	public virtual void OnPopOver()
	{
		arcSelectControl.OnPopOver();
	}

	public virtual void Stop()
	{
		arcSelectControl.Stop();
	}
}
