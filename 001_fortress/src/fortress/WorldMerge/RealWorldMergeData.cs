/*
 * Turns a merge-plan payload into MergeWorldGroup entries, sorts them by start time and announces
 * them through OnLoad. Init must run first, since UpdateSourceWorld finds groups by planId in the
 * mergeGroupList it fills. After loading, a coroutine checks every second for plans whose merge
 * has begun and reports them through OnMergePlanStart. The checkingStartTime flag, set and never
 * cleared, keeps each instance to one polling loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace fortress.WorldMerge
{
public class RealWorldMergeData : WorldMergeData
{
    /// <summary>
    /// Stays true once polling starts, so later Init calls don't start a second loop.
    /// </summary>
    private bool checkingStartTime;

    public RealWorldMergeData() : base()
    {
    }

    public override void Init(HashObject hashObj)
    {
        // Clearing first makes a repeated Init replace the groups rather than append to them.
        mergeGroupList.Clear();

        HashObject arrMergePlan = hashObj["mergeplan"];
        IEnumerable<string> hashArray = Global.GetHashObjectKeys(arrMergePlan);
        foreach (string key in hashArray)
        {
            HashObject mergeplan = arrMergePlan[key];
            MergeWorldGroup group = new MergeWorldGroup();

            // Identify our choice and potentially our sourceList/targetWorld.
            int choice = Global.INT32(mergeplan["choice"]);
            group.planId = Global.INT32(mergeplan["planId"].Value);
            group.mergeStartTime = Global.INT64(mergeplan["starttime"].Value);
            HashObject targetServer = mergeplan["targetServer"];
            group.targetWorld = new WorldAccountInfo
            {
                worldId = Global.INT32(targetServer["serverId"]),
                worldName = targetServer["serverName"].Value.ToString()
            };

            // Find our sourceWorldList, and if one of them is our choice, set our sourceWorld to it.
            HashObject sourceServer = mergeplan["sourceServer"];
            IEnumerable<string> sourceWorldArr = Global.GetHashObjectKeys(sourceServer);
            List<WorldAccountInfo> sourceWorldList = new List<WorldAccountInfo>();
            foreach (string worldKey in sourceWorldArr)
            {
                HashObject source = sourceServer[worldKey];
                WorldAccountInfo tempData = new WorldAccountInfo
                {
                    worldId = Global.INT32(source["serverId"]),
                    worldName = source["serverName"].Value.ToString(),
                    level = Global.INT32(source["level"].Value),
                    might = Global.INT64(source["might"].Value),
                    cityCount = Global.INT32(source["cityCount"].Value),
                    allianceName = (string) source["allianceName"].Value ?? string.Empty,
                    displayName = source["displayName"].Value.ToString()
                };
                sourceWorldList.Add(tempData);
                // If no source world's id equals choice, sourceWorld is not set here. If several
                // match, the last one wins.
                if (tempData.worldId == choice)
                    group.sourceWorld = tempData;
            }
            // Every listed source is kept, whether or not it matches choice.
            group.sourceWorldList = sourceWorldList.ToArray();

            // Find the list of all servers.
            HashObject allServer = mergeplan["allServer"];
            IEnumerable<string> allArr = Global.GetHashObjectKeys(allServer);
            List<WorldAccountInfo> tempList = new List<WorldAccountInfo>();
            foreach (string allKey in allArr)
            {
                HashObject all = allServer[allKey];
                WorldAccountInfo tempData = new WorldAccountInfo
                {
                    worldId = Global.INT32(all["serverId"]),
                    worldName = all["serverName"].Value.ToString()
                };
                tempList.Add(tempData);
            }
            group.allWorldList = tempList.ToArray();

            mergeGroupList.Add(group);
        }

        // Sort MergeGroups soonest to farthest away.
        mergeGroupList.Sort((MergeWorldGroup a, MergeWorldGroup b) => { return (int) (a.mergeStartTime - b.mergeStartTime); });

        if (OnLoad != null)
            OnLoad();

        // No polling happens while ForceRedirect is set, and the flag then stays false so a later
        // Init can still start it.
        if (!WorldMergeMan.GetInstance().ForceRedirect && !checkingStartTime)
        {
            checkingStartTime = true;
            CoHelper.Instance.StartCo(CheckMergePlanStartTime());
        }
    }

    public override void UpdateSourceWorld(int planId, int targetWorldId, int sourceWorldId)
    {
        // Only targetWorldId and sourceWorldId go to the server. planId is kept for the callback,
        // which picks the local group to change.
        WorldMergeMan.GetInstance().UpdateSourceWorld(targetWorldId, sourceWorldId, delegate(HashObject result)
        {
            // If the result is not ok, the local groups stay as they were and no event is raised.
            if ((bool) result["ok"].Value)
            {
                foreach (var group in mergeGroupList)
                {
                    if (group.planId == planId)
                    {
                        group.UpdateSourceWorld(sourceWorldId);

                        if (OnMergePlanUpdate != null)
                            OnMergePlanUpdate(group);

                        // Only the first group with a matching planId is updated.
                        break;
                    }
                }
            }
        });
    }

    IEnumerator CheckMergePlanStartTime()
    {
        // Never ends by itself, so the loop runs as long as CoHelper keeps the coroutine alive.
        for (;;)
        {
            var mergePlanToHide = new List<MergeWorldGroup>();

            // Nothing here removes a started plan from mergeGroupList, so the same plans are
            // reported again on every tick.
            foreach (var mergePlan in mergeGroupList)
            {
                if (mergePlan.HasMergeStarted(GameMainCS.unixtime()))
                {
                    mergePlanToHide.Add(mergePlan);
                }
            }

            // The event fires only when at least one plan has started, never with an empty array.
            if (mergePlanToHide.Count > 0)
            {
                if (OnMergePlanStart != null) OnMergePlanStart(mergePlanToHide.ToArray());
            }

            yield return new WaitForSeconds(1.0f);
        }
    }
}
}
