using System;
using UnityEngine;

namespace fortress.ShootGame
{
    /// <summary>
    /// The arrow the bow fires: waits on the bow until Shoot, then flies to targetTrans in
    /// flightTime seconds and reports the hit through onHit, once.
    /// </summary>
    public class ShootGameArrow : MonoBehaviour
    {
        /// <summary>
        /// Seconds from the bow to the target.
        /// </summary>
        public float flightTime = 0.3f;

        internal Transform targetTrans;
        internal Action onHit;

        private ArrowState state = ArrowState.WaitForShoot;
        private Vector3 startPos;
        private float flownTime;

        /// <summary>
        /// Starts the flight from where the arrow is now; without a target the arrow stays.
        /// </summary>
        internal void Shoot()
        {
            if (targetTrans == null || state != ArrowState.WaitForShoot)
            {
                return;
            }
            startPos = transform.position;
            flownTime = 0f;
            state = ArrowState.Flying;
        }

        void Update()
        {
            if (state != ArrowState.Flying)
            {
                return;
            }
            flownTime += Time.deltaTime;
            // The target may move while the arrow flies, so its position is read every frame.
            float t = flightTime > 0f ? flownTime / flightTime : 1f;
            transform.position = Vector3.Lerp(startPos, targetTrans.position, t);
            if (t >= 1f)
            {
                state = ArrowState.Hit;
                if (onHit != null)
                {
                    onHit();
                }
            }
        }
    }
}
