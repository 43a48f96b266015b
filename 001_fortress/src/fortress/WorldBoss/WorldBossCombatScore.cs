/*
 * Counts the score label up from 0 toward the score for about maxTime seconds, then shows the
 * exact score.
 */
using UnityEngine;
using fortress.WorldBoss.VO;
using System;
using fortress.WorldBoss.NET;

namespace fortress.WorldBoss
{
	public class WorldBossCombatScore : MonoBehaviour
	{
		public UILabel lbScore;

		public float maxTime = 2;
		private float spanedTime;
		private long score;
		private long currentScore;
		private long stepNum;

		// Use this for initialization
		void Start ()
		{
			spanedTime = 0;
		}
	
		// Update is called once per frame
		void Update ()
		{
			if (spanedTime < maxTime) {
				spanedTime += Time.deltaTime;
			
				if (currentScore < score) {
					currentScore += stepNum;
				}

				currentScore = System.Math.Min (currentScore, score);
				lbScore.text = currentScore.ToString ();
			} else {
				lbScore.text = score.ToString ();
			}
		}

		internal void SetScore (long score)
		{
			this.score = score;
			currentScore = 0;
			lbScore.text = "0";
			spanedTime = 0;
			// Per-frame step from this frame's time: score 1200, maxTime 2, deltaTime 0.02 gives
			// 100 frames and step 12. A step of 0 holds the label at 0 until maxTime passes.
			stepNum = (long) (score / (maxTime / Time.deltaTime));
			
		}
	}
}
