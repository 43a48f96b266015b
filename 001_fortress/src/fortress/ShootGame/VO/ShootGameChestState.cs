/*
 * Names five internal chest states with explicit values from 0 to 4.
 */
namespace fortress.ShootGame.VO
{
    enum ShootGameChestState
    {
        Closed = 0,
        Actived = 1,
        Hit = 2,
        ShowReward = 3,
        Normal = 4
    }
}
