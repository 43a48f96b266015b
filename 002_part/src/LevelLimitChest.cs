/*
 * Plain record tying a chest id and texture to a level limit.
 */
using UnityEngine;
using Boo.Lang;

public class LevelLimitChest {
	
	public int id;
	public string textureName;
	public int levelLimit;
	
}
