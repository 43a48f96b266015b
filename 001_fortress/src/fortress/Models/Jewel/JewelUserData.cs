/*
 * Pairs a jewel type with a held count; Clone copies the count but shares the JewelData.
 */
using System;

namespace fortress.Models.Jewel
{
	public class JewelUserData : ICloneable
	{
		public JewelData data;

		public int count;

		public JewelUserData(JewelData _data, int _count)
		{
			data=_data;
			count=_count;
		}

		public object Clone()
		{
			return new JewelUserData(data, count);
		}
	}
}
