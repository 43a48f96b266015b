/*
 * Start passes the inspector-set strings to the sibling indicator, which redraws on its next
 * Update.
 */
using UnityEngine;
using fortress.Views.Common;

public class NGUIFiniteStateIndicatorTester : MonoBehaviour
{
	public string[] value;
	void Start()
	{
		GetComponent<NGUIFiniteStateIndicator>().stateValue = value;
	}

	void Update ()
	{
	}
}
