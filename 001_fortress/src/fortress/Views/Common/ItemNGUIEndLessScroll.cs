/*
 * Holds a data index for a row of an endless scroll list, set by InitConfig and read back through
 * GetDataIndex.
 */
using UnityEngine;

namespace fortress.Views.Common
{
    public class ItemNGUIEndLessScroll : MonoBehaviour
    {
        private int mDataIndex;

        public int GetDataIndex()
        {
            return mDataIndex;
        }

        public void InitConfig(int dataIndex)
        {
            mDataIndex = dataIndex;
        }
    }
}
