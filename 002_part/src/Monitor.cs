/*
 * A MonoBehaviour that shows frame time and frame rate, refreshed once per second of real time, in
 * internal builds only. Update counts frames on every call. When the interval has passed, it
 * creates a GUIText if none exists, computes the rate, writes the text and resets the counter.
 */
using UnityEngine;
using fortress;
using System;

[Serializable]
public class Monitor : MonoBehaviour
{
	public  GUIText gui = null;
	/// <summary>
	/// Seconds of real time between display refreshes.
	/// </summary>
	private  float updateInterval = 1;

	private  double lastInterval;
	private  int frames;
	private  float fps;

	public virtual void Start () 
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	public virtual void OnDisable()
	{
		// Destroys the display object when this component is disabled; a later Update creates a
		// new one if needed.
		if (gui)
			DestroyImmediate(gui.gameObject);
	}

	public virtual void Update () 
	{
		// When INTERNAL_VERSION is 0, nothing is counted or shown and getCurFrameRate keeps
		// returning 0.
		if (BuildSetting.INTERNAL_VERSION == 0)
		return;
		
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow <= lastInterval + updateInterval)
			return;
		if (!gui) 
		{
			GameObject obj = new GameObject("FPSDisplay", typeof(GUIText));
			obj.transform.position = new Vector3(0,0.3f,0);
			gui = obj.guiText;
			gui.pixelOffset = new Vector2(50,150);
		}

		// Example: 61 frames over 1.02 s gives fps of about 59.80 and about 16.7 ms per frame.
		fps = (float)(frames / (timeNow - lastInterval));

		// Mathf.Max keeps the division away from zero when fps is 0.
		float ms = 1000.0f/Mathf.Max (fps, 0.00001f);
		gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
		gui.fontSize = 26;
		frames = 0;
		lastInterval = timeNow;
	}

	public virtual float getCurFrameRate()
	{
		return fps;
	}

	public virtual void Main()
	{
	}

}
