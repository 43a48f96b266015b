/*
 * Builds a condition set from JSON, given either as a string or as a parsed HashObject. Null
 * input, or a string that parses to null, gives null instead of an object. The private constructor
 * means sets are made only through BuildFromJson.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class NewFteConditions
{
	protected List<NewFteCondition> andConditions;
	protected List<NewFteCondition> orConditions;

	private NewFteConditions()
	{
		andConditions = new List<NewFteCondition>();
		orConditions = new List<NewFteCondition>();
	}
	
	public static NewFteConditions BuildFromJson(string jsonString)
	{
		HashObject hashObj = JSONParse.defaultInst().Parse(jsonString);
		if(hashObj != null)
			return BuildFromJson(hashObj);
		return null;
	}
	
	public static NewFteConditions BuildFromJson(HashObject jsonData)
	{
		if(jsonData == null)
			return null;
		NewFteConditions fteConds = new NewFteConditions();
		fteConds.ParseJson(jsonData);
		return fteConds;
	}
	
	
	
	/// <summary>
	/// Each table entry becomes one condition from NewFteCondtFactoryMgr, and every one joins the
	/// AND list. The OR list stays empty.
	/// </summary>
	private void ParseJson(HashObject jsonData){
		if(jsonData == null)
			return;
		NewFteCondition cond = null;
		foreach(DictionaryEntry de in jsonData.Table)
		{
			cond = NewFteCondtFactoryMgr.Instance().CreateCondition(de);
			andConditions.Add(cond);
		}
	}
	

	
	public virtual List<NewFteCondition> AndConditions{
		get{ return andConditions;}
	}
	
	public virtual List<NewFteCondition> OrConditions{
		get{ return orConditions;}
	}
}
