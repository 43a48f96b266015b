/*
 * Drives the jewel-embed socket row. It extends the base socket controller, which pushes
 * socketsInfo values into each socket widget. Start hooks every socket's button and icon
 * callbacks. A button click toggles the selection and fires a named event built from the socket's
 * state and cost type. RefreshView adds the effect and cost type to each socket, and Update
 * broadcasts LockInput or UnlockInput whenever the selected socket enters or leaves a transient
 * animation state.
 */
using UnityEngine;
using fortress.Views.Jewel.Views;
using fortress.Models.Gear;

namespace fortress.Views.Jewel.Controllers
{
	public class JewelSocketEmbedWidgetController : JewelSocketWidgetController 
	{
		[SerializeField]
		protected UITweener embedTweener;
		
		/// <summary>
		/// Read-only aliases for the SocketState values, so other code can name the transition
		/// states through this controller.
		/// </summary>
		public readonly JewelSocketWidget.SocketState EMBED_START = JewelSocketWidget.SocketState.EmbedStart;
		public readonly JewelSocketWidget.SocketState EMBED_SUCCEED = JewelSocketWidget.SocketState.EmbedSucceed;
		public readonly JewelSocketWidget.SocketState REMOVE_START = JewelSocketWidget.SocketState.RemoveStart;
		public readonly JewelSocketWidget.SocketState REMOVE_SUCCEED = JewelSocketWidget.SocketState.RemoveSucceed;
		public readonly JewelSocketWidget.SocketState UNLOCK_START = JewelSocketWidget.SocketState.UnlockStart;
		public readonly JewelSocketWidget.SocketState UNLOCK_SUCCEED = JewelSocketWidget.SocketState.UnlockSucceed;
		
		/// <summary>
		/// Mirrors whether LockInput has been sent, so Update broadcasts only when the value
		/// changes.
		/// </summary>
		private bool inputLocked = false;
		
		/// <summary>
		/// Stays 0 until the first button click, so before any click Update and
		/// SetSelectSocketStatus act on the first socket.
		/// </summary>
		public int lastSelectSocketIndex{get;private set;}
		
		public int lastSelectSocketValue{get;private set;}
		
		public int lastClickedJewelId{get;private set;}
		
		public JewelSocketEmbedWidget lastSelectSocket{get;private set;}
		
		public GearViewObject gearViewObject{get;set;}
		
		private void OnSocketIconClicked(JewelSocketEmbedWidget socketEmbedView)
		{
			// Only sockets holding a jewel open details; the jewel id is recorded before "Detail"
			// fires, so listeners can read lastClickedJewelId.
			if(socketEmbedView && socketEmbedView.socketState == JewelSocketWidget.SocketState.Embed)
			{
				lastClickedJewelId = socketEmbedView.socketValue;
				NGUIEventDelegate.TriggerEventInChildren(this.gameObject, "Detail");
			}
		}
		
		private void OnSocketButtonClicked(JewelSocketEmbedWidget socketEmbedView)
		{
			// The clicked widget is matched to a slot by its parent GameObject, so each socket
			// widget must be a child of its entry in sockets; if none matches, the selection is
			// left unchanged.
			for(int i = 0; i < sockets.Length; ++i)
			{
				GameObject go = sockets[i];
				if(go == socketEmbedView.transform.parent.gameObject)
				{
					NotifyLastSelectSocket(false);
					lastSelectSocketIndex = i;
					
					// Clicking the selected socket again clears the selection, because
					// NotifyLastSelectSocket(false) has already deselected it above; clicking
					// another socket deselects the old one and selects the new one.
					if(socketEmbedView != lastSelectSocket)
					{
						lastSelectSocket = socketEmbedView;
						NotifyLastSelectSocket(true);
					}
					else
					{
						lastSelectSocket = null;
					}
					break;
				}
			}
			lastSelectSocketValue = socketEmbedView.socketValue;
			// The event name joins the enum names, for example a Locked socket whose unlock costs
			// something fires "LockedNotFree".
			NGUIEventDelegate.TriggerEventInChildren(this.gameObject, socketEmbedView.socketState.ToString() + socketEmbedView.costType);
		}
		
		private void NotifyLastSelectSocket(bool select)
		{
			if(lastSelectSocket != null)
			{
				lastSelectSocket.SetSelectedStatus(select);
			}
		}
		
		private void Start()
		{
			foreach(GameObject go in sockets)
			{
				JewelSocketEmbedWidget socketEmbedView = go.GetComponentInChildren<JewelSocketEmbedWidget>();
				if(socketEmbedView != null)
				{
					socketEmbedView.onButtonClicked = OnSocketButtonClicked;
					socketEmbedView.onIconClicked = OnSocketIconClicked;
				}
			}
		}
		
		private void Update()
		{
			// Calls the base Update explicitly, because this private Update is the one Unity
			// invokes.
			base.Update ();

			JewelSocketEmbedWidget socketView = sockets[lastSelectSocketIndex].GetComponentInChildren<JewelSocketEmbedWidget>();
			// Toggling on a mismatch keeps inputLocked equal to IsInTransientState(), so a lock or
			// unlock is broadcast once per transition and not every frame.
			if(socketView != null && inputLocked != socketView.IsInTransientState())
			{
				inputLocked = !inputLocked;
				if(inputLocked)
				{
					NGUIEventDelegate.TriggerEventInChildren(this.gameObject, "LockInput");
				}
				else
				{
					NGUIEventDelegate.TriggerEventInChildren(this.gameObject, "UnlockInput");
				}
			}
		}

		protected override void RefreshView()
		{
			// The base call runs first so each socketValue is up to date before the effect and
			// cost type are derived from it.
			base.RefreshView();
			for(int i = 0; i < sockets.Length; ++i)
			{
				int socketInfo = socketsInfo[i];
				JewelSocketEmbedWidget socketEmbedView = sockets[i].GetComponentInChildren<JewelSocketEmbedWidget>();
				if(socketEmbedView != null)
				{
					if(socketEmbedView.socketState == JewelSocketWidget.SocketState.Embed)
					{
						// Only embedded sockets get an effect, which depends on the gear's type
						// and on the jewel value in that socket.
						socketEmbedView.effect = JewelCommonLogic.GetJewelEffectByWeaponType(gearViewObject.gearType, socketInfo);
					}
					socketEmbedView.costType = GetCostType(i, socketEmbedView);
				}
			}
		}
		
		public void SetSelectSocketStatus(JewelSocketWidget.SocketState status)
		{
			JewelSocketEmbedWidget socketView = sockets[lastSelectSocketIndex].GetComponentInChildren<JewelSocketEmbedWidget>();
			if(socketView != null)
			{
				socketView.SetSocketState(status);
			}
		}
		
		public void ClearSocketSelection()
		{
			NotifyLastSelectSocket(false);
			lastSelectSocket = null;
		}
		
		public void OnEmbedEventDelegate()
		{
			if(lastSelectSocket == null)
			{
				// With no socket selected the embed tween plays backward; with one selected it
				// plays forward.
				embedTweener.PlayReverse();
			}
			else
			{
				embedTweener.PlayForward();
			}
		}
		
		/// <summary>
		/// Embedded sockets cost something when removing their jewel has a positive expense, keyed
		/// by the jewel value. Locked sockets cost something when unlocking has a positive expense,
		/// keyed by the socket's position. Every other state, and a null view, is Free.
		/// </summary>
		private static JewelSocketEmbedWidget.CostType GetCostType(int socketIndex, JewelSocketEmbedWidget view)
		{
			if(view != null)
			{
				switch(view.socketState)
				{
				case JewelSocketWidget.SocketState.Embed:
					if(JewelCommonLogic.GetRemoveConsumerExpense(view.socketValue) > 0){
						return JewelSocketEmbedWidget.CostType.NotFree;
					}
					break;
				case JewelSocketWidget.SocketState.Locked:
					if(JewelCommonLogic.GetUnlockConsumerExpense(socketIndex) > 0)
					{
						return JewelSocketEmbedWidget.CostType.NotFree;
					}
					break;
				}
			}
			return JewelSocketEmbedWidget.CostType.Free;
		}
	}
}
