/// <summary>
/// The four facings of a map actor, in clockwise turning order (LTActor.ChangeToRandomDir steps
/// one either way and wraps around 0..3).
/// </summary>
public enum LTActorDir {
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
}
