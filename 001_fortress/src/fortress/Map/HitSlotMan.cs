/*
 * Plays a fade-in and fade-out highlight on a tapped building slot and reports the slot ID once
 * the fade ends. A tap arrives either as a raycast hit, which is resolved through its SlotBuilding
 * parent, or as a slot ID, which is resolved by a scene path lookup. One FadeInAndOut instance is
 * created lazily and reused for every tap. It is added to effectList when started, and
 * OnFadeOutFinish removes it and invokes OnHitSlot. The owner must call Update each frame to
 * advance the effect.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace fortress.Map{
    public class HitSlotMan : FadeInAndOutDelegate
    {
        IList<FadeInAndOut> effectList = new List<FadeInAndOut>();
        
        private FadeInAndOut hitEffect;
        
        private string rootName;
        
        public Action<int> OnHitSlot;
        
        private static string PRESTIGE_EFFECT_TAG = "prestige";
        
        public void Update(){
            if (hitEffect != null && !hitEffect.finished() ) {
                hitEffect.Update();
            }
        }

        public HitSlotMan(string rootName){
            this.rootName = rootName;
        }
        
        public void HitSlot(RaycastHit raycastHit){
            int hitSlotId = -1;
            GameObject obj = raycastHit.transform.gameObject;
            // GetComponentInParent also checks the hit object itself; a hit outside any slot
            // returns with no effect or sound.
            SlotBuilding slot = obj.GetComponentInParent<SlotBuilding>();
            if (slot != null) {
                hitSlotId = slot.slotId;
            }else{
                return;
            }
            // A tap is dropped when a listed effect carries the prestige tag and the same slotId
            // in its user data.
            foreach (FadeInAndOut effect in effectList){
                if (effect.tag == PRESTIGE_EFFECT_TAG && Global.INT32(effect.userData["slotId"]) == hitSlotId) {
                    return;
                }
            }
            AddHitEffect(slot.building, hitSlotId);
            SoundMgr.instance ().PlayEffect("on_tap", false);
        }
        
        public void HitSlot(int hitSlotId){
            foreach (FadeInAndOut effect in effectList){
                if (effect.tag == PRESTIGE_EFFECT_TAG && Global.INT32(effect.userData["slotId"]) == hitSlotId) {
                    return;
                }
            }
            GameObject slotObject = GetBuildingObject (hitSlotId);
            AddHitEffect (slotObject, hitSlotId);
            SoundMgr.instance ().PlayEffect("on_tap", false);
        }

        private void AddHitEffect(GameObject obj, int slotId){
            if (hitEffect == null) {
                hitEffect = new FadeInAndOut ();
                hitEffect.myDelegate = this;
                hitEffect.userData = new Hashtable ();
            }
            effectList.Add(hitEffect);
            // The shared user data is cleared and refilled, so the finish callback reports the
            // most recent slot.
            hitEffect.userData.Clear ();
            hitEffect.userData.Add ("hitSlotId", slotId);
            // When the object has an LTMap, the effect runs on its renderData model instead of on
            // the object itself.
            LTMap ltMap = obj.GetComponent<LTMap> ();
            if(ltMap != null){
                GameObject model = ltMap.renderData;
                hitEffect.StartEffect (model);
            }else{
                hitEffect.StartEffect (obj);
            }
        }
        
        private GameObject GetBuildingObject(int slotId){
            // For example, rootName "City" and slotId 5 give "/City/bpos5/5"; the leading slash
            // makes Find start from root objects of the scene.
            return GameObject.Find (string.Format ("/{0}/bpos{1}/{2}", rootName, slotId, slotId));
        }

        public void OnFadeOutFinish(FadeInAndOut fadeInAndOut, Hashtable userData){
            // Only the shared effect is handled here, and its slot ID comes from the "hitSlotId"
            // entry written in AddHitEffect.
            if (fadeInAndOut == hitEffect) {
                effectList.Remove(hitEffect);
                int hitSlotId = Global.INT32(userData["hitSlotId"]);
                if (OnHitSlot != null) {
                    OnHitSlot(hitSlotId);
                }
            }
        }
   }
}
