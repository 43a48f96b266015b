/*
 * Holds one sign-up chest's id and item data, with claimed and claimable flags that the
 * constructor sets to false.
 */
using System;
using UnityEngine;

[Serializable]
public class SignUpChest
{
    public int ChestId = 0;
    public HashObject Items;
    public bool Claimed = false;
    public bool CanClaim = false;

    public SignUpChest(int id, HashObject items)
    {
        this.ChestId = id;
        this.Items = items;
        this.Claimed = false;
        this.CanClaim = false;
    }

}
