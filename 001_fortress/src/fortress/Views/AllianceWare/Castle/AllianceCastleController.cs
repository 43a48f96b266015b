/*
 * Pane controller for the alliance castle screen. Init registers build, donate and init callbacks
 * on the CastleBriefModel, then starts its initialization. The view and tab view stay hidden until
 * the init-OK callback builds a view object from model data and pushes it to the view. Build and
 * donate requests go to the model, and their results come back through the callbacks: a successful
 * build jumps the map to the new tile, and a successful donate refreshes part of the stored view
 * object in place.
 */
using UnityEngine;
using fortress.Models.AllianceWar.Castle;
using fortress.Models.CommonData;
using fortress.Views.AllianceWare.Castle.VO;
using fortress.Views.Common;

namespace fortress.Views.AllianceWare.Castle
{
    public class AllianceCastleController : NGUIPaneBase
    {
        [SerializeField]
        private CastleBriefModel model;
        
        [SerializeField]
        private AllianceCastleView view;
        
        [SerializeField]
        private TabViewController tabView;
        
        /// <summary>
        /// Set only by OnModelInitOK. Show uses it to keep the view hidden while the model is still
        /// loading.
        /// </summary>
        private bool isModelInitOK;
        
        /// <summary>
        /// The last object pushed to the view. OnDonateCastleOK changes it in place, so
        /// OnModelInitOK must have set it first.
        /// </summary>
        private AllianceCastleViewObject viewObject;
         
        void Awake()
        {
            if(view != null && !this.initialized)
                view.gameObject.SetActive(false);
        }
        
        
        public override void Show()
        {
            base.Show();
            
            // Re-hides the view on every Show until the model is ready. tabView is not
            // null-checked here.
            if(!isModelInitOK && view != null)
            {
                view.gameObject.SetActive(false);
                tabView.gameObject.SetActive(false);
            }
            
        }
        

        #region NGUIPaneBase
    
        public override void Init ()
        {
            // Guards against registering the model callbacks twice.
            if(this.initialized)
                return;
            
            base.Init ();
            if(model == null)
                return;
            
            // Callbacks are registered before Initialize, so a callback the model fires during
            // Initialize already has a listener.
            model.RegisterOnBuildOK(OnBuildCastleOK, true);
            model.RegisterOnBuildFailed(OnBuildCastleFailed, true);
            model.RegisterOnDonateOK(OnDonateCastleOK, true);
            model.RegisterOnDonateFailed(OnDonateCastleFailed, true);
            model.RegisterOnInitOK(OnModelInitOK, true);
            model.Initialize();
        }
        #endregion
        

        private void OnModelInitOK()
        {
            isModelInitOK = true;
            tabView.gameObject.SetActive(true);
            view.gameObject.SetActive(true);
            RefreshView(BuildViewObject(model));
            
            
        }
        
        private void RefreshView(AllianceCastleViewObject vo)
        {
            if(view != null)
            {
                viewObject = vo;
                view.InitWithViewObject(viewObject);
                view.RefreshDonatePopup();
            }
            
            
        }
        
        /// <summary>
        /// Castle info and current level are filled only when castle data exists; every other field
        /// is always set from the model.
        /// </summary>
        private static AllianceCastleViewObject BuildViewObject(ICastleBriefModel model)
        {
            AllianceCastleViewObject rst = new AllianceCastleViewObject();
            
            CastleInfoData data = model.GetCastleInfoData();
            if(data != null)
            {
                BuildCastleInfoData(rst, data);
                rst.currentCastleInfo = BuildLevelInfo(model.GetCurrentLevelInfo());
            }
            rst.qualified = model.IsPlayerQualified();
            rst.allowToBuild = model.IsBuildAllowed();
            rst.nextCastleInfo = BuildLevelInfo(model.GetNextLevelInfo());
            rst.upgradeRequire = Controllers.Common.ModelDataToViewObject.BuildRequireViewObject(model.GetUpgradeRequire());
            rst.mapTiles = Controllers.Common.ModelDataToViewObject.BuildMapTileViewObjectList(model.GetMapTiles());
            rst.donateItemId = model.GetDonateItemId();
            rst.donateItemCount = model.GetDonateItemCount();
            rst.donateBundleCount = model.GetDonateBundleCount();
            rst.donateGainHp = model.GetDonateGainHpRatio();

            
            return rst;
        }
        
        private static void BuildCastleInfoData(AllianceCastleViewObject vo, CastleInfoData infoData)
        {
            if(vo != null && infoData != null)
            {
                vo.cityName = infoData.cityName;
                vo.coordX = infoData.coordX;
                vo.coordY = infoData.coordY;
                vo.currentExp = infoData.currentExp;
                vo.levelupExp = infoData.levelupExp;
            }
        }
        
        /// <summary>
        /// A null level info maps to null, for example when there is no next level.
        /// </summary>
        private static AllianceCastleLevelInfo BuildLevelInfo(CastleLevelInfo info)
        {
            if(info == null)
                return null;

            return new AllianceCastleLevelInfo 
            {
                attack = info.attack,
                level = info.level,
                wallHp = info.wallHp
            };
        }
        
        public void RequestBuildCastle(CommonVO.MapTileViewObject tile, string cityName)
        {
            // tile is dereferenced without a null check.
            model.RequestBuildCastle(tile.tileId, cityName);
            
        }        
        public void RequestDonateMarble()
        {
            model.RequestDonateMarble();
        }
        /// <summary>
        /// Closes the castle popup, then moves the map to the built tile.
        /// </summary>
        public void OnBuildCastleOK(MapTileData tile)
        {
            view.PopCastlePopView();
            
            JumpToMapViewTileCoordinate(tile.coordX, tile.coordY);
        }
        
        public void OnBuildCastleFailed()
        {
            
        }        
        /// <summary>
        /// Reuses the existing view object and refreshes only the castle info, level info, upgrade
        /// requirements and item count; a donate does not rebuild the rest.
        /// </summary>
        public void OnDonateCastleOK()
        {
            // Reuses the existing view object and refreshes only the castle info, level info, upgrade
            // requirements and item count; a donate does not rebuild the rest.
            BuildCastleInfoData(viewObject, model.GetCastleInfoData());
            viewObject.currentCastleInfo = BuildLevelInfo(model.GetCurrentLevelInfo());
            viewObject.nextCastleInfo = BuildLevelInfo(model.GetNextLevelInfo());
            viewObject.upgradeRequire = Controllers.Common.ModelDataToViewObject.BuildRequireViewObject(model.GetUpgradeRequire());
            viewObject.donateItemCount = model.GetDonateItemCount();
            RefreshView(viewObject);
            // Both donate outcomes turn NGUI input back on.
            NGUIMediator.EnableNGUIInput(true);
            
            // GetCurrentLevelInfo is dereferenced here, so it must be non-null after a donate.
            if(model.GetCurrentLevelInfo().level >= model.GetCastleMaxLevel())
            {
                view.PopDonatePopup();
            }
        }
        
        public void OnDonateCastleFailed()
        {
            // On failure, closes the donate popup and re-requests castle info from the model.
            view.PopDonatePopup();
            model.RequestCastleInfo();
            NGUIMediator.EnableNGUIInput(true);
            

        }
        
        public void JumpToMapViewTileCoordinate(int x, int y)
        {
            model.JumpToMapView(x, y);
            // If an NGUIMenuPane exists under this transform's root, that pane is hidden and
            // cleaned; otherwise this pane is.
            NGUIMenuPane hud = transform.root.GetComponentInChildren<NGUIMenuPane>();
            if(hud != null)
                hud.HideAndClean();
            else
                this.HideAndClean();
        }
        
        public void JumpToMapViewTile(CommonVO.MapTileViewObject tile)
        {
            JumpToMapViewTileCoordinate(tile.coordX, tile.coordY);
        }        
        
        public void JumpToMyCastle()
        {
            CastleInfoData data = model.GetCastleInfoData();
            if(data != null)
            {
                JumpToMapViewTileCoordinate(data.coordX, data.coordY);
            }
        }
        
        public void JumpToMapView()
        {
            model.JumpToMapView();
        }
        
        public void PushInGameHelp()
        {
            model.PushInGameHelp();
        }
         
        
    }
}
