using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class Loading : MonoBehaviour {
	public bool bTipFromServer;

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
	}

	public virtual void SetMessage2(string txt) {
	}

	public virtual void setLoadPercent(int p) {
	}

	public virtual bool finished() {
		return false;
	}

	public virtual void Release() {
	}
}
