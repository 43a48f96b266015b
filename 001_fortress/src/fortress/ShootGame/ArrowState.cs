/*
 * Names three arrow states, numbered 0 to 2: waiting, flying and hit.
 */
namespace fortress.ShootGame
{
    public enum ArrowState
    {
        WaitForShoot = 0,
        Flying = 1,
        Hit = 2,
    }
}
