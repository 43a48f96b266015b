/*
 * Shows one buff as a list row: its current percent, the owned versus required item count, and a
 * claim button that plays a timed animation before exchanging items. SetRowData stores the
 * CityBufferStr, then Init resets every widget, derives the animation speeds, builds the two
 * materials and picks a city or troop content setting that fills in the name, title and buff
 * texture; UpdateData then fills the text from GodBuffData. A claim click sets runningAction, and
 * each Update then advances six phase-based animations that all read the timers reset in click.
 * The icon animation clears runningAction at about 3.2 seconds and calls exchange. While idle,
 * Update re-checks whether claim can be pressed and whether the max-level layout applies, and
 * Clear destroys the materials and digit labels that Init and buildValueAniArray create.
 */
using System;
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class GodBuffContent : ListItem
{
	public Label l_bg1;
	public Label des;
	public Label exp;
	public Label icon_bg;
	public GodBuffProgress icon_mid;
	public Label icon_top1;
	public Label icon_top2;
	public ItemPic item_icon;
	public Button item_btn;
	public Label progress_bg;
	public GodBuffProgress progress_mid;
	public GodBuffBlur progress_mid_high_light;
	public Label progress_top;
	public Button claim;
	public Label num;
	public Label num1;
	public Label num2;
	public Label num3;
	public Label num4;
	public Label num5;
	public Label item_bg;//物品按鈕光暈
	public GameObject valueTemplate;
	public Label[] valueAni;
	public Rect valueAniRect;
	/// <summary>
	/// Sent to mat1 as _MyFloat on every Draw; runFlareAnimation raises it from 0.7 to 1.25 and
	/// brings it back down to 0.7.
	/// </summary>
	public float flare = 0.7f;
	/// <summary>
	/// Each animation has a first phase from START to START+DURATION and a second phase from SECOND
	/// to SECOND+SEC_DURATION, in seconds since the claim click. These fields are static and so
	/// shared by every row, and Init turns them into per-row velocities, which means a later change
	/// only reaches rows initialised after it.
	/// </summary>
	[NonSerialized]
	public static float ANI_WEAK_START = 0.0f;
	[NonSerialized]
	public static float ANI_WEAK_DURATION = 1.0f;
	[NonSerialized]
	public static float ANI_WEAK_SECOND = 1.0f;
	[NonSerialized]
	public static float ANI_WEAK_SEC_DURATION = 1.0f;

	[NonSerialized]
	public static float ANI_HIGH_START = 0.0f;
	[NonSerialized]
	public static float ANI_HIGH_DURATION = 1.0f;
	[NonSerialized]
	public static float ANI_HIGH_SECOND = 1.0f;
	[NonSerialized]
	public static float ANI_HIGH_SEC_DURATION = 1.0f;

	/// <summary>
	/// With these values the icon bar fills over 0 to 2 s, holds until 2.7 s, then empties until
	/// 3.2 s, which is when the whole run ends.
	/// </summary>
	[NonSerialized]
	public static float ANI_ICON_START = 0.0f;
	[NonSerialized]
	public static float ANI_ICON_DURATION = 2.0f;
	[NonSerialized]
	public static float ANI_ICON_SECOND = 2.7f;
	[NonSerialized]
	public static float ANI_ICON_SEC_DURATION = 0.5f;

	[NonSerialized]
	public static float ANI_FLARE_START = 2.0f;
	[NonSerialized]
	public static float ANI_FLARE_DURATION = 0.5f;
	[NonSerialized]
	public static float ANI_FLARE_SECOND = 2.5f;
	[NonSerialized]
	public static float ANI_FLARE_SEC_DURATION = 0.2f;

	[NonSerialized]
	public static float ANI_CIRCLE_START = 2.0f;
	[NonSerialized]
	public static float ANI_CIRCLE_DURATION = 0.2f;
	[NonSerialized]
	public static float ANI_CIRCLE_SECOND = 2.2f;
	[NonSerialized]
	public static float ANI_CIRCLE_SEC_DURATION = 0.5f;

	[NonSerialized]
	public static float ANI_VALUE_START = 2.2f;
	[NonSerialized]
	public static float ANI_VALUE_DURATION = 0.2f;
	[NonSerialized]
	public static float ANI_VALUE_SECOND = 2.4f;
	[NonSerialized]
	public static float ANI_VALUE_SEC_DURATION = 0.3f;

	[NonSerialized]
	public static float ANI_PIC_DURATION = 1.0f;

	public float progress_weak_timer = 0.0f;
	public float progress_high_timer = 0.0f;
	public float icon_timer = 0.0f;
	public float flare_timer = 0.0f;
	public float circle_timer = 0.0f;
	public float value_timer = 0.0f;
	public float pic_timer = 0.0f;

	public bool isMinus = true;
	public bool isPicShake = false;

	public bool runningAction = false;
	public float curTime = 0.0f;

	public float progressVelocity = 0;
	public float progressVelocity2 = 0;

	public float progressAlphaVelocity = 0;
	public float progressAlphaVelocity2 = 0;

	/// <summary>
	/// Speed of the highlight blur sweep, in pixels per second.
	/// </summary>
	public float progressLightVelocity = 500;

	public float iconVelocity =  0;
	public float iconVelocity2 = 0;

	public float flareVelocity = 0;
	public float flareVelocity2 = 0;

	public float circleVelocity = 0;
	public float circleVelocity2 = 0;

	public float valueVelocity = 0;
	public float valueVelocity2 = 0;
	public GodBuffType buffType;

	public ICallable onClick;
	public ICallable isRunningAction;

	public Material mat1, mat2;
	public Texture2D tex1, tex2, tex3;
	public float circleAlpha = 0;
	public Rect circleRect;

	public CityBufferStr bufferData;

	private IContentSetting contentSetting;

	/// <summary>
	/// The as cast yields null for any other type, so the bufferType read on the next line would
	/// throw a NullReferenceException. Init must run before UpdateData because UpdateData relies on
	/// buffType and the widgets that Init resets.
	/// </summary>
	public override void SetRowData(object _data)
	{
		bufferData = _data as CityBufferStr;
		buffType = bufferData.bufferType;
		Init(buffType);
		UpdateData();

		claim.changeToBlue();
	}
	
	public override int Draw()
	{
		// The materials are refreshed every frame so that the flare and circle values changed in
		// Update appear on screen.
		mat1.SetFloat("_MyFloat",flare);
		mat2.SetFloat("_AlphaPower",circleAlpha);

		// Everything up to EndGroup is positioned relative to the row's rect, and widgets drawn
		// later appear on top of earlier ones.
		GUI.BeginGroup(rect);

		l_bg1.Draw();
		des.Draw();
		exp.Draw();
		progress_bg.Draw();
		progress_mid.Draw();
		progress_mid_high_light.Draw();
		progress_top.Draw();
		icon_mid.Draw();
		// icon_top1 and icon_top2 are hidden in Init, and here they only supply rects; the plate
		// and buff textures are drawn through mat1 whatever their visibility.
		Graphics.DrawTexture(icon_top1.rect,tex1,mat1);

		if (tex2 != null)
			Graphics.DrawTexture(icon_top2.rect,tex2,mat1);

		item_bg.Draw();
		
		item_icon.Draw();
		title.Draw();
		
		claim.Draw();
		
		num.Draw();
		num1.Draw();
		num2.Draw();
		num3.Draw();
		num4.Draw();
		num5.Draw();

		// The ring is always drawn, but its alpha stays at 0 unless the circle animation is
		// running.
		Graphics.DrawTexture(circleRect, tex3, mat2);

		// The digit labels are drawn only during a claim run, and item_btn comes after them so
		// that it is drawn on top.
		if(runningAction){
			for(int i = 0;i < valueAni.Length;++ i){
				valueAni[i].Draw();
			}	
		}
		item_btn.Draw();
		
		GUI.EndGroup();

		return 0;
	}
	
	public virtual void DrawBackground()
	{	}
	
	/// <summary>
	/// Restores the row to its pre-claim state, so it can be called again for a new buff type; it
	/// also replaces mat1 and mat2 with new materials.
	/// </summary>
	public virtual void Init(GodBuffType type)
	{
		buffType = type;
		// A nonzero stored flag makes the item glow visible, and Update then pulses it through
		// runPicAnimation.
		isPicShake = fortress.Data.GuardianItemShake() != 0 ? true : false;

		if(isPicShake)
			item_bg.SetVisible(true);
		else
			item_bg.SetVisible(false);

		item_bg.alpha = 0.2f;//物品廣背景閃動下限
		runningAction = false;
		// The two bars are set up with different arguments, 300 for the progress bar and 189 for
		// the icon. The 300 matches the horizontal travel that runWeakAnimation applies to the
		// progress bar.
		progress_mid.Init(1,300);
		icon_mid.Init(0,189);
		
		claim.EnableBlueButtonExt(true);
		num3.mystyle.normal.textColor = fortress.Global.RGB(256,256,256);
		
		claim.OnClick = new Action(click);
		item_btn.OnClick = new Action(clickItem);
		progress_mid.SetRatio(0);
		icon_mid.SetRatio(0);
		
		// The highlight starts invisible, and its blur starts at -40, just left of the thumb.
		progress_mid_high_light.thumb.alpha = 0;	
		progress_mid_high_light.blur.rect.x = -40;//物品高亮波動起始位置
		
		circleAlpha = 0;
		// This is the digit base rect; buildValueAniArray and runValueAnimation scale it, so at 4x
		// each digit is 96 by 120.
		valueAniRect = new Rect(525,214.8f,24,30);
		
		// Each velocity is the span of a phase divided by its duration, so the value moves across
		// that span in exactly that many seconds. For example, the flare uses 0.55 / 0.5 = 1.1 per
		// second, which takes it from 0.7 to 1.25.
		progressVelocity = 1.0f / ANI_WEAK_DURATION;
		progressVelocity2 = 1.0f / ANI_WEAK_SEC_DURATION;
		
		progressAlphaVelocity = 1.0f / ANI_HIGH_DURATION;
		progressAlphaVelocity2 = 1.0f / ANI_HIGH_SEC_DURATION;

		iconVelocity = 1.0f / ANI_ICON_DURATION;
		iconVelocity2 = 1.0f / ANI_ICON_SEC_DURATION;
		
		flareVelocity = 0.55f / ANI_FLARE_DURATION;
		flareVelocity2 = 0.55f / ANI_FLARE_SEC_DURATION;
		
		// The circle alpha goes from 0 to 0.1 in 0.2 s at 0.5 per second, and then its size grows
		// by 2 widths in 0.5 s, which is 4 per second, ending at 3x.
		circleVelocity = 0.1f / ANI_CIRCLE_DURATION;
		circleVelocity2 = 2.0f / ANI_CIRCLE_SEC_DURATION;
		
		// The digits fade in at 5 per second, and then their scale drops from 4 to 0 at about 13.3
		// per second.
		valueVelocity = 1.0f / ANI_VALUE_DURATION;
		valueVelocity2 = 4.0f / ANI_VALUE_SEC_DURATION;

		// The later settings win, so a row starts with claim disabled and the count in red; Update
		// replaces this every idle frame.
		claim.EnableBlueButtonExt(false);
		num3.mystyle.normal.textColor = fortress.Global.RGB(215,44,57);
		
		mat1 = new Material(Shader.Find("TestHilight"));
		mat1.SetFloat("_OpenFlare",0);
		
		mat2 = new Material(Shader.Find("TestHilightAlpha"));
		
		tex1 = TextureMgr.instance().LoadTexture("Textures/UI/PVE/godbuff_Plate") as Texture2D;
		mat1.SetFloat("_MyFloat",flare);

		tex3 = TextureMgr.instance().LoadTexture("Prefabs/Partical/ring03_01") as Texture2D;
		
		// These labels only hold rects for the textures drawn in Draw.
		icon_top2.SetVisible(false);
		icon_top1.SetVisible(false);
		
		claim.txt = fortress.Data.getArString("CityGuardian.BuffIncreaseBtn");
		num4.txt = fortress.Data.getArString("CityGuardian.MaxLevel");
		num5.txt = fortress.Data.getArString("CityGuardian.BuffReachedMaxLevel");
		
		claim.SetVisible(true);
		progress_bg.SetVisible(true);
		progress_mid_high_light.SetVisible(true);
		progress_mid.SetVisible(true);
		progress_top.SetVisible(true);
		item_icon.SetVisible(true);
		title.SetVisible(true);
		num3.SetVisible(true);
		num.SetVisible(true);
		
		item_btn.SetVisible(true);
		
		num4.SetVisible(false);
		num5.SetVisible(false);

		// City-category types get per-ID text, and every other category gets the troop mapping.
		// SetOwner must come before Init because every setter writes through owner.
		var category = GodBuffData.getInstance().GetCategoryByType( type );
		if( category == GodBuffData.BUFF_CATEGORY_CITY )
			contentSetting = new ContentSetting_CityBuff();
		else
			contentSetting = new ContentSetting_TroopBuff();

		contentSetting.SetOwner( this );
		contentSetting.Init( type );
	}

	#region CONTENT_SETTING
	/// <summary>
	/// Fills the row's name (num2), title (exp) and buff texture (tex2) for one type ID. Init calls
	/// SetBuffName, SetTitle and SetTextureByTypeID in that order, and the base versions leave the
	/// text untouched and load Textures/UI/PVE/buff plus the numeric type.
	/// </summary>
	[System.Serializable]
	private class IContentSetting
	{
		protected GodBuffContent owner;
		protected int typeID;

		public virtual void SetOwner(GodBuffContent owner)
		{
			this.owner = owner;
		}

		public virtual void Init(GodBuffType type)
		{
			typeID = (int)type;
			SetBuffName();
			SetTitle();
			SetTextureByTypeID();
		}

		protected virtual void SetBuffName()
		{}

		protected virtual void SetTitle()
		{}

		protected virtual void SetTextureByTypeID()
		{
			owner.tex2 = TextureMgr.instance().LoadTexture("Textures/UI/PVE/buff"+typeID) as Texture2D;
		}
	}

	/// <summary>
	/// Builds both localisation keys from the numeric type; for example, type 3 gives
	/// CityGuardian.BuffName3 and CityGuardian.CraftInSageTower3.
	/// </summary>
	[System.Serializable]
	private class ContentSetting_CityBuff : IContentSetting
	{
		protected override void SetBuffName()
		{
			owner.num2.txt = fortress.Data.getArString("CityGuardian.BuffName"+typeID);
		}

		protected override void SetTitle()
		{
			owner.exp.txt = fortress.Data.getArString("CityGuardian.CraftInSageTower"+typeID);
		}
	}

	/// <summary>
	/// Groups the twelve troop types two ways. The effect kind (attack, life, attack debuff or life
	/// debuff) picks the name, and the troop (rider, archer or footman) picks the title and
	/// texture.
	/// </summary>
	[System.Serializable]
	private class ContentSetting_TroopBuff : IContentSetting
	{
		/// <summary>
		/// Each title key is used for all four types of its troop, not only for the attack type.
		/// </summary>
		[NonSerialized]
		private static string title_rider_attack = "CityGuardian.MountedTroopBuff";
		[NonSerialized]
		private static string title_archer_attack = "CityGuardian.ArcherTroopBuff";
		[NonSerialized]
		private static string title_footman_attack = "CityGuardian.InfantryTroopBuff";

		/// <summary>
		/// Each switch returns on a match, so only one name is set. A type outside these twelve
		/// leaves num2 as it was.
		/// </summary>
		protected override void SetBuffName()
		{
			// 攻擊
			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK:
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK:
				owner.num2.txt = fortress.Data.getArString("CityGuardian.BuffName"+1);
				return;
			}

			// 防禦
			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_LIVE:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE:
				owner.num2.txt = fortress.Data.getArString("CityGuardian.BuffName"+2);
				return;
			}

			// 攻擊壓制
			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK_DEBUFF:
				owner.num2.txt = fortress.Data.getArString("Gear.EquipmentAttributeAtkdebuff");
				return;
			}

			// 生命壓制
			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_LIVE_DEBUFF:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE_DEBUFF:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE_DEBUFF:
				owner.num2.txt = fortress.Data.getArString("Gear.EquipmentAttributeLifdebuff");
				return;
			}
		}

		/// <summary>
		/// For a type outside the twelve listed, title stays empty, and it is still passed to
		/// getArString.
		/// </summary>
		protected override void SetTitle()
		{ 
			string title = string.Empty;

			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK:
			case (int)GodBuffType.GB_EQU_RIDER_LIVE:
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_RIDER_LIVE_DEBUFF:
				title = title_rider_attack;
				break;
			
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE:
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE_DEBUFF:
				title = title_archer_attack;
				break;
				
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE_DEBUFF:
				title = title_footman_attack;
				break;
			}

			owner.exp.txt = fortress.Data.getArString(title);
		}

		/// <summary>
		/// Every type of the same troop shares one picture, buff5, buff6 or buff7. An unmatched
		/// type keeps 0 and loads buff0.
		/// </summary>
		protected override void SetTextureByTypeID()
		{
			int buff_pic = 0;

			switch( typeID ){
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK:
			case (int)GodBuffType.GB_EQU_RIDER_LIVE:
			case (int)GodBuffType.GB_EQU_RIDER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_RIDER_LIVE_DEBUFF:
				buff_pic = 5;
				break;
			
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE:
			case (int)GodBuffType.GB_EQU_ARCHER_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_ARCHER_LIVE_DEBUFF:
				buff_pic = 6;
				break;
				
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_ATTACK_DEBUFF:
			case (int)GodBuffType.GB_EQU_FOOT_MAN_LIVE_DEBUFF:
				buff_pic = 7;
				break;
			}
			Debug.Log( typeID+ "SSSS "+buff_pic );
			owner.tex2 = TextureMgr.instance().LoadTexture("Textures/UI/PVE/buff"+buff_pic) as Texture2D;
		}
	}
	#endregion CONTENT_SETTING


	/// <summary>
	/// reduce is the number of items one claim consumes, and reduceMark is the count shown when the
	/// click happened; runIconAnimation counts num3 down from one to the other.
	/// </summary>
	public int reduce = 0;
	public int reduceMark = 0;

	/// <summary>
	/// Makes the end-of-phase work in runValueAnimation run only once per claim run.
	/// </summary>
	bool mark = false;

	/// <summary>
	/// Starts a claim run. The onClick callback is invoked first, and Update then drives the
	/// animations until runIconAnimation clears runningAction. pic_timer is not reset, so the item
	/// glow keeps pulsing on its own cycle.
	/// </summary>
	public virtual void click()
	{
		claim.changeToGrey();
		//模擬減數字
		if(onClick != null)
			onClick.Call(new object[0]);
		
		runningAction = true;
		
		progress_weak_timer = 0;
		progress_high_timer = 0;
		icon_timer = 0;
		flare_timer = 0;
		circle_timer = 0;
		value_timer = 0;
		
		for(int i = 0;i < valueAni.Length;++ i){
			valueAni[i].SetVisible(true);
			valueAni[i].alpha = 0;
		}
		
		// Example: if num3 shows 12 and the formula is 10, then reduce is 10 and reduceMark is 12,
		// so the count animates from 12 to 2.
		reduce = fortress.Global.INT32(GodBuffData.getInstance().getItemFormula(buffType));//reduce number
		reduceMark = fortress.Global.INT32(num3.txt);
		
		// This replaces the valueAni labels changed just above with new ones for the next buff
		// value.
		buildValueAniArray();
	}
	
	/// <summary>
	/// Needs a building of type 20 in the first city; without it, only an error message is pushed.
	/// </summary>
	public virtual void clickItem()
	{
		//物品使用
		//城內物品按鍵
		int firstPos = GameMain.instance().GetFirstCityId();
		if ( !Building.instance().hasBuildingbyType( firstPos, 20) ){
			ErrorMgr.instance().PushError(string.Empty,fortress.Data.getArString("MessagesModal.BuildGuardian"));	
		}else{
			// Using the item clears the stored shake flag as well as the local one, so the glow
			// stays off on later Init calls too.
			isPicShake = false;
			fortress.Data.SetGuardianItemShake(0);
			item_bg.SetVisible(false);
			item_bg.alpha = 1;
			MenuMgr.instance.PushMenu("ItemDescDialog",GodBuffData.getInstance().getItemID(buffType),"trans_pop");
		}
	}
	
	/// <summary>
	/// Builds one label per character of the next buff value, each one textured from
	/// Textures/UI/icon/ plus that character. For example, "10" makes two labels, and the old
	/// labels are destroyed first so that none are left behind.
	/// </summary>
	public virtual void buildValueAniArray()
	{
		string value = null;
		
		value = GodBuffData.getInstance().getNextItemBufValue(buffType);//value="10"
		
		for(int o = 0;o < valueAni.Length;++ o){
			GameObject.Destroy(valueAni[o].gameObject);
		}
		
		char[] c = value.ToCharArray();
		
		valueAni = new Label[c.Length];
		for(int k = 0;k < c.Length;++ k){
			// Each label needs a Label component on valueTemplate. The digits sit side by side at
			// 4x size, so with the base rect from Init the second digit starts at 525 + 96 = 621.
			valueAni[k] = (Instantiate(valueTemplate) as GameObject).GetComponent("Label") as Label;
			//y值微调20100903
			valueAni[k].rect = new Rect(valueAniRect.x+k*valueAniRect.width*4,valueAniRect.y,valueAniRect.width*4,valueAniRect.height*4);
			valueAni[k].mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/"+ c[k]) as Texture2D;
			valueAni[k].alpha = 0;
		}
	}
	
	/// <summary>
	/// Writes the row's text from GodBuffData and bufferData; num3 and num together read like
	/// "2/10".
	/// </summary>
	public override void UpdateData()
	{
		string itemNumText = null;
		string formulaText = null;//物品個數與物品需求個數:2/10
		
		string des_str = null;//buffValue%
		
		string title_str = null;//物品名稱
		
		itemNumText = string.Empty + GodBuffData.getInstance().getItemNum(buffType);
		formulaText = string.Empty + "/" + GodBuffData.getInstance().getItemFormula(buffType);
		
		// des shows the current percent, and runValueAnimation replaces it with the next value
		// once the claim run reaches that point.
		des_str = string.Empty + bufferData.bufferPer + "%";
		
		title_str = fortress.Data.getArString("itemName.i" + GodBuffData.getInstance().getItemID(buffType));
		
		item_icon.SetId(fortress.Global.INT32(GodBuffData.getInstance().getItemID(buffType) ));
		
		num3.txt = itemNumText;
		this.num.txt = formulaText;
		des.txt = des_str;
		title.txt = title_str;
		
		// Switching to the max-level layout cannot be undone here; only Init makes the hidden
		// widgets visible again.
		if(GodBuffData.getInstance().isBuffMax(buffType))
			showMaxlevel();
	}
	
	/// <summary>
	/// Destroys what this row created: both materials and the digit label objects.
	/// </summary>
	public override void Clear()
	{
		GameObject.Destroy(mat1);
		GameObject.Destroy(mat2);
		
		for(int i = 0;i < valueAni.Length;++ i){
			GameObject.Destroy(valueAni[i].gameObject);
		}
	}
	
	
	public override void Update()
	{
		// The item glow pulses independently of the claim run.
		if(isPicShake) runPicAnimation();

		// During a run, each animation moves its own timer forward by the same deltaTime, so all
		// six stay in step with the click.
		if(runningAction)//點擊claim按鈕
		{
			runWeakAnimation();//progress debuff bar白光
			runHighAnimation();//progress buff bar高亮波動
			runIconAnimation();//物品Icon從lv3-->lv2物品減少
			runFlareAnimation();//物品iconTexture閃動
			runCircleAnimation();//A-OK亮ICON miss出現一圈ICON
			runValueAnimation();//道具受減數值
		}else{
			// If the isRunningAction callback returns true, the claim-state and max-level checks
			// are skipped for this frame.
			if(isRunningAction != null){
				if(Boo.Lang.Runtime.RuntimeServices.ToBool(isRunningAction.Call(new object[0])))
					return;
			}

			int itemNum = fortress.Global.INT32(GodBuffData.getInstance().getItemNum(buffType));
			int formula = fortress.Global.INT32(GodBuffData.getInstance().getItemFormula(buffType));

			// Claim can be pressed only when the owned count covers a nonzero requirement. For
			// example, 12/10 enables it, while 3/10 or 0/0 disables it and turns the count red.
			if ( itemNum >= formula && formula != 0 ) {
				claim.EnableBlueButtonExt(true);
				num3.mystyle.normal.textColor = fortress.Global.RGB(255,255,255);
			}else{
				claim.EnableBlueButtonExt(false);
				num3.mystyle.normal.textColor = fortress.Global.RGB(215,44,57);
			}
		
			if(GodBuffData.getInstance().isBuffMax(buffType))
				showMaxlevel();
		}
		
	}
	
	public virtual void showMaxlevel()
	{
		claim.SetVisible(false);
		progress_bg.SetVisible(false);
		progress_mid_high_light.SetVisible(false);
		progress_mid.SetVisible(false);
		progress_top.SetVisible(false);
		item_icon.SetVisible(false);
		title.SetVisible(false);
		num3.SetVisible(false);
		num.SetVisible(false);

		item_bg.SetVisible(false);
		item_btn.SetVisible(false);
		
		num4.SetVisible(true);
		num5.SetVisible(true);
	}
	
	/// <summary>
	/// The glow alpha goes up at 0.7 per second from 0.2 to 0.9 over one duration, comes back down
	/// over the next, and then the cycle restarts. For example, at 0.5 s or at 1.5 s the alpha is
	/// 0.55.
	/// </summary>
	public virtual void runPicAnimation()
	{
		float v2 = 0.7f / ANI_PIC_DURATION;//物品廣背景閃動上限
		
		pic_timer += Time.deltaTime;
		
		if(pic_timer <= ANI_PIC_DURATION)
			item_bg.alpha = 0.2f + v2 * pic_timer;
		else if(pic_timer <= ANI_PIC_DURATION+ANI_PIC_DURATION)
			item_bg.alpha = 0.9f - v2 *(pic_timer-ANI_PIC_DURATION);//物品廣背景閃動下限
		else
		{
			pic_timer = 0;
			item_bg.alpha = 0.2f;//物品廣背景閃動下限
		}
	}

	/// <summary>
	/// The second-phase test comes first, so at exactly 1 s it wins. The bar fills over 0 to 1 s,
	/// then drains over 1 to 2 s while its x moves from 130 to 430, and after that it rests at x
	/// 130 and empty.
	/// </summary>
	public virtual void runWeakAnimation()
	{
		progress_weak_timer += Time.deltaTime;
		
		if(progress_weak_timer >= ANI_WEAK_SECOND && 
		   progress_weak_timer <= ANI_WEAK_SECOND + ANI_WEAK_SEC_DURATION)
		{		
			progress_mid.SetRatio(1-progressVelocity2 * (progress_weak_timer - ANI_WEAK_SECOND));
			progress_mid.rect.x =  130+ progressVelocity2 * (progress_weak_timer - ANI_WEAK_SECOND)*300;
		}
		else if(progress_weak_timer >= ANI_WEAK_SECOND + ANI_WEAK_SEC_DURATION)
		{
			progress_mid.rect.x = 130;
			progress_mid.SetRatio(0);
		}
		else if(progress_weak_timer >= ANI_WEAK_START && 
		   progress_weak_timer <= ANI_WEAK_START + ANI_WEAK_DURATION)
		{
			progress_mid.SetRatio(progressVelocity * (progress_weak_timer - ANI_WEAK_START));
		}
	}
	
	/// <summary>
	/// The thumb fades in over 0 to 1 s and out over 1 to 2 s, with the blur held at -40, and after
	/// that it stays hidden.
	/// </summary>
	public virtual void runHighAnimation()
	{
		progress_high_timer += Time.deltaTime;
		
		if(progress_high_timer >= ANI_HIGH_SECOND && 
		   progress_high_timer <= ANI_HIGH_SECOND+ANI_HIGH_SEC_DURATION)
		{		
			progress_mid_high_light.blur.rect.x = -40;
			progress_mid_high_light.thumb.alpha = 1 - progressAlphaVelocity2 * (progress_high_timer - ANI_HIGH_SECOND);
		}
		else if(progress_high_timer >= ANI_HIGH_SECOND + ANI_HIGH_SEC_DURATION)
		{
			progress_mid_high_light.thumb.alpha = 0;
			progress_mid_high_light.blur.rect.x = -40;
		}
		else if(progress_high_timer >= ANI_HIGH_START && 
		   progress_high_timer <= ANI_HIGH_START+ANI_HIGH_DURATION)
		{
			progress_mid_high_light.thumb.alpha = progressAlphaVelocity * (progress_high_timer - ANI_HIGH_START);
		}
		else if(progress_high_timer >= ANI_HIGH_START+ANI_HIGH_DURATION)
		{
			// This branch is reached only while the timer is past START+DURATION but before
			// SECOND. The blur then slides right and wraps back to -40 once it passes thumb width
			// + 40.
			progress_mid_high_light.thumb.alpha = 1;
			//高亮波動設置物品高亮波動
			progress_mid_high_light.blur.rect.x = progress_mid_high_light.blur.rect.x+progressLightVelocity*Time.deltaTime ;//高亮波動設置物品高亮波動
			if(progress_mid_high_light.blur.rect.x >= progress_mid_high_light.thumb.rect.width + 40)
			{
				progress_mid_high_light.blur.rect.x = -40;
			}
		}
	}
	
	/// <summary>
	/// Branch order matters here: between 2 and 2.7 s, only the last branch matches, and it holds
	/// the final count.
	/// </summary>
	public virtual void runIconAnimation()
	{
		icon_timer += Time.deltaTime;
		
		if(icon_timer >= ANI_ICON_SECOND && 
		   icon_timer <= ANI_ICON_SECOND + ANI_ICON_SEC_DURATION)
		{		
			icon_mid.SetRatio(1-iconVelocity2 * (icon_timer - ANI_ICON_SECOND));
			icon_mid.thumb.alpha = 1 - iconVelocity2 * (icon_timer - ANI_ICON_SECOND);
		}
		else if(icon_timer >=ANI_ICON_SECOND + ANI_ICON_SEC_DURATION)
		{
			// This runs only once, because clearing runningAction stops Update from calling the
			// animations. exchange is called after the visuals have finished, and the next idle
			// Update re-checks the claim state.
			num3.txt = string.Empty+(reduceMark - reduce);
			
			runningAction = false;
			reduce = 0;
			
			icon_mid.thumb.alpha = 1;
			GodBuffData.getInstance().exchange((int)buffType);
		}
		else if(icon_timer >= ANI_ICON_START &&
		   icon_timer <= ANI_ICON_START + ANI_ICON_DURATION)
		{
			icon_mid.SetRatio(iconVelocity * (icon_timer - ANI_ICON_START));
			
			int i = fortress.Global.INT32(num3.txt);
			
			// The count drops linearly over the 2 s first phase. For example, with reduceMark 12
			// and reduce 10, it shows 12 - 1 × 0.5 × 10 = 7 at 1 s.
			i = (int)( reduceMark - (icon_timer - ANI_ICON_START) * iconVelocity * reduce );
			// The clamp keeps the count from going below the final value.
			if(i < reduceMark - reduce)
				i = reduceMark - reduce;
			
			num3.txt = string.Empty+i;
		}
		else if(icon_timer >= ANI_ICON_START)
		{
			num3.txt = string.Empty+(reduceMark - reduce);
		}
	}
	
	/// <summary>
	/// Nothing changes before 2 s. The flare then rises from 0.7 to 1.25 with _OpenFlare on until
	/// 2.5 s, falls back by 2.7 s, and turns _OpenFlare off.
	/// </summary>
	public virtual void runFlareAnimation()
	{
		flare_timer += Time.deltaTime;
		
		if(flare_timer >= ANI_FLARE_SECOND && 
		   flare_timer <= ANI_FLARE_SECOND+ANI_FLARE_SEC_DURATION)
		{		
			flare = 1.25f - flareVelocity2 * (flare_timer - ANI_FLARE_SECOND);
		}
		else if(flare_timer >= ANI_FLARE_SECOND + ANI_FLARE_SEC_DURATION)
		{
			mat1.SetFloat("_OpenFlare",0);
			flare = 0.7f;
		}
		else if(flare_timer >= ANI_FLARE_START && 
		   flare_timer <= ANI_FLARE_START+ANI_FLARE_DURATION)
		{
			mat1.SetFloat("_OpenFlare",1);
			flare = 0.7f +  flareVelocity * (flare_timer - ANI_FLARE_START);
		}
		else if(flare_timer >= ANI_FLARE_START+ANI_FLARE_DURATION)
		{
			flare = 1.25f;
		}
	}
	
	/// <summary>
	/// Nothing changes before 2 s. The ring fades to 0.1 alpha by 2.2 s, grows until 2.7 s, and is
	/// then hidden and reset to its base rect.
	/// </summary>
	public virtual void runCircleAnimation()
	{
		circle_timer += Time.deltaTime;
		
		if(circle_timer >= ANI_CIRCLE_SECOND && 
		   circle_timer <= ANI_CIRCLE_SECOND+ANI_CIRCLE_SEC_DURATION)
		{	
			// This base rect is derived from the plate rect by fixed offsets, and the ring grows
			// from it.
			Rect tempRect = new Rect(icon_top1.rect.x-5.8f,icon_top1.rect.y+56.3f,
						icon_top1.rect.width-53.5f,icon_top1.rect.height-53.5f);			
			
			circleRect.width = (tempRect.width * (1 + circleVelocity2 * (circle_timer - ANI_CIRCLE_SECOND)));
			circleRect.height = tempRect.height * (1 + circleVelocity2 * (circle_timer - ANI_CIRCLE_SECOND));
			
			// Shifting by half of the growth keeps the ring centred. At 3x, the width is 3w and x
			// = base x - w.
			circleRect.x = tempRect.x - (circleRect.width - tempRect.width)/2;
			circleRect.y = tempRect.y - (circleRect.height - tempRect.height)/2;
		}
		else if(circle_timer >= ANI_CIRCLE_SECOND + ANI_CIRCLE_SEC_DURATION)
		{
			circleAlpha = 0;
			circleRect = new Rect(icon_top1.rect.x-5.8f,icon_top1.rect.y+56.3f,
						icon_top1.rect.width-53.5f,icon_top1.rect.height-53.5f);
		}
		else if(circle_timer >= ANI_CIRCLE_START && 
		   circle_timer <= ANI_CIRCLE_START+ANI_CIRCLE_DURATION)
		{
			circleAlpha = circleVelocity * (circle_timer - ANI_CIRCLE_START);
		}
		else if(circle_timer >= ANI_CIRCLE_START+ANI_CIRCLE_DURATION)
		{
			circleAlpha = 0.1f;
		}
	}
	
	/// <summary>
	/// The digits fade in over 2.2 to 2.4 s and then shrink from 4x to 0 by 2.7 s, with each one
	/// moving toward the base x because its offset scales too.
	/// </summary>
	public virtual void runValueAnimation()
	{
		value_timer += Time.deltaTime;
		
		if(value_timer >= ANI_VALUE_SECOND && 
		   value_timer <= ANI_VALUE_SECOND+ANI_VALUE_SEC_DURATION)
		{		
			// mark is cleared during the shrink so that the one-shot block below runs once after
			// the shrink ends.
			mark = false;
			
			float scale = 4.0f - valueVelocity2 * (value_timer - ANI_VALUE_SECOND);
			
			for(int i =0;i < valueAni.Length;++ i){
				valueAni[i].rect = new Rect(valueAniRect.x + i * valueAniRect.width* scale
					,valueAniRect.y,valueAniRect.width * scale,valueAniRect.height * scale);
			}
		}
		else if(value_timer >= ANI_VALUE_SECOND + ANI_VALUE_SEC_DURATION)
		{
			// The digits are hidden and set back to 4x. des then shows the next buff value, which
			// is the number the digits displayed.
			if(!mark)
			{
				mark = true;
				
				for(int i =0;i < valueAni.Length;++ i){
					valueAni[i].SetVisible(false);
					valueAni[i].rect = new Rect(valueAniRect.x + i * valueAniRect.width* 4
						,valueAniRect.y,valueAniRect.width * 4,valueAniRect.height * 4);
				}
				
				string des_str = null;
				
				des_str =(string.Empty + GodBuffData.getInstance().getNextItemBufValue(buffType) +"%") ;
				
				des.txt = des_str;
			}
		}
		else if(value_timer >= ANI_VALUE_START && 
		   value_timer <= ANI_VALUE_START+ANI_VALUE_DURATION)
		{
			for(int i = 0;i < valueAni.Length;++ i){
				valueAni[i].alpha = valueVelocity * (value_timer - ANI_VALUE_START);
			}
		}
		else if(value_timer >= ANI_VALUE_START+ANI_VALUE_DURATION)
		{
			for(int i = 0;i < valueAni.Length;++ i){
				valueAni[i].alpha = 1;
			}
		}
	}
}
