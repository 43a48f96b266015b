/*
 * Turns the current map's day-night component on or off using the parsed argument. It returns a
 * confirmation, or null if the level, map or component is missing.
 */
using UnityEngine;
using fortress.Map;

namespace fortress.Cheat
{
	public class EnableMapDayNightCommand : IChatCheatCommand
	{
		public EnableMapDayNightCommand ()
		{
		}
	
		#region IChatCheatCommand implementation
		public string Excute (string arguments)
		{
			bool enable = Global.ToBool(arguments);
			Map.IBuildingController buildingController = SingletonCS<LevelControllerManager>.Instance.currentLevelController as Map.IBuildingController;
			if(buildingController != null && buildingController.GetMapInstance() != null)
			{
				MapDayNightAlternation dayNight = buildingController.GetMapInstance().GetComponent<MapDayNightAlternation>();
				if(dayNight != null)
				{
					// A disabled component no longer receives Update calls, so the day-night cycle
					// pauses until it is enabled again.
					dayNight.enabled = enable;
					return string.Format("DayNight component set to {0}", enable);
				}
			}
			return null;
		}
		#endregion
	}
}
