/*
 * Two PlayMaker actions that each do their work on entering the state and then finish in the same
 * call. The first passes a map key and a suffix to NGUILocalize for the target object's transform.
 * The second switches NGUI input on or off and can also send a message to a menu component on the
 * owner's root object.
 */
using UnityEngine;

using System;
using fortress;
using HutongGames.PlayMaker;

[ActionCategory("SELSAREN/NGUI Utility")]
[Tooltip("Set localized string for label")]
public class NGUILocalizeAction: FsmStateAction {
	
	[RequiredField]
	public FsmGameObject	gameObject;
	public string			mapKey;
	public string			suffix;
	
	
	public NGUILocalizeAction():base()
	{
	}
	
	
	public override void OnEnter ()
	{
		
		// An empty or null key skips the call, so the label keeps its current map key.
		if(!System.String.IsNullOrEmpty(mapKey))
		{
			NGUILocalize.TrySetLocalizeMapKey(gameObject.Value.transform, mapKey);
		}
		// The suffix is applied separately and only when it is non-empty, so either setting can be
		// given alone.
		if(!System.String.IsNullOrEmpty(suffix))
		{
			NGUILocalize.TrySetContentSuffix(gameObject.Value.transform, suffix);
		}
		Finish();
	}
	
}

[ActionCategory("SELSAREN/NGUI Utility")]
[Tooltip("Switch touch lock.")]
public class NGUISwitchTouchAction: FsmStateAction {
	
	[RequiredField]
	public FsmBool	enable;
	
	public FsmBool	affectGUI;
	
	private Component guiController;
	
	public NGUISwitchTouchAction():base()
	{
	}
	
	public override void OnEnter ()
	{
		NGUIMediator.EnableNGUIInput(enable.Value);
		
		if(affectGUI.Value)
		{
			// The component lookup by type name runs at most until it succeeds; later entries
			// reuse the cached component.
			if(guiController == null)
			{
				guiController = base.Owner.transform.root.GetComponent("NGUIDisableGUIMenu");
			}
			if(guiController != null)
			{
				// The message name follows the enable flag: true sends "EnableGUIMenu" and false
				// sends "DisableGUIMenu".
				guiController.gameObject.SendMessage(enable.Value? "EnableGUIMenu" : "DisableGUIMenu");
			}
		}
		
		Finish();
	}
	
}
