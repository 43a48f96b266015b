namespace fortress.WorldBoss
{
    /// <summary>
    /// The world boss's bonus wheel as the server gives it (WorldBossEventData's "buff" slices).
    /// </summary>
    public class RouletteDataProxy
    {
        /// <summary>
        /// The boost a slice gives (RouletteData.rewardType), numbered as the gear skills' effects
        /// (Constant.GearSkillType) whose icons the slices show: more attack or life for the
        /// player's troops, less attack or life for the boss.
        /// </summary>
        public static class RangeResult
        {
            public const int Attack = Constant.GearSkillType.Attack;
            public const int Life = Constant.GearSkillType.Life;
            public const int DeAttack = Constant.GearSkillType.DeAttack;
            public const int DeLife = Constant.GearSkillType.DeLife;
        }
    }
}
