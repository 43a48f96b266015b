/*
 * A MonoBehaviour whose constructor and virtual Main are empty.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AddCityNew : MonoBehaviour {
	public AddCityNew() {
	}

	public virtual void Main() {
	}
}
