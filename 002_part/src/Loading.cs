using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class Loading : MonoBehaviour {
	public bool bTipFromServer;

	// The bar's percent and the two lines of text (the step, the tip) the loading screen shows.
	private int percent;
	private string message = string.Empty;
	private string message2 = string.Empty;

	public Loading() {
	}

	/// <summary>
	/// The setter discards its value and reads always give false, unlike the plain field
	/// bTipFromServer.
	/// </summary>
	public virtual bool IsShowLoadingOnly {
		get { return false; }
		set { }
	}

	public virtual void SetMessage(string txt) {
		message = txt;
	}

	public virtual void SetMessage2(string txt) {
		message2 = txt;
	}

	public virtual void setLoadPercent(int p) {
		percent = p;
	}

	/// <summary>
	/// The bar has reached its end.
	/// </summary>
	public virtual bool finished() {
		return percent >= 100;
	}

	public virtual void OnGUI() {
		GUI.Label(new Rect(0, 820, 640, 40), message + " " + percent + "%", GUI.skin.label);
		GUI.Label(new Rect(0, 870, 640, 60), message2, GUI.skin.label);
	}

	public virtual void Release() {
	}
}
