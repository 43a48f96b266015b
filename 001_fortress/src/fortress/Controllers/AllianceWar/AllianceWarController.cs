/*
 * Runs the client side of the alliance war feature as a singleton that owns one AllianceWarModel.
 * Outgoing requests go to a network requester, and map, chat and menu actions go to a script-side
 * helper; both helpers are built by reflection from a type name. Response and push handlers (the
 * On* methods and the seed parsers) write into the model and then forward to
 * AllianceWarUIEvtManager, so screens read state back through this controller's properties. A
 * siege state machine is rebuilt from the stored siege start, join-end, end and march-end times.
 * It moves forward on its own at local boundaries and asks the server for fresh siege data at the
 * end boundaries.
 */
using System;
using System.Collections.Generic;
using fortress.Models.AllianceWar;
using UnityEngine;
using JsonFx.Json;

//------------------------------------------------------------------------------------
// 联盟战控制器
//
//  联盟战
//
// -----------------------------------------------------------------------------------
namespace fortress.Controllers.AllianceWar
{
    public class AllianceWarController : SingletonMonoBehaviour<AllianceWarController>
    {
        //--------------------------------------------------------------------------
        // 调试
        //--------------------------------------------------------------------------
        private bool mIsNetDebug = false;

        /// <summary>
        /// Setting this drops the cached network requester, so the next NetRequester access builds
        /// a new one by reflection. Turning it on also forces the war switch on and lowers the
        /// frame rate to 20, while turning it off sets 50. It writes to the model, so Init must
        /// already have run.
        /// </summary>
        public bool IsNetDebug
        {
            set
            {
                mIsNetDebug = value;
                mNetRequester = null;

                if (mIsNetDebug)
                {
                    mAllianceWarModel.isAllianceWarSwitchOn = true;

                    Application.targetFrameRate = 20;
                }
                else
                {
                    Application.targetFrameRate = 50;
                }
            }

            get
            {
                return mIsNetDebug;
            }
        }

        //--------------------------------------------------------------------------
        // 联盟战数据模型
        //--------------------------------------------------------------------------
        private AllianceWarModel mAllianceWarModel;
        /// <summary>
        /// Creates the model before the base Init runs, because nearly every property and handler
        /// below reads mAllianceWarModel directly.
        /// </summary>
        protected override void Init()
        {
            mAllianceWarModel = new AllianceWarModel();
            base.Init();
        }

        //--------------------------------------------------------------------------
        // 联盟战界面逻辑
        //--------------------------------------------------------------------------
        private AllianceWarUIEvtManager mUIEvtManager;
        /// <summary>
        /// Built lazily on first read and kept afterwards, so this getter never returns null.
        /// </summary>
        public AllianceWarUIEvtManager UIEvtManager
        {
            get
            {
                if (mUIEvtManager == null)
                {
                    mUIEvtManager = new AllianceWarUIEvtManager();
                }
                return mUIEvtManager;
            }
        }

        //--------------------------------------------------------------------------
        // 联盟战JS逻辑
        //--------------------------------------------------------------------------
        private IAllianceWarJS mJSAllianceWar;
        /// <summary>
        /// Looks up the script implementation by its full type name and creates it with its
        /// parameterless constructor. If Global.GetType returns null, the field stays null and the
        /// lookup is retried on the next access, and callers then get null. If the created object
        /// does not implement IAllianceWarJS, the cast throws InvalidCastException.
        /// </summary>
        private IAllianceWarJS JSAllianceWar
        {
            get
            {
                if (mJSAllianceWar == null)
                {
                    var type = Global.GetType("Assembly-UnityScript.AllianceWarJSImpl");
                    if (type != null)
                    {
                        var tempObj = Activator.CreateInstance(type);
                        if (tempObj != null)
                        {
                            mJSAllianceWar = (IAllianceWarJS)tempObj;
                        }
                    }
                }

                return mJSAllianceWar;
            }
        }

        //--------------------------------------------------------------------------
        // 联盟战网络请求
        //--------------------------------------------------------------------------
        private IAllianceWarNetRequest mNetRequester;
        /// <summary>
        /// Uses the same lazy reflection lookup as JSAllianceWar, but for the network request type.
        /// IsNetDebug clears the cached instance, which forces a fresh lookup.
        /// </summary>
        private IAllianceWarNetRequest NetRequester
        {
            get
            {
                if (mNetRequester == null)
                {
                    var type = Global.GetType("Assembly-UnityScript.AllianceWarNetRequest");
                    if (type != null)
                    {
                        var tempObj = Activator.CreateInstance(type);
                        if (tempObj != null)
                        {
                            mNetRequester = (IAllianceWarNetRequest)tempObj;
                        }
                    }
                }

                return mNetRequester;
            }
        }

        /** 请求联盟战奖励的信息 */
        public void ReqAllianceWarRewardData()
        {
            // Only sends the request; the reward data comes back through
            // OnReqAllianceWarRewardData.
            NetRequester.ReqAllianceWarRewardData();
        }

        /** 联盟战奖励的数 */
        public void OnReqAllianceWarRewardData(AlliWarDataClass.RewardData data)
        {
            // Passes the reward data straight to the UI without keeping a copy in the model.
            this.UIEvtManager.OnReqWarRewardData(data);
        }

        /** 请求领取联盟战奖励 */
        public void ReqClaimReward()
        {
            // The result arrives in OnReqClaimReward as a plain success flag.
            NetRequester.ReqClaimReward();
        }

        /**领取联盟奖励返回的 */
        public void OnReqClaimReward(bool isOk)
        {
            this.UIEvtManager.OnReqClaimReward(isOk);
        }

        ////////////////////////////////////////////////////////////
        // 属性 get/set
        ////////////////////////////////////////////////////////////
        public AlliWarDataClass.CastleData CastleData
        {
            get
            {
                return mAllianceWarModel.castleData;
            }
        }

        public int MaxTroopNumConf
        {
            get
            {
                return mAllianceWarModel.maxTroopNumConf;
            }
        }

        public int DefendHeroes
        {
            get { return mAllianceWarModel.allyDefendHeroes; }
        }

        public bool IsAllianceWarSwitchOn
        {
            private set
            {
                mAllianceWarModel.isAllianceWarSwitchOn = value;
            }

            get
            {
                return mAllianceWarModel.isAllianceWarSwitchOn;
            }
        }

        public long AllianceWarNotifyTime
        {
            get
            {
                return mAllianceWarModel.allianceWarNotifyTime;
            }
        }

        public long AllianceWarStartTime
        {
            get
            {
                return mAllianceWarModel.allianceWarStartTime;
            }
        }

        public long AllianceWarEndTime
        {
            get
            {
                return mAllianceWarModel.allianceWarEndTime;
            }
        }

        public long WarRewardEndTime
        {
            get
            {
                return mAllianceWarModel.warRewardEndTime;
            }
        }

        public bool IsAllyCityUnderAttack
        {
            get
            {
                return mAllianceWarModel.isAllyCityUnderAttack;
            }
        }

        /// <summary>
        /// True only while the switch is on and start &lt;= now &lt; end, with the end time
        /// excluded. For example, with start 1000 and end 4600, now 4599 gives true and now 4600
        /// gives false. When UpSeedWarInfo has zeroed both times, now &lt; 0 fails, so the result
        /// is false.
        /// </summary>
        public bool IsAllianceWarOpen
        {
            get
            {
                if (!mAllianceWarModel.isAllianceWarSwitchOn)
                    return false;
                else if (GameMainCS.unixtime() >= SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarStartTime
                    && GameMainCS.unixtime() < SingletonMonoBehaviour<AllianceWarController>.Instance.AllianceWarEndTime)
                    return true;
                return false;
            }
        }

        ////////////////////////////////////////////////////////////
        // 要塞 协议
        ////////////////////////////////////////////////////////////

        //--------------------------------------------------------------------------
        // 请求要塞信息
        //--------------------------------------------------------------------------
        public void ReqCastleInfo()
        {
            NetRequester.ReqCastleInfo();
        }

        public void OnReqCastleInfo(AlliWarDataClass.CastleData castleData)
        {
            // Copies the four fields into the model's existing castleData object instead of
            // replacing it, so CastleData keeps returning the same instance. The UI still receives
            // the incoming object.
            this.mAllianceWarModel.castleData.isHaveAlliance = castleData.isHaveAlliance;
            this.mAllianceWarModel.castleData.isHaveCastle = castleData.isHaveCastle;
            this.mAllianceWarModel.castleData.castleXCoord = castleData.castleXCoord;
            this.mAllianceWarModel.castleData.castleYCoord = castleData.castleYCoord;

            this.UIEvtManager.OnReqCastleInfo(castleData);
        }

        ////////////////////////////////////////////////////////////
        // 地图 协议
        ////////////////////////////////////////////////////////////
        public void JumpToMapView(int xCoord, int yCoord)
        {
            JSAllianceWar.JumpToMapView(xCoord, yCoord);
        }

        ////////////////////////////////////////////////////////////
        // 部队 协议
        ////////////////////////////////////////////////////////////
        public int AttackCnt
        {
            get
            {
                return mAllianceWarModel.attackCnt;
            }
        }

        public int MaxAttackCnt
        {
            get
            {
                return mAllianceWarModel.maxAttackCnt;
            }
        }

        public long AttackCntAddInterval
        {
            get
            {
                return mAllianceWarModel.attackCntAddInterval;
            }
        }

        public long AttackCntAddTime
        {
            get
            {
                return mAllianceWarModel.attackCntAddTime;
            }
        }

        public int BuyAttackCntCost
        {
            get
            {
                return mAllianceWarModel.buyAttackCntCost;
            }
        }

        /// <summary>
        /// Null or empty data is ignored. Only cost, num, base and nextUT are read here, so
        /// attackCntAddInterval keeps the value last set by UpSeedVehicles.
        /// </summary>
        public void NotifyAttackInfo(HashObject data)
        {
            if (data != null && !data.IsEmpty)
            {
                // 节点: vehicle, 联盟战出征功能剩余次数以及下次自动获得次数的信息
                //    节点: pVehicleInfo
                //        属性: base 出征基础次数
                //        属性: num 出征剩余次数
                //        属性: interval 次数恢复间隔
                //        属性: nextUT 次数下次恢复时间
                //        属性: cost 当前重置恢复出征次数需要的花费    
                mAllianceWarModel.buyAttackCntCost = Global.INT32(data["cost"]);

                mAllianceWarModel.attackCnt = Global.INT32(data["num"]);
                mAllianceWarModel.maxAttackCnt = Global.INT32(data["base"]);
                mAllianceWarModel.attackCntAddTime = Global.INT32(data["nextUT"]);
            }
        }

        /// <summary>
        /// The callback goes to the requester unchanged; the updated counts come back through
        /// OnReqBuyAlliAttackCnt.
        /// </summary>
        public void ReqBuyAlliAttackCnt(System.Action<bool> callBack)
        {
            NetRequester.ReqBuyAlliAttackCnt(callBack);
        }

        /// <summary>
        /// Updates the current count, the maximum and the next auto-add time. It leaves
        /// buyAttackCntCost unchanged and does not notify the UI.
        /// </summary>
        public void OnReqBuyAlliAttackCnt(AlliWarDataClass.BuyPAttackCntRetData data)
        {
            if (data != null)
            {
                mAllianceWarModel.attackCnt = data.curCnt;
                mAllianceWarModel.maxAttackCnt = data.maxCnt;
                mAllianceWarModel.attackCntAddTime = data.nextAutoAddTime;
            }
        }

        public void ReqEnforceTroops(int page)
        {
            NetRequester.ReqEnforceTroops(page);
        }

        /// <summary>
        /// The requested page number goes only to the requester; the troops array reaches the UI
        /// unchanged.
        /// </summary>
        public void OnReqEnforceTroops(AlliWarDataClass.AlliReinForceData[] troops)
        {
            this.UIEvtManager.OnReqReinforceTroops(troops);
        }

        ////////////////////////////////////////////////////////////
        // 联系联盟成员 协议
        ////////////////////////////////////////////////////////////
        public void SendMsgToReinforcePlayer(int toUsrId, string toUsrName)
        {
            JSAllianceWar.SendMsgToReinforcePlayer(toUsrId, toUsrName);
        }

        public void ReqAttackers(int page)
        {
            NetRequester.ReqAttackers(page);
        }

        public void OnReqAttackers(AlliWarDataClass.CommingAttackData[] troops)
        {
            this.UIEvtManager.OnReqAttackerTroops(troops);
        }

        ////////////////////////////////////////////////////////////
        // 战勋排行 协议
        ////////////////////////////////////////////////////////////
        public void ReqAllianceHonorRank(int page)
        {
            NetRequester.ReqAllianceHonorRank(page);
        }

        public void OnReqAllianceHonorRank(AlliWarDataClass.AlliHonorRankData data)
        {
            // Sorts data.data in place by ascending rank before the UI sees it. data and data.data
            // must be non-null, or Array.Sort throws.
            System.Array.Sort(data.data, new Comparison<AlliWarDataClass.ItemAlliHonorRankData>(
                delegate(AlliWarDataClass.ItemAlliHonorRankData item1, AlliWarDataClass.ItemAlliHonorRankData item2)
            {
                if (item1.rank < item2.rank)
                    return -1;
                else
                    return 1;
            }
            ));

            this.UIEvtManager.OnReqAllianceWarRank(data);
        }

        ////////////////////////////////////////////////////////////
        // 我的排名 协议
        ////////////////////////////////////////////////////////////
        public void ReqPersonalHonor()
        {
            NetRequester.ReqPersonalHonor();
        }

        public void OnReqPersonalHonor(AlliWarDataClass.PersonalHonorData data)
        {
            this.UIEvtManager.OnReqPersonalHonor(data);
        }

        ////////////////////////////////////////////////////////////
        // seed 数据解析
        ////////////////////////////////////////////////////////////

        /** seed info */
        private void UpSeedWarInfo(HashObject data)
        {
            // 节点：warOpen 联盟战跨服开服状态标志位(1为开启)
            this.mAllianceWarModel.isAllianceWarSwitchOn = Global.ToBool(data["warOpen"]);

            // 节点：warInfo 联盟战跨服开始时间、联盟战跨服结束时间、联盟战跨服奖励结束时间
            HashObject warInfoData = data["warInfo"];
            if (warInfoData != null && !warInfoData.IsEmpty)
            {
                // 属性: startTime 联盟战跨服开始时间
                this.mAllianceWarModel.allianceWarStartTime = Global.INT64(warInfoData["startTime"]);

                // 属性: endTime 联盟战跨服结束时间
                this.mAllianceWarModel.allianceWarEndTime = Global.INT64(warInfoData["endTime"]);

                // 属性: rewardEndTime 联盟战跨服奖励结束时间
                this.mAllianceWarModel.warRewardEndTime = Global.INT64(warInfoData["rewardEndTime"]);

                // 属性: notifyTime 开启时间提示时间(跨服战开始前两小时)
                this.mAllianceWarModel.allianceWarNotifyTime = Global.INT64(warInfoData["notifyTime"]);
            }
            else
            {
                this.mAllianceWarModel.allianceWarStartTime = 0;
                this.mAllianceWarModel.allianceWarEndTime = 0;
                this.mAllianceWarModel.warRewardEndTime = 0;
                this.mAllianceWarModel.allianceWarNotifyTime = 0;
            }


            // 节点: conf 服务器配置
            HashObject confInfoData = data["conf"];
            if (confInfoData != null && !confInfoData.IsEmpty)
            {
                // 属性: maxPerTroopCnt 属性: 队伍战力
                this.mAllianceWarModel.maxTroopNumConf = Global.INT32(confInfoData["maxPerTroopCnt"]);
            }

            // 节点: notice 状态相关提示
            HashObject noticeInfoData = data["notice"];
            if (noticeInfoData != null && !noticeInfoData.IsEmpty)
            {
                // 属性: underAttk 联盟战跨服时联盟城池是否正在被攻击中
                this.mAllianceWarModel.isAllyCityUnderAttack = Global.ToBool(noticeInfoData["underAttk"]);
            }
        }

        /// <summary>
        /// Parsing is delegated to the script helper, so this needs JSAllianceWar to have been
        /// created.
        /// </summary>
        AlliWarDataClass.SiegeData ParseSiegeData(HashObject data)
        {
            return JSAllianceWar.ParseSiegeData(data);
        }

        //坐标 troop(userid, userName, heroid, heroname, heroAttack, join T)
        //坐标 攻城目的地

        /** seed siegeInfo */
        private void UpSeedSiege(HashObject data)
        {
            // An empty siege node is skipped, so existing siege data stays as it is.
            if (data == null || data.IsEmpty)
                return;
            AlliWarDataClass.SiegeData upData = ParseSiegeData(data);
            // Goes through OnReqSiegeInfo, so seed pushes are subject to the same five-second hold
            // after a local join or leave.
            SingletonMonoBehaviour<AllianceWarController>.Instance.OnReqSiegeInfo(upData);
        }
        
        /** seed vehicle */
        private void UpSeedVehicles(HashObject data)
        {
            if (data == null || data.IsEmpty)
                return;

            // The alliance-wide count block (aVehicleInfo) fills the siege counters. The player
            // block (pVehicleInfo) below fills the attack counters. Each block is applied only if
            // it is present and non-empty.
            HashObject siegeInfo = data["aVehicleInfo"];
            if (siegeInfo != null && !siegeInfo.IsEmpty)
            {
                mAllianceWarModel.SiegeCnt = Global.INT32(siegeInfo["num"]);
                mAllianceWarModel.maxSiegeCnt = Global.INT32(siegeInfo["base"]);
                mAllianceWarModel.siegeCntAddInterval = Global.INT64(siegeInfo["interval"]);
                mAllianceWarModel.SiegeCntAddTime = Global.INT64(siegeInfo["nextUT"]);
            }

            HashObject myAttackInfo = data["pVehicleInfo"];
            if (myAttackInfo != null && !myAttackInfo.IsEmpty)
            {
                mAllianceWarModel.attackCnt = Global.INT32(myAttackInfo["num"]);
                mAllianceWarModel.maxAttackCnt = Global.INT32(myAttackInfo["base"]);
                mAllianceWarModel.buyAttackCntCost = Global.INT32(myAttackInfo["cost"]);
                mAllianceWarModel.attackCntAddInterval = Global.INT64(myAttackInfo["interval"]);
                mAllianceWarModel.attackCntAddTime = Global.INT32(myAttackInfo["nextUT"]);
            }
        }

        public void DebugUpdateSeed(HashObject seed)
        {
        }

        public void UpdateSeed(HashObject seed)
        {
        }

        public void UpdateSeed_ReportView(HashObject reportObj)
        {
        }

        public void UpdateSecond(long gameTime)
        {
        }












        ////////////////////////////////////////////////////////////
        // 攻城相关
        ////////////////////////////////////////////////////////////

        /** 主界面进击战显示 */
        public void GetSiegeInfo()
        {
            // Reads the flag on the stored siege object, so siegeData must be non-null. When it is
            // invalid, a server request is sent and the answer arrives through OnReqSiegeInfo.
            // Otherwise the cached data is pushed to the UI immediately.
            if (!SiegeData.siegeIsValid)
            {
                ReqSiegeInfo();
            }
            else
            {
                this.UIEvtManager.OnReqSiegeInfo(SiegeData);
            }
        }

        public void ReqSiegeInfo()
        {
            NetRequester.ReqSiegeInfo();
        }

        /// <summary>
        /// Sorts the troop list in place by ascending playerId, so joins and leaves keep a stable
        /// display order. troops must be non-null.
        /// </summary>
        void SortSiegeItemByPlrId(AlliWarDataClass.SiegeData data)
        {
            data.troops.Sort(new Comparison<AlliWarDataClass.SiegeTroopData>(delegate(AlliWarDataClass.SiegeTroopData item1, AlliWarDataClass.SiegeTroopData item2)
            {
                if (item1.playerId < item2.playerId)
                    return -1;
                else if (item1.playerId > item2.playerId)
                    return 1;
                else
                    return 0;
            }
            ));
        }

        /// <summary>
        /// A unix time before which server siege snapshots are dropped by OnReqSiegeInfo.
        /// </summary>
        long notUpdateSiegeTime = 0;
        void SetNotUpdateSiegeTime()
        {
            // Called after a local join or leave. For example, a join at 1000 sets 1005: a
            // snapshot arriving at 1004 is ignored and one at 1005 is applied. This keeps the
            // locally edited troop list in place for five seconds.
            notUpdateSiegeTime = GameMainCS.unixtime() + 5;
        }

        public void OnReqSiegeInfo(AlliWarDataClass.SiegeData data)
        {
            // A dropped snapshot also skips SiegeStateSync, so mIsSiegeStateSyncing is not cleared
            // on this path.
            if (GameMainCS.unixtime() < notUpdateSiegeTime)
                return;

            // The incoming object is stored even when it is marked invalid. In that case the
            // coordinates, times and counts keep their previous values and the UI is not notified
            // from here.
            this.mAllianceWarModel.siegeData = data;
            this.mAllianceWarModel.siegeIsValid = data.siegeIsValid;
            if (mAllianceWarModel.siegeIsValid)
            {
                this.SiegeFromXCoord = data.siegeFromXCoord;
                this.SiegeFromYCoord = data.siegeFromYCoord;
                this.SiegeAttackXCoord = data.siegeAttackXCoord;
                this.SiegeAttackYCoord = data.siegeAttackYCoord;
                this.mAllianceWarModel.SiegeAttackCityName = data.siegeAttackCityName;

                this.mAllianceWarModel.SiegeStartTime = data.siegeStartTime;
                this.mAllianceWarModel.SiegeEndTime = data.siegeEndTime;
                this.mAllianceWarModel.SiegeMarchEndTime = data.siegeMarchEndTime;

                this.mAllianceWarModel.siegeEmptySlotNum = data.siegeSlot;

                this.mAllianceWarModel.SiegeCnt = data.siegeCnt;
                this.mAllianceWarModel.SiegeCntAddTime = data.siegeCntAddTime;

                // Sorting happens before the UI call, so the UI always receives troops in playerId
                // order.
                SortSiegeItemByPlrId(data);

                this.UIEvtManager.OnReqSiegeInfo(data);

                this.mAllianceWarModel.siegeData = data;
            }

            // Runs whether or not the data was valid. It clears the syncing flag and recomputes
            // the state from the stored times and the new troop list.
            SiegeStateSync();
        }

        public void ReqStartSiege(int allianceId, string siegeToCityName, Action<bool> callback)
        {
            NetRequester.ReqStartSiege(allianceId, siegeToCityName, callback);
        }

        /** 开启进击战返回 */
        public void OnReqStartSiege(HashObject data, string siegeToCityName)
        {
            if (data != null && !data.IsEmpty)
            {
                this.SiegeStartTime = Global.INT64(data["startTime"]);
                this.SiegeEndTime = Global.INT64(data["endTime"]);
                this.SiegeAttackCityName = siegeToCityName;
                QuerySiegeState(GameMainCS.unixtime());
            }
        }

        bool haveNotifySiege = false;
        /// <summary>
        /// The script notification is sent only while haveNotifySiege is false.
        /// </summary>
        void SiegeStartNotify(string siegeToCityName)
        {
            if (!haveNotifySiege)
                JSAllianceWar.SiegeStartNotify(siegeToCityName);
        }

        /** 玩家客户端向服务器请求参加攻城战时调用 */
        public void ReqAttendSiege()
        {
            JSAllianceWar.PopAttendSiegeMenu(SiegeAttackXCoord, SiegeAttackYCoord);
        }

        public void _ReqAttendSiege(int knightId, List<int> troop)
        {
            NetRequester.ReqAttendSiege(knightId, troop);
        }

        /** 玩家客户端向服务器请求参加攻城战返回时调用 */
        public void OnReqAttendSiege(bool isOk, AlliWarDataClass.SiegeTroopData attendTroop)
        {
            if (isOk)
            {
                OnSiegeJoin(attendTroop);
            }
        }

        /** 请求撤回进击战返回 */
        public void ReqRecallSiegeTroop(AlliWarDataClass.SiegeTroopData troopData)
        {
            // Recall also has two steps: the script helper handles the player-facing step, and
            // _ReqRecallSiegeTroop sends the network request.
            JSAllianceWar.RecallSiegeTroop(troopData);
        }
        public void _ReqRecallSiegeTroop(AlliWarDataClass.SiegeTroopData troopData)
        {
            NetRequester.ReqRecallSiegeTroop(troopData);
        }
        /// <summary>
        /// isOk is not checked, so the troop is removed from the local list in both cases.
        /// </summary>
        public void OnReqRecallSiegeTroop(bool isOk, AlliWarDataClass.SiegeTroopData troopData)
        {
            OnSiegeLeft(troopData);
        }

        /** 有联盟成员参加攻城 */
        public void OnSiegeJoin(AlliWarDataClass.SiegeTroopData newData)
        {
            Debug.Log("OnSiegeJoin data: " + JsonWriter.Serialize(newData));
            for (int i = 0; i < mAllianceWarModel.siegeData.troops.Count; i++)
            {
                var each = mAllianceWarModel.siegeData.troops[i];
                if (each.playerId == newData.playerId && each.knightId == newData.knightId)
                {
                    return;
                }
            }
            mAllianceWarModel.siegeData.troops.Add(newData);

            // Only siegeData.siegeSlot changes. The model's siegeEmptySlotNum, read by
            // SiegeEmptySlotNum, keeps the last server value. For example, 3 free slots become 2
            // after a join.
            mAllianceWarModel.siegeData.siegeSlot--;
            SortSiegeItemByPlrId(mAllianceWarModel.siegeData);
            this.UIEvtManager.OnReqSiegeInfo(mAllianceWarModel.siegeData);
            SetNotUpdateSiegeTime();
        }

        /** 有联盟成员取消攻城 */
        public void OnSiegeLeft(AlliWarDataClass.SiegeTroopData newData)
        {
            Debug.Log("OnSiegeLeft new data: " + JsonWriter.Serialize(newData));
            for (int i = 0; i < mAllianceWarModel.siegeData.troops.Count; i++)
            {
                var each = mAllianceWarModel.siegeData.troops[i];
                if (each.playerId == newData.playerId && each.knightId == newData.knightId)
                {
                    mAllianceWarModel.siegeData.troops.RemoveAt(i);
                    mAllianceWarModel.siegeData.siegeSlot++;
                    break;
                }
            }

            SortSiegeItemByPlrId(mAllianceWarModel.siegeData);
            this.UIEvtManager.OnReqSiegeInfo(mAllianceWarModel.siegeData);
            SetNotUpdateSiegeTime();
        }

        /** 攻城战结束时调用 */
        public void OnSiegeCancel()
        {
            // Shows the localized end message before closing the troop selection menu.
            // OnSiegeFinish closes the same menu without the message.
            GUICommon.Instance.ToastMsg(NGUIMediator.GetLocalizedString("Allw.Rallyend"));
            GUICommon.Instance.PopMenu("SelectSiegeTroopMenu");
        }

        public void OnSiegeFinish()
        {
            GUICommon.Instance.PopMenu("SelectSiegeTroopMenu");
        }

        public AlliWarDataClass.SiegeData SiegeData
        {
            get
            {
                return mAllianceWarModel.siegeData;
            }
        }

        public bool SiegeIsValid
        {
            get { return mAllianceWarModel.siegeIsValid; }
        }

        public string SiegeAttackCityName
        {
            get { return mAllianceWarModel.SiegeAttackCityName; }
            private set { mAllianceWarModel.SiegeAttackCityName = value; }
        }

        public int SiegeFromXCoord
        {
            get { return mAllianceWarModel.SiegeFromXCoord; }
            private set { mAllianceWarModel.SiegeFromXCoord = value; }
        }

        public int SiegeFromYCoord
        {
            get { return mAllianceWarModel.SiegeFromYCoord; }
            private set { mAllianceWarModel.SiegeFromYCoord = value; }
        }

        public int SiegeAttackXCoord
        {
            get { return mAllianceWarModel.SiegeAttackXCoord; }
            private set { mAllianceWarModel.SiegeAttackXCoord = value; }
        }

        public int SiegeAttackYCoord
        {
            get { return mAllianceWarModel.SiegeAttackYCoord; }
            private set { mAllianceWarModel.SiegeAttackYCoord = value; }
        }

        public int SiegeEmptySlotNum
        {
            get { return mAllianceWarModel.siegeEmptySlotNum; }
            private set { mAllianceWarModel.siegeEmptySlotNum = value; }
        }

        public int SiegeCnt
        {
            get { return mAllianceWarModel.SiegeCnt; }
            private set { mAllianceWarModel.SiegeCnt = value; }
        }

        public int MaxSiegeCnt
        {
            get { return mAllianceWarModel.maxSiegeCnt; }
            private set { mAllianceWarModel.maxSiegeCnt = value; }
        }

        public long SiegeCntAddInterval
        {
            get { return mAllianceWarModel.siegeCntAddInterval; }
        }

        public long SiegeCntAddTime
        {
            get { return mAllianceWarModel.SiegeCntAddTime; }
            private set { mAllianceWarModel.SiegeCntAddTime = value; }
        }

        public long SiegeStartTime
        {
            get { return mAllianceWarModel.SiegeStartTime; }
            private set { mAllianceWarModel.SiegeStartTime = value; }
        }

        public long SiegeEndTime
        {
            get { return mAllianceWarModel.SiegeEndTime; }
            private set { mAllianceWarModel.SiegeEndTime = value; }
        }

        /// <summary>
        /// The join window closes 10 seconds before the siege ends. For example, SiegeEndTime 2000
        /// gives 1990, so Sieging covers [start, 1990) and SiegingEnd covers [1990, 2000).
        /// </summary>
        public long JoinSiegeEndTime
        {
            get { return SiegeEndTime - 10; }
        }

        public long SiegeMarchEndTime
        {
            get { return mAllianceWarModel.SiegeMarchEndTime; }
            private set { mAllianceWarModel.SiegeMarchEndTime = value; }
        }


        public AlliWarDataClass.SiegeState SiegeState
        {
            get
            {
                return mSiegeState;
            }
        }
        /// <summary>
        /// Called when a siege response arrives. Clearing the flag first lets UpdateSiegeState send
        /// another request at the next end boundary.
        /// </summary>
        void SiegeStateSync()
        {
            mIsSiegeStateSyncing = false;
            QuerySiegeState(GameMainCS.unixtime());
        }

        /// <summary>
        /// Runs once per second tick. For NotStart and Sieging, crossing the boundary only
        /// recomputes the state locally. For SiegingEnd and Marching, crossing the end time sends
        /// one server request, and mIsSiegeStateSyncing blocks repeats until SiegeStateSync runs.
        /// With start 1000, end 1600 and marchEnd 1900: at 1000 the state becomes Sieging, at 1590
        /// SiegingEnd, and at 1600 a request is sent whose response moves it to Marching or
        /// NotStart.
        /// </summary>
        void UpdateSiegeState(long gameTime)
        {
            switch (mSiegeState)
            {
                case AlliWarDataClass.SiegeState.SiegeNotStart:
                    {
                        long timeout = this.SiegeStartTime - gameTime;
                        // When the start time is already past, or is 0, this recomputes on every
                        // tick. OnSiegeStateChange ignores a repeated state, so the UI is not
                        // notified again.
                        if (timeout <= 0)
                            QuerySiegeState(gameTime);
                    }
                    break;
                case AlliWarDataClass.SiegeState.Sieging:
                    {
                        long timeout = this.JoinSiegeEndTime - gameTime;
                        if (timeout <= 0)
                            QuerySiegeState(gameTime);
                    }
                    break;
                case AlliWarDataClass.SiegeState.SiegingEnd:
                    {
                        long timeout = this.SiegeEndTime - gameTime;
                        if (timeout <= 0 && !mIsSiegeStateSyncing)
                        {
                            mIsSiegeStateSyncing = true;
                            ReqSiegeInfo();
                        }
                    }
                    break;
                case AlliWarDataClass.SiegeState.SiegeMarching:
                    {
                        long timeout = this.SiegeMarchEndTime - gameTime;
                        if (timeout <= 0 && !mIsSiegeStateSyncing)
                        {
                            mIsSiegeStateSyncing = true;
                            ReqSiegeInfo();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps the time onto the ranges [start, end-10) Sieging, [end-10, end) SiegingEnd and
        /// [end, marchEnd) Marching. Any other time, including before the start, is NotStart.
        /// </summary>
        void QuerySiegeState(long gameTime)
        {
            if (gameTime >= this.SiegeStartTime && gameTime < this.JoinSiegeEndTime)
            {
                OnSiegeStateChange(AlliWarDataClass.SiegeState.Sieging);
            }
            else if (gameTime >= this.JoinSiegeEndTime && gameTime < this.SiegeEndTime)
            {
                OnSiegeStateChange(AlliWarDataClass.SiegeState.SiegingEnd);
            }
            else if (gameTime >= this.SiegeEndTime && gameTime < this.SiegeMarchEndTime)
            {
                // Inside the march window, Marching is chosen only when the stored siege is valid
                // and has at least one troop; otherwise the state drops to NotStart.
                if (this.SiegeData.siegeIsValid && this.SiegeData.troops.Count > 0)
                    OnSiegeStateChange(AlliWarDataClass.SiegeState.SiegeMarching);
                else
                    OnSiegeStateChange(AlliWarDataClass.SiegeState.SiegeNotStart);
            }
            else
            {
                OnSiegeStateChange(AlliWarDataClass.SiegeState.SiegeNotStart);
            }
        }

        void OnSiegeStateChange(AlliWarDataClass.SiegeState state)
        {
            // Setting the same state again is ignored, so the UI hears only real transitions.
            if (this.mSiegeState == state)
            {
                return;
            }
            this.mSiegeState = state;
            var uiEvtManager = this.UIEvtManager;
            if (uiEvtManager != null)
            {
                uiEvtManager.OnSiegeStateChange(state);
            }
        }

        /// <summary>
        /// Restores at most one siege count per call, only when a next time is set, that time has
        /// passed and the count is below the maximum. For example, with count 2, max 5, next time
        /// 1000 and interval 600, a tick at 1000 gives count 3 and next time 1600. If several
        /// intervals have passed, each tick adds just one.
        /// </summary>
        void UpdateSecondSiege(long gameTime)
        {
            if (this.SiegeCntAddTime > 0 && this.SiegeCntAddTime <= gameTime && this.SiegeCnt < this.MaxSiegeCnt)
            {
                this.SiegeCntAddTime += mAllianceWarModel.siegeCntAddInterval;
                mAllianceWarModel.SiegeCnt++;
            }

            UpdateSiegeState(gameTime);
        }

        /// <summary>
        /// Starts at the enum's zero value and is changed only through OnSiegeStateChange.
        /// </summary>
        private AlliWarDataClass.SiegeState mSiegeState;
        /// <summary>
        /// Set when UpdateSiegeState sends an end-of-phase request, and cleared by SiegeStateSync
        /// when siege data is applied.
        /// </summary>
        bool mIsSiegeStateSyncing = false;
    }
}
