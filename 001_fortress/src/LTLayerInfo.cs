/*
 * Holds serializable per-layer settings: name, hash, Unity layer, sorting order and name, z offset
 * and tile pile order.
 */
using UnityEngine;

[System.Serializable]
public class LTLayerInfo
{
	public string name;
	public int hash;
	public int unityLayer;
	public int sortingOrder;
	public float z = 0.1f;
	public string sortingLayerName = string.Empty;
	public LTTilePileOrder tilePileOrder = LTTilePileOrder.DscWithY;
	
	public LTLayerInfo()
	{
		this.unityLayer = 0;
	}
}
