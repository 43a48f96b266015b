/*
 * Drives the bow in each round. Reset destroys any earlier arrow clone, spawns a new one from
 * originArrow under transForArrow, clears the target and rotation, and triggers the holding
 * animation. Aim turns the bow toward targetForShooting. Shoot then passes that target to the
 * clone and triggers the shoot animation, so Reset must run before Shoot for an arrow to fly. Each
 * frame, Update turns indexOfBowString into a string sprite.
 */
using UnityEngine;


namespace fortress.ShootGame
{
    public class ShootGameBow : MonoBehaviour
    {
        public ShootGameArrow originArrow;
        public Transform transForArrow;
        public Transform targetForShooting;
        public UISprite sptBowString;
        private ShootGameArrow clonedArrow;

        // animation
        Animator anim_bow;
        /// <summary>
        /// Read every frame by UpdateBowString and rounded up to pick the sprite, so 2.3 becomes
        /// frame 3.
        /// </summary>
        public float indexOfBowString = 1f;


        private Transform myRoot;

        /// <summary>
        /// Gives the caller the current clone so it can hook the hit callback after Shoot. It is
        /// null before Reset, or when originArrow is unset.
        /// </summary>
        internal ShootGameArrow Arrow
        {
            get { return clonedArrow; }
        }

        void Start()
        {
            myRoot = NGUITools.GetRoot(this.gameObject).transform;
            anim_bow = GetComponent<Animator>();
        }

        void Update()
        {
            UpdateBowString();
        }

        /// <summary>
        /// Returns the signed angle between two directions after both are flattened onto the plane
        /// at right angles to onNormal, taking the sign from the cross product. With dir1 (1,0,0),
        /// dir2 (0,1,0) and normal (0,0,1) it gives +90, and swapping the two gives -90.
        /// </summary>
        private float GetAngle(Vector3 dir1, Vector3 dir2, Vector3 onNormal)
        {
            float angle = 0f;

            // project vector onto normal
            dir1 -= Vector3.Project(dir1, onNormal);
            dir2 -= Vector3.Project(dir2, onNormal);
            float angle2 = Vector3.Angle(dir1, dir2);

            // check the sign.
            float sign = (Vector3.Dot(onNormal, Vector3.Cross(dir1, dir2)) < 0f) ? -1 : 1;
            angle = angle2 * sign;
            return angle;
        }

        internal void Shoot()
        {
            if (clonedArrow != null)
            {
                clonedArrow.targetTrans = targetForShooting;
                clonedArrow.Shoot();
            }
            PlayAnimation_Shoot();

        }

        internal void Aim()
        {
            if (targetForShooting != null)
            {
                Vector3 targetPos = myRoot.InverseTransformPoint(transform.position);
                Vector3 armPos = myRoot.InverseTransformPoint(targetForShooting.position);
                Vector3 dirAmr2Target = armPos - targetPos;
                Vector3 normalVector = myRoot.localPosition - targetPos;
                float angle = GetAngle(dirAmr2Target, normalVector, Vector3.forward);
                // Sets the world rotation outright, so repeated Aim calls do not add up. The
                // rotation maps normalVector onto the direction toward the target.
                this.transform.rotation = Quaternion.FromToRotation(normalVector, dirAmr2Target);
            }



        }

        internal void Reset()
        {
            if (clonedArrow != null)
            {
                GameObject.Destroy(clonedArrow.gameObject);
                clonedArrow = null;
            }
            targetForShooting = null;
            this.transform.rotation = Quaternion.identity;

            if (originArrow != null)
            {
                clonedArrow = Instantiate(originArrow) as ShootGameArrow;
                clonedArrow.transform.parent = transForArrow;
                clonedArrow.transform.localScale = Vector3.one;
                clonedArrow.transform.localRotation = Quaternion.identity;
                clonedArrow.transform.localPosition = Vector3.zero;
            }

            PlayAnimation_Holding();
        }

        private void UpdateBowString()
        {
            if (sptBowString != null)
            {
                int index = Mathf.CeilToInt(indexOfBowString);
                sptBowString.spriteName = string.Format("String000{0}", index.ToString());
            }
        }

        #region animation
        private void PlayAnimation_Shoot()
        {
            if (anim_bow != null)
            {
                anim_bow.SetTrigger("Play_Bow_Shoot");
            }
        }

        private void PlayAnimation_Holding()
        {
            if (anim_bow != null)
            {
                anim_bow.SetTrigger("Play_Bow_Holding");
            }
        }
        #endregion

    }
}
