/*
 * Reports a non-public field of the day-night component on the current level's map, with the whole
 * argument string used as the field name. It returns null if the level isn't a building
 * controller, or if it has no map, no component, or no such field.
 */
using fortress.Map;

namespace fortress.Cheat
{
	public class DayNightGetValueCommand : AccessValueByReflectionCommand
	{
		public DayNightGetValueCommand ()
		{
			
		}
		
		#region DayNightGetValueCommand implementation
		public override string Excute (string arguments)
		{
			Map.IBuildingController buildingController = SingletonCS<LevelControllerManager>.Instance.currentLevelController as Map.IBuildingController;
			if(buildingController != null && buildingController.GetMapInstance() != null)
			{
				MapDayNightAlternation dayNight = buildingController.GetMapInstance().GetComponent<MapDayNightAlternation>();
				if(dayNight != null)
				{
					// A field that currently holds null also yields no reply, the same as a
					// missing field.
					object value = GetNonPublicValue(dayNight, typeof(MapDayNightAlternation), arguments);
					
					if(value != null)
					{
						return string.Format("Value of {0} is {1}", arguments, value);
					}
				}
			}
			return null;
		}
		#endregion
	}
}
