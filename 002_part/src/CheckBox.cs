/*
 * Toggle control whose label is reloaded from localized data on each drawn event. Its on/off state
 * persists in toggleBool.
 */
using System;
using Boo.Lang;
using UnityScript.Lang;
using UnityEngine;

[System.Serializable]
public class CheckBox : SimpleUIObj {
		
		protected bool toggleBool = false;
		
		public CheckBox () { 
		}
		
		public override int Draw () {
			if(!visible) {
			} else {
				// When disabled, it draws only on Repaint, so input cannot change it. It returns
				// -1 when drawn and 0 otherwise.
				if(!(((Event.current.type != EventType.Repaint) && (disabled)))) { 
					if(((category != String.Empty) && (content != String.Empty))) {
						txt = fortress.Data.getArString(category + "." + content);
					}
					toggleBool = GUI.Toggle(rect,toggleBool,txt,mystyle);
					return -1;
				}
			}
			return 0;
		}
		
		public virtual void Choose () {
			toggleBool = true;
		}
}
