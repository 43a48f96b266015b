using UnityEngine;

namespace fortress
{
	/// <summary>
	/// Holds static settings only, and the private constructor blocks instances.
	/// </summary>
	public class BuildSetting 
	{
		protected BuildSetting()
		{
			
		}
	
		public static readonly int INTERNAL_VERSION = 0;
		public static readonly int DEBUG_MODE = 0;
		
		public static readonly string CLIENT_VERSION = "13.0.1";
		
		public static readonly string[] ANDROID_CATES = {"0","1","2"};
		
		public static readonly string ANDROID_PUBLISH_VERSION = "Google";
	}
}
