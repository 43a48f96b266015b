/*
 * Label that draws the current GUI tooltip in its rect, then clears it so it shows once.
 */
using System;
using UnityEngine;
[Serializable]
public class Tip : Label
{
	public override int Draw()
    {        
        if (GUI.tooltip == null || GUI.tooltip == string.Empty)
        {            
            return -1;
        }
        GUI.Label(rect, GUI.tooltip, mystyle);
        GUI.tooltip = string.Empty;
        return -1;
    }
	
}
