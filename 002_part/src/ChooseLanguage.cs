/*
 * Lets the player pick a game language from a scroll list and restart the game in it. Init builds
 * one Lang entry per system language into langData. OnPush marks the current language as selected
 * and hands langData to the list, and list items report clicks through handleItemAction. SetLang
 * saves the choice and restarts only when it differs from the active language. selectedLang is
 * kept as the single entry whose selected flag is true.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class ChooseLanguage : SubMenu, IEventHandler
{
	private Lang selectedLang;
	public ScrollList langList;
	private UnityScript.Lang.Array langData;
  	public Button btnSelect;
  	public LanguageItem langTemplate;
  	
  	public Hashtable langHash;
	[Serializable]
    public class Lang
	{
		public int type;
		public string name;
		public bool selected;
	}
	
	public ChooseLanguage()
	{
		langHash = new Hashtable();
	}
	
	public override void Init (ComposedMenu parent)
	{
		base.Init(parent);
		langList.itemDelegate = this;
		langData = new UnityScript.Lang.Array();
		
		btnSelect.OnClick = new Action<object>(SetLang);
		
		langList.Init(langTemplate);
		InitLangData();
		
		btnSelect.OnClick = new Action<object>(SetLang);
		btnSelect.txt = fortress.Data.getArString("Common.OK_Button");
		title.txt = fortress.Data.getArString("Settings.Language");
	}
	
	public override void Clear()
	{
		langList.Clear();
	}
	
	public override void DrawItem ()
	{	
		title.Draw();
		btnBack.Draw();
		langList.Draw();
		btnSelect.Draw();
	}
	
	public override void DrawBackground()
	{}
	
	public override void OnPush(object param)
	{
		if(selectedLang!=null)
		{
			selectedLang.selected=false;
		}
		// getLang falls back to the first entry when the current language id is not in the list,
		// so OnPush needs langData to be non-empty.
		selectedLang=getLang(Datas.instance().getGameLanguage());
		
		selectedLang.selected=true;
		langList.SetData(langData);
	}
	
	public override void handleItemAction(string action, object param)
	{
		switch(action)
		{
			// Only the "province_select" action is handled; any other action string is ignored.
			case "province_select":
			{
				if(selectedLang!=null)
				{
					selectedLang.selected=false;
				}
				selectedLang=param as Lang;
				selectedLang.selected=true;
				break;
			}
		}
	}
	
	public virtual void InitLangData()
	{
		UnityScript.Lang.Array langs= LocaleUtil.getInstance().getLangList();
		SysLang lang = null;
		Lang newLang = null;
		for(IEnumerator lang_iter = langs.GetEnumerator(); lang_iter.MoveNext(); )
		{
			lang = (lang_iter.Current as SysLang);
			
			newLang = new Lang();
			newLang.type = lang.id;
			
			// The display name is looked up under "Language." plus the language's key, so it
			// appears in the current locale's text.
			newLang.name =  fortress.Data.getArString("Language."+lang.strKey);
			
			langData.Push(newLang);
		}
	}
	
	public virtual Lang getLang(int type)
	{
		for(IEnumerator l_iter = langData.GetEnumerator(); l_iter.MoveNext(); )
		{
			Lang l = l_iter.Current as Lang;
			
			if(l.type==type)
			{
				return l;
			}
		}
		// Fallback example: with entries for ids 1 and 3, getLang(2) returns the id-1 entry.
		return langData[0] as Lang;
	}
	
	public virtual void SetLang(object param)
	{
		int select_lang = selectedLang.type;
		if(Datas.instance().getGameLanguage() != select_lang)
		{
			// Pops this sub-menu before the language is saved and the game restarts; choosing the
			// language already in use does nothing.
			DefaultBack(null);
			
			Datas.instance().setGameLanguage(select_lang);
			GameMain.instance().restartGame();
		}
	}
	
	public override void Update()
	{
		langList.Update();
	}
}
