/*
 * Slides the object along x only, from fromPos toward toPos at speed units per second. It waits
 * delayTime seconds before the first pass and interval seconds between passes.
 */
using UnityEngine;

public class GemsAnimationNGUI : MonoBehaviour 
{
	public Vector3 fromPos;
	public Vector3 toPos;

	public float speed = 500f;
	public float delayTime = 30f;
	public float interval = 60f;

	private float mStopTime;
	Vector3 mLocalPos;
	
	void Awake()
	{
		mStopTime = delayTime;
		mLocalPos = fromPos;

		transform.localPosition = mLocalPos;
	}

	void Update () 
	{
		if(mStopTime > 0f)
		{
			mStopTime -= Time.deltaTime;
			return;
		}

		mLocalPos.x += Time.deltaTime * speed;
		transform.localPosition = mLocalPos;

		if(mLocalPos.x > toPos.x)
		{
			mLocalPos = fromPos;
			mStopTime = interval;
		}
	}
}
