using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class TipFTEMgr : IEventHandler {
	public TipFTEMgr() {
	}

	/// <summary>
	/// These sizes are static and mutable, shared by every instance. Changing one affects all tip
	/// boxes.
	/// </summary>
	[NonSerialized]
	public static int BoxWidth = 200;

	[NonSerialized]
	public static int BoxHeight = 100;

	public virtual void Init() {
	}

	public virtual void FixedUpdate() {
	}

	public virtual void Update() {
	}

	public virtual void Draw(Array steps) {
	}

	/// <summary>
	/// Sets the step with offset to the target.
	/// </summary>
	/// <param name="step">Step.</param>
	/// <param name="offset">Offset.</param>
	public virtual void SetStep(int step, Vector2 offset) {
	}

	/// <summary>
	/// Sets the step with no offset.
	/// </summary>
	/// <param name="step">Step.</param>
	public virtual void SetStep(int step) {
	}

	public virtual void handleItemAction(string action, object @params) {
	}
}
