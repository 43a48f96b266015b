/*
 * Moves an object along a waypoint path over a given duration, then hides it after a further wait.
 * The static Play adds the component if needed and starts it; the instance Play resets progress
 * and shows the object; Update advances along the path until it reaches the end.
 */
using UnityEngine;

namespace fortress
{
	public class CurveMoveAnimation:MonoBehaviour
	{
		Vector3[] mWayPoints = new Vector3[0];
		float mPercentsPerSec = 0.02f;
		float mCurPathPercent = 0;
		float mHaveWaitDis = 0; 
		float mDispearWait = 0;
		public void Play (Vector3[] wayPoints,float duration,float dispearWait)
		{
			mWayPoints = wayPoints;
			// The duration becomes a fraction per second, so 2 s gives 0.5 per second. A duration
			// of 0 gives infinity, and the path finishes on the first frame.
			mPercentsPerSec = 1.0f/duration;
			mCurPathPercent = 0.0f;
			this.enabled = true;
			// wayPoints must hold at least one point, because the first one sets the start
			// position.
			this.transform.position = wayPoints[0];
			NGUITools.SetActive(gameObject,true);
			mDispearWait = dispearWait;
			mHaveWaitDis = 0;
		}
		void Update ()
		{
			mCurPathPercent += mPercentsPerSec*Time.deltaTime;
			// Once at the end, the object stays put and counts elapsed time. After more than
			// dispearWait seconds it is disabled and hidden.
			if(mCurPathPercent>=1)
			{
				mHaveWaitDis+=Time.deltaTime;
				if(mHaveWaitDis > mDispearWait)
				{
					this.enabled = false;
					NGUITools.SetActive(gameObject,false);
				}
				return;
			}
			iTween.PutOnPath(this.gameObject,mWayPoints,mCurPathPercent);
		}
		/// <summary>
		/// Reuses the component already on animationGo, or adds one, so repeated calls restart the
		/// same mover.
		/// </summary>
		public static void Play(GameObject animationGo,Vector3[] wayPoints,float duration,float dispearWait)
		{
			CurveMoveAnimation curveMoveAni = animationGo.GetComponent<CurveMoveAnimation>();
			if(curveMoveAni == null)
				curveMoveAni = animationGo.AddComponent<CurveMoveAnimation>();
			curveMoveAni.Play(wayPoints,duration,dispearWait);
		}
	}
}
