/*
 * Holds what a CheckboxDialog shows and passes on: the type, the price, ids, level, position and
 * the delegates it calls on OK.
 */
using UnityEngine;

[System.Serializable]
public class CheckboxDialogVo {
	public int price;
	public int type;
	public System.Delegate okFunction;
	public System.Delegate callBackFunction;
	public int buildingTypeId;
	public int currentLevel;
	public int cityPos;
	public int resourceToGems;
	public System.Delegate closeFunction;
	
	[System.NonSerialized]
	public static int INSTANT_BUILD = 1;
	[System.NonSerialized]
	public static int INSTANT_RESEARCH = 2;
}
