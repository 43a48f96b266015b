/*
 * Decides whether the day-night effect is on by combining a server flag with a player choice
 * stored in PlayerPrefs. Once a stored choice exists it overrides the server flag. Init must run
 * to read that choice; until then the server flag alone counts.
 */
using UnityEngine;

namespace fortress.Map
{
	public static class DayNightSwitch
	{
		private const string PLAYER_PREF_NAME = "DayNightSettings";

		private static bool playerPrefSetted = false;

		private static bool enabledByPref = true;

		private static bool enabledByServer = true;

		public static bool IsEnabled
		{
			get
			{
				if (!DayNightSwitch.playerPrefSetted)
				{
					return DayNightSwitch.enabledByServer;
				}
				return DayNightSwitch.enabledByPref;
			}
		}

		public static void UpdateByServer(bool enabled)
		{
			DayNightSwitch.enabledByServer = enabled;
		}

		public static void SetPlayerPref(bool enabled)
		{
			PlayerPrefs.SetInt("DayNightSettings", enabled ? 1 : 0);
			DayNightSwitch.Init();
			// Only disabling reaches into the city scene to switch off its MapDayNightAlternation
			// component at once; enabling just updates the stored choice.
			if (!enabled)
			{
				IBuildingController buildingController = SingletonCS<LevelControllerManager>.Instance.GetLevelController(GameMainCS.CITY_SCENCE_LEVEL) as IBuildingController;
				if (buildingController != null && null != buildingController.GetMapInstance())
				{
					MapDayNightAlternation dayNightAlternation = buildingController.GetMapInstance().GetComponent<MapDayNightAlternation>();
					if (null != dayNightAlternation)
					{
						dayNightAlternation.enabled = enabled;
					}
				}
			}
		}

		public static void Init()
		{
			if (PlayerPrefs.HasKey("DayNightSettings"))
			{
				DayNightSwitch.playerPrefSetted = true;
				// The default of 1 is never used here, because HasKey has already confirmed the
				// key exists.
				DayNightSwitch.enabledByPref = (PlayerPrefs.GetInt("DayNightSettings", 1) == 1);
			}
			else
			{
				DayNightSwitch.playerPrefSetted = false;
			}
		}
	}
}
