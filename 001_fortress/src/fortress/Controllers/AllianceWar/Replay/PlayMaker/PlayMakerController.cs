/*
 * PlayMaker state actions that drive a battle replay. Each action gets an IReplayModel component
 * from the FSM's GameObject in Awake, does its work once in OnEnter and then calls Finish.
 * PrepareBattleFieldAction creates the entity widgets and stores the round count in an FSM int.
 * The round-based actions turn a "rounds left" FSM int into a round index as GetRoundCount() minus
 * rounds left, and classify round entries through the widget's infoData, so entities without a
 * widget are ignored. The actions fire an event for whichever side has run out of troops, write
 * HP-loss lines to the battle log, or set a widget's target HP from a static per-round map shared
 * by all instances.
 */
using System.Collections.Generic;
using fortress.Models.AllianceWar.BattleReplay;
using fortress.Views.AllianceWar.Replay;
using HutongGames.PlayMaker;
using UnityEngine;

namespace fortress.Controllers.AllianceWar.Replay.PlayMaker
{
    [ActionCategory("SELSAREN AllianceWar Replay")]
    [Tooltip("Analyse data and build scene")]
    public class GetTroopEliminatedStatus : FsmStateAction
    {
        [Tooltip("Attackers are eliminated")]
        public FsmEvent attackersEliminated;
        
        [Tooltip("Defenders are eliminated")]
        public FsmEvent defendersEliminated;
        
        [Tooltip("Both are eliminated")]
        public FsmEvent bothEliminated;
        
        [Tooltip("Both sides exist")]
        public FsmEvent bothExist;
        
        /// <summary>
        /// Rounds not yet played. It maps to round index GetRoundCount() - roundLeft, so a value
        /// equal to the round count gives round 0.
        /// </summary>
        [RequiredField]
        public FsmInt roundLeft;        

        private IReplayModel model;
        

        private ReplayView replayView;

        public override void Awake()
        {
            base.Awake();
            // Both lookups happen once. OnEnter uses model without a null check, so the GameObject
            // must carry an IReplayModel component.
            model = NGUIUtility.GetInterfaceComponent<IReplayModel>(Fsm.GameObject);
            replayView = Fsm.GameObject.GetComponent<ReplayView>();
        }       
        public override void OnEnter()
        {
            ReplayData data = model.GetReplayData();
            if(data != null && replayView != null)
            {
                // Example: 5 rounds with roundLeft 2 gives round index 3.
                int currentRound = data.GetRoundCount() - roundLeft.Value;
                bool attackerRemain = false, defenderRemain = false;
                
                IList<EntityRoundData> round = data.GetRoundData(currentRound);
                foreach(EntityRoundData roundData in round)
                {
                    EntityWidget entity = replayView.GetEntityWidget(roundData.id);
                    // Entries with no widget or no infoData are skipped, and non-troop types such
                    // as walls never mark a side as present.
                    if(entity != null && entity.infoData != null)
                    {
                        EntityInfoData infoData = entity.infoData;
                        
                        if(infoData.type == EntityType.Troop)
                        {
                            if(infoData.attack)
                                attackerRemain = true;
                            else
                                defenderRemain = true;
                        }
                    }
                    
                    
                    // Once both sides are seen, the result cannot change, so scanning stops.
                    if(attackerRemain && defenderRemain)
                        break;
                }
                
                
                // If bothEliminated is unassigned, the no-troops case falls through to
                // attackersEliminated. When both sides remain, no event is sent.
                if(!attackerRemain && !defenderRemain && bothEliminated != null)
                {
                    Fsm.Event(bothEliminated);
                }
                else if(!attackerRemain)
                {
                    Fsm.Event(attackersEliminated);
                }
                else if(!defenderRemain)
                {
                    Fsm.Event(defendersEliminated);
                }
                
            }
            
            // Finish runs on every path, including when the data or the view is missing.
            Finish();
        }
    }
    
    
    [ActionCategory("SELSAREN AllianceWar Replay")]
    [Tooltip("Analyse data and build scene")]
    public class GetTroopEliminatedStatusByEntityInfoData : FsmStateAction
    {
        [Tooltip("Attackers are eliminated")]
        public FsmEvent attackersEliminated;
        
        [Tooltip("Defenders are eliminated")]
        public FsmEvent defendersEliminated;
        
        [Tooltip("Both are eliminated")]
        public FsmEvent bothEliminated;
        
        [Tooltip("Both sides exist")]
        public FsmEvent bothExist;

        private IReplayModel model;
        

        private ReplayView replayView;

        public override void Awake()
        {
            base.Awake();
            model = NGUIUtility.GetInterfaceComponent<IReplayModel>(Fsm.GameObject);
            replayView = Fsm.GameObject.GetComponent<ReplayView>();
        }       
        public override void OnEnter()
        {
            ReplayData data = model.GetReplayData();
            if(data != null && replayView != null)
            {
                bool attackerRemain = false, defenderRemain = false;
                
                IList<EntityInfoData> infos = data.entityInfoData;
                foreach(EntityInfoData info in infos)
                {
                    {
                        if(info.type == EntityType.Troop)
                        {
                            if(info.attack)
                                attackerRemain = true;
                            else
                                defenderRemain = true;
                        }
                    }
                    
                    
                    if(attackerRemain && defenderRemain)
                        break;
                }
                
                
                if(!attackerRemain && !defenderRemain && bothEliminated != null)
                {
                    Fsm.Event(bothEliminated);
                }
                else if(!attackerRemain)
                {
                    Fsm.Event(attackersEliminated);
                }
                else if(!defenderRemain)
                {
                    Fsm.Event(defendersEliminated);
                }
                
            }
            
            Finish();
        }
    }
    
    [ActionCategory("SELSAREN AllianceWar Replay")]
    [Tooltip("Analyse data and build scene")]
    public class PrepareBattleFieldAction : FsmStateAction
    {
        [RequiredField]
        public FsmInt currentRound;

        
        
        
        
        private IReplayModel model;
        
        public override void Awake()
        {
            base.Awake();
            model = NGUIUtility.GetInterfaceComponent<IReplayModel>(Fsm.GameObject);            
        }       
        public override void OnEnter()
        {
            // The view is fetched on each entry and is not null-checked, so it must exist whenever
            // replay data exists.
            ReplayView replayView = Fsm.GameObject.GetComponent<ReplayView>();
            if(model.GetReplayData() != null)
            {
                replayView.InitEntities(model.GetReplayData().entityInfoData);
                currentRound.Value = model.GetReplayData().allEntityRoundData.Count;
                replayView.totalRound = currentRound.Value;
            }
            Finish();
        }
    }
    
    [ActionCategory("SELSAREN AllianceWar Replay")]   
    [Tooltip("Print statistic for specific round")]
    public class RoundStatistic : FsmStateAction
    {
        [RequiredField]
        public FsmInt roundLeft;
        
        private IReplayModel model;
        
        private ReplayView replayView;
        
        public override void Awake()
        {
            base.Awake();
            model = NGUIUtility.GetInterfaceComponent<IReplayModel>(Fsm.GameObject);      
            replayView = Fsm.GameObject.GetComponent<ReplayView>();
        }       
        public override void OnEnter()
        {
            if(model.GetReplayData() != null && replayView != null)
            {
                int currentRound = model.GetReplayData().GetRoundCount() - roundLeft.Value;
                
                
                
                int hpChange = GetRoundStatistic(model.GetReplayData(), currentRound, true);
                string attackLog = string.Empty;
                
                // A change of zero or below (no loss, or HP went up) adds no log line.
                if(hpChange > 0)
                {
                    attackLog = NGUIMediator.GetLocalizedString("Battlerecord.attacker");
                    replayView.AddBattleLogText(string.Format(attackLog, hpChange));
                }
                
                hpChange = GetRoundStatistic(model.GetReplayData(), currentRound, false);
                if(hpChange > 0)
                {
                    attackLog = NGUIMediator.GetLocalizedString("Battlerecord.defender");
                    replayView.AddBattleLogText(string.Format(attackLog, hpChange));
                }
                hpChange = GetWallStatistic(model.GetReplayData(), currentRound);
                if(hpChange > 0)
                {
                    attackLog = NGUIMediator.GetLocalizedString("Battlerecord.citywalllost");
                    replayView.AddBattleLogText(string.Format(attackLog, hpChange));
                }
            }
            Finish();
        }
        
        /// <summary>
        /// Loss is earlier HP minus current HP. Example: attacker troops total 1000 before and 700
        /// after, which gives 300.
        /// </summary>
        private int GetRoundStatistic(ReplayData data, int round, bool attack)
        {
            int preHp = round == 0 ? GetOriginalEntityHp(data.entityInfoData, EntityType.Troop, attack)
                                   : GetEntityRoundHp(data.GetRoundData(round - 1), EntityType.Troop, attack);
            int curHp = GetEntityRoundHp(data.GetRoundData(round), EntityType.Troop, attack);
            
            return preHp - curHp;
        }
        
        /// <summary>
        /// Sums starting HP of the given type. Troops of the other side are skipped; for non-troop
        /// types the attack flag is ignored.
        /// </summary>
        private int GetOriginalEntityHp(IList<EntityInfoData> data, EntityType type, bool attack)
        {
            int hp = 0;
            foreach(EntityInfoData entity in data)
            {
                if(entity.type == EntityType.Troop && entity.attack != attack)
                    continue;
                if(entity.type == type)
                    hp += entity.hp;
            }
            
            return hp;
        }
        
        /// <summary>
        /// Same filter, but type and side come from the widget's infoData, and HP from the round
        /// entry's resultHp. An entity missing from the round's list adds 0, so a troop that drops
        /// out of the list counts its whole previous HP as lost.
        /// </summary>
        private int GetEntityRoundHp(IList<EntityRoundData> data, EntityType type, bool attack)
        {
            int hp = 0;
            foreach(EntityRoundData entity in data)
            {
                EntityWidget widget = replayView.GetEntityWidget(entity.id);
                if(widget != null && widget.infoData != null)
                {
                    EntityInfoData infoData = widget.infoData;
                    if(infoData.type == EntityType.Troop && infoData.attack != attack)
                        continue;
                    if(infoData.type == type)
                        hp += entity.resultHp;
                }
            }
            
            return hp;
        }
        
        /// <summary>
        /// The false flag has no effect here, because the side filter only applies to troops.
        /// </summary>
        private int GetWallStatistic(ReplayData data, int round)
        {
            int preHp = round == 0 ? GetOriginalEntityHp(data.entityInfoData, EntityType.Wall, false)
                                   : GetEntityRoundHp(data.GetRoundData(round - 1), EntityType.Wall, false);
            int curHp = GetEntityRoundHp(data.GetRoundData(round), EntityType.Wall, false);
            
            return preHp - curHp;
        }
        
        
    }
    
    [ActionCategory("SELSAREN AllianceWar Replay")]
    [Tooltip("Calculate left hp for specific entity")]
    public class UpdateEntityHp : FsmStateAction
    {
        public FsmInt roundLeft;
        
        /// <summary>
        /// Must hold a GameObject with an EntityWidget; if either is missing, nothing is changed.
        /// </summary>
        public FsmGameObject target;

        /// <summary>
        /// Static cache shared by every instance: the round map is rebuilt only when the round
        /// or the replay changes, so many entities in one round rebuild it once.
        /// </summary>
        private static int cachedRound = -1;
        
        private static ReplayData cachedData;
        
        /// <summary>
        /// Entity id to resultHp for cachedRound of cachedData.
        /// </summary>
        private static IDictionary<string, int> roundResultMap = new Dictionary<string, int>();


        private IReplayModel model;

        public override void Awake()
        {
            base.Awake();
            model = NGUIUtility.GetInterfaceComponent<IReplayModel>(Fsm.GameObject);
        }
        
        public override void OnEnter()
        {
            ReplayData data = model.GetReplayData();
            if(data != null)
            {
                int currentRound = data.GetRoundCount() - roundLeft.Value;
                // Both the round and the replay are compared, so a different replay rebuilds the map.
                if(cachedRound != currentRound || cachedData != data)
                {
                    RebuildRoundResultMap(currentRound, data);
                }
                
                if(target.Value != null)
                {
                    EntityWidget widget = target.Value.GetComponent<EntityWidget>();
                    if(widget != null)
                    {
                        int hp = 0;
                        // TryGetValue leaves hp at 0 on a miss, so an entity not listed in the
                        // round gets 0 HP. widget.infoData is dereferenced without a null check.
                        roundResultMap.TryGetValue(widget.infoData.id, out hp);
                        widget.targetHp = hp;
                    }
                }   
                
            }
            Finish();
        }

        /// <summary>
        /// Clears the map and refills it from the round's entries; if an id appears twice, the last
        /// entry wins. It logs every rebuild.
        /// </summary>
        private static void RebuildRoundResultMap(int round, ReplayData replayData)
        {
            Debug.Log("Rebuild for round " + round);
            roundResultMap.Clear();
            cachedRound = round;
            cachedData = replayData;
            if(replayData != null)
            {
                IList<EntityRoundData> roundData = replayData.GetRoundData(round);
                foreach(EntityRoundData data in roundData)
                {
                    roundResultMap[data.id] = data.resultHp;
                }
                
            }
        }
        
    }

    
    
}
