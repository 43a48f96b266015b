/*
 * Abstract MonoBehaviour base for merge-plan sources: subclasses fill the shared mergeGroupList in
 * Init, change a plan's source world in UpdateSourceWorld, and report back through the public
 * delegate fields that listeners assign directly.
 */
namespace fortress.WorldMerge
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class WorldMergeData : MonoBehaviour
    {
        public System.Action OnLoad;
        public System.Action<MergeWorldGroup> OnMergePlanUpdate;
        public System.Action<MergeWorldGroup[]> OnMergePlanStart;
        public List<MergeWorldGroup> mergeGroupList = new List<MergeWorldGroup>();

        public abstract void Init(HashObject hashObj);
        public abstract void UpdateSourceWorld(int planId, int targetWorldId, int sourceWorldId);
    }
}
