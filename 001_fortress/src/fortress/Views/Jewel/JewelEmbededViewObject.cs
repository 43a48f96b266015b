/*
 * Holds a jewel's data, its count, an embedded flag, and the gear type and equipment id it applies
 * to.
 */
using UnityEngine;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{
	public class JewelEmbededViewObject
	{
		public JewelData jewelData{set;get;}
		public int count{set;get;}
		public bool embeded{set;get;}
		public Constant.GearType currentTargetType{set;get;}
		public int currentEquipmentId{set;get;}
	}
}
