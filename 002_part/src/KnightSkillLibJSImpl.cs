/*
 * Flattens the player's techs from the seed into one list of alternating id and level.
 */
using fortress;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class KnightSkillLibJSImpl : IKnightSkillLibJS
{
	public KnightSkillLibJSImpl ()
	{
	}
	
	public virtual List<int>  GetPlayerTechInfo ()
	{
        List<int> list = new List<int>();
		
        HashObject seed = GameMain.instance().getSeed();
		UnityScript.Lang.Array keys = seed["tech"] != null ?
			_Global.GetObjectKeys(seed["tech"]) as UnityScript.Lang.Array : new UnityScript.Lang.Array();
		for(int i=0;i<keys.length;i++)
		{
			string tmp= keys[i] as string;
			// The id is the key after its first three characters; without a tech node the list is
			// empty.
			int id=Global.INT32( tmp.Substring(3,tmp.Length-3));
			int level=Global.INT32( seed["tech"][tmp]);
            list.Add(id);
            list.Add(level);
		}
        
        return list;
	}
}
