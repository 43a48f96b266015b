using System;
using UnityEngine;

/// <summary>
/// The picture characters of ImageNumber: MenuMgr loads them (the letters of its table, then the
/// digits 0 to 9) into imageNumberTexs.
/// </summary>
[Serializable]
public class ImageNumberHelper
{
	private static string letters = "abcdefghigklmnopqrstuvwxyz";

	public static void InitImageNumberTexs()
	{
		MenuMgr.getInstance().InitImageNumberTexs();
	}

	/// <summary>
	/// The picture of a letter or digit; null for other characters or before the pictures are
	/// loaded.
	/// </summary>
	public static Texture GetTexture(char c)
	{
		MenuMgr mgr = MenuMgr.getInstance();
		if (mgr == null || mgr.imageNumberTexs == null)
			return null;
		int index = -1;
		if (c >= '0' && c <= '9')
			index = letters.Length + (c - '0');
		else
			index = letters.IndexOf(char.ToLower(c));
		if (index < 0 || index >= mgr.imageNumberTexs.length)
			return null;
		return mgr.imageNumberTexs[index] as Texture;
	}
}
