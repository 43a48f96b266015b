/*
 * A Button whose Draw tints the base drawing black at malpha opacity; Init is left empty.
 */
using UnityEngine;

/**
* 透明按钮
 * 
*/
[System.Serializable]
public class TouchAreaButton :Button
{
    public TouchAreaButton()
    {
        this.malpha = 0.4f;
    }
    public override void Init()
    {
	}
    public float malpha = 0.4f;
    public override int Draw() {
        Color temp = GUI.color;
        GUI.color = new Color(0, 0, 0, malpha);
        base.Draw();
        // Restores the saved color so later GUI calls are not tinted.
        GUI.color = temp;
        return 0;
	}
}
