/*
 * Glory buff kinds are numbered from 1: Atk 1, Life 2, FoeAtk 3, FoeLife 4.
 */
namespace fortress
{
    public enum GloryBuffType
    {
        Atk = 1,
        Life,
        FoeAtk,
        FoeLife
    }
}
