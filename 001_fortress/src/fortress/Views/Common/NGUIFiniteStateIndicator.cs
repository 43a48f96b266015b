/*
 * Shows a list of state keys as widgets in a grid. Each key is looked up in a map built from
 * stateWidgetArray, and a copy of the matching prefab is added under grid. Setting stateValue
 * defers the rebuild to the next Update, while SetValue rebuilds at once. Init runs in Start, so
 * the map is empty until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIFiniteStateIndicator : MonoBehaviour
    {
        [System.Serializable]
        public class KeyWidgetPair
        {
            public string key;
            public UIWidget widgetPrefab;
        }

        protected string[] _stateValue;
        [SerializeField]
        protected UIGrid grid;
        [SerializeField]
        protected KeyWidgetPair[] stateWidgetArray;

        protected IDictionary<string, UIWidget> widgetMap = new Dictionary<string, UIWidget>();
        bool refresh = false;

        public string[] stateValue
        {
            get
            {
                return _stateValue;
            }

            set
            {
                _stateValue = value;
                refresh = true;
            }
        }

        private void Start()
        {
            Init();
        }

        public void Init()
        {
            widgetMap.Clear();
            foreach (KeyWidgetPair pair in stateWidgetArray)
            {
                // Dictionary.Add throws on a repeated key, so each key may appear only once in
                // stateWidgetArray. Clearing first lets Init be called again.
                widgetMap.Add(pair.key, pair.widgetPrefab);
            }
        }

        public void SetValue(string[] value)
        {
            _stateValue = value;
            RefreshView();
        }

        void RefreshView()
        {
            if (grid != null)
            {
                var childList = grid.GetChildList();
                foreach (Transform child in childList)
                {
                    // Old children are destroyed before the new ones are added, and Destroy takes
                    // effect at the end of the frame.
                    GameObject.Destroy(child.gameObject);
                }
                if (stateValue != null)
                {
                    int childIndex = 0;
                    foreach (string key in stateValue)
                    {
                        UIWidget widget;
                        // Unknown keys add nothing, so the index counts only matched keys: keys A,
                        // X, B with X unknown give child1 and child2.
                        widgetMap.TryGetValue(key, out widget);
                        if (widget != null)
                        {
                            GameObject newChild = NGUITools.AddChild(grid.gameObject, widget.gameObject);
                            newChild.name = "child" + (++childIndex);
                            grid.repositionNow = true;
                        }
                    }
                }
            }
        }

        void Update()
        {
            if (refresh)
            {
                RefreshView();
                refresh = false;
            }
        }
    }
}
