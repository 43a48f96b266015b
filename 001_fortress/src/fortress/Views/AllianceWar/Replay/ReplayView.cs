/*
 * Builds the widgets of a battle replay from entity records and writes the battle log into a UI
 * text list. Troops get a fresh TroopWidget cloned under the attacker or defender container, while
 * every wall or vehicle record reuses the single scene widget for its type. Each widget is
 * registered by id and given this view as its log listener. Widgets then call back through
 * NotifyCrash, and AddRoundLog and AddBattleLogText add further localized lines.
 */
namespace fortress.Views.AllianceWar.Replay {
    using UnityEngine;
    using System.Collections.Generic;
    using fortress.Models.AllianceWar.BattleReplay;
    using fortress.Models.AllianceWar;

    public class ReplayView : MonoBehaviour, IEntityWidgetLogListener {

        public int totalRound { get; set; }

        [SerializeField]
        private GameObject attacker;
        [SerializeField]
        private GameObject defender;

        [SerializeField]
        private GameObject citywallGameobject;
        [SerializeField]
        private GameObject vehicleGameobject;

        [SerializeField]
        private TroopWidget troopPrefab;

        [SerializeField]
        private UITextList textList;

        private EntityWidget citywall;
        private EntityWidget vehicle;

        private bool initialized = false;

        private IDictionary<string, EntityWidget> entityMap = new Dictionary<string, EntityWidget>();

        private void Init () {
            // Runs once; later calls keep the wall and vehicle widgets found the first time.
            if (initialized) {
                return;
            }
            initialized = true;

            citywall = citywallGameobject.GetComponentInChildren<EntityWidget> ();
            vehicle = vehicleGameobject.GetComponentInChildren<EntityWidget> ();
        }

        public void InitEntities (IEnumerable<EntityInfoData> allInfo) {
            Init ();
            // Reset for every entry, so an entity of an unhandled type is skipped.
            EntityWidget widget = null;
            foreach (var info in allInfo) {
                widget = null;
                switch (info.type) {
                case EntityType.Troop:
                    // Can be null when the prefab has no TroopWidget; that entry is then skipped.
                    widget = CreateTroopWidget (info.attack);
                    break;
                case EntityType.Wall:
                    widget = citywall;
                    break;
                case EntityType.Vehicle:
                    widget = vehicle;
                    break;
                }

                if (widget != null) {
                    widget.InitWithData (info);
                    widget.logListener = this;
                    // A repeated id replaces the earlier map entry, and a second wall or vehicle
                    // record re-initialises the same shared widget.
                    entityMap [info.id] = widget;
                }
            }
        }

        /// <summary>
        /// Returns null for ids that were never registered, including records whose widget could
        /// not be created.
        /// </summary>
        public EntityWidget GetEntityWidget (string key) {
            EntityWidget widget;
            if (entityMap.TryGetValue (key, out widget)) {
                return widget;
            }
            return null;
        }

        private TroopWidget CreateTroopWidget (bool isAttack) {
            // The clone is placed under attacker or defender according to the record's attack
            // flag.
            var go = NGUITools.AddChild (isAttack ? attacker : defender, troopPrefab.gameObject);
            if (go != null) {
                var widget = go.GetComponent<TroopWidget> ();
                if (widget != null) {
                    return widget;
                }
            }
            return null;
        }

        public void AddBattleLogText (string str) {
            textList.Add (str);
        }

        public void AddRoundLog (int roundLeft) {
            var header = NGUIMediator.GetLocalizedString ("Battlerecord.round");
            // Converts remaining rounds into a 1-based round number: with totalRound 10, roundLeft
            // 10 gives round 1 and roundLeft 1 gives round 10. The localized header supplies the
            // placeholder for that number.
            textList.Add (string.Format (header, totalRound - roundLeft + 1));
        }

        public void NotifyCrash (EntityWidget widget) {
            // Entity types without a case here add no log line.
            switch (widget.infoData.type) {
            case EntityType.Troop:
                AddWidgetCrashLog (widget);
                break;
            case EntityType.Vehicle:
                AddBattleLogText (NGUIMediator.GetLocalizedString ("Battlerecord.destroy"));
                break;
            case EntityType.Wall:
                AddBattleLogText (NGUIMediator.GetLocalizedString ("Battlerecord.citywallcrush"));
                break;
            }
        }

        private void AddWidgetCrashLog (EntityWidget widget) {
            if (widget != null) {
                var str = NGUIMediator.GetLocalizedString ("Battlerecord.defeated");
                textList.Add (string.Format (str, widget.infoData.name));
            }

        }
    }
}
