using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;

public class GearItems
{
	private static GearItems sInstance = new GearItems();

	public static GearItems Instance()
	{
		return sInstance;
	}
}
