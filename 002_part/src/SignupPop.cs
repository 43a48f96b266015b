/*
 * Builds a monthly login-reward calendar popup. SignupPop reads the month layout, signed days,
 * daily rewards and milestone chests from SignUpCalendar, clones a template SignupDateItem for
 * each day into a seven-column grid, and places a check-in button over today's cell. OnPush
 * resolves the festival theme before InitSignupConfig builds the grid. InitSignupConfig then calls
 * InitBtnClaimsLightAndText and AdjustPrecentBar, which depend on the chests and signDays it has
 * just loaded. A successful check-in updates the local signed array and SignUpCalendar and
 * rebuilds the layout, and Update also rebuilds whenever SignUpCalendar.Updated is raised.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang;

using fortress;
using fortress.Themes;
	
[Serializable]
public class SignupDateItem : UIObject {
	public NumberLabel lb_date;
	public Label img_today;
	public Label img_claimed;
	public ItemPic img_reward;
	public Rect padding_Reward;
	public Label img_mask;
	public Button btn_claim;
	public Label lb_itemCount;
	public Rect padding_ItemCount;
	public Rect padding_Claimed;
	public bool isToday = false;
	
	/// <summary>
	/// Pins each child to this cell's top-left corner plus its padding, so it must run after the
	/// cell's own rect is set. Only the x and y of a padding are used.
	/// </summary>
	public override void Init() {
		SetModifiedPos(lb_date);
		SetModifiedPos(img_today);
		SetModifiedPos(img_claimed, padding_Claimed);
		SetModifiedPos(lb_itemCount, padding_ItemCount);
		SetModifiedPos(img_reward, padding_Reward);
		SetModifiedPos(img_mask);
		SetModifiedPos(btn_claim);
	}
	
	private void SetModifiedPos(UIObject obj, Rect padding) {
		if (obj == null) return;
		
		// Example: a cell at (100, 200) with padding_Reward at (10, 5) puts img_reward at (110,
		// 205).
		obj.rect.x = padding.x + rect.x;
		obj.rect.y = padding.y + rect.y;
	}
	
	private void SetModifiedPos(UIObject obj) {
		// This Rect has zero x and y, so a child with no padding field lands exactly on the cell's
		// corner.
		SetModifiedPos(obj, new Rect(){width=rect.width,height=rect.height});
	}
	private void DrawUIObject(UIObject obj) {
		if (null != obj) obj.Draw();
	}
	/// <summary>
	/// Later calls are drawn over earlier ones, so the today highlight sits underneath and the
	/// claim button is on top.
	/// </summary>
	public override int Draw() {
		DrawUIObject(img_today);
		DrawUIObject(img_reward);
		DrawUIObject(img_claimed);
		DrawUIObject(img_mask);
		DrawUIObject(lb_itemCount);
		DrawUIObject(lb_date);
		DrawUIObject(btn_claim);
		return 0;
	}
}

[Serializable]
public class SignupPop : PopMenu {
	/// <summary>
	/// Template cell cloned once per day. The clones are kept in signupDates, indexed by day number
	/// minus one.
	/// </summary>
	public SignupDateItem oriSignupDate;
	private SignupDateItem[] signupDates;
	
	public Label lblDay;
	public Label lblWeek;
	public Label lblSignIcon;
	
	
	public NumberLabel lblNumber;
	public Label lblComing;
	public PercentBar percentBar;
	public Label rankTip;
	public Label signCnt;
	public Label lblDes;
	public Label timer;
	public Label lineTop1;
	public Label lb_titleBG;
	public Button btn1;
	public Button btn2;
	public Button btn3;
	public Button btn4;
	public Button btn5;
	
	public Label ori_chestBlink;
	private Label clonedChestBlink;
	
	public Button btnToday;
	public Label tipArrow; 
	public Label tipText;
	public ComposedUIObj tipcom;
	
	public Label lblTime;
	public Label line;
	public Label lineT; // Horizontal Top Line
	public Label lineB; // Horizontal Bottom Line
	public Label lineL; // Vertical Left Line
	public Label lineR; // Vertical Right Line
	
	
	private Label[] weekLbls = new Label[7];
	/// <summary>
	/// Keys under "Calendar." for the localized header names. Sunday is listed first, so grid
	/// column 0 is Sunday.
	/// </summary>
	private string[] weekStrs = new string[7] {
		"Sunday","Monday","Tuesday","Wednesday","Thursday","Friday","Saturday"
	};
	private Label[] loginedlbls = new Label[31];	
	private NumberLabel[] dayLabels = new NumberLabel[31];	
	/// <summary>
	/// Replaced in Init by the five serialized chest buttons; chest i uses btnClaims[i].
	/// </summary>
	private Button[] btnClaims = new Button[5];
	private Label[] innerLinesH;
	private Label[] innerLinesV;
	private Label[] rankTipLbls;
	public GUIStyle innerLineStyleH;
	public GUIStyle innerLineStyleV;
	
	/// <summary>
	/// Sign-day thresholds of the chests in ascending order, with -1 in slots that have no chest.
	/// It is rebuilt by InitBtnClaimsLightAndText and read by AdjustPrecentBar.
	/// </summary>
	private int[] rankArr;
	/// <summary>
	/// Column of day 1, so day d sits in grid cell d + start - 1.
	/// </summary>
	public int start; // start week of month
	public int dayCount = 31;
	public int today = 22;
	private int signDays;
	private UnityScript.Lang.Array chests;
	/// <summary>
	/// signed[d - 1] tells whether day d has been checked in, so today is looked up as signed[today
	/// - 1].
	/// </summary>
	private bool[] signed;
	
	private ThemeData_SignUp currentThemeData = null;
	
	/// <summary>
	/// Clones the seven weekday headers 75 pixels apart and wires the today button to CheckIn.
	/// innerLinesV is sized here because the column count is fixed, while InitSignupConfig sizes
	/// innerLinesH per month.
	/// </summary>
	public override void Init() {	
		base.Init();		
		innerLinesV = new Label[6];
		
		for(var i = 0; i < weekStrs.Length; ++i) {
			weekLbls[i] = Instantiate(lblWeek) as Label;
			weekLbls[i].rect.x += 75 * i;
			weekLbls[i].txt = Data.getArString("Calendar." + weekStrs[i]);
		}
		
		lblNumber.Init();
		btnClaims = new Button[]{btn1, btn2, btn3, btn4, btn5};
		btnToday.OnClick = new Action(CheckIn);
	}
	
	/// <summary>
	/// Clears the tip container and the chest list, and destroys the milestone labels, leaving
	/// nulls in rankTipLbls.
	/// </summary>
	public override void OnPopOver() {
		tipcom.clearUIObject();
		chests.Clear();
		
		for (int i = 0; i < rankArr.Length; ++i) 
		{
			UIObject.TryDestroy(rankTipLbls[i]);
			rankTipLbls[i] = null;
		}
	}
	
	public override void OnPush(object param) {
		// Clears the flag before building, so Update does not rebuild again straight away for a
		// change this build already includes.
		SignUpCalendar.Updated = false;
		
		InitThemeConfig();
		InitSignupConfig();
	}

	public override void OnPop() {
		DestroyInitUIS(weekLbls);
		DestroyInitUIS(loginedlbls);
		DestroyInitUIS(dayLabels);
		DestroyInitUIS(innerLinesH);
		DestroyInitUIS(innerLinesV);
		
		DestroyInitUIS(rankTipLbls);
		
		DestroyInitUIS(signupDates);
		
		if(clonedChestBlink) UIObject.TryDestroy(clonedChestBlink);
	}
	
	private void DestroyInitUIS(UIObject[] uis) {
		foreach(UIObject ui in uis)
			if(ui != null) UIObject.TryDestroy(ui);
		
	}
	
	/// <summary>
	/// Reads calendarTheme from the player seed and falls back to Normal when the key is missing or
	/// is not a defined FestivalThemeCategory. Without a ThemeConfig_SignUp component,
	/// currentThemeData is left unchanged.
	/// </summary>
	private void InitThemeConfig()	{
		ThemeConfig_SignUp configLoader = (ThemeConfig_SignUp)this.GetComponent(typeof(ThemeConfig_SignUp));
		
		if(configLoader != null) {
			Constant.FestivalThemeCategory seedTheme = Constant.FestivalThemeCategory.Normal;
			HashObject seed = GameMain.instance().getSeed();
			
			if(seed["calendarTheme"] != null) {
				seedTheme = (Constant.FestivalThemeCategory)Global.INT32(seed["calendarTheme"]);
				
				if(!Util.CheckEnumContainsValue(typeof(Constant.FestivalThemeCategory), (int)seedTheme))
					seedTheme = Constant.FestivalThemeCategory.Normal;
			}
			
			configLoader.InitializeTheme(seedTheme);
			
			currentThemeData = configLoader.GetCurrentThemeData();
		}
	}
	
	/// <summary>
	/// Rebuilds the whole calendar from SignUpCalendar. It runs on push, from Update when the
	/// calendar reports a change, and after a check-in, and each call creates new cell and line
	/// clones.
	/// </summary>
	private void InitSignupConfig()	{
		if(currentThemeData != null) {
			ori_chestBlink.mystyle.normal.background = currentThemeData.blinkEffect;
			lb_titleBG.mystyle.normal.background = currentThemeData.banner;
		}
		
		signDays = SignUpCalendar.SignedDaysCount();
		lblDes.txt = Data.getArString("LogInCalendar.Tip");
		start = SignUpCalendar.FirstDayOfWeek();
		dayCount = SignUpCalendar.DaysTotal();
		today = SignUpCalendar.Today();
		
		// Chests & Rewords
		chests = SignUpCalendar.RewordChests();
		
		// 1.하루출석 받은리스트
		signed =SignUpCalendar.SignedDays();
		// Label
		loginedlbls = new Label[dayCount];
		dayLabels = new NumberLabel[dayCount];
		
		signupDates = new SignupDateItem[dayCount];
		
		
		// make line
		var lineCount = start + dayCount;
		// start + dayCount is the number of cells the month fills. More than 35 needs a sixth row.
		// For example, start=5 with 31 days gives 36.
		if (lineCount > 35) {
			// 6week
			innerLinesH = new Label[5];
			// Each row is 72 pixels high, so six rows give a border height of 432 (4 * 108) and
			// five rows give 360 (4 * 90).
			lineL.rect.height = 4 * 108;
			lineR.rect.height = 4 * 108;
			lineB.rect.y = lineT.rect.y + 4 * 108;
		} else {
			// 5week
			innerLinesH = new Label[4];
			lineL.rect.height = 4 * 90;
			lineR.rect.height = 4 * 90;
			lineB.rect.y = lineT.rect.y + 4 * 90;
		}
		
		for(var i = 0; i < innerLinesH.Length; ++i) {
			innerLinesH[i] = Instantiate(line) as Label;
			innerLinesH[i].mystyle = innerLineStyleH;
			innerLinesH[i].rect.width = lineT.rect.width;
			innerLinesH[i].rect.height = 2;
			innerLinesH[i].rect.x = lineL.rect.x;
			// Row separators sit every 72 pixels (4 * 18) below the top border: five for a six-row
			// month, four for a five-row month.
			innerLinesH[i].rect.y = lineT.rect.y + (i + 1) * (4 * 18);
		}
		
		for(var i = 0; i < innerLinesV.Length; ++i) {
			innerLinesV[i] = Instantiate(line) as Label;
			innerLinesV[i].mystyle = innerLineStyleV;
			innerLinesV[i].rect.width = 2;
			innerLinesV[i].rect.height = lineL.rect.height;
			// Six column separators at 72-pixel steps split the grid into seven columns.
			innerLinesV[i].rect.x = lineL.rect.x + (18 * 4) * (i + 1);
			innerLinesV[i].rect.y = lineT.rect.y;
		}
	
		lblSignIcon.mystyle.normal.background = TextureConfig.instance().LoadLocalTextureByKey("icon_Race48", TextureType.ICON);
				
		var week = 0;
		var x = 0;
		// Today's button is enabled with the sign texture only while today is unchecked. Once
		// today is signed, it shows the checked texture, is disabled, and the tip is hidden.
		if(!signed[today-1]){
			btnToday.SetDisabled(false);
			btnToday.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/Sign");
			btnToday.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/Sign");
			tipcom.SetVisible(true);
		}
		else {
			btnToday.SetDisabled(true);
			btnToday.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/Checked");
			btnToday.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/Checked");
			tipcom.SetVisible(false);
		}
		
		
		// Today's cell index, e.g. start = 3 and today = 10 give index 12, so week 1 and column 5.
		// The button is placed one pixel inside that cell.
		week = (today + start - 1) / 7;
		x = (today + start - 1) % 7;
		
		btnToday.rect.x = lineL.rect.x + x * 72 + 1;
		btnToday.rect.y = lineT.rect.y + week * 72 + 1;		
		
		// Players with fewer than three sign-ins who have not checked in today get a tip pointing
		// at today's cell. Everyone else gets a tip pointing at the next chest.
		if(Data.GetSignUpCnt() < 3 && !signed[today-1]) AdjustTipPosition(x, week);
		else AdjustTipPosition();
		
		
		// some calendar element
		for(var i = start; i < dayCount + start; ++i) {
			week = i / 7;
			x = i % 7;		
			var newItem = Instantiate(oriSignupDate) as SignupDateItem;
			var index = (i - start);
			newItem.lb_date.txt = (i - start + 1) + "";
			newItem.rect.x = lineL.rect.x + x * 72;
			newItem.rect.y = lineT.rect.y + week * 72;
			newItem.gameObject.name = string.Format("SignupItem({0},{1})(Clone)", x, week);
			
            newItem.lb_itemCount.txt = GetItemCountOfDailyReward(index);
			
			var itemId = GetItemIdOfDailyReward(index);
		
			newItem.img_reward.SetId(itemId);
			
			newItem.btn_claim.clickParam = index + 1;
			newItem.btn_claim.OnClick = new Action<int>(EventHandle_ClickDailyButton);
			
			// The claimed mark stays only on signed days, the mask only on days after today, and
			// the highlight only on today's cell.
			if(!signed[i-start]) newItem.img_claimed = null;
			if(i-start < today) newItem.img_mask = null;
			if(i-start + 1 != today) newItem.img_today = null;
			else newItem.isToday = true;
			
			// Init must come after the cell's rect is set and its parts are removed, because it
			// positions children relative to the cell.
			newItem.Init();
			
			signupDates[i-start] = newItem;
		}
		
		InitBtnClaimsLightAndText();
		
		AdjustPrecentBar(rankArr);
		
		// CalendarTime is taken as Unix seconds from startTime. The resulting year and localized
		// month name fill the title.
		var calTime = startTime.AddSeconds(SignUpCalendar.CalendarTime());
		title.txt = string.Format(Data.getArString("LogInCalendar.LogInReward"), calTime.Year, Data.getArString("Calendar." + calTime.ToString("MMMM")));
	}
	
	private void InitBtnClaimsLightAndText()	{
		var btnLightCnt = 0;
		// Counts today as one more possible sign-in while it is still unchecked.
		if(!signed[today-1]) btnLightCnt = 1;

		var i = 0;
		
		rankArr = new int[]{-1,-1,-1,-1,-1}; 		
		rankTipLbls = new Label[rankArr.Length];
		for(i = 0; i < rankArr.Length; ++i) {
			rankTipLbls[i] = Instantiate(rankTip) as Label;
			// Spreads the labels evenly over the bar width minus 100 pixels, e.g. a width of 500
			// gives steps of 100.
			rankTipLbls[i].rect.x = percentBar.rect.x + i * ((percentBar.rect.width - 100) / (rankArr.Length - 1));  
		}		
		
		// Sorting by ChestId keeps rankArr ascending, which AdjustPrecentBar's interpolation
		// relies on, and ties chest order to button order.
		chests.Sort(delegate(System.Object o1, System.Object o2) {
			return Global.INT32((o1 as SignUpChest).ChestId) - Global.INT32((o2 as SignUpChest).ChestId);
		});	
		
		var shake = -1;
		
		// Chest i drives btnClaims[i], rankArr[i] and rankTipLbls[i], so at most five chests fit.
		for (i = 0; i < chests.length; ++i) {
			var chest = chests[i] as SignUpChest;
			signDays = SignUpCalendar.SignedDaysCount();
			rankArr[i] = chest.ChestId;			
			
			btnClaims[i].clickParam = new Hash{
				{"rewardDays",chest.ChestId}
			};
			// The number of sign-ins this chest still needs; zero or less means its threshold is
			// reached.
			var restday = chest.ChestId - signDays;
			
			if(currentThemeData != null && currentThemeData.chestTextures != null && i < currentThemeData.chestTextures.Length)
				if(chest.Claimed) btnClaims[i].image = currentThemeData.chestTextures[i].claimed;
				else btnClaims[i].image = currentThemeData.chestTextures[i].notClaim;				
			
			btnClaims[i].OnClick = new Action<object>(delegate(object param) {
				ShowChestDetail(Global.INT32((param as Hashtable)["rewardDays"]));
			});
			
			// The day label shows only if the chest is reachable this month. With dayCount 30 and
			// today 20 unsigned, 30 - 20 + 1 = 11 sign-ins remain, so restday 10 shows the label
			// and restday 12 shows nothing.
			if(chest.Claimed) 
				rankTipLbls[i].txt = Data.getArString("Common.Received");
			else if (dayCount - today + btnLightCnt >= restday) 
				rankTipLbls[i].txt = string.Format(Data.getArString("LogInCalendar.XDays"), chest.ChestId);
			else 
				rankTipLbls[i].txt = string.Empty;
				
			
			// shake ends as the lowest index of a reached, claimable, unclaimed chest, and the
			// blink effect is cloned over that button.
			if(restday <= 0 && chest.CanClaim && !chest.Claimed) {
				if(shake < 0) shake = i;
				else shake = System.Math.Min(shake, i);
			}
		}
		
		if(ori_chestBlink && shake >= 0) {
			clonedChestBlink = Instantiate(ori_chestBlink) as Label;
			clonedChestBlink.gameObject.name = "blinkChestEffect(Clone)";
			clonedChestBlink.rect.x = btnClaims[shake].rect.x;
			clonedChestBlink.rect.y = btnClaims[shake].rect.y;
			
		} else if(shake < 0 && clonedChestBlink) UIObject.TryDestroy(clonedChestBlink);
		
		for(i = chests.length; i < rankTipLbls.Length; ++i)
			rankTipLbls[i].txt = string.Empty;
	}
	
	public override void Start () {
	}
	
	public DateTime curTime;
	public DateTime startTime = new DateTime(1970,1,1);
    /// <summary>
    /// Each frame refreshes curTime and the HH:MM timer. When SignUpCalendar.Updated is set, it
    /// clears the flag and rebuilds the calendar once.
    /// </summary>
    public override void Update () {		
		curTime = startTime.AddSeconds(SignUpCalendar.CalendarTime());
		
		if (SignUpCalendar.Updated == true)
		{
			SignUpCalendar.Updated = false;
			InitSignupConfig();			
		}		

		timer.txt = Util.FormatUnixTimeHHMM(SignUpCalendar.CalendarTime());

	}
	
	/// <summary>
	/// Maps signDays onto the bar from a 5-point base, adding 25 points per reached threshold after
	/// the first and filling the gap to the next threshold in proportion. With ranks 3, 7, 14, 21,
	/// 28 and signDays 10, i = 1 gives 30, then i = 2 gives progress 1 + 3/7, about 1.43, so about
	/// 40.7. The -1 slots are skipped.
	/// </summary>
	private void AdjustPrecentBar(int[] ranks) {
		
		float totalCount = 100;
		int arrayCount = ranks.Length;
		float percent = 0;
		
		// 첫번째 순위를 채우기도 전에 끝났다면 처음은 5%로 계산
		
		if(ranks[0] > signDays) percent = 5;
		else {
			for(var i=1; i<arrayCount; ++i) {
				if(ranks[i] > 0) {
					// 20|40|60|80
					if(ranks[i] <= (signDays)) {
						percent = i * totalCount / (arrayCount - 1) + 5;
					} else if(ranks[i] > (signDays)) {
						// Multiplying by 1f makes the division floating point.
						float progress = i + (((signDays) - (ranks[i-1])) * 1f) / (ranks[i] - ranks[i-1]) * 1f - 1;
						percent = progress * (totalCount / (arrayCount - 1)) + 5;
						break;
					}
				}
			}
		}
		
		percentBar.Init(percent, totalCount);
	}
		
	/// <summary>
	/// Places the tip above today's cell at column x and row y. Columns 5 and 6 pin the bubble at x
	/// 372 and slide the arrow instead, to 70 for column 5 and 142 for column 6.
	/// </summary>
	private void AdjustTipPosition(int x, int y) {
		
		tipcom.SetVisible(true);
		tipText.txt = Data.getArString("LogInCalendar.ClickToSign");
		int localX = x;
		tipcom.rect.y = 90 + y*4*18;
			
		// 금일출석이 가능하다면 x값의 따라 윈도우 위치변경
		if(localX == 6 || localX == 5) {
			tipArrow.rect.x = 70 + (72 * (localX - 5));
			tipcom.rect.x = 372;
		} else {
			tipArrow.rect.x = 40;
			tipcom.rect.x = 40 + x*4*18;
		}
	}
	
	/// <summary>
	/// Points the tip at the first chest, in the list's current order, that is neither claimable
	/// nor claimed, provided its restday can still be reached this month; otherwise it hides the
	/// tip. If no such chest exists, the tip keeps its previous visibility.
	/// </summary>
	private void AdjustTipPosition() {
		int btnLightCnt = 0;
		if(!signed[today-1]) btnLightCnt = 1;
		
		for (var i = 0; i < chests.length; ++i) {
			var chest = chests[i] as SignUpChest;
			
			if(!chest.CanClaim && !chest.Claimed){
				var restday = chest.ChestId - signDays;
				if (dayCount - today + btnLightCnt >= restday) {
					tipText.txt = string.Format(Data.getArString("LogInCalendar.LogInXDays"), restday);
					tipcom.SetVisible(true);				
					tipcom.rect.y = btnClaims[i].rect.y - 50;
					// For the fifth button, the bubble moves 100 pixels left and the arrow moves
					// to 140 so it still points at the button.
					if(i == 4){
						tipcom.rect.x = btnClaims[i].rect.x - 100;
						tipArrow.rect.x = 140;
					}
					else{
						tipcom.rect.x = btnClaims[i].rect.x;
						tipArrow.rect.x = 40;
					}
				}
				else tipcom.SetVisible(false);
				
				break;
			}
		}	
	}
	
	
	/// <summary>
	/// Opens ChestDetail for the milestone chest whose ChestId equals rewardDays. remainDays turns
	/// negative once signDays passes the threshold.
	/// </summary>
	private void ShowChestDetail(int rewardDays) {
		var item  = SignUpCalendar.GetSignUpChest(rewardDays);
		var restday = item.ChestId - signDays;
		var hash = new Hash {
			{"ID", -1},
			{"rewardId", rewardDays},
			{"remainDays", restday},
			{"canclaim", item.CanClaim},
			{"claimed", item.Claimed},
			{"Category", MyItems.Category.SignRewordChest},
			{"subItems", item.Items}			
		};

		var signupChest = new HashObject(hash);
		
		MenuMgr.instance.PushMenu("ChestDetail", signupChest, "trans_pop");
	}
	
	/// <summary>
	/// rewardDays is the day number taken from the cell's clickParam. Several items open a
	/// DailySignup bundle, a single chest item opens its contents from chestlist, and any other
	/// single item on today's unclaimed cell checks in instead.
	/// </summary>
	private void EventHandle_ClickDailyButton(int rewardDays) {
		Debug.Log ("clicked " + rewardDays);
		SignUpChest item = SignUpCalendar.GetDailyRewardByDay(rewardDays);
		
		if(item != null) {
			var keys = _Global.GetObjectKeys(item.Items);
			
			if(keys.Count > 1) {
				var hash = new Hash {
					{"ID", item.ChestId},
					{"Category", MyItems.Category.DailySignup},
					{"subItems", item.Items},
					{"canclaim", item.CanClaim},
					{"claimed", item.Claimed}
				};
				
				var signupChest = new HashObject(hash);				
				MenuMgr.instance.PushMenu("ChestDetail", signupChest, "trans_pop"); //꾸러미를 출력		
			} else {
				// 하루치 보상상자 출력
				var itemID = Global.INT32(keys[0].ToString().Substring(1));
				if(MyItems.GetItemCategory(itemID) == MyItems.Category.Chest) {
					var hash = new Hash {
						{"ID", rewardDays},
						{"ChestID", itemID},
						{"Category", MyItems.Category.DailySignup_SingleChest},
						{"subItems", ((Data)Datas.instance()).chestlist()["i" + itemID]},
						{"canclaim", item.CanClaim},
						{"claimed", item.Claimed}
					};
					
					var signupChest = new HashObject(hash);
					
					MenuMgr.instance.PushMenu("ChestDetail", signupChest, "trans_pop"); //보상을 출력
				} else if(rewardDays == today && item.CanClaim && !item.Claimed) {
					Debug.Log (item.CanClaim + "|" + item.Claimed + "|" + item.ChestId + "|" + rewardDays + "|" + today);
					CheckIn();
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Returns "i" plus the reward's item id, or an empty string when the id is 0.
	/// </summary>
	private string GetIconOfDailyReward(int rewardDays) {
		var support = string.Empty;
		var itemID = GetItemIdOfDailyReward(rewardDays);
		if(itemID > 0) support = "i" + itemID;
		 
		return support;
	}
	
	// 오늘출석보상 아이콘
	private int GetItemIdOfDailyReward(int rewardDays) {
		// The index is zero-based, so the calendar is queried for day index + 1. A bundle gives
		// the theme's special chest icon (0 with no theme), a single item gives its own id, and an
		// empty day gives 0.
		var itemId=0;
		var item = SignUpCalendar.GetDailyRewardByDay(rewardDays + 1);
		if(item != null) {			
			var keys = _Global.GetObjectKeys(item.Items);
			if(keys.length > 1) { if(currentThemeData != null) itemId = Global.INT32(currentThemeData.specialChestIcon.ToString().Substring(1)); }
			else if(keys.length == 1)  { 
				var iId = Global.INT32(keys[0].ToString().Substring(1));
				itemId = iId;
			}
		}
		return itemId;
	}
	
	/// <summary>
	/// Returns "X" plus the amount for single-item days, e.g. an amount of 3 gives "X3". Bundles
	/// and empty days give an empty string.
	/// </summary>
	private string GetItemCountOfDailyReward(int rewardDays) {
		var support = string.Empty;
		var item = SignUpCalendar.GetDailyRewardByDay(rewardDays + 1);
		if(item != null) {			
			var keys = _Global.GetObjectKeys(item.Items);
			if(keys.length == 1) support = "X" + Global.INT32(item.Items[keys[0].ToString()]);
		}
		
		return support;
	}
	
	private void CheckIn() {
		// netBlock stops a second request while one is in flight. It is set after the request is
		// issued and cleared by both callbacks.
		if(MenuMgr.instance.netBlock) return;
		
		UnityNet.UserCheckIn((result)=>{
			// On success, today is marked signed locally, the calendar records the check-in and
			// the daily reward, and the popup is rebuilt.
			signed[today-1] = true;
			SignUpCalendar.CheckIn(result, today);
			SignUpCalendar.ClaimDailyReward(result, today);
			RefreshAfterDailySignup();
			MenuMgr.instance.netBlock = false;
			Debug.Log("SignedDaysCount = " + SignUpCalendar.SignedDaysCount());
		}, (msg, errorCode)=> {
			MenuMgr.instance.netBlock = false;
			return false;
		});
		MenuMgr.instance.netBlock = true;
	}
	
	/// <summary>
	/// InitSignupConfig already builds the chest buttons and the bar, but UpdateTotalChestState
	/// runs after it, so both are built again to reflect the recomputed CanClaim flags.
	/// </summary>
	public virtual void RefreshAfterDailySignup() {
		AdjustTipPosition();
		
		InitSignupConfig();
		UpdateTotalChestState();
		InitBtnClaimsLightAndText();
		
		AdjustPrecentBar(rankArr);
	}
	
	private void UpdateTotalChestState()	{
		for (var i = 0; i < chests.length; ++i) {
			var chest = chests[i] as SignUpChest;
			// A chest is claimable once the sign-in count reaches its ChestId and it is not yet
			// claimed, e.g. ChestId 7 with 7 sign-ins.
			chest.CanClaim =  !chest.Claimed && chest.ChestId - SignUpCalendar.SignedDaysCount() <= 0;			
		}
	}
	
	/// <summary>
	/// Marks only the first chest whose ChestId equals rewards as claimed, then rebuilds the
	/// buttons; an unknown id changes nothing except triggering the rebuild.
	/// </summary>
	public virtual void ClaimRewards(int rewards) {
		foreach(SignUpChest item in chests) {
			if(item.ChestId == rewards) {
				item.Claimed = true;
				break;
			}
		}
		InitBtnClaimsLightAndText();
	}
	
	/// <summary>
	/// Left empty so the title is skipped in the normal pass; DrawCoverFrame draws it over the
	/// banner through base.DrawTitle.
	/// </summary>
	public override void DrawTitle() {
		
	}

	public override void DrawCoverFrame() {
		if(lb_titleBG) lb_titleBG.Draw();
		base.DrawTitle();
	}
	
	/// <summary>
	/// Later calls are drawn on top: headers, grid lines, day cells, milestone labels, the border,
	/// the bar, then the blink under the chest buttons.
	/// </summary>
	public override void DrawItem () {
		
		foreach(var weekLbl in weekLbls) weekLbl.Draw();				
		
		lineTop1.Draw();
		timer.Draw();
		// inner lines
		foreach(var innerLine in innerLinesH) innerLine.Draw();
		foreach(var innerLineV in innerLinesV) innerLineV.Draw();
		
		foreach(SignupDateItem item in signupDates) if(item) item.Draw();
		foreach(var rTip in rankTipLbls) rTip.Draw();	
		
		lineB.Draw();
		lineL.Draw();
		lineR.Draw();	
		lineT.Draw();	
		
		percentBar.Draw();		
		lblDes.Draw();
		if(clonedChestBlink) clonedChestBlink.Draw();
		for(var i = 0; i < btnClaims.Length; ++i)
			btnClaims[i].Draw();
		
		// Resets the GUI tint to white while keeping its alpha.
		var color = GUI.color;
		color.r = 1f;
		color.g = 1f;
		color.b = 1f;
		GUI.color = color;
	}
}
