/*
 * Drives an alliance tab for a player with no alliance, moving between four composed screens: a
 * main choice screen, a paged and searchable alliance list, one alliance's detail, and a create
 * form. Init wires every widget into its container and pushes the main screen onto a
 * NavigatorController, whose pushed and popped hooks reload the list and retitle the shared
 * header. Button clicks and list item actions are routed by string keys through buttonHandler and
 * handleItemAction, which push screens or send join and create requests to the Alliance singleton.
 * The search text in searchStr is shared by the search bar callbacks and every page request, and
 * page replies come back through alc_listload.
 */
using UnityEngine;
using fortress;
using System;

[System.Serializable]
public class AllianceInfo1 : BaseAllianceTab, IEventHandler
{
	public Label info_l_joinTitle;
	public Label info_l_joinContent;
	public Label info_l_creatTitle;
	public Label info_l_creatContent;
	public Label info_l_errorTip;
	public Button info_btn_join;
	public Button info_btn_creat;
	public TouchAreaButton info_tb_join;
	public TouchAreaButton info_tb_creat;
	public Label info_title;
	public Label info_pic;
	public AllianceJoinObj info_alliancejoinObj;
	public Button alc_btn_back;
	public Label alc_l_title;
	public Label alc_l_bg1;
	public Label alc_l_bg2;
	public Label alc_l_bg3;
	public Label alc_l_t1;
	public Label alc_l_t2;
	public Label alc_l_t3;
	public Label alc_l_t4;
	public Label alc_l_t5;
	public ScrollList alc_sv_scroll;
	public ListItem alc_sv_sitem;
	public Button4Page alc_sv_b4g;
	public AllianceSearchBar alc_as_bar;
	public Label alc_l_warning;

	protected Button ald_btn_back;
	protected Label ald_l_title;
	public AllianceDetail ald_detail;
	public Button ald_btn_join;

	protected Button aln_btn_back;
	protected Label aln_l_title;
	public BottomPaper aln_l_bg1;
	public Label aln_l_bg2;
	public Label aln_l_name;
    public InputText aln_it_name;
    public Label aln_l_desc;
    public InputText aln_it_desc;
	public Button aln_btn_creat;

	public Info1_Main infoCon;
	public ComposedUIObj allianceListCon;
	public ComposedUIObj allianceDetailCon;
	public ComposedUIObj allianceCreatCon;

	/// <summary>
	/// Alliance picked in the list; set by gotoAllianceDetail and read when the join request is
	/// sent.
	/// </summary>
	protected AllianceVO forJoinAlliance;

	/// <summary>
	/// Current search filter sent with every page request; empty means the list is unfiltered.
	/// </summary>
	string searchStr = string.Empty;
	/// <summary>
	/// Vertical gap in pixels that setEmbassLevel puts between each join widget and the create
	/// widget placed below it.
	/// </summary>
	public int LINE_V=95;
	public override void Init()
	{
		ald_detail.Init();
		// All four screens take the tab's height, so whichever one is on top of the navigator
		// fills the same area.
		infoCon.rect.height = allianceListCon.rect.height = allianceDetailCon.rect.height = allianceCreatCon.rect.height = rect.height;
		info_tb_join.Init();
		info_tb_creat.Init();
		info_alliancejoinObj.Init();
		// The detail and create screens share the list screen's back button and title label, so
		// one header serves all three and updateTitle only has to change alc_l_title.
		aln_btn_back = ald_btn_back = alc_btn_back; 
		aln_l_title = ald_l_title = alc_l_title;

		infoCon.addUIObject(info_title);
		infoCon.addUIObject(info_pic);
		infoCon.addUIObject(info_alliancejoinObj);
		infoCon.addUIObject(info_tb_join);
		infoCon.addUIObject(info_tb_creat);
		infoCon.addUIObject(info_l_joinTitle);
		infoCon.addUIObject(info_l_joinContent);
		infoCon.addUIObject(info_l_creatTitle);
		infoCon.addUIObject(info_l_creatContent);
		infoCon.addUIObject(info_l_errorTip);
		infoCon.addUIObject(info_btn_join);
		infoCon.addUIObject(info_btn_creat);

		alc_as_bar.Init();
		alc_as_bar.callback_x = new DelegateCallable(this.alc_callback_x);
		alc_as_bar.callback_search = new DelegateCallable(this.alc_callback_search);
		alc_l_warning.txt = Data.getArString("Alliance.NO_Alliances");
		allianceListCon.addUIObject(alc_btn_back);
		allianceListCon.addUIObject(alc_l_title);
		allianceListCon.addUIObject(alc_l_bg1);
		allianceListCon.addUIObject(alc_l_bg2);
		allianceListCon.addUIObject(alc_l_t1);
		allianceListCon.addUIObject(alc_l_t2);
		allianceListCon.addUIObject(alc_l_t3);
		allianceListCon.addUIObject(alc_l_t4);
		allianceListCon.addUIObject(alc_l_t5);
		allianceListCon.addUIObject(alc_sv_scroll);
		allianceListCon.addUIObject(alc_l_bg3);
		allianceListCon.addUIObject(alc_sv_b4g);
		allianceListCon.addUIObject(alc_as_bar);
		allianceListCon.addUIObject(alc_l_warning);
		// The warning stays hidden until a page reply comes back null or empty.
		alc_l_warning.SetVisible(false);

		// The delegate is set before Init so the list can route item actions back to
		// handleItemAction.
		alc_sv_scroll.itemDelegate = this;
		alc_sv_scroll.Init(alc_sv_sitem);
		alc_sv_b4g.Init();
		// Page buttons request the chosen page through alc_gotoPage, which keeps the current
		// searchStr.
		alc_sv_b4g.pageChangedHandler = this.alc_gotoPage;

		allianceDetailCon.addUIObject(ald_btn_back);
		allianceDetailCon.addUIObject(ald_l_title);
		allianceDetailCon.addUIObject(ald_detail);
		allianceDetailCon.addUIObject(ald_btn_join);

		aln_l_bg1.Init();
		allianceCreatCon.addUIObject(aln_l_bg1);
		allianceCreatCon.addUIObject(aln_l_bg2);
		allianceCreatCon.addUIObject(aln_btn_back);
		allianceCreatCon.addUIObject(aln_l_title);
		allianceCreatCon.addUIObject(aln_l_name);
		allianceCreatCon.addUIObject(aln_it_name);
		allianceCreatCon.addUIObject(aln_l_desc);
		allianceCreatCon.addUIObject(aln_it_desc);
		allianceCreatCon.addUIObject(aln_btn_creat);

		// Because the back button is shared, this one handler pops whichever screen is on top.
		alc_btn_back.OnClick = goBack;

		nc = new NavigatorController();
		nc.Init();
		// The main screen is pushed before pushedFunc and popedFunc are attached.
		nc.push(infoCon);
		nc.pushedFunc = pushedFunc;
		nc.popedFunc = popedFunc;

        aln_it_name.maxChar = LocaleHelper.GetMaxNameLimit();
		// In the macOS editor the name box is prefilled with "Alliance" followed by the current
		// Unix time; on every other platform it starts empty.
		if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
		{
			aln_it_name.txt =String.Format("Alliance{0}",GameMain.unixtime());
		}
		else
		{
			aln_it_name.txt =string.Empty;
		}
		aln_it_name.type  = TouchScreenKeyboardType.Default;
		aln_it_desc.type = TouchScreenKeyboardType.Default;
		initData();
	}

	public virtual void initData()
	{
		string freeTeleportStr = string.Format(Data.getArString("Alliance.FreeTeleportDesc"), Data.FreeTeleportLimitLv);
		if(! Alliance.getInstance().showFreeTeleportTips)
		{
			freeTeleportStr = string.Empty;
		}

		info_l_joinTitle.txt = Data.getArString("AllianceInfo.NoAlliance");
		info_l_joinContent.txt = Data.getArString("Alliance.JoinAlliance_Button");
		info_l_creatTitle.txt = Data.getArString("AllianceInfo.StartOwn");
		info_l_creatContent.txt = Data.getArString("AllianceInfo.CreateAlliance");
		info_l_errorTip.txt = Data.getArString("AllianceInfo.EmbassyRequired");
		info_title.txt = Data.getArString("AllianceJoiner.JoinAlliance");

		alc_l_t1.txt = Data.getArString("Common.NO_");
		alc_l_t2.txt = Data.getArString("Alliance.AllianceNameAndOwner");
		alc_l_t3.txt = string.Empty;
		alc_l_t4.txt = Data.getArString("Alliance.Members");
		alc_l_t5.txt = Data.getArString("Common.Might");

		// The touch area and the button of each row share the same handler and key, so tapping
		// either one opens the same screen.
		info_tb_creat.OnClick = info_btn_creat.OnClick = this.buttonHandler;
		info_tb_creat.clickParam = info_btn_creat.clickParam = "INFO_CREAT";
		info_tb_join.OnClick = info_btn_join.OnClick = this.buttonHandler;
		info_tb_join.clickParam = info_btn_join.clickParam = "INFO_JOIN";

		ald_btn_join.OnClick = this.buttonHandler;
		ald_btn_join.clickParam = "INFO_REQ_JOIN";

		aln_btn_creat.OnClick = this.buttonHandler;
		aln_btn_creat.clickParam = "INFO_REQ_CREAT";

		ald_btn_join.txt = Data.getArString("Alliance.RequestJoin_Button");
		aln_btn_creat.txt = Data.getArString("Alliance.CreateAlliance_button");
		aln_l_name.txt = Data.getArString("Common.Name");
		aln_l_desc.txt = Data.getArString("Common.Description");
	}

	/// <summary>
	/// Empties the list, detail and join widgets first, then detaches every widget from the four
	/// containers.
	/// </summary>
	public override void Clear()
	{
		alc_sv_scroll.Clear();
		ald_detail.clearUIObject();
		info_alliancejoinObj.Clear();

		infoCon.clearUIObject();
		allianceListCon.clearUIObject();
		allianceDetailCon.clearUIObject();
		allianceCreatCon.clearUIObject();
	}
	/// <summary>
	/// A level below 1 hides the create row and shows the embassy tip instead; for example lv 0
	/// leaves only the join option, while lv 1 shows both. The create row is placed LINE_V below
	/// the join row, the detail panel gets fixed geometry, and old list rows are cleared.
	/// </summary>
	public virtual void setEmbassLevel(int lv)
	{
		bool isErroringLevel = lv < 1;
		info_l_creatContent.rect.y = info_l_joinContent.rect.y+LINE_V;
		info_l_creatTitle.rect.y = info_l_joinTitle.rect.y+LINE_V;
		info_btn_creat.rect.y = info_btn_join.rect.y+LINE_V;

		info_l_creatContent.SetVisible(! isErroringLevel);
		info_l_creatTitle.SetVisible(! isErroringLevel);
		info_tb_creat.SetVisible(! isErroringLevel);
		info_btn_creat.SetVisible(! isErroringLevel);
		info_l_errorTip.SetVisible(isErroringLevel);

		alc_sv_b4g.pageChangedHandler = this.alc_gotoPage;
		ald_detail.rect.y = 105;
		ald_detail.rect.x = 25;
		ald_detail.setRectHeight(640);

		alc_sv_scroll.Clear();
	}

	public override void FixedUpdate()
	{
		nc.u_FixedUpdate();
	}

	/// <summary>
	/// The list scroll is only updated while the list screen is on top of the navigator.
	/// </summary>
	public override void Update()
	{
		nc.u_Update();
		if (nc.topUI == allianceListCon)
			alc_sv_scroll.Update();
	}

	protected override void pushedFunc(NavigatorController nc)
	{
		var self = this;
		var top = nc.topUI;
		// Opening the list resets the search box and filter and asks for page 1, so each visit
		// starts on an unfiltered first page.
		if (top == allianceListCon){
			searchStr = alc_as_bar.it_search.txt = string.Empty;
			self.alc_gotoPage(1);
		}else if (top == allianceCreatCon){

		}
		updateTitle();
	}
	protected override void popedFunc(NavigatorController nc)
	{
		updateTitle();
	}

	/// <summary>
	/// Picks the shared header text from whichever screen is on top; when no branch matches, the
	/// title is left as it was.
	/// </summary>
	public override void updateTitle()
	{
		var top = nc.topUI;
		if (object.Equals(top, typeof(Info1_Main)))
		{
			return;
		}
		if (top == allianceListCon)
		{
			alc_l_title.txt = Data.getArString("AllianceInfo.BrowseAlliance");
		}
		else if (top == allianceDetailCon)
		{
			alc_l_title.txt = Data.getArString("Alliance.AllianceInfo");
		}
		else if (top == allianceCreatCon)
		{
			alc_l_title.txt =  Data.getArString("AllianceInfo.CreateAlliance");
		}
	}

	/// <summary>
	/// Maps popup codes onto the main screen paths: 100 opens the list, 101 opens the create form,
	/// and any other code does nothing.
	/// </summary>
	public virtual void PopBtnHandler(int param)
	{
		var self = this;
		if (param == 100)
		{
			self.buttonHandler("INFO_JOIN");
		}
		else if (param == 101)
		{
			self.buttonHandler("INFO_CREAT");
		}
		else
		{
		}
	}

	/// <summary>
	/// Keys come from the clickParam values set in initData; INFO_CREAT and INFO_JOIN push a
	/// screen, while the two REQ keys send requests.
	/// </summary>
	private void buttonHandler(object clickParam)
	{
		var param = clickParam;
		switch (param)
		{
			case "INFO_CREAT":
		   		 nc.push(allianceCreatCon);
            		break;
			case "INFO_JOIN":
		  		  nc.push(allianceListCon);
        	   		 break;
			case "INFO_REQ_JOIN":
			
				// Sends a join request for the alliance stored by gotoAllianceDetail, with
				// onRequestJoin as the reply callback, then pops the menu without waiting for the
				// reply.
				Alliance.getInstance().reqJoinAlliance(Data.getArString("HtmlAllianceRequest.SendRequest"), forJoinAlliance.allianceId, Data.getArString("HtmlAllianceRequest.InterestInJoining"),this.onRequestJoin);
				MenuMgr.getInstance().PopMenu(string.Empty);
        		break;
			case "INFO_REQ_CREAT":
				// Creates an alliance in the current city from the typed name and description; the
				// form is cleared only once onCreateSucess runs.
				Alliance.getInstance().reqCreateAlliance(aln_it_name.txt, aln_it_desc.txt, GameMain.instance().getCurCityId(),this.onCreateSucess);
			break;
		}
	}

	private void gotoAllianceDetail(AllianceVO avo)
	{
		forJoinAlliance = avo;
		// The join button is greyed and disabled when the player's might or title is below the
		// alliance's requirement; for example, might 500 against a matchMight of 1000 disables it.
		if (SELSARENPlayer.CurrentPlayer.Might < avo.matchMight || SELSARENPlayer.CurrentPlayer.Title < avo.matchLevel)
		{
			ald_btn_join.changeToGrey();
			ald_btn_join.SetDisabled(true);
		}
		else
		{
			ald_btn_join.changeToBlue();
			ald_btn_join.SetDisabled(false);
		}
		// The detail screen is pushed and titled before setAllianceInfo fills it.
		nc.push(allianceDetailCon);
		updateTitle();
		ald_detail.setAllianceInfo(avo);
	}

	private void alc_callback_x()
	{
		var self = this;
		// Clearing an already empty filter returns early, so no repeat request is sent.
		if (searchStr == string.Empty) return;
		searchStr = string.Empty;
		self.alc_gotoPage(1);
	}

	private void alc_callback_search()
	{
		var self = this;
		searchStr = alc_as_bar.getSearchText();
		self.alc_gotoPage(1);
	}

	private void alc_gotoPage(int page)
	{
		Alliance.getInstance().reqAllianceGetOtherInfO(page, searchStr, this.alc_listload);
	}

	/// <summary>
	/// Reply handler for page requests: the scroll jumps back to its start, the warning shows for a
	/// null or empty list, and the page buttons take currentPage and noOfPages from the result.
	/// </summary>
	private void alc_listload(HashObject result, UnityScript.Lang.Array list)
	{
		alc_sv_scroll.ResetPos();
		alc_sv_scroll.SetData(list);
		alc_l_warning.SetVisible(list == null || list.length == 0);
		alc_sv_b4g.setPages(Global.INT32(result["currentPage"]), Global.INT32(result["noOfPages"]));
	}

	private void goBack(object clickParam)
	{
		nc.pop();
	}

	/// <summary>
	/// Only the alliance_item_next action is handled; its data is cast to AllianceVO and opens the
	/// detail screen.
	/// </summary>
	public override void handleItemAction(string action, object data)
	{
		var self = this;
		switch (action)
		{
			case "alliance_item_next":
				self.gotoAllianceDetail(data as AllianceVO);
				break;
		}
	}

	protected virtual void onRequestJoin()
	{
   		MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Alliance_RequestJoin"));
	}

	/// <summary>
	/// Clears both create fields after a successful create, so the form starts blank on the next
	/// visit.
	/// </summary>
	protected virtual void onCreateSucess()
	{
        MenuMgr.getInstance().PushMessage(Data.getArString("ToastMsg.Alliance_CreateSucess"));
		aln_it_desc.txt = string.Empty;
		aln_it_name.txt = string.Empty;
	}
}
