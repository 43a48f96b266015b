/*
 * Drives one combine slot. SetSlotState records the state, raises an event named after it on child
 * objects, and plays the matching Animator state using hashes from a JewelSlotHashId on the same
 * object. SetJewelIcon shows a jewel and tints the slot's particles with the icon's middle color;
 * HideJewelIcon clears it. IsPlayingCombine reports whether layer 0 is in the combine or
 * combine-succeed state.
 */
using UnityEngine;
using fortress.Views.Jewel.Widgets.AnimatorHash;
using fortress.Models.Jewel;
using fortress.Views.Common;

namespace fortress.Views.Jewel.Widgets
{
	public class JewelCombineSlot : MonoBehaviour {

		public enum SlotState{
			Invalid,
			OnSetJewel,
			OnEmpty,
			OnCombine,
			OnCombineSucceed
		}

		public SlotState slotState{
			get; private set;
		}

		Animator anim;

		JewelSlotHashId hash;

		[SerializeField]
		JewelIconWidget jewelSprite;

		JewelData jewelData;

		[SerializeField]
		ParticleSystem[] colorableParticles;

		public virtual void SetSlotState(SlotState state){
			slotState = state;

			NGUIEventDelegate.TriggerEventInChildren(gameObject, state.ToString());

			if(anim!=null && hash!=null){
				// Invalid has no case here, so it only raises the event without animating.
				switch(state){
				case SlotState.OnSetJewel:
					// Layer 0 and time 0 make the start animation begin from its first frame each
					// time a jewel is set.
					anim.Play(hash.jewelStartState, 0, 0f);
					break;
				case SlotState.OnEmpty:
					anim.Play(hash.jewelEmptyState);
					break;
				case SlotState.OnCombine:
					anim.Play(hash.jewelCombineState);
					break;
				case SlotState.OnCombineSucceed:
					anim.Play(hash.jewelCombineSucceedState);
					break;
				}
			}
		}
		
		public void SetJewelIcon(JewelData data){
			if(jewelSprite!=null){
				// The icon is re-initialised only for a different JewelData, but the start state
				// and particle tint run on every call.
				if(jewelData!=data){
					jewelData = data;
					jewelSprite.InitWithJewelData(data);
				}
				SetSlotState(SlotState.OnSetJewel);

				foreach(var p in this.colorableParticles)
				{
					// Reading renderer.material gives each particle renderer its own material
					// instance, so the tint does not change shared materials.
					p.renderer.material.SetColor("_TintColor", this.jewelSprite.iconScheme.middleColor);
				}
			}
		}

		public void HideJewelIcon(){
			jewelData = null;
			SetSlotState(SlotState.OnEmpty);
		}

		public void OnClearAllParticles(){
			var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
			
			foreach(var p in particles)
			{
				p.Stop();
				p.Clear();
				p.time = 0;
			}
		}

		// Use this for initialization
		void Awake () {
			anim = GetComponent<Animator>();
			hash = GetComponent<JewelSlotHashId>();
		}

		public virtual bool IsPlayingCombine(){
			if(anim!=null){
				var state = anim.GetCurrentAnimatorStateInfo(0);
				if(state.nameHash == hash.jewelCombineState || state.nameHash == hash.jewelCombineSucceedState){
					return true;
				}
			}
			return false;
		}
	}
}
