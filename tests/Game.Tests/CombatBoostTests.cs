using Xunit;

// The battle boost and debuff figures that the march and combat screens show.
public class CombatBoostTests
{
    [Fact]
    public void TimersCountOnlyBeforeTheirExpiryAndStack()
    {
        var calc = new CombatBoostCalculator { attackDebuff = 10, AtkDebuff50 = 100, AtkDebuff100 = 50, AtkDebuff200 = 101 };
        Assert.Equal(260f, calc.GetAttackDebuff(50));
        Assert.Equal(10f, calc.GetAttackDebuff(101));
    }
}
