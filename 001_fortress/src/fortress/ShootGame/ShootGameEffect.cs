/*
 * Spawns effect prefabs as children of given transforms. Hit and light effects are recorded per
 * parent transform in two dictionaries, so ResetToDefault can destroy them at the start of each
 * round. The themed scene effect is spawned without being recorded. The menu replaces the light
 * and scene prefabs when a theme is applied.
 */
using UnityEngine;
using System.Collections.Generic;


namespace fortress.ShootGame
{
    public class ShootGameEffect : MonoBehaviour
    {
        public GameObject oriEffect_hit;
        public GameObject oriEffect_light;

        public GameObject oriEffect_sceneMain;

        private Dictionary<Transform, GameObject> managedHitEffects = new Dictionary<Transform, GameObject>();
        private Dictionary<Transform, GameObject> managedLightEffects = new Dictionary<Transform, GameObject>();

        void Start()
        {
           
        }

        /// <summary>
        /// Spawns the hit effect and schedules the recorded clone for destruction after the given
        /// seconds. The menu passes 3 s.
        /// </summary>
        internal void PlayHitEffect(Transform trans, float seconds)
        {
            PlayEffect(ref managedHitEffects, trans, oriEffect_hit);

            GameObject obj = GetManagedEffectByTrans(managedHitEffects, trans);
            Destroy(obj, seconds);
        }

        internal void StopHitEffect(Transform trans)
        {
        }

        internal void PlayLightEffect(Transform trans)
        {
            PlayEffect(ref managedLightEffects, trans, oriEffect_light);
        }

        internal void PlayMainSceneEffect(Transform trans)
        {
            if (oriEffect_sceneMain != null)
            {
                CreateEffectToScene(oriEffect_sceneMain, trans);
            }
        }

        /// <summary>
        /// Returns null for a null dictionary, a null transform or an unknown key.
        /// </summary>
        private GameObject GetManagedEffectByTrans(Dictionary<Transform, GameObject> managedEffects, Transform trans)
        {
            if (managedEffects != null && trans != null && managedEffects.ContainsKey(trans))
            {
                return managedEffects[trans];
            }
            return null;
        }

        /// <summary>
        /// Does nothing when any argument is null. An entry counts as live only if its object is
        /// not null, and a destroyed Unity object compares equal to null. So a clone already
        /// destroyed by StopAllEffects or by a timed Destroy is treated like a missing one.
        /// </summary>
        private void PlayEffect(ref Dictionary<Transform, GameObject> managedEffects, Transform parentTrans, GameObject oriEffect)
        {
            if (parentTrans == null || oriEffect == null || managedEffects == null) return;
            if (managedEffects.ContainsKey(parentTrans) && managedEffects[parentTrans] != null)
            {
                GameObject obj = managedEffects[parentTrans];
                if (obj != null)
                {
                    Destroy(obj);
                }

                GameObject clonedEffect = CreateEffectToScene(oriEffect, parentTrans);
                managedEffects.Remove(parentTrans);
            }
            else
            {
                GameObject clonedEffect = CreateEffectToScene(oriEffect, parentTrans);

                if (managedEffects.ContainsKey(parentTrans))
                {
                    managedEffects[parentTrans] = clonedEffect;
                }
                else
                {
                    managedEffects.Add(parentTrans, clonedEffect);
                }
            }
        }

        private GameObject CreateEffectToScene(GameObject oriEffect, Transform parentTrans)
        {
            GameObject clonedEffect = Instantiate(oriEffect) as GameObject;
            // Assigning the parent keeps the world position, so the local values are reset
            // afterwards. This puts the effect at the parent's origin with identity rotation and
            // unit scale.
            clonedEffect.transform.parent = parentTrans;
            clonedEffect.transform.localPosition = Vector3.zero;
            clonedEffect.transform.localRotation = Quaternion.identity;
            clonedEffect.transform.localScale = Vector3.one;
            return clonedEffect;
        }

        /// <summary>
        /// Destroys every recorded clone but keeps the keys. PlayEffect then treats those entries
        /// as empty once the objects are gone.
        /// </summary>
        private void StopAllEffects(ref Dictionary<Transform, GameObject> managedEffects)
        {
            if (managedEffects != null)
            {
                foreach (Transform trans in managedEffects.Keys)
                {
                    if (managedEffects[trans] != null)
                    {
                        Destroy(managedEffects[trans]);
                    }
                }
            }
        }

        internal void StopLightEffect(Transform trans)
        {
            
        }

        internal void ResetToDefault()
        {
            StopAllEffects(ref managedHitEffects);
            StopAllEffects(ref managedLightEffects);
        }

    }
}
