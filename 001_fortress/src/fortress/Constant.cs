using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fortress
{
    /// <summary>
    /// Game-wide constants. Not static, so the global Constant of the older half can derive from
    /// it and reach the same nested types and static members.
    /// </summary>
    public class Constant
    {
        /// <summary>
        /// Seed keys: seed[Knights][City + cityId][Knight + knightId][KnightLevel], seed[Cities].
        /// </summary>
        public const string Cities = "cities";
        public const string City = "city";
        public const string Knights = "knights";
        public const string Knight = "knt";
        public const string KnightLevel = "knightLevel";

        /// <summary>
        /// A general has five skill slots, slot1 to slot5 in the server's answer.
        /// </summary>
        public const int MAX_GENERAL_SKILL_NUM = 5;
        public const int MAX_JEWEL_SOCKET_COUNT = 4;
        public const int LEGENDARY_GEAR_MAX_STAR = 5;
        public const int MARBLE_ITEM_ID = 4001;

        /// <summary>
        /// Speed-up kinds are the QueueType numbers of the queue being sped up.
        /// </summary>
        public const int SPEED_UP_TYPE_BUILD = (int)QueueType.BuildingQueue;
        public const int SPEED_UP_TYPE_RESEARCH = (int)QueueType.ResearchQueue;
        public const int SPEED_UP_TYPE_TRAIN = (int)QueueType.TrainningQueue;
        public const int SPEED_UP_TYPE_MARCH = (int)QueueType.MarchQueue;
        public const int SPEED_UP_TYPE_SCOUT = (int)QueueType.ScoutQueue;
        public const int SPEED_UP_TYPE_SCAN = (int)QueueType.ScanTileQueue;
        public const int SPEED_UP_TYPE_FORTIFY = (int)QueueType.WallTrainingQueue;

        /// <summary>
        /// Wall troop ids run from 50 to 100; every other troop id is a general troop.
        /// </summary>
        public static readonly int[] FortificationTypesIDS = Enumerable.Range(50, 51).ToArray();

        /// <summary>
        /// String keys of the map tile types: 0 bog, 10 grassland, 11 lake, 20 woods, 30 hills,
        /// 40 mountain, 50 plain, 51 city.
        /// </summary>
        public static readonly Dictionary<int, string> tileTypeMap = new Dictionary<int, string> {
            {0, "Common.Bog"},
            {10, "Common.Grassland"},
            {11, "Common.Lake"},
            {20, "Common.Woods"},
            {30, "Common.Hills"},
            {40, "Common.Mountain"},
            {50, "Common.Plain"},
            {51, "Common.City"},
        };

        /// <summary>
        /// Production bonus in percent by race (0 to 4) and resource type (0 to 7).
        /// </summary>
        public static readonly float[,] RaceBonus = new float[5, 8];

        /// <summary>
        /// Menus a deep link may open.
        /// </summary>
        private static readonly HashSet<string> deepLinkMenus = new HashSet<string> { "AllianceMenu", "InventoryMenu" };

        public static bool IsDeepLinkMenu(string menuName) {
            return deepLinkMenus.Contains(menuName);
        }

        /// <summary>
        /// Name colour of a skill rarity; an unknown rarity is white like common.
        /// </summary>
        public static Color GetRareColor(int rare) {
            switch ((RareLevel)rare) {
                case RareLevel.advance:
                    return new Color(0.13725491f, 1f, 0.4392157f, 1f);
                case RareLevel.rare:
                    return new Color(0.21568628f, 0.8235294f, 1f, 1f);
                case RareLevel.epic:
                    return new Color(0.8627451f, 0.36078432f, 1f, 1f);
                default:
                    return new Color(1f, 1f, 1f, 1f);
            }
        }

        public enum RareLevel {
            common = 1,
            advance = 2,
            rare = 3,
            epic = 4,
        }

        public class ColorValue {
            /// <summary>
            /// Opaque colour from 0-255 channels.
            /// </summary>
            public static Color ToRGBA(int r, int g, int b) {
                return new Color(r / 255f, g / 255f, b / 255f, 1f);
            }

            /// <summary>
            /// "#rrggbb", as a rich-text colour tag takes it: 255, 255, 16 gives "#ffff10".
            /// </summary>
            public static string ToHTMLHexString(int r, int g, int b) {
                return string.Format("#{0:x2}{1:x2}{2:x2}", r, g, b);
            }
        }

        /// <summary>
        /// Gear categories, numbered as the gear data's category (1 to 5) and the knight's slots
        /// (category - 1).
        /// </summary>
        public class ArmType {
            public const int Sword = 1;
            public const int Pants = 2;
            public const int Helmet = 3;
            public const int Shield = 4;
            public const int Armer = 5;
        }

        /// <summary>
        /// Jewel targets by gear category; the jewel data names them e1 to e5 in this order.
        /// </summary>
        public enum GearType {
            Invalid = 0,
            Weapon = 1,
            Cloak = 2,
            Amulet = 3,
            Shield = 4,
            Ring = 5,
        }

        public class Gear {
            public const int ArmCategoryNumber = 5;
            public const int ArmSkillNumber = 4;
            /// <summary>
            /// Marks an empty skill column, as the gear table does.
            /// </summary>
            public const int NullSkillID = 20000000;
            public const int InValidArmID = -1;
            public const int InValidStoneID = -1;
            /// <summary>
            /// Seconds between two gear requests to the server.
            /// </summary>
            public const double NetInterval = 1.0;
        }

        /// <summary>
        /// Effect types of gear skills and jewels, numbered as GearViewObject.GearAttributeType.
        /// </summary>
        public class GearSkillType {
            public const int Attack = 1;
            public const int Life = 2;
            public const int TroopLimit = 3;
            public const int Load = 4;
            public const int Speed = 5;
            public const int DeAttack = 6;
            public const int DeLife = 7;
        }

        /// <summary>
        /// Sound names under the "Gear/" sound folder.
        /// </summary>
        public class GearSoundName {
            public const string Hammer = "Hammer";
            public const string IncreaseGearEXP = "IncreaseGearEXP";
            public const string LevelUpGearFail = "LevelUpGearFail";
            public const string LevelUpGearSuccess = "LevelUpGearSuccess";
            public const string OnlockGear = "OnlockGear";
        }

        public class StoneType {
            public const int All = 0;
            public const int Red = 1;
            public const int Blue = 2;
            public const int Green = 3;
            public const int Grey = 4;
        }

        /// <summary>
        /// Socket values: Empty is an open socket without a jewel (a new gear's first socket),
        /// Locked a socket not yet opened; any other value is the jewel in it.
        /// </summary>
        public enum JewelSocketState {
            Locked = 0,
            Empty = 20000000,
        }

        /// <summary>
        /// Item ids of the jewel tokens: the rune merges jewels, the drill takes them out.
        /// </summary>
        public enum JewelTokenId {
            Rune = 4101,
            Drill = 4102,
            MERGE_DRILL_ID = Rune,
            UNMERGE_DRILL_ID = Drill,
        }

        /// <summary>
        /// Slot values of a general's skill: 0 is a slot without a skill, -1 a locked slot; any
        /// other value is the skill type.
        /// </summary>
        public enum GeneralSkillState {
            Locked = -1,
            Empty = 0,
            NoLearn = 0,
            INVALID = 0,
        }

        public enum LearnFlag {
            None = 0,
            FREE = 1,
            byFree = FREE,
            ITEM = 2,
            byMithri = ITEM,
            byScroll = 3,
        }

        /// <summary>
        /// Buff kinds as BuffAndAlert numbers its groups: 0 beginner protection, 1 peace, 2 troop
        /// size, 3 anti-scout, 4 combat, 5 resource, 6 debuff, 7 glory, 8 castar protection.
        /// GARD and DOUBLE_ATK are the icons shown first and second on the main screen.
        /// </summary>
        public enum BuffType {
            FRESHMAN = 0,
            PEASE = 1,
            TROOP_SIZE = 2,
            ANTISCOUT = 3,
            COMBAT = 4,
            RESOURCE = 5,
            REDUCEDEFENSE = 6,
            GLORY = 7,
            CASTAR_PROTECTION = 8,
            GARD = PEASE,
            DOUBLE_ATK = GLORY,
        }

        /// <summary>
        /// Building type ids.
        /// </summary>
        public class Building {
            public const int BRACKETS = 13;
            public const int WATCH_TOWER = 14;
        }

        /// <summary>
        /// Slot ids: city slots are 0 to 99 and field slots 100 and up; the locked ground is
        /// city slots 33-38 and field slots 140-145.
        /// </summary>
        public enum BuildingSlotRange {
            MIN_CITY_SLOT = 0,
            SLOT_OWN_BUILDING_END = 33,
            CITY_LOCK_START = 33,
            CITY_LOCK_END = 38,
            SLOT_EXT_BUILDING_BEGIN = 38,
            SLOT_CAPITAL_EXT_INDEX = 39,
            MAX_CITY_SLOT = 99,
            MIN_FIELD_SLOT = 100,
            FIELD_LOCK_START = 140,
            FIELD_LOCK_END = 145,
        }

        public enum FixedBuildingSlot {
            WALL = 1,
            GATEKINGDOM = 98,
            GODBUFF = 99,
        }

        public enum LevelCenterSlot {
            CITY_CENTER_SLOT_ID = 0,
            FIELD_CENTER_SLOT_ID = 100,
        }

        /// <summary>
        /// Map move states: the first group for the march marker, the second for its line, the
        /// third for the curve of the 3D map.
        /// </summary>
        public enum MoveState {
            START,
            MOVE,
            RETURN,
            RETURNING,
            ENT_ALLIANCE,
            DEC_ALLIANCE,
            SIEGE,
            SIEGE5,
            SIT_OUT,
            BACK,
            NO_MOVE,
            MOVE_ON,
            MOVE_END,
            Moving,
            Fighting,
            Defending,
            Returning,
            Surveying,
        }

        /// <summary>
        /// Server march types: 1 transport, 5 reassign.
        /// </summary>
        public class MarchType {
            public const int MARCH_TYPE_TROOP = 1;
            public const int MARCH_TYPE_COLLECTION = 5;
        }

        /// <summary>
        /// March types that need a general.
        /// </summary>
        public enum UNIT_MARCH_TYPE {
            RESCUE = 6,
            REMOVEDEF = 7,
            CARRY_THRONE = 8,
        }

        /// <summary>
        /// Attribute 10 of a troop; 0 is a troop trained as usual.
        /// </summary>
        public enum TroopTrainType {
            CANNOT = 1,
            SPECIAL = 2,
            OTHER = 3,
        }

        /// <summary>
        /// Attribute 12 of a troop, the tab of the barracks that lists it.
        /// </summary>
        public enum TroopType {
            NORMAL = 0,
            PRESTIGE = 1,
            UNTRAINABLE = 2,
        }

        /// <summary>
        /// The castle requirement kinds, 0 to 2; the older names share their numbers.
        /// </summary>
        public enum RequireCategory {
            AllianceLevel = 0,
            AllianceBuff = 1,
            AlliancePoint = 2,
            LEVEL_REQ = AllianceLevel,
            GLORY_REQ = AllianceBuff,
            ENDORSEMENT = AlliancePoint,
        }

        /// <summary>
        /// Gear table sources: 1 the JSON hash, 2 the CSV tables.
        /// </summary>
        public class GDSVersion {
            public const int kFromLocal = 1;
            public const int kCSVVersion = 2;
        }

        /// <summary>
        /// The holiday theme of the calendar and the shooting game; 1 is the everyday theme.
        /// </summary>
        public enum FestivalThemeCategory {
            Normal = 1,
        }

        /// <summary>
        /// Menu notification names.
        /// </summary>
        public class Notice {
            public const string GEMS_UPDATED = "gems_updated";
            public const string ALLIANCE_HELP_ARRIVED = "alliance_help_arrived";
        }

        public enum MenuHead_ButtonType {
            Back = 1,
        }

        public class Map {
            /// <summary>
            /// The world map is served in 5x5-tile blocks; tile (96, 12) lies in "bl_95_bt_10".
            /// </summary>
            public static string TileServerBlockName(int x, int y) {
                return "bl_" + (x - 1) / 5 * 5 + "_bt_" + (y - 1) / 5 * 5;
            }
        }

        public class EventCenter {
            /// <summary>
            /// Server event types; series and spend-n-get as in fortress.eventCenter.
            /// </summary>
            public enum EventCenterType {
                SeriesEvent = 11,
                SpendNGet = 12,
                CombinedGameScore = 13,
                Treasure = 14,
                WORLD_KING = 15,
            }

            /// <summary>
            /// Stages as the server numbers them (1 before, 2 during, 3 rewarding); the series
            /// names share the numbers.
            /// </summary>
            public enum EventCenterStage {
                PreEvent = 1,
                EventHeld = 2,
                EventClaim = 3,
                Wating = PreEvent,
                Running = EventHeld,
                Reward = EventClaim,
            }

            /// <summary>
            /// Reward stages as the server numbers them; the series names share the numbers.
            /// </summary>
            public enum EventRewardStage {
                Processing = 1,
                Reward = 2,
                NoReward = 3,
                HasClaimed = 4,
                Cal_Rank = Processing,
                Not_Pick_Up = Reward,
                Not_Grid = NoReward,
                Already_Pick_Up = HasClaimed,
            }

            public enum RewardType {
                Special = 5,
            }

            /// <summary>
            /// Prefab names of the event detail parts.
            /// </summary>
            public class EventComponentType {
                public const string EventDetailCriteria = "EventDetailCriteria";
                public const string EventDetailEventTitle = "EventDetailEventTitle";
                public const string EventDetailEventTitleSpendNGet = "EventDetailEventTitleSpendNGet";
                public const string EventDetailRank = "EventDetailRank";
                public const string EventDetailRewardClaim = "EventDetailRewardClaim";
                public const string EventDetailRewardClaimSpendNGet = "EventDetailRewardClaimSpendNGet";
                public const string EventDetailSpendNGet = "EventDetailSpendNGet";
                public const string EventDetailTimeBar = "EventDetailTimeBar";
                public const string EventDetailTimeBarSpendNGet = "EventDetailTimeBarSpendNGet";
            }
        }
    }
}
