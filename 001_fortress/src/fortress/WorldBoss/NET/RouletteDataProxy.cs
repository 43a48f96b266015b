namespace fortress.WorldBoss.NET
{
    /// <summary>
    /// How the server numbers the world boss wheel's bonuses (a sector's rewardType): more attack
    /// or life for the player's troops, less attack or life for the boss.
    /// </summary>
    public class RouletteDataProxy
    {
        public static class RangeResult
        {
            public const int Attack = 1;
            public const int Life = 2;
            public const int DeAttack = 3;
            public const int DeLife = 4;
        }
    }
}
