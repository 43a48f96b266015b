/*
 * A list item whose Draw renders nothing and returns 0.
 */
using fortress;
using System;
using UnityEngine;

[Serializable]
public class EnemyTroop:ListItem
{
    public override int Draw()
    {
        return 0;
    }
}
