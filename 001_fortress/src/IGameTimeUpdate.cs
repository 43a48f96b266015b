/// <summary>
/// Something that follows the game clock: GameTimeUpdateController calls it with the game time
/// (unix seconds) on each tick while it is registered.
/// </summary>
public interface IGameTimeUpdate
{
    void OnUpdateGameTime(long gameTime);
}
