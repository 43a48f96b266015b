/*
 * Lazily creates the shared PVEManager from a type resolved by name. It stays null, and is retried
 * on the next call, if that type isn't found or isn't a PVEManager. Clear drops the instance so
 * the next Instance() call builds a new one.
 */
using System;

namespace fortress.pve
{
	public class PVEManager
	{
		protected static PVEManager _instance;
		public static void Clear()
		{
			_instance = null;
		}
		
		public static PVEManager Instance()
		{
			if (_instance == null)
			{
				var t = Global.GetType("Assembly-UnityScript.PVEManager");
				if (t != null)
				{
					var old= Activator.CreateInstance(t);
					if ( old != null)
					{
						_instance = old as PVEManager;
					}
				}
			}
			return _instance;
		}
		
		
		public virtual void Init()
		{
		}
		
	}
}
