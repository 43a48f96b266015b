/*
 * Fades the alpha of each material on this object's renderer over time. Start copies the
 * renderer's materials into a list, fixes the color to white, and picks a starting alpha and a
 * per-second speed from MyDirection and the matching time. Update then moves the alpha by frame
 * time times that speed and writes the color to "_Color" on every material in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FadeSpriteAction : MonoBehaviour {
    public enum Direction {
        fadein,
        fadeout,
        fadeinout,
        fadeoutin
    };
    public Direction MyDirection;
    public float InTime;
    public float OutTime;
    public float InOutTime;

    Material[] m_mats;
    List<Material> m_matList;

    Color curColor;
    float curAlpha;
    float m_speed;

    // Use this for initialization
    void Start () {
        // Renderer.materials gives this renderer its own material instances, so the color writes
        // below affect only this object.
        m_mats = this.gameObject.renderer.materials;
        m_matList = new List<Material>();
        if(m_mats != null) {
            for (int i=0;i< m_mats.Length;i++) {
                m_matList.Add(m_mats[i]);
            }
        }

        curColor = Color.white;

        switch (MyDirection) {
            case Direction.fadein:
                curAlpha = 0.0f;
                if (InTime > 0.0f) {
                    // InTime 2 gives m_speed 0.5, so alpha goes 0, 0.5, 1 over two seconds of
                    // Update; InTime 0 or less leaves m_speed 0 and the alpha never moves.
                    m_speed =  1.0f / InTime;    
                }
                break;
            case Direction.fadeout:
                curAlpha = 1.0f;
                if (OutTime > 0.0f) {
                    m_speed = 1.0f / OutTime;
                }
                break;
            case Direction.fadeinout:
                // Update makes no change in this case, so the alpha stays 0.
                curAlpha = 0.0f;
                break;
        }
    }
	
	// Update is called once per frame
	void Update () {
        switch (MyDirection) {
            case Direction.fadein:
                curAlpha += Time.deltaTime * m_speed;
                break;
            case Direction.fadeout:
                curAlpha -= Time.deltaTime * m_speed;
                break;
            case Direction.fadeinout:
                break;
        }

        // Only alpha varies; RGB stays at white's 1, 1, 1.
        curColor.a = curAlpha;

        foreach (var tmpMaterial in m_matList) {
            tmpMaterial.SetColor("_Color", curColor);
        }
    }
}
