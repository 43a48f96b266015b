/*
 * Pushes one value per socket into the JewelSocketWidget under each socket object whenever
 * socketsInfo is assigned. Values are matched by index, so the array needs at least as many
 * entries as there are sockets. A shorter or null array leaves every widget unchanged.
 */
using UnityEngine;
using fortress.Views.Jewel.Widgets;

namespace fortress.Views.Jewel.WidgetControllers
{
    public class JewelSocketWidgetController : MonoBehaviour
    {
        [SerializeField]
        protected GameObject[] sockets;

        private int[] _socketsInfo = new int[4];

        public int[] socketsInfo
        {
            get
            {
                return _socketsInfo;
            }
            set
            {
                // Only assigning a new array refreshes; changing elements of the current array in
                // place does not reach the widgets.
                _socketsInfo = value;
                RefreshView();
            }
        }

        // Update is called once per frame
        protected void Update()
        {

        }

        protected virtual void RefreshView()
        {
            if (socketsInfo!=null && socketsInfo.Length >= sockets.Length)
            {
                for (int i = 0; i < sockets.Length; i++)
                {
                    JewelSocketWidget widget = sockets[i].GetComponentInChildren<JewelSocketWidget>();
                    if (widget != null)
                    {
                        // Sockets without a JewelSocketWidget child are skipped, and array entries
                        // beyond the socket count are ignored.
                        widget.socketValue = socketsInfo[i];
                    }
                }
            }
        }
    }
}
