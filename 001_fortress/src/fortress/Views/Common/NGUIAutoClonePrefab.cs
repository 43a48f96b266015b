/*
 * Clones a prefab as a child of this pane the first time Init runs, from Awake or earlier if
 * called directly, and then fires onPrefabCloned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIAutoClonePrefab : NGUIPaneBase
    {
        [SerializeField]
        protected GameObject prefabsToClone;

        public GameObject clonedObject { get; private set; }

        public List<EventDelegate> onPrefabCloned = new List<EventDelegate>();

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Returns early once initialized is set. onPrefabCloned fires even when no prefab is
        /// assigned, in which case clonedObject stays null.
        /// </summary>
        public override void Init()
        {
            if (initialized)
            {
                return;
            }
            base.Init();
            if (prefabsToClone != null )
            {
                clonedObject = NGUITools.AddChild(this.gameObject, prefabsToClone);
            }
            EventDelegate.Execute(onPrefabCloned);
        }
    }
}
