/*
 * Holds the configured socket objects and an int per socket. Assigning socketsInfo at once copies
 * each value into the matching socket widget through the virtual RefreshView, which subclasses
 * extend.
 */
using UnityEngine;
using fortress.Views.Jewel.Views;

namespace fortress.Views.Jewel.Controllers
{
	public class JewelSocketWidgetController : MonoBehaviour 
	{
		[SerializeField]
		protected GameObject[] sockets;
		
		/// <summary>
		/// Starts as four zeros until a caller assigns an array.
		/// </summary>
		private int[] _socketsInfo = new int[4];

		public int[] socketsInfo
		{
			set
			{
				_socketsInfo = value;
				RefreshView();
			}
			get
			{
				return _socketsInfo;
			}
		}

		protected void Update()
		{
			
		}
		
		protected virtual void RefreshView()
		{
			// An array shorter than sockets is ignored entirely, not applied in part; for example,
			// 3 values for 4 sockets update none of them.
			if(socketsInfo != null && socketsInfo.Length >= sockets.Length)
			{
				for(int i = 0; i < sockets.Length; ++i)
				{
					JewelSocketWidget socketView = sockets[i].GetComponentInChildren<JewelSocketWidget>();

					if(socketView != null)
					{				
						socketView.socketValue = socketsInfo[i];
					}
				}
			}
		}
	}
}
