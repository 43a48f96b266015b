/*
 * Names seven serializable queue kinds; values count from zero, so reordering shifts them.
 */
using System;
using UnityEngine;

[Serializable]
public enum QueueType
{
    BuildingQueue,
    ResearchQueue,
    TrainningQueue,
    MarchQueue,
    ScoutQueue,
    ScanTileQueue,
    WallTrainingQueue
}
