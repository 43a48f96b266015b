/*
 * Simulates jewel socket actions in the editor. Embedding, removing and unlocking each run as a
 * coroutine that waits three seconds, updates the socket value, adjusts the jewel container where
 * needed and notifies gear socket listeners. The constructor installs this object as the shared
 * socket manager instance.
 */
using System.Collections;
using UnityEngine;

namespace fortress.Models.Jewel
{
	public class JewelSocketModelEditor : JewelSocketsManager
	{
		public JewelSocketModelEditor()
		{
			JewelSocketsManager.s_instance = this;
		}

		public override void EmbedJewelInSocket(int gearId, int socketIndex, int jewelId)
		{
			CoHelper.Instance.StartCo(EmbedJewelCo(gearId, socketIndex, jewelId));
		}

		private IEnumerator EmbedJewelCo(int gearId, int socketIndex, int jewelId)
		{
			yield return new WaitForSeconds(3f);
			SetSocketValue(gearId, socketIndex, jewelId);
			if (containerModel != null)
			{
				// Embedding consumes one jewel from the container.
				containerModel.DestoryJewel(jewelId, 1);
			}
			NotifyGearSocketInfoChanged(gearId);
		}

		public override void RemoveJewelFromSocket(int gearId, int socketIndex, bool useMithril)
		{
			CoHelper.Instance.StartCo(RemoveJewelCo(gearId, socketIndex));
		}

		private IEnumerator RemoveJewelCo(int gearId, int socketIndex)
		{
			yield return new WaitForSeconds(3f);
			if (containerModel != null)
			{
				// Reads the jewel id before the socket is cleared below; reversing the order would
				// pass the empty-state value to AddJewel.
				containerModel.AddJewel(GetJewelSockets(gearId)[socketIndex], 1);
			}
			// For an enum value, GetHashCode yields its underlying integer, which is stored as the
			// socket state.
			SetSocketValue(gearId, socketIndex, Constant.JewelSocketState.Empty.GetHashCode());
			NotifyGearSocketInfoChanged(gearId);
		}

		public override void UnlockJewelSocket(int gearId, int socketIndex, bool useMithril)
		{
			CoHelper.Instance.StartCo(UnlockJewelCo(gearId, socketIndex));
		}

		private IEnumerator UnlockJewelCo(int gearId, int socketIndex)
		{
			yield return new WaitForSeconds(3f);
			SetSocketValue(gearId, socketIndex, Constant.JewelSocketState.Empty.GetHashCode());
			NotifyGearSocketInfoChanged(gearId);
		}

		public override int GetRemoveConsumerExpense(int gearId, int socketIndex)
		{
			// The editor always reports a removal cost of one.
			return 1;
		}
	}
}
