/*
 * Precomputes Animator hash ids for the five states of the "Slot" layer in Awake. JewelCombineSlot
 * plays these states and reads them back through this component, so the state names here must
 * match the animator controller.
 */
using UnityEngine;

public class JewelSlotHashId : MonoBehaviour
{
	[HideInInspector]
	public int jewelEmptyState;
	[HideInInspector]
	public int jewelStartState;
	[HideInInspector]
	public int jewelCombineSucceedState;
	[HideInInspector]
	public int jewelNormalState;
	[HideInInspector]
	public int jewelCombineState;
	
	void Awake()
	{
		jewelEmptyState = Animator.StringToHash("Slot.JewelEmpty");
		jewelCombineSucceedState = Animator.StringToHash("Slot.JewelCombineSucceed");
		jewelStartState = Animator.StringToHash("Slot.JewelStart");
		jewelNormalState = Animator.StringToHash("Slot.JewelNormal");
		jewelCombineState = Animator.StringToHash("Slot.JewelCombine");
	}
}
