/*
 * Groups several UIToggles and tracks which one is chosen as an integer. Awake renames each toggle
 * "Toggle_i" and routes clicks to ButtonClick, which parses the index back out of the name.
 * Setting Value goes through Set, which checks the matching toggle and notifies listeners only
 * when the value changes. Clicks update the value without notifying.
 */
using System;
using UnityEngine;
using fortress;
using System.Collections.Generic;

namespace fortress.Views.Common
{
	/// <summary>
	/// 多个同类型toggles,只需添加到toggles中
	/// </summary>
	public class NGUIToogles : MonoBehaviour 
	{
		/// <summary>
		/// A toggle's position in this array is the number stored in Value.
		/// </summary>
		public UIToggle[] toggles;
		int value = 0;

		public int Value
		{
			get
			{ 
				return value;
			}
			set
			{
				Set (value);
			}
		}
		
		public List<EventDelegate> onChange = new List<EventDelegate>();

		[HideInInspector]
		[SerializeField] GameObject eventReceiver;
		[HideInInspector]
		[SerializeField] string functionName = "OnActivate";

		void Start () 
		{
			// When onChange holds valid delegates, the SendMessage receiver is cleared and never
			// used.
			if (EventDelegate.IsValid(onChange))
			{
				eventReceiver = null;
				functionName = null;
			}
		}


		void Awake () {
			for (int i = 0; i < toggles.Length; i++)
			{
				// The index is stored in the name, so renaming a toggle later breaks the parse in
				// ButtonClick.
				toggles[i].gameObject.name = "Toggle_" + i;
				UIEventListener.Get(toggles[i].gameObject).onClick = ButtonClick;
			}
		}

		void ButtonClick(GameObject obj)
		{
			string objName = obj.name;
			string[]strArr = objName.Split('_');
			int index = Global.INT32(strArr[1]);
			value = index;
			toggles[index].value=true;
			toggles[index].isChecked=true;
		}

		void Set (int _value)
		{
			// Assigning the current value does nothing and sends no notification.
			if (value != _value)
			{
				value = _value;
				toggles[value].value = true;
				
				if(EventDelegate.IsValid(onChange))
				{
					EventDelegate.Execute(onChange);
				}
				else if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				{
					eventReceiver.SendMessage(functionName, true, SendMessageOptions.DontRequireReceiver);
				}
			}
			
		}
	}

}
