/*
 * Runs inspector-assigned NGUI event delegate lists when the component is enabled, disabled or
 * destroyed. Any list that has been set to null is skipped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
	public class ComponentEventTrigger : MonoBehaviour 
	{
		public List<EventDelegate> onDisable = new List<EventDelegate>();
		public List<EventDelegate> onEnable = new List<EventDelegate>();
		public List<EventDelegate> onDestory = new List<EventDelegate>();

		void OnDisable()
		{
			if(onDisable != null)
			{
				EventDelegate.Execute(onDisable);
			}
		}

		void OnEnable()
		{
			if(onEnable != null)
			{
				EventDelegate.Execute(onEnable);
			}
		}

		void OnDestroy()
		{
			if(onDestory != null)
			{
				EventDelegate.Execute(onDestory);
			}
		}
	}
}
