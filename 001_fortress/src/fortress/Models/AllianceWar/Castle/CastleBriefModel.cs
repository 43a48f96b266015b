/*
 * Base ICastleBriefModel that keeps castle state in protected fields, which subclasses fill, and
 * returns them from virtual getters. Most request and lookup methods throw NotSupportedException,
 * so a subclass must override each one it uses. Result callbacks are private delegates that start
 * as empty lambdas. The Register methods add or remove handlers, and the protected On methods fire
 * them. Initialize here only sets the flag and raises no callback.
 */
using System;
using fortress.Models.CommonData;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace fortress.Models.AllianceWar.Castle
{
    //用于测试
    public class CastleBriefModel : MonoBehaviour,ICastleBriefModel
    {
        /// <summary>
        /// The setter is private, so only Initialize in this class sets it. A subclass that
        /// overrides Initialize without calling base leaves it false.
        /// </summary>
        protected bool initialized {get;private set;}
        /// <summary>
        /// These fields keep their defaults (zero, false or null) unless a subclass assigns them.
        /// </summary>
        protected int maxLevel;
        protected int gainHpRatio;
		//玩家是否有权限
		protected bool qualified;
		//玩家是否允许建造(与CC已经建造的座标无法对应上)
        protected bool allowed;
        protected CastleInfoData castleInfoData;
        protected CastleLevelInfo currentLevelInfo;
        protected CastleLevelInfo nextLevelInfo;

        /// <summary>
        /// Because each delegate starts with a private empty lambda that outside code cannot
        /// remove, it never becomes null, and the On methods can invoke it without a check.
        /// </summary>
        private System.Action onInitOK = () =>{};
        private System.Action onInitFailed = () => {};
        private System.Action<MapTileData> onBuildOK = (MapTileData a) =>{};
        private System.Action onBuildFailed = () =>{};
        private System.Action onDonateOK = () =>{};
        private System.Action onDonateFailed = () =>{};
        
        public virtual void Initialize()
        {
            this.initialized = true;
        }
        public virtual bool IsBuildAllowed()
        {
            return this.allowed;
        }

        public virtual bool IsPlayerQualified()
        {
            return this.qualified;
        }

        public virtual CastleInfoData GetCastleInfoData()
        {
            return this.castleInfoData; 
        }

        public virtual CastleLevelInfo GetCurrentLevelInfo()
        {
            return this.currentLevelInfo;
        }

        public virtual CastleLevelInfo GetNextLevelInfo()
        {
            return this.nextLevelInfo; 
        }

        public virtual IList<RequirementData> GetUpgradeRequire()
        {
            throw new NotSupportedException();
        }

        public virtual IList<MapTileData> GetMapTiles()
        {
            throw new NotSupportedException();
        }

        public virtual void RequestCastleInfo()
        {
			throw new NotSupportedException();
        }

        public virtual void RequestBuildCastle(int tileId, string name)
        {
            throw new NotSupportedException();
        }

        public virtual void RequestDonateMarble()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Registering the same handler twice makes it run twice. Removing one that was never added
        /// changes nothing.
        /// </summary>
        public void RegisterOnBuildOK(System.Action<MapTileData> act,bool register){if(register){onBuildOK += act;}else{onBuildOK -= act;}}
        public void RegisterOnInitOK(System.Action act,bool register){if(register){onInitOK += act;}else{onInitOK -= act;}}
        public void RegisterOnInitFailed(System.Action act,bool register){if(register){onInitFailed += act;}else{onInitFailed -= act;}}
        public void RegisterOnBuildFailed(System.Action act,bool register){if(register){onBuildFailed += act;}else{onBuildFailed -= act;}}
        public void RegisterOnDonateOK(System.Action act,bool register){if(register){onDonateOK += act;}else{onDonateOK -= act;}}
        public void RegisterOnDonateFailed(System.Action act,bool register){if(register){onDonateFailed += act;}else{onDonateFailed -= act;}}

        /// <summary>
        /// Handlers run in the order they were registered. An exception in one stops the rest.
        /// </summary>
        protected void OnInitOK(){onInitOK.Invoke();}
        protected void OnInitFailed(){onInitFailed.Invoke();}
        protected void OnBuildOK(MapTileData tileData){onBuildOK.Invoke(tileData);}
        protected void OnBuildFailed(){onBuildFailed.Invoke();}
        protected void OnDonateOK(){onDonateOK.Invoke();}
        protected void OnDonateFailed(){onDonateFailed.Invoke();}

        public virtual void JumpToMapView(int coordX,int coordY)
        {
            throw new NotSupportedException();
        }

        public virtual void JumpToMapView()
        {
            throw new NotSupportedException();
        }

        public virtual int GetCastleMaxLevel()
        {
            return maxLevel;
        }

        public virtual int GetDonateBundleCount()
        {
            throw new NotSupportedException();
        }

        public virtual int GetDonateItemId()
        {
            // Donations always use the marble item id from Constant.
            return Constant.MARBLE_ITEM_ID;   
        }

        public virtual int GetDonateItemCount()
        {
            throw new NotSupportedException();
        }

        public virtual void PushInGameHelp()
        {
            throw new NotSupportedException();
        }

		public virtual int GetDonateGainHpRatio ()
		{
			// Returns the field unchanged, and it stays 0 unless a subclass sets it.
			return gainHpRatio;
		}
    }
}
