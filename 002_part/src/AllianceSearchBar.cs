/*
 * Search field with a clear button and a search button; callers set callback_x and
 * callback_search, which are called with no arguments, and read the text through getSearchText.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class AllianceSearchBar : UIObject {
	public InputText it_search;
	public Button btn_x;
	public Button btn_search;
	public ICallable callback_x;
	public ICallable callback_search;

	public override void Init () {
		base.Init();
		btn_x.OnClick = click_x;
		btn_search.OnClick = click_search;
		it_search.maxChar = 20;
		btn_search.txt = fortress.Data.getArString ("Common.Search");
		it_search.txt = string.Empty;
	}

	public override int Draw () {
		// Children are drawn in a GUI group, so their rects are relative to this bar's rect.
		GUI.BeginGroup (rect);
		it_search.Draw();
		btn_x.Draw();
		btn_search.Draw();
		GUI.EndGroup ();
		return 0;
	}

	public virtual string getSearchText () {
		return it_search.txt;
	}

	void click_x (object cparam) {
		InputText.closeActiveInput ();
		it_search.setDone ();
		// Both the on-screen keyboard text and the field are emptied, so a reopened keyboard does
		// not bring back the old query.
		it_search.setKeyboardTxt (string.Empty);
		it_search.txt = string.Empty;
		if (callback_x != null) {
			callback_x.Call (new object[0]);
		}
	}
	
	void click_search (object cparam) {
		string stxt = getSearchText ();
		InputText.closeActiveInput ();
		// Only an empty or null query is refused with an error; spaces count as text.
		if (stxt == null || stxt.Length < 1) {
			ErrorMgr.instance ().PushError (string.Empty, fortress.Data.getArString ("GetAllianceSearchResults.EntryAtleast"));
		} else if (callback_search != null) {
			callback_search.Call (new object[0]);
		}
	}
}
