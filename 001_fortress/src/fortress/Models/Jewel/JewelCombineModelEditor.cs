/*
 * Simulates jewel combining in the editor. After a three-second coroutine delay it reports
 * success, adds count upgraded jewels, then removes count times the required number of source
 * jewels.
 */
using System.Collections;
using UnityEngine;

namespace fortress.Models.Jewel
{
	public class JewelCombineModelEditor : JewelCombineModelBase
	{
		public override void OnJewelCombine(JewelData data, int count)
		{
			CoHelper.Instance.StartCo(OnJewelCombineCo(data, count));
		}

		private IEnumerator OnJewelCombineCo(JewelData data, int count)
		{
			yield return new WaitForSeconds(3f);
			if (data != null && data.upgradeResult != null)
			{
				JewelData resultData = data.upgradeResult;
				if (containerModel != null)
				{
					NotifyCombineSucceed(data, count);
					containerModel.AddJewel(resultData.id, count);
					// For example, count 2 with upgradeReqCount 3 adds 2 upgraded jewels and
					// removes 6 source jewels.
					containerModel.DestoryJewel(data.id, count * data.upgradeReqCount);
				}
			}
		}
	}
}
