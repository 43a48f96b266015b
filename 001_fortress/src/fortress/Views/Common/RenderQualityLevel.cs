/*
 * Two render quality levels, low at 0 and high at 1.
 */
using UnityEngine;

namespace fortress.Views.Common
{
	public enum RenderQualityLevel
	{
		LowLevel = 0,
		HighLevel = 1
	}
}
