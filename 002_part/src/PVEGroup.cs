/*
 * Serializable data holder pairing a group id and order with its chapter list.
 */
using System;

[Serializable]
public class PVEGroup
{
	public UnityScript.Lang.Array chapterList;
	public int groupID;
	public int groupOrder;
}
