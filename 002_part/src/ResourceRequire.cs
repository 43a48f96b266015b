/*
 * Empty composed UI object whose UpdateData ignores its argument.
 */
using System;
using UnityEngine;


[Serializable]
public class ResourceRequire : ComposedUIObj
{

    public virtual void UpdateData(object @params)
    {

    }

}
