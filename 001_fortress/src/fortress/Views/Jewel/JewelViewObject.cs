/*
 * Pairs a jewel's data with an owned count, which the combine board prints.
 */
using UnityEngine;
using fortress.Models.Jewel;

namespace fortress.Views.Jewel
{
	public class JewelViewObject
	{
		public JewelData jewelData{set;get;}
		public int count{set;get;}
	}
}
