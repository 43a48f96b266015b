/*
 * Routes chat text to cheat commands. The command table is built on the first call, and a message
 * runs only if it starts with a backslash followed by a known key. The command's result is
 * returned; otherwise null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Cheat
{
	public class ChatCheatHandler : SingletonCS<ChatCheatHandler>
	{
		bool initialized;
		
		IDictionary<string, IChatCheatCommand> handlerMap;
		
		public ChatCheatHandler ()
		{
		}
	
		void Initialize()
		{
			initialized = true;
			
			handlerMap = new Dictionary<string, IChatCheatCommand>();
			
			handlerMap.Add("dns", new DayNightSetValueCommand());
			
			handlerMap.Add("dng", new DayNightGetValueCommand());
			
			handlerMap.Add("dne", new EnableMapDayNightCommand());
			
			handlerMap.Add("time", new GetTimeCommand());
		}
		
		public string HandleCheatCode (string cheatCode)
		{
			if(!initialized)
			{
				Initialize();
			}
			if(cheatCode.StartsWith("\\"))
			{
				// For "\dns foo 1", the space is at index 4, so the key is "dns" and the arguments
				// are "foo 1". For "\time" there is no space, so the key is "time" and the
				// arguments are empty.
				int index = cheatCode.IndexOf(" ");
				if(index < 0)
				{
					index = cheatCode.Length;
				}
				
				string key = cheatCode.Substring(1, index - 1);
				
				IChatCheatCommand cheatHandler;
				handlerMap.TryGetValue(key, out cheatHandler);
				
				if(cheatHandler != null)
				{
					return cheatHandler.Excute(index == cheatCode.Length ? string.Empty : cheatCode.Substring(index + 1));
				}
			}
			return null;
		}
	}
}
