/*
 * Keeps the client-side state of the mount system and relays mount actions between the server, a
 * data model, a script-side bridge and registered views. Each public Req method passes its
 * arguments to a lazily created network requester along with a private callback. On success, the
 * callback updates the soul count and the model, then notifies every non-null listener, walking
 * the list from the end. Equip changes are also reported to the script side, and the model's equip
 * hook does the same. The model is created in Init, so the properties and callbacks depend on Init
 * having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fortress;
using fortress.DataClasses.Mount;
using fortress.Models.Mount;

namespace fortress.Controllers.Mount
{
	public class MountManager : SingletonMonoBehaviour<MountManager>
	{
		[SerializeField]
		private bool		mIsDebug;
		private MountManagerModel mDataModel;
		
		private IMountNetRequest mNetRequester;
		private IMountManagerJS mJSPart;
		
		/// <summary>
		/// RegistView keeps duplicates out. Null entries are skipped by each notify loop and pruned
		/// by CheckListenerValid.
		/// </summary>
		private List<IMountManagerListener> mListeners = new List<IMountManagerListener>();
		
		public bool MountSysSwitchOn{ get{	return mDataModel.mountSysSwitchOn; } }
		public long SoulNum{ get{	return mDataModel.soulNum; } private set{	mDataModel.soulNum = value; } }
		
		protected override void Init()
		{
			mDataModel = new MountManagerModel();
			// The model raises this hook to report an equip to the script side, always with
			// isUnEquip set to false.
			mDataModel.onNotifyMountEquip = delegate(int knightId, int mountUid){
				JSPart.NotifyEquipMountToJS(false, knightId, mountUid);
			};
		}
		
		public void RegistView(IMountManagerListener listener)
		{
			if(!mListeners.Contains(listener))
				mListeners.Add(listener);
		}
		
		public void UnRegistView(IMountManagerListener listener)
		{
			mListeners.Remove(listener);
			CheckListenerValid();
		}
		
		public void CheckListenerValid(){
			// Walking backwards lets RemoveAt drop an entry without shifting entries that have not
			// been visited yet.
			for(int i=mListeners.Count-1; i>=0; --i){
				if(mListeners[i] == null)
					mListeners.RemoveAt(i);
			}
		}
		
		private IMountNetRequest NetRequester{
			get{
				// The implementation is resolved by type name through reflection on first use. If
				// the type is not found, the field stays null and the next access tries again.
				if(mNetRequester == null) {
					Type netType = Global.GetType("Assembly-UnityScript.MountNetRequestImpl"); 
	                if (netType != null) {
	                    object obj = Activator.CreateInstance(netType);
	                    if (obj != null) {
	                         mNetRequester = (IMountNetRequest)obj;
	                    }
	                }
				}
				return mNetRequester;
			}
		}
		
		private IMountManagerJS JSPart{
			get{
				if(mJSPart == null) {
					Type netType = Global.GetType("Assembly-UnityScript.MountManagerJSImpl"); 
	                if (netType != null) {
	                    object obj = Activator.CreateInstance(netType);
	                    if (obj != null) {
	                         mJSPart = (IMountManagerJS)obj;
	                    }
	                }
				}
				return mJSPart;
			}
		}
		
		public void ReqMountListInit()
		{
			NetRequester.ReqMountListInit(OnReqMountListInit);
		}
		
		private void OnReqMountListInit(MountListServ ret)
		{
			// On failure, souls, the model and the listeners are all left untouched.
			if(ret.isOk){
				SoulNum = ret.souls;
				mDataModel.InitMountList(ret.mountList);
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifyMountListInit(ret.isOk);
				}
			}
		}
		
		// knightId 如果是0 表示卸载休息状态
		#region  坐骑装备相关接口
		public void ReqEquipMount(int knightId, int uniqueId, bool isUnEquip)
		{
			NetRequester.ReqEquipMount(isUnEquip, knightId, uniqueId, OnReqEquipMount);
		}
		
		private void OnReqEquipMount(ReqEquipMountServ ret)
		{
			if(ret.isOk){
				MountItem mountItem = null;
				
				// If the mount is unknown to the model, the script side is not told, but listeners
				// still receive the equip result below.
				if(mDataModel.TryGetMountByUniqueId(ret.mountUid, out mountItem)){
					if(ret.isUnequip)
						{	mountItem.ownKnightId = 0;	}
					else{	
						mountItem.ownKnightId = ret.knightId;
						
						// This is read before NotifyEquipMountToJS reports the new mount, so it
						// reflects the knight's mount before this change. For example, if knight 7
						// rode mount 12 and mount 30 is equipped, mount 12 gets ownKnightId 0 and
						// listeners first receive an unequip for 12.
						int prevMountUnqueId = JSPart.GetKnightMountUID(ret.knightId);
						MountItem mountItemPre = null;
						if(prevMountUnqueId > 0 && mDataModel.TryGetMountByUniqueId(prevMountUnqueId, out mountItemPre)){
							mountItemPre.ownKnightId = 0;
							for(int i=mListeners.Count-1; i>=0; --i){
								if(mListeners[i] != null)
									mListeners[i].NotifyEquipMount(true, true, 0, prevMountUnqueId);
							}
						}
					}
					
					JSPart.NotifyEquipMountToJS(ret.isUnequip, ret.knightId, ret.mountUid);
				}
				
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifyEquipMount(ret.isOk, ret.isUnequip, ret.knightId, ret.mountUid);
				}
			}
		}
		#endregion
		
		#region 喂养相关接口
		public void ReqFeedMount(int uniqueId)
		{
			NetRequester.ReqFeedMount(uniqueId, OnReqFeedMount);
		}
		
		private void OnReqFeedMount(ReqFeedMountServ ret)
		{
			if(ret.isOk){
				// The old balance minus the new one is the amount spent. For example, 500 souls
				// before and 420 after gives 80, passed to listeners as soulReduce.
				long soulNetAdd = SoulNum - ret.curSoul;
				SoulNum = ret.curSoul;
				mDataModel.AddOrUpdateMount(ret.mount);
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifyFeedMount(ret.isOk, ret.mount.uniqueId, soulNetAdd);
				}
			}
		}
		
		public void ReqFeedMountAll()
		{
			NetRequester.ReqFeedMountAll(OnReqFeedMountAll);
		}
		
		private void OnReqFeedMountAll(ReqFeedMountAllServ ret)
		{
			if(ret.isOk){
				// Same spent-amount rule as a single feed. The whole mount list is replaced from
				// the reply.
				long soulNetAdd = SoulNum - ret.curSoul;
				SoulNum = ret.curSoul;
				mDataModel.InitMountList(ret.mountList);
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifyFeedMountAll(ret.isOk, soulNetAdd);
				}
			}
			else
				ReqMountListInit();
		}
		#endregion
		
		public void ReqUseMountItem(int itemId)
		{
			NetRequester.ReqUseMountItem(itemId, OnReqUseMountItem);
		}
		
		private void OnReqUseMountItem(ReqUseMountItemServ ret)
		{
			if(ret.isOk){
				// The mount list is replaced wholesale from the reply; listeners get no
				// notification here.
				GUICommon.Instance.ToastMsg(NGUIMediator.GetLocalizedString("ToastMsg.UseItem"), 2);
				mDataModel.InitMountList(ret.mountList);
			}
		}
		
		#region  出售相关接口
		public void ReqSellMount(int uniqueId)
		{
			MountItem mount = GetMountByUniqueId(uniqueId);
			// Unknown or equipped mounts are never sent to the server.
			if(mount != null && !mount.IsEquiped){
				NetRequester.ReqSellMount(uniqueId, OnReqSellMount);
			}
		}
		
		private void OnReqSellMount(ReqSellMountServ ret)
		{
			if(ret.isOk){
				// Here the delta is new minus old, a gain, which is the opposite sign to the feed
				// callbacks.
				long soulDelta = ret.soulNum - SoulNum;
				SoulNum = ret.soulNum;
				int rareLv = 0;
				int indexInRareList = 0;
				// RemoveMount reports the removed mount's rare level and its index in that rare
				// list, which are passed on to listeners.
				mDataModel.RemoveMount(ret.mountUid, out rareLv, out indexInRareList);
				GUICommon.Instance.ToastMsg(String.Format(NGUIMediator.GetLocalizedString("Mount.ConvertToaster"), soulDelta), 2);
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifySellMount(ret.isOk, ret.mountUid, rareLv ,indexInRareList, ret.soulNum);
				}
			}
		}
		
		public void ReqSellTroop(List<long> troops)
		{
			NetRequester.ReqSellTroop(troops, OnReqSellTroop);
		}
		
		private void OnReqSellTroop(ReqTroopsToSoulServ ret)
		{
			// Listeners are notified even when the request failed, with a gain of 0.
			long soulNetAdd = 0;
			if(ret.isOk){
				soulNetAdd = ret.curSoul - SoulNum;
				SoulNum = ret.curSoul;
				GUICommon.Instance.ToastMsg(String.Format(NGUIMediator.GetLocalizedString("Mount.ConvertToaster"), soulNetAdd), 2);
			}
			for(int i=mListeners.Count-1; i>=0; --i){
				if(mListeners[i] != null)
					mListeners[i].NotifySellTroop(ret.isOk, soulNetAdd);
			}
		}
		#endregion
		
		public void UseMountExpAddItem(int mountUid, int itemId)
		{
			NetRequester.UseMountExpAddItem(mountUid, itemId, OnUseMountExpAddItem);
		}
		
		private void OnUseMountExpAddItem(UseMountExpAddItemServ ret)
		{
			if(ret.isOk){
				mDataModel.AddOrUpdateMount(ret.mount);
				for(int i=mListeners.Count-1; i>=0; --i){
					if(mListeners[i] != null)
						mListeners[i].NotifyAddMountExp(ret.isOk, ret.mount.uniqueId);
				}
			}
		}
		
		public bool TryGetMountByUniqueId(int uniqueId, out MountItem mount)
		{
			return mDataModel.TryGetMountByUniqueId(uniqueId, out mount);
		}
		
		public MountItem GetMountByUniqueId(int uniqueId)
		{
			return mDataModel.GetMountByUniqueId(uniqueId);
		}
		
		public Dictionary<int, MountItem>.Enumerator GetMountsEnum()
		{
			return mDataModel.GetMountsEnum();
		}
		
		public List<MountItem> GetMountItemsByRareLv(int rareLv)
		{
			return mDataModel.GetMountItemsByRareLv(rareLv);
		}
		
		public List<int> GetMountUIDsByRareLv(int rareLv)
		{
			return mDataModel.GetMountUIDsByRareLv(rareLv);
		}
		
		public int GetGDSMaxRareLv()
		{
			return mDataModel.GetGDSMaxRareLv();
		}
		
		public void GetFeedAllCost(out int soulCost, out int feedMountNum)
		{
			soulCost = 0;
			feedMountNum = 0;
			
			Dictionary<int, MountItem>.Enumerator mountEnum = GetMountsEnum();
			while(mountEnum.MoveNext()){
				// Only mounts whose fullness is below 100 count toward the number fed and the
				// total cost.
				if(mountEnum.Current.Value.GetFullDegree() < 100){
					feedMountNum++;
					soulCost += GetFeedMountCost(mountEnum.Current.Value);
				}
			}
		}
		
		public int GetFeedMountCost(MountItem mount)
		{
			int cost = 0;
			// Cost is the missing fullness fraction of the table's feed value, rounded up.
			// Fullness 40 with feed 25 gives 0.6 × 25 = 15; fullness 33 with feed 10 gives 6.7,
			// which becomes 7. A missing table row costs 0.
			if(mount.GetFullDegree() < 100){
				MountGDS.ItemMountGDS gds = MountGDS.Instance.GetMountGDS(mount.mountId, mount.level);
				if(gds != null)
					cost = Mathf.CeilToInt(((100 - mount.GetFullDegree()) / 100f) * gds.feed);
			}
			
			return cost;
		}
		
		public int SellMountGetSoul(int mountUid)
		{
			int sell = 0;
			MountItem mount = GetMountByUniqueId(mountUid);
			if(mount != null)
			{
				MountGDS.ItemMountGDS gds = MountGDS.Instance.GetMountGDS(mount.mountId, mount.level);
				if(gds != null){
					// The sale value is the table's restore field rounded up. An unknown mount or
					// a missing row yields 0.
					sell = Mathf.CeilToInt((float)gds.restore);
				}
			}
			return sell;
		}
		
		public Dictionary<int, TroopToConvert> GetTroopListConvertSoul()
		{
			// The troop list is supplied entirely by the script-side bridge.
			return JSPart.GetTroopListConvertSoul();
		}
		
		public void OnUpdateGameTime(long gameTime)
		{
			for(int i=mListeners.Count-1; i>=0; --i){
				if(mListeners[i] != null)
					mListeners[i].OnUpdateGameTime(gameTime);
			}
		}
		
		public void UpdateSeed(HashObject seed)
		{
			// The mount system is switched on when the seed's mountSwitch value is above 0.
			mDataModel.mountSysSwitchOn = Global.INT32(seed["mountSwitch"]) > 0;
		}
		
		#region debug
		public void OnDebugEnable(bool isDebug)
		{
			mIsDebug = isDebug;
			// Clearing the cached requester makes the next NetRequester access build a new one.
			mNetRequester = null;
		}
		#endregion
	    
		#region Internal class 
		/// <summary>
		/// Views implement this to hear about results. The soul arguments carry spent amounts for
		/// feeding, the new balance for selling a mount, and the gain for selling troops.
		/// </summary>
		public interface IMountManagerListener
		{
			void NotifyMountListInit(bool isSuccess);
	  		void NotifyEquipMount(bool isSuccess, bool isUnEquip, int knightId, int uniqueId);
			void NotifyFeedMount(bool isSuccess, int uniqueId, long soulReduce);
			void NotifyFeedMountAll(bool isSuccess, long soulReduce);
			void NotifyAddMountExp(bool isSuccess, int uniqueId);
			void NotifySellMount(bool isSuccess, int uniqueId, int rareLv, int indexInRareList, long curSouls);
			void NotifySellTroop(bool isSuccess, long getSoulNum);
			void OnUpdateGameTime(long gameTime);
		}
		
		/// <summary>
		/// Bridge to the script side, created by name the same way as the network requester.
		/// </summary>
		public interface IMountManagerJS
		{
			void NotifyEquipMountToJS(bool isUnEquip, int knightId, int mountUid);
			int GetKnightMountUID(int knightId);
			Dictionary<int, TroopToConvert> GetTroopListConvertSoul();
		}
		
		#endregion Internal class
	}
}
