using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The languages the game is offered in, and the device's language as the default one.
/// fortress.LocaleUtil.Instance() makes the one instance of this class by its name.
/// </summary>
[Serializable]
public class LocaleUtil : fortress.LocaleUtil
{
	/// <summary>
	/// The app's key at the interstitial ad service, which GameMain shows after the tutorial when
	/// the server enables it; this build has none.
	/// </summary>
	public static string ChartboostHash = string.Empty;

	/// <summary>
	/// The server's "otherLevels" block of the sign-up answer (its "pid" is the player's id at the
	/// push and tracking service), kept as given.
	/// </summary>
	public HashObject otherLevels;

	private UnityScript.Lang.Array langList;

	public LocaleUtil()
	{
		// In the order of the language menu.
		langList = new UnityScript.Lang.Array();
		AddLang(SystemLanguage.English, "en");
		AddLang(SystemLanguage.French, "fr");
		AddLang(SystemLanguage.German, "de");
		AddLang(SystemLanguage.ChineseSimplified, "zs");
		AddLang(SystemLanguage.ChineseTraditional, "zt");
		AddLang(SystemLanguage.Italian, "it");
		AddLang(SystemLanguage.Japanese, "ja");
		AddLang(SystemLanguage.Korean, "ko");
		AddLang(SystemLanguage.Portuguese, "pt");
		AddLang(SystemLanguage.Russian, "ru");
		AddLang(SystemLanguage.Spanish, "es");
		AddLang(SystemLanguage.Thai, "th");
	}

	private void AddLang(SystemLanguage lang, string ab)
	{
		langList.Add(new SysLang((int)lang, lang.ToString(), ab));
	}

	public static LocaleUtil getInstance()
	{
		return fortress.LocaleUtil.Instance() as LocaleUtil;
	}

	/// <summary>
	/// Runs before the string table is loaded: the device's language, when the game has it,
	/// becomes the default one (defaultID); otherwise English stays.
	/// </summary>
	public virtual void Init()
	{
		defaultID = getLangIdByFN(Application.systemLanguage.ToString(), RegionInfo.CurrentRegion.TwoLetterISORegionName);
	}

	public virtual UnityScript.Lang.Array getLangList()
	{
		return langList;
	}

	public virtual void initOtherLevels(HashObject info)
	{
		otherLevels = info;
	}

	/// <summary>
	/// null when the game has no language of that id.
	/// </summary>
	public override SysLang getLang(int id)
	{
		foreach (SysLang lang in langList)
		{
			if (lang.id == id)
				return lang;
		}
		return null;
	}

	/// <summary>
	/// The id of the language of that engine name ("English", "ChineseTraditional", ...);
	/// defaultID when the game has no such language.
	/// </summary>
	public override int getLangIdByFN(string fn)
	{
		foreach (SysLang lang in langList)
		{
			if (lang.strKey == fn)
				return lang.id;
		}
		return defaultID;
	}

	/// <summary>
	/// As getLangIdByFN(fn), but plain "Chinese" is told apart by the country: Taiwan, Hong Kong
	/// and Macao read traditional characters, every other country simplified ones.
	/// </summary>
	public override int getLangIdByFN(string fn, string countryCode)
	{
		if (fn == SystemLanguage.Chinese.ToString())
		{
			if (countryCode == "TW" || countryCode == "HK" || countryCode == "MO")
				fn = SystemLanguage.ChineseTraditional.ToString();
			else
				fn = SystemLanguage.ChineseSimplified.ToString();
		}
		return getLangIdByFN(fn);
	}
}
