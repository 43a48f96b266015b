/*
 * The base Instance looks up the type "Assembly-UnityScript.JSONParse" and creates a new one on
 * every call. It returns null if that type is missing or is not a JSONParseCS. The base parse
 * methods return null, so parsing relies on an override.
 */
using System;
using UnityEngine;
namespace fortress{
    [System.Serializable]
    public class JSONParseCS{
        protected static JSONParseCS _instance;
        public JSONParseCS()
        {
        }
        public static JSONParseCS Instance(){
            Type T = Global.GetType("Assembly-UnityScript.JSONParse");
            if (T != null) {
                var newObj = Activator.CreateInstance(T);
                if (newObj != null) {
                    return newObj as JSONParseCS;
                }
            }
            return null;
        }
        public  virtual HashObject StartParse(object source,object reviver)
        {
            return null;
        }
        public  virtual HashObject Parse(object source)
        {
            return StartParse(source,null);
        }
    }
}
