/*
 * Renders one alliance boss row in a campaign list and keeps its countdown and status live.
 * SetRowData reads a HashObject row into labels, boss id, map id and a status of dead, alive, fled
 * or fighting, then records the current unix time. Update re-reads the row's selected flag every
 * frame, plays the sword animation while fighting, counts the alive time down against that
 * recorded time, and switches to fled when it runs out. Draw chooses colours, grey tinting and
 * which widgets to show from bossStatus. Clicks either select the row through CampaignMenu or open
 * PVEMarchMenu with level data built from the row.
 */
using UnityEngine;
using System;
using fortress;

[System.Serializable]
public class AllianceBossItem : FullClickItem
{
	public Label lblBoss;
	public Button btnBoss;
	public Label lblLevelMask;
	public Label lblLevel;
	public Label lblBack;
	public Label bossName;
	public Label lblTimeTitle;
	public Label lblTime;
	public Label lblTimeBack;
	public Label lblFinderTitle;
	public Label lblFinderName;
	public Label KillerTitle;
	public Label KillerName;
	public Label attackerTitle;
	public Label attackerNum;
	public Label bossInfoBack;
	public Button btnInfo;
	public ToggleButton toggleBoss;

	public Label attackAnim;
	public Label attackLabel;
	public Label attackTitle;
	public Label attackTitleBack;
	public Label attackBack;
	public Label attackMask;
	public Label attackBossMask;
	public Label attackBossShadow;
	public Label itemMask;
	public Label lblStatusMask;


	/// <summary>
	/// Row "id"; this is the value handed to CampaignMenu on selection, while bossID is the
	/// "boss_type" used to look up BossInfo.
	/// </summary>
	public int bossTrueID;
	public int bossID;
	/// <summary>
	/// Mirrors the row's "selected" field; Update rewrites it every frame, so setting it elsewhere
	/// lasts only until the next Update.
	/// </summary>
	public bool bShowMsk = false;
	int mapID;
	/// <summary>
	/// Seconds left before the boss flees, taken from "alive_time" and reduced by Update.
	/// </summary>
	long aliveTime;
	BossInfo bossInfo;
	public HashObject bossData;
	int campaignType = 0;
	/// <summary>
	/// Holds one of the STATUS_* values below, first from the row's "status" and later changed by
	/// SetRowData, Update or SetBossAttack.
	/// </summary>
	public int bossStatus;
	/// <summary>
	/// Unix time of the last countdown step; Update subtracts it from the current time to get the
	/// elapsed seconds.
	/// </summary>
	long bossTime = 0;
	HashObject m_data;
	/// <summary>
	/// Sword frames filled by InitAnim and emptied by Clear.
	/// </summary>
	public UnityScript.Lang.Array swordTexs;
	int curFrameIndex;
	/// <summary>
	/// Alpha of matColor3, bouncing between 0 and 1 to pulse the boss mask while fighting.
	/// </summary>
	float curAlpha;
	/// <summary>
	/// Seconds left until the next animation frame.
	/// </summary>
	float time;

	/// <summary>
	/// These values are compared directly with the row's integer "status" field.
	/// </summary>
	static int STATUS_DEAD = 0;
	static int STATUS_ALIVE = 1;
	static int STATUS_FLEE = 2;
	static int STATUS_FIGHTING = 3;

	public virtual int CampaignType
	{ get { return campaignType;} set{ campaignType = value;} }

	/// <summary>
	/// Sets the fixed layout, textures, click handlers and captions, and creates the tint material;
	/// it must run before Draw, because Draw uses mat and the colours.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		this.itemMask.Init ();
		// The click area stops 2 px short of the bottom so the 2 px divider line below stays
		// clear.
		this.btnDefault.rect = new Rect (0, 0, rect.width, rect.height - 2);
		this.btnDefault.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black2");
		this.line.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/alliance_line");
		this.line.rect = new Rect (10, rect.height - 2, rect.width - 20, 2);
		this.itemMask.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/PVE/alliancebossMask");
		this.itemMask.rect = new Rect (0, 0, rect.width, rect.height);

		this.btnBoss.OnClick = (System.Action)OpenBoss;
		this.btnDefault.OnClick = SelectBoss;
		this.btnInfo.OnClick = (System.Action)OpenBoss;
		this.lblFinderTitle.txt = Data.getArString ("Allianceboss.finder");
		this.KillerTitle.txt = Data.getArString ("Allianceboss.killer");
		this.attackerTitle.txt = Data.getArString ("Allianceboss.attacker");
		this.attackTitle.txt= Data.getArString ("Allianceboss.Fight");

		bShowMsk = false;
		bossStatus = STATUS_ALIVE;

		swordTexs = new UnityScript.Lang.Array ();
		time = 0;
		curFrameIndex = 1;
		curAlpha = 1;
		// A new Material copied from colorMaterial; Draw passes it to DrawTex to grey out dead or
		// fled bosses.
		mat = new Material (colorMaterial);
		matColor = new Color (153.0f / 255.0f, 171.0f / 255.0f, 162.0f / 255.0f, 1f);
		matColor2 = new Color (244.0f / 255.0f, 189.0f / 255.0f, 165.0f / 255.0f, 1f);
		matColor3 = new Color (197.0f / 255.0f, 131.0f / 255.0f, 123.0f / 255.0f, 1f);
		grayColor = new Color (93.0f / 255.0f, 93.0f / 255.0f, 93.0f / 255.0f, 1f);
		bAddAlpha = false;
	}

	/// <summary>
	/// Runs only while fighting. Each time the timer drops below zero it moves one frame, steps the
	/// alpha by 3 × deltaTime, and adds 6/72 s (about 0.083 s) back to the timer, giving about 12
	/// frame changes a second.
	/// </summary>
	private void playAnimation ()
	{
		this.time -= Time.deltaTime;
		if (this.time >= 0)
			return;
		this.curFrameIndex++;
		// The index wraps to 1 rather than 0 because the texture is read at curFrameIndex - 1.
		if (this.curFrameIndex >= swordTexs.length)
			this.curFrameIndex = 1;
		if (!bAddAlpha) {
			this.curAlpha -= 3.0f * Time.deltaTime;
		} else {
			this.curAlpha += 3.0f * Time.deltaTime;
		}
		// Clamping at 0 or 1 reverses the fade direction, so the mask fades out and back in.
		if (this.curAlpha <= 0) {
			this.curAlpha = 0;
			this.bAddAlpha = true;
		} else if (this.curAlpha >= 1.0f) {
			this.curAlpha = 1.0f;
			this.bAddAlpha = false;
		}
		this.matColor3.a = this.curAlpha;
		this.time += 6.0f / 72.0f;
		int fCnt = 0;
		if (swordTexs != null)
			fCnt = swordTexs.length;
		else
			return;
		if (this.curFrameIndex >= fCnt || this.curFrameIndex < 0)
			this.curFrameIndex = 0;
		if (fCnt > 0)
			this.attackAnim.mystyle.normal.background = swordTexs [this.curFrameIndex - 1] as Texture2D;
	}

	/// <summary>
	/// Appends eight textures named fight_1 to fight_8 without emptying the list first; SetRowData
	/// calls it on each row assignment, and only Clear empties the list.
	/// </summary>
	public virtual void InitAnim(){
		for (int i=1; i<=8; i++) {
			Texture texture = Resources.Load ("Textures/UI/PVE/fight_" + i) as Texture;
			this.swordTexs.Add (texture);
		}
	}


	/// <summary>
	/// Does nothing until SetRowData has found a BossInfo and the PVE chapter holds this map. The
	/// chapter number is mapID / 1000; for mapID 12003 that is chapter 12.
	/// </summary>
	public virtual void OpenBoss ()
	{
		if (bossInfo != null) {
			PVELevel _selectedLevel = null;
			long levelId = Global.INT64 (mapID + "001");
			int nChapter = mapID / 1000;
			int type = Global.INT32 (m_data ["type"].Value);
			Debug.Log ("AllianceBossItem..:" + type);
			PVEChapter pveChapter = PVEManager.instance ().GetPveChapter (nChapter, type);
			PVEMap curpvemap = null;
			if (pveChapter != null)
				curpvemap = pveChapter.getMapbyId (mapID);
			if (curpvemap == null)
				return;
			// The level id is made by appending the text "001" to the map id, so 12003 becomes
			// 12003001.
			long mapId = Global.INT64 (mapID + "001");
			int bossId = bossID;
			int bossLv = Global.INT32 (m_data ["level"].Value);
			long bossAliveTime = Global.INT64 (m_data ["alive_time"].Value);
			long hp = Global.INT64 (m_data ["hp"].Value);
			// Coordinates come from the PVE map, not from the row data.
			int x = curpvemap.abx;
			int y = curpvemap.aby;
			int round = Global.INT32 (m_data ["round"].Value);
			HashObject bossData = PVEManager.instance ().CreateAllianceBossDataForPVELevel (mapId, mapID, bossId, bossLv, bossAliveTime, hp, x, y, round, type, bossInfo);
			_selectedLevel = new PVELevel (bossData);
			_selectedLevel.curMapID = mapID;
			// The level object built from the boss data goes to PVEMarchMenu, which opens with the
			// "trans_pop" transition.
			MenuMgr.instance.PushMenu ("PVEMarchMenu", _selectedLevel, "trans_pop");	
		}
	}

	/// <summary>
	/// Sets the fighting state for Update and Draw. SetRowData and the countdown do not leave the
	/// fighting state when the boss is still alive, but a fresh SetRowData replaces it with the
	/// row's status.
	/// </summary>
	public virtual void SetBossAttack(){
		this.bossStatus = STATUS_FIGHTING;
	}

	//取消boss选择
	void ClearSelect (int bossTrueID)
	{
		// This changes the toggle only until the next Update, which copies the row's "selected"
		// value back into it.
		this.toggleBoss.selected = false;
		CampaignMenu menu = MenuMgr.instance.getMenu ("CampaignMenu") as CampaignMenu;
		if (menu != null)
			menu.RefreshBoss (false);
	}

	//选择boss
	void SelectBoss ()
	{
		// A second click on a row that is already selected does nothing; clearing happens only
		// through ClearSelect.
		if (!this.toggleBoss.selected) {
			this.toggleBoss.selected = true;
			CampaignMenu menu = MenuMgr.instance.getMenu ("CampaignMenu") as CampaignMenu;
			if (menu != null)
				menu.SelectBoss (bossTrueID, CampaignType);
		}
	}

	public override void SetRowData (System.Object data)
	{
		// Every later read assumes the row has the keys "id", "boss_type", "mapId", "name",
		// "level", "finder", "killer", "atk_cnt", "alive_time" and "status".
		this.m_data = (HashObject)data;
		if (m_data ["type"] != null)
			CampaignType = Global.INT32 (m_data ["type"].Value);	
		
		bShowMsk = Global.INT32 (m_data ["selected"]) == 1;
		this.toggleBoss.selected = bShowMsk;
		// Appends the frames again on each call; see InitAnim.
		InitAnim ();
		bossTrueID = Global.INT32 (m_data ["id"].Value);
		bossID = Global.INT32 (m_data ["boss_type"].Value);
		mapID=Global.INT32 (m_data ["mapId"].Value);
		bossInfo = AllianceBossGDS.instance ().getBossByID (bossID);
		this.bossName.txt = Data.getArString (m_data ["name"].Value as string);
		this.lblLevel.txt = m_data ["level"].Value as string;
		this.lblFinderName.txt = m_data ["finder"].Value as string;
		this.KillerName.txt = m_data ["killer"].Value as string;
		this.attackerNum.txt = m_data ["atk_cnt"].Value as string;
		aliveTime = Global.INT64 (m_data ["alive_time"].Value);
		bossStatus = Global.INT32 (m_data ["status"].Value);
		// Order matters. A status of 1 with alive_time 0 fails this test and falls to the fled
		// branch. A status of 3 with time left matches no branch and stays fighting. A status of 3
		// with no time left becomes fled.
		if(bossStatus == STATUS_ALIVE && aliveTime > 0){
			this.lblTime.txt = Global.timeFormatStr (aliveTime);
			bossStatus = STATUS_ALIVE;
		}else if(bossStatus == STATUS_DEAD){
			this.lblTime.txt = Data.getArString("Allianceboss.defeat");
			this.lblTimeTitle.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/died");
			this.lblStatusMask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/died_mask");
		}else if(bossStatus == STATUS_FLEE || aliveTime <= 0){
			this.lblTime.txt = Data.getArString("Allianceboss.escape");
			bossStatus = STATUS_FLEE;
			this.lblTimeTitle.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/flee");
			this.lblStatusMask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/decoration/flee_mask");
		}
		// Dead and fled rows cannot be clicked and use the left-shifted layout without the toggle.
		if(bossStatus == STATUS_DEAD || bossStatus == STATUS_FLEE){
			this.btnBoss.SetDisabled(true);
			this.btnInfo.SetDisabled(true);
			this.btnDefault.SetDisabled(true);
			this.ChangePos(false);
		}else{
			this.btnBoss.SetDisabled(false);
			this.btnInfo.SetDisabled(false);
			this.btnDefault.SetDisabled(false);
			this.ChangePos(true);
		}

		// bossInfo comes from the "boss_type" lookup above; the same head icon is loaded three
		// times, for the grey-drawn copy, the portrait and the fight mask.
		colorItemImage = (Texture)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/" + bossInfo.headIcon);
		this.lblBoss.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/" + bossInfo.headIcon);
		this.attackBossMask.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/" + bossInfo.headIcon);
		this.attackBack.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/attackback_" + Datas.instance ().getRaceId());
		// Starts the countdown from this moment, so Update only subtracts time that passes after
		// the row is set.
		this.bossTime = GameMain.unixtime ();
	}

	/// <summary>
	/// The dead or fled layout moves every widget 30 px left (btnInfo 32 px) and hides the
	/// selection toggle.
	/// </summary>
	void ChangePos (bool bAlive)
	{
		if (bAlive) {
			this.lblBoss.rect.x = 55;
			// Rect is a struct, so this copies the portrait's position after it is set; the fight
			// mask stays aligned with the portrait in both layouts.
			this.attackBossMask.rect = this.lblBoss.rect;
			this.btnBoss.rect.x = 58;
			this.lblLevelMask.rect.x = 135;
			this.lblLevel.rect.x = 153;
			this.lblBack.rect.x = 120;
			this.bossName.rect.x = 215;
			this.lblFinderTitle.rect.x = 205;
			this.lblFinderName.rect.x = 340;
			this.KillerTitle.rect.x = 205;
			this.KillerName.rect.x = 340;
			this.attackerTitle.rect.x = 502;
			this.attackerNum.rect.x = 605;
			this.bossInfoBack.rect.x = 200;
			this.btnInfo.rect.x = 172;
			this.toggleBoss.SetVisible (true);
		} else {
			this.lblBoss.rect.x = 25;
			this.attackBossMask.rect = this.lblBoss.rect;
			this.btnBoss.rect.x = 28;
			this.lblLevelMask.rect.x = 105;
			this.lblLevel.rect.x = 123;
			this.lblBack.rect.x = 90;
			this.bossName.rect.x = 185;
			this.lblFinderTitle.rect.x = 175;
			this.lblFinderName.rect.x = 310;
			this.KillerTitle.rect.x = 175;
			this.KillerName.rect.x = 310;
			this.attackerTitle.rect.x = 472;
			this.attackerNum.rect.x = 575;
			this.bossInfoBack.rect.x = 170;
			this.btnInfo.rect.x = 140;
			this.toggleBoss.SetVisible (false);
		}
	}

	//计时
	public override void  Update ()
	{
		base.Update ();
		bShowMsk = Global.INT32 (m_data ["selected"]) == 1;
		this.toggleBoss.selected = bShowMsk;

		if (bossStatus == STATUS_FIGHTING) {
			this.playAnimation ();
		}
		// Only elapsed whole seconds since bossTime are subtracted. Example: aliveTime 100,
		// bossTime 1000, now 1003 gives 97, and bossTime moves to 1003.
		if (bossStatus == STATUS_ALIVE && aliveTime > 0) { //活着
			long curUnixTime = GameMain.unixtime ();
			long offsetTime = curUnixTime - bossTime;
			aliveTime -= offsetTime;
			if (aliveTime <= 0) { //逃跑
				this.bossStatus = STATUS_FLEE;
				this.lblTime.txt = Data.getArString ("Allianceboss.escape");	
				this.lblTimeTitle.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/flee");
				this.lblStatusMask.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture ("Textures/UI/decoration/flee_mask");
				// A row that flees while selected is deselected through the menu.
				if (bShowMsk == true) {
					ClearSelect (bossTrueID);
				}
			} else {
				this.lblTime.txt = Global.timeFormatStr (aliveTime);
				bossTime = curUnixTime;
			}
		}
		// Repeated every frame so that a status change made by the countdown or by SetBossAttack
		// updates the buttons and layout straight away.
		if (bossStatus == STATUS_DEAD || bossStatus == STATUS_FLEE) {
			this.btnBoss.SetDisabled (true);
			this.btnInfo.SetDisabled (true);
			this.btnDefault.SetDisabled (true);
			this.ChangePos (false);
		} else {
			this.btnBoss.SetDisabled (false);
			this.btnInfo.SetDisabled (false);
			this.btnDefault.SetDisabled (false);
			this.ChangePos (true);
		}
	}

	/// <summary>
	/// Only the animation frames are released; the other fields stay as they are until the next
	/// SetRowData.
	/// </summary>
	public override void  Clear ()
	{
		if (swordTexs != null && swordTexs.length > 0)
			this.swordTexs.Clear ();
	}

	public override int  Draw ()
	{
		GUI.BeginGroup (rect);
		// The caller's GUI colour is restored after EndGroup.
		Color color = GUI.color;
		if (bossStatus == STATUS_DEAD) { //boss死亡
			this.lblTime.mystyle.normal.textColor = new Color (138f / 255.0f, 53f / 255.0f, 42f / 255.0f, 1);
			this.lblFinderTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.lblFinderName.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.KillerTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.KillerName.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.attackerTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.attackerNum.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
		} else if (bossStatus == STATUS_ALIVE) { //boss活着
			this.lblTime.mystyle.normal.textColor = new Color (136f / 255.0f, 26f / 255.0f, 2.0f / 255.0f, 1);
			this.lblFinderTitle.mystyle.normal.textColor = new Color (114f / 255.0f, 69f / 255.0f, 10f / 255.0f, 1);
			this.lblFinderName.mystyle.normal.textColor = new Color (77f / 255.0f, 59f / 255.0f, 49f / 255.0f, 1);
			this.KillerTitle.mystyle.normal.textColor = new Color (114f / 255.0f, 69f / 255.0f, 10f / 255.0f, 1);
			this.KillerName.mystyle.normal.textColor = new Color (77f / 255.0f, 59f / 255.0f, 49f / 255.0f, 1);
			this.attackerTitle.mystyle.normal.textColor = new Color (114f / 255.0f, 69f / 255.0f, 10f / 255.0f, 1);
			this.attackerNum.mystyle.normal.textColor = new Color (77f / 255.0f, 59f / 255.0f, 49f / 255.0f, 1);
		} else if (bossStatus == STATUS_FLEE) { //boss逃跑
			this.lblTime.mystyle.normal.textColor = new Color (83f / 255.0f, 80f / 255.0f, 66f / 255.0f, 1);
			this.lblFinderTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.lblFinderName.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.KillerTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.KillerName.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.attackerTitle.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
			this.attackerNum.mystyle.normal.textColor = new Color (70f / 255.0f, 63f / 255.0f, 53f / 255.0f, 1);
		}
		// This is the colour on entry, because nothing has changed GUI.color yet; each tint below
		// resets to it.
		Color white = GUI.color;
		// The fight overlay is drawn first, so the portrait and level drawn later appear on top of
		// it.
		if (bossStatus == STATUS_FIGHTING) {
			this.attackBack.Draw ();
			this.attackMask.Draw ();
			this.attackBossShadow.Draw ();
			this.attackTitleBack.Draw ();
			this.attackTitle.Draw ();
			this.attackLabel.Draw ();
			this.attackAnim.Draw ();
		}
		// The highlight mask appears only on selected rows that are not fighting.
		if (this.bShowMsk && bossStatus != STATUS_FIGHTING)
			this.itemMask.Draw ();
		
		if (bossStatus != STATUS_FIGHTING) {
			if (bossStatus == STATUS_DEAD || bossStatus == STATUS_FLEE) {
				GUI.color = matColor;
				this.lblBack.Draw ();
				GUI.color = white;
			} else {
				this.lblBack.Draw ();
			}
		}
		if (bossStatus == STATUS_FIGHTING) { //攻打中
			this.lblBoss.Draw ();
			// matColor3's alpha comes from playAnimation, so the boss mask pulses.
			GUI.color = matColor3;
			this.attackBossMask.Draw ();
			GUI.color = white;
			this.lblLevelMask.Draw ();	
		} else if (bossStatus == STATUS_DEAD) {
			// Dead and fled portraits use the grey-tint material and grayColor instead of the
			// normal style.
			this.lblBoss.DrawTex (lblBoss.rect, (Texture2D)colorItemImage, mat, grayColor); 
			this.lblLevelMask.DrawTex (lblLevelMask.rect, lblLevelMask.mystyle.normal.background, mat, grayColor);	
		} else if (bossStatus == STATUS_FLEE) {
			this.lblBoss.DrawTex (lblBoss.rect, (Texture2D)colorItemImage, mat, grayColor);
			this.lblLevelMask.DrawTex (lblLevelMask.rect, lblLevelMask.mystyle.normal.background, mat, grayColor);	
		} else {
			this.lblBoss.Draw ();
			this.lblLevelMask.Draw ();	
		}
		this.lblLevel.Draw ();

		// While fighting, text, info widgets and time are hidden, and only the overlay, portrait
		// and level show.
		if (bossStatus != STATUS_FIGHTING) {
			this.bossName.Draw ();
			// The info button is drawn only for a living boss.
			if (bossStatus == STATUS_ALIVE) {
				this.btnInfo.Draw ();
			}
			if (bossStatus == STATUS_DEAD || bossStatus == STATUS_FLEE) {
				GUI.color = matColor2;
				this.bossInfoBack.Draw ();
				GUI.color = white;
			} else {
				this.bossInfoBack.Draw ();
			}
			this.lblFinderTitle.Draw ();
			this.lblFinderName.Draw ();
			this.KillerTitle.Draw ();
			this.KillerName.Draw ();
			this.attackerTitle.Draw ();
			this.attackerNum.Draw ();
			if (bossStatus == STATUS_DEAD || bossStatus == STATUS_FLEE) {
				this.lblStatusMask.Draw ();
				this.lblTimeTitle.Draw ();
			}
			this.lblTimeBack.Draw ();
		
			this.lblTime.Draw ();
		}

		this.btnBoss.Draw ();
		DrawDefaultBtn ();
		this.toggleBoss.Draw ();
		this.line.Draw ();
		GUI.EndGroup ();
		GUI.color = color;
		
		// Every row reports 0 here; the result does not depend on status.
		return 0;
	}

	//boss图片置灰时需试用
	Material mat;
	public Material colorMaterial;
	public Texture colorItemImage;
	public Color matColor;
	public Color matColor2;
	public Color matColor3;
	public Color grayColor ;
	/// <summary>
	/// True while curAlpha is rising, false while it is falling.
	/// </summary>
	bool bAddAlpha ;
}
