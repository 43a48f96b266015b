using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lights up the renderers of an object and lets them go back: over fadeInTime seconds their
/// "_Color" goes from its own value to highlightColor, then over fadeOutTime seconds back again.
/// The owner calls Update each frame until finished(); myDelegate hears of the fade-out's start
/// and end.
/// </summary>
public class FadeInAndOut {
    public FadeInAndOutDelegate myDelegate;
    public Hashtable userData;
    public string tag;
    public float fadeInTime = 0.15f;
    public float fadeOutTime = 0.3f;
    public Color highlightColor = new Color(1f, 1f, 0.6f, 1f);

    private const int STATE_NONE = 0;
    private const int STATE_FADE_IN = 1;
    private const int STATE_FADE_OUT = 2;

    private int state = STATE_NONE;
    private float timer;
    private readonly List<Material> materials = new List<Material>();
    private readonly List<Color> originalColors = new List<Color>();

    public void StartEffect(GameObject obj) {
        addGameObject(obj, obj);
    }

    /// <summary>
    /// Starts the effect again on the renderers of obj and of root and all below them; an effect
    /// still running first gives its objects their colours back.
    /// </summary>
    public void addGameObject(GameObject obj, GameObject root) {
        Restore();
        materials.Clear();
        originalColors.Clear();
        Collect(obj);
        if (root != obj) {
            Collect(root);
        }
        timer = 0f;
        state = STATE_FADE_IN;
    }

    public bool finished() {
        return state == STATE_NONE;
    }

    public void Update() {
        if (state == STATE_NONE) {
            return;
        }
        timer += Time.deltaTime;
        if (state == STATE_FADE_IN) {
            float t = fadeInTime > 0f ? Mathf.Clamp01(timer / fadeInTime) : 1f;
            Apply(t);
            if (t >= 1f) {
                state = STATE_FADE_OUT;
                timer = 0f;
                if (myDelegate != null) {
                    myDelegate.OnFadeOutStart(this, userData);
                }
            }
        } else {
            float t = fadeOutTime > 0f ? Mathf.Clamp01(timer / fadeOutTime) : 1f;
            Apply(1f - t);
            if (t >= 1f) {
                Restore();
                state = STATE_NONE;
                if (myDelegate != null) {
                    myDelegate.OnFadeOutFinish(this, userData);
                }
            }
        }
    }

    private void Collect(GameObject obj) {
        if (obj == null) {
            return;
        }
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>()) {
            Material material = renderer.material;
            if (!materials.Contains(material)) {
                materials.Add(material);
                originalColors.Add(material.GetColor("_Color"));
            }
        }
    }

    // t 0 gives each material its own colour, t 1 the highlight colour.
    private void Apply(float t) {
        for (int i = 0; i < materials.Count; i++) {
            if (materials[i] != null) {
                materials[i].SetColor("_Color", Color.Lerp(originalColors[i], highlightColor, t));
            }
        }
    }

    private void Restore() {
        if (state != STATE_NONE) {
            Apply(0f);
        }
    }
}
