/*
 * Manages a grid of GearAttributeWidget rows, which can be added from a prefab, updated or removed
 * by child index, or cleared. Each add, update or removal sets a flag. Update then starts a
 * coroutine that asks the grid to reposition one frame later, so several changes in one frame lead
 * to a single relayout.
 */
using fortress.Models.Gear;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace fortress.Views.Gear.Views
{
    public class GearSkillWidget : MonoBehaviour
    {
        [SerializeField]
        protected UIGrid grid;

        [SerializeField]
        protected GearAttributeWidget attributeViewPrefab;

        private bool refresh = false;

        public int Count
        {
            // Counts the grid's current children, or returns 0 when no grid is assigned.
            get { return grid != null ? grid.GetChildList().Count : 0; }
        }

        private void Update()
        {
            if(refresh)
            {
                // The flag is cleared before the coroutine starts, so changes made while it waits
                // raise the flag again and schedule another reposition.
                refresh = false;
                StartCoroutine(RepositionGrid());
            }
        }

        private IEnumerator RepositionGrid()
        {
            // Waiting a frame lets objects passed to Destroy, which Unity removes at the end of
            // the frame, leave the grid before it is laid out.
            yield return null;
            grid.repositionNow = true;
        }

        public void AddGridItem(GearViewObject.GearAttributeType inType, string inValue, bool isEnabled)
        {
            if (grid != null)
            {
                // The new row is parented to the grid. Its setters mark it dirty, so it draws its
                // values on its own next Update.
                var item = NGUITools.AddChild(grid.gameObject, attributeViewPrefab.gameObject);
                var script = item.GetComponent<GearAttributeWidget>();
                if (script != null)
                {
                    script.attributeType = inType;
                    script.attributeValue = inValue;
                    script.isAttributeEnabled = isEnabled;
                    refresh = true;
                }
            }
        }

        public void RefreshGridItem(int index, GearViewObject.GearAttributeType inType, string inValue, bool isEnabled)
        {
            if (grid != null)
            {
                // The index is the child position in the grid, matching the range counted by
                // Count.
                var item = grid.GetChild(index);
                if (item != null)
                {
                    var attributeWidget = item.gameObject.GetComponent<GearAttributeWidget>();
                    if (attributeWidget != null)
                    {
                        attributeWidget.attributeType = inType;
                        attributeWidget.attributeValue = inValue;
                        attributeWidget.isAttributeEnabled = isEnabled;
                        refresh = true;
                    }
                }
            }
        }

        public void RemoveGridItem(int index)
        {
            // Negative indexes are ignored, so passing Count - 1 on an empty grid does nothing.
            if (grid != null && index >= 0)
            {
                var item = grid.GetChild(index);
                if (item != null)
                {
                    // The row is removed from the grid before Destroy, so it stops counting as a
                    // child at once, since Destroy only takes effect at the end of the frame.
                    grid.RemoveChild(item);
                    Destroy(item.gameObject);
                    refresh = true;
                }
            }
        }

        /// <summary>
        /// Unlike the other edits, this destroys every child without raising the refresh flag.
        /// </summary>
        public void ClearGridItems()
        {
            List<Transform> childList = grid.GetChildList();

            foreach(Transform item in childList) 
            {
                Destroy(item.gameObject);
            }

            childList.Clear();
        }
    }
}
