/*
 * Draws and animates a knight's equipment panel with Unity's immediate-mode GUI: body and slot
 * backgrounds, one gear item per arm slot, stat labels and an optional mount widget. Init must run
 * first to build the draw order, label textures, gear array and mount button. After that, Update
 * runs each frame: it animates pulses and the flash, syncs the gear items with the knight's Arms
 * through SwitchItem, and resyncs the mount. Draw renders everything inside the panel's rect in a
 * fixed layering order. Callers drive the slot highlight through ShowHilightSlotAnim,
 * Step2NextSlotAnim and Step3NextSlotAnim, which share the step, curAlpha and flash fields that
 * UpdateItems advances.
 */
using System;
using UnityEngine;

using Boo.Lang;
using UnityScript.Lang;
using fortress.DataClasses.Mount;
using fortress;
using fortress.Controllers.Mount;
using fortress.Views.Common;

[System.Serializable]
public class KnightPanel : UIObject
{
    private Knight knight = null;

    public Label knightOutsideStatus;
    
    public Label nakedKnight = null;

    public Label head = null;
    public Label hoodLeftBg = null;
    public Label hoodRightBg = null;
    public Label swordSlotBg = null;
    public Label shieldSlotBg = null;
    public Label ringSlotBg1 = null;
    public Label ringSlotBg2 = null;

    public Label darkBlockBg = null;   
    public Label leftConor = null;
    public Label rightConor = null;

    public Label Left = null;
    public Label hand = null;
    public Label leftEdge = null;
    public Label rightEdge = null;
    /// <summary>
    /// Indexed by slot position (arm category minus one), the same index used for items and
    /// drawSequence; DrawItems and InitNullTransitItems read it, so it must cover every slot.
    /// </summary>
    public Rect[] KnightArmDestinations = null;
    /// <summary>
    /// Optional per-slot hit areas handed to new gear items in SwitchItem; positions beyond its
    /// length are left without one.
    /// </summary>
    public Rect[] KnightArmSensingArea = null;

    public GeneralIcon photo = null;
    public Label level = null;
    public Label attack = null;
    public Label life = null;
    public Label troop = null;
    public Label troopTxt  = null;
	public Label tactical = null;
    public Label tacticalTxt = null;

    public Label leveltxt = null;
    public Label attacktxt = null;
    public Label lifetxt = null;

	public Button	detail = null;

	public Label swordSlotIcon = null;
    public Label shieldSlotIcon = null;
    public Label ring1SlotIcon = null;
    public Label ring2SlotIcon = null;
    public Label hoodSlotIcon = null;
    
    public Label activeSlotIcon = null;
    /// <summary>
    /// Current pulse alpha of activeSlotIcon, bounced between minSlotIconAlpha and 1 by UpdateItems
    /// and applied as GUI alpha in Draw.
    /// </summary>
    private float curSlotIconAlpha = 0f;
    public float minSlotIconAlpha = 0f;  
    public float slotIconAlphaSpeed = 1.5f;
    private int slotIconAlphaDir = 1;
    private bool showActiveSlotIcon = false;
    
    public Button leftArrow = null;
    public Button rightArrow = null;

    public Label[] lightEdges = null;
    private float curlightAlpha = 0f;
    private int lightAlphaDir = 1;
    public float lightLinearRate = 0.6f;

    /// <summary>
    /// Per-slot rarity tint set by CheckLightEdge and passed with mats[i] when DrawLightEdges draws
    /// each edge.
    /// </summary>
    private Color[] lightEdgeColors = new Color[5];
    public RotateUI holdSlotLightBg = null;
    private LineGUIAnimation holdScaleLineAnim = null;
    /// <summary>
    /// Animation phase of the slot highlight: -1 idle after InitAnims, 0 set by ShowHilightSlotAnim
    /// (curAlpha pulses), 1 set by Step2NextSlotAnim (curAlpha fades out).
    /// </summary>
    private int step = -1;
    private float curAlpha = 1f;
    private float holdSlotBgScale = 1f;
    private int holdSlotBgDir = 1;
    private int step0Aldir = 1;
    /// <summary>
    /// Slot index chosen by ShowHilightSlotAnim from the arm category.
    /// </summary>
    private int curHoldBgIndex = 0;   
    public Rect[] holdSlotLightAreas = null;
    public bool flashShow = false;
    /// <summary>
    /// Rect the flash texture is drawn into; Step3NextSlotAnim starts it as a zero-size point and
    /// UpdateItems copies flashTargetRect into it on every frame while the flash is on.
    /// </summary>
    private Rect flashRect;
    private Rect flashTargetRect;
    private Texture flashWeaponImage = null;
    private float scaleflashVerW;
    private float scaleflashVerH;
    public float flashTimeScaleW = 0.3f;
    private Rect stabler;
    private float emissionRate = 0f;
    public Material mat = null;
    private float matAlpha = 0.1f;

	public float maxEmissionRate = 0f;
    public float emissionRateSpeed = 0f;

    public Material hilightBgMat1 = null;
    public Texture testTex = null;
    private bool showHilightBg = false;
    /// <summary>
    /// Arm category of the highlighted slot, boxed; ChangeBgHighState and Draw compare it with
    /// object.Equals against the ArmType constants.
    /// </summary>
    private object bgHilightId = null;
    private Rect targetRect;
    private float curHilightRate;
    public float bgHilightSpeed = 0f;
    public float MaxbgHilight = 0f;

    private Texture testTexColone = null;
    public Material CloneHilightBgMat1 = null;
    private Rect testTexCloneRect;

    /// <summary>
    /// 1 while the flash emission is rising, -1 once it has reached maxEmissionRate and falls.
    /// </summary>
    private int hilightDir = 0;
    private float hilightPlusV = 0f;
    private float hilightMinusV = 0f;


    public Button mountBtn = null;
    public Label mountBg = null;
    public Label mountSlotIcon = null;
    public Label mountIcon = null;
    public Label mountRareLab = null;
    public Label mountHungryEff = null;
    public UIObjectAlphaTween mountHungryEffAni = null;
    public Label mountFrame = null;
    public SimpleButton mountIconBtn = null;
    
    /// <summary>
    /// Mount cached for the current knight; UpdateMount compares its uniqueId with the knight's
    /// equipped uid to detect a change.
    /// </summary>
    public MountItem mEquipMount;
    /// <summary>
    /// Level of mEquipMount at last refresh, -1 when no mount is cached; CheckMountLvChange
    /// compares against it.
    /// </summary>
    public int mMountLv = -1;
	
    /// <summary>
    /// Slot indices in drawing order, filled by InitDrawSequence; later entries are drawn over
    /// earlier ones.
    /// </summary>
    private int[] drawSequence = null;
    
    /// <summary>
    /// Blank placeholder items drawn while the FTE check in InitNullTransitItems is not yet
    /// complete.
    /// </summary>
    private GearScrollViewItem[] transitItems = null;

    /// <summary>
    /// One gear item per slot index, null for an empty slot; filled and replaced by SwitchItem and
    /// emptied by DestroyItem.
    /// </summary>
    private GearScrollViewItem[] items = null;
    
    public Shader lightShader = null;
	public Material[] mats = null;

    private void InitItems() { items = new GearScrollViewItem[Constant.Gear.ArmCategoryNumber]; }	
    
    /// <summary>
    /// Per-frame animation step: refreshes each gear item's hold alpha, then advances the highlight
    /// alpha, the flash and the active-icon pulse by Time.deltaTime so speed does not depend on
    /// frame rate.
    /// </summary>
    private void UpdateItems() {
	
		for(int i=0; i<items.get_length(); ++i)
		{
			GearScrollViewItem iData = items[i] as GearScrollViewItem;
			if( iData!=null && iData.TheArm!=null ){
				iData.UpdateHoldAlpha();
			}      
   	    }
   	    // Phase 1 fades curAlpha out at 4 per second, so from 1 it reaches 0 in about a quarter
   	    // second and then stops changing.
   	    if(step == 1) {  
			if(curAlpha > 0) {
			    curAlpha -= 4 * Time.deltaTime;
			}
   	    }else if(step == 0) {
   	    	// Phase 0 bounces curAlpha between about 0.6 and 1 at 0.6 per second; the direction
   	    	// flips only after a bound is crossed, so the value can overshoot slightly.
   	    	if(curAlpha > 1f) {  
   	    		step0Aldir = -1;
			}else if(curAlpha < 0.6f) {  
				step0Aldir = 1;   					
			}
			curAlpha += Time.deltaTime*step0Aldir*0.6f;
   	    }
   	    
     	if(flashShow) {
			// Emission rises faster than it falls: with emissionRateSpeed 1 and flashTimeScaleW
			// 0.3 it climbs at about 3.33 per second, and after reaching maxEmissionRate it drops
			// at 1 per second.
			if(hilightDir > 0) {
				emissionRate += (emissionRateSpeed/flashTimeScaleW)*Time.deltaTime;
				if(emissionRate >= maxEmissionRate) {
					hilightDir = -1;
				}   		
			}else{
				emissionRate -= emissionRateSpeed*Time.deltaTime;
			}
   	    	// The shader alpha keeps growing by 1.3 per second for as long as the flash is shown;
   	    	// the FlashShow setter resets it to 0.1.
   	    	matAlpha += 1.3f *Time.deltaTime;
   	    	mat.SetFloat("_MyFloat",emissionRate); 
   	    	mat.SetFloat("_MyAlpha",matAlpha);   
   	    	flashRect = flashTargetRect;	
   	    }
   	    if(showActiveSlotIcon){
   	    	// Pulse between minSlotIconAlpha and 1; with the default speed 1.5 and a minimum of 0,
   	    	// one sweep from 1 to 0 takes about 0.67 seconds.
   	    	if(curSlotIconAlpha < minSlotIconAlpha) {  
				slotIconAlphaDir = 1;   					
			}else if(curSlotIconAlpha > 1f) {  
   	    		slotIconAlphaDir = -1;
			}	
   	    	curSlotIconAlpha += slotIconAlphaSpeed*Time.deltaTime*slotIconAlphaDir;   	    	
   	    } 
    }

    /// <summary>
    /// Any value goes through Convert.ToBoolean; every set also restarts the material alpha at 0.1.
    /// </summary>
    public virtual object FlashShow {
    	set{
    		flashShow = Convert.ToBoolean(value);
    		matAlpha = 0.1f;
    	}
    }

    /// <summary>
    /// Turns every placeholder icon back on so that CheckSlotIconShow, called during DrawItems, can
    /// hide only the occupied slots in this frame.
    /// </summary>
    private void EnableAllSlotTex() {
    	swordSlotIcon.SetVisible(true);
    	shieldSlotIcon.SetVisible(true);
    	ring1SlotIcon.SetVisible(true);
    	ring2SlotIcon.SetVisible(true);
    	hoodSlotIcon.SetVisible(true);
    }

    /// <summary>
    /// Draws gear items in drawSequence order at their destination rects, so the layering is fixed
    /// regardless of slot index. The hand is drawn straight after the sword-slot position is
    /// handled, putting it above the sword and any earlier items but under the later ones. The loop
    /// runs over items' length, so drawSequence must have at least that many entries.
    /// </summary>
    private void DrawItems() {
    	EnableAllSlotTex();
 	    if(items == null){
	    	items = new GearScrollViewItem[Constant.Gear.ArmCategoryNumber];   	   
   	    }    	
		for(int i=0; i<items.get_length(); ++i)
		{
			int k = drawSequence[i];
			if( items[k] == null ){
				continue;
			}else{
				CheckSlotIconShow(items[k]);
				items[k].SetRect(KnightArmDestinations[k]);
			    items[k].Draw();
			}
			if(k == Constant.ArmType.Sword-1) {
			    DrawHand();
			}
   	    }
    }

    /// <summary>
    /// Hides the placeholder icon of the slot this item occupies; the category-to-icon pairing is
    /// taken exactly from these branches, so Pants clears hoodSlotIcon, Helmet ring1SlotIcon and
    /// Armer ring2SlotIcon.
    /// </summary>
    private void CheckSlotIconShow(GearScrollViewItem data) {
    	int k = data.TheArm.Category;   
   	    if(k == Constant.ArmType.Sword) {
   	    	swordSlotIcon.SetVisible(false);
   	    }else if(k == Constant.ArmType.Pants) {
   	    	hoodSlotIcon.SetVisible(false);
   	    }else if(k == Constant.ArmType.Helmet) {
   	    	ring1SlotIcon.SetVisible(false);
   	    }else if(k == Constant.ArmType.Shield) {
   	    	shieldSlotIcon.SetVisible(false);
   	    }else if(k == Constant.ArmType.Armer) {
   	    	ring2SlotIcon.SetVisible(false);
   	    }
    }

    /// <summary>
    /// Applies the highlight for the slot in bgHilightId. param sets the visibility of that slot's
    /// background and placeholder, the active icon takes the placeholder's rect and active texture,
    /// and testTex/targetRect receive the texture and rect that Draw paints with hilightBgMat1. An
    /// id matching no branch changes nothing but the two shader flags.
    /// </summary>
    private void ChangeBgHighState(bool param) {
		// Reset both reverse flags first so that only the shield branch leaves hilightBgMat1
		// reversed.
		hilightBgMat1.SetFloat("_IfReverse",0);
		CloneHilightBgMat1.SetFloat("_IfReverse", 1);
		object k =bgHilightId;
   	    if(object.Equals(k,Constant.ArmType.Sword)) {			
			swordSlotIcon.SetVisible(param);
			swordSlotBg.SetVisible(param);

			activeSlotIcon.rect = swordSlotIcon.rect;
			activeSlotIcon.mystyle.normal.background = swordSlotIcon.mystyle.active.background;
  
	        testTex = swordSlotBg.mystyle.normal.background;
			targetRect = swordSlotBg.rect;
   	    }else if(object.Equals(k,Constant.ArmType.Shield)) {
   	    	shieldSlotBg.SetVisible(param);
			shieldSlotIcon.SetVisible(param);
			activeSlotIcon.rect = shieldSlotIcon.rect;
			activeSlotIcon.mystyle.normal.background = shieldSlotIcon.mystyle.active.background;				
			testTex = shieldSlotBg.mystyle.normal.background;
   	    	targetRect = shieldSlotBg.rect;
	        // Mirrors the rect horizontally: for x 10 and width 50 it becomes width -50 at x 60,
	        // so the texture is drawn flipped over the same area.
	        targetRect.width = targetRect.width*(-1);       	        
	        targetRect.x = targetRect.x - targetRect.width;
	        
			hilightBgMat1.SetFloat("_IfReverse",1);
   	    }else if(object.Equals(k,Constant.ArmType.Helmet)) {
			ring1SlotIcon.SetVisible(param);
			ringSlotBg1.SetVisible(param);
			
			activeSlotIcon.rect = ring1SlotIcon.rect;
			activeSlotIcon.mystyle.normal.background = ring1SlotIcon.mystyle.active.background;
   	    	testTex = ringSlotBg1.mystyle.normal.background;
			targetRect = ringSlotBg1.rect;
   	    }else if(object.Equals(k,Constant.ArmType.Armer)) {
   	    	ring2SlotIcon.SetVisible(param);
			ringSlotBg2.SetVisible(param);

			activeSlotIcon.rect = ring2SlotIcon.rect;
			activeSlotIcon.mystyle.normal.background = ring2SlotIcon.mystyle.active.background;			
			testTex = ringSlotBg2.mystyle.normal.background;
   	    	targetRect = ringSlotBg2.rect;
   	    }else if(object.Equals(k,Constant.ArmType.Pants)) {
			hoodRightBg.SetVisible(param);
			hoodLeftBg.SetVisible(param);
			hoodSlotIcon.SetVisible(param);
			
			activeSlotIcon.rect = hoodSlotIcon.rect;
			activeSlotIcon.mystyle.normal.background = hoodSlotIcon.mystyle.active.background;
   	    	// The hood uses two halves: the left one goes into testTex/targetRect and the right
   	    	// one into the clone texture and rect, mirrored the same way and drawn with
   	    	// CloneHilightBgMat1.
   	    	testTex = hoodLeftBg.mystyle.normal.background;
   	    	testTexColone = hoodRightBg.mystyle.normal.background;
			targetRect = hoodLeftBg.rect;
			testTexCloneRect = hoodRightBg.rect;
	        testTexCloneRect.width = testTexCloneRect.width*(-1);       	        
	        testTexCloneRect.x = testTexCloneRect.x - testTexCloneRect.width;
   	    }
    }

    /// <summary>
    /// Store the id before enabling the highlight, because ShowHilightBg's setter calls
    /// ChangeBgHighState, which reads bgHilightId.
    /// </summary>
    public virtual object BgHilightId {
   	    set{
   	    	bgHilightId = value;
   	    	ShowHilightBg = true;
   	    }
    }
    /// <summary>
    /// The slot background is shown with the inverse value, so while the animated highlight is
    /// drawn the static background and placeholder are hidden, and turning it off brings them back.
    /// It also restarts the active-icon pulse at full alpha.
    /// </summary>
    public virtual object ShowHilightBg {
   	    set{	
   	    	showHilightBg = Convert.ToBoolean(value);
   	    	ChangeBgHighState(!showHilightBg);   
   	    	ShowActiveSlotIcon = showHilightBg;   	    	
   	    }
    }

    /// <summary>
    /// Shows the slot's edge glow only when an arm is equipped and records its rarity color; an
    /// empty slot gets the color for rarity 0.
    /// </summary>
    private void CheckLightEdge(int position,Arm arm){
		if(position < 0 || position > items.get_length()) {
	      return;
		}     	
    	Label lightEdge = lightEdges[position];
    	if(lightEdge == null ) return;
    	lightEdge.SetVisible(arm!=null);
    	int rareLevel = 0;
    	if(arm != null ) rareLevel = arm.Rare;
    	lightEdgeColors[position] = GearManagerCommon.GetRareColor(rareLevel);
    }
    
    /// <summary>
    /// Keeps items[position] in step with the knight's arm for that slot. A null arm pops over any
    /// existing item and empties the slot. An equal arm returns early, so the per-frame calls from
    /// UpdateKnight do not recreate items. A different arm replaces the old item after popping it
    /// over. Each real change ends with a stat refresh.
    /// </summary>
    private void SwitchItem(int position,Arm arm) {
    	if(position < 0 || position > items.get_length()) {
	      return;
		}
 	    if(items == null){
	    	items = new GearScrollViewItem[Constant.Gear.ArmCategoryNumber];   	   
   	    }
		if(arm == null){
		    if(items[position] != null){
			   items[position].OnPopOver();
			   DisplayChanged(knight);
		    }
			items[position] = null;
			return;
		}
    	if(items[position] == null){
    		
		    // New items get their sensing area below, but their rect only when DrawItems next
		    // runs.
		    items[position] = GearItems.Instance().CreateKnightArmItem(arm);
		    
	    }else{
	    	if(object.Equals(items[position].TheArm,arm))
	    		return;
	    	items[position].OnPopOver();
			items[position]  = GearItems.Instance().CreateKnightArmItem(arm);
	    }

		if(KnightArmSensingArea != null && KnightArmSensingArea.get_length() > position && position >= 0) {
		    	items[position].SensingArea = KnightArmSensingArea[position];
		}  
		DisplayChanged(knight);
    }

    /// <summary>
    /// Pops over every existing gear item and empties its slot; UpdateKnight refills the slots on
    /// the next frame for the current knight.
    /// </summary>
    private void DestroyItem()
    {
    	if(items == null){
	    	items = new GearScrollViewItem[Constant.Gear.ArmCategoryNumber];   	   
   	    }    	
		for(int i=0; i<items.get_length(); ++i)
		{			
			if( items[i] == null ){
				continue;
			}
			items[i].OnPopOver();
			items[i] = null;
   	    }
    }
    
    /// <summary>
    /// Setting a knight refreshes the stats for the new value first. Only when it differs from the
    /// current one are the old gear items destroyed, the field replaced and the mount reloaded.
    /// Reassigning the same knight only refreshes the labels.
    /// </summary>
    public virtual Knight TheKnight {
		get{ return knight; }
		set{
			if(value != null) DisplayChanged(value);
			if(OnKnightChanged(knight, value) == true) {
			    knight = value;
			    // A null knight loads no mount, so InitMount receives 0 and clears it.
			    this.InitMount(knight != null ? knight.GetEquipMountUid() : 0);
			}
		}
    }
    
    /// <summary>
    /// Fills the photo and the level, attack, life, troop and tactical labels from the managers; a
    /// value of 0 or less hides its label. The tactical and outside-status lookups read
    /// knight.KnightID and knight.CityID, so callers pass a non-null knight.
    /// </summary>
    private void DisplayChanged(Knight knight) {
    	int cityID = GameMain.instance().getCurCityOrder();
		this.photo.InitKnightData( knight );
    	if(leveltxt != null) 
		leveltxt.txt = string.Empty + GearManager.Instance().GetKnightLevel(knight); 
    	  	
    	if (attacktxt != null) { 
    		int knightAttack = GearManager.Instance().GetKnightAttack(knight , null); 
	    	if( knightAttack > 0 ){ 
	    		attacktxt.SetVisible( true );
	    		attacktxt.txt = knightAttack.ToString(); 
	    	}else
	    		attacktxt.SetVisible( false ); 
    	} 
    	
        if (lifetxt != null) {
        	int knightLife = GearManager.Instance().GetKnightLife(knight , null);
       		if( knightLife > 0 ){
        		lifetxt.SetVisible( true );
        		lifetxt.txt = knightLife.ToString();
        	}else
        		lifetxt.SetVisible( false );
    	}

    	if (troopTxt != null) {
    		int troop = GearManager.Instance().GetKnightTroop(knight);
    		if( troop > 0 ){
    			troopTxt.SetVisible( true );
    			troopTxt.txt = string.Empty + troop;
    		}else
    			troopTxt.SetVisible( false );
    	}
		
	    if(tacticalTxt != null){
	    	int tacticalCapacity = General.instance().GetTacticalCapacity(knight.KnightID);
    		if( tacticalCapacity > 0 ){
    			tacticalTxt.SetVisible(true);
    			tacticalTxt.txt = string.Empty + tacticalCapacity;
    		}else
    			tacticalTxt.SetVisible( false );
	    }
        
		// A status of 1 hides the outside notice and 10 shows it; any other value leaves its
		// current visibility and text as they were.
		if(knightOutsideStatus != null){
			int status = General.instance().getGeneralStatus(knight.CityID, knight.KnightID);
			if(status == 1){
				knightOutsideStatus.SetVisible(false);
			}else if(status == 10){
				knightOutsideStatus.SetVisible(true);
				knightOutsideStatus.txt = Data.getArString("Gear.HeroOutOfCity");
			}
		}
    }

    /// <summary>
    /// Reports whether the knight differs (by object.Equals) and, if so, clears the gear items tied
    /// to the old one.
    /// </summary>
    private bool OnKnightChanged(Knight o, Knight n) {
		bool changed = false;
		if(!object.Equals(o,n))
		{
			changed = true;
			this.DestroyItem();
		}
		return changed;
    }

    private bool canClickDetail = true;
    public virtual object CanClickDetail{
    	set{ canClickDetail = Convert.ToBoolean(value); }
    }
    /// <summary>
    /// Sets up the optional detail button; each Init re-enables clicking.
    /// </summary>
    private void InitDetail(){   
    	if( detail == null )
    		return;
    	canClickDetail = true;
    	detail.Init();
    	detail.txt = Data.getArString("Common.Gear");    	
		detail.OnClick = new Action(ClickDetail);
    }

    private void ClickDetail()
    {
    	 if( !canClickDetail ) return;
         MenuMgr.instance.PushMenu("KnightInformationPopMenu", null, "trans_pop");
    }

    /// <summary>
    /// Order matters: drawSequence must exist before InitNullTransitItems reads it, and InitAnims
    /// turns the flash off through the FlashShow setter.
    /// </summary>
    public override void Init() {
		this.InitNakedNight();
		this.InitKnightArmDestinations();
        this.InitDrawSequence();
        this.InitLabels();  
        this.InitDetail();	
		this.InitItems();
		this.InitNullTransitItems();
		this.InitAnims();    
		this.InitMountModel();  
    }

    private void InitAnims() {
    	step = -1;
    	FlashShow = false;
    }

    /// <summary>
    /// Assigns the property icon textures and a shared dark background to the value labels; level,
    /// attack, life, attacktxt and lifetxt are required, troop and tactical ones are optional. The
    /// light-edge pulse starts at 0.5 and rising.
    /// </summary>
    private void InitLabels() {
    	level.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(0);
    	attack.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(1);
    	life.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(2);
    	if(troop!=null) troop.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(3);
    	if(tactical!=null) tactical.mystyle.normal.background = ItemPropertyKind.GetTextureByKind(11);
    	attacktxt.setBackground("Pve_black",TexturePath.UI_PVE);
    	lifetxt.setBackground("Pve_black",TexturePath.UI_PVE);
    	if(troopTxt!=null) troopTxt.setBackground("Pve_black",TexturePath.UI_PVE);
    	if(tacticalTxt!=null) tacticalTxt.setBackground("Pve_black",TexturePath.UI_PVE);

        lightAlphaDir = 1;
        curlightAlpha = 0.5f;
        
        if(leftArrow==null || rightArrow==null) return;

    	showActiveSlotIcon = false;
    }

    /// <summary>
    /// Slot indices in drawing order, used by DrawItems, UpdateKnight and InitNullTransitItems.
    /// </summary>
    private void InitDrawSequence() { drawSequence = new int[]{ 1, 0, 4, 2, 3 }; }
    /// <summary>
    /// Setting it also restarts the pulse at alpha 1, so the icon always begins fully opaque.
    /// </summary>
    public virtual bool ShowActiveSlotIcon {
    	get{ return showActiveSlotIcon; }
    	set{
    		UnityEngine.Debug.Log("000000 ShowActiveSlotIcon");
    		showActiveSlotIcon = value;
    		curSlotIconAlpha = 1f;
    	}
    }	

    /// <summary>
    /// Without a nakedKnight label the hand is not initialized either; otherwise both get their
    /// textures from the gear texture path.
    /// </summary>
    private void InitNakedNight() {
    	if(nakedKnight == null) return;
    	nakedKnight.Init();
    	hand.Init();
    	
    	hand.mystyle.normal.background = TextureMgr.instance().LoadTexture("Hand", TexturePath.GEAR);
		nakedKnight.mystyle.normal.background = TextureMgr.instance().LoadTexture("body", TexturePath.GEAR);
    }
    private Rotate hoodRotateEffect=null;
    private Rotate shieldRotateEffect=null;
    public Rect hoodRightRect;
    public Rect shieldRightRect;
    private void InitRotateItems(){
    	hoodRotateEffect = new Rotate();
    	shieldRotateEffect = new Rotate();
    	
    	hoodRightBg.rect = hoodRightRect;
    	shieldSlotBg.rect = shieldRightRect;
    		  
    	hoodRotateEffect.init(hoodRightBg,2,0,0,-90);
    	hoodRotateEffect.playEffect();
    	shieldRotateEffect.init(shieldSlotBg,2,0,0,-90);
    	shieldRotateEffect.playEffect();
    }
    private void InitKnightArmDestinations() {
    }

    /// <summary>
    /// Same array as KnightArmDestinations, indexed by arm category minus one.
    /// </summary>
    public virtual Rect[] Destinations {
		get { return KnightArmDestinations; }
    }
    
    /// <summary>
    /// The mount controls are set up only when mountBtn exists; mountIconBtn is assumed present
    /// with it.
    /// </summary>
    private void InitMountModel() {
    	if( mountBtn == null ) return;	
    	mountBtn.Init();
    	mountBtn.txt = Data.getArString("Mount.MountBtn");
    	mountBtn.OnClick = new Action(ClickMountBtn);
    	mountIconBtn.OnClick = new Action(OnClickMountIcon);  	
    }
    
    /// <summary>
    /// Resets the cached level, then looks up the mount by uid when a knight is set. A found mount
    /// shows its tile icon (the name comes from the GDS entry for its id and level) and hides the
    /// empty-slot icon; no mount or no knight shows the empty slot. It then notifies listeners and
    /// refreshes the stats.
    /// </summary>
    private void InitMount(int mountUid) {
    	mMountLv = -1;
    	if(knight != null) {
    		mEquipMount = MountManager.Instance.GetMountByUniqueId(mountUid);
    		if (mEquipMount != null) {
    			mMountLv = mEquipMount.level;
    			mountIcon.useTile = true;
    			mountIcon.tile.spt = TextureMgrCS.instance().MountsSpt();   
				MountGDS.ItemMountGDS mountGds = MountGDS.Instance.GetMountGDS(mEquipMount.mountId,mEquipMount.level); 	
				if (mountGds != null) mountIcon.TileName = mountGds.iconPic;
				mountIcon.SetVisible(true);
				mountSlotIcon.SetVisible(false);
			} else {
				mountIcon.SetVisible(false);
				mountSlotIcon.SetVisible(true);
			}
    	}else {
    		mEquipMount = null;
    		mountIcon.SetVisible(false);
    		mountSlotIcon.SetVisible(true);
    	}
    	MenuMgr.instance.sendNotification("UpdateKnightInfo", null);
    	if(knight != null ) DisplayChanged(knight);
    }
    
    /// <summary>
    /// Reloads the mount when the knight has one equipped but none is cached, or the cached uid
    /// differs. For example, after an unequip the cached uid no longer matches, IsEquipMount is
    /// false, and InitMount(0) clears the widget.
    /// </summary>
    private void UpdateMount() {
    	if(knight != null && (mEquipMount == null && knight.IsEquipMount() || 
    		mEquipMount!=null && mEquipMount.uniqueId != knight.GetEquipMountUid())) {
    		if (knight.IsEquipMount()) {
    			InitMount(knight.GetEquipMountUid());
    		}else {
    			InitMount(0);
    		}      	
    	}
    	CheckMountIsHungry();
    	CheckMountLvChange();
    }
    
    /// <summary>
    /// Runs every frame, so the hungry effect follows the cached mount's IsHungry; no mount means
    /// no effect.
    /// </summary>
    private void CheckMountIsHungry() {
    	if (mEquipMount != null ) {
    		if(mEquipMount.IsHungry) {
    			ShowMountHungryEff(true);
    		}else {
    			ShowMountHungryEff(false);
    		}
    	}else {
    		ShowMountHungryEff(false);
    	}
    }
    
    /// <summary>
    /// Acts only on a change of state: showing starts the tween from the beginning only when it is
    /// not already running and visible, so per-frame calls do not restart it. Each real change also
    /// refreshes the stats.
    /// </summary>
    private void ShowMountHungryEff(bool show) {
    	if(show && (!mountHungryEffAni.enabled || !mountHungryEff.isVisible())) {
    		mountHungryEff.SetVisible(true);
    		mountHungryEffAni.ResetToBeginning();
    		mountHungryEffAni.Play();
    		if(knight != null) DisplayChanged(knight);
    	}
    	if(!show && (mountHungryEffAni.enabled || mountHungryEff.isVisible())) {
    		mountHungryEff.SetVisible(false);
    		mountHungryEffAni.enabled = false;
    		if(knight != null) DisplayChanged(knight);
    	}
    }
    
    /// <summary>
    /// Refreshes the stats once when the cached mount's level changes, then records the new level
    /// so the next frame does not repeat it.
    /// </summary>
    private void CheckMountLvChange() {
    	if(mEquipMount != null && mMountLv != mEquipMount.level) {
    		if(knight != null ) DisplayChanged(knight);
    		mMountLv = mEquipMount.level;
    	}
    }
    
    /// <summary>
    /// Opens the mount detail pane for the cached mount, marked so that unequipping from it can pop
    /// a menu.
    /// </summary>
    private void OnClickMountIcon() {
    	if(mEquipMount == null) return;
    	MountDetailPopMenuData data = new MountDetailPopMenuData();
    	data.mountUid = mEquipMount.uniqueId;
    	data.unEquipWillPopMenu = true;
    	MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.MountDetailPop,data);
    }
    
    /// <summary>
    /// When the CheckHaveBuilding(17) check fails, a one-button confirm dialog is shown whose OK
    /// calls BlockGestureInput(2); otherwise the race pane opens with the knight's id, or 0 when no
    /// knight is set.
    /// </summary>
    private void ClickMountBtn() {
    	if( !GUICommon.Instance.CheckHaveBuilding(17) ) {
    		GameObject go = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
    		ConfirmDialogCS confirm = go.GetComponent<ConfirmDialogCS>();
    		confirm.HaveRightBtn(false);
    		confirm.OkDelegation = ()=>GUICommon.Instance.BlockGestureInput(2);
    		confirm.SetContent(NGUIMediator.GetLocalizedString("RequirePop.Stable"));
		}else {
    		MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.HorseRacePopMenu,knight == null ? 0 : knight.KnightID,true);
		}
    }
    
    /// <summary>
    /// Animate first, then sync gear items with the knight's arms, then resync the mount.
    /// </summary>
    public override void Update() {
    	UpdateItems();
    	UpdateKnight();
    	UpdateMount();
    }    
    
    public virtual void SetArrowAlpha(float left, float right) {
    	if(leftArrow==null || rightArrow==null)
    		return;
    	leftArrow.alpha = left;
    	rightArrow.alpha = right;
    }
    
    /// <summary>
    /// Draws the placeholder icons at 60% alpha, then restores the GUI alpha it found; the local
    /// curAlpha shadows the field.
    /// </summary>
    public virtual void DrawSlotIcons() {
    	float orialAlpha = GUI.color.a;
    	float curAlpha = 0.6f;
    	Color color = GUI.color;
    	color.a = curAlpha;
    	GUI.color = color;
    	
		swordSlotIcon.Draw();
		shieldSlotIcon.Draw();
		ring1SlotIcon.Draw();
		ring2SlotIcon.Draw();
		hoodSlotIcon.Draw();

    	curAlpha = orialAlpha;

    	color = GUI.color;
    	color.a = curAlpha;
    	GUI.color = color;
    }

    /// <summary>
    /// Everything is drawn inside a group, so child rects are relative to this panel's rect. The
    /// layering runs from the highlight texture and slot backgrounds, through blank items, edge
    /// glows, the pulsing active icon, gear items and placeholders, then stats, buttons and the
    /// mount widget, with the flash texture on top.
    /// </summary>
    public override int Draw() {
		if(!visible) return 0;
        GUI.BeginGroup(this.rect);
   	    if(showHilightBg){
   			Graphics.DrawTexture(targetRect,testTex,hilightBgMat1);
   			// Only the hood highlight has a second, mirrored half.
   			if(object.Equals(bgHilightId,Constant.ArmType.Pants))
   			{
   				Rect clonerect = new Rect(targetRect.x + targetRect.width,targetRect.y,targetRect.width,targetRect.height);
   				Graphics.DrawTexture(testTexCloneRect,testTexColone,CloneHilightBgMat1);
   			}
   	    }
        DrawSlotBgs();
        DrawNullTransitItems();        
        DrawLightEdges();
      
	    // The pulse alpha is applied to the active icon alone, and the previous alpha is put back
	    // afterwards.
	    if(showActiveSlotIcon){
 	    	float orialAlpha = GUI.color.a;
    		float curAlpha = curSlotIconAlpha;    		
    		Color color = GUI.color;
    		color.a = curAlpha;
    		GUI.color = color;
			
			activeSlotIcon.Draw();
    		
    		curAlpha = orialAlpha;
    		color = GUI.color;
    		color.a = curAlpha;
    		GUI.color = color;
	    }
	    
        DrawItems();
        DrawSlotIcons();
        
        photo.Draw();
	    level.Draw();
	    leveltxt.Draw();
	    attacktxt.Draw();
	    lifetxt.Draw(); 
	    if(leftArrow!=null && rightArrow!=null) {
      	    leftArrow.Draw();      	
            rightArrow.Draw();	
		}
		
		if(troopTxt != null)troopTxt.Draw();
		if(tacticalTxt != null) tacticalTxt.Draw();
	    attack.Draw();
	    life.Draw();
	    if(troop != null) troop.Draw();
	    if(tactical != null) tactical.Draw();
	    
	    if(detail!=null) detail.Draw(); 
	    
	    // Mount widgets are drawn only when the mount system switch is on; the icon, hungry effect
	    // and rare label need a cached mount. GUI.color is set to white afterwards rather than to
	    // its earlier value.
	    if(MountManager.Instance.MountSysSwitchOn) {
	    	if(mountBg != null) mountBg.Draw();
	    	if(mountSlotIcon != null) mountSlotIcon.Draw();
	    	if(mEquipMount != null) {
		    	if(mountIcon != null) mountIcon.Draw();
		    	if(mountHungryEff != null) {
		    		GUI.color = Color.red;
		    		mountHungryEff.Draw();
		    		GUI.color = Color.white;
		    	}
		    }
	    	if(mountFrame != null) mountFrame.Draw();
	    	if(mEquipMount != null) {
	    		GUI.color = MountContants.GetRareLvColor(mEquipMount.rareLv);
	    		if(mountRareLab != null) mountRareLab.Draw();
	    		GUI.color = Color.white;
	    	}
	    	if(mountBtn != null) mountBtn.Draw();
	    	if(mountIconBtn != null) mountIconBtn.Draw();
	    }
	    
	    if(knightOutsideStatus != null) knightOutsideStatus.Draw();
	    
		// The flash needs its material and an image set by Step3NextSlotAnim.
		if(flashShow && mat!=null && flashWeaponImage!=null) {
			Graphics.DrawTexture(new Rect(flashRect.x,flashRect.y,flashRect.width,flashRect.height),flashWeaponImage,mat);
		}
        GUI.EndGroup();
        return 0;
   }

	/// <summary>
	/// Turns the hold-alpha state on or off for every gear item whose arm shares the given item's
	/// category.
	/// </summary>
	public virtual void HalfAlphaKnightGearImage(GearScrollViewItem item,bool param) {
		if(item==null || item.TheArm==null)
			return;
        for(int i=0; i<items.get_length(); ++i)
		{
			GearScrollViewItem iData = items[i] as GearScrollViewItem;
			if( iData!=null && iData.TheArm!=null ){
				if(iData.TheArm.Category == item.TheArm.Category){
					iData.SetHoldKnightAlphaEnable(param);
				}
			}      
   	    }
    }
    
    /// <summary>
    /// Starts the highlight for the item's slot: BgHilightId switches the highlight on, matching
    /// gear is dimmed, phase 0 begins at alpha 1, and curHoldBgIndex is chosen by category; any
    /// other category keeps the previous index.
    /// </summary>
    public virtual void ShowHilightSlotAnim(GearScrollViewItem item) {
 	    BgHilightId = item.TheArm.Category;
        HalfAlphaKnightGearImage(item,true); 	    
 	    holdSlotBgDir = 1;
 	    holdSlotBgScale = 1f;
 	    step = 0;
 	    curAlpha = 1f;
   	    int k = item.TheArm.Category;
	    if(k == Constant.ArmType.Sword) {
		    curHoldBgIndex = 0;
        }else if(k == Constant.ArmType.Pants) {
	        curHoldBgIndex = 1;
        }else if(k == Constant.ArmType.Helmet) {
                curHoldBgIndex = 2;
        }else if(k == Constant.ArmType.Shield) {
	        curHoldBgIndex = 3;
        }else if(k == Constant.ArmType.Armer) {
	        curHoldBgIndex = 4;
        }
    }
    
    /// <summary>
    /// Hides the highlight and starts phase 1, which fades curAlpha from 1 to 0.
    /// </summary>
    public virtual void Step2NextSlotAnim() {
		ShowHilightBg = false;
		curAlpha = 1f;    
 	    step = 1;   
    }

    /// <summary>
    /// Starts the flash centered on the item's slot. For a destination of (100, 200, 80, 60) the
    /// center is (140, 230); a 128x96 icon gives a target of (76, 182, 128, 96), and with no
    /// background texture the size falls back to 140x140. The flash begins as a zero-size rect at
    /// the center and takes the target size on the next UpdateItems.
    /// </summary>
    public virtual void Step3NextSlotAnim(GearScrollViewItem item) {
 	    // Arm categories start at 1 while Destinations starts at 0.
 	    Rect pos = Destinations[item.TheArm.Category - 1];
		float centralX = pos.x + pos.width/2;
		float centralY = pos.y + pos.height/2;
    	
		pos.x = pos.x + pos.width/2;
		pos.y = pos.y + pos.height/2;
		pos.width = 0;
		pos.height = 0;
		stabler = pos;
		flashRect = stabler;
		FlashShow = true;

		float srcImageWidth = 0;
		float srcImageHeight = 0;
		
		if(item.lblIcon.mystyle.normal.background != null) {
			flashWeaponImage =  item.lblIcon.mystyle.normal.background;
			srcImageWidth = flashWeaponImage.width;
			srcImageHeight = flashWeaponImage.height;
		}else {
			srcImageWidth = 140;
			srcImageHeight = 140;
		}
		flashTargetRect = new Rect(centralX - srcImageWidth/2,centralY - srcImageHeight/2,srcImageWidth,srcImageHeight);	
        // Emission restarts at 0.2 and rising; UpdateItems turns it around at maxEmissionRate.
        emissionRate = 0.2f;
        hilightDir = 1;
    }  
    
    private LineGUIAnimation LineAnimate(LineGUIAnimation lineAnimation,  Rect to, ICallable OnLineFinish, Vector3 move) {
		if(holdSlotLightBg == null) {  
			return null; 
		}   
        double duration = move.x;
        double delta = move.y;
        double startTime = move.z;
        Rect from = new Rect(holdSlotLightBg.rect);
        UIObject theObject = holdSlotLightBg;
        lineAnimation = GUIAnimationManager.Instance().CreateLineAnimation( OnLineFinish,  from, to, theObject );
        lineAnimation.SetDefault(true);
        lineAnimation.From = from;
        lineAnimation.To = to;
        ( ( IGUIAnimation )lineAnimation ).TheObject = theObject;
    	GUIAnimationManager.Instance().Start( ( IGUIAnimation )lineAnimation, duration, delta, startTime );
        return lineAnimation; 
    } 
    
    public virtual void DisapearHoldSlotAnim() {
    	ShowHilightBg = false;
    }
    
    /// <summary>
    /// Bounces curlightAlpha between about 0.5 and 1 at lightLinearRate per second, then draws each
    /// present edge with its own material and rarity color. mats must be at least as long as
    /// lightEdges.
    /// </summary>
    private void DrawLightEdges() {
        curlightAlpha += Time.deltaTime*lightAlphaDir*lightLinearRate;
        if(curlightAlpha > 1f) {  
			lightAlphaDir = -1;   					
		}else if(curlightAlpha < 0.5f) {  
			lightAlphaDir = 1;   					
		}
		for(int i=0;i<lightEdges.get_length();++i)
   	    if(lightEdges[i] != null){
    	   	Texture2D texture = lightEdges[i].mystyle.normal.background;
    	   	Rect rect =lightEdges[i].rect;
    	   	if(lightEdgeColors[i] != null && mats[i] != null) {
				lightEdges[i].DrawTex(rect, texture,mats[i],lightEdgeColors[i]);
    	   	}

   	    }
    }
 	
    /// <summary>
    /// Without edge labels only the bare knight body is drawn; otherwise the framed slot
    /// backgrounds are drawn in this order, later ones on top.
    /// </summary>
    public virtual void DrawSlotBgs() {
    	if( leftEdge == null ){
    		nakedKnight.Draw(); return;
    	}
	    leftEdge.Draw();
        rightEdge.Draw();
        head.Draw();
        hoodLeftBg.Draw();
        hoodRightBg.Draw();
        shieldSlotBg.Draw();
        swordSlotBg.Draw();
        leftConor.Draw();
        rightConor.Draw();
        ringSlotBg1.Draw();
        ringSlotBg2.Draw();
        darkBlockBg.Draw();  
    }

    public virtual void DrawHand() {
	   hand.Draw();
    }

    /// <summary>
    /// Each frame, matches every slot with the knight's arm at that index through SwitchItem and
    /// updates its edge glow. Indices come from drawSequence, so Arms must not be longer than
    /// drawSequence.
    /// </summary>
    private void UpdateKnight() {
  	    if(knight == null) {
		    return;
	    }
  	    Arm[] arms = knight.Arms;
   	    int count = arms.get_length();

		for(int i=0; i<count; ++i){
			int k = drawSequence[i];
		    SwitchItem(k,arms[k]);
		    CheckLightEdge(k,arms[k]);
		}
    }
    
  	/// <summary>
  	/// Blank items are built only while the FTE check is incomplete, one per drawSequence entry,
  	/// each placed at its slot's destination.
  	/// </summary>
  	private void InitNullTransitItems() {
  		if ( !ServiceLocator.GetNewFteMgr().IsAllFteCompleted ) {
			transitItems = new GearScrollViewItem[drawSequence.Length];
			GearItems.Instance().InitBlankItems();
			for( int i = 0; i < 5;++i ) {
				int k = drawSequence[i];
				transitItems[i] = GearItems.Instance().BlankArmItem[k];
				transitItems[i].SetRect(KnightArmDestinations[k]);
		    }
		}
    }
    
    /// <summary>
    /// transitItems exists only if the same check was incomplete when Init ran, so drawing depends
    /// on that flag not going from complete to incomplete afterwards.
    /// </summary>
    private void DrawNullTransitItems() {
		if( !ServiceLocator.GetNewFteMgr().IsAllFteCompleted ) {
			for( int i=0; i<transitItems.Length; ++i ) {  
		    	transitItems[i].Draw();
		    }
		}
	}

    /// <summary>
    /// Data that is not a Knight becomes null, which clears the panel through the TheKnight setter.
    /// </summary>
    public virtual void SetUIData(object data) { TheKnight = data as Knight; }
    
    /// <summary>
    /// Releases the child labels and every gear item, then destroys this panel through
    /// UIObject.TryDestroy.
    /// </summary>
    public override void OnPopOver() {
    	if(nakedKnight != null) nakedKnight.OnPopOver();
	    hand.OnPopOver();
	    photo.OnPopOver();
	    level.OnPopOver();
	    attack.OnPopOver();
	    life.OnPopOver();
	    leveltxt.OnPopOver();
	    attacktxt.OnPopOver();
	    lifetxt.OnPopOver();
	    if(knightOutsideStatus != null) knightOutsideStatus.OnPopOver();
	    DestroyItem();
	    UIObject.TryDestroy(this);
    }
}
