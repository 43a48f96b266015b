using System;
using UnityEngine;


[Serializable]
public class ResourceRequire : ComposedUIObj
{

    /// <summary>
    /// This override accepts any parameters and does nothing.
    /// </summary>
    public override void UpdateData(object @params)
    {

    }

}
