/*
 * Shows a jewel's icon by naming the label's tile after it.
 */
using UnityEngine;
using fortress.Models.Jewel;

[System.Serializable]
public class JewelIconLabel : Label
{
	public virtual void SetJewelData(JewelData jewelData){
		tile.name = jewelData.icon;
	}
}
