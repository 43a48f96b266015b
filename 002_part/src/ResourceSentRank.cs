/*
 * Paged ranking list shared by two modes: resources sent to alliance members ("help") and points
 * donated ("donate"). SetHelpUI or SetDonateUI sets the column headers, resets to page 1 and
 * chooses the mode. showMembers then requests the current page through pageChangedHandler, which
 * the Input2Page control also calls when the page changes. ok turns the reply into AllianceRankObj
 * rows, and pageLoaded updates the pager and the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySNS;

[Serializable]
public class ResourceSentRank : ComposedUIObj 
{
	public Label l_bg1;
	public Label l_bg2;
	public Label l_bg3;
	public Label tl_1;
	public Label tl_2;
	public Label tl_3;
	public Label tl_4;
	public Input2Page b4g;
	public ComposedUIObj rankCon;
	public ScrollList rank_scroll;
	public ListItem rankItem;
	protected UnityScript.Lang.Array showList;
	protected int curPage = 1;
	/// <summary>
	/// Stays null until a Set*UI call; with any other value pageChangedHandler sends no request.
	/// </summary>
	protected string type;//当前是什么界面  help/donate

	public override void Init () {	
		rankItem.Init();
		rank_scroll.Init(rankItem);

		b4g.Init();
		// Page changes from the pager call back into the same request path as showMembers.
		b4g.pageChangedHandler	= pageChangedHandler;
		tl_1.txt = fortress.Data.getArString ("Common.Name");
		tl_2.txt = fortress.Data.getArString ("Common.Rank");

		curPage = 1;
	}

	public virtual void SetHelpUI(){//救援界面调用
		tl_1.txt = fortress.Data.getArString ("Common.Name");
		tl_2.txt = fortress.Data.getArString ("Common.Rank");
		tl_3.txt = fortress.Data.getArString ("AlliancePeerResourceHelpRanking.NetSentAmount");
		tl_4.txt = fortress.Data.getArString ("AlliancePeerResourceHelpRanking.GrossSentAmount");
		curPage = 1;
		type = "help";
	}

	public virtual void SetDonateUI(){
		tl_1.txt = fortress.Data.getArString ("Common.Name");
		tl_2.txt = fortress.Data.getArString ("Common.Rank");
		tl_3.txt = fortress.Data.getArString ("AllianceDonateRanking.APDonatedColumn");
		tl_4.txt = fortress.Data.getArString("AllianceDonateRanking.APOwnedColumn");
		curPage = 1;
		type = "donate";
	}
	public override void clearUIObject() {
		rank_scroll.Clear ();
	}
	/// <summary>
	/// Only rankCon is drawn, inside a GUI group offset by this panel's rect.
	/// </summary>
	public override int Draw ()
	{
		GUI.BeginGroup( rect ) ;

		rankCon.Draw(); 

		GUI.EndGroup() ;

		return 0 ;
	}

	public override void Update() {
		rank_scroll.Update();
	}
	
	//切换页码
	public virtual void UpdateMemberItems() {
		pageChangedHandler(curPage);
	}
	//初始化数据
	public virtual void showMembers() {
		pageChangedHandler(curPage);
	}
	protected virtual void pageChangedHandler(int page){
		IDictionary paramter = new Dictionary<string,string>();
		paramter.Add("page", page.ToString());
		if(type == "help"){
			//我给他
			paramter.Add("_ac","resourceSend");
			UnityNet.ResourceSendRank(paramter,ok);
		}else if(type == "donate"){
			paramter.Add("_ac","rankList");
			UnityNet.AllianceDonateRank(paramter,ok);
		}
	}
	protected virtual void ok(HashObject result){
		int cur = fortress.Global.INT32(result["page"]);
		int total = fortress.Global.INT32(result["total"]);
		showList = new UnityScript.Lang.Array();
		Hashtable ranks = result["ranks"].Table;
		for(int i = 0;i < ranks.Count;i ++)
			showList.Add(new AllianceRankObj(result["ranks"][fortress.Global.ap + i]));
		
		pageLoaded(cur, total, showList);
	}		
	protected virtual void pageLoaded(int cur, int total, UnityScript.Lang.Array list ) {
		// curPage and the list change only when total is positive; otherwise the pager buttons
		// turn gray and the old rows stay.
		if(total > 0){
			b4g.setToNormal();
			b4g.setPages(cur, total);
			curPage = cur;
			rank_scroll.ResetPos();
			rank_scroll.SetData(list);
		}
		else{
			b4g.setAllGray(); // 灰色上一页,下一页,Go按钮
		}
	}
}
