/*
 * List item that draws like its base and stores a new ID as given.
 */
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang;

[System.Serializable]
public class BuildingItem : ListItem {
	
	public BuildingItem () {
	}
			
	public override int  Draw () {
		
		base.Draw();
		
		return 0;
	}
	
	public override void  SetID (int newId) {
		ID = newId;
	}
}
