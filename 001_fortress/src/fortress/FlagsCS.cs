using System;
using System.Collections.Generic;

namespace fortress
{
    /// <summary>
    /// The game's shared flags: whether the string and data tables are loaded, whether the sign-up
    /// chest setting has arrived, and named flags such as "gear_3_1" (a table downloaded for world 3
    /// and race 1).
    /// </summary>
    public class FlagsCS
    {
        protected static FlagsCS singleton;

        public bool GM_STR_LOADED;
        public bool GM_DATA_LOADED;
        public bool SIGNUP_CHEST_CONFIG;

        private Dictionary<string, bool> values = new Dictionary<string, bool>();

        /// <summary>
        /// The shared instance is the script class Flags, looked up by name and built on first
        /// call.
        /// </summary>
        public static FlagsCS instance()
        {
            if (singleton == null)
            {
                Type flagsType = Global.GetType("Assembly-UnityScript.Flags");
                singleton = (FlagsCS)Activator.CreateInstance(flagsType);
                singleton.Init();
            }
            return singleton;
        }

        /// <summary>
        /// Starts with every flag cleared.
        /// </summary>
        protected virtual void Init()
        {
            GM_STR_LOADED = false;
            GM_DATA_LOADED = false;
            SIGNUP_CHEST_CONFIG = false;
            values.Clear();
        }

        public void SetValue(string key, bool value)
        {
            values[key] = value;
        }
    }
}
