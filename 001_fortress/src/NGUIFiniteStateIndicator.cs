/*
 * Shows a row of widgets for an array of state keys. Start maps each configured key to a prefab.
 * Assigning stateValue only raises a flag, and the next Update rebuilds the grid: it destroys the
 * old children, then adds one prefab copy per value that has a mapped key.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIFiniteStateIndicator : MonoBehaviour
{
	protected string [] _stateValue;
	public string [] stateValue
	{
		get
		{
			return _stateValue;
		}
		set
		{
			_stateValue = value;
			// Deferred to Update, so several assignments in one frame cause a single rebuild.
			refresh = true;
		}
	}
	
	[System.Serializable]
	public class KeyWidgetPair
	{
		public string key;
		public UIWidget widgetPrefab;
	}
	[SerializeField]
	protected UIGrid grid;
	
	[SerializeField]
	protected KeyWidgetPair[] stateWidgetArray;
	
	protected IDictionary<string, UIWidget> widgetMap = new Dictionary<string, UIWidget>();
	
	private void Start()
	{
		// Dictionary.Add throws if two pairs share a key, so keys in stateWidgetArray must be
		// unique.
		widgetMap.Clear();
		foreach(KeyWidgetPair pair in stateWidgetArray)
		{
			widgetMap.Add(pair.key, pair.widgetPrefab);
		}
	}
	
	private void RefreshView()
	{
		if(grid != null)
		{
			BetterList<Transform> list = grid.GetChildList();
			foreach(Transform trans in list)
			{
				Destroy (trans.gameObject);
			}
			
			if(stateValue != null)
			{
				int index = 0;
				foreach(string value in stateValue)
				{
					UIWidget widgetPrefab;
					// Values with no mapped key leave widgetPrefab null and add nothing, so the
					// child numbering counts only the widgets that are actually added.
					widgetMap.TryGetValue(value, out widgetPrefab);
					if(widgetPrefab != null)
					{
						GameObject go = NGUITools.AddChild(grid.gameObject, widgetPrefab.gameObject);
						go.name = "child" + (++index);
						grid.repositionNow = true;
					}
				}
			}
		}
	}
	
	bool refresh = false;
	
	private void Update()
	{
		if(refresh)
		{
			RefreshView();
			refresh = false;
		}
	}
}
