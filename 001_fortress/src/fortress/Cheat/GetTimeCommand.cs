/*
 * Reports time for debugging. With a true argument it gives two raw unix times, from the game and
 * from the device; otherwise it gives the game's unix time formatted as a date.
 */
using System;

namespace fortress.Cheat
{
	public class GetTimeCommand : IChatCheatCommand
	{
		public GetTimeCommand()
		{
		}
		
		#region IChatCheatCommand implementation
		
		public string Excute (string arguments)
		{
			bool localTime = false;
			
			// If the argument doesn't parse, the FormatException is swallowed and localTime stays
			// false, so the formatted form is shown.
			try
			{
				localTime = Global.ToBool (arguments);
			}
			catch(FormatException)
			{}
			
			System.DateTime dateTime = new System.DateTime (1970, 1, 1, 0, 0, 0);
			
			if(localTime)
			{
				return
					"UnixTime stamp is " + GameMainCS.unixtime() + " Device Time is " + GameMainCS.unixTimeFromSystem();
			}
			else
			{
				return "Time converted from unixtime is " + Global.DateTime24 (GameMainCS.unixtime());
			}
		}
		
		#endregion
	}
}
