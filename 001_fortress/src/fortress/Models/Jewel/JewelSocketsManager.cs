/*
 * Tracks, per gear ID, an array of socket values that the expense methods read as jewel IDs, and
 * notifies observers about socket, cancel and resource-count changes. The singleton is built by
 * reflection from an implementing type, falling back to this base type, and is dropped on restart.
 * A subclass fills sockets through SetSocketValue, implements embed, remove and unlock, and may
 * override the expense and player-count defaults; the container model is bound with the same
 * single-provider rule as the combine model.
 */
using System;
using fortress.Models.Jewel.GDS;
using System.Collections.Generic;

namespace fortress.Models.Jewel
{
	public abstract class JewelSocketsManager : IJewelSocketModel
	{
		protected static JewelSocketsManager s_instance;

		protected IJewelContainerModel containerModel { get; set; }

		Dictionary<int, int[]> socketsMap=new Dictionary<int, int[]>();

		List<IJewelSocketModelObserver> observerList=new List<IJewelSocketModelObserver>();

		public static JewelSocketsManager Instance()
		{
			if (s_instance == null) {
				var type=Global.GetType("Assembly-UnityScript.JewelSocketsManagerImpl");
				if (type == null)
					type=typeof(JewelSocketsManager);
				if (type != null) {
					var obj=Activator.CreateInstance(type);
					if (obj != null) {
						s_instance=(JewelSocketsManager)obj;
						// Init runs only on a newly created instance, before it is returned.
						s_instance.Init();
					}
				}
				RestartEventTrigger.RegisterEvent(OnRestart);
			}
			return s_instance;
		}

		static void OnRestart()
		{
			s_instance=null;
		}

		protected virtual void Init()
		{
		}

		/// <summary>
		/// Always hands out a copy; an unknown gear gets default sockets stored first, so repeated
		/// calls see the same values.
		/// </summary>
		public int[] GetJewelSockets(int gearId)
		{
			int[] ret;
			socketsMap.TryGetValue(gearId, out ret);
			if (ret == null)
				return AddGearDefaultSockets(gearId);
			return ret.Clone() as int[];
		}

		public virtual int GetUnlockConsumerExpense(int socketIndex)
		{
			return 10;
		}

		public virtual int GetUnlockMithrilExpense(int socketIndex)
		{
			return 100;
		}

		public abstract void EmbedJewelInSocket(int gearId, int socketIndex, int jewelId);

		public abstract void RemoveJewelFromSocket(int gearId, int socketIndex, bool useMithril);

		public abstract void UnlockJewelSocket(int gearId, int socketIndex, bool useMithril);

		public virtual int GetPlayerRuneCount()
		{
			return 0;
		}

		public virtual int GetPlayerDrillCount()
		{
			return 0;
		}

		public virtual long GetPlayerMithrilCount()
		{
			return 0;
		}

		public void RemoveGearSocket(int gearId)
		{
			socketsMap.Remove(gearId);
		}

		public void RegisterObserver(IJewelSocketModelObserver observer)
		{
			if (!observerList.Contains(observer))
				observerList.Add(observer);
		}

		public void RemoveObserver(IJewelSocketModelObserver observer)
		{
			observerList.Remove(observer);
		}

		public void RegisterContainerModel(IJewelContainerModel container)
		{
			if (containerModel != null && containerModel != container)
				throw new Exception("More than one provider registered");
			containerModel=container;
		}

		public void UnRegisterContainerModel(IJewelContainerModel container)
		{
			if (containerModel == container)
				containerModel=null;
		}

		protected void SetSocketValue(int gearId, int[] value)
		{
			// Arrays of any other length are ignored without error; accepted arrays are stored as
			// copies, so later changes by the caller do not leak in.
			if (value != null && value.Length == Constant.MAX_JEWEL_SOCKET_COUNT)
				socketsMap[gearId]=value.Clone() as int[];
		}

		protected void SetSocketValue(int gearId, int slot, int value)
		{
			int[] sockets;
			socketsMap.TryGetValue(gearId, out sockets);
			// A gear with no entry yet gets a fresh array before the slot is written; slot must
			// fit that array's length.
			if (sockets == null) {
				sockets=new int[4];
				socketsMap[gearId]=sockets;
			}
			sockets[slot]=value;
		}

		int[] AddGearDefaultSockets(int gearId)
		{
			// Slot 0 gets a fixed nonzero default and every other slot 0.
			var value=new int[Constant.MAX_JEWEL_SOCKET_COUNT];
			for (int i=0; i < Constant.MAX_JEWEL_SOCKET_COUNT; ++i) {
				value[i]=(i == 0) ? 20000000 : 0;
			}
			socketsMap[gearId]=value;
			return value.Clone() as int[];
		}

		protected void NotifyGearSocketInfoChanged(int gearId)
		{
			// Each observer gets its own copy from GetJewelSockets, so one observer changing the
			// array cannot affect the next.
			foreach (var observer in observerList)
				observer.OnGearSocketInfoChanged(gearId, GetJewelSockets(gearId));
		}

		protected void NotifyEmbedCanceled(int socketId)
		{
			foreach (var observer in observerList)
				observer.OnEmbedCanceled(socketId);
		}

		protected void NotifyUnlockCanceled(int socketId)
		{
			foreach (var observer in observerList)
				observer.OnUnlockCanceled(socketId);
		}

		protected void NotifyRemoveCanceled(int socketId)
		{
			foreach (var observer in observerList)
				observer.OnRemoveCanceled(socketId);
		}

		protected void NotifyConsumerCountUpdate(int itemId, int currentCount)
		{
			foreach (var observer in observerList)
				observer.OnConsumerCountUpdate(itemId, currentCount);
		}

		protected void NotifyMithrilCountUpdate(long currentCount)
		{
			foreach (var observer in observerList)
				observer.OnMithrilCountUpdate(currentCount);
		}

		public virtual void InitWithData(HashObject obj)
		{
		}

		public virtual int GetRemoveConsumerExpense(int gearId, int socketIndex)
		{
			var socket=GetJewelSockets(gearId);
			// Reads the socket's value as a jewel ID; socketIndex must be inside the array, and 0
			// comes back only when the jewel table cannot load.
			var jewel=JewelGDS.Instance().GetJewelData(socket[socketIndex]);
			if (jewel != null)
				return jewel.removeRunesCount;
			return 0;
		}

		public virtual int GetRemoveMithrilExpense(int gearId, int socketIndex)
		{
			var socket=GetJewelSockets(gearId);
			var jewel=JewelGDS.Instance().GetJewelData(socket[socketIndex]);
			if (jewel != null)
				return jewel.removeMithrilCount;
			return 0;
		}
	}
}
