/*
 * Test replay source that loads a JSON text asset from Resources, chosen by attackWin, on first
 * request. It parses the text through the base InitWithJson and afterwards returns the cached
 * data.
 */
using UnityEngine;

namespace fortress.Models.AllianceWar.BattleReplay
{
	/// <summary>
	/// 联盟战斗回放数据实现，仅测试用
	/// </summary>
	public class ReplayEditorModel : ReplayBaseModel,IReplayModel {
		
		private static readonly string LOAD_PATH = "Data/TestDataJson/";
		
		public bool attackWin;
		
		public override ReplayData GetReplayData ()
		{
			if(replayData == null)
			{
				TextAsset textAsset =(TextAsset) Resources.Load(LOAD_PATH+(attackWin?"attackWin":"defendWin"), typeof(TextAsset));
				// A missing asset returns null without caching anything, so the next call tries
				// again.
				if(textAsset == null) return null;
				InitWithJson(textAsset.text);
			}
			return base.GetReplayData ();
		}
	}
}
