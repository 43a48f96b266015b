/*
 * Pane controller for the reinforcement march list. Init registers for the model's init callback
 * and starts initialization. The callback gets a HashObject whose "data" entry is turned, march by
 * march, into MarchViewObjects; these are passed to the view, and the view is then shown. Troop
 * details are built only for marches whose playerId matches the model's user id.
 */
using UnityEngine;
using System.Collections.Generic;
using fortress.Controllers.Common;
using fortress.Models.AllianceWar.Castle;
using fortress.Models.CommonData;
using fortress.Views.AllianceWare.Castle.VO;
using fortress.Views.Common;
using fortress.Views.CommonVO;

namespace fortress.Views.AllianceWare.Castle
{
    public class AllianceReinforceController : NGUIPaneBase
    {
        [SerializeField]
        private ReinforcementDetailModel model;
        
        [SerializeField]
        private AllianceReinforcementView view;
        
        /// <summary>
        /// BuildViewObject appends to this list and never clears it, so each call adds its marches
        /// to those already present.
        /// </summary>
        private IList<MarchViewObject> viewObject = new List<MarchViewObject>();
        
         
        void Awake()
        {            
            
            // Keeps the view hidden until OnInitOK has data for it.
            if(view != null && !this.initialized)
                view.gameObject.SetActive(false);
             
        }
        
        #region NGUIPaneBase
    
        public override void Init ()
        {
            base.Init ();
            
            if(model == null)
                return;
            model.RegisterOnInitOK(OnInitOK, true);
            model.Initialize();
        }
        #endregion
        
        private void OnInitOK(HashObject hashObject)
        {
            BuildViewObject(hashObject);
            if(view != null && viewObject != null)
            {
                view.InitWithViewObject(viewObject);
                view.gameObject.SetActive(true);
            }
        }
        
        public void BuildViewObject(HashObject hashObject)
        {
            if(hashObject == null)
                return;
            
            Debug.Log(hashObject.ToString());

            
            if(hashObject["data"]!=null)
            {
                // Each value under "data" is one march HashObject.
                object[] itemList = Global.GetObjectValues(hashObject["data"]);
                foreach(HashObject march in itemList)
                {
                    MarchViewObject vo = new MarchViewObject();
                    vo.generalInfo = new GeneralIconViewObject();
                    vo.generalInfo.cityId = Global.INT32(march["cityOrder"]);
                    vo.generalInfo.race = Global.INT32(march["race"]);
                    vo.generalInfo.generalId = Global.INT32(march["kname"]);
                    vo.generalInfo.starLevel = Global.INT32(march["kstar"]);
                    // The general's name is a localized string keyed by race and
                    // "Generals.city{cityId}_GenName{generalId}". Example: cityId 2 and generalId
                    // 5 give "Generals.city2_GenName5".
                    vo.generalInfo.name = Data.getArString(Global.INT32(march["race"]), "Generals.city" + vo.generalInfo.cityId + "_GenName" + vo.generalInfo.generalId);
                    vo.playerName = Global.ToString(march["playerName"]);
                    MapTileData tileInfo = new MapTileData();
                    tileInfo.coordX = Global.INT32(march["x"]);
                    tileInfo.coordY = Global.INT32(march["y"]);
                    tileInfo.tileType = 70;
                    vo.targetTile = ModelDataToViewObject.BuildMapTileViewObject(tileInfo);
                    vo.statusString = model.GetMarchStatus(Global.INT32(march["marchStatus"]));
                    vo.typeString = model.GetMarchType(Global.INT32(march["marchType"]));
                    // Other players' marches keep troops null.
                    if(Global.INT32(march["playerId"]) == model.GetUserId())
                        vo.troops = BuildTroopViewObjects(march);
                    viewObject.Add(vo);
                }
            }
            
            
        }
        
        /// <summary>
        /// Each key under "troops" is a troop id and its value is a count. The builder fills in the
        /// rest, entries with a count of zero or less are dropped, and race is taken from the
        /// march.
        /// </summary>
        private IList<TroopViewObject> BuildTroopViewObjects(HashObject march)
        {
            IList<TroopViewObject> result = new List<TroopViewObject>();
            HashObject troops = march["troops"];
            IEnumerable<string> keys = Global.GetHashObjectKeys(troops);
            // The builder is looked up on this GameObject on every call and is not null-checked.
            ITroopViewObjectBuilder builder = NGUIUtility.GetInterfaceComponent<ITroopViewObjectBuilder>(gameObject);
            foreach(string troopId in keys)
            {
                TroopViewObject vo = new TroopViewObject();
                builder.Build(Global.INT32(troopId), vo);
                vo.number = Global.INT32(troops[troopId]);
                if(vo.number > 0)
                {
                    vo.race = Global.INT32(march["race"]);
                    result.Add(vo);
                }
            }
            
            return result;
        }
        

    }
}
