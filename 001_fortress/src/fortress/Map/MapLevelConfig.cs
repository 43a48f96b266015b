/*
 * JSON-mapped set of LevelConfig entries keyed by string under levelConfigMap.
 */
namespace fortress.Map
{
	[System.Serializable]
	[JsonFx.Json.JsonName("MapLevelConfig")]
	public class MapLevelConfig
	{
		[JsonFx.Json.JsonName("levelConfigMap")]
		public System.Collections.Generic.Dictionary<string, LevelConfig> levelConfigMap;
	}
}
