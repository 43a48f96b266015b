/*
 * Advances V by A per frame and sets S to 1.01 times sin(V), clamped to [-1, 1], so S sits flat
 * near each peak.
 */
using System;
using UnityEngine;

[Serializable()]
public class SmoothScreenplay : IScreenplay 
{
    protected override void UpdateData() 
    {
        data.V = data.V + data.A * Time.deltaTime;

        data.S = Mathf.Sin((float)data.V) * 1.01f;

        if(data.S >= 1.0f)
            data.S = 1.0f;
        else if(data.S <= -1.0f)
            data.S = -1.0f;
    }
}
