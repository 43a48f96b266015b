/*
 * Stores atlas UV rectangles and display sizes by name for the wheel screen layout, plus static
 * tables that map hero and table type numbers to image names and avatar offsets. AddUv and AddSize
 * fill the two maps, and a later call with the same name overwrites the earlier entry. GetUv and
 * GetSize return a zero Rect or Vector2.zero for a name that was never added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress
{
    public class WheelUVStore
    {
        /// <summary>
        /// These names are the keys for GetUv and GetSize, so they must match the names under which
        /// AddUv and AddSize registered each entry.
        /// </summary>
        public const string UV_WHEEL_TABLE = "Rotary_table";
        public const string UV_HIGH_LIGHT = "Winning";
        public const string UV_KEY = "wi2401";//飞的钥匙
        public const string UV_BRONZE_CHEST = "wg_bronze";
        public const string UV_SILVER_CHEST = "wg_silver";
        public const string UV_GOLD_CHEST = "wg_gold";
        public const string UV_GRAND_CHEST = "wg_grand";
        public const string UV_PLATINUM_CHEST = "wg_platinum";
        public const string UV_PILLAR = "pillar";
        public const string UV_PLANT = "plant";
        public const string UV_TITLE_BAR = "title_bar";
        public const string UV_FOOTER_BAR = "footer";
        public const string UV_KEY_HOLE = "key_hole"; //钥匙孔
        public const string UV_KEY_HOLE_OPEN = "key_hole_open"; //钥匙孔开启后
        public const string UV_KEY_LOCK_LOCKED = "Lock"; //钥匙锁（锁住状态）
        public const string UV_KEY_LOCK_UNLOCKED = "Lock_black"; //钥匙锁（解开状态）
        public const string UV_ARROW = "Pointer";
        public const string UV_ARROW_LIGHT = "pointer_light";
        public const string UV_CHEST_DOOR_UP = "Door1";//上端宝箱
        public const string UV_CHEST_DOOR_DOWN = "Door2";//下端宝箱
        public const string UV_CHEST_BACK = "chest_back";//宝箱底面
        public const string UV_GIRL = "Wheelgame_girl1";//托比亚
        public const string UV_BANNER_UP = "banner_up";
        public const string UV_BANNER_DOWN = "banner_down";
        public const string UV_BANNER_CENTER = "banner_center";
        public const string UV_GEM_SPIN_BUTTON = "gem_spin_button";
        public const string UV_TOKEN_SPIN_BUTTON = "token_spin_button";
        public const string UV_SPIN_BUTTON = "spin_button";
        public const string UV_STOP_BUTTON = "stop_button";
        public const string UV_CIRCLE = "rolling_circle";
        public const string UV_SQUARE_BLACK = "square_black";

        private Dictionary<string, Rect> name2Uv = new Dictionary<string, Rect>();
        private Dictionary<string, Vector2> name2Size = new Dictionary<string, Vector2>();

        #region 动态加模式、头像、动态加转盘

        /// <summary>
        /// Hero types 2 to 5 have an avatar image; any other type makes the layout fall back to the
        /// built-in girl UV.
        /// </summary>
        public static readonly Dictionary<int, string> heroTypes = new Dictionary<int, string>
        {
            {2, "wheel_avatar_gandalf" },
            {3, "wheel_avatar_thorin" },
            {4, "wheel_avatar_bard" },
            {5, "wheel_avatar_thranduil" },
        };

        /// <summary>
        /// Avatar offsets per hero type; the keys must match heroTypes, because the layout reads
        /// this table with each key found there.
        /// </summary>
        public static readonly Dictionary<int, Vector2> heroPos = new Dictionary<int, Vector2>
        {
            {2, new Vector2(130, 280)},
            {3, new Vector2(65, 230)},
            {4, new Vector2(30, 280)},
            {5, new Vector2(65, 230)},
        };

        /// <summary>
        /// Only types 2, 3 and 4 have a table image; any other type keeps the default table UV.
        /// </summary>
        public static readonly Dictionary<int, string> tableTypes = new Dictionary<int, string>
        {
            {2, "Orange_table" },
            {3, "Green_table" },
            {4, "Blue_table" },
        };
        #endregion

        public void AddUv(string name, Rect uv)
        {
            AddUv(name, uv, 0f);
        }

        public void AddUv(string name, Rect uv, float edge)
        {
            // A nonzero edge shrinks the rect inward on all four sides: (0.1, 0.2, 0.3, 0.4) with
            // edge 0.01 becomes (0.11, 0.21, 0.28, 0.38).
            if (edge != 0f)
            {
                var temp = new Rect(uv.left + edge, uv.top + edge, uv.width - edge * 2, uv.height - edge * 2);
                name2Uv[name] = temp;
            }
            else
            {
                name2Uv[name] = uv;
            }
        }

        public void AddSize(string name, Vector2 size)
        {
            name2Size[name] = size;
        }

        public Rect GetUv(string name)
        {
            var uv = new Rect();
            // TryGetValue leaves the default value for a missing name, so an unknown name yields
            // an empty Rect rather than an exception.
            name2Uv.TryGetValue(name, out uv);
            return uv;
        }

        public Vector2 GetSize(string name)
        {
            var size = Vector2.zero;
            name2Size.TryGetValue(name, out size);
            return size;
        }
    }
}
