/*
 * Writes a non-public numeric field on the current map's day-night component from "name value"
 * arguments. It reports success, or returns null on bad arguments, a missing map or component, or
 * an unsupported field.
 */
using fortress.Map;

namespace fortress.Cheat
{
	public class DayNightSetValueCommand : AccessValueByReflectionCommand
	{
		public DayNightSetValueCommand ()
		{
		}
	
		#region DayNightSetValueCommand implementation
		
		public override string Excute (string arguments)
		{
			// The text is split on single spaces, so it needs exactly one. "speed 2" works, but
			// "speed  2" gives three parts and is rejected.
			string[] argv = arguments.Split(new char[]{' '});
			
			if(argv.Length != 2)
			{
				return null;
			}
			
			Map.IBuildingController buildingController = SingletonCS<LevelControllerManager>.Instance.currentLevelController as Map.IBuildingController;
			if(buildingController != null && buildingController.GetMapInstance() != null)
			{
				MapDayNightAlternation dayNight = buildingController.GetMapInstance().GetComponent<MapDayNightAlternation>();
				if(dayNight != null)
				{
					if(SetNonPublicValue(dayNight, typeof(MapDayNightAlternation), argv[0], argv[1]))
					{
						return string.Format("{0} set to {1}", argv[0], argv[1]);
					}
				}
			}
			return null;
		}
		#endregion
	}
}
