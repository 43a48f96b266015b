/*
 * JSON-mapped root holding map level configs keyed by string under ConfigList.
 */
namespace fortress.Map
{
	[System.Serializable]
	[JsonFx.Json.JsonName("CityMapConfig")]
	public class CityMapConfig
	{
		[JsonFx.Json.JsonName("ConfigList")]
		public System.Collections.Generic.Dictionary<string, MapLevelConfig> configList;
	}
}
