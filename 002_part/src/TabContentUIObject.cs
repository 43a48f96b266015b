using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class TabContentUIObject : UIObject
{
	/// <summary>
	/// Empty hooks; override them to react to push, pop, select and deactivation.
	/// </summary>
	public ICallable OnSetTitle;
	
    public override void OnPush(object param)
    {

    }

    public override void OnPop()
    {

    }

    public override void OnSelect()
    {

    }

    public override void OnInActive()
    {

    }

}
