/*
 * Holds the state of a spend-N-get gem event: gems spent so far, the gem target per round, and a
 * list of rewards. ReloadFromHashObject fills the fields from a HashObject, builds each reward
 * through AddReward, then sorts the rewards by required gems. AddReward reads CurrentGems and
 * MaxGems, so both must be set before rewards are added. CurrentGems, CompleteTimes and Progress
 * derive round-based values from spendGems and MaxGems, which must be nonzero.
 */
using System;
using System.Collections.Generic;


namespace fortress.eventCenter
{
    public class SpendNGetData
    {
        public enum SpendType
        {
            INDIVIDUAL = 0x1,
            ALLIANCE = 0x2,
            WHOLE_SERVER = 0x3
        }

        public int CurrentGems
        {
            get
            {
                // With MaxGems 100, spendGems 250 gives 50, while 200 leaves remainder 0 and falls
                // through to return 100, so a just-finished round shows full rather than empty.
                int gemsInRound = this.spendGems % this.MaxGems;
                if (gemsInRound > 0)
                {
                    return gemsInRound;
                }
                if (this.spendGems > 0)
                {
                    return this.MaxGems;
                }
                return 0;
            }
        }

        public int MaxGems { get; set; }

        public int CompleteTimes
        {
            // Integer division counts finished rounds, so 250 over 100 gives 2.
            get { return this.spendGems / this.MaxGems; }
        }

        public float Progress
        {
            get { return ((float) this.CurrentGems)/((float) this.MaxGems); }
        }

        public int spendGems;
        public bool repeatable;
        public SpendType spendType;
        public List<SpendNGetReward> rewards = new List<SpendNGetReward>();

        public void AddReward(int requireGems, int itemId, int claimCount, int index)
        {
            SpendNGetReward r = new SpendNGetReward
            {
                requireGems = requireGems,
                itemId = itemId,
                claimCount = claimCount,
                rewardIndex = index
            };
            // Set once from CurrentGems when added, so later changes to spendGems do not update
            // it.
            r.enabled = r.requireGems <= this.CurrentGems;
            r.requirePercent = (float) r.requireGems/(float) this.MaxGems;
            r.showGems = this.spendType == SpendType.INDIVIDUAL;
            r.container = this;
            this.rewards.Add(r);
        }

        public void ReduceClaimCount(int rewardIndex)
        {
            // Uses the list position, which after the sort in ReloadFromHashObject follows
            // requireGems order, not rewardIndex.
            if (rewardIndex < this.rewards.Count)
            {
                SpendNGetReward r = this.rewards[rewardIndex];
                r.ReduceClaimCount();
            }
        }

        public bool IsIndividual
        {
            get { return this.spendType == SpendType.INDIVIDUAL; }
        }
        public void ReloadFromHashObject(HashObject obj)
        {
            if (obj == null)
            {
                return;
            }
            this.spendGems = Global.INT32(obj["spendGems"]);
            this.MaxGems = Global.INT32(obj["maxGems"]);
            // Only an exact value of 1 counts as repeatable.
            this.repeatable = (Global.INT32(obj["repeatable"]) == 1);
            this.spendType = (SpendType) Global.INT32(obj["spendType"]);
            // Cleared first so a reload replaces the rewards instead of appending to them.
            this.rewards.Clear();
            HashObject rewardsHash = obj["rewards"];
            foreach (string key in rewardsHash.Keys)
            {
                HashObject rewardHash = rewardsHash[key];
                int requireGems = Global.INT32(rewardHash["requireGems"]);
                int itemId = Global.INT32(rewardHash["itemId"]);
                int claimCount = Global.INT32(rewardHash["claimCount"]);
                // The reward index is the key's text after a prefix as long as Global.ap.
                int rewardIndex = Global.INT32(key.Substring(Global.ap.Length));
                this.AddReward(requireGems, itemId, claimCount, rewardIndex);
            }
            this.rewards.Sort(delegate (SpendNGetReward r0, SpendNGetReward r1)
            {
                return r0.requireGems - r1.requireGems;
            });
        }
    }
}
