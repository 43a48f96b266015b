/*
 * Plain serializable record of one ranked entry, with its alliance and might value.
 */
using System;

[System.Serializable]
public class MightItem {
    public int Rank;
    public string Name;
    public string AllianceName;
    public long Might;
    public int UserId;
    public int AllianceId;
    public int Race;
}
