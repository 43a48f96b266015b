/*
 * Serializable tile data: an int, a float, a string and a prefab-offset flag.
 */
using UnityEngine;

[System.Serializable]
public class LTTileInfo
{
	public int intVal;
	public float floatVal;
	public string stringVal = string.Empty;
	
	public bool enablePrefabOffset;
	
	public LTTileInfo() {}
}
