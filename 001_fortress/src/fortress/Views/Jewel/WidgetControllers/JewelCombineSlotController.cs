using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fortress.Views.Jewel.Widgets;

namespace fortress.Views.Jewel.WidgetControllers
{
    /// <summary>
    /// 보석조합 화면의 Slot 컨트롤러
    /// Inspector에서 각각의 Slot을 지정해줘야 함
    /// </summary>
    public class JewelCombineSlotController : MonoBehaviour
    {
        /// <summary>
        /// 조합에 소비되는 보석의 종류
        /// </summary>
        [System.Serializable]
        protected class SlotArray
        {
            [SerializeField]
            public UIWidget[] slots;
        }

        // 결과 슬롯은 공통이르모 이것만 Inspector에서 넣어주면 슬롯을 컨트롤 할 수 있음
        [SerializeField]
        protected JewelCombineSlot resultSlot;

        [SerializeField]
        protected SlotArray[] slotsByRequriedNumber;

        // 조합에 소비되는 보석의 총 개수
        HashSet<UIWidget> allSlotsSet = null;

        // Use this for initialization
        void Start()
        {
            // The set is built in Start, so GetAllSlots and GetInvisibleSlotsByCount give null
            // before then. A slot listed under several counts is stored once.
            allSlotsSet = new HashSet<UIWidget>();

            foreach (var slotGroup in slotsByRequriedNumber)
            {
                if(slotGroup!=null){
	                foreach (var slot in slotGroup.slots)
	                {
	                    allSlotsSet.Add(slot);
	                    slot.gameObject.SetActive(false);
	                }
				}
            }

            if (resultSlot != null)
            {
                resultSlot.HideJewelIcon();
            }
        }

        /// <summary>
        /// 보석조합을 한개, 두개, 세개 할 경우에 각각의 슬롯들을 반환하는 함수
        /// </summary>
        /// <param name="count">조합에 필요한 보석의 개수 (count==1, 2, 3) </param>
        /// <returns></returns>
        public UIWidget[] GetSlotsByCount(int count)
        {
            // Returns the first group whose size matches, or null when there is none; groups are
            // expected to differ in size.
            foreach (var slotGroup in slotsByRequriedNumber)
            {
                if (slotGroup.slots.Length == count)
                {
                    return slotGroup.slots;
                }
            }

            return null;
        }

        /// <summary>
        /// 현재 예비 rune slot을 만드는데 사용하는 함수
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public UIWidget[] GetInvisibleSlotsByCount(int count)
        {
            foreach (var slotGroup in slotsByRequriedNumber)
            {
                if (slotGroup.slots.Length == count)
                {
                    var tempSet = new HashSet<UIWidget>(allSlotsSet);
                    foreach (var slot in slotGroup.slots)
                    {
                        tempSet.Remove(slot);
                    }
                    return new List<UIWidget>(tempSet).ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// 모든 슬롯을 Hide한다
        /// </summary>
        public void HideAllSlots()
        {
            if (allSlotsSet != null)
            {
                foreach (var slot in allSlotsSet)
                {
                    slot.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 결과 슬롯을 반환하는 함수
        /// </summary>
        /// <returns></returns>
        public JewelCombineSlot GetResultSlot()
        {
            return resultSlot;
        }

        /// <summary>
        /// 모든 슬롯들을 object로 반환하는 함수
        /// </summary>
        /// <returns></returns>
        public UIWidget[] GetAllSlots()
        {
            return allSlotsSet == null ? null : new List<UIWidget>(allSlotsSet).ToArray();
        }
    }
}
