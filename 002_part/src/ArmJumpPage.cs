/*
 * Shows a details page for one arm: its name, attack, life and troop values, skill slots with
 * their unlock state and property values, and up to three jump buttons that lead into the arm
 * menu's other tabs. Init must run before OnPush, because OnPush fills the widgets that Init
 * prepared and Update and the Draw methods use the menu head that Init creates. OnPush picks the
 * arm from the pushed hashtable and then fills the content, the level thresholds, the property
 * texts (which also set debuffFlags) and the skill states, in that order. Each jump button checks
 * an unlock rule on the gear controller: on success it reopens ArmMenu with the same hashtable and
 * a tab index, and on failure FailFunc shows the unmet building requirements.
 */
using Boo.Lang.Runtime;
using UnityEngine;
using System;
using System.Collections;
using UnityScript.Lang;

[Serializable]
public class ArmJumpPage : Menu
{
	public MenuHead baseMenuHead;

	private MenuHead mMenuHead;

	public Label attrBg;

	public Label nameBg;

	public Label metalLine;

	public Label armname;

	public Label attack;

	public Label attackText;

	public Label life;

	public Label lifeText;

	public Label trooplimit;

	public Label trooplimitText;

	public Label hero;

	public Label heroName;

	public Label line1;

	public Label desc;

	public Label contentFrame;

	public Label contentBg;

	public Label contentTitle;

	public Button btnUpgrade;

	public Button btnEnhance;

	public Button btnEmbed;

	public ArmJumpItem[] jumpItems;

	public GearScrollViewItem mainItem;

	public ArmSkillButton[] skills;

	public Label[] incProps;

	public int[] LevelExperence;

	private Arm mArm;

	private Hashtable passData;

	/// <summary>
	/// One flag per property slot, set by SetItemIncreaseProps and read by SetArmSkills to pick a
	/// text colour pair, so the properties must be filled before the skills.
	/// </summary>
	private bool[] debuffFlags;

	public ArmJumpPage()
	{
		debuffFlags = new bool[4];
	}

	public override void Init()
	{
		base.Init();
		InitMenuHead();
		InitSkill();
		mainItem.Init();
		// On platforms other than iPhone the jump buttons lose their normal and active backgrounds
		// and their style overflow.
		if (RuntimePlatform.IPhonePlayer != Application.platform && jumpItems != null)
		{
			for (int i = 0; i < jumpItems.Length; i++)
			{
				jumpItems[i].btnSelect.mystyle.normal.background = null;
				jumpItems[i].btnSelect.mystyle.overflow = new RectOffset(0, 0, 0, 0);
				jumpItems[i].btnSelect.mystyle.active.background = null;
			}
		}
	}

	private void InitMenuHead()
	{
		// The page owns this copy of the shared head prefab, and OnPopOver destroys it.
		mMenuHead = (MenuHead)UnityEngine.Object.Instantiate(baseMenuHead);
		mMenuHead.Init();
		mMenuHead.l_title.txt = fortress.Data.getArString("Common.JumpPage");
		mMenuHead.leftHandler = menuLeftHandler;
	}

	private void InitSkill()
	{
		int i = 0;
		ArmSkillButton[] skillButtons = skills;
		int count = skillButtons.Length;
		while (i < count)
		{
			skillButtons[i].Init();
			skillButtons[i].UseNewUI = true;
			skillButtons[i].IsShowSkill = true;
			i++;
		}
	}

	public override void Update()
	{
		base.Update();
		mMenuHead.Update();
	}

	/// <summary>
	/// Failure callback for the unlock checks. Each entry is coerced to SystemCfgCondition, and
	/// only type-1 conditions are used: key is read as a building type and val as the level
	/// required. For example, key 15 and val 5 push 5 and then the localized text for
	/// "buildingName.b15".
	/// </summary>
	private void FailFunc(UnityScript.Lang.Array resultDatas)
	{
		UnityScript.Lang.Array formatArgs = new UnityScript.Lang.Array();
		foreach (object item in resultDatas)
		{
			object current = item;
			if (!(current is SystemCfgCondition))
			{
				current = RuntimeServices.Coerce(current, typeof(SystemCfgCondition));
			}
			SystemCfgCondition systemCfgCondition = (SystemCfgCondition)current;
			int type = fortress.Global.INT32(systemCfgCondition.type);
			if (type == 1)
			{
				int buildingType = fortress.Global.INT32(systemCfgCondition.key);
				int requiredLevel = fortress.Global.INT32(systemCfgCondition.val);
				string ar = fortress.Data.getArString("buildingName.b" + buildingType);
				formatArgs.Push(requiredLevel);
				formatArgs.Push(ar);
			}
		}
		// Expects at least two type-1 conditions. Each one adds a pair (required level, building
		// name), so formatArgs[0..3] hold two pairs; with fewer matches the missing entries are empty.
		while (formatArgs.length < 4)
			formatArgs.Push(string.Empty);
		string content = string.Format(fortress.Data.getArString("Gear.BlacksmithUnlockDesc"), formatArgs[0], formatArgs[1], formatArgs[2], formatArgs[3]);
		GearSysHelpUtils.PopupDefaultDialog(string.Empty, content, false, true);
	}

	private void GotoUpgrade()
	{
		// Puts tab index 0 into the same hashtable that opened this page, so ArmMenu gets the arm
		// data plus the tab. Then it pops this page before pushing ArmMenu.
		Callback success = (Callback)delegate()
		{
			passData["UIIndex"] = 0;
			GearData.Instance().SetGearNextMenu("ArmMenu");
			MenuMgr.getInstance().PopMenu(string.Empty);
			MenuMgr.instance.PushMenu("ArmMenu", passData, string.Empty);
		};
		ServiceLocator.GetGearSysController().CheckIsSwallowUnlocked(success, new DelegateCallable(FailFunc));
	}

	private void GotoEnhance()
	{
		Callback success = (Callback)delegate()
		{
			passData["UIIndex"] = 1;
			GearData.Instance().SetGearNextMenu("ArmMenu");
			MenuMgr.getInstance().PopMenu(string.Empty);
			MenuMgr.instance.PushMenu("ArmMenu", passData, string.Empty);
		};
		ServiceLocator.GetGearSysController().CheckIsStrengthenUnlocked(success, new DelegateCallable(FailFunc));
	}

	private void GotoJewelEmbed()
	{
		Callback success = (Callback)delegate()
		{
			passData["UIIndex"] = 2;
			GearData.Instance().SetGearNextMenu("ArmMenu");
			MenuMgr.getInstance().PopMenu(string.Empty);
			MenuMgr.instance.PushMenu("ArmMenu", passData, string.Empty);
		};
		ServiceLocator.GetGearSysController().CheckIsJewelUnlocked(success, new DelegateCallable(FailFunc));
	}

	/// <summary>
	/// A non-Hashtable parameter leaves passData null, and nothing else is set up. "currentarm" is
	/// unboxed before any other key is read, so it must be present. An explicit "armItem" takes
	/// priority. Otherwise a non-null "arms" array replaces GearData's list and "currentarm"
	/// selects the current arm from it.
	/// </summary>
	public override void OnPush(object _param)
	{
		base.OnPush(_param);
		passData = (_param as Hashtable);
		if (passData == null)
		{
			return;
		}
		int armIndex = RuntimeServices.UnboxInt32(passData["currentarm"]);
		object armsObject = passData["arms"];
		if (!(armsObject is Arm[]))
		{
			armsObject = RuntimeServices.Coerce(armsObject, typeof(Arm[]));
		}
		Arm[] arms = (Arm[])armsObject;
		Arm arm = passData["armItem"] as Arm;
		if (arm != null)
		{
			mArm = arm;
		}
		else
		{
			if (arms != null)
			{
				GearData.Instance().Arms = arms;
			}
			GearData.Instance().CurrentArmIndex = armIndex;
			mArm = GearData.Instance().CurrentArm;
		}
		if (!(mArm == null))
		{
			UpdateArmContent();
			mainItem.forbidenEquip.SetVisible(false);
			mainItem.selectCheck.SetVisible(false);
			// The order matters: the level thresholds and the debuff flags must exist before
			// SetArmSkills reads them.
			CalculateLevelExperence(mArm);
			SetItemIncreaseProps(mArm);
			SetArmSkills(mArm.Experence);
			int rare = 0;
			if (mArm != null)
			{
				rare = mArm.Rare;
			}
			Color rareColor = fortress.GearManagerCommon.GetRareColor(rare);
			armname.SetTextColor(rareColor);
			jumpItems[0].SetVisible(ServiceLocator.GetGearSysController().IsOpenSwallow());
			jumpItems[1].SetVisible(ServiceLocator.GetGearSysController().IsOpenStrengthen());
			jumpItems[2].SetVisible(ServiceLocator.GetGearSysController().IsOpenEmbed());
			jumpItems[0].Init();
			jumpItems[1].Init();
			jumpItems[2].Init();
			jumpItems[0].btnSelect = btnUpgrade;
			jumpItems[1].btnSelect = btnEnhance;
			jumpItems[2].btnSelect = btnEmbed;
			btnUpgrade.OnClick = GotoUpgrade;
			btnEnhance.OnClick = GotoEnhance;
			btnEmbed.OnClick = GotoJewelEmbed;
			// If swallow is closed and strengthen is open, only the first item is placed and the
			// method returns. Otherwise the three items are stacked 156.7 units apart: 387.2,
			// 543.9 and 700.6.
			if (!ServiceLocator.GetGearSysController().IsOpenSwallow() && ServiceLocator.GetGearSysController().IsOpenStrengthen())
			{
				jumpItems[0].rect.y = 387.2f;
				return;
			}
			jumpItems[0].rect.y = 387.2f;
			jumpItems[1].rect.y = 543.9f;
			jumpItems[2].rect.y = 700.6f;
		}
	}

	/// <summary>
	/// Works as a toggle. Whatever arm the current knight has in this category is removed, and mArm
	/// is put on only if that removed arm was a different one by PlayerID. Choosing the arm that is
	/// already worn therefore just takes it off.
	/// </summary>
	private void DoEquipArm()
	{
		if (mArm == null)
		{
			return;
		}
		Arm arm = GearData.Instance().CurrentKnight.GetArm(mArm.Category);
		if (arm != null)
		{
			GearManager.Instance().RemoveArm(arm, GearData.Instance().CurrentKnight.KnightID);
		}
		if (arm == null || (arm != null && arm.PlayerID != mArm.PlayerID))
		{
			GearManager.Instance().PutArm(mArm, GearData.Instance().CurrentKnight.KnightID);
		}
	}

	private void UpdateArmContent()
	{
		Knight knight = GearManager.Instance().GearKnights.GetKnight(mArm.KnightID);
		int cityOrder = GameMain.instance().getCurCityOrder();
		// When no knight wears the arm, "0" is passed to the value helpers in place of a name.
		string knightName = "0";
		if (knight != null)
		{
			knightName = knight.Name;
		}
		heroName.txt = string.Empty;
		string heroGearInfo = GearGDS.instance().GetHeroGearInfo(mArm.GDSID);
		armname.txt = GearManager.Instance().GetArmName(mArm).ToString();
		attackText.txt = GearUiHelp.GetGearAttackValue(mArm, knightName, heroGearInfo);
		lifeText.txt = GearUiHelp.GetGearLifeValue(mArm, knightName, heroGearInfo);
		trooplimitText.txt = GearUiHelp.GetGearTroopValue(mArm, knightName, heroGearInfo);
		string enhanceEquipmentHeroNameColor = fortress.GearManagerCommon.GetEnhanceEquipmentHeroNameColor(heroGearInfo, mArm.IsArmed, cityOrder, knightName);
		// An empty colour string hides the hero label. Nothing shown here makes it visible again.
		if (!enhanceEquipmentHeroNameColor.Equals(string.Empty))
		{
			heroName.txt = enhanceEquipmentHeroNameColor;
		}
		else
		{
			hero.SetVisible(false);
		}
		mainItem.SetRowData(mArm);
	}

	/// <summary>
	/// Builds Skills.Count + 1 thresholds, where index i is the experience for level i. It also
	/// binds skills[i] to the arm's i-th skill, so the skills array needs at least Skills.Count
	/// entries. A null arm or null skill list leaves the earlier thresholds in place.
	/// </summary>
	private void CalculateLevelExperence(Arm arm)
	{
		if (!(arm == null) && !(arm.Skills == null))
		{
			LevelExperence = new int[arm.Skills.Count + 1];
			int i;
			for (i = 0; i < arm.Skills.Count; i++)
			{
				skills[i].Skill = arm.Skills[i];
				LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);
			}
			LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);
		}
	}

	/// <summary>
	/// Skill i is active once experence reaches LevelExperence[i + 1]. With 3 skills there are 4
	/// thresholds, so skill 2 compares against index 3. A slot with no following threshold stays
	/// inactive. Debuff slots use their own pair of colours for the active and inactive states.
	/// </summary>
	private void SetArmSkills(int experence)
	{
		for (int i = 0; i < skills.Length; i++)
		{
			if (skills[i] == null)
			{
				continue;
			}
			if (skills[i].Skill == null)
			{
				continue;
			}
			// Placeholder skills are marked default and hidden, and no colour or active state is
			// set for them.
			if (skills[i].Skill.ID == Constant.Gear.NullSkillID)
			{
				skills[i].IsDefault = true;
				skills[i].IsShowSkill = false;
				continue;
			}
			skills[i].IsShowSkill = true;
			if (LevelExperence.Length <= i + 1)
			{
				skills[i].Active = false;
			}
			else if (experence >= LevelExperence[i + 1])
			{
				skills[i].Active = true;
				if (debuffFlags[i])
				{
					skills[i].back.attrName.mystyle.normal.textColor = new Color(0.6901961f, 0.4117647f, 0.9490196f);
				}
				else
				{
					skills[i].back.attrName.mystyle.normal.textColor = new Color(0.8039216f, 0.6039216f, 0f);
				}
			}
			else
			{
				skills[i].Active = false;
				if (debuffFlags[i])
				{
					skills[i].back.attrName.mystyle.normal.textColor = new Color(0.3529412f, 0.31764707f, 0.6745098f);
				}
				else
				{
					skills[i].back.attrName.mystyle.normal.textColor = new Color(118f / 255f, 79f / 255f, 47f / 255f);
				}
			}
		}
		desc.txt = fortress.Data.getArString("Gear.ImproveDesc");
	}

	private void SetItemIncreaseProps(Arm data)
	{
		if (null != data)
		{
			bool isMaxLevel = data.IsMaxLevel;
			int propIndex = 0;
			// Fills one label per skill entry, in dictionary order, and stops when the labels run
			// out. A skill type above 5 sets that slot's debuff flag.
			foreach (global::System.Collections.Generic.KeyValuePair<int, ArmSkill> armSkill in data.ArmSkills)
			{
				if (propIndex >= incProps.Length)
				{
					break;
				}
				debuffFlags[propIndex] = false;
				if (GearManager.Instance().GetSkillType(armSkill.Value) > 5)
				{
					debuffFlags[propIndex] = true;
				}
				int skillValue = GearSkillGDS.instance().GetLevelData(armSkill.Value.ID, data.SkillLevel);
				bool isPercent = GearManager.Instance().IsPercent(armSkill.Value.ID);
				string propText = string.Empty;
				if (isPercent)
				{
					// Percentage values are stored scaled by 10000. For example, 1250 becomes
					// 0.125, which formats as "12.50 %" under the invariant culture.
					propText = (skillValue / 10000f).ToString("P2", global::System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					propText = skillValue.ToString();
				}
				incProps[propIndex].txt = propText;
				// A placeholder skill still uses up a slot, but its label is cleared.
				if (armSkill.Value.ID == Constant.Gear.NullSkillID)
				{
					incProps[propIndex].txt = string.Empty;
				}
				propIndex++;
			}
		}
	}

	private void DrawProgress()
	{
		for (int i = 0; i < skills.Length; i++)
		{
			skills[i].Draw();
		}
		if (null != incProps)
		{
			for (int j = 0; j < incProps.Length; j++)
			{
				incProps[j].Draw();
			}
		}
	}

	public override int Draw()
	{
		base.Draw();
		return 0;
	}

	public override void DrawBackground()
	{
		mMenuHead.Draw();
		// Set before the base call, so the base background starts at y = 90 under the head drawn
		// just above.
		bgStartY = 90;
		base.DrawBackground();
	}

	public override void DrawItem()
	{
		base.DrawItem();
		DrawBaseAttr();
		DrawProgress();
		for (int i = 0; i < jumpItems.Length; i++)
		{
			jumpItems[i].Draw();
		}
	}

	private void DrawContent()
	{
		contentBg.Draw();
		contentFrame.Draw();
		contentTitle.Draw();
	}

	private void DrawBaseAttr()
	{
		metalLine.Draw();
		attrBg.Draw();
		nameBg.Draw();
		mainItem.Draw();
		attack.Draw();
		attackText.Draw();
		life.Draw();
		lifeText.Draw();
		trooplimit.Draw();
		trooplimitText.Draw();
		armname.Draw();
		line1.Draw();
		desc.Draw();
		hero.Draw();
		heroName.Draw();
	}

	/// <summary>
	/// Closes the page and, when the gear system is open and GeneralMenu is not already open, opens
	/// BlackSmithMenu. It passes index 1 and the info of the building of type 15 at its current
	/// position.
	/// </summary>
	private void menuLeftHandler()
	{
		close();
		if (ServiceLocator.GetGearSysController().IsOpenGearSys() && !MenuMgr.instance.hasMenuByName("GeneralMenu"))
		{
			Hashtable menuParams = new Hashtable();
			int position = Building.instance().getPositionForType(15);
			Building.BuildingInfo blacksmithInfo = Building.instance().buildingInfo(position, 15);
			menuParams.Add("index", 1);
			menuParams.Add("info", blacksmithInfo);
			MenuMgr.instance.PushMenu("BlackSmithMenu", menuParams);
		}
	}

	public override void OnPopOver()
	{
		mainItem.OnPopOver();
		UIObject.TryDestroy(mMenuHead);
	}

	/// <summary>
	/// The back button takes the same path as the head's left button and reports the press as
	/// handled.
	/// </summary>
	public override bool OnBackButton()
	{
		menuLeftHandler();
		return true;
	}
}
