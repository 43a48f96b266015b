/*
 * Shows a popup describing one piece of gear (an Arm): its icon tinted by rarity, name,
 * attack/life/troop values, jewel sockets, stars, skills in a scroll view, and arrows comparing it
 * with the arm the current knight wears in the same category. Init must run first, because it
 * wires the buttons, creates the list of runtime objects and loads the rise/decline textures that
 * the compare code copies. Assigning TheArm drives everything else: PreArmChanged frees the old
 * arm's objects, then OnArmChanged fills jewels, text, skills and arrows in turn. Draw scales the
 * whole group by m_scale about the centre of baseRect. The upgrade, enhance and embed buttons
 * first ask the gear controller whether the feature is unlocked, then either open ArmMenu through
 * OnGotoBtn or list the unlock conditions through FailFunc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using fortress.Models.Jewel;
using fortress.Models.Jewel.GDS;
using fortress.Views.Jewel;

[Serializable]
public class GearInformationTip : TipBar, IEventHandler
{
	
	/// <summary>
	/// Static, so it is shared by every instance: Init resets it to -1 and OnArmChanged sets it to
	/// the shown arm's PlayerID.
	/// </summary>
	[NonSerialized]
	public static int EquipID = 0;
	
	[SerializeField]
	private Label frameLabel;//弹出框背景
	[SerializeField]
	private Button closeBtn;//关闭按钮
	[SerializeField]
	private ScrollView scrollView;//技能列表可滑动容器
	[SerializeField]
	private Label scrollBg;//可滑动容器背景
	[SerializeField]
	private GearSkillItem skillItem;//技能列表项
	[SerializeField]
	private Label labelTemplate;//label模板，用于生成速度技效果说明框
	[SerializeField]
	private ArmSkillLabel skillLabel;
	[SerializeField]
	private StarLevel star;//包含星的控件,用于显示装备技能的个数
	[SerializeField]
	private LegendaryLevel legendaryFrame;
	[SerializeField]
	private TargetLabel targetLabel;
	[SerializeField]
	private TroopUnitItem targetUnit;
	/// <summary>
	/// Arm currently displayed; null hides the tip and makes Draw return without painting.
	/// </summary>
	private Arm arm;	//客户端的装备类	
	
	[SerializeField]
	private Button btnWear;	//穿戴装备
	[SerializeField]
	private Button btnUpgrade;  //吞噬升级
	[SerializeField]
	private Button btnEnhance; //强化
	[SerializeField]
	private Button btnEnbed; //镶嵌
	[SerializeField]
	private Label image;	//武器或装备的图标
	[SerializeField]
	private Label back;		//技能背景
	[SerializeField]
	private Label armname;	//显示装备的名称
	[SerializeField]
	private Label attack;   //显示武力值
	[SerializeField]
	private Label attackText;
	[SerializeField]
	private Label life;		//生命值
	[SerializeField]
	private Label lifeText;
	[SerializeField]
	private Label trooplimit;//带兵量
	[SerializeField]
	private Label trooplimitText;
	[SerializeField]
	private Label hero;		 //显示拥有此武器侠客名称
	[SerializeField]
	private Label heroText;
	[SerializeField]
	private Label titleBg;   // 标题背景
	[SerializeField]
	private Label descBg;
	[SerializeField]
	private Label decorateWingLeft;  //弹出框装饰
	[SerializeField]
	private Label decorateWingRight;
    [SerializeField]
    private Label enhanceLevel;        //强化等级
    [SerializeField]
    private Label enhanceLvIcon;
	
	[SerializeField]
	private Texture rareTex;
	
	[SerializeField]
	private Material texMat;
	
	[SerializeField]
	private Label texLabel;
	/// <summary>
	/// Set in SetText from the arm's rarity; tints both the name text and rareTex over the icon in
	/// Draw.
	/// </summary>
	Color    rareColor;
	[SerializeField]
	private ArmSkillLabel[] skills;	
	[SerializeField]
	private Label[] skillTexts;
	[SerializeField]
	private Label[] skillDirections;
	[SerializeField]
	private Label[] armDirections;
	/// <summary>
	/// Init, SetJewel and Draw index the five jewel label arrays up to this count, and SetJewel
	/// also indexes them by socket position, so each array needs at least this many entries.
	/// </summary>
	int MAX_JEWEL_NUM = 4;
	/// <summary>
	/// Socket ids of the shown arm, each cast to int before being passed to the jewel helpers.
	/// </summary>
	UnityScript.Lang.Array jewelList;
	
	[SerializeField]
	private Label[] lblJewlInfoBack;
	
	[SerializeField]
	private Label[] lblJewlBack;
	
	[SerializeField]
	private LabelWithColor[] lblJewl;
	
	[SerializeField]
	private Label[] lblJewlEffectIcon;
	
	[SerializeField]
	private Label[] lblJewlEffect;
	
	[SerializeField]
	private Label description;
	[SerializeField]
	private Label require;
	/// <summary>
	/// Objects cloned at runtime by SetActiveText and SetTargets; Draw paints them every frame and
	/// DestroyResource pops and destroys them.
	/// </summary>
	List<UIObject> created;
	int middle;
	/// <summary>
	/// Set through CompareRequire; when true the requirement line shows "knight level/required
	/// level" instead of the required level alone.
	/// </summary>
	bool isCompareRequire = false;//是否显示对比等级
	private bool isShowCompare = false;
	/// <summary>
	/// Unscaled placement of the tip; CreateRect returns it and Draw centres the scaled group
	/// inside it.
	/// </summary>
	[SerializeField]
	private Rect baseRect;
	
	/// <summary>
	/// Init copies only the Target of a DelegateCallable into the button, so this must be assigned,
	/// and be of that type, before Init or the close button gets a null handler.
	/// </summary>
	public Boo.Lang.ICallable CloseFinish;
	
	public Boo.Lang.ICallable PutOnGear;
	
	[SerializeField]
	private Vector2 backPosXWidth;
	
	private string heroName;
	
	[SerializeField]
	private SimpleLabel mask;

	/// <summary>
	/// 标记来源，通用会馆或者锻造点进入的
	/// </summary>
	private KnightInfoEquipItem.VisitSourceType visitSource = KnightInfoEquipItem.VisitSourceType.GeneralHouse;
	
	/// <summary>
	/// Static; used as "currentarm" when OnGotoBtn runs for the BlackSmith source.
	/// </summary>
	[NonSerialized]
	public static int indexInList = 0;

	/// <summary>
	/// Adapts a C# lambda to Boo.Lang.ICallable so it can be handed to the menu and controller
	/// callbacks; Call always returns null.
	/// </summary>
	private sealed class CallableAction : Boo.Lang.ICallable
	{
		private readonly Action<object[]> action;

		public CallableAction(Action<object[]> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action(args);
			return null;
		}
	}

	protected override UnityEngine.Rect CreateRect(){
		return baseRect;
	}
	
	/// <summary>
	/// Wires handlers, loads icons and sets texts; the rise/decline textures loaded here into
	/// skillDirections are later copied by SetArmCompare and SetSkillCompare.
	/// </summary>
	public override void Init(){
		base.Init();
		EquipID = -1;
		// The null-conditional leaves the button without a handler when CloseFinish is not a
		// DelegateCallable; the wear button below follows the same rule.
		closeBtn.OnClick = (CloseFinish as DelegateCallable)?.Target;
		btnWear.OnClick = (PutOnGear as DelegateCallable)?.Target;
		btnUpgrade.OnClick = new Action(GotoUpgrade);
		btnEnhance.OnClick = new Action(GotoEnhance);
		btnEnbed.OnClick = new Action(GotoEnbed);
		created = new List<UIObject>();
		attack.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(1);
		life.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(2);
		trooplimit.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(3);
		CreateBackground();
		// The active and hover styles act only as storage for the rise and decline arrows. Because
		// the loop runs to skills.Length while indexing skillDirections, that array must be at
		// least as long as skills.
		for(int i = 0; i < skills.Length; i++)
		{
			skillDirections[i].mystyle.active.background = TextureMgr.instance().LoadTexture("Rise",TexturePath.GEAR);
			skillDirections[i].mystyle.hover.background = TextureMgr.instance().LoadTexture("Decline",TexturePath.GEAR);
		}
		// The arm arrows start with no stored textures; OnClear loads rise/decline into them.
		for(int i = 0; i < armDirections.Length; i++)
		{
			armDirections[i].mystyle.active.background = null;
			armDirections[i].mystyle.hover.background = null;
		}
		for(int i = 0; i < MAX_JEWEL_NUM; i++)
		{
			lblJewl[i].Init(1);
			lblJewlEffectIcon[i].Init();
			lblJewlEffect[i].Init();
		}
		scrollView.Init();
		isShowCompare = true;
		arm = null;
		// Draw scales everything by m_scale, so the tip starts at 5% of its size.
		m_scale = 0.05f;
		description.txt = fortress.Data.getArString("Gear.AdditionalProp");
		btnUpgrade.txt = fortress.Data.getArString("Gear.Upgrade");
		btnEnhance.txt = fortress.Data.getArString("Gear.Enhance");
		btnEnbed.txt = fortress.Data.getArString("Gear.Embed");

		
		// The visibility set here is evaluated again in SetScrollData each time the arm changes.
		btnUpgrade.SetVisible(ServiceLocator.GetGearSysController().IsOpenSwallow());
		btnEnhance.SetVisible(ServiceLocator.GetGearSysController().IsOpenStrengthen());
		btnEnbed.SetVisible(ServiceLocator.GetGearSysController().IsOpenEmbed());
		
		mask.Sys_Constructor();
		// The black mask texture is loaded only when none was assigned.
		if(mask.mystyle.normal.background==null)
			mask.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D;
	}
	
	/// <summary>
	/// The setter runs PreArmChanged before replacing the field, so cleanup still sees the old arm.
	/// </summary>
	public override Arm TheArm{
        get { return arm; }
        set
        {
            PreArmChanged(value);
            arm = value;
            OnArmChanged();
        }
    }
    
    /// <summary>
    /// Frees the previous arm's objects only when an old arm existed and a different one arrives;
    /// reassigning the same arm keeps them.
    /// </summary>
    void PreArmChanged(Arm _arm){
    	if(arm==null)
    		return;
    	if(arm==_arm)
    		return;
    	DestroyResource();
	}
	
	/// <summary>
	/// _dest is 0 from upgrade, 1 from enhance and 2 from embed; it is passed to ArmMenu as
	/// "UIIndex". The hashtable carries the arm list, the index of this arm in it, and the arm
	/// itself.
	/// </summary>
	void OnGotoBtn(int _dest){
		//若装备操作不开放就取消操作
		if(!ServiceLocator.GetGearSysController().IsCanArmOperate())return;
		Hashtable ht=new Hashtable();
		if(visitSource == KnightInfoEquipItem.VisitSourceType.GeneralHouse)
		{
			// Drops null slots from the knight's arms and then finds this arm's index. For
			// example, [a, null, b] showing b gives arms [a, b] and current 1; if the arm is
			// absent, current ends equal to arms.Count.
			Arm[] allArms=GearData.Instance ().CurrentKnight.Arms;
			UnityScript.Lang.Array arms=new UnityScript.Lang.Array();
			for(int i=0;i<allArms.Length;i++){
				if(allArms[i] != null)
					arms.Push(allArms[i]);
			}
			int current = 0;
			for(current=0;current<arms.Count;current++){
				if(arms[current]==arm)
					break;
			}
			ht["currentarm"] = current;
			ht ["arms"] = arms;
			ht ["armItem"] = arm;
		}
		else if(visitSource == KnightInfoEquipItem.VisitSourceType.BlackSmith)
		{
			ht["currentarm"] = indexInList;
			List<Arm> listArms = GearManager.Instance().GearWeaponry.GetSortArmsByType(arm.Category);
			ht ["arms"] = listArms.ToArray();
			ht ["armItem"] = arm;
		}
		
		{
			// Records which menu opened ArmMenu (gear or blacksmith) before the next menu is set.
			Menu menu = MenuMgr.getInstance().GetCurMenu();
			if(null != menu)
			{
				if(menu is GearMenu) 
				{
					GearData.Instance().SetArmPreMenu("GearMenu");
				}
				else if(menu is BlackSmithMenu)
				{
					GearData.Instance().SetArmPreMenu("BlackSmithMenu");
				}
			}
		}
		
		GearData.Instance().SetGearNextMenu("ArmMenu");

		
		// ArmMenu opens only when the arm has skills or the target is embedding; otherwise a "no
		// skill" dialog appears whose confirm action pops the current menu.
		if(arm.SkillCount>0 || _dest==2){
			MenuMgr.getInstance().PopMenu("");
			ht["UIIndex"]=_dest;
			MenuMgr.instance.PushMenu("ArmMenu",ht,"");
		}else{
			ConfirmDialog dialog = MenuMgr.getInstance().getConfirmDialog();
			dialog.setLayout(600, 360);
			dialog.setTitleY(60);
			dialog.setContentRect(70, 140, 0, 260);
			dialog.setDefaultButtonText();
			MenuMgr.getInstance().PushConfirmDialog(fortress.Data.getArString("Gear.NoSkill"), "", new CallableAction(args => MenuMgr.instance.PopMenu("")), null);
		}
		
	}	
	
	/// <summary>
	/// Builds the unlock message from conditions whose type is 1, pushing the value and then the
	/// building name for each. The list is padded to four so the format always gets four arguments.
	/// For example, one condition with key 5 and val 3 gives [3, name of b5, "", ""]; a null list
	/// gives four empty strings.
	/// </summary>
	private void FailFunc(UnityScript.Lang.Array resultDatas)
	{
		UnityScript.Lang.Array tempText = new UnityScript.Lang.Array();
		foreach(SystemCfgCondition condition in resultDatas ?? new UnityScript.Lang.Array())
		{
			int type = fortress.Global.INT32(condition.type);
			
			if(type == 1)
			{	
				int key = fortress.Global.INT32(condition.key);
				int val = fortress.Global.INT32(condition.val);
				string strKey = fortress.Data.getArString("buildingName."+"b"+key);
				tempText.Push(val);
				tempText.Push(strKey);
			}
		}
		while(tempText.length < 4)
			tempText.Push(string.Empty);
		string Text = string.Format(fortress.Data.getArString("Gear.BlacksmithUnlockDesc"), tempText[0], tempText[1],tempText[2],tempText[3]);
		GearSysHelpUtils.PopupDefaultDialog(string.Empty,Text,false,true);
	}
	
	/// <summary>
	/// The pass callback opens the upgrade view; the fail callback takes the condition list from
	/// the first argument, or null when there are no arguments.
	/// </summary>
	void GotoUpgrade(){
		Boo.Lang.ICallable pass = new CallableAction(args => OnGotoBtn(0));
		ServiceLocator.GetGearSysController().CheckIsSwallowUnlocked(pass, new CallableAction(args => FailFunc(args != null && args.Length > 0 ? args[0] as UnityScript.Lang.Array : null)));
	}
	
	void GotoEnhance(){
		Boo.Lang.ICallable pass = new CallableAction(args => OnGotoBtn(1));
		ServiceLocator.GetGearSysController().CheckIsStrengthenUnlocked(pass, new CallableAction(args => FailFunc(args != null && args.Length > 0 ? args[0] as UnityScript.Lang.Array : null)));
	}
	
	void GotoEnbed(){
		Boo.Lang.ICallable pass = new CallableAction(args => OnGotoBtn(2));
		ServiceLocator.GetGearSysController().CheckIsJewelUnlocked(pass, new CallableAction(args => FailFunc(args != null && args.Length > 0 ? args[0] as UnityScript.Lang.Array : null)));
	}
	
	/// <summary>
	/// Hides every jewel slot, then shows one per socket. A locked socket shows the lock icon, an
	/// empty socket shows an empty frame, and a filled socket shows the jewel's colours plus its
	/// effect icon and value.
	/// </summary>
	void SetJewel(int armID){
		for(int i=0;i<MAX_JEWEL_NUM;i++){
			lblJewl[i].visible = false;
			lblJewlEffectIcon[i].visible = false;
			lblJewlEffect[i].visible = false;
		}
		jewelList=fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets(armID);
		if(jewelList==null)
			return;
		for(int i=0;i<jewelList.length;i++){
			bool locked = JewelCommonLogic.IsJewelSocketLocked((int)jewelList[i]);
			bool empty = JewelCommonLogic.IsJewelSocketEmpty((int)jewelList[i]);
			lblJewl[i].visible = true;
			if(locked){
				LabelWithColor t=lblJewl[i] as LabelWithColor;
				t.SetLocked("icon_lock");
				
				lblJewlEffectIcon[i].visible = false;
				lblJewlEffect[i].visible = false;
			}
			else if(empty){
				LabelWithColor t=lblJewl[i] as LabelWithColor;
				t.SetEmpty(string.Empty);
				lblJewlEffectIcon[i].visible = false;
				lblJewlEffect[i].visible = false;
			}
			else{
				lblJewlEffectIcon[i].visible = true;
				lblJewlEffect[i].visible = true;
				JewelData jd = JewelGDS.Instance().GetJewelData((int)jewelList[i]);
				int effectColor;
				effectColor = 0;
				int color;
				color = 0;
				JewelCommonLogic.GetJewelIconValue((int)jewelList[i], out effectColor, out color);
				LabelWithColor lblJewelModel = lblJewl[i] as LabelWithColor;
				lblJewelModel.InitColor(effectColor, color);
				lblJewelModel.SetJewelBackName("Gem_bg");
				JewelEffect[] effects = jd.effects;
				int armType = arm.Category;
				// A jewel holds one effect per arm category, and it is indexed by the shown arm's
				// Category.
				JewelEffect effect = effects[armType];
				string armName = null;
				int type = effect.effectType;
				if(type == Constant.GearSkillType.Attack){
					armName = "nature_icon_attack";
				}else if(type == Constant.GearSkillType.Life){
					armName = "nature_icon_blood";
				}else if(type == Constant.GearSkillType.TroopLimit){
					armName = "nature_icon_lead";
				}else if(type == Constant.GearSkillType.Load){
					armName = "nature_icon_hero";
				}else if(type == Constant.GearSkillType.Speed){
					armName = "nature_icon_tactical";
				}else if(type == Constant.GearSkillType.DeAttack){
					armName = "nature_icon_atkdebuff";
				}else if(type == Constant.GearSkillType.DeLife){
					armName = "nature_icon_lifdebuff";
				}else{
					armName = "skill_Attack_Light";
				}
				lblJewlEffectIcon[i].mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/gear/" + armName) as Texture2D;
				lblJewlEffect[i].txt = effect.value.ToString();
			}
			
		}
			
	}
	/// <summary>
	/// Fills the header area from the arm: icon, enhance level, name, stats, owner, stars,
	/// legendary frame, requirement and wear button state.
	/// </summary>
	void SetText(Arm arm){
		if(arm==null)
			return;
		image.useTile = true;
		image.tile.spt = TextureMgr.instance().GearSpt();
		string imageName = GearManager.Instance().GetImageName(arm);
		image.tile.name = imageName;
		middle = (int)(image.rect.x + image.rect.width);
		
		if (enhanceLevel != null)
        {
            // An enhance level of 0 hides both the number and its icon.
            int _currEnhLv = arm.SkillLevel;
            if (_currEnhLv == 0)
            {
                enhanceLevel.SetVisible(false);
                enhanceLvIcon.SetVisible(false);
            }
            else
            {
                enhanceLevel.SetVisible(true);
                enhanceLvIcon.SetVisible(true);
                enhanceLevel.txt = _currEnhLv.ToString();
            }
        }
		
		armname.txt = GearManager.Instance().GetArmName(arm).ToString();
		int rare=arm.Rare;
		heroText.txt = string.Empty;
		rareColor = GearManagerCommon.GetRareColor(rare);
		armname.SetTextColor(rareColor);
		string herogearInfo = GearGDS.instance().GetHeroGearInfo(arm.GDSID);
		// "0" is the name passed to the value helpers when no knight owns the arm.
		string knightName = "0";
		Knight k=GearManager.Instance().GearKnights.GetKnight(arm.KnightID);
		if(k!=null)
			knightName=k.Name;
		attackText.txt = GearUiHelp.GetGearAttackValue(arm,knightName,herogearInfo);
		lifeText.txt = GearUiHelp.GetGearLifeValue(arm,knightName,herogearInfo); 
		trooplimitText.txt = GearUiHelp.GetGearTroopValue(arm,knightName,herogearInfo);
		int curCityID = GameMain.instance().getCurCityOrder();
		heroName = GearManagerCommon.GetEnhanceEquipmentHeroNameColor(herogearInfo, arm.IsArmed, curCityID,knightName);
		// heroName also decides in Draw whether the hero caption is painted.
		if(!heroName.Equals(string.Empty))
			heroText.txt = heroName;
		star.Init(GearManager.Instance().GetSkillCount(arm));
		star.Level  = arm.StarLevel;
		// Created only when absent; DestroyResource clears it, so each newly shown arm gets its
		// own frame.
		if(!legendaryFrame)
			legendaryFrame = LegendaryLevel.CreateInstance(arm.GDSID,image.rect);
		int reqLevel = GearManager.Instance().GetArmReqLevel(arm);
		if(isCompareRequire){
			require.txt = fortress.Data.getArString("Gear.EquipmentRequireLevel") + "    " + GearData.Instance().CurrentKnight.Level + "/" + reqLevel;
		}else{
			require.txt = fortress.Data.getArString("Gear.EquipmentRequireLevel") + "    " + reqLevel;
		}
		if(!arm.IsArmed)
			btnWear.txt = fortress.Data.getArString("Gear.EquipNow");
		else
			btnWear.txt = fortress.Data.getArString("Gear.TakeOff");
		// The wear button turns blue when the current knight can wear the arm and its status is 1.
		// If some knight already owns the arm, that knight's status overrides this: 10 turns it
		// grey, anything else blue.
		Knight k1 = GearData.Instance().CurrentKnight;
		int status = 0;
		if(k1 != null)
		{
			status=General.instance().getGeneralStatus(k1.CityID, k1.KnightID);
		}
		
		if(GearManager.Instance().CanPutArm(arm, k1) && status==1)
			btnWear.changeToBlue();
		else
			btnWear.changeToGrey();
		if(k!=null)
		{
			status=General.instance().getGeneralStatus(k.CityID, k.KnightID);
			if(status==10)
				btnWear.changeToGrey();
			else
				btnWear.changeToBlue();
		}
	}
	/// <summary>
	/// The value is cast to bool, so a non-bool value throws InvalidCastException.
	/// </summary>
	public override object CompareRequire{
		set{isCompareRequire = (bool)value;}
	}
	
	/// <summary>
	/// Sets the three stat arrows by comparing with the arm the current knight wears in this
	/// category. A missing or empty result shows rise on all three. Otherwise the sign decides: [5,
	/// -2, 0] gives rise, decline, none.
	/// </summary>
	void SetArmCompare(){
		if(!isShowCompare){
			for(int i = 0; i < 3; i++)
			armDirections[i].mystyle.normal.background = null;
		}
		else{
			double[] armcompare=GearManager.Instance().CompareArm(GearData.Instance().CurrentKnight.GetArm(arm.Category),arm);
			for(int i = 0; i < 3; i++){			
				if(null==armcompare||armcompare.Length<=0){
					armDirections[i].mystyle.normal.background = skillDirections[i].mystyle.active.background;
				}
				else if(armcompare[i] > 0){
					armDirections[i].mystyle.normal.background = skillDirections[i].mystyle.active.background;
				}
				else if(armcompare[i] < 0){
					armDirections[i].mystyle.normal.background = skillDirections[i].mystyle.hover.background;
				}
				else{
					armDirections[i].mystyle.normal.background = null;
				}
			}
		}
	}
	
	/// <summary>
	/// A skill object whose ID is the null-skill ID still reaches here; its slot text and arrow are
	/// cleared.
	/// </summary>
	void DealWithNullSkill(ArmSkill skill, int i){
		if(skill == null)
			return;
		skillTexts[i].txt = string.Empty;
		skillDirections[i].mystyle.normal.background = null;
	}
	
	/// <summary>
	/// Clones the template as a 20-pixel caption 54 pixels below skill slot i, shows active (green)
	/// or inactive (grey) text, and keeps it in created so it is drawn and later destroyed.
	/// </summary>
	void SetActiveText(bool isActive, int i){
			Label label = (Label)Instantiate(labelTemplate);
			created.Add(label);
			label.rect.y = skills[i].rect.y + 54;
			label.rect.x = skills[i].rect.x;
			label.rect.width = skills[i].rect.width;
			label.rect.height = 20.0f;
			label.mystyle.normal.background = null;
			label.mystyle.alignment = TextAnchor.MiddleCenter;
			label.txt = string.Empty;
			skills[i].Alpha = 1f;
			if(!isActive)
			{
				label.txt = fortress.Data.getArString("Gear.EquipmentInactiveDesc");
				label.normalTxtColor = FontColor.Grey;
			}
			else{
				label.txt = fortress.Data.getArString("Gear.EquipmentActiveDesc");
				label.normalTxtColor = FontColor.Green;
			}		
			label.SetNormalTxtColor();
	}
	
	void DealWithNotNullSkill(ArmSkill skill, int i){
		if(skill == null)
			return;
		skills[i].Active = true;
		skills[i].Alpha = 1.0f;
		skillTexts[i].txt = GearManager.Instance().GetSkillData(arm, skill);		
	}
	
	/// <summary>
	/// Lays target units in two columns 240 pixels apart with 100-pixel rows; for example j = 3
	/// lands at x + 217 and y + 200 relative to the skill slot.
	/// </summary>
	void SetTargets(ArmSkill skill, int i,bool active){
		int[] targets=GearManager.Instance().GetTargets(skill);
		if(targets==null)
			return; 
		for(int j = 0; j < targets.Length; j++){
			TroopUnitItem label = Instantiate(targetUnit) as TroopUnitItem;
			created.Add(label);
			label.rect = new Rect(skills[i].rect.x - 23 + (240 * (j%2)), 100 + (j/2)*100 + skills[i].rect.y, (280.0f), (70.0f));
			
			label.SetData(targets[j]);
		}

	}
	
	/// <summary>
	/// Only the scroll view needs per-frame updates.
	/// </summary>
	public override void Update(){
		scrollView.Update();
	}
	
	/// <summary>
	/// Inside ArmMenu all four action buttons are hidden, and inside BlackSmithMenu only wear is
	/// hidden. The scroll list is then rebuilt with one item per real skill; skill i is active when
	/// StarLevel &gt; i, so StarLevel 2 activates skills 0 and 1.
	/// </summary>
	void SetScrollData(Arm arm){
        btnWear.SetVisible(true);
		ArmMenu armMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
		if(null != armMenu)
		{
			btnUpgrade.SetVisible(false);
			btnEnhance.SetVisible(false);
			btnEnbed.SetVisible(false);
			btnWear.SetVisible(false);
		}else
		{
			btnUpgrade.SetVisible(ServiceLocator.GetGearSysController().IsOpenSwallow());
			btnEnhance.SetVisible(ServiceLocator.GetGearSysController().IsOpenStrengthen());
			btnEnbed.SetVisible(ServiceLocator.GetGearSysController().IsOpenEmbed());
		}
		BlackSmithMenu blackSmithMenu = MenuMgr.getInstance().GetCurMenu() as BlackSmithMenu;
        if (null != blackSmithMenu)
        {
            btnWear.SetVisible(false);
        }
        
		scrollView.clearUIObject();
		GearSkillItem skill = null;
		double[] skillcompare=GearManager.Instance().CompareSkill(GearData.Instance().CurrentKnight.GetArm(arm.Category),arm);
		for(int i=0;i<arm.ArmSkills.Count;i++){
			bool active = arm.StarLevel > i;
			ArmSkill armSkill = arm.ArmSkills[i];
			if(null!=armSkill){
				if(armSkill.ID==Constant.Gear.NullSkillID){
					DealWithNullSkill(arm.ArmSkills[i], i);
				}else{
					skill= (GearSkillItem)Instantiate(skillItem);
					skill.handlerDelegate = this;
					skill.SetData(active,i,armSkill,arm);
					scrollView.addUIObject(skill);
				}
			}
		}
		// Layout runs after every item is added, and the list starts scrolled to the top.
		scrollView.AutoLayout();
		scrollView.MoveToTop();
    }
	
	/// <summary>
	/// clickParam hands the arm to the wear handler. SetJewel and SetArmCompare read arm.Category,
	/// so the field must already hold the new arm.
	/// </summary>
	void OnArmChanged(){
		if(arm==null){
			SetVisible(false);
		}else{
			SetVisible(true);
			btnWear.clickParam = arm;
			EquipID = arm.PlayerID;
			SetJewel(arm.PlayerID);
			SetText(arm);
        	SetScrollData(arm);
        	SetArmCompare();
		}
	}

    /// <summary>
    /// Returns early on a null skill or null comparison. The arrow changes only for an active skill
    /// on an arm other than the one already worn; otherwise the current arrow stays.
    /// </summary>
    void SetSkillCompare(ArmSkill skill, double[] skillCompare, int i, Arm arm, bool isActive)
    {
        if (skill == null)
            return;
        if (skillCompare == null)
            return;
        if (!isShowCompare)
            skillDirections[i].mystyle.normal.background = null;
        else if (skill.ID != Constant.Gear.NullSkillID)
        {
            if (skillCompare == null || skillCompare.Length <= 0)
            {
                skillDirections[i].mystyle.normal.background = skillDirections[i].mystyle.active.background;
            }
            else
            {

                if (isActive && GearData.Instance().CurrentKnight.GetArm(arm.Category) != arm)
                {
                    if (skillCompare[i] > 0)
                        skillDirections[i].mystyle.normal.background = skillDirections[i].mystyle.active.background;
                    else if (skillCompare[i] < 0)
                        skillDirections[i].mystyle.normal.background = skillDirections[i].mystyle.hover.background;
                    else
                        skillDirections[i].mystyle.normal.background = null;
                }
            }
        }
    }
	
	/// <summary>
	/// Reassigning the same arm reruns OnArmChanged; PreArmChanged skips cleanup because the arm is
	/// unchanged.
	/// </summary>
	public override void SetIsShowCompare(bool show){
		if(isShowCompare==show)
			return;
		isShowCompare=show;
		this.TheArm=arm;
	}
	
	/// <summary>
	/// The strip is 112 pixels high; Draw repeats it down the tip.
	/// </summary>
	void CreateBackground(){
		back.txt = string.Empty;
		back.useTile = true;
		back.rect = new Rect(backPosXWidth.x, back.rect.y, backPosXWidth.y, 112.0f);
		back.tile.spt = TextureMgr.instance().BackgroundSpt();
		back.tile.name = "ui_paper_bottom";
	}
	
	/// <summary>
	/// Drops handlers and textures so the callables can be released, and loads rise/decline into
	/// the arm arrows, the reverse of what Init did.
	/// </summary>
	public override void OnClear(){
		closeBtn.OnClick = null;
		btnWear.OnClick = null;
		btnUpgrade.OnClick = null;
		btnEnhance.OnClick = null;
		btnEnbed.OnClick = null;
		CloseFinish = null;
		PutOnGear = null;
		
		attack.mystyle.normal.background = null;
		life.mystyle.normal.background = null;
		trooplimit.mystyle.normal.background = null;
		for(int i = 0; i < skills.Length; i++)
		{
			skillDirections[i].mystyle.active.background = null;
			skillDirections[i].mystyle.hover.background = null;
			skills[i].Init();
			skillTexts[i].Init();
			skillDirections[i].Init();
		}
		for(int i = 0; i < armDirections.Length; i++)
		{
			armDirections[i].mystyle.active.background = TextureMgr.instance().LoadTexture("Rise",TexturePath.GEAR);
			armDirections[i].mystyle.hover.background = TextureMgr.instance().LoadTexture("Decline",TexturePath.GEAR);
			armDirections[i].Init();
		}
	}
	
	/// <summary>
	/// Releases stars, the legendary frame, scroll items and every created object; created is
	/// null-checked because Init may not have run.
	/// </summary>
	public override void DestroyResource(){
		star.OnPopOver();
		if(legendaryFrame){// 名将装备的背景帧
			legendaryFrame.OnPopOver();
			legendaryFrame = null;
		}
		scrollView.Clear();
		if(null!=created){
			foreach(UIObject obj in created){
				obj.OnPopOver();
				UIObject.TryDestroy(obj);
			}
			created.Clear();
		}
	}
	
	public override void OnPopOver(){
		DestroyResource();
	}
	
	/// <summary>
	/// Nothing is drawn while hidden or without an arm and skill list.
	/// </summary>
	public override int Draw()
	{
		if(!visible)
		{
			return 0;
		}
		if(null==arm||null==arm.ArmSkills)
			return 0;
		// The mask is drawn before the scale matrix and fades in with m_scale.
		DrawMask(m_scale);
		Matrix4x4 oldMat = GUI.matrix;
		Matrix4x4 mat=Matrix4x4.Scale(new Vector3(m_scale,m_scale,1f));
		GUI.matrix = mat * oldMat;
		// Dividing by m_scale keeps the group centred. With baseRect x 100, width 400 and m_scale
		// 0.5, rect.x is 400, which becomes 200 on screen: a 200-wide box centred at 300, like
		// baseRect.
		rect.x =  (baseRect.x+(1-m_scale)*baseRect.width/2)/m_scale;
		rect.y =  (baseRect.y+(1-m_scale)*baseRect.height/2)/m_scale;
		GUI.BeginGroup(rect);
		
		// Enough 112-pixel strips to cover the height; 300 gives 3 strips at 0, 112 and 224.
		int back_num = (int)(1+baseRect.height/112);
		for(int i = 0;i < back_num; i++)
		{
			back.rect.y = 112*i;
			back.Draw();
		}
		titleBg.Draw();
		descBg.Draw();
		frameLabel.Draw();
		decorateWingLeft.Draw();
		decorateWingRight.Draw();
		btnWear.Draw();
		image.Draw();
		if(image!=null){
			Rect r = new Rect(image.rect.x, image.rect.y,image.rect.width, image.rect.height);
			// The rarity texture is drawn over the icon, tinted by rareColor.
			texLabel.DrawTex(r,(Texture2D)rareTex,texMat,rareColor);
		}
		for(int i = 0;i < MAX_JEWEL_NUM; i++)
		{
			lblJewlInfoBack[i].Draw();
			lblJewlBack[i].Draw();
			lblJewl[i].Draw();
			lblJewlEffectIcon[i].Draw();
			lblJewlEffect[i].Draw();
			
		}
		
		if(legendaryFrame)
			legendaryFrame.Draw();
		star.Draw();
		armname.Draw();
		attack.Draw();
		attackText.Draw();
		life.Draw();
		lifeText.Draw();
		trooplimit.Draw();
		trooplimitText.Draw();
		if(!heroName.Equals(string.Empty))
			hero.Draw();
		heroText.Draw();
		description.Draw();
		require.Draw();
		
		enhanceLevel.Draw();
		enhanceLvIcon.Draw();
		scrollBg.Draw();
		scrollView.Draw();
		btnUpgrade.Draw();
		btnEnhance.Draw();
		btnEnbed.Draw();
		
		for(int i = 0; i < 3; i++)
		{
			armDirections[i].Draw();
		}
		
        // Runtime objects go after the rest, and the close button comes last so it stays on top.
        foreach(UIObject obj in created){
			if(null!=obj){
				obj.Draw();
			}
		}
		closeBtn.Draw();		
	
		GUI.EndGroup();
		// Restoring the matrix keeps the scale from affecting later GUI drawing.
		GUI.matrix=oldMat;
		return 0;
	}
	
	/// <summary>
	/// Black overlay with alpha 0.5 × _rate; the previous GUI colour is restored afterwards.
	/// </summary>
	public override void DrawMask(float _rate){
		Color c=GUI.color;
		GUI.color=new Color(0f,0f,0f,0.5f*_rate);
		mask.Draw();
		GUI.color=c;
	}
	
	/// <summary>
	/// Fits the texture's aspect ratio inside r and centres it. A 100×200 texture in a 50×50 rect
	/// becomes 25×50, offset 12.5 from r.x. A null texture gives an empty rect.
	/// </summary>
	private Rect WithinRect(Rect r, Texture2D texture2d)
	{
		Rect tex = new Rect();
		if (texture2d == null)
		{
			return tex;
		}
		double srcWidth = (double)texture2d.width;
		double srcHeight = (double)texture2d.height;
		double dstWidth = (double)r.width;
		double dstHeight = (double)r.height;
		double dstRatio = srcHeight / srcWidth;
		double dstHWRatio = dstHeight / dstWidth;
		if (dstRatio > dstHWRatio)
		{
			srcHeight = dstHeight;
			srcWidth = srcHeight / dstRatio;
		}
		else if (dstRatio < dstHWRatio)
		{
			srcWidth = dstWidth;
			srcHeight = srcWidth * dstRatio;
		}
		else
		{
			srcWidth = dstWidth;
			srcHeight = dstHeight;
		}
		tex.width = (float)srcWidth;
		tex.height = (float)srcHeight;
		tex.x = (float)((double)r.x + dstWidth / 2.0 - srcWidth / 2.0);
		tex.y = (float)((double)r.y + dstHeight / 2.0 - srcHeight / 2.0);
		return tex;
	}
}
