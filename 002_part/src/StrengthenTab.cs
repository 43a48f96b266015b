/*
 * Runs the equipment enhancement tab. It shows the current Arm's stats, gem sockets and skills,
 * the material the next level needs, a scroll list of hammer or rune items, and a success-rate bar
 * mirrored by two sliding stove plates. Selecting, double-clicking or dragging an item onto the
 * stove, or pressing Enhance, builds a strengthen request from the current Arm and the chosen
 * item. The reply moves protocolState from sent to ok or fail, and OnResponseServer then applies
 * gem, item and level changes and shows the result page. Init must run before Draw or Update. Most
 * refreshes pass through the Data setter, which expects an Arm.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using fortress;

using Array = UnityScript.Lang.Array;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;



/// <summary>
/// One Draw/Update-driven GUI object. It implements ITouchable and GestureReceiver so
/// GestureManager can hit-test it and send it long-press, move, release and double-click gestures,
/// which it passes on to the StrengthenItem under the finger.
/// </summary>
[Serializable]
public class StrengthenTab : TabContentUIObject, ITouchable, GestureReceiver
{
	[Serializable]
	public enum ShowState
	{
		normal = 0,
		postSuccess = 1,
		postFail = 2
	}
	/// <summary>
	/// Screen rectangle where the custom camera's render texture is blitted with mat on each
	/// Repaint event.
	/// </summary>
	public Rect renderTexRect;
	public StrengthenItem	prefabStrengthenItem;
	public Label toastText;
	public EnhanceReultPage resultPage;
	public Label hammerAnimLabel;
	public Label selectItemAnimLabel;
	
	public Label topBG;
	public ItemSkillProperty[] currProps;
	public Label maxLevelPrompt;
	public Label[] incProps;
	public Label splitLineLabel;
	public Label strengthenItemIcon;
	public Label strengthenItemFireBG;
	public Label stoveBGLabel;
	public Label stoveLeftPlate;
	public Label stoveRightPlate;
	public Label stoveExterior;
	public Label stoveFireAnim0;
	public Label stoveFireAnim1;
	public Label stoveFireAnim2;
	public Label stoveLeftRangeMask;
	public Label stoveRightRangeMask;
	/// <summary>
	/// Holds a value from 0 to 1. It is set to the table's base rate plus the selected item's bonus
	/// and is capped at 1 in SetStrengthenSuccessRate.
	/// </summary>
	public ProgressBar successRateBar;
	/// <summary>
	/// DrawOthers moves this marker each frame so that it sits centred on the right edge of the
	/// bar's thumb.
	/// </summary>
	public Label successRateSlider;
	public Label successRateLow;
	public Label successRateHigh;
	/// <summary>
	/// Alpha used to draw successRateSlider. Update moves it back and forth between minSliderRate
	/// and 1 at SliderFlashSpeed per second.
	/// </summary>
	private float curSliderRate = 0f;
	/// <summary>
	/// Starts at 0. Because Init sets curSliderRate to minSliderRate, the first Update sees the
	/// value at its lower bound and sets the direction to +1.
	/// </summary>
	private int SliderDir;
	public float minSliderRate = 0f;
	public float SliderFlashSpeed;
	public ScrollView strengthenItemsView;
	/// <summary>
	/// Makes InitStrengthenItems build the list only once after each Init. Later refreshes update
	/// the existing rows through UpdateMyStrengthenItems.
	/// </summary>
	private bool viewInited = false;
	public StrengthenSuccFail succFailDialog;

	/// <summary>
	/// The Arm currently shown. Only the Data setter assigns it, and null values are ignored there.
	/// Many methods read data.GDSID or data.SkillLevel directly and expect it to be set first.
	/// </summary>
	private	Arm data = null;
	
	/// <summary>
	/// Screen-space drop zone for a dragged hammer. DrawOthers recomputes it every frame, and
	/// OnLongPressReleased tests the pointer against it.
	/// </summary>
	private Rect canDropedAbsRect;
	/// <summary>
	/// Screen-space rectangle of the stove's item icon. Dragged items and the material mirror fly
	/// to it on a completed drop.
	/// </summary>
	private Rect dragDropedTargetAbsRect;
	/// <summary>
	/// Screen-space rectangle of the needed-material icon. The material mirror starts its flight
	/// from here.
	/// </summary>
	private Rect needItemAbsRect;
	
	/// <summary>
	/// Largest distance each stove plate slides, in GUI units, at a rate of 1. At a rate of 0.5 the
	/// left plate moves from 54.4 to 19.4 and the right plate from 23.1 to 58.1.
	/// </summary>
	private readonly float stovePlateMoveMax = 70;
	
	private float stoveLeftPlateStartX;
	private float stoveRightPlateStartX;
	
	/// <summary>
	/// Shortest time the hammer animation plays before a received reply is processed, so a fast
	/// reply still shows the animation.
	/// </summary>
	private readonly float hammerMiniTime = 1.5f;
	/// <summary>
	/// Time after which the hammer animation gives up when no reply has arrived. protocolState then
	/// returns to none.
	/// </summary>
	private readonly float hammerMaxiTime = 5.5f;
	private float hammerTimer = 0;
	private bool isHammerAniming = false;
	
	/// <summary>
	/// Request lifecycle: none, then sent in UnityNetReqStrengthen, then ok or fail in the
	/// callbacks. It goes back to none in OnResponseServer on failure, or at the end of ShowNumAnim
	/// or in the failed-level branch on success.
	/// </summary>
	private const int protocolStateNone = 0;
	private readonly int protocolStateSended = 1;
	private readonly int protocolStateResponseOk = 2;
	private readonly int protocolStateResponseFail = 3;
	private int protocolState = protocolStateNone;
	/// <summary>
	/// Reply of the last request. On error it is a synthesized hash with ok false. OnResponseServer
	/// clears it after reading it.
	/// </summary>
	private HashObject protocolResult = null;
	/// <summary>
	/// Hammer id of the request in flight. It is -1 when no request is pending.
	/// </summary>
	private int currHammerItemId = -1;
	
	/// <summary>
	/// Not null only while the hammer animation runs. Draw draws it, and StopHammerAnim clears it.
	/// </summary>
	private HammerProceduralAnim hammerAnim = null;
	
	/// <summary>
	/// Not null while a drag is in progress or its fly-back/fly-in animation is running. OnGesture
	/// and OnDragDroppedBegin use it to allow only one drag at a time.
	/// </summary>
	private DragDropedObject dragDropedHammer = null;
	/// <summary>
	/// Copy of the needed-material icon that flies to the stove when a drop completes. It is
	/// destroyed when the flight ends or in ReleaseInstantiateItems.
	/// </summary>
	private Label needItemMirror = null;
	
	private ICallable receiverActivated = null;
	
	private GearScrollViewItem centerArm = null;
	/// <summary>
	/// The list entry currently highlighted. selectUIItem is the separate slot that shows a copy of
	/// the chosen item and supplies the ids for OnClickEnhance.
	/// </summary>
	private StrengthenItem selectStrengthenDataItem = null;

	public StrengthenItem selectUIItem;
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
	public Label nameBg;
	public Label quest_Tiao;
	public Label effectTxt;
	
	public Label enhanceLevel;
	public Label enhanceLvIcon;

    // 装备拥有者
    public Label itemOwner;

	public Button btnSelect;
	public Button btnUpgrade;

	public ArmSkillButton[] skills;
	public StarLevel star;

    public LegendaryLevel legendaryFrame;

	public Label[] blocks;
	
	public ArmSelectionGroup selectionGroup;

    private GearArmLevelUpgrade parentPage;

	public Texture	rareTex = null;
	public Material	texMat = null;
	public Label texLabel;
	Color rareColor;

	/// <summary>
	/// Upper limit for the star level shown in ChangeBaseAttr.
	/// </summary>
	private int maxSkillNumber = Constant.Gear.ArmSkillNumber;
	
	/// <summary>
	/// Experience threshold for each skill slot plus one extra entry. CalculateLevelExperence fills
	/// it. Skill i counts as active when experience reaches entry i + 1.
	/// </summary>
	public int[] LevelExperence;
	
	public Label    materialFlash = null;
	public float    materialFlashTimes;
	
	public Label    levelFlashTop;
	public Label    levelFlashMiddle;
	public float	lvToLeftTime;
	public float	lvToRightTime;
	public float	numUpTime;

	public ComposedUIObj	Com_Level_Info;
	public Label    leftEdge;
	public Label    rightEdge;
	public Label	leftBottomEdge;
	public Label    rightBottomEdge;
	public Label    leftKBg;
	public Label    rightKBg;
	public Label    leftKuang;
	public Label    rightKuang;
	public Label    arrow;
	public Label    curEnhanceLevel;
	public Label    curEnhanceLvIcon;
	public Label    nextLevel;
	public Label    nextLvIcon;
	public Label    nextLvTxt;
	public Button    needItemEventBtn;
	public Label    needItemIcon;
	public Label    needItemCount;
	public Label    needItemTitle;
	public Label	needItemIconBG;
	public Label    nextLevelDesc;
	public Button    btnEnhance;
	public Label	benEHFlash;
	public Label	runeFlash;
	
	/// <summary>
	/// Alpha shared by the benEHFlash and runeFlash pulses. It oscillates between minFlashRate and
	/// 1 at enhanceFlashSpeed per second, the same way as curSliderRate.
	/// </summary>
	private float curFlashRate					= 0f;
	private int	flashDir;
	public float minFlashRate					= 0f;
	public float enhanceFlashSpeed;

	// Process package
	public ComposedUIObj	Com_Progress_Info;
	public Label			leftProgressDecrate;
	public Label			rightProgressDecrate;
	public Label			progressFrame;
	public Label			progressBg;
	public Label			probabilityTxt;
	public Label			lowTxt;
	public Label			highTxt;
	public Label			progressBarBg;
	public Label			rateLineBackTex;
	public Label			rateLineForeTex;
	public Label			progressTip;
	
	public Label    leftIconBg;
	public Label    rightIconBg;
	public Label		bottomTiao;
	public Label		bottomBg;
	
	public Button		testParticleBtn;
	
	private Array		particleList;

	public GameObject	hammerParticle;
	
	public float		succenParLastTime;
	public Vector3[]	hammerParticlePos;
	public GameObject	ringParticle;
	public GameObject	ringMatParticle;
	public GameObject	ringParticleIns;
	public GameObject	particalPrefab;
	public GameObject trailMaterialStart;//just for webplayer
	public GameObject	trailParticalPrefab;
	private GameObject	particalIns;
	private GameObject	particalInsMat;

	//models
	public Camera customCamera;
	public RenderTexture renderTex;
	//override shader material
	public Material mat;
	private Material matIns;

	public float	showNumDelay;
	public float	normalLvTxtPosX;
	public float	maxLvTxtPosX;

	#region regoion jewel
	/// <summary>
	/// Per skill slot, true when SetItemIncreaseProps classifies the skill as a debuff.
	/// ProgressOnArmChanged then uses purple text colours for it instead of gold or brown.
	/// </summary>
	private bool[]					debuffFlags = new bool[4];
	private const int				MAX_JEWEL_NUM = 4;
	public	Label					lblGemBack;
	public	LabelWithColor[]		lblGem;
	private Array					jewelList;	
	#endregion

	/// <summary>
	/// Tween target. Update copies vectorX to nextLvIcon's x, and vectorY and labelAlpha1 to every
	/// incProps label, so HOTween animates those labels through this object.
	/// </summary>
	public ParamExtendsMono			AnimParam = null;

	public Button skillButton;
	public FlashLabel tipHelp;
	public FlashLabel tipHelp2;

	#region method

	/// <summary>
	/// Sets up every widget and resets all state. InitVariables must run before the plate positions
	/// are applied, because it assigns the plate start X values. Before the first Draw, the tab
	/// registers with GearData and GestureManager, finds the render camera and clears the flash
	/// alphas.
	/// </summary>
	public override void Init()
	{
		base.Init();
		GearData.Instance().AddArmListener( this );

		InitLabel();
		InitBlocks();
		
		RegisterGUIEvents();
		RegisterGesture();
		
		InitAbsoluteRect();
		InitItemsScrollView();
		
		InitStoveFireEffect();

		succFailDialog.Init();
		
		// Localize some words...
		
		LocalizeWords();
		
		InitVariables();
		
		toastText.SetVisible(false);
		
		resultPage.SetVisible(false);
		
		hammerAnimLabel.SetVisible(false);
		selectItemAnimLabel.SetVisible(false);
		
		successRateBar.Init(null, 0f, 1f);
		successRateBar.SetCurValue(0f);
		InitSkill();
		
		InitSkillButton();
		
		InitHelp();
		
		// Set stove left and right plate to its init pos.
		
		stoveLeftPlate.rect.x = stoveLeftPlateStartX;
		stoveRightPlate.rect.x = stoveRightPlateStartX;

        //max skill number
		this.maxSkillNumber = Constant.Gear.ArmSkillNumber;
		
		// Finds the scene camera by object name. Its target texture is the image that Draw blits
		// into renderTexRect.
		customCamera = (GameObject.Find("TestCamera") as GameObject ).GetComponent("Camera") as Camera;
		if (customCamera != null)
			renderTex = customCamera.targetTexture;
		// The material copy is made only once, so calling Init again keeps the existing instance.
		if (matIns == null)
			matIns = new Material(mat);
		testParticleBtn.OnClick = new Action(testPartical);

		resultPage.Init(this);

		if( itemOwner != null )
			itemOwner.txt = String.Empty;

		particleList = new Array();
		
		materialFlash.SetVisible(false);
		levelFlashTop.SetVisible(false);
		levelFlashMiddle.SetVisible(false);
		
		// Lets the next Data assignment rebuild the scroll list, and starts both pulses at their
		// lower bound so their direction is set on the first Update.
		viewInited = false;
		curFlashRate = minFlashRate;
		curSliderRate = minSliderRate;
		
		// Puts the selection slot into its selection-area look. It stays empty until an item is
		// chosen.
		selectUIItem.SetState( StrengthenItem.ShowState.selectArea );
		InitJewel();
	}

	/// <summary>
	/// Resets the jewel list and makes all four gem labels visible in their initial state, before
	/// any Arm's sockets are known.
	/// </summary>
	private void InitJewel()
	{
		jewelList = new Array();
		for ( int i = 0; i < MAX_JEWEL_NUM; i++)
		{
			lblGem[i].Init(0);
			lblGem[i].visible = true;
		}
	}

	/// <summary>
	/// Fetches the socket list for the given arm id. A missing list leaves the labels unchanged.
	/// Each socket entry is read as an int, and non-int entries become 0. A socket shows a lock, an
	/// empty icon, or an icon coloured by the jewel's colour type and quality. Labels past the
	/// list's length keep their previous state.
	/// </summary>
	private void SetJewel( int armID )
	{
		jewelList = (Array)fortress.Models.Jewel.JewelSocketsManager.Instance().GetJewelSockets( armID );

		if ( jewelList == null )
			return;

		for ( int i = 0; i < jewelList.length; i++)
		{
			lblGem[i].SetVisible( true );
			bool locked = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketLocked( jewelList[i] as int? ?? default( int ) );
			bool isEmpty = fortress.Views.Jewel.JewelCommonLogic.IsJewelSocketEmpty( jewelList[i] as int? ?? default( int ) );

			if( locked )
			{
				lblGem[i].SetLocked("Gemlock");
			}
			else if( isEmpty )
			{
				lblGem[i].SetEmpty("gem_empty");
			}
			else
			{
				fortress.Models.Jewel.JewelData isOn = fortress.Models.Jewel.GDS.JewelGDS.Instance().GetJewelData( jewelList[i] as int? ?? default( int ) );
				int colorType = default( int );
				int quality = default( int );

				fortress.Views.Jewel.JewelCommonLogic.GetJewelIconValue( jewelList[i] as int? ?? default( int ), out colorType, out quality );
				lblGem[i].InitColor(colorType, quality);
			}
		}
	}
	/// <summary>
	/// Initializes each block label and replaces it with the label GearManager returns. The image
	/// name is the index appended to a fixed prefix, so block 0 uses "Forging_disc_stuck0".
	/// </summary>
	private void InitBlocks()
	{
		if (blocks == null)		return;
		for(int i = 0; i < blocks.Length; i ++)
		{
			blocks[i].Init();
			blocks[i] = GearManager.Instance().SetImage(blocks[i], "Forging_disc_stuck" + i);
		}
	}
	
	private void DrawBlocks()
	{
		if (blocks == null)		return;
		for (int i = 0; i < blocks.Length; i++ )
			blocks[i].Draw();
	}
	
	/// <summary>
	/// Loads the stove textures without tiling, fills localized captions, hides the two flash
	/// overlays and sets the rest values of AnimParam. The tweens in PlayPostEffects and
	/// ShowNumAnim return to these values: x 538, y 186.7, alpha 1.
	/// </summary>
	private void InitLabel()
	{
		needItemIconBG.useTile = false;

		stoveBGLabel.mystyle.normal.background = TextureMgr.instance().LoadTexture( "Stove", TexturePath.GEAR);
		stoveBGLabel.useTile = false;
		stoveExterior.mystyle.normal.background = TextureMgr.instance().LoadTexture( "Stove_exterior", TexturePath.GEAR);
		stoveExterior.useTile = false;
		
		strengthenItemFireBG.mystyle.normal.background = TextureMgr.instance().LoadTexture( "Stove_light", TexturePath.GEAR );
		strengthenItemFireBG.useTile = false;
		
		successRateSlider.useTile = false;
		
		stoveRightPlate.setBackground("Stove_Door", TexturePath.GEAR);
		stoveLeftPlate.setBackground("Stove_Door", TexturePath.GEAR);
		
		selectItemAnimLabel.setBackground( "city_background2", TextureType.BACKGROUND );
		
		effectTxt.txt = fortress.Data.getArString( "Gear.EnhanceEffect" );
		probabilityTxt.txt = fortress.Data.getArString( "Gear.Probability" );
		progressTip.txt = fortress.Data.getArString( "Gear.RateDesc" );
		btnEnhance.txt = fortress.Data.getArString( "Gear.Enhance" );
		nextLevelDesc.txt = fortress.Data.getArString( "Gear.NextLvDesc" );
		lowTxt.txt = fortress.Data.getArString( "Common.Low" );
		highTxt.txt = fortress.Data.getArString( "Common.High" );
		needItemEventBtn.txt = fortress.Data.getArString( "Common.Buy" );
		
		benEHFlash.SetVisible(false);
		runeFlash.SetVisible(false);
		
        AnimParam.vectorX = 538f;
		AnimParam.vectorY = 186.7f;
		AnimParam.labelAlpha1 = 1.0f;
	}
	
	private void InitItemsScrollView()
	{
		strengthenItemsView.Init();
		strengthenItemsView.SetVisible(true);
		strengthenItemsView.AutoLayout();
	}
	
	/// <summary>
	/// Starts three looping 7-frame fire animations at 0.15 s per frame, which is about 1.05 s per
	/// cycle. The two range masks start hidden.
	/// </summary>
	private void InitStoveFireEffect()
	{
		stoveLeftRangeMask.SetVisible(false);
		stoveRightRangeMask.SetVisible(false);
		
		stoveFireAnim0.tile.spt = TextureMgr.instance().BackgroundSpt();
		stoveFireAnim0.useTile = true;
		var anim = TextureAnimation.StartAnim(stoveFireAnim0, true,
		                                      "Fire", TexturePath.GEAR, 7, null);
		anim.timePerFrame = 0.15f;
	
		stoveFireAnim1.tile.spt = TextureMgr.instance().BackgroundSpt();
		stoveFireAnim1.useTile = true;
		anim = TextureAnimation.StartAnim(stoveFireAnim1, true,
		                                  "Fire", TexturePath.GEAR, 7, null);
		anim.timePerFrame = 0.15f;
		
		stoveFireAnim2.tile.spt = TextureMgr.instance().BackgroundSpt();
		stoveFireAnim2.useTile = true;
		anim = TextureAnimation.StartAnim(stoveFireAnim2, true,
		                                  "Fire", TexturePath.GEAR, 7, null);
		anim.timePerFrame = 0.15f;
	}
	
	/// <summary>
	/// Clears the Arm, the request and the drag state, sets 1x1 placeholder rectangles until the
	/// first draw computes real ones, and fills selectUIItem with four -1 values. Four -1 values is
	/// the empty-selection row that NullSelect also uses.
	/// </summary>
	private void InitVariables()
	{
		data = null;
		canDropedAbsRect = new Rect( 0, 0, 1, 1 );
		dragDropedTargetAbsRect = new Rect( 0, 0, 1, 1 );
		needItemAbsRect = new Rect( 0, 0, 1, 1 );
		stoveLeftPlateStartX = 54.4f;
		stoveRightPlateStartX = 23.1f;
		hammerTimer = 0;
		isHammerAniming = false;
		protocolState = protocolStateNone;
		protocolResult = null;
		currHammerItemId = -1;
		dragDropedHammer = null;
		needItemMirror = null;
		hammerAnim = null;
		selectStrengthenDataItem = null;
		btnEnhance.OnClick = new Action(OnClickEnhance);

		Array rowData = new Array();
		rowData[0] = -1;
		rowData[1] = -1;
		rowData[2] = -1;
		rowData[3] = -1;
		selectUIItem.SetRowData(rowData);
	}
	
	private void InitSkill()
	{
		foreach (var ui in skills)
		{
			ui.Init();
            ui.UseNewUI = true;
            ui.IsShowSkill = true;
		}
	}
	
	/// <summary>
	/// Assigns each of the arm's skills to the matching skills slot and stores one threshold per
	/// skill plus one more. With 3 skills the array gets 4 entries, indices 0 to 3. The skills
	/// array must be at least as long as arm.Skills, and a null arm or skill list leaves
	/// LevelExperence unchanged.
	/// </summary>
	private void CalculateLevelExperence(Arm arm)
	{
		if(arm == null)
			return;
		
		if(arm.Skills == null)
			return;
		
		LevelExperence = new int[arm.Skills.Count +1];
		int i = 0;
		for(; i < arm.Skills.Count; i ++)
		{
			skills[i].Skill = arm.Skills[i];
			LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);
		}
		LevelExperence[i] = GearManager.Instance().GetArmExperence(arm.GDSID, i);
	}
	
	/// <summary>
	/// Colours and activates each skill slot from the given experience and the thresholds from
	/// CalculateLevelExperence. For example, with thresholds [0,100,250,500] and experience 260,
	/// slots 0 and 1 are active and slot 2 is not. Slots holding the null skill id are shown as
	/// defaults with their skill hidden.
	/// </summary>
	private void ProgressOnArmChanged(int experence)
	{
		for (int i = 0; i < skills.Length; i++)
		{
            if ( skills[i] == null )
            {
                continue;
            }

			if (skills[i].Skill == null)
            {
                continue;
            }

			if (skills[i].Skill.ID == Constant.Gear.NullSkillID)
			{
				//Null skill slot
                skills[i].IsDefault = true;
                skills[i].IsShowSkill = false;
			}
			else 
			{
				//Normal skill
                skills[i].IsDefault = false;
                skills[i].IsShowSkill = true;
				// A slot whose threshold lies past the end of LevelExperence stays inactive.
				if (LevelExperence.Length > i + 1)
				{
					if (experence >= LevelExperence[i + 1])
					{
						skills[i].Active = true;
                        currProps[i].valLabel.mystyle.normal.textColor = new Color( 209 / 255f, 192 / 255f, 165 / 255f );
						if ( debuffFlags[i] )
							skills[i].back.attrName.mystyle.normal.textColor = new Color( 176 / 255f, 105 / 255f,  242 / 255f );
						else
							skills[i].back.attrName.mystyle.normal.textColor = new Color( 205 / 255f, 154 / 255f, 0.0f );
					}
					else 
					{
						if ( debuffFlags[i] )
							skills[i].back.attrName.mystyle.normal.textColor =  new Color( 90 / 255f, 81 / 255f,  172 / 255f );
						else
							skills[i].back.attrName.mystyle.normal.textColor = new Color( 118 / 255f, 79 / 255f, 47 / 255f );
						skills[i].Active = false;
                        currProps[i].valLabel.mystyle.normal.textColor = new Color( 118 / 255f, 89 / 255f, 43 / 255f );
                        skills[i].back.attrName.mystyle.normal.textColor = new Color( 101 / 255f, 64 / 255f, 9 / 255f );
					}
				}
				else
				{
					skills[i].Active = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws every skill slot. Each entry of skills must be non-null here.
	/// </summary>
	private void DrawProgress()
	{
		for (int i = 0; i < skills.Length; i++)
			skills[i].Draw();
	}
	
	private void LocalizeWords()
	{
		successRateLow.txt = fortress.Data.getArString("Gear.LowRate");
		successRateHigh.txt = fortress.Data.getArString("Gear.MaxRate");
		maxLevelPrompt.txt = fortress.Data.getArString("Gear.EquipmentMaxLvPopDesc");
	}
	
	private void RegisterGUIEvents()
	{
		needItemEventBtn.OnClick = new Action(OnClickNeedItemBtn);
	}
	
	/// <summary>
	/// Registers with GestureManager both as a gesture receiver, so OnGesture is called, and as a
	/// touchable, so GetAbsoluteRect is used for hit testing.
	/// </summary>
	private void RegisterGesture()
	{
		GestureManager.Instance().RegistReceiver(this);
		GestureManager.Instance().RegistTouchable(this);
	}
	
	private void UnregisterGesture()
	{
		GestureManager.Instance().RemoveReceiver(this);
	}

	/// <summary>
	/// Draws the attribute panel. The rarity texture is drawn over the item image in the same
	/// rectangle, tinted with rareColor, so it shows as an overlay on the icon. The four gem labels
	/// are drawn last.
	/// </summary>
	private void DrawBaseAttr()
	{
		leftEdge.Draw();
		rightEdge.Draw();
		attrBg.Draw();
		nameBg.Draw();
		effectTxt.Draw();
		image.Draw();

		if (image != null)
		{
			Rect rectNoTile = new Rect(image.rect.x, image.rect.y, image.rect.width, image.rect.height);
			texLabel.DrawTex(rectNoTile, rareTex as Texture2D, texMat, rareColor);
		}
		
		attack.Draw();
		attackText.Draw();
		life.Draw();
		lifeText.Draw();
		trooplimit.Draw();
		trooplimitText.Draw();
		armname.Draw();
		if( legendaryFrame )
			legendaryFrame.Draw();
		star.Draw();

		enhanceLevel.Draw();
		enhanceLvIcon.Draw();
		curEnhanceLevel.Draw();
		curEnhanceLvIcon.Draw();

		splitLineLabel.Draw();
		//	装备拥有者
        if( null != itemOwner )
		    itemOwner.Draw();
		
		quest_Tiao.Draw();
		levelFlashTop.Draw();
		levelFlashMiddle.Draw();
		lblGemBack.Draw();
		for (int i = 0; i < MAX_JEWEL_NUM; i++)
			lblGem[i].Draw();
	}
	
	/// <summary>
	/// Fills the attribute panel from the Arm. A skill level of 0 hides the enhance badge. Attack,
	/// life and troop values come from GDSID and StarLevel. The star display is capped at
	/// maxSkillNumber. Gem sockets are looked up by the arm's PlayerID.
	/// </summary>
	private void ChangeBaseAttr(Arm _arm)
	{
		if (_arm == null)			return;
		if (enhanceLevel != null)
		{
			int level = _arm.SkillLevel;
			if (level == 0)
			{		
				enhanceLevel.SetVisible(false);
				enhanceLvIcon.SetVisible(false);
			}
			else
			{
				enhanceLevel.SetVisible(true);
				enhanceLvIcon.SetVisible(true);
				enhanceLevel.txt = level.ToString();
			}
		}
		
		
		image.useTile = true;
		image.tile.spt = TextureMgr.instance().GearSpt();
		var Per1128Icon = GearManager.Instance().GetImageName( _arm );
		image.tile.name = Per1128Icon;

		attackText.txt = GearManager.Instance().GetArmAttack(_arm.GDSID, _arm.StarLevel).ToString();
		lifeText.txt = GearManager.Instance().GetArmLife(_arm.GDSID, _arm.StarLevel).ToString();
		trooplimitText.txt = GearManager.Instance().GetArmTroop(_arm.GDSID, _arm.StarLevel).ToString();

		rareColor =  GearManagerCommon.GetRareColor( _arm.Rare );
		armname.txt = GearManager.Instance().GetArmName(_arm).ToString();
		armname.SetTextColor(rareColor);
		int star_lv = Mathf.Min( _arm.StarLevel, maxSkillNumber );
		star.Init( GearManager.Instance().GetSkillCount( _arm ) );
		star.Level = star_lv;

        // The legendary frame is created only when none exists, so later arms keep the frame made
        // for the first one.
        if( !legendaryFrame )
		    legendaryFrame = LegendaryLevel.CreateInstance( _arm.GDSID, image.rect );
		//	装备拥有者
		if ( itemOwner != null )
		{
			// Shows "Owner: name" when the arm is equipped by a known knight, and otherwise clears
			// the text so the previous arm's owner is not left on screen.
			Knight knight = GearManager.Instance().GearKnights.GetKnight(_arm.KnightID);
			if(knight!=null)
			{
				int cityorder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
				itemOwner.txt = fortress.Data.getArString( "Common.Owner" ) + ": " + GeneralHelper.getKnightShowName(knight.Name, cityorder, knight.Race);
			}
			else
			{
				itemOwner.txt = string.Empty;
			}
		}

		SetJewel( _arm.PlayerID );
	}
	
	// Draw the effect of running hammer throw to the strengthen item.
    public virtual void ShowRuneSelectEffect(int _index)
   {
		if (hammerParticle != null )
		{
			hammerParticle.SetActiveRecursively( true );
			hammerParticle.transform.position = hammerParticlePos[_index];
		}
		else
			hammerParticle = ParticleMgr.GetInstance().CreateParticle("hanmerHilight", hammerParticlePos[_index]);
   }
	
    public virtual void HideRuneEffect()
    {
		if( hammerParticle != null )
			hammerParticle.SetActiveRecursively( false );
   }
    
    /// <summary>
    /// Replaces any previous ring effect. The ring variant is used when a rune is selected, and the
    /// material-only variant when RuneId is -1. It also disables this tab and the menu's tab
    /// switching until HideFunc runs.
    /// </summary>
    public virtual void ShowRingParticle()
    {
		if( ringParticleIns != null)
			Destroy(ringParticleIns);
		
		if ( selectUIItem.RuneId != -1 )
			ringParticleIns = Instantiate( ringParticle ) as GameObject;
		else
			ringParticleIns = Instantiate( ringMatParticle ) as GameObject;
		
		SetDisabled( true );
		ArmMenu curMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
		if (curMenu != null)
			curMenu.SetEnableTabClick(false);
    }
    
    /// <summary>
    /// The one-second delay keeps the tab locked while the effects finish. Invoke calls HideFunc by
    /// name, so that method must keep this exact name.
    /// </summary>
    public virtual void HideRingParticle()
    {
        Invoke("HideFunc", 1.0f);
    }
    
    private void HideFunc()
    {
		SetDisabled( false );
		ArmMenu curMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
		if (curMenu != null)
			curMenu.SetEnableTabClick(true);
    }
    
    /// <summary>
    /// Makes the top level flash visible at alpha 0.2 and shakes its alpha toward 1 for two loops,
    /// then hides it. PlayLVMidAnim does the same for the middle flash.
    /// </summary>
    public virtual void PlayLVTopAnim()
    {
		levelFlashTop.SetVisible(true);
		levelFlashTop.alpha = 0.2f;
		
		HOTween.Shake(levelFlashTop, materialFlashTimes, new TweenParms().Prop("alpha", 1.0f).Loops(2).Ease(EaseType.EaseInSine)
		              .OnComplete(delegate(){
			levelFlashTop.SetVisible(false);
		}), 0.32f, 1.5f);
    }
    
    public virtual void PlayLVMidAnim()
    {
		levelFlashMiddle.SetVisible(true);
		levelFlashMiddle.alpha = 0.2f;
		
		HOTween.Shake(levelFlashMiddle, materialFlashTimes, new TweenParms().Prop("alpha", 1.0f).Loops(2).Ease(EaseType.EaseInSine)
		              .OnComplete(delegate(){
			levelFlashMiddle.SetVisible(false);
		}), 0.32f, 1.5f);
    }
    
    /// <summary>
    /// Two tweens run together. One raises the increase labels from y 186.7 to 151 and then fades
    /// them to alpha 0. The other raises their alpha to 1 over 70 percent of numUpTime. When the
    /// fade ends, the Arm is reapplied, the rate is refreshed, the tab is unlocked, the label
    /// values are reset and protocolState returns to none. This is how a successful enhance
    /// finishes its request cycle.
    /// </summary>
    public virtual void ShowNumAnim()
    {
		AnimParam.labelAlpha1 = 0.2f;
		AnimParam.vectorY = 186.7f;
		HOTween.To( AnimParam, numUpTime, new TweenParms().Prop("vectorY", 151).Ease(EaseType.EaseInSine)
		           .OnComplete( () => HOTween.To( AnimParam, numUpTime*0.8f, new TweenParms().Prop("labelAlpha1", 0).Ease(EaseType.EaseInSine)
		           .OnComplete( delegate(){
			Data = data;
			SetStrengthenSuccessRate( selectStrengthenDataItem );
			HideRingParticle();
            AnimParam.vectorY = 186.7f;
            AnimParam.labelAlpha1 = 1.0f;
            protocolState = protocolStateNone;
		})) ));

		HOTween.To( AnimParam, numUpTime*0.7f, new TweenParms().Prop("labelAlpha1", 1.0f).Ease(EaseType.EaseInSine));
	
    }
    
    /// <summary>
    /// Plays the success effects for the already updated data: material flash, both level flashes,
    /// a 538 to 558 to 538 nudge of the next-level icon, and the delayed number animation. It also
    /// switches the level captions between the maximum-level layout and the next-level layout.
    /// </summary>
    public virtual void PlayPostEffects()
    {
		Arm _data = data;
		if (_data == null)		return;
		materialFlash.SetVisible(true);
		materialFlash.alpha = 0.2f;
		
		HOTween.Shake(materialFlash, materialFlashTimes, new TweenParms().Prop("alpha", 1.0f).Loops(2).Ease(EaseType.EaseInSine)
		              .OnComplete(delegate(){
			materialFlash.SetVisible(false);
		}), 0.32f, 1.5f);
		
		PlayLVTopAnim();
		PlayLVMidAnim();
	    Invoke("ShowNumAnim", showNumDelay);
		maxLevelPrompt.SetVisible(data.IsMaxLevel);

		HOTween.To( AnimParam, lvToLeftTime, new TweenParms().Prop("vectorX", 558f).Ease(EaseType.EaseInSine)
		           .OnComplete( delegate(){
			HOTween.To( AnimParam, lvToLeftTime, new TweenParms().Prop("vectorX", 538f).Ease(EaseType.EaseInSine) );
		} ) );


		
		if (data.IsMaxLevel)
		{
			nextLevel.txt = fortress.Data.getArString("Gear.EquipmentMaxLvDesc");
			nextLevel.mystyle.normal.background = null;
            nextLevel.rect.x = maxLvTxtPosX;
			nextLvTxt.SetVisible(false);
			nextLvIcon.SetVisible(false);
			curEnhanceLevel.SetVisible(false);
			curEnhanceLvIcon.SetVisible(false);
		}
		else
		{
			nextLevel.rect.x = normalLvTxtPosX;
			nextLevel.txt = fortress.Data.getArString("Gear.Next");
			nextLevel.mystyle.normal.background = TextureMgr.instance().LoadTexture("arrow_brown", TexturePath.GEAR);
			nextLvTxt.SetVisible(true);
			nextLvIcon.SetVisible(true);
			curEnhanceLevel.SetVisible(true);
			curEnhanceLvIcon.SetVisible(true);
			nextLvTxt.txt = (data.SkillLevel + 1).ToString();
		} 
		
		splitLineLabel.txt = fortress.Data.getArString( "Gear.EquipmentCurLV" );
		curEnhanceLevel.txt = data.SkillLevel.ToString();
		SetNeedItemData(data);	
	}

	private void testPartical()
	{
	}

    /// <summary>
    /// Plays the material trail, plus the rune trail when a rune is selected. OnResponseServer is
    /// then scheduled by name, after 0.8 s for a level change or 0.5 s otherwise.
    /// </summary>
    private void ShowLineParticle1(bool success)
    {
        if( selectUIItem.RuneId != -1 )
            ParticleMgr.GetInstance().PlayTrail("successPath", succenParLastTime, ringParticle, trailParticalPrefab);

		ParticleMgr.GetInstance().PlayTrail( "successPathMat", succenParLastTime, trailMaterialStart, trailParticalPrefab );

        if (success)
            Invoke("OnResponseServer", 0.8f);
        else
            Invoke("OnResponseServer", 0.5f);
   }
   
   /// <summary>
   /// Draws the rate panel and the selection slot. runeFlash is drawn with curFlashRate as GUI
   /// alpha, and the previous alpha is put back so the widgets drawn later are not faded.
   /// </summary>
   private void DrawProgressCom()
   {
        leftProgressDecrate.Draw();
        rightProgressDecrate.Draw();
        progressBg.Draw();
		progressFrame.Draw();
		progressBarBg.Draw();
		progressTip.Draw();

		leftIconBg.Draw();
		rightIconBg.Draw();
		probabilityTxt.Draw();
		lowTxt.Draw();
		highTxt.Draw();
		rateLineBackTex.Draw();
		rateLineForeTex.Draw();
		
		selectUIItem.Draw();
		
		var prev = GUI.color.a;
		var tempColor = GUI.color;
		tempColor.a = curFlashRate;
		GUI.color = tempColor;
		runeFlash.Draw();
		var tempColor1 = GUI.color;
		tempColor1.a = prev;
		GUI.color = tempColor1;
	}
	
	/// <summary>
	/// Draws the level arrow, the next-level captions, the material row and the Enhance button. The
	/// pulsing benEHFlash uses the same save-and-restore of the GUI alpha.
	/// </summary>
	private void DrawLevelInfo()
	{
		leftKBg.Draw();
		rightKBg.Draw();
		leftKuang.Draw();
		rightKuang.Draw();
		arrow.Draw();
		nextLevel.Draw();
		nextLvIcon.Draw();
		nextLvTxt.Draw();
		
		needItemEventBtn.Draw();
		needItemIcon.Draw();
		needItemCount.Draw();
		needItemTitle.Draw();
		needItemIconBG.Draw();
		
		nextLevelDesc.Draw();
		btnEnhance.Draw();
		
		var prev = GUI.color.a;
		var tempColor = GUI.color;
		tempColor.a = curFlashRate;
		GUI.color = tempColor;
		benEHFlash.Draw();
		var tempColor1 = GUI.color;
		tempColor1.a = prev;
		GUI.color = tempColor1;
		
		materialFlash.Draw();
	}
	
	/// <summary>
	/// An invisible tab draws nothing. A disabled tab handles only Repaint events, so it stays on
	/// screen while input events are skipped. The body is drawn inside a group at rect, and order
	/// sets stacking: the drag objects, the render texture, the toast and the result page come
	/// after the group so they appear above it.
	/// </summary>
	public override int Draw()
	{
		if (visible == false)
			return 0;
		
		if (disabled && Event.current.type != EventType.Repaint)
			return 0;
		
		// Calls the touchable activation callback before drawing, so GestureManager learns this
		// touchable was drawn in this frame.
		DrawInterface();
		
		GUI.BeginGroup( rect );

		DrawLevelInfo();
		DrawProgressCom();
		DrawBaseAttr();
		DrawProgress();
		DrawBlocks();
		DrawOthers();
		GUI.EndGroup();
		
		selectItemAnimLabel.Draw();
		
		succFailDialog.Draw();
		
		if ( null != needItemMirror)
			needItemMirror.Draw();
		
		if (null != hammerAnim)
			hammerAnim.Draw();
		
		// Renders the camera and blits its texture only during Repaint, so this happens once per
		// frame and not for every GUI event.
		if (Event.current.type == EventType.Repaint && customCamera != null)
		{
			customCamera.Render();
			Graphics.DrawTexture(renderTexRect, renderTex, mat);
		}
		toastText.Draw(); //to make toast above all
		resultPage.Draw(); //to make resultpage above all
		return 0;
	}

	/// <summary>
	/// Recomputes the three screen-space rectangles while inside Draw's group, so the conversion
	/// includes the group offset. Then it draws the properties, the material row, the rate bar and
	/// the item list.
	/// </summary>
	public virtual void DrawOthers()
	{
		CalcCanDropedAbsRect();
		CalcDragDropedTargetAbsRect();
		CalcNeedItemAbsRect();
		
		if (null != currProps)
		{
			for (int i = 0; i < currProps.Length; i ++)
				currProps[i].Draw();
		}
		
		if (null != incProps)
		{
			for (int i = 0; i < incProps.Length; i ++)
				incProps[i].Draw();
		}
		
		maxLevelPrompt.Draw();
		
		stoveLeftRangeMask.Draw();
		stoveRightRangeMask.Draw();
		
		needItemIconBG.Draw();
		needItemIcon.Draw();
		needItemEventBtn.Draw();
		needItemCount.Draw();
		
		successRateBar.Draw();
		// Centres the slider on the thumb's right edge. For example, a thumb whose xMax is 200
		// with a 40-wide slider puts the slider at x 180.
		if (successRateSlider.rect.x != successRateBar.thumb.rect.xMax - successRateSlider.rect.width * 0.5f )
		    successRateSlider.rect.x = successRateBar.thumb.rect.xMax - successRateSlider.rect.width * 0.5f ; 
		successRateLow.Draw();
		successRateHigh.Draw();
		
		var prev = GUI.color.a;
		var tempColor = GUI.color;
		tempColor.a = curSliderRate;
		GUI.color = tempColor;
		successRateSlider.Draw();
		
        var tempColor1 = GUI.color;
        tempColor1.a = prev;
        GUI.color = tempColor1;
		
		leftBottomEdge.Draw();
		rightBottomEdge.Draw();
		
		bottomTiao.Draw();
		bottomBg.Draw();
		
		strengthenItemsView.Draw();
	}
	
	/// <summary>
	/// Advances the list, the hammer timer, the helpers, the star and the result page. It copies
	/// AnimParam into the animated labels and steps both alpha pulses.
	/// </summary>
	public override void Update()
	{
		strengthenItemsView.Update();
		UpdateHammerAnim();
		UpdateSkillButton();
		UpdateHelp();
		star.Update();
        if( legendaryFrame )
		    legendaryFrame.Update();
		resultPage.Update();
		
		if (nextLvIcon.rect.x != AnimParam.vectorX)
			nextLvIcon.rect.x = AnimParam.vectorX;

		if (incProps != null)
		{
			for (int i = 0; i < incProps.Length; i ++)
			{
				if (incProps[i].rect.y != AnimParam.vectorY)
					incProps[i].rect.y = AnimParam.vectorY;
				if (incProps[i].alpha != AnimParam.labelAlpha1)
					incProps[i].alpha = AnimParam.labelAlpha1;
			}
		}
		// Triangle wave: the value climbs until it reaches 1, then falls until it reaches the
		// minimum, and turns around each time. With speed 2 and 60 fps, each step is about 0.033.
		curFlashRate += enhanceFlashSpeed * Time.deltaTime * flashDir;
		if (curFlashRate >= 1.0f)
			flashDir = -1;
		else if (curFlashRate <= minFlashRate)
			flashDir = 1;
		
		curSliderRate += SliderFlashSpeed * Time.deltaTime * SliderDir;
		if (curSliderRate >= 1.0f)
			SliderDir = -1;
		else if (curSliderRate <= minSliderRate)
			SliderDir = 1;
	}
	
	/// <summary>
	/// Destroys the drag and mirror copies, empties the list, and removes the arm listener and the
	/// gesture receiver registration.
	/// </summary>
	public override void OnClear()
	{
		ReleaseInstantiateItems();
		
		strengthenItemsView.clearUIObject();

		base.OnClear();
		GearData.Instance().RemoveArmListener( this );

		UnregisterGesture();
        if( legendaryFrame )
            legendaryFrame.OnPopOver();
	}
	
	/// <summary>
	/// Recomputes the thresholds, the skill colours and all panels from the current data, which
	/// must already be set.
	/// </summary>
	public virtual void UpdateData()
	{
		CalculateLevelExperence(data);
		
		ProgressOnArmChanged( data.Experence );
		
		UpdateUI(data);
	}
	
	#endregion
	
	/////////////////////////////interface GestureReceiver
	
	public virtual void SetReceiverActiveFunction(ICallable activated)
	{
		receiverActivated = activated;
	}
	
	private void UpdateGestures()
	{
		if (receiverActivated != null)
			receiverActivated.Call(new object[] { this });
	}
	
	//////////////////////////////////
	
	public virtual void OnGesture(GestureManager.GestureEventType type, List<ITouchable> touchables, object time)
	{
		//禁止后台触发手势
		if( MenuMgr.instance.Top() == null )			return;
		if( MenuMgr.instance.Top().GetMenuName() != "ArmMenu" )				return;
		if (touchables == null || touchables.Count == 0)		return;

		{
			OnStrengthenItemGesture(type, touchables, time);
		}
		
		if (null != dragDropedHammer)
			return;
		
		foreach (ITouchable temp in touchables)
		{
			ITouchable touchableUIObj = temp;
			StrengthenTab strengthenTab = touchableUIObj as StrengthenTab;
			if (strengthenTab == null)
			{
			}
			else 
			{
				switch (type)
				{
				case GestureManager.GestureEventType.LongPress:
				case GestureManager.GestureEventType.LongRelease:
				case GestureManager.GestureEventType.LongMove:
					break;
				}
			}
			
		}
	}

	/// <summary>
	/// Starts an endless flare on the selected item's background, capped at alpha 0.8.
	/// StopSelectItemAnim ends it in OnResponseServer.
	/// </summary>
	private void PlaySelectItemAnim()
	{
		selectItemAnimLabel.SetVisible(true);
		AlphaFlareAnim anim = AlphaFlareAnim.StartAnim(selectItemAnimLabel, -1, null);
		anim.UpperLimit = 0.8f;
	}
	
	private void StopSelectItemAnim()
	{
		selectItemAnimLabel.SetVisible(false);
		
		AlphaFlareAnim.StopAnim(selectItemAnimLabel, true);
	}
	
	/// <summary>
	/// Restarts the timer that UpdateHammerAnim watches, plays the hammer sound and shows the
	/// hammer item's icon when the id is not -1.
	/// </summary>
	private void PlayHammerAnim(int hammerItemId)
	{
		hammerTimer = 0;
		isHammerAniming = true;

		hammerAnimLabel.SetVisible(true);
		SoundMgr.instance().PlayRelativeToGear( Constant.GearSoundName.Hammer );

		if (-1 != hammerItemId)
			GearSysHelpUtils.SetMyItemIcon(hammerAnimLabel, hammerItemId);

		this.hammerAnim = HammerProceduralAnim.StartAnim(hammerAnimLabel, true, null);	
	}
	
	/// <summary>
	/// Resets the timer and flag so that UpdateHammerAnim becomes inactive, then hides and stops
	/// the hammer animation.
	/// </summary>
	private void StopHammerAnim()
	{
		hammerTimer = 0;
		isHammerAniming = false;
		hammerAnimLabel.SetVisible(false);

		HammerProceduralAnim.StopAnim(hammerAnimLabel, true);
		hammerAnim = null;
	}
	
	/// <summary>
	/// Shows the result page with the given level, might and outcome. Closing is blocked until the
	/// 0.6 s expand and a further 1 s stay have finished. The tab is disabled while the page is
	/// shown.
	/// </summary>
	private void ShowResultPage( int _lv, int _might, bool _successed )
	{
		resultPage.rect = new Rect( 0, 170, 640, 600 );
		resultPage.CouldClose = false;
		resultPage.SetVisible(true);
		
		SetDisabled(true);
		resultPage.SetData( _lv, _might, _successed );
		
		BothwayExtendAnim.StartAnim( resultPage, BothwayExtendAnim.ExtendStyle.UpDown, 0.6f,
		                             new CallableAction(() => TimeStayAnimation.StartAnim( resultPage, 1.0f, new CallableAction(() => resultPage.CouldClose = true) )) );
	}
	
	/// <summary>
	/// Shows a full-width toast at y 520. The height is 80 when the text wraps past one line and 70
	/// otherwise. It expands over 0.5 s, stays 3 s and then hides itself.
	/// </summary>
	private void ShowToastText( string text )
	{
		toastText.rect.x = 0;
		toastText.rect.y = 520;
		toastText.rect.width = 640;

		float toastHeight = toastText.mystyle.CalcHeight( new GUIContent( text ), Screen.width );
		if( toastHeight > toastText.mystyle.lineHeight )
			toastText.rect.height = 80;
		else
			toastText.rect.height = 70;

		toastText.SetVisible(true);
		toastText.txt = text;
		BothwayExtendAnim.StartAnim( toastText, BothwayExtendAnim.ExtendStyle.UpDown, 0.5f,
		                             new CallableAction(() => TimeStayAnimation.StartAnim( toastText, 3.0f,
		                                                                new CallableAction(() => toastText.SetVisible( false )) ) ));
	}
	
	/////OnClick function will be stored on this file.
	#region region OnClick
	
	public override void OnSelect()
	{
		tipHelp.Begin();
		tipHelp2.Begin();
		UpdateData();
	}
	
	#endregion

	Rect mAbsoluteRect;
	/// <summary>
	/// Touch area of the tab: full width, and the screen height minus the item list. With a
	/// 200-high list this gives a 640x760 area, so touches on the list fall outside the tab.
	/// </summary>
	private void InitAbsoluteRect()
	{
		mAbsoluteRect = new Rect( 0, 0, 640, 960 - strengthenItemsView.rect.height );
	}
	public override Rect GetAbsoluteRect()
	{
		return mAbsoluteRect;
	}
	public override string GetName()
	{
		return string.Empty;
	}
	public override bool IsVisible()
	{
		return this.visible;
	}
	public override int GetZOrder()
	{
		return 0;
	}
	private System.MulticastDelegate mActivated;
	public override void SetTouchableActiveFunction( System.MulticastDelegate Activated )
	{
		mActivated = Activated;
	}
	private void DrawInterface()
	{
		if (mActivated != null)
			mActivated.DynamicInvoke(this);
	}
	
	/// <summary>
	/// Ignores null. Otherwise it applies the Arm through the Data setter and then runs the same
	/// refresh path as an arm-change notification.
	/// </summary>
	public virtual void UpdateUI(Arm _data)
	{
		if (_data == null)		return;
		this.Data = _data;
		OnCurrentArmChanged( null, _data );
	}

	public virtual void UpdateUI()
	{
	}

	/// <summary>
	/// Each refresh step runs in its own try block, so an exception in one is logged and reported
	/// with a tag while the later steps still run. The last step sets the bar to the table's base
	/// rate for the current level and then adds the bonus of the item in selectUIItem.
	/// </summary>
	public virtual void OnCurrentArmChanged(Arm o, Arm n)
	{
		if (n == null)			return;
		try
		{
			ChangeBaseAttr( n );
		}
		catch( Exception e )
		{
			Debug.LogError (e.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,"0000000000 ChangeBaseAttr" + e.Message + e.StackTrace, true);
		}
		
		
		try
		{
			CalculateLevelExperence( n );
		}
		catch( Exception e )
		{
			Debug.LogError (e.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,"111111111111111 CalculateLevelExperence" + e.Message + e.StackTrace, true);
		}
		try
		{
			Data = n;
		}
		catch( Exception e )
		{
			Debug.LogError (e.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,"2222222222222222 Data" + e.Message + e.StackTrace, true);
		}
		try
		{
			ProgressOnArmChanged( n.Experence );
		}
		catch( Exception e )
		{
			Debug.LogError (e.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,"33333333333333 ProgressOnArmChanged" + e.Message + e.StackTrace, true);
		}
		
		try
		{
			var armLevelData = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
			successRateBar.SetCurValue( armLevelData != null ? armLevelData.bShowRate : 0f );
			SetStrengthenSuccessRate(selectUIItem);
		}
		catch( Exception e )
		{
			Debug.LogError (e.Message);
			UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,"444444444444 ProgressOnArmChanged" + e.Message + e.StackTrace, true);
		}
    }
    
    #region GestureReceiver
    		
		/// <summary>
		/// While the hammer plays: once a reply is in and at least 1.5 s have passed, the reply is
		/// processed and the animation stops. For example, a reply at 0.4 s waits until 1.5 s. With
		/// no reply by 5.5 s, the state is reset and the animation stops without processing
		/// anything.
		/// </summary>
		private void UpdateHammerAnim()
		{
			if (!isHammerAniming)			return;

			hammerTimer += Time.deltaTime;
			
			if (protocolState == protocolStateResponseOk
			    || protocolState == protocolStateResponseFail)
			{
				if (hammerTimer >= hammerMiniTime)
				{
					OnResponseServer();
					
					StopHammerAnim();
				}
			}
			else
			{
				if (hammerTimer >= hammerMaxiTime)
				{
					protocolState = protocolStateNone;
					StopHammerAnim();
				}
			}
			
		}
		
		/// <summary>
		/// Finds the first StrengthenItem among the touched objects, which may be none, and sends
		/// the gesture to the matching handler. The handlers check for null themselves. Plain
		/// clicks are ignored here because the items have their own click delegates.
		/// </summary>
		public virtual void OnStrengthenItemGesture( GestureManager.GestureEventType type, List<ITouchable> touchables, object time )
		{
			StrengthenItem touchableUIObj = null;
			// Get the first item is strengthenitem.
			for( int i = 0; i < touchables.Count; i ++ )
			{
				if( touchables[ i ] is StrengthenItem )
				{
					touchableUIObj = touchables[ i ] as StrengthenItem;
					break;
				}
			}

            #region
			switch (type)
			{
			case GestureManager.GestureEventType.LongPress:
				OnLongPressed( touchableUIObj );
				break;
			case GestureManager.GestureEventType.LongMove:
				OnLongMoved( touchableUIObj );
				break;
			case GestureManager.GestureEventType.LongRelease:
				OnLongPressReleased( touchableUIObj );
				break;
			case GestureManager.GestureEventType.DoubleClicked:
				OnDoubleClicked( touchableUIObj );
				break;
			case GestureManager.GestureEventType.Clicked:
				//do nothing
				break;
			}
            #endregion
		}

		/// <summary>
		/// Builds the request from the slot item. Gems are checked first. The material count sent
		/// is the owned count capped at the requirement, for example 3 owned of 5 needed sends 3
		/// and 8 owned sends 5, and nothing owned sends 0. The hammer count is 1 when any hammer is
		/// owned and 0 otherwise.
		/// </summary>
		private void OnClickEnhance()
		{
			if ( null == this.data )
				return;
			// Back navigation is blocked while the upgrade is in progress, except on iPhone.
			// OnResponseServer, or a failed gem check, re-enables it.
			var curMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
			if( RuntimePlatform.IPhonePlayer != Application.platform )
			{
				if( null != curMenu )
					curMenu.isBack = false;
			}
			
			int hammerItemId = selectUIItem.GetHammerId();
			int strengthenItemUniqId = this.data.PlayerID;
			int costGems = selectUIItem.GetCostGems();
			
			if ( Payment.instance().CheckGems( costGems ) )
			{
				ShowRingParticle();

				int costItemId = selectUIItem.GetNeedItemId();
				int costItemCnt = selectUIItem.GetNeedItemCount();
				int curItemCnt = ( int )MyItems.instance().countForItem( costItemId );
				int costCnt = 0;
				if ( curItemCnt <= 0 )
					costCnt = 0;
				else if ( curItemCnt <= costItemCnt )
					costCnt = curItemCnt;
				else
					costCnt = costItemCnt;

				int hammerCnt = MyItems.instance().countForItem( hammerItemId ) <= 0 ? 0 : 1;

				UnityNetReqStrengthen( strengthenItemUniqId, hammerItemId, hammerCnt, costItemId, costCnt, costGems );
			}
			// The failed check may have pushed a dialog over the menu, so the menu taken above is unblocked.
			else if( RuntimePlatform.IPhonePlayer != Application.platform && null != curMenu )
				curMenu.isBack = true;
		}
		
		/// <summary>
		/// Items without a hammer id cannot be dragged.
		/// </summary>
		private void OnLongPressed(StrengthenItem uiObj)
		{
			if( uiObj == null )			return;
			
			if ( -1 == uiObj.GetHammerId())
				return;

			//准备拖放
			OnDragDroppedBegin(uiObj);
		}
		
		/// <summary>
		/// Moves the dragged copy to the pointer converted from screen to GUI coordinates, then
		/// raises it by half its height, and reports an Update event. Drags that are already
		/// cancelled or done are not moved.
		/// </summary>
		private void OnLongMoved(StrengthenItem uiObj)
		{
			//继续拖放
			if (null == dragDropedHammer || null == dragDropedHammer.dragedItem)		return;
			
			if (null != dragDropedHammer)
			{
				if (dragDropedHammer.evt != DragDropEvent.Canceled &&
				    dragDropedHammer.evt != DragDropEvent.Done)
				{
					Vector2 posS = ( Vector2 )Input.mousePosition;
					posS = UtilityTools.TransCoordFromScrren( posS );
			                                                                  
					Rect rctTemp = new Rect( dragDropedHammer.dragedItem.rect );
					rctTemp.x = posS.x;
					rctTemp.y = posS.y;
					dragDropedHammer.dragedItem.rect = Global.CalculateLeftTopFromCenter(rctTemp);
					dragDropedHammer.dragedItem.rect.y -= dragDropedHammer.dragedItem.rect.height * 0.5f;
					dragDropedHammer.evt = DragDropEvent.Update;
					OnDragDropEvents(dragDropedHammer);
				}
			}
		}
		
		/// <summary>
		/// Ends the drag: at maximum level it cancels with a toast, otherwise a drop inside
		/// canDropedAbsRect completes and any other drop cancels. OnDragDropEvents then starts the
		/// matching flight.
		/// </summary>
		private void OnLongPressReleased(StrengthenItem uiObj)
		{
			//结束拖放，松开手触发
			if (null != dragDropedHammer && null != data)
			{
				if ( data.IsMaxLevel )
				{
					ShowToastText( fortress.Data.getArString( "Gear.MaxLvNoUpgrade" ) );
					dragDropedHammer.evt = DragDropEvent.Canceled;
				}
				else
				{
					Vector2 posS = ( Vector2 )Input.mousePosition;
					posS = UtilityTools.TransCoordFromScrren( posS );
					if ( canDropedAbsRect.Contains( posS ) )
					{
						dragDropedHammer.evt = DragDropEvent.Done;
					}
					else
					{
						dragDropedHammer.evt = DragDropEvent.Canceled;
					}

				}
				OnDragDropEvents( dragDropedHammer );
			}	//end if 
		}
		
		/// <summary>
		/// Double-click skips the drag. It clears any leftover copies, makes a drag copy and
		/// completes it right away, with no Begin event. Nothing happens when data is null.
		/// </summary>
		private void OnDoubleClicked(StrengthenItem uiObj)
		{
			if (uiObj == null)			return;
			
			if ( -1 == uiObj.GetHammerId() )
				return;

			if ( data != null )
			if (data.IsMaxLevel)
			{
				ShowToastText(fortress.Data.getArString("Gear.MaxLvNoUpgrade"));
			} else {
				ReleaseInstantiateItems();
				
				dragDropedHammer = DragDropedObject.InstantiateFrom(uiObj);
				dragDropedHammer.evt = DragDropEvent.Done;
				OnDragDropEvents(dragDropedHammer);
			}
		}
		
		/// <summary>
		/// The drop zone runs from the top of the stove icon down to the top of the item list,
		/// across the full 640 width. Opening a group at that rectangle and converting its origin
		/// gives the screen position, which includes any enclosing groups. This must run during
		/// OnGUI.
		/// </summary>
		private void CalcCanDropedAbsRect()
		{
			canDropedAbsRect.x = 0;
			canDropedAbsRect.y = strengthenItemIcon.rect.y;
			canDropedAbsRect.width = 640;
			canDropedAbsRect.height = strengthenItemsView.rect.y - strengthenItemIcon.rect.y;
			GUI.BeginGroup(canDropedAbsRect);
			Vector2 posS = GUIUtility.GUIToScreenPoint(new Vector2( 0, 0 ));
			GUI.EndGroup();
			
			canDropedAbsRect.x = posS.x;
			canDropedAbsRect.y = posS.y;
		}
		
		/// <summary>
		/// Same conversion as the drop zone, applied to the stove icon's rectangle.
		/// </summary>
		private void CalcDragDropedTargetAbsRect()
		{
			dragDropedTargetAbsRect = strengthenItemIcon.rect;
			GUI.BeginGroup(dragDropedTargetAbsRect);
			Vector2 posS = GUIUtility.GUIToScreenPoint(new Vector2( 0, 0 ));
			GUI.EndGroup();
			
			dragDropedTargetAbsRect.x = posS.x;
			dragDropedTargetAbsRect.y = posS.y;
		}
		
		/// <summary>
		/// Same conversion, applied to the needed-material icon's rectangle.
		/// </summary>
		private void CalcNeedItemAbsRect()
		{
			needItemAbsRect = needItemIcon.rect;
			GUI.BeginGroup(needItemAbsRect);
			Vector2 posS = GUIUtility.GUIToScreenPoint(new Vector2( 0, 0 ));
			GUI.EndGroup();
			
			needItemAbsRect.x = posS.x;
			needItemAbsRect.y = posS.y;
		}
		
		
		//用于拖放的几个处理过程
		//拖放开始
		
		private void OnDragDroppedBegin(StrengthenItem uiObj)
		{
			if (null != dragDropedHammer)
				return;
			
			dragDropedHammer = DragDropedObject.InstantiateFrom(uiObj);
           dragDropedHammer.evt = DragDropEvent.Begin;
			OnDragDropEvents(dragDropedHammer);

			PlaySelectItemAnim();
			SetStrengthenSuccessRate( uiObj );
		}
		
		//拖放，持续过程
		private void OnDragDropEvents(DragDropedObject dragObj)
		{
			if (null == dragObj.dragedItem)
			{
				dragDropedHammer = null;
			}
			else 
			{
				switch(dragObj.evt)
				{
				case DragDropEvent.Begin:
                    ServiceLocator.GetNewFteMgr().OnTraceDragDropBegin("dragedItem", dragObj);
					break;
				case DragDropEvent.Update:
					break;
				case DragDropEvent.Canceled:
					StartLineAnimation(dragObj.dragedItem,
						dragObj.dragedItem.rect, dragObj.beginRect, new CallableAction(()=> { UIObject.TryDestroy(dragObj.dragedItem); dragDropedHammer = null; }));
					break;
				case DragDropEvent.Done:

					StartLineAnimation(dragObj.dragedItem,
						dragObj.dragedItem.rect, dragDropedTargetAbsRect,
						new CallableAction(() => {
							ServiceLocator.GetNewFteMgr().OnTraceDragDropDone( dragObj.dragedItem, DragDropEvent.Done );
							int hammerItemId = dragObj.dragedItem.GetHammerId();
							if( !dragObj.dragedItem.IsCanUse() )
							{
								ShowToastText( fortress.Data.getArString( "Gear.TipsOfNoHammer" ) );
							}
							else
							{
								int strengthenItemUniqId = data.PlayerID;
								int costGems = dragObj.dragedItem.GetCostGems();

								if ( Payment.instance().CheckGems( costGems ) )
								{
									int costItemId = dragObj.dragedItem.GetNeedItemId();
									int costItemCnt = dragObj.dragedItem.GetNeedItemCount();
									int curItemCnt = ( int )MyItems.instance().countForItem( costItemId );
									int costCnt = 0;
									if ( curItemCnt <= 0 )
										costCnt = 0;
									else if ( curItemCnt <= costItemCnt )
										costCnt = curItemCnt;
									else
										costCnt = costItemCnt;
									int hammerCnt = MyItems.instance().countForItem( hammerItemId ) <= 0 ? 0 : 1;

									UnityNetReqStrengthen( strengthenItemUniqId, hammerItemId, hammerCnt, costItemId, costCnt, costGems );
									PlayHammerAnim(hammerItemId);
								}
							}
							
							UIObject.TryDestroy(dragObj.dragedItem);
							dragDropedHammer = null;
						}));
					
					needItemMirror = InstantiateNeedItemMirror();
					StartLineAnimation(needItemMirror,
						needItemMirror.rect, dragDropedTargetAbsRect,
						new CallableAction(() => {
							UIObject.TryDestroy(needItemMirror);
							needItemMirror = null;
						}));
					break;
				}
			}
		}
		
		/// <summary>
		/// All flights share one timing: no delay, 1.8 s duration and an ease value of -1.45.
		/// endDel runs when the flight ends.
		/// </summary>
		private void StartLineAnimation(UIObject uiObj,
			Rect start, Rect end, ICallable endDel)
		{
			double delayTime = 0.0;
			double durationTime = 1.8;
			double ease = -1.45;
			GUIAnimationManager.Instance().CreateLineAnimation(endDel, start, end, uiObj, delayTime, durationTime, ease);
		}

		/// <summary>
		/// Clones the material icon, gives the clone the needed item's icon and places it at the
		/// material icon's screen rectangle, so the flight starts where the icon is drawn.
		/// </summary>
		private Label InstantiateNeedItemMirror()
		{
			Label label = Instantiate(needItemIcon) as Label;
			int needItemId = GetNeedItemId(data);
			if (-1 == needItemId)
				GearSysHelpUtils.SetEquipItemIcon(needItemIcon, null);
			else
				GearSysHelpUtils.SetMyItemIcon(label, needItemId);
			label.rect = new Rect(needItemAbsRect);
			return label;
		}

		//清楚实例化的Item
		private void ReleaseInstantiateItems()
		{
			if (null != needItemMirror)
				UIObject.TryDestroy(needItemMirror);
			needItemMirror = null;
			
			if (null != dragDropedHammer && null != dragDropedHammer.dragedItem)
				UIObject.TryDestroy(dragDropedHammer.dragedItem);
			dragDropedHammer = null;
			if (null != hammerParticle)
				Destroy(hammerParticle);
		}
		
    #endregion
    
	public virtual void SetRowData(object data)
	{
		Data = data;
	}

	/// <summary>
	/// Write-only. Null is ignored, and any other value is cast to Arm. It then refreshes the level
	/// captions and properties, builds the list once and updates the rows with the current material
	/// needs. Each step has its own try block so one failure does not skip the rest.
	/// </summary>
	public virtual object Data
	{
		set
		{
			if(null == value)
				return;
			this.data = value as Arm;
			try
			{
				SetItemData( data );
			}
			catch (Exception e)
			{
				Global.Log( e.Message);
				UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null, e.Message + e.StackTrace + "555555555555555 SetItemData", true);
			}

			try
			{
				InitStrengthenItems();
			}
			catch (Exception e)
			{
				Global.Log( e.Message);
				UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,e.Message + e.StackTrace + "66666666666 InitStrengthenItems", true);
			}

			try
			{
				UpdateMyStrengthenItems( GetNeedItemId(data), GetNeedItemCount(data) );
			}
			catch (Exception e)
			{
				Global.Log( e.Message);
				UnityNet.reportErrorToServer("CLIENT_EXCEPTION",null,null,e.Message + e.StackTrace + "7777777777 UpdateMyStrengthenItems", true);
			}
		}
	}

	public virtual void UpdateItemNeedOnly()
	{
		SetNeedItemData(data);
	}

	public virtual void UpdateItemData()
	{
		SetNeedItemData(data);
		UpdateMyStrengthenItems( GetNeedItemId(data), GetNeedItemCount(data) );
	}

	/// <summary>
	/// Switches between the maximum-level layout, where the next-level text is replaced and the
	/// tips are hidden, and the normal layout. For skill level 4, the current level shows 4 and the
	/// next level shows 5.
	/// </summary>
	private void SetItemData(Arm data)
	{
		maxLevelPrompt.SetVisible( data.IsMaxLevel );
		if ( data.IsMaxLevel )
		{
			nextLevel.txt = fortress.Data.getArString("Gear.EquipmentMaxLvDesc");
			nextLevel.mystyle.normal.background = null;
            nextLevel.rect.x = maxLvTxtPosX;
			nextLvTxt.SetVisible(false);
			nextLvIcon.SetVisible(false);
			curEnhanceLevel.SetVisible(false);
			curEnhanceLvIcon.SetVisible(false);
			progressTip.SetVisible(false);
			nextLevelDesc.SetVisible(false);
		}
		else
		{
			nextLevel.rect.x = normalLvTxtPosX;
			nextLevel.txt = fortress.Data.getArString("Gear.Next");
			nextLevel.mystyle.normal.background = TextureMgr.instance().LoadTexture("arrow_brown", TexturePath.GEAR);
			nextLvTxt.SetVisible(true);
			nextLvIcon.SetVisible(true);
			curEnhanceLevel.SetVisible(true);
			curEnhanceLvIcon.SetVisible(true);
			progressTip.SetVisible(true);
			nextLevelDesc.SetVisible(true);
			nextLvTxt.txt = (data.SkillLevel + 1).ToString();
		} 
		
		splitLineLabel.txt = fortress.Data.getArString( "Gear.EquipmentCurLV" );
		curEnhanceLevel.txt = data.SkillLevel.ToString();

		SetItemProps(data);
		SetItemIncreaseProps(data);
		SetNeedItemData(data);	
	}
	
	#region OnClick UnitReq

	/// <summary>
	/// Opens the material menu for the needed item. Nothing happens at maximum level or when the
	/// level table has no row.
	/// </summary>
	private void OnClickNeedItemBtn()
	{
		if ( null == data || data.IsMaxLevel )
			return;

		int needItemId = GetNeedItemId( data );
		if ( -1 == needItemId )
			return;

		Hash parm = new Hash();
		parm.Add( "data", needItemId );
		MenuMgr.instance.PushMenu( "StrengthenMatMenu", parm, "trans_pop" );

	}
	
	#endregion
	
	/// <summary>
	/// Clears every property slot, then fills slots in ArmSkills order until the slots run out.
	/// Slots below StarLevel are lit, so StarLevel 2 lights slots 0 and 1.
	/// </summary>
	private void SetItemProps(Arm data)
	{
		if( null == currProps )
			return;

		int i = 0;
		for (i = 0; i < currProps.Length; i ++)
		{
			currProps[i].ArmData = null;
			currProps[i].Data = null;

		}
		
		if (data != null)
		{
			i = 0;
			foreach( var skill in data.ArmSkills )
			{
				if( i >= currProps.Length )
					return;
				
				currProps[ i ].ArmData = data;
				currProps[ i ].Data = skill.Value;
				currProps[ i ].SetPropLabelLight( i < data.StarLevel, false );
				i ++;
			}
		}
	}
	
	/// <summary>
	/// Shows how much each skill gains at the next level, computed as the next level's value minus
	/// the current one. Percent skills divide by 10000 and format with one decimal, so a gain of
	/// 250 shows as "+2.5 %". Other skills show the plain number, for example "+30". Maximum level
	/// and null skills show nothing.
	/// </summary>
	private void SetItemIncreaseProps(Arm data)
	{
		if (null == incProps)
			return;
		
		if (data != null)
		{
			bool isMaxLevel = data.IsMaxLevel;
			
			int i = 0;
			foreach( var skill in data.ArmSkills )
			{
				if( i >= incProps.Length )
					return;
				debuffFlags[ i ] = false;
				// Skill types above 5 are treated as debuffs, and ProgressOnArmChanged colours
				// them differently.
				if( GearManager.Instance().GetSkillType( skill.Value ) > 5 )		// Debuff
					debuffFlags[ i ] = true;
				
				
				if(isMaxLevel)
				{
					incProps[i].txt = string.Empty;				
				}
				else{
					//old skill
					int cur = GearSkillGDS.instance().GetLevelData(skill.Value.ID, data.SkillLevel);
					//new skill
					int next = GearSkillGDS.instance().GetLevelData(skill.Value.ID, data.SkillLevel + 1);
					bool isPercent = GearManager.Instance().IsPercent(skill.Value.ID);
					int value = next - cur;
					string sign = "+";
					if (isPercent)
						sign += (value / 10000.0f).ToString("P1", System.Globalization.CultureInfo.InvariantCulture);
					else
						sign += value.ToString();
					incProps[i].txt = sign;


				}
				
				if (skill.Value.ID == Constant.Gear.NullSkillID)
					incProps[i].txt = string.Empty;
				
				
				i ++;
			}
		}
	}

	/// <summary>
	/// Sets up the material row. At maximum level the row is hidden and Enhance is grey. Otherwise
	/// it shows "owned/needed" from the level table. When owned is lower, the owned number is red
	/// rich text, for example "&lt;color=#ef1639FF&gt;2&lt;/color&gt;/5", Enhance turns grey and
	/// the Buy button appears. A missing table row returns after the normal styling has been
	/// applied.
	/// </summary>
	private void SetNeedItemData(Arm data)
	{
		if( null == data )		return;

		if (data.IsMaxLevel)
		{
			needItemIcon.useTile = false;
			needItemCount.SetVisible( false );
			needItemTitle.SetVisible( false );
			needItemEventBtn.SetVisible( false );
			btnEnhance.changeToGrey();
			
			arrow.mystyle.normal.background = TextureMgr.instance().LoadTexture("enhance_arrow_lack", TexturePath.GEAR);
			benEHFlash.SetVisible( false );
			runeFlash.SetVisible( false );
		}
		else
		{
			needItemCount.SetVisible( true );
			needItemTitle.SetVisible( true );
			needItemEventBtn.SetVisible( true );
			btnEnhance.changeToBlue();
			arrow.mystyle.normal.background = TextureMgr.instance().LoadTexture("enhance_arrow_normal", TexturePath.GEAR);
			
			var param = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
			if( null == param )		return;
			
			int needItemId = param.baseItem;
			int needItemCnt = param.baseNum;
			int curItemCnt = (int)MyItems.instance().countForItem(needItemId);
			string color = "{0}/{1}";
			if (curItemCnt >= needItemCnt)
			{
				needItemCount.txt = string.Format( color, curItemCnt, needItemCnt );
				needItemEventBtn.SetVisible( false );
			}
			else
			{
				color = "<color={0}>{1}</color>/{2}";
				needItemCount.txt = string.Format(color, "#ef1639FF", curItemCnt, needItemCnt);
				btnEnhance.changeToGrey();
				arrow.mystyle.normal.background = TextureMgr.instance().LoadTexture("enhance_arrow_lack", TexturePath.GEAR);
				benEHFlash.SetVisible( false );
				runeFlash.SetVisible( false );
				needItemEventBtn.SetVisible( true );
			}
			
			GearSysHelpUtils.SetMyItemIcon(needItemIcon, needItemId);
			needItemTitle.txt = fortress.Data.getArString("itemName.i" + needItemId);

		}
	}
	
	//check if the needed items are enough
	private bool HasEnoughNeedItems(Arm data)
	{
		var param = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
		if( null == param )		return false;
		
		int needItemId = param.baseItem;
		int needItemCnt = param.baseNum;
		int curItemCnt = (int)MyItems.instance().countForItem(needItemId);
		
		if (curItemCnt < needItemCnt)		return false;
		return true;
	}
	
	/// <summary>
	/// Base material id for the arm's current level, or -1 when there is no arm or no table row.
	/// </summary>
	private int GetNeedItemId(Arm data)
	{
		if( null == data )
			return -1;
		
		SELSAREN.DataTable.GearLevelUp param = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
		if( null == param )
			return -1;
		int needItemId = param.baseItem;
		return needItemId;
	}

	/// <summary>
	/// Base material count for the current level, or -1 under the same conditions as GetNeedItemId.
	/// </summary>
	private int GetNeedItemCount(Arm data)
	{
		if( null == data )
			return -1;
		
		SELSAREN.DataTable.GearLevelUp param = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
		if( null == param )
			return -1;
		int needItemCnt = param.baseNum;
		return needItemCnt;
	}

	/// <summary>
	/// Subtracts the current level's base material from the local item store. The item store is
	/// changed only when the table row names an item.
	/// </summary>
	private void SubtractNeedItem(Arm data)
	{
		var param = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
		if( null == param )		return;
		
		int needItemId = param.baseItem;
		int needItemCnt = param.baseNum;
		
		if (-1 != needItemId)
			MyItems.instance().subtractItem(needItemId, needItemCnt);
	}
	
	/// <summary>
	/// Builds one list entry per item in the current level's table row, each with an empty need
	/// part: id, -1, -1, -1. Each entry gets click and select delegates and its index, which later
	/// picks the particle position.
	/// </summary>
	private void InitStrengthenItems()
	{
		if (viewInited)				return;
		viewInited = true;
		
		//use data's skillLevel
		var levelData = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
		if( null == levelData )			return;

		strengthenItemsView.clearUIObject();
		StrengthenItem uiObj = null;
		for (int i = 0; i < levelData.itemList.Count; i ++)
		{
			var _data = levelData.itemList[i];
			Array localData = new Array();
			localData[0] = _data.id;
			localData[1] = -1;
			localData[2] = -1;	
			localData[3] = -1;
			uiObj = GearManager.AddListItem(strengthenItemsView, 10, localData, prefabStrengthenItem) as StrengthenItem;
			
			uiObj.SetOnClickDelegate(new DelegateCallable(OnClickStrengthenItem),
				new DelegateCallable(OnSelectItemFunction));
			
			uiObj.SetIndexInList(i);
		}
		strengthenItemsView.AutoLayout();
	}
	
	/// <summary>
	/// Refreshes the attribute panel, then the rows. Without a level row, the selection, the list
	/// and the bottom panel are cleared or hidden. Otherwise each row gets id, need id, need count
	/// and -1, and missing rows are created. A selected rune that has run out clears the selection
	/// and darkens its row.
	/// </summary>
	private void UpdateMyStrengthenItems( int needItemId, int needItemCnt )
	{
		try
		{
			ChangeBaseAttr(data);
		}
		catch (Exception e)
		{
			Global.Log( e.Message );
			Debug.LogWarning ("888888888888 ChangeBaseAttr" + e.Message + e.StackTrace);
		}
		try
		{
			var levelData = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );
			
			if (levelData == null)
			{
				try
				{
					NullSelect ();
				}
				catch (Exception e)
				{
					Global.Log( e.Message );
					Debug.LogWarning ("1111111111111 ChangeBaseAttr" + e.Message + e.StackTrace);
				}
				try
				{
					//if the item is in other pages, then it leave pages after upgrading
					strengthenItemsView.clearUIObject();
					strengthenItemsView.AutoLayout ();
					bottomBg.SetVisible( false );
					bottomTiao.SetVisible( false );
					effectTxt.SetVisible( false );
				}
				catch (Exception e)
				{
					Global.Log( e.Message );
					Debug.LogWarning ("2222222222222222 ChangeBaseAttr" + e.Message + e.StackTrace);
				}
				return;
			}
			bottomBg.SetVisible( true );
			bottomTiao.SetVisible( true );
			effectTxt.SetVisible( true );
			StrengthenItem uiObj = null;

			for (int i = 0; i < levelData.itemList.Count; i ++ )
			{
				var _data = levelData.itemList[i];

				uiObj = strengthenItemsView.getUIObjectAt(i) as StrengthenItem;
				Array localData = new Array();
				localData[0] = _data.id;
				localData[1] = needItemId;
				localData[2] = needItemCnt;
				localData[3] = -1;
				if (uiObj == null)
				{
					uiObj = GearManager.AddListItem(strengthenItemsView,
						10, localData, prefabStrengthenItem) as StrengthenItem;
					
	               uiObj.SetOnClickDelegate(new DelegateCallable(OnClickStrengthenItem),
	                                     new DelegateCallable(OnSelectItemFunction));
					
					uiObj.SetIndexInList(i);
					strengthenItemsView.AutoLayout();
				}
				
				uiObj.Data = localData;
			
			
				if( null != selectUIItem )
				{
					selectUIItem.UpdateItemDatas();
					
					if (_data.id == selectUIItem.RuneId && (int)MyItems.instance().countForItem( _data.id ) == 0)
					{
						NullSelect();
						uiObj.Darken();
					}
				}
				
				// This block runs only on the fourth entry, so indices 0 to 3 exist. When the
				// previously selected item matches none of the first three entries, entry 3 is
				// considered. It clears the selection if none of it is owned, or otherwise loads
				// it into the slot.
				if (i == 3 && selectStrengthenDataItem != null)
				{
					bool isAllLastRuneItemRunOut = true;
					_data = null;
					for (int j = 0; j < 3; j++)
					{
						_data = levelData.itemList[j];
						if (selectStrengthenDataItem.RuneId == _data.id)
						{
							isAllLastRuneItemRunOut = false;
							break;
						}
					}					
					_data = levelData.itemList[3];
					if (_data != null)
					{
						if (isAllLastRuneItemRunOut)
						{
							if ( selectUIItem != null)
							if (selectUIItem.RuneId != _data.id)
						{
							if ( (int)MyItems.instance().countForItem( _data.id ) == 0 )
							{
								NullSelect();
								uiObj.Darken();
							}
							else 
							{
								selectUIItem.SetRowData(localData);
							}
						}
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			Global.Log( e.Message );
			Debug.LogWarning ("000000000000 UpdateMyStrengthenItems" + e.Message + e.StackTrace);
		}
	}
	
	/// <summary>
	/// Empties the selection slot, drops the highlighted item, animates the bar back to the base
	/// rate and hides the rune particle and both flashes.
	/// </summary>
	private void NullSelect()
	{
		Array data = new Array();
		data[0] = -1;
		data[1] = -1;
		data[2] = -1;	
		data[3] = -1;
		if ( selectUIItem == null)		return;
		selectUIItem.SetRowData(data);
		
		selectStrengthenDataItem = null;
		SetStrengthenSuccessRate(null);
		HideRuneEffect();
		benEHFlash.SetVisible( false );
		runeFlash.SetVisible( false );
	}
	
	/// <summary>
	/// Works as a toggle. Selecting the item that is already selected darkens it and clears the
	/// selection. Selecting another item darkens the old one, highlights the new one, copies it
	/// into the slot, updates the rate and shows the particle at the new item's list index together
	/// with the flashes.
	/// </summary>
	private void OnSelectItemFunction(object clickParam)
	{
		StrengthenItem uiObj = clickParam as StrengthenItem;
		
		if (null != selectStrengthenDataItem)
		{
			selectStrengthenDataItem.Darken();
			HideRuneEffect();
		}
		if ( (selectStrengthenDataItem == null) || (selectStrengthenDataItem != uiObj) )
		{
			selectStrengthenDataItem = uiObj;
			
			selectStrengthenDataItem.Hilighten();
			
			selectUIItem.Clone(uiObj);
			
			SetStrengthenSuccessRate(selectUIItem);
			ShowRuneSelectEffect(uiObj.GetIndexInList());
			benEHFlash.SetVisible( true );
			runeFlash.SetVisible( true );
		}
		else
			NullSelect();
	}
	
	
	/// <summary>
	/// Highlights the clicked item and previews its rate with the flare. Unlike
	/// OnSelectItemFunction, it does not copy the item into the selection slot.
	/// </summary>
	private void OnClickStrengthenItem(object clickParam)
	{
		PlaySelectItemAnim();
		
		StrengthenItem uiObj = clickParam as StrengthenItem;
		
		if (uiObj == null)		return;
		//Rest the previouse stuff if it exists
		if (null != selectStrengthenDataItem)
			selectStrengthenDataItem.Darken();
		
		selectStrengthenDataItem = uiObj;
		selectStrengthenDataItem.Hilighten();
		
		SetStrengthenSuccessRate(uiObj);
	}
	
	/// <summary>
	/// With no table row, the rate is 0. With no item, the bar animates to the base rate. With an
	/// item, the target is min(showRate/10000 + base, 1). For example, a base of 0.3 and a showRate
	/// of 2500 give 0.55, and the plates then move 38.5 units each. Changes below 0.001 are
	/// skipped. At maximum level the rate is 0.
	/// </summary>
	private void SetStrengthenSuccessRate(StrengthenItem uiObj)
	{
		// Get base rate
		var levelData = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetArmLevelData( data.GDSID, data.SkillLevel );

		if ( levelData == null )
			successRateBar.SetCurValue( 0f );
		else if (null == uiObj)
		{
			AdvancedValueAnim.StartAnim( successRateBar, successRateBar.GetCurValue(), levelData.bShowRate, new DelegateCallable(( float curVal ) => successRateBar.SetCurValue( curVal )) ,
			                            new CallableAction(() => successRateBar.SetCurValue( levelData != null ? levelData.bShowRate : 0f ))  );
		}
		else
		{
			int itemId = uiObj.GetHammerId();
			if ( null == data || data.IsMaxLevel )
			{
				successRateBar.SetCurValue( 0f );
				return;
			}
			for (int i = 0; i < levelData.itemList.Count; i ++)
			{
				if( null == levelData )
					return;
				
				var _data = levelData.itemList[i];
				if( null == _data )
				{
					continue;
				}
				if (_data.id == itemId)
				{
					int itemPrecent = _data.showRate;
					float curRate = successRateBar.GetCurValue();
					float tarRate = Mathf.Min(itemPrecent / 10000.0f + levelData.bShowRate, 1.0f);
					if( Mathf.Abs( curRate - tarRate ) < 0.001f )
						return;
					AdvancedValueAnim.StartAnim( successRateBar, curRate, tarRate, new DelegateCallable(( float currVal ) => successRateBar.SetCurValue( currVal )) , 
					                            new CallableAction(() => successRateBar.SetCurValue( tarRate )) );
					
					float curMoveX = stovePlateMoveMax * curRate;
					float tarMoveX = stovePlateMoveMax * tarRate;
					AdvancedValueAnim.StartAnim( stoveLeftPlate, curMoveX, tarMoveX, new DelegateCallable(( float currMoveVal ) => { stoveLeftPlate.rect.x = stoveLeftPlateStartX - currMoveVal; stoveRightPlate.rect.x = stoveRightPlateStartX + currMoveVal; }) , 
					                            new CallableAction(() => { stoveLeftPlate.rect.x = stoveLeftPlateStartX - tarMoveX; stoveRightPlate.rect.x = stoveRightPlateStartX + tarMoveX; }) );
					
					break;
				}
			}
		}
	}
	

	
	/// <summary>
	/// Marks the request as sent and records the hammer before sending. fromLv and toLv are the
	/// current level and the level above it.
	/// </summary>
	private void UnityNetReqStrengthen( int strengthenItemUniqId, int hammerItemId, int costHammerCnt, int costItemId, int costItemCnt,  int costGems )
 	{
		Hashtable parameters = new Hashtable();
		
		parameters.Add("enUniqId", strengthenItemUniqId);
		parameters.Add("itemId", hammerItemId);
		parameters.Add("type", "items");
		parameters.Add("cid", GameMain.instance().getCurCityId());
		parameters.Add("fromLv", data.SkillLevel);
		parameters.Add("toLv", data.SkillLevel + 1);
		
		protocolState = protocolStateSended;
		currHammerItemId = hammerItemId;
		
		UnityNet.ReqGearStrengthen(parameters,
			ReqStrengthenOk, ReqStrengthenError);
	}
	
	/// <summary>
	/// Stores the reply and compares the returned level with the local one to choose the trail
	/// timing. The ring effect is removed.
	/// </summary>
	private void ReqStrengthenOk(HashObject result)
	{
		Global.Log("ReqStrengthenOk");
		
		protocolState = protocolStateResponseOk;
		protocolResult = result;

		int lvbefore = data.SkillLevel;
		int lvAfter = Global.INT32(result["currentLevel"]);
		ShowLineParticle1( lvbefore != lvAfter );
		if( null != ringParticleIns )
			Destroy( ringParticleIns );
	}
	
	/// <summary>
	/// Builds a reply with ok set to false so the shared handling can run, unlocks the tab, handles
	/// the reply at once and shows the error text localized from the error code.
	/// </summary>
	private void ReqStrengthenError(string msg, string errorCode)
	{
		Global.Log("ReqStrengthenError.errorCode:" + errorCode + " and errorMsg:" + msg);
		
		protocolState = protocolStateResponseFail;
		
		Hash hash = new Hash();
		hash.Add("ok", false);
		hash.Add("errorCode", errorCode);
		hash.Add("errorMsg", msg);
		protocolResult = new HashObject(hash);
		if( null != ringParticleIns )
			Destroy( ringParticleIns );
		HideRingParticle();
		OnResponseServer();
		string localizeErr = fortress.Data.getArString( "Error.err_" + errorCode );
		ErrorMgr.instance().PushError( string.Empty, localizeErr );
	}
	
	/// <summary>
	/// Runs only while ArmMenu is the current menu, and otherwise returns without clearing
	/// anything. On ok it consumes the selected rune and the charged gems and items, then applies
	/// the new level. An unchanged level shows the failed result, refreshes the Arm and returns the
	/// state to none. A raised level shows the next level's result, and ShowNumAnim resets the
	/// state later.
	/// </summary>
	private void OnResponseServer()
	{
		ArmMenu curMenu = MenuMgr.getInstance().GetCurMenu() as ArmMenu;
		if ( null == curMenu )		return;
		if (protocolState == protocolStateResponseOk && protocolResult != null)
		{
			if (selectUIItem.RuneId != -1)
			{
				selectUIItem.SubtractRune();	
			}
			
			int costGems = Global.INT32(protocolResult["costGems"]);
			
			if (costGems > 0)
			{
				// Passes true to SubtractGems when the reply has no world-gem flag or the flag is
				// false.
				bool isWorldGems = (protocolResult["isWorldGem"] == null
					|| object.Equals(protocolResult["isWorldGem"].Value, false));
				Payment.instance().SubtractGems(costGems, isWorldGems);
			}
			
			if (!object.Equals(protocolResult["costItemCnt"], null))
			{
				int costItemId = Global.INT32(protocolResult["costItemId"]);
				
				int costItemCnt = Global.INT32(protocolResult["costItemCnt"]);
				
				if (costItemCnt > 0)
					MyItems.instance().subtractItem(costItemId, costItemCnt);
			}
			
			//记录之前的等级
			int last = data.SkillLevel;
			
			//change arm skill
			data.SkillLevel = Global.INT32(protocolResult["currentLevel"]);
			
			int might = 0;
			if (last == data.SkillLevel)
			{
				might = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetStrengthenMight(data.GDSID, last, false);
				ShowResultPage(last, might, false);
				Data = data;
				protocolState = protocolStateNone;
				SoundMgr.instance().PlayRelativeToGear( Constant.GearSoundName.LevelUpGearFail );			
			}
			else
			{
				might = SELSAREN.DataTable.GearLevelUpDataTable.GetInstance().GetStrengthenMight(data.GDSID, last, true );
				ShowResultPage(last + 1, might, true);
			}
			GameMain.instance().seedUpdate( false );
		}
		else if (protocolState == protocolStateResponseFail)
		{
			protocolState = protocolStateNone;
		}
		
		protocolResult = null;
		currHammerItemId = -1;
		StopSelectItemAnim();
		if( RuntimePlatform.IPhonePlayer != Application.platform )
			curMenu.isBack = true;
	}

    #region button skillbutton

    /// <summary>
    /// Registers the info button as its own touchable at Z order 1000. Its touch area is 15 units
    /// larger on each side, so a 40x40 button responds within 70x70.
    /// </summary>
    private void InitSkillButton()
    {
        skillButton.Init();
        skillButton.OnClick = new Action(OnSkillButtonClick);
        skillButton.mystyle.normal.background = TextureMgr.instance().LoadTexture( "icon_i", TextureType.TEXTURE1 );
        skillButton.SetName("skillbutton");
        
        skillButton.SetZOrder(1000);
        skillButton.TouchRect = new Rect(skillButton.rect.x - 15, skillButton.rect.y - 15,
            skillButton.rect.width + 30, skillButton.rect.height + 30);
		GestureManager.Instance().RegistTouchable(skillButton);
    }

    private void OnSkillButtonClick()
    {
		MenuMgr.instance.PushMenu( "SkillInformationMenu", SkillInformationMenu.MenuType.Strenthen, "trans_horiz" );
    }
    
    private void UpdateSkillButton()
    {
        skillButton.Update();
    }
    
    private void DrawSkillButton()
    {
        skillButton.Draw();
    }

	#endregion
	#region region HelpLabel

	/// <summary>
	/// The first tip fades its alpha from 0 to 1 once. The second stays at 1 and repeats 0 times,
	/// so it is shown steady. Both use an acceleration of π/16.
	/// </summary>
	private void InitHelp()
	{
		tipHelp.Init();
		tipHelp.From = 0.0f;
		tipHelp.To = 1.0f;
		tipHelp.Times = 1;
		tipHelp.Accelerate = 3.1415926f / 16.0f;
		tipHelp.txt = fortress.Data.getArString("Gear.HelpForge");
		tipHelp.alphaEnable = true;
		tipHelp.alpha = 0;
		
		tipHelp2.Init();
		tipHelp2.From = 1.0f;
		tipHelp2.To = 1.0f;
		tipHelp2.Times = 0;
		tipHelp2.Accelerate = 3.1415926f / 16.0f;
		tipHelp2.txt = fortress.Data.getArString("Gear.UpgradeTip");
		tipHelp2.SetVisible(true);
	}
	
	private void UpdateHelp()
	{
		tipHelp.Update();
		tipHelp2.Update();
	}
	
	private void DrawHelp()
	{
		tipHelp.Draw();
		tipHelp2.Draw();
	}
	#endregion
}
