/*
 * Runs delegate lists assigned in the inspector when this GameObject is enabled, disabled or
 * destroyed. Other objects can react to these Unity lifecycle callbacks without subclassing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComponentEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onDisable = new List<EventDelegate>();

	public List<EventDelegate> onEnable = new List<EventDelegate>();

	public List<EventDelegate> onDestory = new List<EventDelegate>();

	private void OnDisable()
	{
		if (onDisable != null)
		{
			EventDelegate.Execute(onDisable);
		}
	}

	private void OnEnable()
	{
		if (onEnable != null)
		{
			EventDelegate.Execute(onEnable);
		}
	}

	private void OnDestroy()
	{
		if (onDestory != null)
		{
			EventDelegate.Execute(onDestory);
		}
	}
}
