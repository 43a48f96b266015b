/*
 * Runs the mine-scan screen. The player enters a centre coordinate, DoScanTiles sends it to the
 * server, and ScanOk fills mineArr with MineData rows, stores the scan's start and unfreeze times
 * on scanVO, and reads the range and vanish time from the reply's option table. UpdateList copies
 * one page of pageElementCount rows from mineArr into resultList; the page buttons and inputPager
 * change curPage and then call it. Update rebuilds the countdown, progress bar and button colours
 * from scanVO every frame, and FixedUpdate empties the results once keptrsTs has passed. After
 * OnPush, mineArr is the same array object Watchtower holds, so clearing or filling it changes
 * Watchtower's data too.
 */
using System;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class ScanMinesPage : SubMenu, IEventHandler {
	
	public Button ButtonI;
	
	public ComposedUIObj Base_Info_con;
	
	public Label titleCenPoint;
	
	public Label titleRange;
	
	public Label scanRangeContent;
	
	public ComposedUIObj posCon;
	
	public Button btn_bookmark;
	
	public Label lbl_bookmark;
	
	public Label p_l_title;
	
	public Label p_l_bg;
	
	public Label p_l_icon;
	
	public Label p_l_x;
	
	public Label p_l_y;
	
	public InputText p_it_x;
	
	public InputText p_it_y;
	
	public int testX=0;
	
	public int testY=0;
	
	public Label timer;
	
	public ComposedUIObj scanCon;
	
	public Button btnScan;
	
	public Label timeRemaining;
	
	public ProgressBar MarchTimeBar;
	
	public Label MarchTimeBarMask;
	
	public Button speedupBtn;
	
	public ComposedUIObj listCon;
	
	public Label resultTitle;
	
	public Label qualityLabel;
	
	public Label xLabel;
	
	public Label yLabel;
	
	public Label pageLabel;
	
	public ScrollList resultList;
	
	public ScanResultItem prefabItem;
	
	public Button btnNextPage;
	
	public Button btnPrePage;
	
	public Label fte_bg;
	
	/// <summary>
	/// Zero-based index of the page on screen; pageLabel shows it plus one.
	/// </summary>
	int curPage;
	
	/// <summary>
	/// Rows per page. OnPush sets it to 10, and ScanOk and UpdateList both divide by it, so it must
	/// be non-zero before either runs.
	/// </summary>
	public int pageElementCount;
	
	/// <summary>
	/// Page total, set only in ScanOk by rounding up; for example, 23 rows at 10 per page gives 3.
	/// It stays 0 until the first reply, so until then OnPageChanged accepts no index.
	/// </summary>
	int pageCount;
	
	long scanStartTime;
	
	long scanEndTime;
	
	/// <summary>
	/// Holds MineData rows; OnPush points it at Watchtower's array.
	/// </summary>
	UnityScript.Lang.Array mineArr; // data from server
	
	/// <summary>
	/// Scan timing shared with the bar and the speed-up menu; Init takes MineMgr's instance when
	/// this is still null.
	/// </summary>
	ScanIxmeTo scanVO;
	
	public Input2Page inputPager;
	
	int curBuildingLv;
	
	String displayRange;
	
	/// <summary>
	/// Unix time at which the results vanish, taken from keptRsTS. While it is 0, FixedUpdate never
	/// wipes the list.
	/// </summary>
	long keptrsTs = 0;
	
	/// <summary>
	/// Range strings from the last reply, indexed by building level minus one.
	/// </summary>
	UnityScript.Lang.Array ranges;
	
	/// <summary>
	/// Compares scanVO.endTime with the current unix time. Before the end, the bar shows the
	/// seconds elapsed since startTime and the label shows the seconds left. For example, start
	/// 1000, end 1600 and now 1300 give a bar value of 300 and 300 seconds remaining.
	/// </summary>
	public override void Update() {
		resultList.Update();
		scanVO.calcRemainingTime();
		if(scanVO.endTime < GameMain.unixtime()) {
			this.timeRemaining.txt = Datas.getArString("TileConquest.Search_RegenerateComplete");
			MarchTimeBar.SetCurValue((float)scanVO.endTime);
			this.speedupBtn.changeToGrey();	
			this.btnScan.changeToBlue();
		}
		else{	
			this.timeRemaining.txt = Datas.getArString("TileConquest.Search_Regenerating")+" "+ fortress.Global.timeFormatStr((scanVO.endTime - GameMain.unixtime()));
			this.btnScan.changeToGrey();
			MarchTimeBar.SetCurValue((float)(GameMain.unixtime() - scanVO.startTime));
			this.speedupBtn.changeToGreen();	
		}
		// An unset time fills the bar to 10, the upper value Init gives it when no scan has run.
		if(scanVO.endTime <= 0 || scanVO.startTime <= 0)
			MarchTimeBar.SetCurValue(10);
		
		// The bookmark button and editable boxes appear only at or above LevelToFreeScan. Below
		// that level the boxes are grey and disabled, so a scan uses the city coordinates OnPush
		// put in them.
		if(this.curBuildingLv >= MineMgr.Instance().LevelToFreeScan ){
			this.btn_bookmark.SetVisible(true);
			this.btn_bookmark.SetDisabled(false);
			this.lbl_bookmark.SetVisible(false);
			p_it_x.mystyle.normal.background = TextureMgr.instance().LoadTexture("type_box2",TextureType.BUTTON);//黑色背景
			p_it_y.mystyle.normal.background = TextureMgr.instance().LoadTexture("type_box2",TextureType.BUTTON);//黑色背景
			this.p_it_x.SetDisabled(false);
			this.p_it_y.SetDisabled(false);
		}
		else{
			this.btn_bookmark.SetVisible(false);
			this.btn_bookmark.SetDisabled(true);
			this.lbl_bookmark.SetVisible(true);
			p_it_x.mystyle.normal.background = TextureMgr.instance().LoadTexture("type_box_gray",TextureType.BUTTON);
			p_it_y.mystyle.normal.background = TextureMgr.instance().LoadTexture("type_box_gray",TextureType.BUTTON);
			this.p_it_x.SetDisabled(true);
			this.p_it_y.SetDisabled(true);
		}
	}
	
	/// <summary>
	/// Handles three cases: expiry passed with rows present wipes the list, expiry ahead with rows
	/// present shows a countdown, and anything else blanks the timer.
	/// </summary>
	public override void FixedUpdate(){
		if(keptrsTs > 0 && keptrsTs <= GameMain.unixtime() && mineArr != null && mineArr.length > 0){
			// This swaps the array held by Watchtower and points this page's own mineArr at the
			// new one, so UpdateList pages over the emptied data.
			Watchtower.instance().MineArr = new UnityScript.Lang.Array();
			mineArr = Watchtower.instance().MineArr;
			// With the array now empty, this branch does not run again, and UpdateList copies no
			// rows and shows 1/1.
			curPage = 0;
			this.UpdateList();
			resultList.MoveToTop();
			resultList.AutoLayout();
			resultList.Clear();
			this.timer.txt = string.Empty;	
		}
		else if(keptrsTs > GameMain.unixtime() && mineArr != null && mineArr.length > 0){
			
			string downcount=fortress.Global.timeFormatStrPlus(keptrsTs - fortress.GameMainCS.unixtime());
			this.timer.txt = string.Format(fortress.Data.getArString("TileConquest.Search_Results_VanishCountDown"),downcount);
		}
		else
			this.timer.txt = string.Empty;	
		
	}
	
	public override void Init()
	{
		p_l_title.txt = Datas.getArString("Common.Target");
		p_l_x.txt = Datas.getArString("Common.X");
		p_l_y.txt = Datas.getArString("Common.Y");
		// Both boxes share one filter and one completion handler.
		this.p_it_x.filterInputFunc = this.p_it_y.filterInputFunc = filterInputFunc;
		this.p_it_x.inputDoneFunc = this.p_it_y.inputDoneFunc = inputDoneFunc;
		p_it_x.maxChar=4;
		p_it_y.maxChar=4;
		
		this.lbl_bookmark.txt = string.Empty;	
		// On Android, shows the input field with a number pad.
		if(RuntimePlatform.Android == Application.platform)
		{
			p_it_x.hidInput=p_it_y.hidInput=false;
			p_it_x.type=p_it_y.type=TouchScreenKeyboardType.NumberPad;			
		}
		
		this.MarchTimeBar.Init(scanVO, 0, 10);
		MarchTimeBar.SetCurValue(10);
		
		// Keeps an existing scanVO; otherwise uses the shared one from MineMgr.
		if(scanVO == null)
		{
			scanVO = MineMgr.Instance().ScanVO;
		}
		curPage = 0;
		resultList.Clear();		
		btnScan.OnClick = DoScanTiles;
		btnNextPage.OnClick = OnPageClick;
		btnPrePage.OnClick = OnPageClick;
		btnNextPage.clickParam = "Next";
		btnPrePage.clickParam = "Pre";
		resultList.Init(prefabItem);
		this.inputPager.Init();
		this.inputPager.pageChangedHandler=inputPager_Changed;
		this.timer.txt = string.Empty;
		ButtonI.OnClick = bim;
		btn_bookmark.OnClick = bin;
		
		this.titleRange.txt = Datas.getArString("TileConquest.Search_Range");
		this.btnScan.txt = Datas.getArString("TileConquest.Search");
		this.speedupBtn.txt = Datas.getArString("Common.Speedup");
		this.resultTitle.txt = Datas.getArString("TileConquest.Search_Results");
		this.titleCenPoint.txt = Datas.getArString("TileConquest.Search_CenterPoint");
		// Default text until a scan reply, or OnPush with known ranges, replaces it.
		this.scanRangeContent.txt = "75 X 75 "+Datas.getArString("Common.Tiles");
		btnScan.changeToBlue();
	}

	public virtual void SetXY(int x,int y){
		this.p_it_x.txt = x.ToString();
		this.p_it_y.txt = y.ToString();
	}

	/// <summary>
	/// pageIndex is one-based and becomes zero-based for OnPageChanged. The pager total is then
	/// recomputed by rounding up, so 20 rows give 2 pages and 21 give 3.
	/// </summary>
	protected virtual void inputPager_Changed(int pageIndex)
	{
		if(pageIndex > 0 && pageIndex <= this.pageCount)
		{
			OnPageChanged(pageIndex - 1);
			
			if(this.mineArr.length % this.pageElementCount==0)
				this.inputPager.setPages(pageIndex,this.mineArr.length/this.pageElementCount);
			else 
				this.inputPager.setPages(pageIndex,this.mineArr.length/this.pageElementCount + 1);
		}
	}
	
	/// <summary>
	/// "Next" moves forward but not past pageCount minus one; any other parameter moves back. Both
	/// are floored at 0, so with pageCount 0, Min(-1, 1) becomes 0.
	/// </summary>
	void OnPageClick(object param)
	{
		string direction = param as string ;
		
		
		if(direction.Equals("Next"))
			curPage = Mathf.Max(0, Mathf.Min(pageCount - 1, curPage + 1));
		else
			curPage = Mathf.Max(0,curPage - 1);
		
		UpdateList();
		resultList.MoveToTop();
		resultList.AutoLayout();
	}
	
	/// <summary>
	/// Indices outside 0 to pageCount minus one are ignored.
	/// </summary>
	void OnPageChanged(int _pageindex)
	{
		if(_pageindex >= 0 && _pageindex < pageCount)
		{
			curPage = _pageindex;
		
			UpdateList();
			resultList.MoveToTop();
			resultList.AutoLayout();
		}
	}
	
	
	/// <summary>
	/// Empties mineArr, and with it Watchtower's shared array, plus the visible list, and jumps the
	/// bar to finished.
	/// </summary>
	public virtual void InitScroll()
	{
		mineArr.Clear();
		resultList.Clear();
		resultList.MoveToTop();
		resultList.AutoLayout();
		resultList.SetData(new UnityScript.Lang.Array());
		MarchTimeBar.InstantFinish();
	}
	
	public virtual void OnPush()
	{
		
		this.qualityLabel.txt = Datas.getArString("Common.Type");
		
		// Reads the current level of building type 14; that level selects the scan range and the
		// free-scan unlock.
		int bp = Building.instance().getPositionForType(14);
		Building.BuildingInfo data = Building.instance().buildingInfo(bp,14);
		curBuildingLv = data.curLevel;
		
		
		mineArr = Watchtower.instance().MineArr;	
		
		MarchTimeBar.Init(scanVO, 0, 10);
		// With no active scan the bar is full. When IsNotFTEComplete(5) is true, endTime is also
		// set to now, so Update reports the scan as complete once unixtime moves past it.
		if(!this.scanVO.IsActive)
		{
			if(!ServiceLocator.GetNewFteMgr().IsNotFTEComplete(5))
			{
				this.MarchTimeBar.SetCurValue(10);
			}
			else
			{
				MarchTimeBar.SetCurValue(10);
				scanVO.endTime = GameMain.unixtime();
			}
		}
		else
		{		
			// For an active scan, the bar spans the scan's full duration in seconds.
			this.MarchTimeBar.Init(scanVO, 0, scanVO.endTime-scanVO.startTime);	
		}
		
		// Picks the entry for the current level, clamped to the last entry. For example, level 3
		// with 5 entries uses index 2, and level 7 uses index 4. The value is split at its first
		// "x", so "40x40" displays as "40 X 40".
		if(ranges != null && ranges.length > 0){
			int rangeIndex=Mathf.Min(this.curBuildingLv,ranges.length)-1;
			this.displayRange = (ranges[rangeIndex] as HashObject).Value.ToString();
			int xIndex = displayRange.IndexOf("x");
			this.scanRangeContent.txt = displayRange.Substring(0,xIndex)+" X "+ displayRange.Substring(xIndex+1)+" "+Datas.getArString("Common.Tiles");
		}
		
		
		pageElementCount = 10;
		// Adds one page after integer division, so 0 rows give 1 page and 15 rows give 2.
		inputPager.setPages(1,mineArr.length/pageElementCount+1);
		this.UpdateList();
		
		this.speedupBtn.OnClick = SpeedUpScan;
		
		// Fills the boxes with the current city's coordinates, read from offsets ap+2 and ap+3 of
		// its info table.
		HashObject cityInfo = GameMain.instance().GetCityInfo (GameMain.instance().getCurCityId ());
		int x = fortress.Global.INT32(cityInfo [fortress.Global.ap + 2]);       //Coordinate_x
        int y = fortress.Global.INT32(cityInfo[fortress.Global.ap + 3]);        //Coordinate_y
        this.SetXY(x,y);
	}
	
	public override int Draw() {
		this.scanRangeContent.Draw();
		this.posCon.Draw();
		this.scanCon.Draw();
		this.listCon.Draw();
		this.inputPager.Draw();
		
		this.ButtonI.Draw();
		
		return 0;
	}
	
	public override void Clear() {
		this.posCon.clearUIObject();
	}
	
	/// <summary>
	/// Passes the new text through FilterStringToNumberStr and clamps the number to 0–800; 0 or no
	/// number yields an empty box. For example, "1234" becomes "800".
	/// </summary>
	protected virtual string filterInputFunc(string oldStr, string newStr)
	{
		int maxNum = 800;
		String filterNumStr = fortress.Global.FilterStringToNumberStr(newStr);
		int inValue = 0;
		if(filterNumStr == "")
			inValue = 0;
		else inValue = fortress.Global.INT32(filterNumStr);
		inValue = 0 < inValue ? inValue : 0;
		inValue = inValue < maxNum ? inValue : maxNum;
		return(( inValue != 0)? "" + inValue : "");
	}
	
	/// <summary>
	/// Replaces a box the filter emptied with "1", so DoScanTiles always parses a value.
	/// </summary>
	protected virtual string inputDoneFunc(string newStr)
	{
		if(fortress.Global.FilterStringToNumberStr(newStr) == "")
		{
			return "1";
		}
		else return newStr;
	}
	

	/// <summary>
	/// Success callback for ReqScanTiles. It replaces mineArr's contents and the scan times, then
	/// resets to the first page.
	/// </summary>
	public virtual void ScanOk(HashObject _result){
		mineArr.Clear();
		HashObject _data=_result["data"];
		HashObject option=_result["option"];
		scanVO.Init();
		scanVO.startTime=fortress.Global.INT64(option["scanTS"]);
		scanVO.endTime=fortress.Global.INT64(option["unfreezeTS"]);
		// ranges is stored so that later OnPush calls can show the range without a new scan.
		ranges=new UnityScript.Lang.Array((object[])fortress.Global.GetObjectValues(option["ranges"]));
		
		int rangeIndex=Mathf.Min(this.curBuildingLv,ranges.length)-1;
		this.displayRange = (ranges[rangeIndex] as HashObject).Value.ToString();
		int xIndex = displayRange.IndexOf("x");
		this.scanRangeContent.txt = displayRange.Substring(0,xIndex)+" X "+ displayRange.Substring(xIndex+1)+" "+Datas.getArString("Common.Tiles");
		
		HashObject data=null;
		int tileType;
		int i;
		// Rows are looked up by keys ap+0 through ap+(count−1), and null entries are skipped.
		int keyNum=_data.Table.Count;
		for(i=0;i<keyNum;i++)
		{
			data=_data[fortress.Global.ap+i];
			if(data!=null)
			{
				tileType=fortress.Global.INT32(data["tileType"]);
				mineArr.Add(new MineData(data));
			}
		}
		
		
		curPage=0;		
		
		// Rounds up; 23 rows give 3 pages and 0 rows give 0.
		if(mineArr.length % pageElementCount ==0)
			pageCount = mineArr.length / pageElementCount;
		else pageCount = mineArr.length / pageElementCount+1;
		
		this.inputPager.setPages(1,pageCount);
		UpdateList();
		this.MarchTimeBar.Init(scanVO, 0, scanVO.endTime-scanVO.startTime);
		this.MarchTimeBar.SetCurValue(GameMain.unixtime() - scanVO.startTime);
		resultList.MoveToTop();
		Watchtower.instance().IsSyncScanArr = true;
		
		// The countdown appears immediately instead of waiting for the next FixedUpdate.
		keptrsTs=fortress.Global.INT64(option["keptRsTS"]);
		if(keptrsTs > fortress.GameMainCS.unixtime()){
			string downcount=fortress.Global.timeFormatStrPlus(keptrsTs - fortress.GameMainCS.unixtime());
			this.timer.txt = string.Format(fortress.Data.getArString("TileConquest.Search_Results_VanishCountDown"),downcount);
		}
		
		// An msg_code in the reply shows a popup with the "Error.err_" text for that code, after
		// the results have been applied.
		if(_result["msg_code"] != null)
		{
			ErrorMgr.instance().PushError("", fortress.Data.getArString("Error.err_"+(_result["msg_code"].Value)), true, fortress.Data.getArString("Common.OK"),null);
		}
	}
	
	
	
		
	/// <summary>
	/// Rebuilds the list from scratch: it starts at curPage*pageElementCount and takes at most
	/// pageElementCount rows. For example, 23 rows on page index 2 start at 20, copy 3 rows and
	/// label "3/3". An empty array is labelled "1/1".
	/// </summary>
	void UpdateList()
	{
		resultList.Clear();
		resultList.InitScrollList();
		resultList.ResetPos();
		resultList.updateable=true;
		int start = curPage* pageElementCount;
		int nCount = Mathf.Min(pageElementCount, mineArr.length  - curPage * pageElementCount);
		UnityScript.Lang.Array kList = new UnityScript.Lang.Array();
		for(int i = 0; i < nCount; ++i)
		{			
			kList.Add(mineArr[i + start]);
			
		}
		
		resultList.SetData(kList);
		resultList.MoveToTop();
		
		resultList.AutoLayout();
		int totalPages = mineArr.length / pageElementCount;
		if(mineArr.length % pageElementCount != 0 || totalPages == 0)
			totalPages++;
		pageLabel.txt = ((curPage + 1).ToString() +"/"+ totalPages.ToString());

	}
	
	/// <summary>
	/// Parses both boxes and sends the request, with ScanOk as the success callback.
	/// </summary>
	void DoScanTiles(){
		int x=fortress.Global.INT32(p_it_x.txt);
		int y=fortress.Global.INT32(p_it_y.txt);
		UnityNet.ReqScanTiles(x,y,ScanOk,null);
	}
	
	/// <summary>
	/// Passes scanVO to the speed-up menu, so any change it makes reaches this page's Update.
	/// </summary>
	void SpeedUpScan()
	{
		MenuMgr.instance.PushMenu("SpeedUpMenu", scanVO, "trans_pop");
	}
	
	public virtual void clearUIObject() {
		this.resultList.Clear();
	}
	
	public override void handleItemAction(string action, object @params) {
	}
	
	/// <summary>
	/// Opens the in-game help entry keyed "tileConquest".
	/// </summary>
	internal void bim(object param)
	{
		InGameHelpSetting _param = new InGameHelpSetting();
		_param.type = "other";
		_param.key = "tileConquest";
		_param.name = fortress.Data.getArString("IngameHelp.TileConquest_Title");
		MenuMgr.instance.PushMenu("InGameHelp", _param, "trans_horiz");
	}

	internal void bin(object param)
	{
        // Passes SetXY as the callback, so a chosen bookmark fills both coordinate boxes.
        MenuMgr.instance.PushMenu("BookmarkMenu", (Action<int, int>)SetXY);
	}
	
}
