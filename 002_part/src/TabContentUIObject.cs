/*
 * UI object offering empty virtual hooks for push, pop, select and deactivate, plus an OnSetTitle
 * callable.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class TabContentUIObject : UIObject
{
	public ICallable OnSetTitle;
	
    public virtual void OnPush(object param)
    {

    }

    public virtual void OnPop()
    {

    }

    public virtual void OnSelect()
    {

    }

    public virtual void OnInActive()
    {

    }

}
