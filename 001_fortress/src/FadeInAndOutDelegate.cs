using System.Collections;

/// <summary>
/// Told by a FadeInAndOut when its fade-out starts and when it has finished, with the effect's
/// userData.
/// </summary>
public interface FadeInAndOutDelegate {
    void OnFadeOutStart(FadeInAndOut fadeInAndOut, Hashtable userData) {
    }

    void OnFadeOutFinish(FadeInAndOut fadeInAndOut, Hashtable userData);
}
