/*
 * Handles a resource-loaded message by refreshing the map when the stored menu name is
 * mapController, and otherwise sending a "res loaded" notification carrying MsgType to that menu
 * if MenuMgr finds it.
 */
using System;
using UnityEngine;

[Serializable]
public class ResLoadHandles:IMsgHandler
{
	string _msgType;
	string refreshMenuName;
	public ResLoadHandles ()
	{
	}

	public virtual string MsgType {
		get {
			return _msgType;}
		set {
			_msgType = value;}}

	public virtual void SetCallBackMenu (string menuName)
	{
		refreshMenuName = menuName;
	}

	public virtual void Handle() {
		if( "mapController" == refreshMenuName)
		{
			GameMain.instance().RefreshMap();
		}else{
			Menu m = MenuMgr.instance.getMenu(refreshMenuName);
			if( m != null )
				MenuMgr.instance.sendNotification("res loaded", MsgType, m);
		}
	}
}
