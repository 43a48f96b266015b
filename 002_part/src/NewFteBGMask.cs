/*
 * Draws one mask label in the element's screen rectangle, recalculating that rectangle on every
 * visible draw; when hidden nothing is drawn, and Update does nothing.
 */
using UnityEngine;

[System.Serializable]	
public class NewFteBGMask : UIObject
{
	public Label maskLabel;
	public override void Init(){
		base.Init();
		InitVariables();
	}
	
	private void InitVariables()
	{
	}
	
	public override int Draw(){
		if(!visible)
        {
		}
		else
		{
        base.prot_calcScreenRect();
        GUI.BeginGroup( rect );
		maskLabel.Draw();
		GUI.EndGroup();
		
		}
		return 0;
	}

	public override void Update(){
		
	}
	
	public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
    }
}
