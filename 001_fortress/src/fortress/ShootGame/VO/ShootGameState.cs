/*
 * Names five internal game states with explicit values from 0 to 4.
 */
namespace fortress.ShootGame.VO
{
    enum ShootGameState
    {
        NotStart = 0,
        Playing = 1,
        Shooting = 2,
        WaitReward = 3,
        GainReward = 4
    }
}
