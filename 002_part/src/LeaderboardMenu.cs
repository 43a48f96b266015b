/*
 * Shows a paged, searchable leaderboard with type tabs (glory, might, might gained, troops killed)
 * and a date-range toolbar, and fills a scroll list from Leaderboard.ReqLeaderBoard.
 * InitToolBarString reads seed flags to decide which type tabs exist, and toolbarValue maps each
 * tab position to a type code that CurType turns into the request type. Every change of tab, page
 * or search keyword goes through ResetDataSource. Its callback updates the list, the pager and the
 * empty message, and for glory it also updates the player's own row and the season countdown.
 * displaySetting switches the layout between a glory arrangement and one shared by the other
 * types.
 */
using System;
using UnityScript.Lang;
using fortress;

[System.Serializable]
public class LeaderboardMenu : ComposedMenu
{
	public Label lblFrameBack;

	public Label lblTipsBack;

	public Label lblTipColumns;

	public Label lblRank;

	public Label lblAlcAndName;

	public Label lblMight;

	public Label userName;

	public ToolBar toolBarTypes;

	public ToolBar toolBarDates;

	public Button btnHelp;

	public InputText input_key;

	public Button btn_x;

	public Button btn_search;

	public Label lbl_noresult;

	public Label lblTips1;

	public Label lblTips2;

	public ScrollList leaderList;

	public FullClickItem itemTemplate;

	public Input2Page inputPager;

	/// <summary>
	/// The committed search term sent with each request; text typed into input_key only becomes the
	/// keyword once Search accepts it.
	/// </summary>
	private string keyword;

	/// <summary>
	/// Points at the last menu that ran Init; a restart callback registered in Init sets it back to
	/// null.
	/// </summary>
	[System.NonSerialized]
	public static LeaderboardMenu instance;

	public Label myIndex;

	public Label mylblRank;

	public Label mylblName;

	public Label mylblAllianceName;

	public Label mylblMight;

	public Label t_bg;

	public Label t_bg2;

	public Label t_name;

	public Label t_name2;

	public Label l_my_bg;

	public Label gloryIcon;

	/// <summary>
	/// Season end time in Unix seconds. It is taken from glory responses only while the season date
	/// tab is selected, and FormatTimeLeft counts down against it each frame.
	/// </summary>
	private long endTime;

	/// <summary>
	/// True unless the seed's glory flags turn it off; when true, the glory tab is always at index
	/// 0, which the index-0 checks in DrawItem, displaySetting and changeToolBarDataString rely on.
	/// </summary>
	private bool gloryTabFlag;

	/// <summary>
	/// Parallel to toolBarTypes.toolbarStrings: entry i holds the Leaderboard type code for tab i.
	/// </summary>
	private int[] toolbarValue;

	public LeaderboardMenu()
	{
		this.gloryTabFlag = true;
	}

	public override void Init()
	{
		LeaderboardMenu.instance = this;
		GameMain.instance().resgisterRestartFunc(new GeneralsCallable(delegate
		{
			LeaderboardMenu result = null;
			LeaderboardMenu.instance = null;
			return result;
		}));
		base.Init();
		// Provisional height; displaySetting sets the list height again to 450 or 360 on every
		// push.
		this.leaderList.rect.height = 380f;
		this.InitToolBarString();
		// Initial glory date labels; displaySettingForGlory and displaySettingForOther replace
		// them whenever a layout is applied.
		this.toolBarDates.toolbarStrings = new string[]
		{
			fortress.Data.getArString("Glory.SeasonTab"),
			fortress.Data.getArString("Glory.LastSevenDays")
		};
		this.toolBarTypes.indexChangedFunc = index => this.toolBarTypes_SelectedIndex_Changed();
		this.toolBarDates.indexChangedFunc = index => this.toolBarDateTypes_SelectedIndex_Changed();
		this.input_key.hidInput = false;
		this.input_key.maxChar = (int)LocaleHelper.GetMaxNameLimit();
		this.leaderList.Init(this.itemTemplate);
		this.t_name.txt = 
			fortress.Data.getArString("Alliancewar.endsin") + ": ";
		this.lblTips1.txt = fortress.Data.getArString("Leaderboard.tipTrain");
		this.lblTips2.txt = fortress.Data.getArString("Leaderboard.tipDaily");
		this.btn_search.OnClick = new System.Action(this.Search);
		this.btn_search.txt = fortress.Data.getArString("Common.Search");
		this.inputPager.Init();
		this.inputPager.pageChangedHandler = new System.Action<int>(this.inputPager_Changed);
		this.btn_x.OnClick = new System.Action(this.ClearKeyword);
		this.lbl_noresult.txt = fortress.Data.getArString("Alliance.NO_Alliances");
		this.lbl_noresult.visible = false;
		this.keyword = string.Empty;
		// The help content follows the selected type tab: index 0 opens the glory help page, and
		// any other index opens the general ranking help.
		this.btnHelp.OnClick = new System.Action<object>(delegate(object param)
		{
			int typeIndex = this.toolBarTypes.selectedIndex;
			InGameHelpSetting inGameHelpSetting = new InGameHelpSetting();
			if (typeIndex == 0)
			{
				inGameHelpSetting.type = "other";
				inGameHelpSetting.key = "glory";
				inGameHelpSetting.name = fortress.Data.getArString("Glory.RankTitle");
			}
			else
			{
				inGameHelpSetting.type = "other";
				inGameHelpSetting.key = "rank";
				inGameHelpSetting.name = fortress.Data.getArString("Leaderboard.Title");
			}
			MenuMgr.instance.PushMenu("InGameHelp", inGameHelpSetting, "trans_horiz");
		});
	}

	public virtual void InitToolBarString()
	{
		bool showMight = true;
		bool showGained = true;
		bool showKilled = true;
		bool showGlory = true;
		
		var seed = GameMain.instance().getSeed();
		
		// Glory stays enabled only when both gloryTabFlag and gloryFlag are true; if the seed has
		// no gloryTabFlag key, the glory tab is shown and the field keeps its current value.
		if (seed["gloryTabFlag"] != null)
		{
			bool gloryOn = fortress.Global.ToBool(seed["gloryTabFlag"]);
			if (gloryOn)
			{
				gloryOn = fortress.Global.ToBool(seed["gloryFlag"]);
			}
			this.gloryTabFlag = gloryOn;
			showGlory = this.gloryTabFlag;
		}
		if (seed["mightTabFlag"] != null)
		{
			showMight = fortress.Global.ToBool(seed["mightTabFlag"]);
		}
		if (seed["mightGainedTabFlag"] != null)
		{
			showGained = fortress.Global.ToBool(seed["mightGainedTabFlag"]);
		}
		if (seed["troopTabFlag"] != null)
		{
			showKilled = fortress.Global.ToBool(seed["troopTabFlag"]);
		}
		// Tabs are filled in a fixed order (glory, might, gained, killed) and disabled ones are
		// skipped: each loop pass takes the first flag still set and clears it. For example, with
		// glory off and the others on there are three tabs, and toolbarValue holds MightInt,
		// GainedInt and KilledInt at indices 0 to 2.
		int tabCount = 0;
		if (showGlory)
		{
			tabCount++;
		}
		if (showMight)
		{
			tabCount++;
		}
		if (showGained)
		{
			tabCount++;
		}
		if (showKilled)
		{
			tabCount++;
		}
		this.toolBarTypes.toolbarStrings = new string[tabCount];
		this.toolbarValue = new int[tabCount];
		for (int i = 0; i < tabCount; i++)
		{
			if (showGlory)
			{
				this.toolBarTypes.toolbarStrings[i] = fortress.Data.getArString("Glory.TabTitle");
				this.toolbarValue[i] = Leaderboard.TypeInt.GloryInt;
				showGlory = false;
			}
			else
			{
				if (showMight)
				{
					this.toolBarTypes.toolbarStrings[i] = fortress.Data.getArString("Leaderboard.Might");
					showMight = false;
					this.toolbarValue[i] = Leaderboard.TypeInt.MightInt;
				}
				else
				{
					if (showGained)
					{
						this.toolBarTypes.toolbarStrings[i] = fortress.Data.getArString("Leaderboard.MightGained");
						showGained = false;
						this.toolbarValue[i] = Leaderboard.TypeInt.GainedInt;
					}
					else
					{
						if (showKilled)
						{
							this.toolBarTypes.toolbarStrings[i] = fortress.Data.getArString("Leaderboard.TroopsKilled");
							showKilled = false;
							this.toolbarValue[i] = Leaderboard.TypeInt.KilledInt;
						}
					}
				}
			}
		}
	}

	public virtual void Search()
	{
		// A null term, or one shorter than the locale's minimum name length, gets an error popup
		// and leaves the previous keyword in place; an accepted term restarts the list at page 1.
		if (this.input_key.txt == null || this.input_key.txt.Length < (int)LocaleHelper.GetMinNameLimit())
		{
			ErrorMgr.instance().PushError(string.Empty, fortress.Data.getArString("Leaderboard.inputErr"));
		}
		else
		{
			this.keyword = this.input_key.txt;
			InputText.closeActiveInput();
			this.ResetDataSource(1);
		}
	}

	private string CurType()
	{
		string result = string.Empty;
		// Assumes selectedIndex lies within toolbarValue; any code not matched below falls back to
		// the glory type.
		int typeCode = this.toolbarValue[this.toolBarTypes.selectedIndex];
		if (typeCode == Leaderboard.TypeInt.MightInt)
		{
			result = Leaderboard.Type.Might;
		}
		else
		{
			if (typeCode == Leaderboard.TypeInt.KilledInt)
			{
				result = Leaderboard.Type.Killed;
			}
			else
			{
				if (typeCode == Leaderboard.TypeInt.GainedInt)
				{
					result = Leaderboard.Type.Gained;
				}
				else
				{
					if (typeCode == Leaderboard.TypeInt.GloryInt)
					{
						result = Leaderboard.Type.Glory;
					}
					else
					{
						result = Leaderboard.Type.Glory;
					}
				}
			}
		}
		return result;
	}

	private string CurDateType()
	{
		int dateIndex = this.toolBarDates.selectedIndex;
		// Index 0 and any index above 2 request all time, 1 requests this week and 2 requests last
		// week; the glory date toolbar only has indices 0 and 1.
		return (dateIndex != 0) ? ((dateIndex != 1) ? ((dateIndex != 2) ? Leaderboard.DateType.All : Leaderboard.DateType.LastWeek) : Leaderboard.DateType.ThisWeek) : Leaderboard.DateType.All;
	}

	public virtual void ClearKeyword()
	{
		// With no active keyword, only the input box is emptied; otherwise the keyword is also
		// dropped and page 1 is reloaded, so the list loses its filter.
		if (this.keyword == null || this.keyword == string.Empty)
		{
			this.input_key.setKeyboardTxt(string.Empty);
			this.input_key.txt = string.Empty;
		}
		else
		{
			this.input_key.setKeyboardTxt(string.Empty);
			this.keyword = string.Empty;
			this.input_key.txt = string.Empty;
			this.ResetDataSource(1);
		}
	}

	protected virtual void inputPager_Changed(int pageIndex)
	{
		this.ResetDataSource(pageIndex);
	}

	private void SetSelfGloryData(HashObject result)
	{
		// Reads the player's own row from result.self. The rank icon is drawn as a tile only when
		// the texture manager has a tile by that name; otherwise tile drawing is turned off for
		// that label.
		this.myIndex.txt = (result["self"]["rank"].Value + string.Empty);
		object icon = result["self"]["gloryIcon"].Value;
		string iconName = (string)(icon is string ? icon : Boo.Lang.Runtime.RuntimeServices.Coerce(icon, typeof(string)));
		if (TextureMgr.instance().IsTileExist(iconName))
		{
			this.mylblRank.TileName = iconName;
			this.mylblRank.tile.spt = TextureMgr.instance().FetchSpriteByImageName(iconName);
			this.mylblRank.useTile = true;
		}
		else
		{
			this.mylblRank.useTile = false;
		}
		this.mylblName.txt = (result["self"]["displayName"].Value + string.Empty);
		this.mylblAllianceName.txt = (result["self"]["allianceName"].Value + string.Empty);
		this.mylblMight.txt = (result["self"]["glory"].Value + string.Empty);
		int dateIndex = this.toolBarDates.selectedIndex;
		// The glory layout has only two date tabs, so an index left over from the three-tab layout
		// is moved back to the season tab.
		if (dateIndex > 1)
		{
			this.toolBarDates.SelectTab(0);
		}
		// endTime is refreshed only from season responses, so the countdown keeps the last known
		// season end while the other date tab is shown.
		if (dateIndex == 0)
		{
			this.endTime = fortress.Global.INT64(result["endTime"]);
		}
		if (this.endTime > GameMain.unixtime())
		{
			this.t_name2.visible = true;
			this.t_name.visible = true;
		}
		else
		{
			this.t_name2.visible = false;
			if (this.toolBarDates.selectedIndex == 0)
			{
				this.t_name.visible = true;
				this.t_name.rect.x = 0f;
				this.t_name.txt = fortress.Data.getArString("Glory.SeasonEnd");
			}
			else
			{
				this.t_name.visible = true;
			}
		}
	}

	public virtual void FormatTimeLeft()
	{
		// The seconds are cast to int, and TimeSpan counts 10,000,000 ticks per second. For
		// example, 90000 seconds is about 1.04 days, so the text is coloured green; 3600 seconds
		// is under a day, so it is coloured red.
		int secondsLeft = (int)(this.endTime - GameMain.unixtime());
		if (secondsLeft > 0)
		{
			TimeSpan timeSpan = new TimeSpan(10000000L * (long)secondsLeft);
			string timeText = fortress.Global.timeFormatStr((long)secondsLeft);
			if (timeSpan.TotalDays >= 1.0)
			{
				timeText = string.Format("<color=\"#01ff00\">{0}</color>", timeText);
			}
			else
			{
				timeText = string.Format("<color=\"#fd0000\">{0}</color>", timeText);
			}
			this.t_name2.txt = timeText;
			if (this.toolBarDates.selectedIndex == 0)
			{
				this.t_name.visible = true;
				this.t_name.txt = fortress.Data.getArString("Alliancewar.endsin") + ": ";
				this.t_name.rect.x = -80f;
			}
		}
		else
		{
			// Once the season has ended, the countdown is hidden and, on the season tab, the label
			// shows the season-ended text at x 0 in place of the "ends in" prefix.
			this.t_name2.visible = false;
			if (this.toolBarDates.selectedIndex == 0)
			{
				this.t_name.visible = true;
				this.t_name.rect.x = 0f;
				this.t_name.txt = fortress.Data.getArString("Glory.SeasonEnd");
			}
			else
			{
				this.t_name.visible = true;
			}
		}
	}

	private void ResetDataSource(int pageIndex)
	{
		// Keyword, type and date range are read when the request is made; the callback below calls
		// CurType again when the response arrives.
		Leaderboard.ReqLeaderBoard(new DelegateCallable(delegate(UnityScript.Lang.Array source, int total, int pagesize, int pageindex, HashObject result)
		{
			if (this.CurType() == Leaderboard.Type.Glory)
			{
				this.SetSelfGloryData(result);
			}
			this.leaderList.SetData(source);
			this.leaderList.ResetPos();
			// Ceiling division: a total of 45 with a page size of 20 gives 2 + 1 = 3 pages. A
			// total of 0 gives 0 pages, and the page index passed to the pager is then forced to
			// 0.
			int pageCount = total / pagesize + ((total % pagesize <= 0) ? 0 : 1);
			if (pageCount == 0)
			{
				pageindex = 0;
			}
			this.inputPager.setPages(pageindex, pageCount);
			if (source.length > 0)
			{
				this.lbl_noresult.visible = false;
			}
			else
			{
				// An empty result shows the no-search-results text when a keyword is active, and
				// the plain empty message otherwise.
				if (UnityScript.Lang.Extensions.get_length(this.keyword) > 0)
				{
					this.lbl_noresult.txt = fortress.Data.getArString("GetAllianceSearchResults.NoResults");
				}
				else
				{
					this.lbl_noresult.txt = fortress.Data.getArString("Alliance.NO_Alliances");
				}
				this.lbl_noresult.visible = true;
			}
			if (this.CurType() == Leaderboard.Type.Might)
			{
				// On the might board, the tip line shows how long ago the leaderboard was last
				// updated, or the daily-update tip when no update time is known.
				if (Leaderboard.GetLastUpdate() > 0)
				{
					long secondsAgo = GameMain.unixtime() - Leaderboard.GetLastUpdate();
					this.lblTips2.txt = fortress.Data.getArString("Leaderboard.tipPre") + " " + string.Format(fortress.Data.getArString("Leaderboard.ago2"), TimeFormatHelper.timeFormatStrAbout(secondsAgo));
				}
				else
				{
					this.lblTips2.txt = fortress.Data.getArString("Leaderboard.tipDaily");
				}
			}
		}), pageIndex, this.keyword, this.CurType(), this.CurDateType());
	}

	public override void Update()
	{
		base.Update();
		this.leaderList.Update();
		// The glory countdown is recomputed every frame, so the time text stays current without
		// new requests.
		if (this.CurType() == Leaderboard.Type.Glory)
		{
			this.FormatTimeLeft();
		}
	}

	public override void DrawItem()
	{
		int typeIndex = this.toolBarTypes.selectedIndex;
		// Index 0 is the glory tab only when gloryTabFlag is set, and only then are the season
		// header and the player's own row drawn.
		if (typeIndex == 0 && this.gloryTabFlag)
		{
			int dateIndex = this.toolBarDates.selectedIndex;
			this.t_bg.Draw();
			this.t_bg2.Draw();
			this.t_name.Draw();
			if (dateIndex == 0)
			{
				this.t_name2.Draw();
			}
			this.l_my_bg.Draw();
			this.myIndex.Draw();
			this.mylblMight.Draw();
			this.mylblName.Draw();
			this.mylblRank.Draw();
			this.mylblAllianceName.Draw();
			this.userName.Draw();
		}
		this.toolBarDates.Draw();
		if (this.gloryTabFlag)
		{
			this.gloryIcon.Draw();
		}
		this.btnHelp.Draw();
		this.lblTips1.Draw();
		this.lblTips2.Draw();
		this.lblRank.Draw();
		this.lblAlcAndName.Draw();
		this.lblMight.Draw();
		this.input_key.Draw();
		this.btn_x.Draw();
		this.btn_search.Draw();
		this.leaderList.Draw();
		this.lbl_noresult.Draw();
		this.inputPager.Draw();
	}

	public override void DrawTitle()
	{
		base.DrawTitle();
	}

	public override void DrawBackground()
	{
		base.DrawBackground();
		this.lblTipColumns.Draw();
		this.lblFrameBack.Draw();
		this.lblTipsBack.Draw();
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		// Each push starts on the first type and date tab, applies the layout for it and loads
		// page 1 with whatever keyword is still stored.
		this.toolBarTypes.selectedIndex = 0;
		this.toolBarDates.selectedIndex = 0;
		this.displaySetting();
		this.menuHead.setTitle(fortress.Data.getArString("Leaderboard.Title"));
		this.menuHead.rect.height = 150f;
		this.leaderList.ResetPos();
		this.ResetDataSource(1);
	}

	private void displaySetting()
	{
		int selectedIndex = this.toolBarTypes.selectedIndex;
		string normalTexture = string.Empty;
		string downTexture = string.Empty;
		// The glory tab gets its own button textures and positions; every other type shares one
		// layout.
		if (selectedIndex == 0 && this.gloryTabFlag)
		{
			normalTexture = "Textures/UI/gear/button_simple_blue_normal";
			downTexture = "Textures/UI/gear/button_simple_blue_down";
			this.displaySettingForGlory();
		}
		else
		{
			normalTexture = "Textures/UI/button/button_60_blue_normal";
			downTexture = "Textures/UI/button/button_60_blue_down";
			this.displaySettingForOther();
		}
		this.leaderList.ResetPos();
		this.btn_search.mystyle.normal.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture(normalTexture);
		this.btn_search.mystyle.active.background = (UnityEngine.Texture2D)TextureMgr.instance().LoadTexture(downTexture);
		// The tips block replaces the date toolbar on the second tab when the glory tab exists,
		// and on the first tab when it does not.
		bool showTips = false;
		if (this.gloryTabFlag)
		{
			if (selectedIndex == 1)
			{
				showTips = true;
			}
		}
		else
		{
			if (selectedIndex == 0)
			{
				showTips = true;
			}
		}
		if (showTips)
		{
			this.lblTipsBack.visible = true;
			this.lblTips1.visible = true;
			this.lblTips2.visible = true;
			this.toolBarDates.visible = false;
		}
		else
		{
			this.lblTipsBack.visible = false;
			this.lblTips1.visible = false;
			this.lblTips2.visible = false;
			this.toolBarDates.visible = true;
		}
	}

	private void displaySettingForOther()
	{
		this.btn_x.rect.x = 340f;
		this.btn_x.rect.y = 238f;
		this.input_key.rect.x = 30f;
		this.input_key.rect.y = 250f;
		this.btn_search.rect.x = 420f;
		this.btn_search.rect.y = 240f;
		this.btnHelp.rect.x = 500f;
		this.btn_search.rect.width = 200f;
		this.btn_search.rect.height = 85f;
		this.toolBarDates.toolbarStrings = new string[]
		{
			fortress.Data.getArString("Leaderboard.AllTime"),
			fortress.Data.getArString("Leaderboard.CurrentWeek"),
			fortress.Data.getArString("Leaderboard.LastWeek")
		};
		this.toolBarDates.rect.width = 480f;
		this.leaderList.rect.height = 450f;
		this.leaderList.rect.y = 380f;
		this.lblTipColumns.rect.y = 325f;
		this.lblFrameBack.rect.y = 320f;
		this.lblTipsBack.rect.y = 160f;
		this.lblRank.txt = fortress.Data.getArString("Common.Rank");
		this.lblAlcAndName.txt = fortress.Data.getArString("Common.Name") + "/" + fortress.Data.getArString("ShowCreateAlliance.AllianceName");
		this.lblMight.txt = fortress.Data.getArString("MainChrome.MightInfo_Title");
		this.lblRank.rect.y = 340f;
		this.lblAlcAndName.rect.y = 340f;
		this.lblAlcAndName.rect.x = 200f;
		this.lblMight.rect.y = 340f;
		this.lblTipColumns.rect.height = 50f;
		this.toolBarDates.rect.x = 40f;
	}

	private void displaySettingForGlory()
	{
		this.leaderList.rect.height = 360f;
		this.leaderList.rect.y = 407f;
		this.toolBarDates.rect.width = 389f;
		this.toolBarDates.toolbarStrings = new string[]
		{
			fortress.Data.getArString("Glory.Season"),
			fortress.Data.getArString("Glory.Last7Days")
		};
		this.btn_x.rect.x = 333f;
		this.btn_x.rect.y = 218f;
		this.input_key.rect.x = 27f;
		this.input_key.rect.y = 230f;
		this.btn_search.rect.x = 440f;
		this.btn_search.rect.y = 230f;
		this.btn_search.rect.width = 180f;
		this.btn_search.rect.height = 65f;
		this.btnHelp.rect.x = 512f;
		this.lblTipColumns.rect.y = 345f;
		this.lblFrameBack.rect.y = 340f;
		this.lblTipsBack.rect.y = 180f;
		this.lblRank.txt = fortress.Data.getArString("Common.Rank") + "/" + fortress.Data.getArString("Glory.RankItem1");
		this.lblAlcAndName.txt = fortress.Data.getArString("ShowCreateAlliance.AllianceName");
		this.lblMight.txt = fortress.Data.getArString("Glory.TabTitle");
		this.userName.txt = fortress.Data.getArString("Allw.Name");
		this.lblAlcAndName.rect.x = 256f;
		this.lblRank.rect.y = 360f;
		this.lblAlcAndName.rect.y = 375f;
		this.lblMight.rect.y = 360f;
		this.userName.rect.y = 355f;
		this.lblTipColumns.rect.height = 60f;
		this.toolBarDates.rect.x = 23f;
	}

	public virtual void toolBarTypes_SelectedIndex_Changed()
	{
		this.displaySetting();
		this.changeToolBarDataString();
		// Ends any open text entry and restores the committed keyword, so text typed but not
		// searched is dropped before page 1 is reloaded.
		this.input_key.setDone();
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
		this.input_key.txt = this.keyword;
		this.ResetDataSource(1);
	}

	public virtual void toolBarDateTypes_SelectedIndex_Changed()
	{
		this.changeToolBarDataString();
		this.input_key.setDone();
		if (InputText.getKeyBoard() != null)
		{
			InputText.getKeyBoard().active = false;
		}
		this.input_key.txt = this.keyword;
		this.ResetDataSource(1);
	}

	private void changeToolBarDataString()
	{
		int selectedIndex = this.toolBarTypes.selectedIndex;
		// Only the glory tab uses t_name here. Date index 1 shows the instruction text at x 0; the
		// other indices show the "ends in" prefix shifted to x -80 so the countdown fits beside
		// it.
		if (selectedIndex == 0 && this.gloryTabFlag)
		{
			int dateIndex = this.toolBarDates.selectedIndex;
			if (dateIndex != 0)
			{
				if (dateIndex != 1)
				{
					this.t_name.txt = fortress.Data.getArString("Alliancewar.endsin") + ": ";
					this.t_name.rect.x = -80f;
				}
				else
				{
					this.t_name.txt = fortress.Data.getArString("Glory.Instruction");
					this.t_name.rect.x = 0f;
				}
			}
			else
			{
				this.t_name.txt = fortress.Data.getArString("Alliancewar.endsin") + ": ";
				this.t_name.rect.x = -80f;
			}
		}
	}

	public override void OnPop()
	{
		base.OnPop();
	}

	public override void OnPopOver()
	{
		// The list is cleared before the base pop handling runs.
		this.leaderList.Clear();
		base.OnPopOver();
	}
}
