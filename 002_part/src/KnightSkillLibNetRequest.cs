/*
 * Requests the knight skill library state from the server and asks it to unlock skills. Each
 * method posts to a PHP endpoint through UnityNet.reqWWW. Only when the reply's "ok" value
 * converts to true and a callback exists does it turn the reply hash into a data object for that
 * callback. Otherwise the callback never runs.
 */
using Boo.Lang.Runtime;
using UnityScript.Lang;
using fortress;
using fortress.DataClasses.KnightSkillLib;
using fortress.Controllers.KnightSkillLib;
using System;
using Boo.Lang;

[Serializable()]
public class KnightSkillLibNetRequest : IKnightSkillLibNetRequest
{
	
	public virtual void ReqKnightSkillLibraryData(Action<KNSkillLibNetReqData> callBack)
	{
		Action<KNSkillLibNetReqData> resultCallBack = default(Action<KNSkillLibNetReqData>);
		resultCallBack = callBack;
		UnityNet.reqWWW("knightSkillList.php", null, delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value) && resultCallBack != null)
			{
				KNSkillLibNetReqData data = new KNSkillLibNetReqData();
				
				// Each unlocked skill entry is converted to an int, so a reply listing two skills
				// yields a two-element unlockSkills array, and an empty list yields an empty
				// array.
				UnityScript.Lang.Array arrUnlock = (UnityScript.Lang.Array)(object[])Global.GetObjectValues(result["data"]["unlockSkills"]);
				data.unlockSkills = new int[arrUnlock.length];
				for (int i=0;i<arrUnlock.length;i++)
				{
					data.unlockSkills[i] = Global.INT32(arrUnlock[i]);
				}
				
				data.totalPoint = Global.INT32(result["data"]["point"]);
				
				// fteItem stays null unless the reply carries a non-empty "fte" entry, so readers
				// must check it.
				if (result["data"]["fte"]!=null && !result["data"]["fte"].IsEmpty)
				{
					data.fteItem = new KNSkillFteItem();
					data.fteItem.fteItemRare = Global.INT32(result["data"]["fte"]["rare"]);
					data.fteItem.fteItemSkillType = Global.INT32(result["data"]["fte"]["type"]);
				}
				
				resultCallBack(data);
			}
		}, null);
	}
	
	public virtual void ReqUnlocknightSkill(int skillType, int costPoint, Action<KNSkillUnlockNetReqData> callBack)
	{
		Action<KNSkillUnlockNetReqData> resultCallBack = default(Action<KNSkillUnlockNetReqData>);
		resultCallBack = callBack;
		string strURL = "knightSkillUnlock.php";
		Hash param = new Hash
		{
			{
				"skillType",
				skillType
			},
			{
				"point",
				costPoint
			}
		};
		UnityNet.reqWWW(strURL, param, delegate(HashObject result)
		{
			if (RuntimeServices.ToBool(result["ok"].Value) && resultCallBack != null)
			{
				KNSkillUnlockNetReqData data = new KNSkillUnlockNetReqData();
				// Unlike the library reply, these fields sit at the top level of the reply rather
				// than under "data".
				data.skillType = Global.INT32(result["skillType"]);
				// Any positive isUnlock value counts as unlocked, while zero or negative means
				// not.
				data.isUnlock = Global.INT32(result["isUnlock"])>0?true:false;
				data.unlockPoint = Global.INT32(result["unlockPoint"]);
				data.totalPoint = Global.INT32(result["totalPoint"]);
				resultCallBack(data);
			}
		}, null);
	}
}
