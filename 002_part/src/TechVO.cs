/*
 * Serializable record with no behaviour, holding one tech entry's id, name, level, city, texture,
 * requirements, time, lock and queue state, and a callback.
 */
using UnityEngine;

using Boo.Lang;
using System;



using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[Serializable]
public class TechVO
{
    public int tid;

	public String name;

    public int level;

    public int cityId;

    public string texturePath;

    public Array requirements;

	public string description;
	
	public long need_time;

    public bool req_ok;

    public bool locked;

    public Research.ResearchQueueElement queueStatus;

    public bool isOtherUpgrading;

	public ICallable ast_callBack;
}
