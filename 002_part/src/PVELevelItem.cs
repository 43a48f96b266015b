/*
 * Renders one level marker on a PVE chapter map and animates it through its display states.
 * SetData binds a PVELevel, lays out the button, lock and victory flag by level type, records base
 * positions for shaking, and runs one Update. Each frame, Update advances a state machine with
 * Time.deltaTime timers: firstshow becomes locked, unlock becomes hilight, and h2normal becomes
 * normal. It then writes the state it reached back into the level data. Draw paints the parts
 * inside the item's rect using the alpha and tint fields those timers set. StopAnim jumps a
 * running animation to its end state, and clicks route to the story, march or campaign menus.
 */
using UnityEngine;

///<summary>
///PVE关卡Item，显示一个关卡的状态，也是驱动关卡状态变化的核心脚本。
///</summary>
[System.Serializable]
public class PVELevelItem : SimpleUIObj
{
	public Button btn ;
	public RotateUI locklbl;
	public bool showBossAvatar = false;
	public Label victFlag;
	public bool highlight = false;//是否高亮
	/// <summary>
	/// Prefix joined with the level's Icon and headInMap names to build the texture paths passed to
	/// TextureMgr.
	/// </summary>
	private string iconPath = "Textures/UI/decoration/";
	private string icontype = "PVE_Barriers1";
	/// <summary>
	/// Suffix added to the Icon name to load the bright texture, which becomes the button's active
	/// background and is copied into normal when the item is lit.
	/// </summary>
	private string brilliant = "_Brilliant";
	private string icontype_boss = "Textures/UI/decoration/PVE_BossBarriers";
	private string light_append = "Brilliant";
	private PVELevel m_data;
	private bool showUnlockPartical = false;
	/// <summary>
	/// Countdown in seconds shared by the firstshow and unlock timelines. SetData resets it to 4.8,
	/// and the unlock phases are keyed to thresholds on it: 2.8, 2.55, 1.75, 1.7, 1.65, 1.0 and
	/// lockEndDur.
	/// </summary>
	private float partialdur = 2.0f;
	/// <summary>
	/// Button opacity. Draw also derives a grey level from it: values above 0.8 are used as they
	/// are, and anything else is reduced by 0.45, so 0.8 gives 0.35.
	/// </summary>
	private float iconAlpha;
	/// <summary>
	/// Grey level used for the tint only in the unlock state; it climbs once the button has
	/// switched to its bright texture.
	/// </summary>
	private float iconBlack;
	public Label headInMap;
	private float lockAlpha = 0f;
	private float unlockAnimFadeIn = 0f;
	private float unlockAnimFadeOut = 0f;
	private float lockScale = 1.0f;
	public Texture lockFlash;
	private bool flashShow = false;
	private float flashAlpha = 0f;
	/// <summary>
	/// The unlock timeline ends when partialdur falls to this negative value. SetData sets it to
	/// -3, or to -1.1 for the level at the end position.
	/// </summary>
	private float lockEndDur = -5.5f;//锁弹开动画时间
	private float flagWait =3.6f;//旗帜出现动画时间
	public Rect lockPosBase;
	public Rect lockPosBoss;
	private float flagEndY;
	private float accFlag;
	private float flagAlpha = 1.0f;
	/// <summary>
	/// In h2normal, seconds before the flag drops. From 0 to -0.6 the button shakes, after that the
	/// grey fades, and below -0.8 the state becomes normal.
	/// </summary>
	private float flagHoldTime = 0.6f;
	private float rgbRateH2N; // normal态，高亮态rgb为此值
	private float rgbRateU;  // 解锁态，高亮态rgb为此值
	/// <summary>
	/// Button position captured after layout in SetData; UpdateRumbel reverses direction when the
	/// offset from it reaches MaxOS.
	/// </summary>
	private Vector2 OriginalPos;
	private int dirX;
	private int dirY;
	public float MaxOS = 0.6f;//震动幅度
	/// <summary>
	/// Lock position captured in SetData; UpdateLRumbel compares against it using lMaxOS.
	/// </summary>
	private Vector2 lOriginalPos;
	private int ldirX;
	private int ldirY;
	public float lMaxOS = 1f;
	private PVEManager.lItemPos pos;
	private float time=0;
	private int imgCount=9;
	/// <summary>
	/// One-based frame counter; frame n is read from flagTextures[n-1].
	/// </summary>
	private int curFrameIndex=1;
	/// <summary>
	/// Loops left in the current flag animation, drawn from 2 to 4 because the int Random.Range
	/// excludes its upper bound.
	/// </summary>
	private int loopTimesFlag = 1;
	private bool isPlaying = false;
	/// <summary>
	/// Seconds of idle until the flag animation plays again, a random value between 1 and 30.
	/// </summary>
	private float idleTimes ;
	private Rect targetRectIcon;
	private Rect targetRectLock;
	private float targetAlpha;
	private bool showFadeInAnim;
	/// <summary>
	/// Pixels per second the fade-in moves each rect's corner; width and height shrink by twice
	/// this, so the rect stays centred.
	/// </summary>
	private float scaleSpeed = 90.0f;
	private PVELevel.renderState curState;
	public GameObject particalPrefab;
	private GameObject particalIns ;

	public PVEMapItem parentMap;
	public UnityScript.Lang.Array flagTextures;
	public Material mat;
	public Label lblRemainTime;
	public Label lblTimeBack;
	private bool showTime = false;
	private long bossTime;
	private Color originalColor;

	public 	Camera customCamera;
	public RenderTexture renderTex;

	public override void Init ()
	{
		lockScale = 1.0f;
		flashShow = false;
		flagAlpha = 1.0f;
		showBossAvatar = false;
		loopTimesFlag = Random.Range (2, 5);
		idleTimes = Random.Range (1f, 30f);
		time = 0;
		curFrameIndex = 1;

		targetAlpha = 0;
		isPlaying = false;
		showFadeInAnim = false;
		lblTimeBack.Init ();

		// Loads pve_flag1 to pve_flag9 in order, so index i-1 holds frame i.
		flagTextures = new UnityScript.Lang.Array();
		for(int i = 1; i <= 9; i++)
		{
			Texture flagTexture = Resources.Load("Textures/UI/PVE/pve_flag"+i) as Texture;
			flagTextures.Add(flagTexture);
		}
	}

	public override int  Draw ()
	{
		if (!visible)
			return 0;
		// Only on repaint, and only while the unlock particle is showing, renders the offscreen
		// camera and draws its texture around the item in parent coordinates, before the group
		// begins.
		if (Event.current.type == EventType.Repaint && customCamera != null && showUnlockPartical) {
						customCamera.Render ();
			Graphics.DrawTexture (new Rect (rect.x - 45, rect.y - 50, 240, 200), renderTex, mat);
				}

		GUI.BeginGroup (rect);
		originalColor = GUI.color;
		float alpha;
		// Grey level for the default tint: 0.9 stays 0.9, while 0.6 becomes 0.15.
		if (iconAlpha > 0.8f)
			alpha = iconAlpha;
		else
			alpha = iconAlpha - 0.45f;
		// Tint choice: h2normal uses rgbRateH2N, unlock uses iconBlack, and a fade-in uses the
		// derived grey with targetAlpha as opacity.
		if (curState == PVELevel.renderState.h2normal)
			GUI.color = new Color (rgbRateH2N, rgbRateH2N, rgbRateH2N, iconAlpha);
		else if (curState == PVELevel.renderState.unlock)
			GUI.color = new Color (iconBlack, iconBlack, iconBlack, iconAlpha);
		else if (showFadeInAnim){
			GUI.color = new Color (alpha, alpha, alpha, targetAlpha);}
		else
			GUI.color = new Color (alpha, alpha, alpha, iconAlpha);
		btn.Draw ();
		if (showTime == true) {
			lblTimeBack.Draw();
			lblRemainTime.Draw();
		}
		headInMap.Draw ();
		// The lock gets its own white tint, with lockAlpha as its opacity, or targetAlpha during a
		// fade-in.
		if (showFadeInAnim)
			GUI.color = new Color (1.0f, 1.0f, 1.0f, targetAlpha);
		else
			GUI.color = new Color (1f, 1f, 1f, lockAlpha);
		if(!flashShow)
			locklbl.Draw ();
		// While flashing, the lock is replaced by a 64x80 flash texture set 15 pixels up and left
		// of the lock rect.
		if (flashShow)
			Graphics.DrawTexture (new Rect (locklbl.rect.x-15, locklbl.rect.y-15, 64, 80), lockFlash);
		// The flag keeps the current tint, but its opacity is replaced by flagAlpha.
		float alphaTemp = flagAlpha;
		Color tempColor = GUI.color;
		tempColor.a = alphaTemp;
		GUI.color = tempColor;
		if (m_data.type != "allianceboss")
			victFlag.Draw ();
		// Restores the caller's colour so GUI drawn after this item is not tinted.
		GUI.color = originalColor;
		GUI.EndGroup ();
		// Returns -1 when drawn and 0 when hidden.
		return -1;
	}

	public virtual void SetData(PVELevel data)
	{

		showTime = false;
		locklbl.InitSpeed (600, 1);
		// Finds the scene object named TestCamera; its targetTexture becomes renderTex, which Draw
		// paints during the unlock particle effect.
		customCamera = (GameObject.Find ("TestCamera") as GameObject).GetComponent("Camera") as Camera;
		if(customCamera != null)
			renderTex = customCamera.targetTexture;
		// The unlock timeline restarts from the top on every binding.
		partialdur = 4.8f;
		lockEndDur = -3f;
		m_data = data;
		// With null data, the method stops here, after resetting only the timers and the lock and
		// camera setup.
		if(m_data == null)
			return;
		// An alliance boss with time left shows its countdown label, and bossTime records the
		// current unix time.
		if (m_data.type == "allianceboss") {
						if (m_data.lastTime > 0) {
								showTime = true;
								bossTime = GameMain.unixtime ();
								lblRemainTime.txt = fortress.Global.timeFormatStr (m_data.lastTime);
						}
				}
		if (m_data.headInMap == string.Empty || m_data.headInMap.Length == 0) {
			headInMap.SetVisible(false);
		}
		else{
			headInMap.SetVisible(true);
			headInMap.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(iconPath+m_data.headInMap);
		}
		// The level's place in the chapter sequence; the end position shortens the unlock timing.
		pos = PVEManager.instance ().GetLevelPos (m_data);
		curState = m_data.showState;
		visible = true;
		rect.y = -23;
		btn.SetDisabled(false);
		victFlag.SetVisible (false);
		unlockAnimFadeIn = 0.1f;
		unlockAnimFadeOut = 1.0f;
		lockAlpha = 1.0f;
		showBossAvatar = false;
		if (m_data.type == "allianceboss") {
						btn.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture (iconPath + m_data.Icon);
						btn.mystyle.active.background = (Texture2D)TextureMgr.instance ().LoadTexture (iconPath + m_data.Icon + brilliant);
				} else {
						btn.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture (iconPath + m_data.Icon);
						btn.mystyle.active.background = (Texture2D)TextureMgr.instance ().LoadTexture (iconPath + m_data.Icon + brilliant);
				}

		// Layout by type. Boss and allianceboss use the same size at different heights, with the
		// flag 10 pixels in from the button's right edge. Other levels put the flag 20 pixels in
		// and keep the flag's prefab y as its drop target flagEndY. Allianceboss leaves the lock
		// rect as it was.
		if (m_data.type == "boss") {
			btn.rect.x = -3.3f;
			btn.rect.y = 60;
			btn.rect.width = 167;
			btn.rect.height = 128;
			showBossAvatar = true;						
			victFlag.rect.x = btn.rect.x + btn.rect.width-10;
			victFlag.rect.y = 73;
			flagEndY = 68;
			locklbl.rect = lockPosBoss;
		}
		else if (m_data.type == "allianceboss") {
			btn.rect.x = -3.3f;
			btn.rect.y = 90;
			btn.rect.width = 167;
			btn.rect.height = 128;
			showBossAvatar = true;						
			victFlag.rect.x = btn.rect.x + btn.rect.width-10;
			victFlag.rect.y = 73;
			flagEndY = 68;
		}else {
			btn.rect.x = -4.9f;
			btn.rect.y = 20.7f;
			btn.rect.width = 167;
			btn.rect.height = 128;
			victFlag.rect.x = btn.rect.x + btn.rect.width-20;
			flagEndY = victFlag.rect.y;
			locklbl.rect = lockPosBase;
		}
		// Captured after layout, so both shakes oscillate around the laid-out positions.
		OriginalPos = new Vector2(btn.rect.x, btn.rect.y);
		lOriginalPos = new Vector2 (locklbl.rect.x, locklbl.rect.y);
		locklbl.SetVisible(false);
		flashShow = false;
		flashAlpha = 0.4f;
		// A nonzero march id for this level is stored on the level data.
		int marchId = March.instance().getPVEMarchIdByLevel(data.Id);
		if(marchId != 0)
			data.SetMarchId(marchId);

		btn.txt = string.Empty;
		// The first click opens the story unless it has already been shown. In the normal state,
		// Update replaces the handler every frame.
		if(data.isStoryShow)
			btn.OnClick = new System.Action(OnMarchMenu);
		else
			btn.OnClick = new System.Action(OnOpenStory);

		// All child rects are relative to this 300x600 rect through BeginGroup in Draw.
		rect = new Rect(data.x, data.y, 300, 600);
		// Firstshow starts fully transparent so that Update can fade the icon and lock in.
		if (PVELevel.renderState.firstshow == curState) {
				        iconAlpha = 0;
				        lockAlpha = 0;
				}
		// Unlock starts iconBlack at the grey Draw would use. It also disables chapter touch and
		// hides the clouds; the unlock branch of Update turns touch back on.
		if (curState == PVELevel.renderState.unlock) {
						if (iconAlpha > 0.8f)
								iconBlack = iconAlpha;
						else
								iconBlack = iconAlpha - 0.45f;
						if (pos == PVEManager.lItemPos.end)
								lockEndDur = -1.1f;
						PVEMapMenu menu = MenuMgr.instance.getMenu ("PVEMapMenu") as PVEMapMenu;
						if (menu != null) {
								menu.chapterSub.DisableTouch(true);
								menu.chapterSub.DisapearClouds();
						
						}
				}
		// H2normal starts on the bright texture at full grey. The parent's drop indicator is reset
		// to state -1 with alpha 1, unless it is already -1 with a width of at least 30.
		if(curState == PVELevel.renderState.h2normal){
			btn.mystyle.normal.background = btn.mystyle.active.background;
			rgbRateH2N = 1f;
			if (parentMap != null && (parentMap.GetdropState()!=-1 || (parentMap.GetdropState()==-1 && parentMap.drop.rect.width < 30))) {
					parentMap.SetdropState(-1);
					parentMap.SetdropAlpha(1.0f);
			}
			if(pos == PVEManager.lItemPos.lastSecond)
				flagWait = 2.6f;
			else if(pos == PVEManager.lItemPos.end)
				flagWait = 0.1f;
		}
		targetRectIcon = new Rect (btn.rect);
		targetRectLock = new Rect (locklbl.rect);

		// For a fade-in, each rect grows by 60 pixels on every side. Update shrinks them back at
		// 90 px/s per side, which takes 120/180 ≈ 0.67 s, while targetAlpha reaches 1 after 1/1.5
		// ≈ 0.67 s.
		if (showFadeInAnim) {
			btn.rect.x = btn.rect.x - 60;
			btn.rect.y = btn.rect.y - 60;
			btn.rect.width = btn.rect.width + 120;
			btn.rect.height = btn.rect.height + 120;
			locklbl.rect.x = locklbl.rect.x - 60;
			locklbl.rect.y = locklbl.rect.y - 60;
			locklbl.rect.width = locklbl.rect.width + 120;
			locklbl.rect.height = locklbl.rect.height + 120;
		}
		targetAlpha = 0;
		flagWait = 0.05f;
		flagHoldTime = 0.8f;
		// Random.Range(1,100) yields 1 to 99; an odd value gives -1 and an even one +1, so each
		// shake starts in a random direction.
		dirX = Random.Range (1, 100) %2 != 0 ? -1 : 1;
		dirY = Random.Range (1, 100) %2 != 0 ? -1 : 1;
		ldirX = Random.Range (1, 100) %2 != 0 ? -1 : 1;
		ldirY = Random.Range (1, 100) %2 != 0 ? -1 : 1;
		// Runs one Update right away so the fields already match the new state before the next
		// Draw.
		Update ();
	}

	public override void Update ()
	{
		idleTimes -= Time.deltaTime;
		if (idleTimes <= 0&&!isPlaying) 
						isPlaying = true;
		if (isPlaying)
				playFlagAnim ();

		if (showFadeInAnim) {
				btn.rect.x = btn.rect.x + scaleSpeed * Time.deltaTime;
				btn.rect.y = btn.rect.y + scaleSpeed * Time.deltaTime;
				btn.rect.width = btn.rect.width - 2 * scaleSpeed * Time.deltaTime;
				btn.rect.height = btn.rect.height - 2 * scaleSpeed * Time.deltaTime;
				locklbl.rect.x = locklbl.rect.x + scaleSpeed * Time.deltaTime;
				locklbl.rect.y = locklbl.rect.y + scaleSpeed * Time.deltaTime;
				locklbl.rect.width = locklbl.rect.width - 2 * scaleSpeed * Time.deltaTime;
				locklbl.rect.height = locklbl.rect.height - 2 * scaleSpeed * Time.deltaTime;
				targetAlpha += 1.5f * Time.deltaTime;
				if (targetAlpha > 1.0f)
						showFadeInAnim = false;
		}
		// Per-frame state machine; transitions only happen through curState assignments in these
		// branches and in StopAnim.
		switch (curState)
		{
		case PVELevel.renderState.invisible:
			visible = false;
			break;
		case PVELevel.renderState.normal:
			{
				showUnlockPartical = false;
				iconAlpha = 1.0f;
				locklbl.SetVisible (false);
					if (m_data.type == "allianceboss")
							btn.OnClick = new System.Action(OnAllianceBoss);
					else
							btn.OnClick = new System.Action(OnMarchMenu);
					victFlag.SetVisible (true);
				break;
			}
		case PVELevel.renderState.locked:
			{
				iconAlpha = 0.8f;
				locklbl.SetVisible (true);
				btn.SetDisabled(true);
				showUnlockPartical = false;
				break;
			}
		// If flagHoldTime is still positive, the flag is hidden at y -60 with alpha 0. With the
		// 0.8 set in SetData, the state turns normal about 1.6 s after binding.
		case PVELevel.renderState.h2normal:
			{
				if (!victFlag.visible)
						victFlag.SetVisible (true);
				flagHoldTime -=Time.deltaTime;
				flagWait -= Time.deltaTime;
				if (flagHoldTime <= 0)
				{
					
					if(flagHoldTime > -0.6f)
						UpdateRumbel();
					else
						rgbRateH2N-=0.5f* Time.deltaTime;
					showFlag();
					if(flagHoldTime < -0.8f)
					{
						btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(iconPath+m_data.Icon);
						// A boss keeps its bright texture after the highlight ends.
						if(m_data.type == "boss")
							btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(iconPath+m_data.Icon+brilliant);
						curState = PVELevel.renderState.normal;
					}
				}
				else
				{
					flagAlpha = 0;
					victFlag.rect.y = -60;
					iconAlpha = 1.0f;
				}
				break;
			}
		// Unlock timeline on partialdur counting down from 4.8. The lock shakes between 2.55 and
		// 1.75 and flashes in until 1.7. The flash fades until 1.65, and after that the lock grows
		// and fades. Once the lock is gone and the timer is at or below 1.0, the icon brightens,
		// and at lockEndDur the state becomes hilight.
		case PVELevel.renderState.unlock:
			{
				locklbl.SetVisible (true);
				if (!btn.disabled)
						btn.SetDisabled (true);
				partialdur -= Time.deltaTime;
				// Above 2.8 the method returns early, so for the first 2 s it skips the state
				// write-back and the alliance-boss countdown.
				if (partialdur <= 2.8f) {
						btn.SetDisabled (true);
						if (iconAlpha < 0.4f) {
								iconAlpha = 0.8f;		
						}
						// End of unlock: resets the timer, re-enables touch, stores hilight, and
						// refreshes the parent map. It then sets the drop to state 1 with alpha 0,
						// unless it is already 1 with a width of 100 or less.
						if (partialdur <= lockEndDur) {
								partialdur = 4.8f;

								PVEMapMenu menu = MenuMgr.instance.getMenu ("PVEMapMenu") as PVEMapMenu;
								if (menu != null)
										menu.chapterSub.DisableTouch (false);
								curState = PVELevel.renderState.hilight;
								m_data.showState = curState;
								if (parentMap != null) {
										parentMap.showDrop ();
										parentMap.UpdateUI ();
								}
								if (parentMap != null && (parentMap.GetdropState () != 1 || (parentMap.GetdropState () == 1 && parentMap.drop.rect.width > 100))) {
										parentMap.SetdropState (1);
										parentMap.SetdropAlpha (0);
								}
						}
						else
						{
								// The icon fades up at 1/s. At full opacity the button takes the
								// bright texture, iconBlack restarts at 0.4 if the texture names
								// differed, and then it rises at 1.3/s.
								if (lockAlpha <= 0 && partialdur <= 1.0f) {
										if (iconAlpha < 1.0f)
												iconAlpha += 1 * Time.deltaTime; 
										else
										{
											if(btn.mystyle.normal.background.name != btn.mystyle.active.background.name)
												iconBlack = 0.4f;
											btn.mystyle.normal.background = btn.mystyle.active.background;
											iconBlack += 1.3f * Time.deltaTime; 
										}

								} else if (partialdur <= 1.65f) {
										// The lock rotation starts once, then the lock grows 90
										// px/s on each side while lockAlpha drops at 1.6/s, which
										// takes about 0.6 s from 1.
										if(locklbl.hasBegined()==false)
											locklbl.Begin();
										if(lockAlpha > 0)
										{
											locklbl.SetVisible(true);
											locklbl.Update();
											locklbl.rect.x = locklbl.rect.x - 90 * Time.deltaTime;
											locklbl.rect.y = locklbl.rect.y - 90 * Time.deltaTime;
											locklbl.rect.width = locklbl.rect.width + 180 * Time.deltaTime;
											locklbl.rect.height = locklbl.rect.height + 180 * Time.deltaTime;
											lockAlpha -= 1.6f * Time.deltaTime;
										}
										else{
											lockAlpha = 0;

																					}
										flashShow = false;
								} else if (partialdur <= 1.7f) {
										flashAlpha -= 1.6f * Time.deltaTime;
								} else if (partialdur < 1.75f) {
										if (flashAlpha <= 1)
												flashAlpha += 3.0f * Time.deltaTime;
										flashShow = true;
								}
								else if (partialdur < 2.55f)
								UpdateLRumbel ();

						}
									
				}
				else
						return;
				break;
			}
		// Firstshow waits until partialdur drops below -0.2, about 5 s from 4.8. It spawns the
		// particle prefab once and fades the icon to 0.6 at 0.4/s. Then it fades the lock in at
		// 2/s while shrinking it from 90x120 about its centre, and turns locked once the width is
		// under 50.
		case PVELevel.renderState.firstshow:
			{
				if (!btn.disabled)
						btn.SetDisabled (true);
				if (partialdur > -0.2f) {
						partialdur -= Time.deltaTime;
						return;
				} else {
					if(particalIns == null && iconAlpha <= 0.1f)
						particalIns = Instantiate(particalPrefab) as GameObject;
						if (iconAlpha <= 0.6f) {
								lockAlpha = 0;
								iconAlpha += 0.4f * Time.deltaTime;
								locklbl.rect.x = 35.0f;
								locklbl.rect.y = 40.0f;
								locklbl.rect.width = 90;
								locklbl.rect.height = 120;
						} else if (lockAlpha <= 1f) {
								lockAlpha += 2 * Time.deltaTime;
								if (locklbl.rect.width >= 45.0f) {
										// The x and y shifts are half the width and height losses,
										// so the shrink keeps the lock centred.
										locklbl.rect.x = locklbl.rect.x + 22.5f * Time.deltaTime;
										locklbl.rect.y = locklbl.rect.y + 30 * Time.deltaTime;
										locklbl.rect.width = locklbl.rect.width - 45.0f * Time.deltaTime;
										locklbl.rect.height = locklbl.rect.height - 60.0f * Time.deltaTime;
								}
						} else if (locklbl.rect.width >= 50) {
								locklbl.rect.x = locklbl.rect.x + 22.5f * Time.deltaTime;
								locklbl.rect.y = locklbl.rect.y + 30 * Time.deltaTime;
								locklbl.rect.width = locklbl.rect.width - 45.0f * Time.deltaTime;
								locklbl.rect.height = locklbl.rect.height - 60.0f * Time.deltaTime;
						} else {
								particalIns = null;
								curState = PVELevel.renderState.locked;
						}
						locklbl.SetVisible (true);
						btn.SetDisabled (true);
						showUnlockPartical = true;
				}
				break;
			}
		case PVELevel.renderState.hilight:
			{
				showUnlockPartical = false;
				iconAlpha = 1f;
				btn.mystyle.normal.background = btn.mystyle.active.background;
				locklbl.SetVisible (false);
				btn.SetDisabled (false);
				break;
			}
		}
	
		// Compares the states as integers, so Update never moves the stored showState to a lower
		// value.
		if (fortress.Global.INT32 (curState) > fortress.Global.INT32 (m_data.showState))
						m_data.showState = curState;
		// An alliance boss hides itself once its remaining time is zero or less.
		if (m_data.type == "allianceboss") {
			if(m_data.lastTime > 0)
			{
				lblRemainTime.txt = fortress.Global.timeFormatStr (m_data.lastTime);
				visible = true;
			}
			else
			{
				lblRemainTime.txt = string.Empty;
				visible = false;
			}
				}
	}

	/// <summary>
	/// Jumps an active timeline straight to its end state. Unlike Update, it writes the state to
	/// the data unconditionally.
	/// </summary>
	public virtual void StopAnim() {
		if(m_data == null)
			return;
		switch(curState)
		{
		case PVELevel.renderState.unlock:
		{			
			partialdur = 4.8f;
			PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
			if(menu != null)
				menu.chapterSub.DisableTouch(false);
			curState = PVELevel.renderState.hilight;
			break;
		}
		case PVELevel.renderState.firstshow:
			{
				curState = PVELevel.renderState.locked;
				break;
			}
		case PVELevel.renderState.h2normal:
		{
				parentMap.SetdropState(0);
				btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(iconPath+m_data.Icon);
				if(m_data.type == "boss")
						btn.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(iconPath+m_data.Icon);
				if(m_data.type == "boss")
				{
					victFlag.rect.x = btn.rect.x + btn.rect.width-10;
					victFlag.rect.y = 73;
					flagEndY = 68;
				}
				else
				{
					victFlag.rect.x = btn.rect.x + btn.rect.width-20;
					victFlag.rect.y = flagEndY;
				}
				curState = PVELevel.renderState.normal;
			break;
		}
		}
		m_data.showState = curState;

	}

	/// <summary>
	/// Advances the flag every 1/6 s; adding to time rather than resetting it keeps the pace steady
	/// through long frames. Loops restart at frame 2, so frames 2 to 8 cycle. After the last loop
	/// the index goes to 9, which is not drawn. The next call restores the active background and
	/// returns to idle.
	/// </summary>
	private void playFlagAnim()
    {
		if( flagTextures == null )
			return;

		if (loopTimesFlag <= 0) {//repeat a random times
						loopTimesFlag = Random.Range (2, 5);
						idleTimes = Random.Range (1f, 30f);
						isPlaying = false;
						victFlag.mystyle.normal.background = victFlag.mystyle.active.background;
			}
		time -= Time.deltaTime;
		if(time < 0)
		{
			curFrameIndex++;
			
			if( curFrameIndex >= imgCount || curFrameIndex >= flagTextures.length )
			{
				loopTimesFlag--;
				if( loopTimesFlag <= 0) curFrameIndex = imgCount;
				else    curFrameIndex = 2;
			}
			
			time += 1.0f/6.0f;
			
			if( curFrameIndex < flagTextures.length )
				victFlag.mystyle.normal.background = (Texture2D)(flagTextures[curFrameIndex-1] as Texture);
		}
	}

	/// <summary>
	/// SetData only enlarges the rects if this flag is already set, so call this before SetData.
	/// </summary>
	public virtual void Set2FadeInState() {
		showFadeInAnim = true;
	}

	/// <summary>
	/// Speed grows with depth: 120 + 4*y px/s, so 120 at y 0 and 200 at y 20. The clamp pulls the
	/// hidden -60 position to 0 on the first call.
	/// </summary>
	private void showFlag()
	{
		flagAlpha += 2 * Time.deltaTime;
		accFlag = 120 + 4 * victFlag.rect.y;
		victFlag.rect.y += accFlag * Time.deltaTime;
		victFlag.rect.y = Mathf.Clamp(victFlag.rect.y, 0, flagEndY);
	}

	/// <summary>
	/// Steps are per frame, not scaled by time. Since 1.8 already exceeds MaxOS, x runs 1.8, 0,
	/// -1.8, 0 around the base position.
	/// </summary>
	private void UpdateRumbel()
	{
		btn.rect.x += dirX * 1.8f;
		btn.rect.y += dirY * 1.5f;
		if (Mathf.Abs (OriginalPos.x - btn.rect.x) >= MaxOS)
			dirX *= -1;
		if (Mathf.Abs (OriginalPos.y - btn.rect.y) >= MaxOS)
			dirY *= -1;
	}

	/// <summary>
	/// Same pattern for the lock: 2.4 and 2.0 pixel steps against lMaxOS.
	/// </summary>
	private void UpdateLRumbel()
	{
		locklbl.rect.x += ldirX * 2.4f;
		locklbl.rect.y += ldirY * 2.0f;
		if (Mathf.Abs (lOriginalPos.x - locklbl.rect.x) >= lMaxOS)
			ldirX *= -1;
		if (Mathf.Abs (lOriginalPos.y - locklbl.rect.y) >= lMaxOS)
			ldirY *= -1;
	}

	/// <summary>
	/// Null device info or a low-end device goes straight to the march menu. Otherwise the story is
	/// marked shown, an empty guide list also goes to the march menu, and the story menu opens with
	/// the march menu as its end callback.
	/// </summary>
	protected virtual void OnOpenStory()
	{
		fortress.Data.DeviceInfo deviceinfo = Datas.instance().getDeviceInfo();
		if(deviceinfo == null || deviceinfo.LowendDevices()) {	//低端机不显示剧情
			OnMarchMenu();
			return;
		}

		m_data.isStoryShow = true;
		UnityScript.Lang.Array guides = (UnityScript.Lang.Array)(System.Array)fortress.Global.GetObjectValues(m_data.Guides);
		if(guides == null || guides.length == 0) {
			OnMarchMenu();
			return;
		}

		Boo.Lang.Hash narratives = new Boo.Lang.Hash();
		narratives.Add("narratives", m_data.Guides);
		HashObject hash = new HashObject(narratives);
		Boo.Lang.Hash endFunc = new Boo.Lang.Hash();
		endFunc.Add("endFunc", new System.Action(OnMarchMenu));
		hash["endFunc"] = new HashObject(endFunc);
		Boo.Lang.Hash nodeType = new Boo.Lang.Hash();
		nodeType.Add("NodeType", StoryNodeType.pveLevel);
		hash["NodeType"] = new HashObject(nodeType);
		Boo.Lang.Hash param = new Boo.Lang.Hash();
		param.Add("Id", m_data.Id);
		hash["param"] = new HashObject(param);
		btn.OnClick = new System.Action(OnMarchMenu);
		MenuMgr.instance.PushMenu("StoryMenu", hash, "trans_immediate");
	}

	protected virtual void OnAllianceBoss() {
		long campaignNumber;
		// Integer division: an Id of 12005 gives campaign 12.
		campaignNumber = m_data.Id / 1000;
		CampaignMenu menu = MenuMgr.instance.getMenu ("CampaignMenu") as CampaignMenu;
		// Reuses an open campaign menu, otherwise pushes a new one.
		if (menu != null)
				menu.popAllianceMenu (campaignNumber,m_data.CampaignType);
		else
				MenuMgr.instance.PushMenu ("CampaignMenu", campaignNumber, "trans_immediate");
	}

	protected virtual void OnMarchMenu()
	{
		MenuMgr.instance.PushMenu("PVEMarchMenu", m_data, "trans_pop");
		
	}

	/// <summary>
	/// After this the flag frames are gone until Init loads them again.
	/// </summary>
	public override void Clear()
	{
		if(flagTextures != null && flagTextures.length > 0)
			flagTextures.Clear();
	}
}
