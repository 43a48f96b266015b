/*
 * Base tutorial condition, combining child conditions with AND and OR lists and with its own
 * IsMeetCondition check. A subclass sets the real test by overriding IsMeetCondition.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class NewFteCondition
{
	protected List<NewFteCondition> andConditions;
	protected List<NewFteCondition> orConditions;

	public NewFteCondition()
	{
		andConditions = new List<NewFteCondition>();
		orConditions = new List<NewFteCondition>();
	}
	
	
	public virtual void ParseJson(HashObject jsonData)
	{
		if(jsonData == null)
			return;
		
	}
	
	
	/// <summary>
	/// Worked example: with ANDs [true,false] and ORs [true], the result is false from the ANDs,
	/// then true from the OR, and then it is ANDed with IsMeetCondition. Empty lists leave true
	/// before that final AND.
	/// </summary>
	public virtual bool IsReached()
	{
		if(andConditions == null && orConditions == null)
			return true;
		
		bool result = false;
		
		if(andConditions != null)
		{
			result = true;
			for(int i=0; i<andConditions.Count; ++i)
			{
				result &= andConditions[i].IsMeetCondition();
			}
		}
		if(orConditions != null)
		{
			for(int i=0;i<orConditions.Count; ++i)
			{
				result |= orConditions[i].IsMeetCondition();
			}
		}
		// The base IsMeetCondition returns false, so IsReached can be true only where a subclass
		// overrides it.
		result &= IsMeetCondition();
		return result;
	}
	
	protected virtual bool IsMeetCondition()
	{
		return false;
	}

}
