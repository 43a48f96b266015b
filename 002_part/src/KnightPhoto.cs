/*
 * Report and knight-panel widgets: KnightPhoto shows one knight's photo and figures,
 * KnightSkillReport lays out both sides of a gear war report, KnightViewPort frames a knight
 * panel, and ReportBuffItem, ReportKnightInfo and ReportSkillItem fill one buff row, one knight
 * card and one skill slot. Each widget takes its data through a setter or SetUIData, which fills
 * its labels at once. Update and Draw then only pass through to the child labels, inside a GUI
 * group at the widget's rect. KnightSkillReport.OnPush reads the two knights from GearReport and
 * marks both cards as war-report cards before filling them. It then hands each skill slot its
 * ReportSkillInfo with that knight's stars.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;

/// <summary>
/// A card for one knight: photo, title and rows of figures with their icons, separated by divider
/// lines.
/// </summary>
[System.Serializable] 
public class KnightPhoto : UIObject
{
	private Knight knight;
	public GeneralIcon photo;
	public Label level;
	public Label attack;
	public Label life;
	public Label troop;
	public Label tactical;
	
	
	
	public Label levelText;
	public Label attackText;
	public Label lifeText;
	public Label troopText;
	public Label tacticalText;
	
	public Label title;
	public Label line1;
	public Label line2;
	public Label line3;
	public Label line4;
	
    /// <summary>
    /// Setting the knight fills every text at once; a null knight is stored but leaves the old
    /// texts on screen.
    /// </summary>
    public virtual Knight TheKnight{
		get {return knight;}
		set {
			this.knight=value;
			OnKnightChanged(knight);
		}
	}
    public virtual object Title {set {title.txt = (string)value;}}

	void OnKnightChanged(Knight knight){
		if(knight == null) return;
		photo.InitKnightData(knight);
		// The figures are written as plain numbers from GearManager, and the tactical capacity is
		// looked up by knight id.
		levelText.txt = "" + GearManager.Instance().GetKnightLevel(knight);
		attackText.txt = "" + GearManager.Instance().GetKnightAttack(knight, null);
		lifeText.txt = "" + GearManager.Instance().GetKnightLife(knight, null);
		troopText.txt = "" + GearManager.Instance().GetKnightTroop(knight);
		tacticalText.txt = "" + General.instance().GetTacticalCapacity(knight.KnightID);


		// The shown name is built from the name id and the city's order, so the city id is first
		// turned into its order by GameMain.
		title.txt = GeneralHelper.getKnightShowName(knight.Name, GameMain.instance().getCityOrderWithCityId(knight.CityID));
	}
	
	
	public override void Init(){
		title.Init();
		line1.Init();
		line2.Init();
		line3.Init();
		line4.Init();
		
		photo.Init();
		
		troop.Init();
		tactical.Init();
		
		level.Init();
		attack.Init();
		life.Init();
		
		levelText.Init();
		attackText.Init();
		lifeText.Init();
		troopText.Init();
		tacticalText.Init();
		
		// Each icon label takes the texture of its property kind; the number labels beside them
		// are filled only when a knight is set.
		level.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(ItemPropertyKind.kKindExpLv); 
		troop.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(ItemPropertyKind.kKindTroopCapacity); 
		tactical.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(ItemPropertyKind.kKindTacticalLead); 
		attack.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(ItemPropertyKind.kKindAttack); 
		life.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(ItemPropertyKind.kKindHP); 
		
		// One divider texture is loaded once and shared by all four lines.
		line1.mystyle.normal.background = TextureMgr.instance().LoadTexture("between line_list_small",TextureType.BACKGROUND);
		line2.mystyle.normal.background = line1.mystyle.normal.background; 
		line3.mystyle.normal.background = line1.mystyle.normal.background; 
		line4.mystyle.normal.background = line1.mystyle.normal.background; 
	}
	
	public override void Update(){
		line1.Update();
		line2.Update();
		line3.Update();
		line4.Update();
		
		photo.Update();
			
		level.Update();
		attack.Update();
		life.Update();
		
		levelText.Update();
		attackText.Update();
		lifeText.Update();
		
		title.Update();
		troop.Update();
		troopText.Update();
		
		tactical.Update();
		tacticalText.Update();
	}
	
	public override int Draw(){
		
		// Children are drawn inside a group at this widget's rect, so their rects are relative to
		// it; the lines go first so everything else sits on top of them.
		GUI.BeginGroup(rect);
		
		line1.Draw();
		line2.Draw();
		line3.Draw();
		line4.Draw();
		
		troop.Draw();
		
		photo.Draw();
			
		level.Draw();
		attack.Draw();
		life.Draw();
		
		levelText.Draw();
		attackText.Draw();
		lifeText.Draw();
		
		title.Draw();
		troopText.Draw();
		
		tactical.Draw();
		tacticalText.Draw();
		GUI.EndGroup();
		return 0;
	}
	
}


[System.Serializable] 
public class KnightSkillReport : TabContentUIObject{
	
	public ReportSkillItem[] mySkills;
	public ReportSkillItem[] enemySkills;
	
	public ReportKnightInfo myInfo;
	public ReportKnightInfo enemyInfo;
	
	public Label myInfoBg;
	public Label enemyInfoBg;
	
	public Label mySideTitle;
	public Label enemySideTitle;
	
	public ReportSkillItem clone_skillItem;
	
	/// <summary>
	/// Builds both skill columns by cloning the template. My side's slot i sits i slot heights
	/// below the template's y, and the enemy slot sits at the same y, 300 to the right: with a
	/// template at y 40 and height 60, slot 2 sits at y 160. The mySkills and enemySkills arrays
	/// must already hold MAX_GENERAL_SKILL_NUM places.
	/// </summary>
	public override void Init()
    {
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
		{
			mySkills[i] = GameObject.Instantiate(clone_skillItem) as ReportSkillItem;
			mySkills[i].rect.y = clone_skillItem.rect.y + i * clone_skillItem.rect.height;
			
			enemySkills[i] = GameObject.Instantiate(clone_skillItem) as ReportSkillItem;
			enemySkills[i].rect.x = clone_skillItem.rect.x + 300;
			enemySkills[i].rect.y = mySkills[i].rect.y;
		}
		
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
			mySkills[i].Init();
		
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
			enemySkills[i].Init();
		
		mySideTitle.txt = fortress.Data.getArString("Gear.MySide");
		enemySideTitle.txt = fortress.Data.getArString("Gear.EnemySide");
	}

	
	public override int Draw()
    {
		// Titles and card backgrounds first, then both skill columns, then the knight cards on
		// top.
		GUI.BeginGroup(rect);
		
		mySideTitle.Draw();
		enemySideTitle.Draw();
		
		enemyInfoBg.Draw();
		myInfoBg.Draw();
		
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
			mySkills[i].Draw();
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
			enemySkills[i].Draw();
		
		myInfo.Draw();
		enemyInfo.Draw();
		
		GUI.EndGroup();
		return 0;
	}
	
	public override void OnPush(object param)
	{
		Knight myKnight = GearReport.Instance().Self;
		Knight enemyKnight = GearReport.Instance().Enemy;
		
		// The flag must be set before SetUIData, which computes the knight's attack, life and
		// troop with it.
		enemyInfo.isWarReport = true;
    	myInfo.isWarReport = true;
		
		// Both cards are filled even when a knight is missing; a null knight leaves its card as it
		// was.
		myInfo.SetUIData(myKnight);
		enemyInfo.SetUIData(enemyKnight);
		// Skills are filled only when both knights exist and the enemy has a real id; otherwise
		// the slots keep what they showed before.
		if(myKnight == null)
			return;
		if(enemyKnight == null)
			return;
		if(enemyKnight.IsIDValid() == false)
			return;
		
		
		// Each skill gets its knight's stars before its slot builds the skill info from them. The
		// SkillList must hold at least MAX_GENERAL_SKILL_NUM entries; a null entry shows as no
		// skill.
		ReportSkillInfo[] mySkillInfos = myKnight.SkillList;
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
		{
			if(mySkillInfos[i] != null)
				mySkillInfos[i].generalStar = myKnight.Degree;
			mySkills[i].SetUIData(mySkillInfos[i]);
		}

	
		ReportSkillInfo[] enemySkillInfos = enemyKnight.SkillList;
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
		{
			if(enemySkillInfos[i] != null)
				enemySkillInfos[i].generalStar = enemyKnight.Degree;
			enemySkills[i].SetUIData(enemySkillInfos[i]);
		}

	}
	
	/// <summary>
	/// Destroys the slot clones made in Init; the template itself stays.
	/// </summary>
	public override void OnPopOver()
	{
		for(int i = 0; i < Constant.MAX_GENERAL_SKILL_NUM; i++)
		{
			GameObject.Destroy(mySkills[i].gameObject);
			GameObject.Destroy(enemySkills[i].gameObject);
		}
	}
}

[System.Serializable]
public class KnightViewPort : UIObject{
	public KnightPanel panel;
	public Label back;
	public string imageName;
	public Label backlight;
	public string backlightName;
	/// <summary>
	/// The knight is passed straight to the panel and is not kept here.
	/// </summary>
	public virtual object TheKnight{set{panel.TheKnight = (Knight)value;}}
	
	public override void Init(){
	    base.Init();
		backlight.Init();
		backlight.mystyle.normal.background = TextureMgr.instance().LoadTexture(backlightName,TexturePath.GEAR);
		back.Init();
		back.mystyle.normal.background = TextureMgr.instance().LoadTexture(imageName,TextureType.BACKGROUND);
		// The back image fills the whole viewport from the group's origin.
		back.rect = new Rect(0,0,rect.width,rect.height);
	}

	public override void Update(){
		base.Update();
		back.Update();
		backlight.Update();
	}
	
	/// <summary>
	/// The base draws first; the back and backlight are drawn after it, over it, inside the
	/// viewport's group.
	/// </summary>
	public override int Draw(){
		base.Draw();
		GUI.BeginGroup(rect);
		back.Draw();
		backlight.Draw();
		GUI.EndGroup();
		return 0;
	}
	
}

[System.Serializable]
public class ReportBuffItem : UIObject
{
	public Label bgLine;
	
	public Label BuffName;

	
	public Label BuffAtkIcon;
	public Label BuffAtkName;
	public Label BuffAtkNum;
	
	public Label BuffDefIcon;
	public Label BuffDefName;
	public Label BuffDefNum;
	
	public Label DeBuffAtkIcon;
	public Label DeBuffAtkName;
	public Label DeBuffAtkNum;
	
	public Label DeBuffDefIcon;
	public Label DeBuffDefName;
	public Label DeBuffDefNum;
	
	/// <summary>
	/// Fills the row from a Hashtable of a localized name key, an icon type, and image, name and
	/// number strings per row; any other param leaves the row unchanged. Icon type 0 uses the item
	/// sheet for all four icons and also fills both debuff rows. Type 1 uses the research sheet and
	/// type 2 the other-icon sheet, for the buff rows only, so the debuff labels keep their earlier
	/// content. Any other value keeps the sheets already set.
	/// </summary>
	public virtual void SetData(object param) 
	{
		
		Hashtable buffInfo = param as Hashtable;
		if(buffInfo == null)
			return;
		
		BuffName.txt = fortress.Data.getArString((string)buffInfo["nameKey"]);
		object buffType = buffInfo["iconType"];
		// object.Equals compares the boxed value and its type, so only an int 0 matches, not a
		// long 0 or a string.
		if (object.Equals(buffType, 0))
		{
			BuffAtkIcon.tile.spt = TextureMgr.instance().ItemSpt();
			BuffDefIcon.tile.spt = TextureMgr.instance().ItemSpt();
			DeBuffAtkIcon.tile.spt = TextureMgr.instance().ItemSpt();
			DeBuffDefIcon.tile.spt = TextureMgr.instance().ItemSpt();
			string debuffimage = (string)buffInfo["debuffupimage"];
			// These two image names are loaded as single textures by path instead of as tiles of
			// the item sheet.
			if (debuffimage == "buff_292")
			{
				DeBuffAtkIcon.useTile = false;
				DeBuffAtkIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/buff_292");
			}
			else
			{
				DeBuffAtkIcon.useTile = true;
				DeBuffAtkIcon.tile.name = (string)buffInfo["debuffupimage"];
			}
			
			
			DeBuffAtkName.txt = (string)buffInfo["debuffupname"];
			DeBuffAtkNum.txt = (string)buffInfo["debuffupnum"];
			debuffimage = (string)buffInfo["debuffdownimage"];
			if (debuffimage == "buff_312")
			{
				DeBuffDefIcon.useTile = false;
				DeBuffDefIcon.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/icon/buff_312");
			}
			else
			{
				DeBuffDefIcon.useTile = true;
				DeBuffDefIcon.tile.name = (string)buffInfo["debuffdownimage"];
			}
			DeBuffDefName.txt = (string)buffInfo["debuffdownname"];
			DeBuffDefNum.txt = (string)buffInfo["debuffdownnum"];
		}
		else if (object.Equals(buffType, 1))
		{
			BuffAtkIcon.tile.spt = TextureMgr.instance().ResearchSpt();
			BuffDefIcon.tile.spt = TextureMgr.instance().ResearchSpt();
		}
		else if (object.Equals(buffType, 2))
		{
			BuffAtkIcon.tile.spt = TextureMgr.instance().ElseIconSpt();
			BuffDefIcon.tile.spt = TextureMgr.instance().ElseIconSpt();
		}
		BuffAtkIcon.useTile = true;
		BuffAtkIcon.tile.name = (string)buffInfo["upimage"];
		BuffAtkName.txt = (string)buffInfo["upname"];
		BuffAtkNum.txt = (string)buffInfo["upnum"];
		BuffDefIcon.useTile = true;
		BuffDefIcon.tile.name = (string)buffInfo["downimage"];
		BuffDefName.txt = (string)buffInfo["downname"];
		BuffDefNum.txt = (string)buffInfo["downnum"];
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		bgLine.Draw();
		
	 	BuffName.Draw();
		
		
		BuffAtkIcon.Draw();
		BuffAtkName.Draw();
		BuffAtkNum.Draw();
		
		BuffDefIcon.Draw();
		BuffDefName.Draw();
		BuffDefNum.Draw();
		
		if(DeBuffAtkIcon != null)
			DeBuffAtkIcon.Draw();
		if(DeBuffAtkName != null)
			DeBuffAtkName.Draw();
		if(DeBuffAtkNum != null)
			DeBuffAtkNum.Draw();
		
		if(DeBuffDefIcon != null)
			DeBuffDefIcon.Draw();
		if(DeBuffDefName != null)
			DeBuffDefName.Draw();
		if(DeBuffDefNum != null)
			DeBuffDefNum.Draw();

		GUI.EndGroup();
		
		return 0;
	}
}

[System.Serializable]
public class ReportKnightInfo : UIObject
{
    public Label knightBackground;
    public Label underLineLabel;
    public GeneralIcon knightAvatar;
    public Label knightName;
    public Label knightPropLevel;
    public Label knightPropAttack;
    public Label knightPropLife;
    public Label knightPropTroopLimit;
    public Label knightPropTacticalLead;
	public Label edgeBg;
	
	public bool isWarReport;
	
	private object _data;
	
    /// <summary>
    /// Takes a boxed int knight id, looks the knight up in GearManager's knights and shows it. Data
    /// then runs SetKnightInfo, which sets the avatar again and the name again, this time with the
    /// race.
    /// </summary>
    public virtual void SetRowData(object data)
    {
		int knightID = (int)data;
		Knight item = GearManager.Instance().GearKnights.GetKnight(knightID);
		knightAvatar.InitKnightData(item.Name, item.CityID, item.Race, item.Degree);
		knightName.txt = GeneralHelper.getKnightShowName(item.Name,item.CityID);
		Data = item;
    }
	
	public override int Draw(){
		if(this == null){return 0;}
        GUI.BeginGroup(rect);
		
		edgeBg.Draw();
		
        knightBackground.Draw();
        underLineLabel.Draw();
        knightAvatar.Draw();
        knightName.Draw();
        knightPropLevel.Draw();
        knightPropAttack.Draw();
        knightPropLife.Draw();
        knightPropTroopLimit.Draw();
        knightPropTacticalLead.Draw();
        
		GUI.EndGroup();
		return 0;
	}
	
    /// <summary>
    /// Shows the level, and shows attack, life, troop and tactical figures only when they are above
    /// 0; a figure of 0 or less hides its label. isWarReport is passed on to GearManager's attack,
    /// life and troop figures.
    /// </summary>
    public virtual void SetKnightInfo(Knight info)
    {
        int cityId = info.CityID;
        knightAvatar.InitKnightData(info.Name, info.CityID, info.Race,info.Degree);
        knightName.txt = GeneralHelper.getKnightShowName(info.Name,cityId,info.Race);
        GearSysHelpUtils.SetKnightProp(knightPropLevel, ItemPropertyKind.kKindExpLv, info.Level);
        int currAttackValue = GearManager.Instance().GetKnightAttack(info,null,isWarReport);
        int currLifeValue = GearManager.Instance().GetKnightLife(info,null,isWarReport);
        int currTroopValue = GearManager.Instance().GetKnightTroop(info, isWarReport);
        if(currAttackValue>0){
            knightPropAttack.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropAttack, ItemPropertyKind.kKindAttack, currAttackValue);
        }else{
            knightPropAttack.SetVisible(false);
        }
        if(currLifeValue>0){
            knightPropLife.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropLife, ItemPropertyKind.kKindHP, currLifeValue);
        }else{
            knightPropLife.SetVisible(false);
        }
        if(currTroopValue>0){
            knightPropTroopLimit.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropTroopLimit, ItemPropertyKind.kKindTroopCapacity, currTroopValue);
        }else{
            knightPropTroopLimit.SetVisible(false);
        }

        //Tactical Lead
        int currTacticalValue = General.instance().GetTacticalCapacity(info.Degree,info.Level);
        // Unlike KnightPhoto, the tactical capacity here comes from stars and level rather than
        // from the knight id.
        if(currTacticalValue>0){
            knightPropTacticalLead.SetVisible(true);
            GearSysHelpUtils.SetKnightProp(knightPropTacticalLead, ItemPropertyKind.kKindTacticalLead, currTacticalValue);
        }else{
            knightPropTacticalLead.SetVisible(false);
        }
    }
	
	/// <summary>
	/// Setting null keeps the last knight shown; any other value is read as a Knight.
	/// </summary>
	public virtual object Data
	{
		get {return _data;}
		set{
			_data = value;
			if(null != _data)
			{
				Knight curKinght = _data as Knight;
				SetKnightInfo(curKinght);
			}
		}
	}
	
	public virtual void SetUIData(object data)
	{
		Data = data;
	}
}

[System.Serializable]
public class ReportSkillItem : ListItem
{
	public Button itemBackgroundBtn;
	public Label itemSlot;	
	
	public Label itemIcon;
	public Label itemColor;
	public Label itemFrame;
	
	public Label itemName;
	public Label itemNameBackground;
	public Label itemDes;
	
	public Label enhanceLevel;
	public Label enhanceLvIcon;
	
	public Label nullItemPrompt;

	/// <summary>
	/// The tint for the colour strip and name: GUI.color taken at Init, then the rare colour of the
	/// last skill shown.
	/// </summary>
	Color color;
	private fortress.Views.GeneralSkill.SkillLearning.VO.SkillInfoPopViewObject skillInfoObject;
	
	public override void Init()
	{
		base.Init();
		itemIcon.SetVisible(false);
		itemColor.SetVisible(false);
		itemFrame.SetVisible(false);
		
		color = GUI.color;
		
		// An empty info object is created from the start, so PopSkillInfo has an object to pass
		// even before any skill is set.
		skillInfoObject = new fortress.Views.GeneralSkill.SkillLearning.VO.SkillInfoPopViewObject();
		
		nullItemPrompt.txt = fortress.Data.getArString("KSkill.NoSkill");
		
		itemBackgroundBtn.OnClick = new Action(PopSkillInfo);
	}
	
	
	/// <summary>
	/// Opens the skill info pane and hands it the info built for the skill shown.
	/// </summary>
	void PopSkillInfo()
	{
		GameObject obj = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.SKILL_INFO_POP_VIEW, null);
		fortress.Views.GeneralSkill.SkillLearning.SkillInfoPop popView = (fortress.Views.GeneralSkill.SkillLearning.SkillInfoPop)obj.GetComponent(typeof(fortress.Views.GeneralSkill.SkillLearning.SkillInfoPop));
		if (skillInfoObject != null)
			popView.InitWithObj(skillInfoObject);
	}

	/// <summary>
	/// Builds the pop-up data through the SkillLearningController on this same object, from the
	/// skill type, its level and the general's stars set by KnightSkillReport.
	/// </summary>
	private void BuildSkillInfo(ReportSkillInfo data)
	{
		if(data == null)
			return;
			
		fortress.Views.GeneralSkill.SkillLearning.SkillLearningController skillLearningController = (fortress.Views.GeneralSkill.SkillLearning.SkillLearningController)this.GetComponent(typeof(fortress.Views.GeneralSkill.SkillLearning.SkillLearningController));
		skillInfoObject = skillLearningController.BuildeSkillInfoObject((Constant.GeneralSkillState)data.skillType, data.skillLV, data.generalStar);
	}
	
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		itemNameBackground.Draw();
		
		itemBackgroundBtn.Draw();
		itemSlot.Draw();
		
		itemIcon.Draw();
		
		// Only the colour strip and the name take the skill's tint; GUI.color is put back
		// afterwards so later elements draw untinted.
		Color initColor = GUI.color;
		GUI.color = color;
		itemColor.Draw();
		itemName.Draw();
		GUI.color = initColor;
		itemFrame.Draw();
		
		itemDes.Draw();
		
		enhanceLevel.Draw();
		enhanceLvIcon.Draw();
		
		nullItemPrompt.Draw();
		
		GUI.EndGroup();
		return 0;
	}
	
	public virtual void SetUIData(ReportSkillInfo data)
	{
		if(data == null)
		{
			SetNoSkill();
			return;
		}

		// A skill type of 0 counts as an empty slot, the same as null.
		if(data.skillType != 0)
		{
			itemBackgroundBtn.SetVisible(true);
			
			itemBackgroundBtn.clickParam = data;
			
			nullItemPrompt.SetVisible(false);
			
			enhanceLevel.SetVisible(true);
			enhanceLvIcon.SetVisible(true);
			
			itemIcon.SetVisible(true);
			itemColor.SetVisible(true);
			itemFrame.SetVisible(true);
			
			itemIcon.useTile = true;
			itemIcon.tile.name = ShopData.GetItemTileName(KnightSkillGDS.Instance.GetSkillIconID(data.skillType));
			itemIcon.tile.spt = TextureMgr.instance().GeneralSkillSpt();
			
			BuildSkillInfo(data);
			// BuildSkillInfo runs first so that the tint comes from the new skill's rarity.
			if(skillInfoObject != null)
				color = Constant.GetRareColor(skillInfoObject.skillRare);
			
			itemName.txt = fortress.Data.getArString("KSkill.SkillName_" + data.skillType);
			
			itemDes.txt = fortress.Data.getArString("KSkill.SkillDesc_" + data.skillType);
			
			enhanceLevel.txt = "" + data.skillLV;
			
			// A filled slot's name background is more opaque (0.6) than an empty one's (0.3).
			itemNameBackground.alpha = 0.6f;
		}
		else
		{
			SetNoSkill();
		}
	}

	/// <summary>
	/// Shows the no-skill prompt, hides the button, level and icon, and clears the name and
	/// description.
	/// </summary>
	public virtual void SetNoSkill()
	{
		itemBackgroundBtn.SetVisible(false);
		
		nullItemPrompt.SetVisible(true);
		
		enhanceLevel.SetVisible(false);
		enhanceLvIcon.SetVisible(false);
	
		
		itemIcon.SetVisible(false);
		
		itemName.txt = string.Empty;
		
		itemDes.txt = string.Empty;
		
		itemNameBackground.alpha = 0.3f;
	}
	
	public virtual void Main(){}
}
