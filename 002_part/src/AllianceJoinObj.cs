/*
 * Builds a scrolling list of tips from one localized string split on "/r", sizing each row by how
 * many text lines its tip wraps to. It draws two background labels and the list inside its own
 * rect. Init clears the list before rebuilding it, so calling Init again does not duplicate rows.
 */
using System;
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class AllianceJoinObj : UIObject {
	public ScrollView scroll;
	public Label l_bg1;
	public Label l_bg2;
	public ListItem listTemplate;
	
	public string[] tipsTxt;
	
	public AllianceJoinObj () {
		
	}
	
	public override void  Init (){
		scroll.clearUIObject();
		initData();
		l_bg1.rect.width = rect.width;
		l_bg1.rect.height = rect.height;
	}
	
	public virtual void  initData (){
		var _str = fortress.Data.getArString("AllianceJoiner.TipsList");
		
		tipsTxt =  Util.GetStrings(_str,new string[]{"/r"});
		
		for(int i=0;i < tipsTxt.Length;i++){
			ListItem item;
			item = UnityEngine.Object.Instantiate(listTemplate) as ListItem;
			item.description.txt = tipsTxt[i];
			
			// Row height is 30 per text line plus 30 padding. For example, a tip three lines tall
			// gives 120 for the item and 99 for its description.
			item.rect.height = RowCount(item.description,tipsTxt[i])*30+30;
			item.description.rect.height = RowCount(item.description,tipsTxt[i])*33;
			scroll.addUIObject(item);
		}
		scroll.AutoLayout();
		scroll.MoveToTop();
	}
	
	public override int Draw () {
		GUI.BeginGroup(rect);
		l_bg1.Draw();
		l_bg2.Draw();
		scroll.Draw();
		GUI.EndGroup();
		
		return -1;
	}
	
	private int RowCount (Label label, string txt) {
		int row;
		// Integer division of the wrapped height by the height of one line; any partial line is
		// dropped.
		row = label.GetTxtHeight(txt)/label.GetTxtHeight("a");
		return row;
	}
	
	public override void  Update () {
		scroll.Update();
	}
	
	public override void  Clear () {
		scroll.clearUIObject();
	}
	
	public override void  OnDestroy () {
	}
}
