using System;

/// <summary>
/// A language the game is offered in. id is the engine's system-language number of it (English is
/// 10, fortress.LocaleUtil.defaultID); strKey is its name, both the engine's system-language name
/// and the key of its name in the string table ("Language." + strKey); ab is its short code, as
/// the game's texture and server lookups use it ("en", "zs", "zt", ...).
/// </summary>
[Serializable]
public class SysLang
{
	public int id;
	public string strKey;
	public string ab;

	public SysLang(int id, string strKey, string ab)
	{
		this.id = id;
		this.strKey = strKey;
		this.ab = ab;
	}
}
