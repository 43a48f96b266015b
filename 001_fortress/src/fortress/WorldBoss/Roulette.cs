/*
 * Spins a prize wheel through a chain of states. Begin starts a speed-up, which hands over to free
 * rolling for minDuaringTime seconds. Next comes a slowdown that counts down the degrees to a
 * point in destinationSector's range, then a blink on the landed sector whose end fires the
 * finished callbacks. Each frame the current state sets speed, then Update turns the wheel and
 * records the old and new angle. CreateSectors must run before any sector lookup.
 */
using UnityEngine;
using System.Collections;
using fortress.WorldBoss.VO;
using System;
using System.Collections.Generic;

namespace fortress.WorldBoss
{
	public class Roulette : MonoBehaviour
	{
		public GameObject wheelObj;
		public RouletteSector originSector;
		public Transform[] transForSectors;
		public RouletteData[] rouletteDatas;
		public int destinationSector = -1;

		public float currentAngle;
		public float speed;
		public float maxSpeed = 100;
		/// <summary>
		/// Degrees still to travel at which the slowdown starts braking hard, and below which it
		/// creeps at 1 degree a frame until it stops.
		/// </summary>
		public float slowdownNum = 270;
		public float decisionNum = 45;
		public float minDuaringTime = 5;
		public float offsetDestination = 10;

		internal float lastAngle;
		internal int currentSectorIndex = -1;
		private List<RouletteSector> mySectors;
		public bool hasDestResult = true;
		private Action onRouletteFinished;

		public int lastSectorIndex = -1;

		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (currentState != null) {
				currentState.Update ();
			} else {
				speed = 0;
			}

			// Speed is degrees per frame, not per second: at the default maxSpeed of 100 the wheel
			// turns 100 degrees a frame. The state ran first, so it saw the previous frame's
			// angles.
			if (wheelObj != null && speed != 0) {
				Vector3 axis = wheelObj.transform.InverseTransformDirection (wheelObj.transform.forward);
				lastAngle = currentAngle;
				wheelObj.transform.Rotate (-axis, speed);
				currentAngle = 360 - wheelObj.transform.TransformDirection (wheelObj.transform.localRotation.eulerAngles).z;
			}
		}

		internal void RegisterRouletteFinished (Action action)
		{
			onRouletteFinished += action;
		}

		internal void UnRegisterRouletteFinished ()
		{
			onRouletteFinished = null;
		}

		internal void InvokeRouletteFinished ()
		{
			if (onRouletteFinished != null) {
				onRouletteFinished ();
			}
		}


		/// <summary>
		/// Rebuilds one sector clone per non-null slot, destroying clones from an earlier call
		/// first. Data is assigned by a counter that skips null slots: [A, null, B] gives A
		/// rouletteDatas[0] and B rouletteDatas[1]. A clone past the data's end keeps the
		/// template's data.
		/// </summary>
		internal void CreateSectors ()
		{
			if (originSector == null) {
				return;
			}
			if (transForSectors != null) {
				if (mySectors != null) {
					for (int i = 0; i < mySectors.Count; i++) {
						UnityEngine.Object.Destroy (mySectors [i].gameObject);
					}
				}
				mySectors = new List<RouletteSector> ();
				int index = 0;
				foreach (Transform tran in transForSectors) {
					if (tran != null) {		
						RouletteSector sector_New = UnityEngine.Object.Instantiate (originSector) as RouletteSector;
						sector_New.transform.parent = tran;
						sector_New.transform.localPosition = Vector3.zero;
						sector_New.transform.localRotation = Quaternion.identity;
						sector_New.transform.localScale = Vector3.one;
						if (rouletteDatas != null) {
							if (index < rouletteDatas.Length) {
								sector_New.data = rouletteDatas [index];
							}	
						}
						index++;
						sector_New.SetSectorTextAndColor ();
						mySectors.Add (sector_New);
					}

				}


			}
		}

		/// <summary>
		/// Installs the BlinkState only after the current frame ends; its end fires the finished
		/// callbacks just as a landed spin does.
		/// </summary>
		private IEnumerator BlinkOnStart (RouletteSector sector)
		{
			yield return new WaitForEndOfFrame ();
			
			BlinkState state = new BlinkState ();
			state.StartBlink (sector);
			state.SetRoulette (this);
			SetNextState (state);
		}

		internal void SetBeginningSector (int sectorId)
		{
			// Sector ids run from 1 to the sectors' count (WorldBossEventData).
			if(sectorId>0&&sectorId<=rouletteDatas.Length)
			{
				RouletteSector sector = GetSectorByIndex (sectorId);
				// Midpoint of the sector's range, unwrapping a range that crosses 0: (40, 80)
				// gives 60, and (330, 30) gives (330 + 390) / 2 = 360.
				float angle = (sector.data.range.x + (sector.data.range.y >= sector.data.range.x ? sector.data.range.y : 360 + sector.data.range.y)) / 2.0f;	
				currentAngle = angle;
				
				Vector3 axis = wheelObj.transform.InverseTransformDirection (wheelObj.transform.forward);
				lastAngle = currentAngle;
				wheelObj.transform.rotation = Quaternion.identity;
				wheelObj.transform.Rotate (axis, angle);
				currentAngle = 360 - wheelObj.transform.TransformDirection (wheelObj.transform.localRotation.eulerAngles).z;
				
				
				Debug.Log (string.Format ("angle={0},range={1}", angle, sector.data.range));
				currentSectorIndex = sectorId;
				StartCoroutine (BlinkOnStart (sector));
			}
			else
			{
				ResetBeginningSector ();
			}
			
		}

		/// <summary>
		/// The blinking sector goes dark and the wheel returns to angle 0 with no current sector.
		/// </summary>
		internal void ResetBeginningSector ()
		{
			RouletteSector sector = GetSectorByIndex (currentSectorIndex);
			if (sector != null) {
				sector.StopBlink ();
			}
			
			currentAngle = 0;
			wheelObj.transform.rotation = Quaternion.identity;
			currentSectorIndex = -1;
			lastAngle = currentAngle;
		}



		/// <summary>
		/// Matches each sector's data.sectorIndex and returns null when none matches; mySectors is
		/// built only by CreateSectors.
		/// </summary>
		internal RouletteSector GetSectorByIndex (int sectorId)
		{
			RouletteSector sectorResult = null;
			sectorResult = mySectors.Find (delegate(RouletteSector s) {
				return s.data.sectorIndex == sectorId;
			});	

			return sectorResult;	
		}

		public void Begin ()
		{
			RouletteSector sector = GetSectorByIndex (currentSectorIndex);
			if (sector != null) {
				sector.StopBlink ();
			}

			HasteState state = new HasteState ();
			state.SetRoulette (this);
			SetNextState (state);
			Debug.Log ("Begin angle = " + currentAngle);
		}

		
		// RouletteState
		internal abstract class RouletteState
		{
			protected Roulette myRoulette;

			internal void SetRoulette (Roulette roulette)
			{
				myRoulette = roulette;
			}
			
		
			internal abstract void Update ();
			
		}

		internal class HasteState : RouletteState
		{
			internal override void Update ()
			{
				if (myRoulette.speed < myRoulette.maxSpeed) {	
					myRoulette.speed += myRoulette.maxSpeed * Time.deltaTime;
				} else {
					myRoulette.speed = myRoulette.maxSpeed;
					RollingState nextState = new RollingState ();
					nextState.SetRoulette (myRoulette);
					myRoulette.SetNextState (nextState);
				}
			}
			
		}

		internal class RollingState : RouletteState
		{
			private float spanedTime = 0;
			
			internal override void Update ()
			{
				if (spanedTime < myRoulette.minDuaringTime) {
					// used to roll for fun
					spanedTime += Time.deltaTime;
				} else {
					// and then require the destination
					if (myRoulette.hasDestResult) {
						SlowdownState nextState = new SlowdownState ();
						nextState.SetRoulette (myRoulette);
						Vector2 destSectorAngleRange = myRoulette.GetAngleBySector (myRoulette.destinationSector);
						nextState.SetDestinationRange (destSectorAngleRange);
						myRoulette.SetNextState (nextState);
					}
				}
			}
		}

		internal class SlowdownState : RouletteState
		{
			Vector2 destinationRange = new Vector2 (0, 0);
			private float totalAngle = 0;
			private float avgSpeed = 2;

			internal SlowdownState ()
			{
				avgSpeed = UnityEngine.Random.Range (2f, 5f);
			}

			internal override void Update ()
			{
				// totalAngle is the degrees still to travel. Above slowdownNum the speed is left
				// unchanged. Between decisionNum and slowdownNum it drops 30 a frame, floored at
				// 2, so 100 goes 70, 40, 10, 2. The clamp matters only for a maxSpeed under 30.
				if (totalAngle > myRoulette.decisionNum && totalAngle < myRoulette.slowdownNum) {
					// slow down faster, because it is too easy to cost much time. 
					float acceleratedMinus = Mathf.Clamp (30, 2, myRoulette.maxSpeed);	
					myRoulette.speed = Mathf.Max (2, myRoulette.speed - acceleratedMinus);

					
				} else if (totalAngle <= myRoulette.decisionNum) {
					// At or below decisionNum the wheel creeps at 1 degree a frame and stops once
					// 1 degree or less remains, taking destinationSector as the current sector.
					myRoulette.speed = 1;
					if (totalAngle <= 1) {
						myRoulette.speed = 0;
						Debug.Log ("Final angle = " + myRoulette.currentAngle);
						myRoulette.currentSectorIndex = myRoulette.destinationSector;
						RouletteSector sector = myRoulette.GetSectorByIndex (myRoulette.currentSectorIndex);
						BlinkState nextState = new BlinkState ();
						nextState.StartBlink (sector);
						nextState.SetRoulette (myRoulette);
						
						myRoulette.SetNextState (nextState);
						
						
						
					}
				}

				if (totalAngle >= 1) {
					// Subtracts the degrees moved last frame. A drop in angle means it wrapped
					// past 360: last 350, current 10 gives 360 + 10 - 350 = 20.
					int axis = (myRoulette.lastAngle > myRoulette.currentAngle) ? 1 : -1;	
					float angle = (axis == 1 ? 360 + myRoulette.currentAngle : myRoulette.currentAngle) - myRoulette.lastAngle;
					totalAngle -= angle;
				}
			}

			/// <summary>
			/// Must run after SetRoulette, since it reads offsetDestination and currentAngle. The
			/// stop point averages a random value near the range's start and one near its end, each
			/// within offsetDestination and kept inside the range: (0, 60) with offset 10 lands
			/// between 25 and 35. One or two full turns are added: current 100, stop 30 gives 590
			/// or 950.
			/// </summary>
			internal void SetDestinationRange (Vector2 range)
			{
				destinationRange = GetAngleRange (range);
				float offsetRange = myRoulette.offsetDestination;
				float destinationAngle = 0;
				
				float addictiveInsideAngle = Mathf.Min (destinationRange.y, UnityEngine.Random.Range (destinationRange.x, destinationRange.x + offsetRange))
					+ Mathf.Max (destinationRange.x, UnityEngine.Random.Range (destinationRange.y - offsetRange, destinationRange.y));
				destinationAngle = addictiveInsideAngle / 2.0f;
				
				totalAngle = UnityEngine.Random.Range (1, 3) * 360 +
					360 - myRoulette.currentAngle - destinationAngle;
			}
			
			/// <summary>
			/// Adds 360 until x is not negative and y is not below x: both (-30, 30) and (330, 30)
			/// become (330, 390).
			/// </summary>
			private Vector2 GetAngleRange (Vector2 range)
			{	
				Vector2 result = range;			
				if (range.x < 0) {
					return GetAngleRange (new Vector2 (range.x + 360, range.y + 360));
				}
				if (range.y < range.x) {
					return  GetAngleRange (new Vector2 (range.x, range.y + 360));
				}
				return result;
			}


		}

		internal class BlinkState : RouletteState
		{
			float spanedTime = 0;
			float blinkTime = 1.5f;

			internal void StartBlink (RouletteSector sector)
			{
				sector.BeginBlink ();
			}

			internal override void Update ()
			{
				if (spanedTime < blinkTime) {
					spanedTime += Time.deltaTime;
				} else {
					// finished
					myRoulette.SetNextState (null);
					// Runs after the state was cleared, so a callback that calls Begin keeps its
					// new HasteState instead of having it overwritten by null.
					myRoulette.InvokeRouletteFinished ();
				}
			}

		}

		private RouletteState currentState;
		internal void SetNextState (RouletteState nextState)
		{
			currentState = nextState;	
		}

		/// <summary>
		/// Returns the first matching range, or (0, 0) when none matches, which aims the slowdown
		/// at angle 0.
		/// </summary>
		internal Vector2 GetAngleBySector (int sector)
		{
			foreach (RouletteData data in rouletteDatas) {
				if (data.sectorIndex == sector) {
					return data.range;
				}
			}
			return Vector2.zero;
		}

		


	}

}
