/*
 * Fills a normal ranking row with rank, player name and score, keeping the record and its rank.
 * The view-award button is the one the leaderboard hooks for clicks.
 */
using UnityEngine;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
	public class WorldBossRankItem_Normal : WorldBossRankItem
	{
		public UILabel lbRank;
		public UILabel lbPlayerName;
		public UILabel lbScore;
		public UIButton btnViewAward;

		internal override void SetData (RankInfoData data)
		{
			myData = data;
			rank = data.rank;
			lbRank.text = data.rank.ToString ();
			lbPlayerName.text = data.playerName.ToString ();
			lbScore.text = data.score.ToString ();
		}

		internal override GameObject GetButtonObject ()
		{
			return btnViewAward.gameObject;
		}
	}
}
