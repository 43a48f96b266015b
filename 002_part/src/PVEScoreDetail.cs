using System;

/// <summary>
/// The values a campaign level's score ("stt", the best score) is compared with.
/// </summary>
[Serializable]
public class PVEScoreDetail
{
	/// <summary>
	/// A best score of NORMAL means the level has no score yet.
	/// </summary>
	public class Stt
	{
		public const long NORMAL = 0;
	}
}
