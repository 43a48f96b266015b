using System;
using fortress;

public static class TimeFormatHelper{
	/// <summary>
	/// Returns a rough description of the input time in its largest non-zero unit.
	///
	/// For example, input time 135000s returns "1 Days".
	/// Less than a minute returns "1 Minutes"; zero returns an empty string.
	///
	/// </summary>
	public static string timeFormatStrAbout(long ut) {
		// ut counts seconds. Negative values fail every check and give an empty string.
		TimeSpan ts = new TimeSpan(ut * TimeSpan.TicksPerSecond);
		if(ts.Days>0){
			return ts.Days + " " + Data.getArString("Common.Days");
		}else if(ts.Hours>0){
			return ts.Hours + " " + Data.getArString("Common.Hours");
		}else if(ts.Minutes>0){
			return ts.Minutes + " " + Data.getArString("Common.Minutes");
		}else if(ts.Seconds>0){
			// Anything under a minute is rounded up to one minute.
			return "1 " + Data.getArString("Common.Minutes");
		}else {
			return string.Empty;
		}
	}
	
	/// <summary>
	///  24 HOURS, 12 AM and 13:35, should show so
	///  if it have Second ,not show Second
	/// </summary>
	public static string HourTime24WithoutSecond(long ut){
		string str =null ;
		System.DateTime startTime =new System.DateTime (1970,1,1);
		// ut is seconds since the Unix epoch. ToLocalTime treats this unspecified-kind value as
		// UTC.
		System.DateTime endTime =  startTime.AddSeconds(ut);
		if(Data.TimeKind=="local"){
			str =endTime.ToLocalTime().ToString("HH:mm");
		}else{
			str = endTime.ToString("HH:mm");
		}	
		return str;
	}
}
