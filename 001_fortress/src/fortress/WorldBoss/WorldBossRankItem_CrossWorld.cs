/*
 * Fills a cross-world ranking row with rank, player name, server name and score, the score going
 * into lbScoreName. The rank is also kept for click reporting.
 */
using UnityEngine;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
	public class WorldBossRankItem_CrossWorld : WorldBossRankItem
	{
		public UILabel lbRank;
		public UILabel lbPlayerName;
		public UILabel lbWorld;
		public UILabel lbScoreName;
		public UIButton btnViewAward;

		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		internal override void SetData (RankInfoData data)
		{
			rank = data.rank;
			lbRank.text = data.rank.ToString ();
			lbPlayerName.text = data.playerName;
			lbWorld.text = data.serverName;
			lbScoreName.text = data.score.ToString ();
		}

		internal override GameObject GetButtonObject ()
		{
			return btnViewAward.gameObject;
		}
	}
}
