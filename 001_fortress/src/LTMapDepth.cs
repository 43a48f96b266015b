/// <summary>
/// Holds z depths; building depth is 200 plus twice y, so y=10 gives 220.
/// </summary>
public static class LTMapDepth {
	public const float CAMERA_Z = -10f;
	public const float BUILDING_Z = 200f;
	public const float MAP_Z = 300f;

	public const float LEVEL_Z_OFFSET = -10f;

	public static float GetBuildingDepth(float y){
		return BUILDING_Z + (y * 2f);
	}
}
