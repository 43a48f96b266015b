/*
 * ScrollList subclass that adds nothing beyond an empty constructor.
 */
using System;
using UnityScript.Lang;

using Boo.Lang;

	[System.Serializable]
	public class ComposeScrollList : ScrollList {
	
		public ComposeScrollList () {
			
		}
	}
