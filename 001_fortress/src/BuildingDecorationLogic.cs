using System;
using fortress;
using fortress.Map;
using fortress.Views.Common;

public enum BuildingDecorationType
{
	Lighting,
	Texture,
	Universal,
	TextureChoose,
	ROUNDTOWER
};

public class BuildingDecorationInfo
{
	public BuildingDecorationType Type = BuildingDecorationType.Lighting;

	public int slotId;
	public int buildingId;
	public int buildingType;
	public int cityId;
	public int priority;
	public string textureName;

	/// <summary>
	/// Key built from city and slot, e.g. city 2 slot 7 gives "c2_s7"; unique per slot within a
	/// city.
	/// </summary>
	public string DecrationId {
		get {
			return string.Format ("c{0}_s{1}", cityId, slotId);
		}
	}
};
