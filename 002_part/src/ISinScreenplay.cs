/*
 * Each frame advances V by A times the frame time and sets S to sin(V).
 */
using System;
using UnityEngine;

[Serializable()]
public class ISinScreenplay : IScreenplay 
{
    protected override void UpdateData() 
    {
        data.V = data.V + data.A * Time.deltaTime;
        data.S = Mathf.Sin((float)data.V);
    }
}
