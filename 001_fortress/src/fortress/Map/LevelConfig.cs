/*
 * JSON-mapped settings for one level: scene id, resource OTA bundle name, and background music
 * file with its OTA bundle.
 */
namespace fortress.Map
{
	[System.Serializable]
	[JsonFx.Json.JsonName("LevelConfig")]
	public class LevelConfig
	{
		[JsonFx.Json.JsonName("sceneId")]
		public int sceneId;

		[JsonFx.Json.JsonName("resourceOtaBundleName")]
		public string resourceOtaBundleName;

		[JsonFx.Json.JsonName("BgmFileName")]
		public string BgmFileName;

		[JsonFx.Json.JsonName("BgmOtaBundleName")]
		public string BgmOtaBundleName;
	}
}
