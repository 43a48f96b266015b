/*
 * Menu subclass whose Draw draws nothing and always returns 0.
 */
using System;
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class BuildBase : Menu{

	
	public BuildBase () {
		
	}
						
	public override int Draw () {
		return 0;
	}	
}
