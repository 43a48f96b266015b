using System;
using fortress.Models.CommonData;
using System.Collections.Generic;
using UnityEngine;
namespace fortress.Models.AllianceWar.Castle
{
	public class CastleBriefModelEditor : CastleBriefModel
	{
		public bool isQualified;
		public bool isAllowed;
		public bool hasCastleInfo;

        public int currentExp;
        public int[] levelExp;
        public int level;

        public int mapTileCount = 3;
        public int marbleCount = 100;
		
		[ContextMenu("Refresh")]
		public override void Initialize()
		{
			OnInitOK();
		}
		
		public override bool IsPlayerQualified()
		{
			return isQualified;
		}
		
		public override bool IsBuildAllowed()
		{
			return isAllowed;
		}

		public override CastleInfoData GetCastleInfoData()
		{
			if(!hasCastleInfo)
			{
				return null;
			}
			// levelupExp is the experience needed to reach the next level.
			return new CastleInfoData(){cityName = "AAA",coordX = 213,coordY = 123,currentExp = currentExp,levelupExp = GetRequiredExp(level+1)};
		}

        /// <summary>
        /// levelExp is indexed from level 1 at index 0. A null or too-short array is caught and
        /// falls back to level*10. For example, with levelExp {20,40}, level 2 gives 40 and level 3
        /// gives 30.
        /// </summary>
        public int GetRequiredExp(int level)
        {
            int requiredExp = 0;
            try{
            requiredExp = levelExp[level-1];
            }catch(System.Exception)
            {
                requiredExp = level*10;
            }
            return requiredExp;
        }

		
		public override CastleLevelInfo GetCurrentLevelInfo()
		{

			if(!hasCastleInfo)
			{
				return null;
			}
			// Wall hp and attack are both level*1000, so level 3 gives 3000 each.
			return new CastleLevelInfo(){level = level,wallHp = level*1000,attack = level*1000};
		}
		
		public override CastleLevelInfo GetNextLevelInfo()
		{
			// Returns null at level 5 or above. Unlike the other getters, it ignores
			// hasCastleInfo.
			if(level >= GetCastleMaxLevel())
			{
				return null;
			}

			CastleLevelInfo nextInfo = new CastleLevelInfo();
			nextInfo.level =  level+1;
			nextInfo.wallHp = nextInfo.level*1000;
			nextInfo.attack = nextInfo.level*1000;
			return nextInfo;
		}
		
		public override IList<RequirementData> GetUpgradeRequire()
		{
			IList<RequirementData> requirements = new List<RequirementData>();
			RequirementData levelRequirement = new RequirementData(Constant.RequireCategory.AllianceLevel,10,2);
			RequirementData buffRequirement = new RequirementData(Constant.RequireCategory.AllianceBuff,1,12,3);
			RequirementData pointRequirement = new RequirementData(Constant.RequireCategory.AlliancePoint,9999999,100000);
			requirements.Add(levelRequirement);
			requirements.Add(buffRequirement);
			requirements.Add(pointRequirement);
			return requirements;
		}
		
		public override IList<MapTileData> GetMapTiles()
		{
			IList<MapTileData> tiles = new List<MapTileData>();
			for(int i=0;i<mapTileCount;i++)
			{
				MapTileData data = new MapTileData();
				// The tile types come out as 10, 20 and 30 with the default count of 3.
				data.tileType = (i+1)*10;
				data.coordX   = 300+i;
				data.coordX   = 400+i;
				data.level = i+1;
				tiles.Add(data);
			}
			return tiles;
		}
		
		public override void RequestCastleInfo()
		{
		}
		
		public override void RequestBuildCastle(int tileId, string name)
		{
			OnBuildFailed();
		}
		
		public override void RequestDonateMarble()
		{
            // Fails immediately when fewer than 10 marbles remain or the castle is already at
            // level 5.
            if(marbleCount < GetDonateBundleCount() || level >= GetCastleMaxLevel())
			{
                OnDonateFailed();
				return;
			}
            marbleCount -= GetDonateBundleCount();
            if(marbleCount <0) marbleCount = 0;
            currentExp += GetDonateBundleCount();
            // At most one level is gained per donation. For example, with 100 marbles, 15 exp,
            // level 1 and no levelExp: marbles become 90 and exp becomes 25, which is at least 20,
            // so the level becomes 2 and exp becomes 5.
            if(GetRequiredExp(level+1) <= currentExp)
            {
                // Incrementing first subtracts the requirement of the level just reached, the same
                // value that was checked above.
                currentExp -= GetRequiredExp(++level);
            }
            // Success is reported after a three-second delay, while failure is reported at once.
            CoHelper.Instance.StartCo(DonateOKCo());
		}

        private System.Collections.IEnumerator DonateOKCo()
        {
            yield return new WaitForSeconds(3);
            OnDonateOK();
        }

		public override int GetCastleMaxLevel()
		{
			return 5;
		}
		
		public override int GetDonateBundleCount()
		{
			return 10;
		}
		public override int GetDonateItemCount()
		{
			// Reports the marbles still left after simulated donations.
			return marbleCount;	
		}
	}
}
