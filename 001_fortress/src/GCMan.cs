/*
 * Forces a full garbage collection every fifteenth frame. EnableGC turns the instance's Update on
 * or off, but only after Start has registered it.
 */
using System;
using UnityEngine;


public class GCMan:MonoBehaviour
{

	private static GCMan instance;
	
	private bool enableGC = true;
	public static void EnableGC(bool enabled)
	{
		if (instance != null)
		{
			instance.enabled = enabled;
		}
	}
	
	void Start()
	{
		instance = this;
	}
	void Update()
	{
		if (enableGC && Time.frameCount % 15 == 0)
		{
			GC.Collect();
		}
	}
}
