/*
 * Shows one arm's stats, skill slots, experience bar and jewel sockets, and previews what feeding
 * the selected items would add. Init must run first, because it builds the bar painter, the skill
 * buttons and the slot images that Draw and the arm setter use. Setting TheArm stores the arm,
 * then OnCurrentArmChanged does four things in order: it computes the per-slot experience
 * thresholds, finds how many leading slots hold real skills, restyles each slot, and sets
 * Experence. The Experence setter clamps the value and redraws the bar and labels through
 * UpdateExpPercent, using the preview experience that selectionGroup reports. CheckUpgrade, which
 * selectionGroup calls back, may push a confirm page and ends in DoUpgrade's network request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

[Serializable]
public class ArmPanel : UIObject
{
	// the arm's icon
	public GearScrollViewItem centerArm;
	// the back of the arm's icon
	public Label centerBack;
	// the fore of the arm's icon
	public Label centerFore;
	// the skills owned by the arm
	public ArmSkillButton[] skills;
	/// <summary>
	/// Indexed in step with skills, as are connectors, exps, incProps and blocks, so each of these
	/// arrays needs at least as many entries as skills.
	/// </summary>
	public Label[] skillBgs;
	// effects of yellow labels
	public Label[] incProps;
	
	// debuff flags of skills
	private bool[] debuffFlags = new bool[4];
	
	public int[] LevelExperence; // the experence needed for the next level
	// if the gear can be displayed
	private bool canShowArm;
	
	//UI painter
	private RingPercentPainter m_ringPercent;
	private TwoPercentPainter m_twoPercentPainter;
	
	public Label progressBarBg;
	
	//draw color of two bar
	public Color firstColor;
	public Color secondColor;
	
	//draw rect of two bar
	public Rect PercentBarRect;
	
	/// <summary>
	/// Entry k is the bar fraction reached at threshold LevelExperence[k], and the percent methods
	/// interpolate between neighbours, so it needs at least as many entries as LevelExperence.
	/// </summary>
	public float[] levels; // draw percent of experence bar
	
    /// <summary>
    /// Index of the first slot holding the null skill, or 4 when no slot does; it caps the preview
    /// bar through levels[maxLvIndex] and bounds the flash-texture loading.
    /// </summary>
    int maxLvIndex;
    /// <summary>
    /// One flag per slot, set by SetExperenceLabel for slots the preview would unlock; DrawProgress
    /// pulses the flagged slots, and the flags are cleared by replacing the array.
    /// </summary>
    bool[] previewHL = new bool[4];
	
	private Texture[] flashSkillTexs = new Texture[4];
	public Material mat;
	/// <summary>
	/// A copy of mat made in InitSkill, so the pulse alpha written each frame changes this copy and
	/// not the shared material.
	/// </summary>
	private Material matClone;
	public Vector2[] flashSkillPos;
	private float previewAlpha = 0.0f;
	public float previewMinAlpha;
	public float previewMaxAlpha;
	public float previewAlphaSpeed;
	/// <summary>
	/// Starts at 0, so on the first DrawProgress the alpha stays at 0; if that is at or below
	/// previewMinAlpha, the direction flips to 1 and the pulse starts rising.
	/// </summary>
	private int previewDir;
	
	public ArmSkillTip tip;
	public GearArmTip armtip;
	public Label[] blocks;
	public Label[] connectors;
	public Label[] exps;
	public Label experenceLabel;
	public Label needExp;
	public Label lvUpDesc;
	public StarLevel star;
	public LegendaryLevel legendaryFrame;
    public Label attrBg;
	public Label image;
	public Label back;
	public Label armname;
	public Label attack;
	public Label attackText;
	public Label life;
	public Label lifeText;
	public Label trooplimit;
	public Label trooplimitText;
	public Label addAttack;
	public Label addLife;
	public Label addTroop;
	public Label nameBg;
	public Label descBg;
	public Label enhanceLevel;
	public Label enhanceLvIcon;
	public Label itemOwner;
	
	public Button btnSelect;
	public Button btnUpgrade;
	
	public ArmSelectionGroup selectionGroup;
	
	private GearArmLevelUpgrade parentPage;
	
	public Texture rareTex;
	public Material texMat;
	public Label texLabel;
	private Color rareColor;
	
	public ComposedUIObj Com_Level_Info;
	
	public Label leftEdge;
	public Label rightEdge;
	public Label leftKBg;
	public Label rightKBg;
	
	// the group of gray labels
	public Label leftKuang;
	public Label rightKuang;
	public Label arrow;
	
	public Label curLevelTxt;
	public Label nextLevel;
	
	public Button needItemEventBtn;
	
	public Label needItemIcon;
	public Label needItemCount;
	public Label needItemTitle;
	public Label needItemIconBG;
	
	public Label nextLevelDesc;
	
	public Button btnEnhance;
	
	//For Probabilitys
	public ComposedUIObj Com_Progress_Info;
	
	// text labels
	public Label leftProgressDecrate;
	public Label rightProgressDecrate;
	
	//the group of gray labels
	public Label progressFrame;
	public Label progressBg;
	
	public Label probabilityTxt;
	public Label lowTxt;
	public Label highTxt;
	
	public Label rateLineBackTex;
	public Label rateLineForeTex;
	public Label progressTip;

	public Label leftIconBg;
	public Label rightIconBg;

    
    
	/// <summary>
	/// InitJewel and Draw both index lblGem from 0 to 3, so lblGem needs at least four entries.
	/// </summary>
	int MAX_JEWEL_NUM = 4;
	public Label lblGemBack;
	public LabelWithColor[] lblGem;
	/// <summary>
	/// Socket ids for the current arm; SetJewel styles lblGem[i] from entry i, so lblGem must have
	/// as many labels as sockets returned.
	/// </summary>
	UnityScript.Lang.Array jewelList;
	string[] orderStr = new string[]{"1st", "2nd", "3rd", "4th"};
	
	private Arm arm;
	/// <summary>
	/// The order matters: the painter, skill buttons, blocks and connectors are built here before
	/// Draw or an arm assignment can use them, and selectionGroup receives CheckUpgrade as its
	/// upgrade callback.
	/// </summary>
	public virtual void Init(GearArmLevelUpgrade _parentPage)
	{
		parentPage = _parentPage;
		InitMain();
		InitSkill();
		InitPercentBar();
		tip.Init();
		InitBlocks();
		InitConnectors();
		ResetPreviewNum();
				
		// The default until an arm is set; CalculateMaxSkillNumber then replaces it with the count
		// of leading real skills.
		maxSkillNumber = Constant.Gear.ArmSkillNumber;
		
		selectionGroup.Init(parentPage, new DelegateCallable(CheckUpgrade), this);
		
        InitJewel();
	}

    void InitJewel()
    {
		jewelList = new UnityScript.Lang.Array();
		for(int i=0; i<MAX_JEWEL_NUM; ++i)
		{
			// Every socket label starts initialised and visible; SetJewel later restyles it as
			// locked, empty or filled.
			lblGem[i].Init(0);
			lblGem[i].visible = true;
		}
    }
	
	void InitExperence()
	{
		experenceLabel.Init();
		if (itemOwner != null) itemOwner.txt = string.Empty;
	}
	
	void InitStar()
	{
		star.Init();
	}
	
	void InitRing()
	{
	}
	
	/// <summary>
	/// Percent is the filled part for the stored experience and PrePercent the extra preview part
	/// drawn after it; both stay 0 until UpdateExpPercent runs.
	/// </summary>
	void InitPercentBar()
	{
		//Init ExperenceBar
		m_twoPercentPainter = new TwoPercentPainter(firstColor, secondColor);
		m_twoPercentPainter.Percent = 0;
		m_twoPercentPainter.PrePercent = 0;
		m_twoPercentPainter.Tex = TextureMgr.instance().LoadTexture("progress_bar2_rate", TexturePath.DECORATION);
	}
				
	void InitMain()
	{
		canShowArm = true;
	}
	
	void InitBlocks()
	{
		if (blocks == null) return;
		
		for ( int i=0; i<blocks.Length; ++i)
		{
			blocks[i].Init ();
            // SetImage returns the label, which is stored back; block i takes the texture name
            // with its index appended.
            blocks[i] = GearManager.Instance().SetImage(blocks[i], "Forging_disc_stuck" + i);
		}
	}
	
	void InitConnectors()
	{
		if (connectors == null) return;
		
		for ( int i=0; i<connectors.Length; ++i)
		{
			connectors[i].Init();
            connectors[i] = GearManager.Instance().SetImage(connectors[i], "skill_point_full");
		}
	}
	void DrawBlocks()
	{
	}
	
	void DrawConnectors()
	{
		if (connectors == null) return;
		
		for ( int i=0; i<connectors.Length; ++i)
		{
			connectors[i].Draw();
		}
	}
	
	void DrawExps()
	{
		if (exps == null) return;
		
		for ( int i=0; i<exps.Length; ++i)
        {
			exps[i].Draw ();
		}
	}
	
	void InitSkill()
	{
		// When mat is unset, matClone stays null and DrawProgress skips the pulse overlay.
		if (mat != null)
			matClone = new Material(mat);
		
		foreach (ArmSkillButton b in skills)
		{
			b.Init();
			b.UseNewUI = true;
			b.IsShowSkill = true;
		}
	}
	
	public virtual object CanShowArm
	{
		set 
		{
			// The value must be a boxed bool, or the cast throws InvalidCastException.
			canShowArm = (bool)value;
		}
	}
	
	private void InitLevels()
	{
		levels = new float[5];
	}
	
	public override void Update()
	{
		selectionGroup.Update();
		star.Update();
	}
	
	/// <summary>
	/// The rarity overlay is drawn over the image rect, tinted with rareColor from ChangeBaseAttr.
	/// </summary>
	void DrawBaseAttr()
	{
		leftEdge.Draw();
		rightEdge.Draw();
		
		attrBg.Draw();
		nameBg.Draw();
		
		image.Draw();
		if (image != null)
		{
			Rect recImgBox = new Rect(image.rect.x, image.rect.y, image.rect.width, image.rect.height);
			texLabel.DrawTex(recImgBox, (Texture2D)rareTex, texMat, rareColor);
		}
		attack.Draw();
		attackText.Draw();
		life.Draw();
		lifeText.Draw();
		trooplimit.Draw();
		trooplimitText.Draw();
		
		addAttack.Draw();
		addLife.Draw();
		addTroop.Draw();
		
		armname.Draw();
		if (null != itemOwner) itemOwner.Draw();
	}
	
	/// <summary>
	/// Everything between BeginGroup and EndGroup is placed relative to rect; the tip is drawn
	/// after EndGroup, so it uses the outer coordinates. The bar is painted before DrawProgress, so
	/// the skill buttons appear on top of it.
	/// </summary>
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		DrawBaseAttr();
		progressBarBg.Draw();
		
		m_twoPercentPainter.DrawTexture(PercentBarRect);
		DrawProgress();
		
		DrawConnectors();
		DrawExps();
		DrawBlocks();
		
		experenceLabel.Draw();
		needExp.Draw();
		lvUpDesc.Draw();
		if (legendaryFrame)
			legendaryFrame.Draw();
		star.Draw();
	
		enhanceLevel.Draw();
		enhanceLvIcon.Draw();
		
		selectionGroup.Draw ();
		lblGemBack.Draw();
		for (int i = 0; i < MAX_JEWEL_NUM; ++i )
		{
			lblGem[i].Draw();
		}
		GUI.EndGroup();
		tip.Draw();
		return 0;
	}
	
	/// <summary>
	/// Example: skill IDs {a, b, null, null} give maxSkillNumber 2 and maxLvIndex 2 and show
	/// blocks[1]; no null skill keeps maxLvIndex at 4 and shows the block at the constant's last
	/// index; a null skill in slot 0 gives 0 and shows no block. It reads skills[i].Skill, so
	/// CalculateLevelExperence must run first.
	/// </summary>
	private void CalculateMaxSkillNumber(Arm arm)
	{
		if (System.Object.ReferenceEquals(arm, null)) return;
		
		bool isFound = false;
		maxLvIndex = 4;
		for (int i = 0; i < skills.Length; ++i)
		{
			blocks[i].SetVisible( false );
			if (skills[i].Skill.ID == Constant.Gear.NullSkillID)
			{
				if(!isFound)
				{
					isFound = true;
					if(i >= 1)
					{
						blocks[i-1].SetVisible( true );
					}
					maxSkillNumber = i;
				}
				if(maxLvIndex == 4)
				{
				    maxLvIndex = i;
				}
			}
		}
		
		if (!isFound)
		{
			maxSkillNumber = Constant.Gear.ArmSkillNumber;
			
			if (maxSkillNumber - 1 < blocks.Length)
			{
				blocks[maxSkillNumber - 1].SetVisible( true );
			}
		}
	}
	
	/// <summary>
	/// SetItemIncreaseProps runs first because it fills debuffFlags and the board textures that the
	/// loop below reads. Example: thresholds {0,100,300,600,1000} and experence 350 make slots 0
	/// and 1 active (100 and 300 reached) and slot 2 inactive (600 not reached), so
	/// activeSkillCount is 2.
	/// </summary>
	private void ProgressOnArmChanged(int experence)
	{
		SetItemIncreaseProps(arm);		
		
		activeSkillCount = 0;
		for(int i = 0; i < skills.Length; ++i)
		{
			if (skills[i] == null)
			{
				continue;
			}
			if (skills[i].Skill == null)
			{
				continue;
			}
			if (skills[i].Skill.ID == Constant.Gear.NullSkillID)
			{
				skills[i].IsDefault = true;
				skills[i].IsShowSkill = false;
				connectors[i].SetVisible(false);
				exps[i].SetVisible(false);
				skillBgs[i].SetVisible(false);
			}
			else
			{
				skills[i].IsDefault = false;
				skills[i].IsShowSkill = true;
				skillBgs[i].SetVisible(true);
				connectors[i].SetVisible(true);
				exps[i].SetVisible(true);
				// A real skill with no threshold entry at i+1 keeps its slot visible but stays
				// inactive.
				if(LevelExperence.Length > i + 1)
				{
					exps[i].txt = LevelExperence[i+1].ToString();
					if(experence >= LevelExperence[i + 1])
					{
						skills[i].Active = true;
						connectors[i] = GearManager.Instance().SetImage(connectors[i], "skill_point_full");
						
						if(debuffFlags[i])
                        {
                            skills[i].back.attrName.mystyle.normal.textColor = new Color(176f/255, 105f/255, 242f/255);
                        }
						else
						{
							skills[i].back.attrName.mystyle.normal.textColor = new Color( 205f/255,154.0f/255,0.0f);
						}
						incProps[i].mystyle.normal.textColor = new Color(255f/255.0f, 246f/255.0f, 97f/255.0f);
						
						activeSkillCount++;
					}
					else
					{
						if(debuffFlags[i])
                        {
                            skills[i].back.attrName.mystyle.normal.textColor = new Color(90f/255, 81f/255, 172f/255);
                        }
                        else
                        {
                            skills[i].back.attrName.mystyle.normal.textColor = new Color(118.0f/255, 79.0f/255, 47.0f/255);
                        }
                         
						// Only inactive slots switch to the gray board; active slots keep the gold
						// or purple board set in SetItemIncreaseProps.
						skillBgs[i].mystyle.normal.background = TextureMgr.instance().LoadTexture("sill_board_gray", TexturePath.GEAR);
						skills[i].Active = false;
						
						connectors[i] = GearManager.Instance().SetImage(connectors[i], "skill_point_empty");
                        incProps[i].mystyle.normal.textColor = new Color(130.0f / 255.0f, 117.0f / 255.0f, 54.0f / 255.0f);
					}
				}
				else
				{
					skills[i].Active = false;
				}
			}
		}
		
		
		ChangeBaseAttr(arm);
	    // Loads the active textures of the slots before the first empty one, for DrawProgress to
	    // pulse when previewHL flags them.
	    for (int i = 0; i < maxLvIndex; i++)
		{
			string texName = skills[i].back.GetActiveTexName();
			flashSkillTexs[i] = TextureMgr.instance().LoadTexture(texName, TexturePath.GEAR);
		}
	}
	
	private void DrawProgress()
	{
		//calc pulsing alpha
		previewAlpha += previewAlphaSpeed * previewDir * Time.deltaTime;
		// The direction flips only after a bound is crossed, so the alpha can pass previewMaxAlpha
		// or previewMinAlpha by up to one frame's step.
		if (previewAlpha > previewMaxAlpha)
			previewDir = -1;
		else if (previewAlpha <= previewMinAlpha)
			previewDir = 1;
			
		// draw status
		for(int i = 0; i < skills.Length; ++i)
		{
			skillBgs[i].Draw();
			skills[i].Draw();
			
			
			//draw pulsing		
			if (previewHL[i] == true && flashSkillTexs[i] != null && matClone != null)
			{
				matClone.SetFloat("_MyFloat", previewAlpha);
				// The overlay is a fixed 72 by 88 rect at the slot's flashSkillPos entry, drawn
				// with the clone's current alpha.
				Graphics.DrawTexture(new Rect(flashSkillPos[i].x, flashSkillPos[i].y, 72, 88), flashSkillTexs[i], matClone);
			}
		}
		if (null != incProps)
		{
			for(int i = 0; i < incProps.Length; ++i)
			{
				incProps[i].Draw();
			}
		}
	}
	
	public override void OnPopOver()
	{
		star.OnPopOver();
        if (legendaryFrame) legendaryFrame.OnPopOver();
	}
	
	// Adding countable skills
	int activeSkillCount;
	public virtual int GetCurSkillCount()
	{
		return activeSkillCount;
	}
	
	/// <summary>
	/// Number of leading slots that hold real skills; it caps the star level shown and the value
	/// Experence can be clamped to.
	/// </summary>
	int maxSkillNumber = 4;
	
	public virtual void UpdateCurrentData()
	{
		// Reruns the whole refresh for the arm already held, passing null as the old arm.
		OnCurrentArmChanged(null, arm);
	}
	
	/// <summary>
	/// The order is needed: thresholds (which also assign skills to the buttons), then the
	/// real-skill count that reads them, then slot styling, then Experence, whose setter clamps
	/// against the thresholds and redraws the bar and labels.
	/// </summary>
	public virtual void OnCurrentArmChanged(Arm o, Arm n)
	{
		if (System.Object.ReferenceEquals(n, null)) return;

		CalculateLevelExperence(n);
		CalculateMaxSkillNumber(n);
		ProgressOnArmChanged(n.Experence);
		
		Experence = n.Experence;

        SetJewel(n.PlayerID);
	}

    /// <summary>
    /// A null socket list leaves the labels as they were; for each socket, locked is checked before
    /// empty, and only a socket that is neither gets jewel shape and colour values.
    /// </summary>
    void SetJewel(int armID)
    {
        jewelList = fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets(armID);
        if (jewelList == null)
            return;
        for (int i = 0; i < jewelList.length; ++i )
        {
            ((UIObject)lblGem[i]).SetVisible(true);
            bool bIsLocked = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketLocked((int)jewelList[i]);
            bool bIsEmpty = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketEmpty((int)jewelList[i]);
            if (bIsLocked)
            {
                lblGem[i].SetLocked("Gemlock");
            }
            else if (bIsEmpty)
            {
                lblGem[i].SetEmpty("gem_empty");
            }
            else
            {
                fortress.Models.Jewel.JewelData jewelData = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData((int)jewelList[i]);
                int shapeVal = 0, colorVal = 0;
                fortress.Views.Jewel.JewelCommonLogic.GetJewelIconValue((int)jewelList[i],out shapeVal,out colorVal);
                lblGem[i].InitColor(shapeVal, colorVal);
            }
        }
    }
    
	/// <summary>
	/// Enhance level 0 hides both enhance labels. The stats shown are the values at the arm's
	/// current StarLevel, and SetExperenceLabel shows the preview differences against them.
	/// </summary>
	private void ChangeBaseAttr(Arm _arm)
	{	
		if (System.Object.ReferenceEquals(_arm, null))
			return;

        if( enhanceLevel != null ){
			int iSkillLevel = _arm.SkillLevel;
			if( iSkillLevel == 0 ) {
				enhanceLevel.SetVisible( false );
				enhanceLvIcon.SetVisible( false );
			}else{
				enhanceLvIcon.SetVisible( true );
				enhanceLevel.SetVisible( true );
				enhanceLevel.txt = iSkillLevel.ToString();
			}
		}
		
		image.useTile = true;
		image.tile.spt = TextureMgr.instance().GearSpt();
		string name = GearManager.Instance().GetImageName(_arm);				
		image.tile.name = name;
		
		int initialAttack = GearManager.Instance().GetArmAttack(_arm.GDSID, _arm.StarLevel);
		int initialLife = GearManager.Instance().GetArmLife(_arm.GDSID, _arm.StarLevel);
		int initialTroop = GearManager.Instance().GetArmTroop(_arm.GDSID, _arm.StarLevel);
		
		attackText.txt = initialAttack.ToString();
		lifeText.txt = initialLife.ToString();
		trooplimitText.txt = initialTroop.ToString();

        int nRare = 0;
        if (!object.ReferenceEquals(_arm, null))
        {
            nRare = _arm.Rare;
        }
        rareColor = fortress.GearManagerCommon.GetRareColor(nRare);
		
		armname.txt = GearManager.Instance().GetArmName(_arm).ToString();
		armname.SetTextColor(rareColor);
		
		if (itemOwner != null)
		{
			Knight knight = GearManager.Instance().GearKnights.GetKnight(_arm.KnightID);
			if (!System.Object.ReferenceEquals(knight, null))
			{
				int nOrder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
				// The owner text joins the localised owner word with the knight's display name,
				// which also uses the order of the knight's city.
				itemOwner.txt = fortress.Data.getArString("Common.Owner") + ": " + GeneralHelper.getKnightShowName(knight.Name, nOrder, knight.Race);
			}
			else
			{
				itemOwner.txt = string.Empty;
			}
		}
	}
	
	//calculate then set labels
	private void SetItemIncreaseProps(Arm data)
	{
		if (null != data)
		{
			//label in Title
			bool IsMax = data.IsMaxLevel;
			
			int i = 0;
			bool percentage;
			foreach(KeyValuePair<int, ArmSkill> kvs in data.ArmSkills)
			{
				if (i >= incProps.Length)
					return;
				
				debuffFlags[i] = false;
				if(GearManager.Instance().GetSkillType(kvs.Value) > (int)ArmSkillType.SPE)
				{
					skillBgs[i].mystyle.normal.background = TextureMgr.instance().LoadTexture("sill_board_purple", TexturePath.GEAR);
				    debuffFlags[i] = true;
				}
				else
				{
					skillBgs[i].mystyle.normal.background = TextureMgr.instance().LoadTexture("sill_board_gold", TexturePath.GEAR);
				}
				
				int valueOfSkill = GearSkillGDS.instance().GetLevelData(kvs.Value.ID, data.SkillLevel);
				// indicate wheter the value of certain effect required to be calculated by percentage
				percentage = GearManager.Instance().IsPercent(kvs.Value.ID);
								
				// calculate the value of certain effect required to be calculated by percentage
				string propText = string.Empty;
				if(percentage)
					propText = ( valueOfSkill / 10000.0f ).ToString("P2", System.Globalization.CultureInfo.InvariantCulture);
				else
					propText = valueOfSkill.ToString();
				incProps[i].txt = propText;
				
				// hide labels that are actually not in use
				if (kvs.Value.ID == Constant.Gear.NullSkillID)
					incProps[i].txt = string.Empty;
				
			    i++;
			}
		}
	}
	
	/// <summary>
	/// An arm with n skills gets n+1 thresholds, where entry k is GetArmExperence for index k; for
	/// example 4 skills give 5 entries, and entry 4 is the top threshold. The skills array needs at
	/// least n buttons.
	/// </summary>
	private void CalculateLevelExperence(Arm arm)
	{
		if (System.Object.ReferenceEquals(arm, null)) return;
				
		if (System.Object.ReferenceEquals(arm.Skills, null)) return;
		
		LevelExperence = new int[arm.Skills.Count + 1];
		int i = 0;
		for (; i < arm.Skills.Count; ++i)
		{
			skills[i].Skill = arm.Skills[i];
			LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);	
		}
		
		LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);
	}
	
	/// <summary>
	/// The star level is capped at maxSkillNumber, and at that cap both texts show the
	/// max-attribute string. Otherwise the text shows current experience plus a coloured preview
	/// amount, and the experience still needed to reach threshold starLevel+1.
	/// </summary>
	private void SetExperenceLabel()
	{
		if (System.Object.ReferenceEquals(arm, null)) return;
		
		int starLevel = Mathf.Min(arm.StarLevel, maxSkillNumber);
        star.Init(GearManager.Instance().GetSkillCount(arm));
        star.Level = starLevel;
        // The frame is created once, from the first arm that reaches here, and is then reused.
        if (!legendaryFrame) legendaryFrame = LegendaryLevel.CreateInstance(arm.GDSID, image.rect);

		if(starLevel >= maxSkillNumber)
		{
		    lvUpDesc.txt = Data.getArString("Gear.EquipmentMaxAttribute");
		    experenceLabel.txt = Data.getArString("Gear.EquipmentMaxAttribute");
		    needExp.txt = string.Empty;
		}
		else
		{
			int iPreview = GetPreviewExp();
			experenceLabel.txt = Experence.ToString();
			if (iPreview > 0)
			{
			    string format1 = "<color={0}> +{1}</color>";
			    string color1 = Constant.ColorValue.ToHTMLHexString(255, 255, 16);
			    experenceLabel.txt += string.Format(format1, color1, iPreview.ToString());
			}
			
		    string format2 = "<color={0}> :{1}</color>";
		    string color2 = Constant.ColorValue.ToHTMLHexString(236, 224, 56);
		    needExp.txt = Data.getArString("Gear.NeedExp") + string.Format(format2, color2, (LevelExperence[starLevel + 1] - Experence).ToString());
		    
			lvUpDesc.txt = Data.getArString("Gear.LevelUpDesc");
			
			// Example: thresholds {0,100,300,600,1000}, maxSkillNumber 4, starLevel 1, experience
			// 150, preview 200: preExp is 350, which falls in [300,600), so previewLevel is 2,
			// previewHL[1] is set, and the + labels show the stat gains from StarLevel to level 2.
			int preExp = iPreview + Experence;
			int previewLevel = 1;
			int i;
			for (i = 0; i < maxSkillNumber; ++i)
        	{
        	    if (preExp >= LevelExperence[i] && preExp < LevelExperence[i + 1])
        	    {
        	        previewLevel = i;
        	        break;
        	    }
        	}
        	// The loop matches no band once preExp reaches the top threshold, so this case is set
        	// here.
        	if (preExp >= LevelExperence[maxSkillNumber])
        		previewLevel = maxSkillNumber;

			previewHL = new bool[4];
        	if (previewLevel > starLevel)
        	{        		
        	    for (int j = starLevel + 1; j <= previewLevel; j++)
        	    {
                    // Keeps j in 1..4, so previewHL, which holds four flags, is indexed at 0..3.
                    if (j > 0 && j <= 4)
                    {
                        previewHL[j - 1] = true;
                    }
        	    }
				
				addAttack.txt = "+" + (GearManager.Instance().GetArmAttack(arm.GDSID, previewLevel) - GearManager.Instance().GetArmAttack(arm.GDSID, arm.StarLevel)).ToString();
    			addLife.txt = "+" + (GearManager.Instance().GetArmLife(arm.GDSID, previewLevel) - GearManager.Instance().GetArmLife(arm.GDSID, arm.StarLevel)).ToString();
    			addTroop.txt = "+" + (GearManager.Instance().GetArmTroop(arm.GDSID, previewLevel) - GearManager.Instance().GetArmTroop(arm.GDSID, arm.StarLevel)).ToString();
            }
			else
			{
				addAttack.txt = string.Empty;
				addLife.txt = string.Empty;
				addTroop.txt = string.Empty;
			}
		}
	}

	#region IArmPanel implementation
	/// <summary>
	/// The stored value goes through the clamping setter, while the slot styling gets e exactly as
	/// passed.
	/// </summary>
	public virtual void OnExperenceChanged(int e)
	{
		Experence = e;
		ProgressOnArmChanged(e);
	}

	/// <summary>
	/// GetLevel yields -1 with no thresholds or experience below the first one, which gives 0. At
	/// or past the last threshold the result is the last levels entry.
	/// </summary>
	private float CalculateFirstPercent(int experence)
	{
		int currentLevel = GetLevel(experence);
		float returnValue;
		if(currentLevel == -1)
			returnValue = 0;
		else if(currentLevel == LevelExperence.Length-1)
			returnValue = levels[levels.Length-1];
		else if(LevelExperence.Length<=currentLevel+1)
			returnValue = 0;
		else
		{
			// Linear interpolation inside the current level's span of the levels bar fractions.
			// With thresholds {0,100,300}, levels {0,0.25,0.5} and 200 experience: level 1, levelProgress =
			// 100/200 = 0.5, levelSpan = 0.25, so the result is 0.375.
			double levelProgress = (double)(experence-LevelExperence[currentLevel])/(LevelExperence[currentLevel+1]-LevelExperence[currentLevel]);
			double levelSpan = levels[(currentLevel+1)]-levels[currentLevel];
			returnValue = (float)(levelProgress*levelSpan + levels[currentLevel]);
		}
		return returnValue;
	}
	
	/// <summary>
	/// Maps the stored Experence plus the argument, which is the preview amount, through the same
	/// interpolation. Example: thresholds {0,100,300}, Experence 200 and preview 100 give 300, the
	/// last level, so the result is the last levels entry.
	/// </summary>
	private float CalculateSecondPercent(int experence)
	{
		int realExperence = experence + Experence;
		int currentLevel = GetLevel(realExperence);
		float returnValue;
		if(currentLevel == -1)
			returnValue = 0;
		else if(currentLevel == LevelExperence.Length-1)
			returnValue = levels[levels.Length-1];
		else if(LevelExperence.Length<=currentLevel+1)
			returnValue = 0;
		else
		{
			double levelProgress = (double)(realExperence-LevelExperence[currentLevel])/(LevelExperence[currentLevel+1]-LevelExperence[currentLevel]);
			double levelSpan = levels[(currentLevel+1)]-levels[currentLevel];
			returnValue = (float)(levelProgress*levelSpan + levels[currentLevel]);
		}
		return returnValue;
	}
	
	/// <summary>
	/// Returns the index of the highest threshold not above the experience. Example: with
	/// {0,100,300}, 50 gives 0, 100 and 299 give 1, 300 or more gives 2, and -5 gives -1.
	/// </summary>
	private int GetLevel(int experence)
	{
		int level;
		if(LevelExperence == null)
			level = -1;
		else
		{
			for(int i = 0;i<LevelExperence.Length;i++)
			{
				if(experence < LevelExperence[i])
				{
					level = i - 1;
					return level;
				}
			}
			level = LevelExperence.Length-1;
		}
		return level;
	}
	
	public virtual Arm TheArm
	{
		get
		{
			return arm;
		}
		set
		{
			// A null value is ignored and the previous arm stays in place.
			if (System.Object.ReferenceEquals(value, null)) return;
						
			// The arm field is assigned before OnCurrentArmChanged so it reads the new arm.
			// UpdateExpPercent runs after the assignment so the labels read the new arm.
			Arm oldArm = arm;
			this.arm = value;
			OnCurrentArmChanged(oldArm, value);
			UpdateExpPercent();
			selectionGroup.TheArm = value;
		}
	}
	
	private int experence;
	private int maxExperence;
	public virtual int Experence
	{
		get
		{
			return this.experence;
		}
		// Reads LevelExperence.Length, so the thresholds must be computed before the first set.
		// Example: thresholds {0,100,300,600,1000} and maxSkillNumber 2 clamp 450 to 300.
		private set
		{
			this.experence = value;
			if (maxSkillNumber < LevelExperence.Length &&
			    this.experence > LevelExperence[maxSkillNumber])
				this.experence = LevelExperence[maxSkillNumber];
			UpdateExpPercent();
		}
	}
	#endregion
	
	#region IArmPanel implementation
	
	public virtual void UpdateSelectItems (Arm _item)
	{
		selectionGroup.UpdateSelectItems(_item);
	}
	
	private void UpdateRing()
	{
	}
	private int GetPreviewExp()
	{
		return selectionGroup.GetPreviewExp();
	}
	
	#endregion

	#region IArmPanel implementation
	
	public virtual void DeleteEateanItems ()
	{		
	}
	
	/// <summary>
	/// Among unlocked weapons that are not equipped and not the current arm, rarity is capped at 10
	/// and compared with RareNotice; only selected arms at or above it are unselected. The list
	/// items of those rarities then refresh their look, and selectionGroup drops its rare picks.
	/// </summary>
	public virtual void DeSelectRares ()
	{
		UnityScript.Lang.Array weaponItems = parentPage.weaponsView.Items;
		int nRate = 0;
		
		// 重置兵器
		{
			Arm arm = null;
			List<Arm> weaponList = null;
			weaponList = GearManager.Instance().GearWeaponry.GetUnlockedNotArmedNotCurrentArms((int)ArmType.Weapon,GearData.Instance().CurrentArm);
			if (!object.ReferenceEquals(weaponList, null) && weaponList.Count > 0)
			{
				for (int n = 0; n < weaponList.Count; ++n) 
				{
					arm = weaponList[n] as Arm;
					if (object.ReferenceEquals(arm, null))
					{
						continue;
					}
					
					nRate = Mathf.Min(arm.Rare, 10);
					if (nRate >= GearManager.RareNotice && arm.SelectState == (int)SelectState.S_SELECTED) arm.SelectState = (int)SelectState.S_UNSELECTED;
				}
			}
				
			if (weaponItems != null && weaponItems.length > 0)
			{
				GearScrollViewItem item = null;
				for (int i=0; i<weaponItems.length; i++) 
				{
					item = weaponItems[i] as GearScrollViewItem;
					arm = item.GetData();

					if (object.ReferenceEquals(arm, null))
					{
						continue;
					}
					
					nRate = Mathf.Min(arm.Rare, 10);
					if (nRate >= GearManager.RareNotice) item.UpdateSelectState();
				}
			}
		}
		
		
		selectionGroup.DeSelectRares();
	}
	
	/// <summary>
	/// The same reset as DeSelectRares, but with no rarity filter: every listed weapon is
	/// unselected and every item refreshed.
	/// </summary>
	public virtual void DeSelectAll ()
	{
		UnityScript.Lang.Array weaponItems = parentPage.weaponsView.Items;
		
		// 重置兵器
		{
			List<Arm> weaponList = null;
			weaponList = GearManager.Instance().GearWeaponry.GetUnlockedNotArmedNotCurrentArms((int)ArmType.Weapon,GearData.Instance().CurrentArm);
			if (!object.ReferenceEquals(weaponList, null) && weaponList.Count > 0)
			{
				Arm arm = null;
				for (int n = 0; n < weaponList.Count; ++n) 
				{
					arm = weaponList[n] as Arm;
					if (!object.ReferenceEquals(arm, null))
						arm.SelectState = (int)SelectState.S_UNSELECTED;
				}
			}
			
			if (weaponItems != null && weaponItems.length > 0)
			{
				GearScrollViewItem item = null;
				for (int i=0; i<weaponItems.length; i++) 
				{
					item = weaponItems[i] as GearScrollViewItem;
					if (item != null) item.UpdateSelectState();
				}
			}
		}
		
		selectionGroup.DeSelectAll();
		
	}
	
	#endregion

	public virtual void ResetPreviewNum()
	{
		addAttack.txt = string.Empty;
		addLife.txt = string.Empty;
		addTroop.txt = string.Empty;
	}
	
	public virtual void UpdateExpPercent()
	{
		m_twoPercentPainter.Percent = CalculateFirstPercent(Experence);
		// PrePercent is a width added after Percent. Example: Percent 0.375, preview fraction 0.6
		// and levels[maxLvIndex] 0.5 give PrePercent 0.125.
		m_twoPercentPainter.PrePercent = Mathf.Min(CalculateSecondPercent(GetPreviewExp()), levels[maxLvIndex]) - m_twoPercentPainter.Percent;
		SetExperenceLabel();
	}
	
	/// <summary>
	/// The setter clamps experience to LevelExperence[maxSkillNumber], so this turns false once
	/// that value is reached.
	/// </summary>
	public virtual bool CanEat ()
	{
		return
			experence < LevelExperence[maxSkillNumber];
	}

	/// <summary>
	/// Threshold i maps to slot i-1, and a slot is listed when its threshold lies in (from, to] and
	/// its skill is not the null skill. Example: thresholds {0,100,300,600,1000}, from 150 and to
	/// 700 give slots 1 and 2.
	/// </summary>
	public virtual List<int> GetLevelUpIndex (int from, int to)
	{
		List<int> nUpSkillCnt = new List<int>();
		if (System.Object.ReferenceEquals(LevelExperence, null))
			return nUpSkillCnt;
		
		if (System.Object.ReferenceEquals(arm, null))
			return nUpSkillCnt;
		
		if (System.Object.ReferenceEquals(arm.Skills, null))
			return nUpSkillCnt;
		
		for (int i = 1; i < LevelExperence.Length; i++)
		{
			if(LevelExperence[i] > from && LevelExperence[i] <= to && i > 0 && arm.Skills[i-1].ID != Constant.Gear.NullSkillID)
			{	
				nUpSkillCnt.Add(i - 1);
			}
		}
		
		return nUpSkillCnt;
	}
	
	/// <summary>
	/// The hash passes the selected item data and DoUpgrade as OkFunc, so with rare gear selected
	/// the confirm page runs the upgrade; otherwise it runs at once.
	/// </summary>
	public virtual void CheckUpgrade()
	{
		Boo.Lang.Hash hash = new Boo.Lang.Hash();
		hash.Add("DataArray", selectionGroup.GetItemDataArray());
		hash.Add("OkFunc", new OnClick(DoUpgrade));

		HashObject confirmParams = new HashObject(hash);
		if (selectionGroup.CheckHasRareGear())
			MenuMgr.instance.PushMenu("ArmSelectionConfirmPage", confirmParams, "trans_pop");
		else
			DoUpgrade();
	}
	
	public virtual void DoUpgrade()
	{
		// Clears the preview highlights before the unlock request goes out with the arm's PlayerID
		// and the selected upgrade IDs.
		previewHL = new bool[4];

		GearNet.Instance().knightGearUnlockSkill(arm.PlayerID, selectionGroup.GetUpgradeIDsString());
	}
}
