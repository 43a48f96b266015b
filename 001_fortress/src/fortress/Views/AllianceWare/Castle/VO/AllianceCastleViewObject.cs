using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fortress.Views.CommonVO;

namespace fortress.Views.AllianceWare.Castle.VO
{
	public class AllianceCastleLevelInfo
	{
		public int level;
		public int wallHp;
		public int attack;
	}

	public class AllianceCastleViewObject
	{
		public string cityName;
		public int coordX;
		public int coordY;
		public int currentExp;
		public int levelupExp;
		public bool qualified;
		public bool allowToBuild;
		public AllianceCastleLevelInfo currentCastleInfo;
		public AllianceCastleLevelInfo nextCastleInfo;
		public UpgradeRequireViewObject upgradeRequire;
		public IList<MapTileViewObject> mapTiles;

		//Donation related
		public int donateItemId;
		/// <summary>
		/// Items currently owned; compared against donateBundleCount to enable donating.
		/// </summary>
		public int donateItemCount;//the donate item count user has now
		/// <summary>
		/// Items consumed by one donation step.
		/// </summary>
		public int donateBundleCount;//the donate item count user need to make one step donation
		public int donateGainHp;//the wall hp user will gain when make one step donation
	}
}
