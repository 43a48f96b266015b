/*
 * Drives the gear jewel-socket screen by linking socket widgets, a socket model and a controlling
 * PlayMaker FSM. Init supplies the model and the gear view object, copies the gear's socket info
 * and registers for model callbacks; OnDestroy unregisters. Click handlers store the clicked
 * widget in an FSM variable and fire an event. The FSM then calls the public popup and request
 * methods with the selected GameObjects. Model callbacks close each request by firing the FSM's
 * success or failure event.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using fortress.Models.Gear;
using fortress.Models.Jewel;
using fortress.Views.Jewel.Widgets;
using fortress.Views.Jewel.WidgetControllers;
using fortress.Views.Common;
using fortress.Views.Jewel;

namespace fortress.Controllers.Jewel {
    public class EmbedSocketsController : JewelSocketWidgetController, IJewelSocketModelObserver {

        #region Show in inspector

        /// <summary>
        /// The main FSM that receives click and operation-result events; it is separate from the
        /// per-socket FSMs wired up in Start.
        /// </summary>
        [SerializeField]
        protected PlayMakerFSM fsm;
        [SerializeField]
        protected string iconClickVariableName;
        [SerializeField]
        protected string iconClickEventName;
        [SerializeField]
        protected string buttonClickVariableName;
        [SerializeField]
        protected string buttonClickEventName;
        [SerializeField]
        protected string operationOKEventName;
        [SerializeField]
        protected string operationFailedEventName;

        [SerializeField]
        protected fortress.Views.Jewel.Popup.JewelPopupRemoveUnlock removePop;
        [SerializeField]
        protected fortress.Views.Jewel.Popup.JewelPopupRemoveUnlock unlockPop;

        [SerializeField]
        protected fortress.Views.Jewel.Widgets.JewelGearDetailWidget embedPop;

        [SerializeField]
        protected fortress.Views.Jewel.Popup.JewelPopupDetail detailPop;

        #endregion

        #region Instance variables
        /// <summary>
        /// Set only by Init. The request and popup methods call into it assuming Init has already
        /// run.
        /// </summary>
        protected IJewelSocketModel jewelSocketModel;
        #endregion
        #region Properties

        /// <summary>
        /// Also set only by Init. Its id names the gear in model requests, and its gearType selects
        /// socket effects in RefreshView.
        /// </summary>
        public GearViewObject gearViewObject { get; private set; }
        
        #endregion

        #region IJewelSocketModelObserver implementation

        /// <summary>
        /// Updates both the view object and the inherited socketsInfo from the model before
        /// signalling success, so states that follow the event see the new socket layout.
        /// </summary>
        public void OnGearSocketInfoChanged(int gearId, int[] socketInfo) {
            gearViewObject.jewelSlotsInfo = socketInfo;
            socketsInfo = socketInfo;
            fsm.SendEvent(operationOKEventName);
        }

        /// <summary>
        /// The remove, unlock and embed cancel callbacks all fire the same failure event and do not
        /// forward the socket id.
        /// </summary>
        public void OnRemoveCanceled(int sockedId) {
            fsm.SendEvent(operationFailedEventName);
        }

        public void OnUnlockCanceled(int sockedId) {
            fsm.SendEvent(operationFailedEventName);
        }

        public void OnEmbedCanceled(int sockedId) {
            fsm.SendEvent(operationFailedEventName);
        }

        public void OnConsumerCountUpdate(int itemId, int currentCount) {

        }

        public void OnMithrilCountUpdate(long currentCount) {

        }
        #endregion

        #region Initialize
        /// <summary>
        /// Either argument may be null. With a null gear, socketsInfo keeps its previous value;
        /// with a null model, no observer is registered.
        /// </summary>
        public void Init(IJewelSocketModel jewelModel, GearViewObject gvo) {
            jewelSocketModel = jewelModel;
            gearViewObject = gvo;
            if (gearViewObject != null) {
                socketsInfo = gearViewObject.jewelSlotsInfo;
            }
            if (jewelSocketModel != null) {
                jewelSocketModel.RegisterObserver(this);
            }
        }

        /// <summary>
        /// Unregisters so the model stops calling back into a destroyed controller.
        /// </summary>
        private void OnDestroy() {
            if (jewelSocketModel != null) {
                jewelSocketModel.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Tags each socket's widget with its array position, which the request methods later send
        /// as the socket index. It also points each socket FSM's EventReceiver variable at this
        /// GameObject. Null sockets are skipped.
        /// </summary>
        private void Start() {
            for (int i = 0; i < sockets.Length; i++) {
                GameObject socket = sockets[i];
                if (socket != null) {
                    EmbedSocketWidget widget = socket.GetComponentInChildren<EmbedSocketWidget>();
                    if (widget != null) {
                        widget.socketIndex = i;
                    }
                    PlayMakerFSM fsm = socket.GetComponentInChildren<PlayMakerFSM>();
                    if (fsm != null) {
                        FsmGameObject receiver = fsm.FsmVariables.FindFsmGameObject("EventReceiver");
                        if (receiver != null) {
                            receiver.Value = gameObject;
                        }
                    }
                }
            }
        }

        private void Update() {
        }

        /// <summary>
        /// After the base refresh, recomputes the effect of every socket in Embed state from the
        /// gear type and the socketsInfo entry at the same index. Sockets in other states keep
        /// whatever effect they already had.
        /// </summary>
        protected override void RefreshView() {
            base.RefreshView();

            for (int i = 0; i < sockets.Length; i++) {
                int socketValue = socketsInfo[i];
                EmbedSocketWidget widget = sockets[i].GetComponentInChildren<EmbedSocketWidget>();
                if (widget != null && widget.socketState == JewelSocketWidget.SocketState.Embed) {
                    widget.effect = JewelCommonLogic.GetJewelEffectByWeaponType(gearViewObject.gearType, socketValue);
                }
            }
        }
        #endregion

        #region Click callbacks

        /// <summary>
        /// The widget's GameObject is stored before the event fires, so the state entered can read
        /// the selection. Without an FSM the click is dropped.
        /// </summary>
        private void OnSocketIconClicked(EmbedSocketWidget socketEmbedView) {
            if (fsm != null) {
                FsmGameObject receiver = fsm.FsmVariables.FindFsmGameObject(iconClickVariableName);
                if (receiver != null) {
                    receiver.Value = socketEmbedView.gameObject;
                }
                fsm.SendEvent(iconClickEventName);
            }
        }

        /// <summary>
        /// Same flow as the icon click, but with the button variable and event names.
        /// </summary>
        private void OnSocketButtonClicked(EmbedSocketWidget socketEmbedView) {
            if (fsm != null) {
                FsmGameObject receiver = fsm.FsmVariables.FindFsmGameObject(buttonClickVariableName);
                if (receiver != null) {
                    receiver.Value = socketEmbedView.gameObject;
                }
                fsm.SendEvent(buttonClickEventName);
            }
        }

        #endregion

        #region Control pop

        /// <summary>
        /// Picks the popup by socket state. Embed opens the remove popup with the player's rune
        /// count; Locked opens the unlock popup with the drill count. Any other state, a missing
        /// widget or an unassigned popup opens nothing.
        /// </summary>
        public void InitRemoveOrUnlockPopMenu(GameObject selectSocket) {
            EmbedSocketWidget socketWidget = selectSocket.GetComponent<EmbedSocketWidget>();
            if (socketWidget != null) {
                switch (socketWidget.socketState) {
                    case JewelSocketWidget.SocketState.Embed: // 卸下寶石
                        if (removePop != null) {
                            removePop.Init(socketWidget.socketIndex, socketWidget.socketValue, jewelSocketModel.GetPlayerRuneCount(), gearViewObject);
                        }
                        break;
                    case JewelSocketWidget.SocketState.Locked: // 解開孔位
                        if (unlockPop != null) {
                            unlockPop.Init(socketWidget.socketIndex, socketWidget.socketValue, jewelSocketModel.GetPlayerDrillCount(), gearViewObject);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the socket's stored value to the popup as the jewel id.
        /// </summary>
        public void InitDetailPopMenu(GameObject selectSocket) {
            EmbedSocketWidget socketWidget = selectSocket.GetComponent<EmbedSocketWidget>();
            if (socketWidget != null && detailPop != null) {
                detailPop.InitWithJewelIdAndGearViewObject(socketWidget.socketValue, gearViewObject);
            }
        }

        /// <summary>
        /// Detail popup for a jewel picked from the scroll list rather than from a socket.
        /// </summary>
        public void InitItemSelectedDetailPopMenu(GameObject selectJewel)
        {
            fortress.Views.Common.NGUIScrollViewItem scrollItem = selectJewel.GetComponent<fortress.Views.Common.NGUIScrollViewItem>();
            if (scrollItem != null &&  detailPop != null)
            {
                detailPop.InitWithScrollItemAndGearViewObject(scrollItem,gearViewObject);
            }
        }

        /// <summary>
        /// Only list items whose itemData is a JewelViewObject open the embed popup.
        /// </summary>
        public void InitEmbedPopMenu(GameObject selectJewel) {
            NGUIScrollViewItem item = selectJewel.GetComponent<NGUIScrollViewItem>();
            if (item != null) {
                fortress.Views.Jewel.Models.JewelViewObject viewObject = item.itemData as fortress.Views.Jewel.Models.JewelViewObject;
                if (viewObject != null && embedPop != null) {
                    embedPop.InitWithJewelDataAndGearType(viewObject.jewelData, gearViewObject.gearType.GetHashCode());
                }
            }
        }
        #endregion

        #region Request jewel

        /// <summary>
        /// Sends the gear id, the socket index assigned in Start and the chosen jewel's id. Nothing
        /// is returned; this controller reacts only through its observer callbacks.
        /// </summary>
        public void RequestEmbedJewel(GameObject selectedSocket, GameObject selectedJewel) {
            EmbedSocketWidget socketWidget = selectedSocket.GetComponent<EmbedSocketWidget>();
            NGUIScrollViewItem item = selectedJewel.GetComponent<NGUIScrollViewItem>();
            if (socketWidget != null && item != null && gearViewObject != null) {
                fortress.Views.Jewel.Models.JewelViewObject viewObject = item.itemData as fortress.Views.Jewel.Models.JewelViewObject;
                if (viewObject != null) {
                    jewelSocketModel.EmbedJewelInSocket(gearViewObject.id, socketWidget.socketIndex, viewObject.jewelData.id);
                }
            }
        }

        /// <summary>
        /// useMithril goes to the model unchanged. A missing widget or gear view object drops the
        /// request without any event.
        /// </summary>
        public void RequestRemoveJewel(GameObject selectedSocket, bool useMithril) {
            EmbedSocketWidget socketWidget = selectedSocket.GetComponent<EmbedSocketWidget>();
            if (socketWidget != null && gearViewObject != null) {
                jewelSocketModel.RemoveJewelFromSocket(gearViewObject.id, socketWidget.socketIndex, useMithril);
            }
        }

        /// <summary>
        /// Same guards as removal; the socket index again comes from the widget tagged in Start.
        /// </summary>
        public void RequestUnlockJewel(GameObject selectedSocket, bool useMithril) {
            EmbedSocketWidget socketWidget = selectedSocket.GetComponent<EmbedSocketWidget>();
            if (socketWidget != null && gearViewObject != null) {
                jewelSocketModel.UnlockJewelSocket(gearViewObject.id, socketWidget.socketIndex, useMithril);
            }
        }
        #endregion
    }
}
