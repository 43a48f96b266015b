/*
 * One wheel sector: index, start–end angle range that may wrap, reward type and value.
 */
using System;
using UnityEngine;

namespace fortress.WorldBoss.VO
{
	[Serializable]
	public class RouletteData
	{
		public int sectorIndex;
		public Vector2 range;
		public int rewardValue;
		public int rewardType;

	}
}
