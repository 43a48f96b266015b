/*
 * A scroll view item with no data to show. Items of this type sort by unique id, and this item
 * compares as greater than any item of another type.
 */
using UnityEngine;

namespace fortress.Views.Common
{
    public class EmptyScrollViewItem : NGUIScrollViewItem
    {
        protected override void OnDataChanged()
        {

        }

        public override int CompareTo(NGUIScrollViewItem other)
        {
            EmptyScrollViewItem  item = other as EmptyScrollViewItem;
            if (item == null)
            {
                return 1;
            }
            return GetUniqueId() - other.GetUniqueId();
        }
    };

}
