using System.Collections.Generic;

namespace fortress
{
    /// <summary>
    /// The player's glory buffs from the seed ("gloryBuffs": entries of type, buffId, percent,
    /// endTime and isTemp), looked up by the old buff ids that the buff bar shows them under.
    /// </summary>
    public static class GloryBuff
    {
        /// <summary>
        /// A buff that ends further ahead than this (in seconds) is shown as temporary, not with a
        /// countdown.
        /// </summary>
        public const long MaxGloryBuffShowTime = 365L * 24 * 3600;

        private static List<GloryBuffItem> buffs = new List<GloryBuffItem>();

        public static void UpdateData(HashObject gloryBuffs)
        {
            buffs = new List<GloryBuffItem>();
            object[] entries = Global.GetObjectValues(gloryBuffs);
            if (entries == null) {
                return;
            }
            foreach (object entry in entries) {
                HashObject data = entry as HashObject;
                if (data != null) {
                    buffs.Add(new GloryBuffItem(data));
                }
            }
        }

        /// <summary>
        /// The glory buff type that an old buff id stands for (attack, life and the two debuffs);
        /// 0 for any other id.
        /// </summary>
        private static GloryBuffType TypeOfLegacyBuffId(int legacyBuffId)
        {
            switch (legacyBuffId) {
                case ItemIds.STAMINA_CONST: return GloryBuffType.Atk;
                case ItemIds.CASTLE_DEFENSE_CONST: return GloryBuffType.Life;
                case ItemIds.REDUCE_STAMINA_CONST: return GloryBuffType.FoeAtk;
                case ItemIds.REDUCE_CASTLE_DEF_CONST: return GloryBuffType.FoeLife;
                default: return 0;
            }
        }

        public static List<GloryBuffItem> GetBuffList(int legacyBuffId)
        {
            GloryBuffType type = TypeOfLegacyBuffId(legacyBuffId);
            return buffs.FindAll(b => type != 0 && b.type == type);
        }

        /// <summary>
        /// The earliest end among the timed buffs of the id still running; 0 when none runs.
        /// </summary>
        public static long GetExpireTimeByLegacyBuffId(int legacyBuffId)
        {
            long now = GameMainCS.unixtime();
            long expire = 0;
            foreach (GloryBuffItem b in GetBuffList(legacyBuffId)) {
                if (b.endTime > now && (expire == 0 || b.endTime < expire)) {
                    expire = b.endTime;
                }
            }
            return expire;
        }

        /// <summary>
        /// The percents of the id's buffs that count at the time now, added up.
        /// </summary>
        public static int GetTotalBoostByLegacyBuffId(int legacyBuffId, long now)
        {
            int total = 0;
            foreach (GloryBuffItem b in GetBuffList(legacyBuffId)) {
                if (b.IsActive(now)) {
                    total += b.boostPercent;
                }
            }
            return total;
        }

        public static bool HasTempBuff(int legacyBuffId)
        {
            return GetBuffList(legacyBuffId).Exists(b => b.isTemp == 1);
        }

        /// <summary>
        /// The icon of the buff bar entry the id stands for.
        /// </summary>
        public static string GetIconName(int legacyBuffId)
        {
            switch (TypeOfLegacyBuffId(legacyBuffId)) {
                case GloryBuffType.Atk: return "buff_icon_attack";
                case GloryBuffType.Life: return "buff_icon_defend";
                case GloryBuffType.FoeAtk: return "i" + ItemIds.REDUCE_STAMINA_CONST;
                case GloryBuffType.FoeLife: return "i" + ItemIds.REDUCE_CASTLE_DEF_CONST;
                default: return "buff_icon_glory";
            }
        }
    }
}
