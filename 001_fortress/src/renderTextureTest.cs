using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The moon of the moon rune page, drawn in showRect. In disScale mode it only shows the moon.
/// In phase1Reward mode the player rubs the moon: once the drag inside it has covered
/// eraseDistance pixels, the cover scales away over disScaleTime seconds and disScaleEnd is set.
/// In phase2 mode the player traces the rune: points are the nodes of a 3x3 grid (1 to 9, row by
/// row) to pass through in order; a wrong node starts the trace again, and a full trace scales
/// the cover away the same way. The rune's path flashes as a hint every PathFLashInterval seconds.
/// </summary>
public class renderTextureTest : MonoBehaviour {
    public enum ShowMode {
        disScale,
        phase1Reward,
        phase2
    }

    public enum MoonModelShowState {
        none,
        complete,
        unableToComplete
    }

    public static float PathFLashInterval = 3f;
    public static float PathFlashTime = 0.5f;

    public GameObject MoonGroup;
    public Texture moonTexture;
    public Texture coverTexture;
    public Texture nodeTexture;
    public Rect showRect = new Rect(120f, 200f, 400f, 400f);
    public float nodeSize = 48f;
    public float eraseDistance = 1200f;
    public float disScaleTime = 1f;

    [System.NonSerialized]
    public ShowMode mode = ShowMode.disScale;
    [System.NonSerialized]
    public bool disScaleEnd;
    [System.NonSerialized]
    public MoonModelShowState MoonModelState = MoonModelShowState.none;

    private int[] points = new int[0];
    private Color phase2Color = Color.white;
    private float erased;
    private int traced;
    private bool dragging;
    private Vector2 lastDrag;
    private float coverScale = 1f;
    private bool scalingAway;
    private float flashTimer;
    private readonly List<Vector2> trail = new List<Vector2>();

    public void UpdateMode(ShowMode newMode) {
        mode = newMode;
        disScaleEnd = false;
        scalingAway = false;
        coverScale = 1f;
        erased = 0f;
        traced = 0;
        dragging = false;
        flashTimer = 0f;
        trail.Clear();
        if (newMode == ShowMode.disScale) {
            MoonModelState = MoonModelShowState.none;
        }
    }

    public void SetPoints(int[] newPoints) {
        points = newPoints != null ? newPoints : new int[0];
        traced = 0;
    }

    public void SetPhase2Color(Color color) {
        phase2Color = color;
    }

    /// <summary>
    /// The moon model's long phase 1 animation is taken as played.
    /// </summary>
    public void SkipPhase1FullAnim() {
        MoonModelState = MoonModelShowState.complete;
    }

    void Update() {
        flashTimer += Time.deltaTime;
        if (flashTimer > PathFLashInterval + PathFlashTime) {
            flashTimer = 0f;
        }
        if (scalingAway && !disScaleEnd) {
            coverScale -= disScaleTime > 0f ? Time.deltaTime / disScaleTime : 1f;
            if (coverScale <= 0f) {
                coverScale = 0f;
                disScaleEnd = true;
            }
        }
    }

    /// <summary>
    /// Draws the moon, the cover (scaled about its centre while it goes away) and, in phase2, the
    /// nodes of the rune: the traced ones in the rune's colour, the others while the hint flashes.
    /// </summary>
    public void Draw() {
        if (moonTexture != null) {
            GUI.DrawTexture(showRect, moonTexture);
        }
        if (mode == ShowMode.disScale || disScaleEnd) {
            return;
        }
        if (coverTexture != null) {
            float w = showRect.width * coverScale;
            float h = showRect.height * coverScale;
            GUI.DrawTexture(new Rect(showRect.center.x - w / 2, showRect.center.y - h / 2, w, h), coverTexture);
        }
        if (mode == ShowMode.phase2 && nodeTexture != null) {
            Color old = GUI.color;
            bool hint = flashTimer >= PathFLashInterval;
            for (int i = 0; i < points.Length; i++) {
                if (i < traced || hint) {
                    GUI.color = i < traced ? phase2Color : new Color(phase2Color.r, phase2Color.g, phase2Color.b, 0.5f);
                    GUI.DrawTexture(NodeRect(points[i]), nodeTexture);
                }
            }
            GUI.color = old;
        }
    }

    /// <summary>
    /// Takes the player's gesture on the moon and draws its trail.
    /// </summary>
    public void DrawEffect() {
        Event e = Event.current;
        if (mode != ShowMode.disScale && !scalingAway) {
            if (e.type == EventType.MouseDown && showRect.Contains(e.mousePosition)) {
                dragging = true;
                lastDrag = e.mousePosition;
                trail.Clear();
                trail.Add(lastDrag);
                Touch(lastDrag);
            } else if (e.type == EventType.MouseDrag && dragging) {
                erased += Vector2.Distance(lastDrag, e.mousePosition);
                lastDrag = e.mousePosition;
                trail.Add(lastDrag);
                Touch(lastDrag);
            } else if (e.type == EventType.MouseUp) {
                dragging = false;
                trail.Clear();
            }
        }
        if (e.type == EventType.Repaint && nodeTexture != null) {
            Color old = GUI.color;
            GUI.color = phase2Color;
            foreach (Vector2 p in trail) {
                GUI.DrawTexture(new Rect(p.x - nodeSize / 4, p.y - nodeSize / 4, nodeSize / 2, nodeSize / 2), nodeTexture);
            }
            GUI.color = old;
        }
    }

    // A point of the gesture: rubbing in phase1Reward, the next node of the rune in phase2.
    private void Touch(Vector2 p) {
        if (mode == ShowMode.phase1Reward) {
            if (erased >= eraseDistance) {
                scalingAway = true;
            }
            return;
        }
        for (int node = 1; node <= 9; node++) {
            if (!NodeRect(node).Contains(p)) {
                continue;
            }
            if (traced < points.Length && points[traced] == node) {
                traced++;
                if (traced == points.Length) {
                    scalingAway = true;
                }
            } else if (traced == 0 || points[traced - 1] != node) {
                traced = 0;
            }
        }
    }

    // Node 1 is the top left of the 3x3 grid over showRect, 9 the bottom right.
    private Rect NodeRect(int node) {
        int col = (node - 1) % 3;
        int row = (node - 1) / 3;
        float x = showRect.x + showRect.width * (col + 0.5f) / 3f;
        float y = showRect.y + showRect.height * (row + 0.5f) / 3f;
        return new Rect(x - nodeSize / 2, y - nodeSize / 2, nodeSize, nodeSize);
    }
}
