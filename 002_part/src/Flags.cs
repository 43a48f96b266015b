/*
 * Subclass of FlagsCS whose instance() returns the shared FlagsCS singleton cast to Flags and
 * whose RestartCallback sets it to null.
 */
using System;
using UnityEngine;
using fortress;

[Serializable]
public class Flags : FlagsCS
{
   
	public Flags() :
		base()
	{

	}
 

    public new static Flags instance()
    {
        return FlagsCS.instance() as Flags;
    }


    public static void RestartCallback()
    {
        FlagsCS.singleton = null;
    }

    protected override void Init()
    {
        base.Init();
    }
}
