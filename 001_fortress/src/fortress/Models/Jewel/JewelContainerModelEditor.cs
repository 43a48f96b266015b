/*
 * Fills the container with editor sample data. Each reload clears the map and adds nine fixed
 * jewel ids, each with a count of eight, using definitions from the jewel data store.
 */
using fortress.Models.Jewel.GDS;

namespace fortress.Models.Jewel
{
	public class JewelContainerModelEditor : JewelContainerModel
	{
		protected override void ReloadJewelMap()
		{
			if (jewelMap == null)
			{
				jewelMap = new System.Collections.Generic.Dictionary<int, JewelUserData>();
			}
			jewelMap.Clear();
			int[] jewelIds = new int[9]
			{
				4910,
				4911,
				4912,
				4915,
				4917,
				4918,
				4930,
				4931,
				4932
			};
			for (int i = 0; i < jewelIds.Length; i++)
			{
				JewelUserData jewelUserData = new JewelUserData(JewelGDS.Instance().GetJewelData(jewelIds[i]), 8);
				jewelMap.Add(jewelIds[i], jewelUserData);
			}
		}
	}
}
