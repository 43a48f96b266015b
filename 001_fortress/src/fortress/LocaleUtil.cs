/*
 * Instance looks up "Assembly-UnityScript.LocaleUtil" and keeps the object it creates in a static
 * field. While the result is null, each call tries again. The base language lookups return null or
 * 0, and defaultID is a shared static that starts at 10.
 */
using UnityEngine;
using System;
namespace fortress
{
	public class LocaleUtil
	{
		public LocaleUtil()
		{
		}
		static protected int _defaultID = 10;
		static LocaleUtil instance;
		public static LocaleUtil Instance() 
		{
			if(instance == null) {
				Type T = Global.GetType("Assembly-UnityScript.LocaleUtil");
				if (T != null) {
					var newObj = Activator.CreateInstance(T);
					if (newObj != null) {
						instance = newObj as LocaleUtil;
					}
				}
			}
			return instance;
		}

		public static int defaultID {
			get { return _defaultID;}
			set { _defaultID = value;}
		}
        public virtual SysLang getLang(int id)
        {
            return null;
        } 
        public virtual int getLangIdByFN(string fn)
        {
            return 0;
        }
        public virtual int getLangIdByFN(string fn,string countryCode)
        {
            return 0;
        }
	}
}
