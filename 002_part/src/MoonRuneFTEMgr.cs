/*
 * Implements the IEventHandler hooks as empty methods. Every state query returns false, so the
 * guide never counts as started, running or finished, and startFTE does not change that.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class MoonRuneFTEMgr : IEventHandler {
	public MoonRuneFTEMgr() {
	}

	public virtual void Init() {
	}

	public virtual void FixedUpdate() {
	}

	public virtual void Update() {
	}

	public virtual void Draw() {
	}

	/// <summary>
	/// Content touches are always reported as disallowed.
	/// </summary>
	public virtual bool isAllowContentTouch() {
		return false;
	}

	public virtual bool isStarted() {
		return false;
	}

	public virtual bool isFinished() {
		return false;
	}

	public virtual bool isRunning() {
		return false;
	}

	public virtual void startFTE() {
	}

	public virtual void handleItemAction(string action, object @params) {
	}
}
