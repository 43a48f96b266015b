/*
 * Client-side state of one owned mount, with a fullness percentage derived from up to three
 * ascending end times. SetFullDegreeEndTime stores the times and clears the cache stamp.
 * GetFullDegree then recomputes fullness at most once per UPDATE_FULL_INTERVAL of
 * GameMainCS.unixtime, taking its rates from the mount's MountGDS row, and IsHungry reads through
 * it.
 */
using System.Collections.Generic;
using fortress;
using UnityEngine;

namespace fortress.DataClasses.Mount
{
	public class MountItem
	{
		public MountItem()
			: base()
		{
		}

		public void SetFullDegreeEndTime(List<long> endTimes)
		{
			// Sorts the caller's list in place, then left-pads it with zeros to at least three
			// entries, e.g. [500] becomes [0, 0, 500]. Zero slots are skipped when stages are
			// picked.
			endTimes.Sort();
			mFullDegreeEndTime.Clear();
			for (var i = 0; i < endTimes.Count; i++)
			{
				mFullDegreeEndTime.Add(endTimes[i]);
			}
			while (mFullDegreeEndTime.Count < 3)
			{
				mFullDegreeEndTime.Insert(0, 0L);
			}
			mLastUpdateFullTime = 0L;
		}

		public int GetFullDegree()
		{
			var now = GameMainCS.unixtime();
			// Between refreshes the cached value is returned; resetting mLastUpdateFullTime to 0
			// forces the next call to recompute.
			if (now > mLastUpdateFullTime + UPDATE_FULL_INTERVAL)
			{
				mLastUpdateFullTime = now;
				var stage = -1;
				for (var i = 0; i < mFullDegreeEndTime.Count; i++)
				{
					if (now <= mFullDegreeEndTime[i] && mFullDegreeEndTime[i] > 0L)
					{
						stage = i;
						break;
					}
				}
				var itemMountGDS = MountGDS.Instance.GetMountGDS(mountId, level);
				switch (stage)
				{
				case 0:
					// Stage 0 adds the high band above 80: with 1800 left, downtime 3600 and
					// downPercentHigh 20, fullness is 80 + ceil(10) = 90.
					mFullDegree = MountContants.FULL_DEGREE_HIGH_PERCENT + Mathf.CeilToInt((mFullDegreeEndTime[stage] - now) / (float)itemMountGDS.downtime * itemMountGDS.downPercentHigh);
					break;
				case 1:
					mFullDegree = MountContants.FULL_DEGREE_MIDDLE_PERCENT + Mathf.CeilToInt((mFullDegreeEndTime[stage] - now) / (float)itemMountGDS.downtime * itemMountGDS.downPercentMiddle);
					break;
				case 2:
					mFullDegree = Mathf.CeilToInt((mFullDegreeEndTime[stage] - now) / (float)itemMountGDS.downtime * itemMountGDS.downPercentLow);
					break;
				default:
					mFullDegree = 0;
					break;
				}
			}
			mFullDegree = Mathf.Clamp(mFullDegree, 0, 100);
			return mFullDegree;
		}

		public bool IsHungry
		{
			get
			{
				// Inclusive at 50, the complement of MountContants.IsMountBuffActive's above-50
				// test.
				return GetFullDegree() <= 50;
			}
		}

		public bool IsEquiped
		{
			get
			{
				return ownKnightId > 0;
			}
		}

		public void CopyData(MountItem other)
		{
			uniqueId = other.uniqueId;
			mountId = other.mountId;
			level = other.level;
			exp = other.exp;
			rareLv = other.rareLv;
			SetFullDegreeEndTime(other.mFullDegreeEndTime);
			ownKnightId = other.ownKnightId;
		}

		public int uniqueId;
		public int mountId;
		public int level;
		public int exp;
		public int rareLv;
		private int mFullDegree;
		private List<long> mFullDegreeEndTime = new List<long>(3);
		private long mLastUpdateFullTime;
		private long UPDATE_FULL_INTERVAL = 26L;
		public int ownKnightId;
	}
}
