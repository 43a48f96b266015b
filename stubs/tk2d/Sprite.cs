// Stand-in for the 2D sprite plug-in: sprites, sprite animators, text meshes and the plug-in's helpers.
// Nothing is drawn: components keep their collection, sprite and text.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
    public tk2dSpriteCollectionData Collection { get; set; }
    public int spriteId { get; set; }

    public void SetSprite(int newSpriteId) => spriteId = newSpriteId;
}

// A named run of sprite ids shown at fps frames a second, once or looping.
public class tk2dSpriteAnimationClip {
    public string name = "";
    public int[] frames = new int[0];
    public float fps = 30f;
    public bool loop = true;
}

// Plays clips on the tk2dSprite of its object; the frame moves on with the engine's frames.
public class tk2dSpriteAnimator : MonoBehaviour {
    public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
    public tk2dSpriteAnimationClip CurrentClip { get; private set; }
    public bool IsPlaying { get; private set; }
    float time;

    // Starts the named clip from its first frame, unless it is already playing.
    public void Play(string clipName) {
        var clip = clips.Find(c => c.name == clipName);
        if (clip == null) {
            Debug.LogError($"tk2dSpriteAnimator {name}: no clip '{clipName}'");
            return;
        }
        if (IsPlaying && clip == CurrentClip) return;
        CurrentClip = clip;
        IsPlaying = true;
        time = 0f;
        Show(0);
    }

    void Update() {
        if (!IsPlaying || CurrentClip.frames.Length == 0) return;
        time += Time.deltaTime;
        int frame = (int)(time * CurrentClip.fps), count = CurrentClip.frames.Length;
        if (CurrentClip.loop) frame %= count;
        else if (frame >= count) {
            frame = count - 1;
            IsPlaying = false;
        }
        Show(frame);
    }

    void Show(int frame) {
        var sprite = GetComponent<tk2dSprite>();
        if (sprite != null && frame < CurrentClip.frames.Length) sprite.SetSprite(CurrentClip.frames[frame]);
    }
}

public class tk2dTextMesh : MonoBehaviour {
    public string text { get; set; } = "";
}

public static class tk2dUtil {
    public static Mesh CreateMesh() => new Mesh();
    public static GameObject CreateGameObject(string name) => new GameObject(name);
    public static T AddComponent<T>(GameObject go) where T : Component => go.AddComponent<T>();
    public static void DestroyImmediate(Object obj) => Object.DestroyImmediate(obj);
    public static void SetTransformParent(Transform t, Transform parent) => t.parent = parent;
}
