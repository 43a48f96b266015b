/*
 * Switches groups of GameObjects by a string state. Each KeyObjectPair lists objects to show and
 * objects to hide when its key is active. SetState first puts every group into its inactive form,
 * then applies the group for the key, so only one group is active at a time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    /// <summary>
    /// Both arrays must be non-null, since SetGroupActive loops over them.
    /// </summary>
    [System.Serializable]
    public class KeyObjectPair
    {
        public string key;
        public GameObject[] shownObjects;
        public GameObject[] hiddenObjects;
    }

    public class NGUIActiveObjectsByState : MonoBehaviour
    {
        [SerializeField]
        private KeyObjectPair[] stateObjectMap;

        /// <summary>
        /// Built from stateObjectMap in Init; with duplicate keys the later entry wins here, but
        /// ResetAllActiveness still resets every entry.
        /// </summary>
        private IDictionary<string, KeyObjectPair> objectsMap;

        private bool initialized;

        public KeyObjectPair currentList { get; private set; }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Runs once, from Awake or from the first SetState, whichever comes first, and leaves
        /// every group inactive.
        /// </summary>
        private void Init()
        {
            if (initialized)
                return;

            objectsMap = new Dictionary<string, KeyObjectPair>();
            foreach (var map in stateObjectMap)
            {
                objectsMap[map.key] = map;
            }

            initialized = true;
            ResetAllActiveness();
        }

        /// <summary>
        /// Inactive form of every group: shownObjects off and hiddenObjects on. An object listed in
        /// several groups ends in the state set by the last of them.
        /// </summary>
        private void ResetAllActiveness()
        {
            foreach (var map in stateObjectMap)
            {
                SetGroupActive(map, false);
            }
        }

        /// <summary>
        /// active true turns shownObjects on and hiddenObjects off; false does the reverse. A null
        /// group is ignored.
        /// </summary>
        private static void SetGroupActive(KeyObjectPair obj, bool active)
        {
            if (obj != null)
            {
                foreach (var shownObject in obj.shownObjects)
                {
                    shownObject.SetActive(active);
                }

                foreach (var hiddenObject in obj.hiddenObjects)
                {
                    hiddenObject.SetActive(!active);
                }
            }
        }

        /// <summary>
        /// An unknown key leaves every group inactive and currentList null.
        /// </summary>
        public void SetState(string state)
        {
            if (!initialized)
            {
                Init();
            }

            ResetAllActiveness();
            currentList = null;
            if (objectsMap.ContainsKey(state))
            {
                currentList = objectsMap[state];
                SetGroupActive(currentList, true);
            }
        }
    }
}
