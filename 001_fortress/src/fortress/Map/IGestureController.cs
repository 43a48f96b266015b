/*
 * Exposes a read-only Rect, inherited by the level, building and world controller interfaces.
 */
using UnityEngine;

namespace fortress.Map
{
	public interface IGestureController
	{
		Rect viewRect
		{
			get;
		}
	}
}
