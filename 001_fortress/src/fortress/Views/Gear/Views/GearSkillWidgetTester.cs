/*
 * Test hooks that drive a GearSkillWidget on the same object with fixed attribute types and
 * values. They can add a row, update the first or last row, and delete the first or last row. The
 * widget is looked up in Start, so these methods work only after Start has run.
 */
using fortress.Models.Gear;
using UnityEngine;

namespace fortress.Views.Gear.Views
{
    public class GearSkillWidgetTester : MonoBehaviour
    {
        private GearSkillWidget gsv;

        public void AddItemAttack()
        {
            gsv.AddGridItem(GearViewObject.GearAttributeType.Attack, "1.11%", true);
        }

        public void AddItemSpeed()
        {
            gsv.AddGridItem(GearViewObject.GearAttributeType.Speed, "2.22%", false);
        }

        public void RefreshFirstOne()
        {
            gsv.RefreshGridItem(0, GearViewObject.GearAttributeType.Life, "3.33%", true);
        }

        public void RefreshLastOne()
        {
            // Count - 1 is the last row's index; on an empty grid this passes -1.
            gsv.RefreshGridItem(gsv.Count - 1, GearViewObject.GearAttributeType.Load, "4.44%", false);
        }

        public void DeleteFirstOne()
        {
            gsv.RemoveGridItem(0);
        }

        public void DeleteLastOne()
        {
            // On an empty grid this passes -1, which RemoveGridItem ignores.
            gsv.RemoveGridItem(gsv.Count - 1);
        }

        private void Start()
        {
            gsv = GetComponent<GearSkillWidget>();
        }

        private void Update()
        {

        }
    }
}
