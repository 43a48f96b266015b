/*
 * Turns the nine embed-socket animator state paths on the base layer into Animator hash ids once,
 * in Awake, so other components can compare against or play states by integer instead of by
 * string. Each field stays 0 until Awake has run, and is hidden from the inspector because it is
 * computed at runtime rather than set by hand.
 */
using UnityEngine;

public class JewelEmbedHashId : MonoBehaviour
{
	[HideInInspector]
	public int emptyState;
	[HideInInspector]
	public int embeddedState;
	[HideInInspector]
	public int lockedState;
	[HideInInspector]
	public int embedStartState;
	[HideInInspector]
	public int embedSucceedState;
	[HideInInspector]
	public int unlockStartState;
	[HideInInspector]
	public int unlockSucceedState;
	[HideInInspector]
	public int removeStartState;
	[HideInInspector]
	public int removeSucceedState;

	/// <summary>
	/// Each string is the full path of layer name plus state name, so the hash matches the
	/// full-path hash that Animator state info reports for that state.
	/// </summary>
	void Awake()
	{
		emptyState = Animator.StringToHash("Base Layer.Empty");
		embeddedState = Animator.StringToHash("Base Layer.Embedded");
		lockedState = Animator.StringToHash("Base Layer.Locked");
		embedStartState = Animator.StringToHash("Base Layer.EmbedStart");
		embedSucceedState = Animator.StringToHash("Base Layer.EmbedSucceed");
		unlockStartState = Animator.StringToHash("Base Layer.UnlockStart");
		unlockSucceedState = Animator.StringToHash("Base Layer.UnlockSucceed");
		removeStartState = Animator.StringToHash("Base Layer.RemoveStart");
		removeSucceedState = Animator.StringToHash("Base Layer.RemoveSucceed");
	}
}
