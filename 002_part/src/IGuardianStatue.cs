/*
 * A MonoBehaviour whose constructor and virtual Main are empty.
 */
using System;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

[System.Serializable]
public class IGuardianStatue : MonoBehaviour {
	public IGuardianStatue() {
	}

	public virtual void Main() {
	}
}
