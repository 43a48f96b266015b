/*
 * Turns combine effects on at once and off on the next Update. Enabling activates the effects root
 * and restarts the particle system of each active slot. A hide request only sets a flag that
 * Update then acts on.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel.WidgetControllers
{
	public class JewelCombineEffectsController : MonoBehaviour {

		[SerializeField]
		JewelCombineSlotController slotController;

		[SerializeField]
		GameObject effectsRootObject;

		bool hideInUpdate;

		/***
		 * NGUIEventTrigger의 Args 로 호출
		 */
		public void OnEnableAllEffectObject(){
			NGUITools.SetActiveSelf(effectsRootObject, true);
			foreach(var slot in slotController.GetAllSlots())
			{
				if(slot.gameObject.activeSelf)
				{
					if(slot.particleSystem != null)
					{
						// Stop, Clear and resetting time to 0 make Play start from the beginning
						// with no leftover particles.
						slot.particleSystem.Stop();
						slot.particleSystem.Clear();
						slot.particleSystem.time = 0;
						slot.particleSystem.Play();
					}
				}
			}
		}

		public void OnHideAllEffectObjects(){
			hideInUpdate = true;
		}

		void Update(){
			if(hideInUpdate && slotController != null)
			{
				NGUITools.SetActive(effectsRootObject, false);
				hideInUpdate = false;
			}
		}
	}
}
