/*
 * Shows one jewel slot of the combine screen. SetSlotState records the state, broadcasts its name
 * as an event to child objects and plays the matching state on the sibling Animator, using hashes
 * from the sibling JewelSlotHashId. SetJewelIcon and HideJewelIcon switch the shown jewel, and
 * IsPlayingCombine reports whether layer 0 is in either combine animation.
 */
using UnityEngine;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{
	public class JewelCombineSlot : MonoBehaviour 
	{
		#region Slot Data
		public enum SlotState
		{
			Invalid,
			OnSetJewel,
			OnEmpty,
			OnCombine,
			OnCombineSucceed,
		}
		
		public SlotState slotState 
		{
			get;
			private set;
		}
		
		public void SetSlotState(SlotState state)
		{
			slotState = state;
			NGUIEventDelegate.TriggerEventInChildren(this.gameObject, state.ToString());
			// Without both components the state and event still change but no animation plays;
			// Invalid never plays an animation.
			if(anim != null && hash != null)
			{
                switch(state)
                {
                    case SlotState.OnSetJewel:
                        // Layer 0 and normalized time 0 restart the start animation, so it replays
                        // even if it is already in that state.
                        anim.Play(hash.jewelStartState, 0, 0);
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
		#endregion
		
		private Animator anim;
		private JewelSlotHashId hash;
		[SerializeField]
		private JewelIconWidget jewelSprite;
		
		private JewelData jewelData;
		
		public void SetJewelIcon(JewelData data)
		{
			if(jewelSprite != null)
			{
				
				// The icon is rebuilt only for a different data reference, but the OnSetJewel
				// animation replays on every call.
				if(jewelData != data)
				{
					jewelData = data;
					jewelSprite.InitWithJewelData(data);
				}
				SetSlotState(SlotState.OnSetJewel);
			}
		}
		
		public void HideJewelIcon()
		{
			// Plays the empty animation directly, without changing slotState or firing an event.
			jewelData = null;
			if(anim != null && hash != null)
			{
				anim.Play(hash.jewelEmptyState);
			}
		}
		
		public void OnClearAllParticles()
		{
			ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem particleSystem in particles)
			{
				particleSystem.Stop();
				particleSystem.Clear();
				particleSystem.time = 0;
			}
		}
		
		void Awake () 
		{
			anim = GetComponent<Animator>();
			hash = GetComponent<JewelSlotHashId>();
		}
		
		void Update () 
		{
		}
		
		public bool IsPlayingCombine()
		{
			if(anim != null)
			{
				AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
				// Returns true during both the combine and the combine-succeed states, so callers
				// can wait for the whole combine sequence.
				if(info.nameHash == hash.jewelCombineState || info.nameHash == hash.jewelCombineSucceedState)
					return true;
				else
					return false;
			}
			return false;
		}
	}
}
