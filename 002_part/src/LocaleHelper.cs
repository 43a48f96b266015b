using System;

/// <summary>
/// The length limits of the names a player types (player, city, alliance, mail receiver, search),
/// by the game's language: a Chinese, Japanese or Korean character holds a syllable or a word, so
/// those languages take shorter names.
/// </summary>
public class LocaleHelper
{
	public static int GetMaxNameLimit()
	{
		return IsWideCharLanguage() ? 10 : 20;
	}

	public static int GetMinNameLimit()
	{
		return IsWideCharLanguage() ? 2 : 3;
	}

	private static bool IsWideCharLanguage()
	{
		switch (Datas.instance().getGameLanguageAb())
		{
			case "zs":
			case "zt":
			case "ja":
			case "ko":
				return true;
			default:
				return false;
		}
	}
}
