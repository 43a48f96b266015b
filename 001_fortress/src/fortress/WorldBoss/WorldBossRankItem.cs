using UnityEngine;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
	/// <summary>
	/// Base for leaderboard rows. SetData must set rank, because the click handler reads it.
	/// </summary>
	public abstract class WorldBossRankItem : MonoBehaviour
	{
		internal int rank;
		protected RankInfoData myData;
	
		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		internal abstract void SetData (RankInfoData data);

		/// <summary>
		/// The returned object receives the click listener and must be a direct child of the row.
		/// </summary>
		internal abstract GameObject GetButtonObject ();

	}
}
