/*
 * A static switch decides whether optional graphics objects are shown, and a saved player
 * preference overrides a server-supplied flag once that preference exists. Each instance registers
 * its transform's instance ID on Awake and deactivates its GameObject while the switch is off.
 * IsDisabled walks up a transform's parents to find a registered ancestor. Init must run to read
 * the preference, and SetPlayerPref writes the preference and then re-reads it through Init.
 */
using UnityEngine;
using System.Collections.Generic;

namespace fortress.Map{
    public class GfxSwitch : MonoBehaviour
    {
        const string PLAYER_PREF_NAME = "GfxSettings";
        
        static bool playerPrefSetted = false;
        
        static bool enabledByPref = true;
        
        static bool enabledByServer = true;
        
        static HashSet<int> registry = new HashSet<int>();

        /// <summary>
        /// The preference wins only after Init has found the key; until then the server flag alone
        /// decides.
        /// </summary>
        public static bool IsEnabled{
            get{
                if (playerPrefSetted){
                    return enabledByPref;
                }
                return enabledByServer;
            }
        }

        public static void UpdateByServer(bool enabled){
            enabledByServer = enabled;
        }

        public static void SetPlayerPref(bool enabled){
            PlayerPrefs.SetInt (PLAYER_PREF_NAME, enabled ? 1 : 0);
            Init ();
        }

        public static void Init(){
            if(PlayerPrefs.HasKey(PLAYER_PREF_NAME)){
                playerPrefSetted = true;
                // A stored 1 means enabled and any other integer means disabled.
                enabledByPref = PlayerPrefs.GetInt(PLAYER_PREF_NAME, 1) == 1;
            }else{
                playerPrefSetted = false;
            }
        }
        
        public static bool IsDisabled(Transform target){
            if (IsEnabled) {
                return false;
            }else {
                // Walks from target up to the root and returns true if target or any ancestor
                // carries a registered switch.
                for (Transform current = target; current != null; current = current.parent) {
                    int id = current.GetInstanceID ();
                    if (registry.Contains (id)) {
                        return true;
                    }
                }
                return false;
            }
        }
        
        public static void Clear(){
            registry.Clear ();
        }
        
        void Awake(){
            // Registration comes before the enabled check, so the ID is recorded even when the
            // object deactivates itself right away.
            registry.Add (transform.GetInstanceID ());
            
            if (!IsEnabled) {
                gameObject.SetActive (false);
            }
        }
        
        void Destroy(){
            registry.Remove (transform.GetInstanceID ());
        }
    }
}
