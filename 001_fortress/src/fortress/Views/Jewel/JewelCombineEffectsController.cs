/*
 * Starts and hides the effects of the jewel-combine slots. Showing restarts the particles on every
 * active slot at once; hiding only sets a flag, so the root object is switched off in the next
 * Update.
 */
using UnityEngine;
using fortress.Views.Jewel;

namespace fortress.Views.Jewel
{
	public class JewelCombineEffectsController : MonoBehaviour
	{
		[SerializeField]
		private JewelCombineSlotController slotController;
		
		[SerializeField]
		private GameObject effectsRootObject;
		
		private bool hideInUpdate;
		
		public void OnEnableAllEffectObject()
		{
			NGUITools.SetActiveSelf(effectsRootObject, true);
			foreach(UIWidget widget in slotController.GetAllSlots())
			{
				// Stop, Clear and resetting time before Play make each particle system start over
				// from nothing, even if it was still running.
				if(widget.gameObject.activeSelf && widget.particleSystem != null)
				{
					widget.particleSystem.Stop();
					widget.particleSystem.Clear();
					widget.particleSystem.time = 0f;
					widget.particleSystem.Play();
				}
			}
		}
		
		public void OnHideAllEffectObjects()
		{
			hideInUpdate = true;
		}
		
		void Update()
		{
			// The hide waits for slotController to be assigned; without it the flag stays set.
			if(hideInUpdate && slotController != null)
			{
				NGUITools.SetActive(effectsRootObject, false);
				hideInUpdate = false;
			}
		}
		
	}
}
