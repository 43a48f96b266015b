/*
 * Parses a JSON response envelope into ReplayData and caches it for GetReplayData. Subclasses
 * override either method to change the data source.
 */
using UnityEngine;
using JsonFx.Json;

namespace fortress.Models.AllianceWar.BattleReplay
{
    public class ReplayBaseModel : MonoBehaviour,IReplayModel
	{
		protected ReplayData replayData;
		
		public virtual bool InitWithJson(string data)
		{
			try
			{
				JsonFxResponse<ReplayData> jsonRst = JsonReader.Deserialize<JsonFxResponse<ReplayData>>(data);
				if(jsonRst!=null && jsonRst.ok)
				{
					replayData = jsonRst.data;
				}
			}
			catch(System.Exception e)
			{
				Debug.LogWarning(e.ToString());
			}
			// Success depends only on replayData, so a later failed or not-ok parse still returns
			// true with the earlier data.
			return replayData!=null;
		}
		
		public virtual ReplayData GetReplayData ()
		{
			return replayData;
		}
	}
}
